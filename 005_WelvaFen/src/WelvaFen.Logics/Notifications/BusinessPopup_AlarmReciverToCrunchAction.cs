using Android.Content;
using Android.Widget;
using WelvaFen.DAL;
using WelvaFen.Helpers;

namespace WelvaFen.Notifications
{
    /// <summary>
    /// The alarm of a crunched business: it opened or closed; the user is told and the crunch ends.
    /// </summary>
    [BroadcastReceiver(Exported = false)]
    public class BusinessPopup_AlarmReciverToCrunchAction : BroadcastReceiver
    {
        private const string TAG = "BusinessPopup_AlarmReciverToCrunchAction";

        public override void OnReceive(Context context, Intent intent)
        {
            Logger.i(TAG, "OnReceive Started");
            string phoneNumber = intent.GetStringExtra("businessPhoneNumber");
            WelvaFenDB_BusinessCrunchNotifications.RemoveBusinessCrunchNotificationDetails(phoneNumber);
            Toast.MakeText(context, context.GetString(Resource.String.business_changed_open_close) + " " + intent.GetStringExtra("businessName"), ToastLength.Long).Show();
            Logger.i(TAG, "OnReceive Finished");
        }
    }
}
