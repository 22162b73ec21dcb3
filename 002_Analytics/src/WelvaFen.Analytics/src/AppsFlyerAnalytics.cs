/*
 * Sends AppsFlyer tracking events for an Android app. Init registers the key read from the app's
 * string resources and starts tracking. Each other method sends one named event, mostly carrying
 * the user serial number read from Analytics_Base.MsKey. The milestone methods read a per-action
 * counter from WelvaFenSharedPreferences, add one, write it back, and send their event only on the
 * call where the new total equals a threshold constant. Init is the only place the key is set, so
 * events tracked before it run go out without one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Telephony;
using WelvaFen.Helpers;
using Com.Appsflyer;
using System.Threading;


namespace WelvaFen.Analytics
{
    public static class AppsFlyerAnalytics
    {
        private const string TAG = "AppsFlyerAnalytics";

        //Number of times that we will wait until we send the specific event
        private const int SEND_EVENT_WHEN_OPENED_THE_APP_NUMBER_OF_TIMES                    = 5;
        /// <summary>
        /// Counters are compared to these with equality, so each milestone event fires on exactly
        /// one call: the third call gives a new total of 3 and sends, while the fourth gives 4 and
        /// the count keeps growing without sending again.
        /// </summary>
        private const int SEND_EVENT_WHEN_INVITED_SINGLE_CONTACT_TO_APP_NUMBER_OF_TIMES     = 3;
        private const int SEND_EVENT_WHEN_OPENED_WINDOW_INVITE_ALL_CONTACTS_TO_APP_NUMBER_OF_TIMES = 3;
        private const int SEND_EVENT_WHEN_COMMUNICATED_CONTACTS_NUMBER_OF_TIMES = 5;
        private const int SEND_EVENT_WHEN_CRUNCH_CYCLE_COMPLETED_NUMBER_OF_TIMES = 2;

        /// <summary>
        /// The key comes from the APPSFLYER_KEY string resource of the given context; SendTracking
        /// then uses that same context.
        /// </summary>
        public static void Init(Context context)
        {
            AppsFlyerLib.SetAppsFlyerKey(context.Resources.GetString(Resource.String.APPSFLYER_KEY));
            AppsFlyerLib.SendTracking(context);
        }

        //This event should be sent after the user has completed the Registration process.
        public static void UserRegistered(Context context, string language, int numOfWelvaFenFriends)
        {
            Logger.i(TAG, "UserRegistered Started");
            // The dictionary values are Java.Lang.Object, and strings convert to it implicitly, so
            // every value here is sent as text; a friend count of 12 goes out as "12".
            Dictionary<string, Java.Lang.Object> eventValue = new Dictionary<string, Java.Lang.Object>();
            eventValue.Add("UserSerialNumber", WelvaFen.Analytics.Analytics_Base.MsKey.ToString());
            eventValue.Add("UserLanguage", language);
            eventValue.Add("WelvaFenFriends", numOfWelvaFenFriends.ToString());
            AppsFlyerLib.TrackEvent(context, "User Registered", eventValue);
            Logger.i(TAG, "UserRegistered Finished");
        }

        /// <summary>
        /// Only a window closed without registering produces an event, and that event carries an
        /// empty value map with no serial number; a registered user produces only the two log
        /// lines.
        /// </summary>
        public static void ClosedRegistrationWindow(Context context, bool isRegistered)
        {
            Logger.i(TAG, "ClosedRegistrationWindow Started");
            if (!isRegistered)
            {
                Dictionary<string, Java.Lang.Object> eventValue = new Dictionary<string, Java.Lang.Object>();
                AppsFlyerLib.TrackEvent(context, "Opened Registration But Didnt Register", eventValue);
            }
            Logger.i(TAG, "ClosedRegistrationWindow Finished");
        }
     
        //When the main activity of a user is opened for the 5th time in total, this event will be sent (once per user).
        public static void OpenedMainActivity(Context context)
        {
            Logger.i(TAG, "OpenedMainActivity Started");

            // The counter update and any event run on a thread-pool thread, so this method
            // returns, and may log Finished, before the counter is written; the captured context
            // is used later on that thread.
            ThreadPool.QueueUserWorkItem(o =>
            {
                Logger.i(TAG, "OpenedMainActivity Thread Started");
                // A stored value of 4 becomes 5 here, is saved, and matches the threshold, so the
                // event is sent; a stored 5 becomes 6 and nothing is sent.
                int numberOfTimesOpenedTheApp = WelvaFenSharedPreferences.GetNumberOfTimesOpenedTheApp() + 1;
                WelvaFenSharedPreferences.SetNumberOfTimesOpenedTheApp(numberOfTimesOpenedTheApp);

                if (numberOfTimesOpenedTheApp == SEND_EVENT_WHEN_OPENED_THE_APP_NUMBER_OF_TIMES)
                {
                    Dictionary<string, Java.Lang.Object> eventValue = new Dictionary<string, Java.Lang.Object>();
                    eventValue.Add("UserSerialNumber", WelvaFen.Analytics.Analytics_Base.MsKey.ToString());
                    AppsFlyerLib.TrackEvent(context, "Opened The App 5 Times", eventValue);
                }
                Logger.i(TAG, "OpenedMainActivity Thread Finished");
            });

            Logger.i(TAG, "OpenedMainActivity Finished");
        }

        //When a user invited a single contact, this event will be sent the 3rd time (once per user).
        public static void InvitedSingleContactToApp(Context context)
        {
            Logger.i(TAG, "InvitedSingleContactToApp Started");

            // Unlike OpenedMainActivity, this read, increment and write run on the caller's
            // thread, so the preference is updated before the method returns.
            int numberOfTimesInvitedSingleContactToApp = WelvaFenSharedPreferences.GetNumberOfTimesInvitedSingleContactToApp() + 1;
            WelvaFenSharedPreferences.SetNumberOfTimesInvitedSingleContactToApp(numberOfTimesInvitedSingleContactToApp);

            if (numberOfTimesInvitedSingleContactToApp == SEND_EVENT_WHEN_INVITED_SINGLE_CONTACT_TO_APP_NUMBER_OF_TIMES)
            {
                Dictionary<string, Java.Lang.Object> eventValue = new Dictionary<string, Java.Lang.Object>();
                eventValue.Add("UserSerialNumber", WelvaFen.Analytics.Analytics_Base.MsKey.ToString());
                AppsFlyerLib.TrackEvent(context, "Invited Single Contact To App 3 Times", eventValue);
            }

            Logger.i(TAG, "InvitedSingleContactToApp Finished");
        }

        //When a user opened the invite all contacts to welvafen window, this event will be sent the 3rd time (once per user).
        public static void OpenedWindowInviteAllContactsToApp(Context context)
        {
            Logger.i(TAG, "OpenedWindowInviteAllContactsToApp Started");

            // The stored counter counts openings of the invite-all window, one per call, whatever
            // the variable name suggests.
            int numberOfTimesInvitedAllContactsToApp  = WelvaFenSharedPreferences.GetNumberOfTimesOpenedWindowInviteAllContactsToApp() + 1;
            WelvaFenSharedPreferences.SetNumberOfTimesOpenedWindowInviteAllContactsToApp(numberOfTimesInvitedAllContactsToApp);

            if (numberOfTimesInvitedAllContactsToApp == SEND_EVENT_WHEN_OPENED_WINDOW_INVITE_ALL_CONTACTS_TO_APP_NUMBER_OF_TIMES)
            {
                Dictionary<string, Java.Lang.Object> eventValue = new Dictionary<string, Java.Lang.Object>();
                eventValue.Add("UserSerialNumber", WelvaFen.Analytics.Analytics_Base.MsKey.ToString());
                AppsFlyerLib.TrackEvent(context, "Opened Window Invite All Contacts To App 3 Times", eventValue);
            }

            Logger.i(TAG, "OpenedWindowInviteAllContactsToApp Finished");
        }

        //When a user communicates a contact 5 times, this event will be sent (once per user).
        public static void CommunicatedContact(Context context)
        {
            Logger.i(TAG, "CommunicatedContact Started");

            // Each call counts once regardless of which contact was communicated; the fifth call
            // overall sends the event.
            int numberOfTimesCommunicatedContacts = WelvaFenSharedPreferences.GetNumberOfTimesCommunicatedContacts() + 1;
            WelvaFenSharedPreferences.SetNumberOfTimesCommunicatedContacts(numberOfTimesCommunicatedContacts);

            if (numberOfTimesCommunicatedContacts == SEND_EVENT_WHEN_COMMUNICATED_CONTACTS_NUMBER_OF_TIMES)
            {
                Dictionary<string, Java.Lang.Object> eventValue = new Dictionary<string, Java.Lang.Object>();
                eventValue.Add("UserSerialNumber", WelvaFen.Analytics.Analytics_Base.MsKey.ToString());
                AppsFlyerLib.TrackEvent(context, "Communicated Contacts 5 Times", eventValue);
            }

            Logger.i(TAG, "CommunicatedContact Finished");
        }

        //When a user clicked to rate us, this event will be sent every time
        public static void ClickedRateUs(Context context)
        {
            Logger.i(TAG, "ClickedRateUs Started");

            // No counter is kept here, so every call sends the event.
            Dictionary<string, Java.Lang.Object> eventValue = new Dictionary<string, Java.Lang.Object>();
            eventValue.Add("UserSerialNumber", WelvaFen.Analytics.Analytics_Base.MsKey.ToString());
            AppsFlyerLib.TrackEvent(context, "Clicked Rate Us", eventValue);

            Logger.i(TAG, "ClickedRateUs Finished");
        }
        
        //When a cycle of The CRunch game is finished, this event will be sent the second time (once per user). 
        public static void CrunchedContactBacameAvailable(Context context)
        {
            Logger.i(TAG, "CrunchedContactBacameAvailable Started");

            // The stored count starts the sequence; with 1 already stored, this call makes it 2
            // and the event is sent.
            int numberOfTimesCrunchCycleCompleted  = WelvaFenSharedPreferences.GetNumberOfTimesCrunchCycleCompleted() + 1;
            WelvaFenSharedPreferences.SetNumberOfTimesCrunchCycleCompleted(numberOfTimesCrunchCycleCompleted);

            if (numberOfTimesCrunchCycleCompleted == SEND_EVENT_WHEN_CRUNCH_CYCLE_COMPLETED_NUMBER_OF_TIMES)
            {
                Dictionary<string, Java.Lang.Object> eventValue = new Dictionary<string, Java.Lang.Object>();
                eventValue.Add("UserSerialNumber", WelvaFen.Analytics.Analytics_Base.MsKey.ToString());
                AppsFlyerLib.TrackEvent(context, "Crunch Cycle Completed 2 Times", eventValue);
            }

            Logger.i(TAG, "CrunchedContactBacameAvailable Finished");
        }
    }
}
