/*
 * Creates a one-shot broadcast PendingIntent to WidgetBroadcastReceiver_ContactDetails carrying
 * "contactID" and "contactIndex", the keys that
 * WidgetNotification_ContactDetails.DisplayNotification reads. Each favorites row gets one.
 */
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Java.Util;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using System;

namespace WelvaFen.UI.Widget
{
    public class WidgetPendingIntent_LoadContactDetails
    {
        private const string TAG = "WidgetPendingIntent_LoadContactDetails";

        public static PendingIntent GetPendingIntent(Context context, int contactID, int contactIndex)
        {
            Logger.i(TAG, "GetPendingIntent Started");

            Intent intent = new Intent(context, typeof(WidgetBroadcastReceiver_ContactDetails));

            intent.PutExtra("contactID", contactID);
            intent.PutExtra("contactIndex", contactIndex);
            // A random request code keeps each row's extras separate from the other rows.
            int requestCode = new Java.Util.Random().NextInt();
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, requestCode, intent, PendingIntentFlags.OneShot);

            Logger.i(TAG, "GetPendingIntent Finished");
            return pendingIntent;
        }
    }
}
