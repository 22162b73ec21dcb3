/*
 * Creates a one-shot broadcast PendingIntent to WidgetBroadcastReceiver_ContactsList with
 * "contactsList" true and "openWidgetSettings" false. It is used by the more-contacts hide link
 * and by the details avatar for rows 0 to 4.
 */
using Android.App;
using Android.Content;
using Java.Util;
using WelvaFen.Helpers;
using System;

namespace WelvaFen.UI.Widget
{
    public class WidgetPendingIntent_LoadFavoriteContactsList
    {
        private const string TAG = "WidgetPendingIntent_LoadFavoriteContactsList";

        public static PendingIntent GetPendingIntent(Context context)
        {
            Logger.i(TAG, "GetPendingIntent Started");

            Intent intent = new Intent(context, typeof(WidgetBroadcastReceiver_ContactsList));

            intent.PutExtra("contactsList", true);
            intent.PutExtra("openWidgetSettings", false);
            // A random request code gives each PendingIntent its own identity.
            int requestCode = new Java.Util.Random().NextInt();
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, requestCode, intent, PendingIntentFlags.OneShot);

            Logger.i(TAG, "GetPendingIntent Finished");
            return pendingIntent;
        }
    }
}
