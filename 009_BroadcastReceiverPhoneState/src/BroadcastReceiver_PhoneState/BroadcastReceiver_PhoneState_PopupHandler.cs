/*
 * For an outgoing call, looks up the dialled number and starts at most one popup service. It
 * starts the contact popup when the number belongs to a contact whose IsInWelvaFen flag is set,
 * and otherwise the business popup when the number is a business number. Each popup starts only if
 * its service type is registered.
 */
using Android.Content;
using WelvaFen.Helpers;
using WelvaFen.Logics.BusinessPopup;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics;

namespace WelvaFen.PhoneState
{
    internal class BroadcastReceiver_PhoneState_PopupHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        readonly static string TAG = "BroadcastReceiver_PhoneState_PopupHandler";

        public BroadcastReceiver_PhoneState_PopupHandler(Context context, Intent intent)
            : base(context, intent)
        {
            Logger.i(TAG, "C'tor Called");
        }

        public override void Handle()
        {
            Logger.i(TAG, "Handle Started");
            string phoneNumber = Intent.GetStringExtra("android.intent.extra.PHONE_NUMBER");

            // An empty or missing number ends handling without starting any popup.
            if (Android.Text.TextUtils.IsEmpty(phoneNumber))
            {
                Logger.i(TAG, "Handle Finished - no outgoing number");
                return;
            }

            Contact contact = ContactsLogics.GetInstance().GetContactByPhoneNumber(m_Context, phoneNumber);
            // The contact check runs first, so a number that is both a flagged contact and a
            // business number gets only the contact popup. If the contact popup type is
            // unregistered, the business branch is tried instead.
            if (contact != null && contact.IsInWelvaFen && GlobalLogics.s_WelvafenContactPopupType != null)
            {
                Intent serviceIntent = new Intent(m_Context, GlobalLogics.s_WelvafenContactPopupType);
                serviceIntent.PutExtra("view", "start");
                serviceIntent.PutExtra("outgoingNumber", phoneNumber);
                m_Context.StartService(serviceIntent);
            }
            else if (BusinessPopupLogics.IsBusinessNumber(phoneNumber) && GlobalLogics.s_BusinessPopupType != null)
            {
                Intent serviceIntent = new Intent(m_Context, GlobalLogics.s_BusinessPopupType);
                serviceIntent.PutExtra("view", "start");
                serviceIntent.PutExtra("outgoingNumber", phoneNumber);
                serviceIntent.PutExtra("fromSmallPopup", false);
                m_Context.StartService(serviceIntent);
            }
            Logger.i(TAG, "Handle Finished");
        }

    }
}
