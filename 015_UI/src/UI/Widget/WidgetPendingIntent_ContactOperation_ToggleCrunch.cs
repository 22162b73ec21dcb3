/*
 * Creates a one-shot broadcast PendingIntent to
 * WidgetBroadcastReceiver_ContactOperation_ToggleCrunch. It carries the normalized number, the
 * crunch state shown when the widget was built, and the row index as "contactTag".
 */
using Android.App;
using Android.Content;
using Java.Util;
using WelvaFen.Helpers;
using System;

namespace WelvaFen.UI.Widget
{
    public class WidgetPendingIntent_ContactOperation_ToggleCrunch
    {
        private const string TAG = "WidgetPendingIntent_ContactOperation_ToggleCrunch";

        public static PendingIntent GetPendingIntent(Context context, string phoneNumber, bool isCrunchedNow, int contactTag)
        {
            Logger.i(TAG, "GetPendingIntent Started");

            Intent intent = new Intent(context, typeof(WidgetBroadcastReceiver_ContactOperation_ToggleCrunch));
            intent.PutExtra("phoneNumber", phoneNumber);
            intent.PutExtra("isCrunchedNow", isCrunchedNow);
            intent.PutExtra("contactTag", contactTag);

            // A random request code keeps intents with different extras from matching an existing
            // PendingIntent.
            int requestCode = new Java.Util.Random().NextInt();
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, requestCode, intent, PendingIntentFlags.OneShot);

            Logger.i(TAG, "GetPendingIntent Finished");
            return pendingIntent;
        }
    }
}
