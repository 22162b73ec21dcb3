/*
 * Builds a single-use broadcast PendingIntent that carries a phone number to the SMS
 * contact-operation receiver, so that a widget can attach it to a view.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using WelvaFen.Helpers;
using System;
using Activity = Android.App.Activity;
using Intent = Android.Content.Intent;
using PendingIntent = Android.App.PendingIntent;

namespace WelvaFen.UI.Widget
{
    public class WidgetPendingIntent_ContactOperation_SendSMS
    {
        private const string TAG = "WidgetPendingIntent_ContactOperation_SendSMS";
        public static PendingIntent GetPendingIntent(Context context, string phoneNumber)
        {
            Logger.i(TAG, "GetPendingIntent Started");
            Intent intent = new Intent(context, typeof(WidgetBroadcastReceiver_ContactOperation_SendSMS));
            // The receiver gets the number under the "phoneNumber" extra key.
            intent.PutExtra("phoneNumber", phoneNumber);
            Java.Util.Random random = new Java.Util.Random();
            int randomNumber = random.NextInt();
            // A random request code keeps this PendingIntent apart from earlier ones, because
            // Android ignores extras when it matches PendingIntents. OneShot means it can be sent
            // only once.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, randomNumber, intent, PendingIntentFlags.OneShot);

            Logger.i(TAG, "GetPendingIntent Finished");
            return pendingIntent;
        }
    }
}
