/*
 * Builds and posts one-off tutorial notifications, each a pair of custom collapsed and expanded
 * RemoteViews whose buttons fire PendingIntents. The base class makes those PendingIntents: one
 * opens the main activity through a synthetic back stack, and three start the notification service
 * with a buttonType extra naming the pressed action, plus the notificationId. Each derived handler
 * that gets past its checks sets a tutorial flag false in ApplicationTutorialLogics, builds a
 * time-based notification id, fills both layouts and hands the result to NotificationManager. Two
 * handlers also read the shared tip counter and post nothing once it passes its maximum. The
 * contact-updated handler first works out which state change, if any, gets a tip.
 */
using System;

using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Net;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Android.Nfc;
using Android.Support.V4.App;

using WelvaFen.Logics.Contacts;
using SharedCommuncationObjects;
using DataObjects.DataBaseObjects;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using ApplicationTutorial = WelvaFen.Logics.ApplicationTutorial;

namespace WelvaFen.Notifications
{
    /// <summary>
    /// Holds the PendingIntent factories the tutorial handlers share. Each factory depends on a
    /// static type in GlobalLogics and returns null while that type is unset.
    /// </summary>
    public class TutorialNotification_BaseHandler
    {
        private const string TAG = "TutorialNotification_BaseHandler";

        /// <summary>
        /// Every handler passes this value as the IntentType extra of the intent that opens the
        /// main activity.
        /// </summary>
        internal const string intentType = "TutorialNotification";

        /// <summary>
        /// Values of the buttonType extra sent to the notification service. CreateIntentToCrunch
        /// sets the first, NotificationRemovedIntentPermanent the second and
        /// NotificationRemovedIntent the third.
        /// </summary>
        public const string CRUNCH_FROM_NOTIFICATION = "CrunchFromNotification";
        public const string DONT_SHOW_AGAIN = "DontShowAgain";
        public const string DISMISS_NOTIFICATION = "dismissNotification";

        /// <summary>
        /// Returns a PendingIntent that launches the main activity with IntentType, notificationId
        /// and messageToDisplay extras, or null when GlobalLogics.s_MainActivityType is unset.
        /// Handlers pass an empty message for the expanded open-app button and the formatted tip
        /// text for the collapsed view.
        /// </summary>
        public static PendingIntent CreateIntentToApplication(Context context, string intentType, int notificationId, string messageToDisplay)
        {
            Logger.i(TAG, "CreateIntentToApplication Started");

            PendingIntent resultPendingIntent = null;

            if (GlobalLogics.s_MainActivityType != null)
            {
                // The same activity type serves both as the target of this intent and as the start
                // point for the parent stack below.
                Intent resultIntent = new Intent(context, GlobalLogics.s_MainActivityType); // Generic for all app , important to supply here Activity.Class as to which Activity to open
                resultIntent.PutExtra("IntentType", intentType);
                resultIntent.PutExtra("notificationId", notificationId);
                resultIntent.PutExtra("messageToDisplay", messageToDisplay);

                // The stack builder object will contain an artificial back stack for the
                // started Activity.
                // This ensures that navigating backward from the Activity leads out of
                // your application to the Home screen.
                Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(context);

                // Add the Intent that starts the Activity to the top of the stack
                stackBuilder.AddParentStack(Java.Lang.Class.FromType(GlobalLogics.s_MainActivityType));
                stackBuilder.AddNextIntent(resultIntent);

                // With UpdateCurrent, if a matching PendingIntent already exists it is kept and
                // its extras are replaced by this call's, instead of a new one being created.
                resultPendingIntent = stackBuilder.GetPendingIntent(0, (int)PendingIntentFlags.UpdateCurrent);
            }

            Logger.i(TAG, "CreateIntentToApplication Finished");
            return resultPendingIntent;
        }

        /// <summary>
        /// Returns a PendingIntent that starts the notification service with buttonType
        /// CrunchFromNotification, the contact number and notificationId, or null when
        /// GlobalLogics.s_NotificationService is unset. Of the handlers shown, only the one for a
        /// contact who was not crunched uses it.
        /// </summary>
        public static PendingIntent CreateIntentToCrunch(Context context, string normalizedPhoneNumber, int notificationId)
        {
            Logger.i(TAG, "CreateIntentToCrunch Started");

            PendingIntent displayIntent = null;

            if (GlobalLogics.s_NotificationService != null)
            {
                Intent notificationIntent = new Intent(context, GlobalLogics.s_NotificationService);
                notificationIntent.PutExtra("buttonType", CRUNCH_FROM_NOTIFICATION);
                notificationIntent.PutExtra("contactNumber", normalizedPhoneNumber);
                notificationIntent.PutExtra("notificationId", notificationId);

                // Request codes 8, 9 and 10 keep the three service PendingIntents apart. Their
                // intents target the same class and differ only in extras, which PendingIntent
                // matching ignores. With a shared code, UpdateCurrent would merge them into one
                // and overwrite buttonType with whichever was built last.
                displayIntent = PendingIntent.GetService(context, 8, notificationIntent, (PendingIntentFlags)(int)PendingIntentFlags.UpdateCurrent);
            }

            Logger.i(TAG, "CreateIntentToCrunch Finished");
            return displayIntent;
        }

        /// <summary>
        /// Creates the intent that dismisses the notification.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="cancelationString"></param>
        /// <param name="notificationId"></param>
        /// <returns></returns>
        protected PendingIntent NotificationRemovedIntent(Context context, string cancelationString, int notificationId)
        {
            // Builds the dismiss PendingIntent under request code 9. The service receives
            // buttonType dismissNotification and the notificationId. Null is returned when no
            // service type is registered.
            Logger.i(TAG, "CreateIntentToCrunch Started");

            PendingIntent displayIntent = null;
            if (GlobalLogics.s_NotificationService != null)
            {
                Intent notificationIntent = new Intent(context, GlobalLogics.s_NotificationService);
                notificationIntent.PutExtra("buttonType", DISMISS_NOTIFICATION);
                notificationIntent.PutExtra("notificationId", notificationId);
                displayIntent = PendingIntent.GetService(context, 9, notificationIntent, (PendingIntentFlags)(int)PendingIntentFlags.UpdateCurrent);
            }

            Logger.i(TAG, "CreateIntentToCrunch Finished");
            return displayIntent;
        }

        /// <summary>
        /// Returns the PendingIntent for the don't-show-again button. Under request code 10 the
        /// service receives buttonType DontShowAgain and the notificationId, or null is returned
        /// when no service type is registered.
        /// </summary>
        protected static PendingIntent NotificationRemovedIntentPermanent(Context context, int notificationId)
        {
            Logger.i(TAG, "NotificationRemovedIntentPermanent Started");

            PendingIntent displayIntent = null;
            if (GlobalLogics.s_NotificationService != null)
            {
                Intent notificationIntent = new Intent(context, GlobalLogics.s_NotificationService);
                notificationIntent.PutExtra("buttonType", DONT_SHOW_AGAIN);
                notificationIntent.PutExtra("notificationId", notificationId);
                displayIntent = PendingIntent.GetService(context, 10, notificationIntent, (PendingIntentFlags)(int)PendingIntentFlags.UpdateCurrent);
            }

            Logger.i(TAG, "NotificationRemovedIntentPermanent Finished");
            return displayIntent;
        }
    }

    /// <summary>
    /// Shows a counted tip when a contact's reported state enters silent, vibrate, in-conversation
    /// or low-battery mode. Each case is gated by its own flag getter in ApplicationTutorialLogics.
    /// </summary>
    public class TutorialNotification_Handler_FirstTime_ContactUpdated : TutorialNotification_BaseHandler
    {
        private const string TAG = "TutorialNotification_Handler_FirstTime_ContactUpdated";

        // BigIntents or Intents from the receivers
        private const string cancelationString_NotificationFirstTimeContactUpdatedSilent = "NotificationFirstTimeContactUpdatedSilent";
        private const string cancelationString_NotificationFirstTimeContactUpdatedVibrate = "NotificationFirstTimeContactUpdatedVibrate";
        private const string cancelationString_NotificationFirstTimeContactUpdatedInConversation = "NotificationFirstTimeContactUpdatedInConversation";
        private const string cancelationString_NotificationFirstTimeContactUpdatedBatteryLevelLow = "NotificationFirstTimeContactUpdatedBatteryLevelLow";

        /// <summary>
        /// WhatHasChanged returns one of these keys, and the switch in
        /// ShowNotificationFirstTimeContactUpdated matches on it. An empty string means no tracked
        /// change.
        /// </summary>
        private const string RingerModeSilent = "RingerModeSilent";
        private const string RingerModeVibrate = "RingerModeVibrate";
        private const string InConversation = "InConversation";
        private const string BatteryLevelLow = "BatteryLevelLow";

        /// <summary>
        /// Looks up the stored contact for contactNumber and compares it with updatedState. If that
        /// change passes its flag gate and the tip number is within the maximum, it posts a
        /// notification naming the contact. Every early return leaves nothing posted.
        /// </summary>
        public void ShowNotificationFirstTimeContactUpdated(Context context, string contactNumber, State updatedState)
        {
            Logger.i(TAG, "ShowNotificationFirstTimeContactUpdated Started");

            string messageToDisplay_BeginForm = string.Empty;
            string cancelationString = string.Empty;

            // A number that matches no stored contact ends the method here, since both the
            // comparison and the message text need the contact.
            Contact physicalContact = ContactsLogics.GetInstance().GetContactByPhoneNumber(context, contactNumber);
            if (physicalContact == null)
            {
                Logger.i(TAG, "ShowNotificationFirstTimeContactUpdated Finished - contact is null");
                return;
            }

            // Only one change is reported per call. WhatHasChanged tests in a fixed order, so a
            // move to silent wins over a conversation or low-battery change arriving in the same
            // state.
            string changeInState = WhatHasChanged(physicalContact, updatedState, context);

            switch (changeInState)
            {
                case RingerModeSilent:
                    // A getter result of 1 ends the method with nothing shown. Any other value
                    // picks this case's cancelation string and message and sets the flag false
                    // before the tip counter is checked, so the flag is already false even when
                    // the counter later stops the notification.
                    if (ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetIsFirstTimeSilentModeNeeded() == 1)
                    {
                        Logger.i(TAG, "ShowNotificationFirstTimeContactUpdated Finished - GetIsFirstTimeSilentModeNeeded == 1");
                        return;
                    }
                    else
                    {
                        cancelationString = cancelationString_NotificationFirstTimeContactUpdatedSilent;
                        ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeSilentModeNeeded(false);
                        messageToDisplay_BeginForm = context.Resources.GetString(Resource.String.firstTimeSilentMode);
                    }
                    break;
                case RingerModeVibrate:
                    // Vibrate follows the silent pattern; the in-conversation and low-battery
                    // cases below repeat it with their own getter, setter, cancelation string and
                    // message resource.
                    if (ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetIsFirstTimeVibrateModeNeeded() == 1)
                    {
                        Logger.i(TAG, "ShowNotificationFirstTimeContactUpdated Finished - GetIsFirstTimeVibrateModeNeeded == 1");
                        return;
                    }
                    else
                    {
                        cancelationString = cancelationString_NotificationFirstTimeContactUpdatedVibrate;
                        ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeVibrateModeNeeded(false);
                        messageToDisplay_BeginForm = context.Resources.GetString(Resource.String.firstTimeVibrateMode);
                    }
                    break;
                case InConversation:
                    if (ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetIsFirstTimeInConversationNeeded() == 1)
                    {
                        Logger.i(TAG, "ShowNotificationFirstTimeContactUpdated Finished - GetIsFirstTimeInConversationNeeded == 1");
                        return;
                    }
                    else
                    {
                        cancelationString = cancelationString_NotificationFirstTimeContactUpdatedInConversation;
                        ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInConversationNeeded(false);
                        messageToDisplay_BeginForm = context.Resources.GetString(Resource.String.firstTimeInConversation);
                    }
                    break;
                case BatteryLevelLow:
                    if (ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetIsFirstTimeLowBatteryNeeded() == 1)
                    {
                        Logger.i(TAG, "ShowNotificationFirstTimeContactUpdated Finished - GetIsFirstTimeLowBatteryNeeded == 1");
                        return;
                    }
                    else
                    {
                        cancelationString = cancelationString_NotificationFirstTimeContactUpdatedBatteryLevelLow;
                        ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeLowBatteryNeeded(false);
                        messageToDisplay_BeginForm = context.Resources.GetString(Resource.String.firstTimeLowBattery);
                    }
                    break;
                // WhatHasChanged returns only the four keys above or this empty string, so every
                // outcome of the switch is covered.
                case "":
                    Logger.i(TAG, "ShowNotificationFirstTimeContactUpdated Finished - changeInState empty");
                    return;
            }
            // In C#'s default unchecked context, the explicit long-to-int cast keeps the low 32
            // bits of the tick count. Ids can therefore be negative, and they differ between calls
            // made at different ticks.
            int notificationId = (int)System.DateTime.Now.Ticks;

            int soundId = Resource.Raw.welvafen_sound_reshit;
            Android.Net.Uri soundUri = Android.Net.Uri.Parse("android.resource://" + context.PackageName + "/raw/" + soundId);
            NotificationPriority priority = NotificationPriority.Default;

            // Get the NotificationManager object so we can setup notifications later in the method
            NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

            // Creating the notification with two cool arrows and as much info as possible
            RemoteViews tutorialView_Expanded = new RemoteViews(context.PackageName, Resource.Layout.notification_48_tutorial_expanded);
                string beginTitle = context.Resources.GetString(Resource.String.notification_tutorial_title);
                // Reads the tip number and the maximum and formats both, as strings, into the
                // title resource's {0} and {1} placeholders. With 3 and 5, the title receives "3"
                // and "5".
                int numberOfThisWelvaFenTip = ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetNumberOfNextWelvaFenTipIncreaseAndSave();
                int maximalNumberOfWelvaFenTips = ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetMaximalNumberOfWelvaFenTips();
                beginTitle = string.Format(beginTitle, numberOfThisWelvaFenTip.ToString(), maximalNumberOfWelvaFenTips.ToString());
                tutorialView_Expanded.SetTextViewText(Resource.Id.top_area_title, beginTitle);
                // Once the tip number passes the maximum, for example 6 against 5, all four state
                // flags are set false and the method returns without posting. A number equal to
                // the maximum, 5 against 5, still shows.
                if (numberOfThisWelvaFenTip > ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetMaximalNumberOfWelvaFenTips())
                {
                    ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeSilentModeNeeded(false);
                    ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeVibrateModeNeeded(false);
                    ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInConversationNeeded(false);
                    ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeLowBatteryNeeded(false);
                    Logger.i(TAG, "ShowNotificationFirstTimeContactUpdated Finished - numberOfThisTip is " + numberOfThisWelvaFenTip);
                    return;
                }

                // The chosen message resource takes the contact's display name as its only
                // argument. The same formatted text is later sent to the app by the collapsed
                // view.
                messageToDisplay_BeginForm = string.Format(messageToDisplay_BeginForm, physicalContact.DisplayName);
                tutorialView_Expanded.SetTextViewText(Resource.Id.tutorial_text, messageToDisplay_BeginForm);

                // Expanded layout roles: left is don't show again, middle dismisses, and right
                // opens the app with an empty message while its crunch variant stays hidden. Each
                // button's intent carries this notification's id.
                tutorialView_Expanded.SetOnClickPendingIntent(Resource.Id.leftButton, TutorialNotification_BaseHandler.NotificationRemovedIntentPermanent(context, notificationId));
                tutorialView_Expanded.SetImageViewResource(Resource.Id.leftButton_image, Resource.Drawable.notification_tutorial_dont_show_again);
                tutorialView_Expanded.SetTextViewText(Resource.Id.leftButton_text, context.Resources.GetString(Resource.String.dont_show_again));

                tutorialView_Expanded.SetOnClickPendingIntent(Resource.Id.middleButton, NotificationRemovedIntent(context, cancelationString, notificationId));
                tutorialView_Expanded.SetOnClickPendingIntent(Resource.Id.rightButton, TutorialNotification_BaseHandler.CreateIntentToApplication(context, intentType, notificationId, string.Empty));
                tutorialView_Expanded.SetViewVisibility(Resource.Id.rightButton_crunch, ViewStates.Gone);
                tutorialView_Expanded.SetImageViewResource(Resource.Id.rightButton_image, Resource.Drawable.notification_tutorial_go_to_app);
                tutorialView_Expanded.SetTextViewText(Resource.Id.rightButton_text, context.Resources.GetString(Resource.String.to_app));

            // Creating the notification with two cool arrows and as much info as possible
            RemoteViews tutorialView_Collapsed = new RemoteViews(context.PackageName, Resource.Layout.notification_48_tutorial_collapsed);
                // The collapsed layout shows the same counted title, and its whole area opens the
                // app with the formatted tip text as messageToDisplay.
                tutorialView_Collapsed.SetTextViewText(Resource.Id.top_area_title, beginTitle);
                tutorialView_Collapsed.SetImageViewResource(Resource.Id.top_area_image, Resource.Drawable.notification_tutorial_title_icon);
                tutorialView_Collapsed.SetOnClickPendingIntent(Resource.Id.all_collapsed, TutorialNotification_BaseHandler.CreateIntentToApplication(context, intentType, notificationId, messageToDisplay_BeginForm));

            // Build creates the notification with the tutorial icon, default priority, the raw
            // sound and auto-cancel. The custom layouts are assigned to the built object
            // afterwards, collapsed as ContentView and expanded as BigContentView.
            Notification builder = new NotificationCompat.Builder(context)
                .SetSmallIcon(Resource.Drawable.tutorial_notification_icon)
                .SetPriority((int)priority)
                .SetSound(soundUri)
                .SetAutoCancel(true)
                .Build();

            builder.ContentView = tutorialView_Collapsed;
            builder.BigContentView = tutorialView_Expanded;

            // Pass the Notification object to the system.
            notificationManager.Notify(notificationId, builder);

            Logger.i(TAG, "ShowNotificationFirstTimeContactUpdated Finished");
        }

        /// <summary>
        /// Compares the stored contact with the new state and returns the first key that matches,
        /// or an empty string. The ringer checks look for a move into silent or vibrate from
        /// another mode. Example: stored Vibrate and new Silent gives RingerModeSilent; stored
        /// Silent and new Silent skips the first check and goes on to the later ones.
        /// </summary>
        private string WhatHasChanged(Contact contact, State newFullState, Context context)
        {
            Logger.i(TAG, "WhatHasChanged Started");

            if (contact.PhoneRingerMode != PhoneRingerMode.RingerModeSilent && newFullState.RingerMode == PhoneRingerMode.RingerModeSilent)
            {
                Logger.i(TAG, "WhatHasChanged Finished - RingerModeSilent");
                return RingerModeSilent;
            }

            if (contact.PhoneRingerMode != PhoneRingerMode.RingerModeVibrate && newFullState.RingerMode == PhoneRingerMode.RingerModeVibrate)
            {
                Logger.i(TAG, "WhatHasChanged Finished - RingerModeVibrate");
                return RingerModeVibrate;
            }

            // Unlike the ringer checks, these two pair a stored contact setting with a current
            // flag in the new state rather than looking for a transition. They match on every call
            // while both conditions hold.
            if (contact.ConversationMode == ConversationMode.DoNotDisturb && newFullState.IsInConversation == true)
            {
                Logger.i(TAG, "WhatHasChanged Finished - InConversation");
                return InConversation;
            }

            if (contact.BatteryMode == BatteryMode.HibernateWhenLowBattery && newFullState.IsBatteryLow == true)
            {
                Logger.i(TAG, "WhatHasChanged Finished - BatteryLevelLow");
                return BatteryLevelLow;
            }


            Logger.i(TAG, "WhatHasChanged Finished - Nothing");
            return string.Empty;
        }
    }

    /// <summary>
    /// Shows an uncounted tip naming a contact, with only dismiss and open-app buttons. It is the
    /// only handler here that registers a receiver for its cancelation action.
    /// </summary>
    public class TutorialNotification_Handler_FirstTime_CrunchedContactIsAvailable : TutorialNotification_BaseHandler
    {
        private const string TAG = "TutorialNotification_Handler_FirstTime_CrunchedContactIsAvailable";

        // BigIntents or Intents from the receivers
        private const string cancelationString_NotificationFirstTimeCrunchedContactIsAvailable = "NotificationFirstTimeCrunchedContactIsAvailable";

        internal void ShowNotificationFirstTimeCrunchedContactIsAvailable(Context context, Contact contact)
        {
            Logger.i(TAG, "ShowNotificationFirstTimeCrunchedContactIsAvailable Started");

            // The flag is set false before anything is built, so it stays false even if a later
            // step throws.
            ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeCrunchCameBackNeeded(false);

            // The notification id, sound URI and priority are set up the same way as in the
            // contact-updated handler.
            int notificationId = (int)System.DateTime.Now.Ticks;

            int soundId = Resource.Raw.welvafen_sound_reshit;
            Android.Net.Uri soundUri = Android.Net.Uri.Parse("android.resource://" + context.PackageName + "/raw/" + soundId);
            NotificationPriority priority = NotificationPriority.Default;

            // A NotificationCancellationReceiver typed on GCMNotificationData is created for this
            // notificationId. It is registered on the given context for intents whose action is
            // this handler's cancelation string.
            NotificationCancellationReceiver<GCMNotificationData> receiverInstance = new NotificationCancellationReceiver<GCMNotificationData>(notificationId);
            receiverInstance.RegisterReceiver(context, new IntentFilter(TutorialNotification_Handler_FirstTime_CrunchedContactIsAvailable.cancelationString_NotificationFirstTimeCrunchedContactIsAvailable));

            NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

            RemoteViews tutorialView_Expanded = new RemoteViews(context.PackageName, Resource.Layout.notification_48_tutorial_expanded);
            // The no-count title resource is used, so this tip never calls the tip counter and has
            // no maximum to stop it.
            string beginTitle = context.Resources.GetString(Resource.String.notification_tutorial_title_no_count);
            string messageToDisplay_BeginForm = context.Resources.GetString(Resource.String.tutorial_text_crunched_contact_is_available);
            messageToDisplay_BeginForm = string.Format(messageToDisplay_BeginForm, contact.DisplayName);
                tutorialView_Expanded.SetTextViewText(Resource.Id.tutorial_text, messageToDisplay_BeginForm);

                // The left button's image and text are hidden, which leaves dismiss in the middle
                // and open-app on the right.
                tutorialView_Expanded.SetViewVisibility(Resource.Id.leftButton_image, ViewStates.Gone);
                tutorialView_Expanded.SetViewVisibility(Resource.Id.leftButton_text, ViewStates.Gone);

                tutorialView_Expanded.SetOnClickPendingIntent(Resource.Id.middleButton, NotificationRemovedIntent(context, cancelationString_NotificationFirstTimeCrunchedContactIsAvailable, notificationId));
                tutorialView_Expanded.SetOnClickPendingIntent(Resource.Id.rightButton, TutorialNotification_BaseHandler.CreateIntentToApplication(context, intentType, notificationId, string.Empty));
                tutorialView_Expanded.SetViewVisibility(Resource.Id.rightButton_crunch, ViewStates.Gone);
                tutorialView_Expanded.SetImageViewResource(Resource.Id.rightButton_image, Resource.Drawable.notification_tutorial_go_to_app);
                tutorialView_Expanded.SetTextViewText(Resource.Id.rightButton_text, context.Resources.GetString(Resource.String.to_app));

            // Creating the notification with two cool arrows and as much info as possible
            RemoteViews tutorialView_Collapsed = new RemoteViews(context.PackageName, Resource.Layout.notification_48_tutorial_collapsed);
                tutorialView_Collapsed.SetTextViewText(Resource.Id.top_area_title, beginTitle);
                tutorialView_Collapsed.SetImageViewResource(Resource.Id.top_area_image, Resource.Drawable.notification_tutorial_title_icon);
                // As in the counted tips, the whole collapsed area opens the app and passes the
                // formatted message.
                tutorialView_Collapsed.SetOnClickPendingIntent(Resource.Id.all_collapsed, TutorialNotification_BaseHandler.CreateIntentToApplication(context, intentType, notificationId, messageToDisplay_BeginForm));

            // Uses the app icon instead of the tutorial icon set by the counted tips.
            Notification builder = new NotificationCompat.Builder(context)
                .SetSmallIcon(Resource.Drawable.icon_welvafen)
                .SetPriority((int)priority)
                .SetSound(soundUri)
                .SetAutoCancel(true)
                .Build();

            builder.ContentView = tutorialView_Collapsed;
            builder.BigContentView = tutorialView_Expanded;

            // Pass the Notification object to the system.
            notificationManager.Notify(notificationId, builder);

            Logger.i(TAG, "ShowNotificationFirstTimeCrunchedContactIsAvailable Finished");
        }
    }

    /// <summary>
    /// Shows a counted tip naming displayName, with dismiss, open-app and a crunch button that
    /// sends normalizedPhoneNumber to the notification service.
    /// </summary>
    public class TutorialNotification_Handler_FirstTime_DidntCrunchSomeoneWhoWasDuringCall : TutorialNotification_BaseHandler
    {
        private const string TAG = "TutorialNotification_Handler_FirstTime_DidntCrunchSomeoneWhoWasDuringCall";

        // BigIntents or Intents from the receivers
        private const string cancelationString_NotificationFirstTimeInPopupNotCrunched_Removed = "NotificationFirstTimeInPopupNotCrunched_Removed";

        public void ShowNotificationFirstTimeInPopupNotCrunched(Context context, string displayName, string normalizedPhoneNumber)
        {
            Logger.i(TAG, "ShowNotificationFirstTimeInPopupNotCrunched Started");

            // The flag is set false up front, and again if the counter has passed its maximum, so
            // the flag ends up false whether or not the tip is posted.
            ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInPopupNotCrunchedNeeded(false);

            int notificationId = (int)System.DateTime.Now.Ticks;

            int soundId = Resource.Raw.welvafen_sound_reshit;
            Android.Net.Uri soundUri = Android.Net.Uri.Parse("android.resource://" + context.PackageName + "/raw/" + soundId);
            NotificationPriority priority = NotificationPriority.Default;

            // Get the NotificationManager object so we can setup notifications later in the method
            NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

            // Creating the notification with two cool arrows and as much info as possible
            RemoteViews tutorialView_Expanded = new RemoteViews(context.PackageName, Resource.Layout.notification_48_tutorial_expanded);
                string beginTitle = context.Resources.GetString(Resource.String.notification_tutorial_title);
                // Tip-number read and title formatting work as in the contact-updated handler.
                // Here, only this handler's flag is cleared when the number passes the maximum,
                // for example 6 against 5.
                int numberOfThisWelvaFenTip = ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetNumberOfNextWelvaFenTipIncreaseAndSave();
                int maximalNumberOfWelvaFenTips = ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetMaximalNumberOfWelvaFenTips();
                beginTitle = string.Format(beginTitle, numberOfThisWelvaFenTip.ToString(), maximalNumberOfWelvaFenTips.ToString());
                tutorialView_Expanded.SetTextViewText(Resource.Id.top_area_title, beginTitle);
                if (numberOfThisWelvaFenTip > ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetMaximalNumberOfWelvaFenTips())
                {
                    ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInPopupNotCrunchedNeeded(false);
                    Logger.i(TAG, "ShowNotificationFirstTimeInPopupNotCrunched Finished - numberOfThisTip is " + numberOfThisWelvaFenTip);
                    return;
                }

                string messageToDisplay_BeginForm = context.Resources.GetString(Resource.String.tutorial_text_called_contact_not_crunched);
                messageToDisplay_BeginForm = string.Format(messageToDisplay_BeginForm, displayName);
                tutorialView_Expanded.SetTextViewText(Resource.Id.tutorial_text, messageToDisplay_BeginForm);

                // This layout shifts the button roles: left dismisses, middle opens the app with
                // an empty message, and right holds the crunch button.
                tutorialView_Expanded.SetOnClickPendingIntent(Resource.Id.leftButton, NotificationRemovedIntent(context, cancelationString_NotificationFirstTimeInPopupNotCrunched_Removed, notificationId));
                tutorialView_Expanded.SetImageViewResource(Resource.Id.leftButton_image, Resource.Drawable.notification_tutorial_dismiss);
                tutorialView_Expanded.SetTextViewText(Resource.Id.leftButton_text, context.Resources.GetString(Resource.String.dismiss));

                tutorialView_Expanded.SetOnClickPendingIntent(Resource.Id.middleButton, TutorialNotification_BaseHandler.CreateIntentToApplication(context, intentType, notificationId, string.Empty));
                tutorialView_Expanded.SetImageViewResource(Resource.Id.middleButton_image, Resource.Drawable.notification_tutorial_go_to_app);
                tutorialView_Expanded.SetTextViewText(Resource.Id.middleButton_text, context.Resources.GetString(Resource.String.to_app));

                // The crunch view is made visible and the plain right image and text are hidden.
                // This is the reverse of the other three handlers, which each hide
                // rightButton_crunch.
                tutorialView_Expanded.SetOnClickPendingIntent(Resource.Id.rightButton_crunch, TutorialNotification_BaseHandler.CreateIntentToCrunch(context, normalizedPhoneNumber, notificationId));
                tutorialView_Expanded.SetViewVisibility(Resource.Id.rightButton_crunch, ViewStates.Visible);
                tutorialView_Expanded.SetViewVisibility(Resource.Id.rightButton_image, ViewStates.Gone);
                tutorialView_Expanded.SetViewVisibility(Resource.Id.rightButton_text, ViewStates.Gone);

            // Creating the notification with two cool arrows and as much info as possible
            RemoteViews tutorialView_Collapsed = new RemoteViews(context.PackageName, Resource.Layout.notification_48_tutorial_collapsed);
                tutorialView_Collapsed.SetTextViewText(Resource.Id.top_area_title, beginTitle);
                tutorialView_Collapsed.SetImageViewResource(Resource.Id.top_area_image, Resource.Drawable.notification_tutorial_title_icon);
                tutorialView_Collapsed.SetOnClickPendingIntent(Resource.Id.all_collapsed, TutorialNotification_BaseHandler.CreateIntentToApplication(context, intentType, notificationId, messageToDisplay_BeginForm));

            Notification builder = new NotificationCompat.Builder(context)
                .SetSmallIcon(Resource.Drawable.tutorial_notification_icon)
                .SetPriority((int)priority)
                .SetSound(soundUri)
                .SetAutoCancel(true)
                .Build();

            builder.ContentView = tutorialView_Collapsed;
            builder.BigContentView = tutorialView_Expanded;

            // Pass the Notification object to the system.
            notificationManager.Notify(notificationId, builder);

            Logger.i(TAG, "ShowNotificationFirstTimeInPopupNotCrunched Finished");
        }
    }

    /// <summary>
    /// Shows an uncounted tip naming a contact, with dismiss and open-app buttons. The layout
    /// matches the crunched-contact-available tip, but no receiver is registered.
    /// </summary>
    public class TutorialNotification_Handler_FirstTime_IWasCrunched : TutorialNotification_BaseHandler
    {
        private const string TAG = "TutorialNotification_Handler_FirstTime_IWasCrunched";

        // BigIntents or Intents from the receivers
        private const string cancelationString_NotificationFirstTimeIWasCrunched = "NotificationFirstTimeIWasCrunched";

        internal void ShowNotificationFirstTimeIWasCrunched(Context context, Contact contact)
        {
            Logger.i(TAG, "ShowNotificationFirstTimeIWasCrunched Started");

            // The flag is set false first. No counter check follows, so after this line only an
            // exception can stop the notification.
            ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeIWasCrunchedNeeded(false);

            int notificationId = (int)System.DateTime.Now.Ticks;

            int soundId = Resource.Raw.welvafen_sound_reshit;
            Android.Net.Uri soundUri = Android.Net.Uri.Parse("android.resource://" + context.PackageName + "/raw/" + soundId);
            NotificationPriority priority = NotificationPriority.Default;

            // Get the NotificationManager object so we can setup notifications later in the method
            NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

            // Creating the notification with two cool arrows and as much info as possible
            RemoteViews tutorialView_Expanded = new RemoteViews(context.PackageName, Resource.Layout.notification_48_tutorial_expanded);

            // The no-count title is set on both layouts, and the tip counter is never read.
            string beginTitle = context.Resources.GetString(Resource.String.notification_tutorial_title_no_count);
                tutorialView_Expanded.SetTextViewText(Resource.Id.top_area_title, beginTitle);

                string messageToDisplay_BeginForm = context.Resources.GetString(Resource.String.tutorial_text_first_time_you_were_crunched);
                messageToDisplay_BeginForm = string.Format(messageToDisplay_BeginForm, contact.DisplayName);
                tutorialView_Expanded.SetTextViewText(Resource.Id.tutorial_text, messageToDisplay_BeginForm);

                tutorialView_Expanded.SetViewVisibility(Resource.Id.leftButton_image, ViewStates.Gone);
                tutorialView_Expanded.SetViewVisibility(Resource.Id.leftButton_text, ViewStates.Gone);

                // Middle dismisses with this handler's cancelation string, and right opens the app
                // with an empty message. The left button's image and text are hidden above.
                tutorialView_Expanded.SetOnClickPendingIntent(Resource.Id.middleButton, NotificationRemovedIntent(context, cancelationString_NotificationFirstTimeIWasCrunched, notificationId));
                tutorialView_Expanded.SetOnClickPendingIntent(Resource.Id.rightButton, TutorialNotification_BaseHandler.CreateIntentToApplication(context, intentType, notificationId, string.Empty));
                tutorialView_Expanded.SetViewVisibility(Resource.Id.rightButton_crunch, ViewStates.Gone);
                tutorialView_Expanded.SetImageViewResource(Resource.Id.rightButton_image, Resource.Drawable.notification_tutorial_go_to_app);
                tutorialView_Expanded.SetTextViewText(Resource.Id.rightButton_text, context.Resources.GetString(Resource.String.to_app));

                // Creating the notification with two cool arrows and as much info as possible
            RemoteViews tutorialView_Collapsed = new RemoteViews(context.PackageName, Resource.Layout.notification_48_tutorial_collapsed);
                tutorialView_Collapsed.SetTextViewText(Resource.Id.top_area_title, beginTitle);
                tutorialView_Collapsed.SetImageViewResource(Resource.Id.top_area_image, Resource.Drawable.notification_tutorial_title_icon);
                tutorialView_Collapsed.SetOnClickPendingIntent(Resource.Id.all_collapsed, TutorialNotification_BaseHandler.CreateIntentToApplication(context, intentType, notificationId, messageToDisplay_BeginForm));

            // Built with the app icon, default priority, the raw sound and auto-cancel. The custom
            // layouts are attached after Build, as in the other handlers.
            Notification builder = new NotificationCompat.Builder(context)
                .SetSmallIcon(Resource.Drawable.icon_welvafen)
                .SetPriority((int)priority)
                .SetSound(soundUri)
                .SetAutoCancel(true)
                .Build();

            builder.ContentView = tutorialView_Collapsed;
            builder.BigContentView = tutorialView_Expanded;

            // Pass the Notification object to the system.
            notificationManager.Notify(notificationId, builder);

            Logger.i(TAG, "ShowNotificationFirstTimeIWasCrunched Finished");
        }
    }
}
