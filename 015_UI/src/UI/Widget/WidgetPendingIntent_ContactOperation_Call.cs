/*
 * Creates a one-shot broadcast PendingIntent to WidgetBroadcastReceiver_ContactOperation_Call with
 * the phone number in the "phoneNumber" extra. The details screen attaches it to its call icon.
 */
using Android.App;
using Android.Content;
using Java.Util;
using WelvaFen.Helpers;
using System;

namespace WelvaFen.UI.Widget
{
    public class WidgetPendingIntent_ContactOperation_Call
    {
        private const string TAG = "WidgetPendingIntent_ContactOperation_Call";

        public static PendingIntent GetPendingIntent(Context context, string phoneNumber)
        {
            Logger.i(TAG, "GetPendingIntent Started");

            Intent intent = new Intent(context, typeof(WidgetBroadcastReceiver_ContactOperation_Call));
            intent.PutExtra("phoneNumber", phoneNumber);
            // Android matches PendingIntents by intent and request code, not by extras, so a
            // random code keeps one contact's number from reusing another's intent.
            int requestCode = new Java.Util.Random().NextInt();
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, requestCode, intent, PendingIntentFlags.OneShot);

            Logger.i(TAG, "GetPendingIntent Finished");
            return pendingIntent;
        }
    }
}
