/*
 * Creates the PendingIntent that opens the activity type held in GlobalLogics.s_MainActivityType
 * with "openWidgetSettings" true. Unlike the other widget intents, it starts an activity instead
 * of sending a broadcast.
 */
using Android.App;
using Android.Content;
using Java.Lang;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using System;

namespace WelvaFen.UI.Widget
{
    public class WidgetPendingIntent_DisplayWidgetSettings
    {
        private const string TAG = "WidgetPendingIntent_DisplayWidgetSettings";

        public static PendingIntent GetPendingIntent(Context context)
        {
            Logger.i(TAG, "GetPendingIntent Started");

            Intent intent = new Intent(context, WelvaFen.Logics.GlobalLogics.s_MainActivityType);
            intent.PutExtra("openWidgetSettings", true);
			// TaskStackBuilder places the activity's parent stack before it, so Back from the
			// opened screen goes through that stack.
			TaskStackBuilder stackBuilder = TaskStackBuilder.Create(context);
			stackBuilder.AddParentStack(Class.FromType(GlobalLogics.s_MainActivityType));
			stackBuilder.AddNextIntent(intent);
			// A fixed request code with UpdateCurrent makes every call reuse the same
			// PendingIntent and replace its extras instead of creating a new one.
			PendingIntent pendingIntent = stackBuilder.GetPendingIntent(Int32.MaxValue, PendingIntentFlags.UpdateCurrent);

            Logger.i(TAG, "GetPendingIntent Finished");
            return pendingIntent;
        }
    }
}
