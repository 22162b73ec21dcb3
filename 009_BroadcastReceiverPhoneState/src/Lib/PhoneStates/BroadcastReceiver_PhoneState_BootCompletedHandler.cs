/*
 * After a boot broadcast, the handler only starts an intent service, and that service restores the
 * device's state and background work. The service calls the base UpdateServerAndLocalDB with two
 * overrides: one sends the full state through FullStateSender, the other marks the user as back
 * from shutdown. It then re-arms or refreshes the stored business crunch notifications and starts
 * the notification widget service when that is enabled. Last, it starts the contacts observer, at
 * most one VoIP detection service and the two calendar observers, then resyncs calendar events.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

using WelvaFen.DAL.Models;
using static WelvaFen.Global;
using WelvaFen.Logics;
using C = SharedCommuncationObjects;
using WelvaFen.Logics.MyProfile;
using WelvaFen.Helpers;
using WelvaFen.Logics.BusinessPopup;

namespace WelvaFen.PhoneState
{
    // BootCompleted
    class BroadcastReceiver_PhoneState_BootCompletedHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        private static String TAG = "BroadcastReceiver_PhoneState_BootCompletedHandler";

        public BroadcastReceiver_PhoneState_BootCompletedHandler(Context context, Intent intent)
            : base(context, intent)
        {
            Logger.i(TAG, "C'tor Called");
        }

        public override void Handle()
        {
            Logger.i(TAG, "Handle Started");

            Intent intentService = new Intent(m_Context, typeof(IntentService_PhoneState_BootCompleted));
            m_Context.StartService(intentService);

            Logger.i(TAG, "Handle Finished");
        }
    }

    [Service]
    class IntentService_PhoneState_BootCompleted : IntentService_PhoneState_Base
    {
        private static String TAG = "IntentService_PhoneState_BootCompleted";

        /// <summary>
        /// None of these steps is wrapped in try/catch, so an exception at any step skips every
        /// step after it.
        /// </summary>
        protected override void OnHandleIntent(Intent intent)
        {
            Logger.i(TAG, "OnHandleIntent Started");

            UpdateServerAndLocalDB(intent);

            UpdateBusinessPopupCrunchNotifications();
            
            Logger.i(TAG, "OnHandleIntent 1");
            if (WelvaFenSharedPreferences.GetIsDisplayNotificationWidget())
            {
                Logger.i(TAG, "OnHandleIntent 2");
                // The widget service type is held in a static field; when it is null, the widget
                // service is skipped even if the preference is on.
                if (GlobalLogics.s_WidgetNotificationServiceType != null)
                {
                    Logger.i(TAG, "OnHandleIntent 3");
                    Intent _serviceIntent = new Intent(this, GlobalLogics.s_WidgetNotificationServiceType);
                    _serviceIntent.PutExtra("view", "start");
                    this.StartService(_serviceIntent);
                }
            }
            Logger.i(TAG, "OnHandleIntent 4");

            StartService(new Intent(this, typeof(WelvaFen.Logics.Contacts.ChangesInContacts_Observer_Service)));

            // The optimized VoIP service takes precedence. The simple one starts only when the
            // optimized setting is false and the simple setting is true, and with neither setting
            // on, no VoIP service starts.
            if (InitSettings.getInstance(this).getBooleanValue(InitSettingsConsts.VOIP_DETECTION_OPTIMIZED_SERVICE))
            {
                StartService(new Intent(this, typeof(WelvaFen.Logics.PhoneStates.PhoneState.Voip_Service_Optimize)));
            }
            else if (InitSettings.getInstance(this).getBooleanValue(InitSettingsConsts.VOIP_DETECTION_SIMPLE_SERVICE))
            {
                StartService(new Intent(this, typeof(WelvaFen.Logics.PhoneStates.PhoneState.Voip_Service_Simple)));
            }

            StartService(new Intent(this, typeof(WelvaFen.Logics.Calendar.ChangesInCalendarsEvents_Observer_Service)));
            StartService(new Intent(this, typeof(WelvaFen.Logics.Calendar.ChangesInCalendarsInstances_Observer_Service)));

            WelvaFen.Logics.Calendar.CalendarLogics.ReSyncCalendarEventsIfNeeded(this, null);

            Logger.i(TAG, "OnHandleIntent Finished");
        }

        protected override void AddPendingAction()
        {
            Logger.i(TAG, "AddPendingAction Called");
        }

        /// <summary>
        /// Replaces the base full-state send with FullStateSender and returns its response
        /// unchanged.
        /// </summary>
        protected override SharedCommuncationObjects.BaseResponse SendMyFullStateToServer()
        {
            Logger.i(TAG, "SendMyFullStateToServer Started");

            FullStateSender fullStateSender = new FullStateSender(this);

            SharedCommuncationObjects.BaseResponse response = fullStateSender.SendFullState();

            Logger.i(TAG, "SendMyFullStateToServer Finished");

            return response;
        }

        protected override void UpdateLocalDb(Intent intent)
        {
            Logger.i(TAG, "UpdateLocalDb Started");

            // Marks the user as back to life after boot, stamps the record time and writes the
            // user back; unlike the battery override, this does not notify profile listeners.
            m_User.ShutDownMode = C.ShutDownMode.BackToLife;
            m_User.LastRecordDate = System.DateTime.Now;
            UserUtils.User = m_User;

            Logger.i(TAG, "UpdateLocalDb Finished");
        }

        /// <summary>
        /// Compares each stored crunch notification's NextToggleTime with CurrentTimeMillis, so the
        /// value is in epoch milliseconds. A future time gets an RTC wake-up alarm aimed at the
        /// crunch receiver. A past or current time starts a fresh business-details request whose
        /// callback runs the crunch action.
        /// </summary>
        protected void UpdateBusinessPopupCrunchNotifications()
        {
            Logger.i(TAG, "UpdateBusinessPopupCrunchNotifications Started");

            List<WelvaFen.DAL.Models.BusinessCrunchNotification> businessCrunchNotifications = WelvaFen.DAL.WelvaFenDB_BusinessCrunchNotifications.GetAllBusinessCrunchesNotifications();
            foreach (WelvaFen.DAL.Models.BusinessCrunchNotification bcn in businessCrunchNotifications)
            {
                if (bcn.NextToggleTime > Java.Lang.JavaSystem.CurrentTimeMillis())
                {
                    Logger.i(TAG, "UpdateBusinessPopupCrunchNotifications 1");
                    AlarmManager am = (AlarmManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.AlarmService);
                    WelvaFen.Notifications.BusinessPopup_AlarmReciverToCrunchAction businessPopupReceiver = new WelvaFen.Notifications.BusinessPopup_AlarmReciverToCrunchAction();
                    // Each pass builds an equal PendingIntent (same receiver, action
                    // businessPopupCrunch and request code 1), because extras do not count toward
                    // equality. UpdateCurrent therefore overwrites the phone number and name, and
                    // Set replaces the earlier alarm, so only the last future entry in the list
                    // stays scheduled.
                    Intent i = new Intent(Android.App.Application.Context, businessPopupReceiver.Class);
                    i.SetAction("businessPopupCrunch");
                    i.PutExtra("businessPhoneNumber", bcn.PhoneNumber);
                    i.PutExtra("businessName", bcn.Name);
                    PendingIntent ip = PendingIntent.GetBroadcast(Android.App.Application.Context, 1, i, PendingIntentFlags.UpdateCurrent);
                    am.Set(AlarmType.RtcWakeup, bcn.NextToggleTime, ip);
                    // Saves an entry with the same phone number, name and toggle time back through
                    // the add-or-update call.
                    DAL.WelvaFenDB_BusinessCrunchNotifications.AddOrUpdateBusinessCrunchNotificationDetails(new DAL.Models.BusinessCrunchNotification { PhoneNumber = bcn.PhoneNumber, Name = bcn.Name, NextToggleTime = bcn.NextToggleTime });
                }
                else 
                {
                    Logger.i(TAG, "UpdateBusinessPopupCrunchNotifications 2");
                    // Each past entry gets its own new callback object for its details request.
                    Logics.BusinessPopup.BusinessPopupLogics.RequestBusinessDetails(Android.App.Application.Context, bcn.PhoneNumber, new BusinessPopupOperationsNotificationsImpl());
                }

                Logger.i(TAG, "UpdateBusinessPopupCrunchNotifications Finished");
            }
        }

        /// <summary>
        /// Callback for the details request: it builds a crunch action from the model's next
        /// open/close change, marks the model as crunched and runs the action with false as the
        /// second argument.
        /// </summary>
        public class BusinessPopupOperationsNotificationsImpl : IBusinessPopupOperations
        {
            void IBusinessPopupOperations.GotBusinessPopupDetails(string phoneNumber, bool succeeded, BusinessPopupModel businessPopupModel)
            {
                Logger.i(TAG, "BusinessPopupOperationsNotificationsImpl-GotBusinessPopupDetails Started");

                BusinessAction_Crunch businessCrunch = new BusinessAction_Crunch(businessPopupModel.NextChangeOpen_Close);
                businessPopupModel.isCrunched = true;
                businessCrunch.Run(businessPopupModel, false);

                Logger.i(TAG, "BusinessPopupOperationsNotificationsImpl-GotBusinessPopupDetails Finished");
            }
        }
    }
}
