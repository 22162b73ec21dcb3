/*
 * Holds process-wide static state for a notification widget's contact list. It loads up to 10 of
 * the most relevant contacts and their normalized numbers, and caches per-number full-state models
 * that arrive through a registered callback. It also tracks which number is currently selected and
 * maps a state model to an availability drawable. InitLogics must run first, because it supplies
 * the service and callback object that SetWidgetAsShown/SetWidgetAsHidden register and unregister.
 * Selecting a number bumps a generation counter, requests fresh states and schedules a close task
 * that reaches the service on its main looper only if no newer selection happened; crunch
 * callbacks update cached flags and forward results to the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

using Java.Lang;
using Java.Util.Concurrent;

using DataObjects;

using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.Crunches;
using WelvaFen.UI;

namespace WelvaFen.UI.Widget
{
    public class WidgetNotificationLogics
    {
        private const string TAG = "WidgetNotificationLogics";

        /// <summary>
        /// Runs on a scheduler thread after the close delay. It captures the generation counter at
        /// scheduling time so that a later selection can cancel it. Example: selecting A sets the
        /// counter to 1 and the task holds 1; selecting B before the delay sets it to 2, so A's
        /// task finds 1 != 2 and returns without closing.
        /// </summary>
        public class WidgetCloseContactDetailsTimerEvents : Java.Lang.Object, IRunnable
        {
            #region Private Members

            private WidgetNotificationService m_WidgetNotificationService;
            private int m_IncrementalNumOfClosingContactDetails;

            #endregion // Private Members


            #region Ctor

            public WidgetCloseContactDetailsTimerEvents(WidgetNotificationService widgetNotificationService, int incrementalNumOfClosingContactDetails)
            {
                m_WidgetNotificationService = widgetNotificationService;
                m_IncrementalNumOfClosingContactDetails = incrementalNumOfClosingContactDetails;
            }

            #endregion // Ctor


            #region IRunnable Imp

            public void Run()
            {
                // The counter is also incremented when the same number is selected again, and in
                // that case no new task is scheduled. The pending task then finds a stale value
                // and does nothing.
                if (s_IncrementalNumberOfReplacingContactDetails != m_IncrementalNumOfClosingContactDetails)
                {
                    // Not the latest replacing call - nothing to close
                    return;
                }

                // The Handler is bound to the service's main looper, so the posted runnable runs
                // on the UI thread instead of the scheduler thread that called Run.
                Handler uiHandler = new Handler(m_WidgetNotificationService.MainLooper);
                WidgetCloseContactDetailsRunnable myRunnable = new WidgetCloseContactDetailsRunnable(m_WidgetNotificationService);
                uiHandler.Post(myRunnable);
            }

            #endregion // IRunnable Imp
        }

        // Helper class to handle contact details timer events
        private class WidgetCloseContactDetailsRunnable : Java.Lang.Object, IRunnable
        {
            #region Private Members

            private WidgetNotificationService m_WidgetNotificationService;

            #endregion // Private Members


            #region Ctor

            public WidgetCloseContactDetailsRunnable(WidgetNotificationService widgetNotificationService)
            {
                m_WidgetNotificationService = widgetNotificationService;
            }
            #endregion // Ctor


            #region IRunnable Imp

            /// <summary>
            /// Executes on the main looper thread via the Handler post in
            /// WidgetCloseContactDetailsTimerEvents; a null service makes it a no-op.
            /// </summary>
            public void Run()
            {
                if (m_WidgetNotificationService != null)
                {
                    // This one is a must, since the event should be executed from the UI thread.
                    m_WidgetNotificationService.CloseContactDetailsTimerEnded();
                }
            }

            #endregion // IRunnable Imp
        }

        // The list of the most relevant contacts shown in the widget, with the relevant fields
        static List<ContactModel> m_WidgetContactsModelsList = null;
        /// <summary>
        /// Normalized numbers of the contacts currently in the widget list, rebuilt on every
        /// reload. It acts as the filter for incoming full states and crunch callbacks. Contacts
        /// sharing a number collapse into one entry here.
        /// </summary>
        static HashSet<string> m_WidgetPhonesNumbersHashSet = new HashSet<string>();

        // The states of the contacts in the list above
        static Dictionary<string, ContactFullStateModel> m_ContactsFullStateModelsDictionary = new Dictionary<string, ContactFullStateModel>();

        /// <summary>
        /// Created by InitLogics; while it is null, SetWidgetAsShown and SetWidgetAsHidden register
        /// or remove nothing.
        /// </summary>
        static InterestedContactsOperationsImpl m_InterestedContactsOperationsImpl;
        /// <summary>
        /// The selected number; null or empty means nothing is selected and no close timer is
        /// started.
        /// </summary>
        static string m_CurrentlyInterestedPhoneNumber;

        /// <summary>
        /// Generation counter incremented on each SetCurrentlyInterestedPhoneNumber call and
        /// compared by the close timer task to decide whether it is still the latest.
        /// </summary>
        static int s_IncrementalNumberOfReplacingContactDetails = 0;

        /// <summary>
        /// Null until InitLogics runs. SetCurrentlyInterestedPhoneNumber skips the state request
        /// and the timer while it is null, and crunch callbacks receive this value.
        /// </summary>
        static WidgetNotificationService m_WidgetNotificationService;

        /// <summary>
        /// Local UTC offset in hours, refreshed on each non-details call to
        /// GetWidgetContactAvailabilityImageId before it is compared with a contact's time zone.
        /// </summary>
        static double? s_MyTimeZone;

        /// <summary>
        /// Must be called before the other members. Calling it again replaces both the service
        /// reference and the callback object.
        /// </summary>
        public static void InitLogics(WidgetNotificationService widgetNotificationService)
        {
            m_WidgetNotificationService = widgetNotificationService;
            m_InterestedContactsOperationsImpl = new InterestedContactsOperationsImpl(widgetNotificationService);
        }

        public static void SetWidgetAsShown()
        {
            Logger.i(TAG, "SetWidgetAsShown Started");

            if (m_InterestedContactsOperationsImpl != null)
            {
                // Registering the callback lets incoming full states reach
                // InterestedContactsOperationsImpl.ReceivedContactsFullStatesList, which fills the
                // state dictionary.
                InterestedContactsCallbacksUpdater.GetInstance(m_WidgetNotificationService).AddInterestedContactsCallback(m_InterestedContactsOperationsImpl);
            }

            Logger.i(TAG, "SetWidgetAsShown Finished");
        }

        public static void SetWidgetAsHidden()
        {
            Logger.i(TAG, "SetWidgetAsHidden Started");

            if (m_InterestedContactsOperationsImpl != null)
            {
                InterestedContactsCallbacksUpdater.GetInstance(m_WidgetNotificationService).RemoveInterestedContactsCallback(m_InterestedContactsOperationsImpl);
            }

            Logger.i(TAG, "SetWidgetAsHidden Finished");
        }

        /// <summary>
        /// Asks for at most 10 contacts and rebuilds the number set from them. If null comes back,
        /// the list stays null and the set stays empty. The state dictionary is not cleared, so
        /// entries for numbers that dropped out remain but stop being updated, because the set no
        /// longer admits them.
        /// </summary>
        public static void ReloadWidgetContacts(Context context)
        {
            Logger.i(TAG, "ReloadWidgetContacts Started");
            m_WidgetContactsModelsList = ContactsLogics.GetInstance().GetMostRelevantContactModels(context, 10);
            m_WidgetPhonesNumbersHashSet.Clear();
            if (null != m_WidgetContactsModelsList)
            {
                for (int contactNum = 0; contactNum < m_WidgetContactsModelsList.Count; contactNum++ )
                {
                    string phoneNumber = m_WidgetContactsModelsList[contactNum].NormalizedPhoneNumber;
                    m_WidgetPhonesNumbersHashSet.Add(phoneNumber);
                }
            }
            Logger.i(TAG, "ReloadWidgetContacts Finished");
        }

        public static List<ContactModel> GetWidgetContacts(Context context)
        {
            Logger.i(TAG, "GetWidgetContacts Started");

            // Loads lazily, only when the list is null or empty. An empty result therefore
            // triggers a fresh load on every call.
            if (null == m_WidgetContactsModelsList || m_WidgetContactsModelsList.Count == 0)
            {
                ReloadWidgetContacts(context);
            }

            Logger.i(TAG, "GetWidgetFavoritesContacts Finished");

            return m_WidgetContactsModelsList;
        }

        /// <summary>
        /// Linear search over the cached list without reloading it. It returns the first contact
        /// with a matching ID, or null when the list is not loaded or nothing matches.
        /// </summary>
        public static ContactModel GetContactModelByID(int contactID)
        {
            Logger.i(TAG, "GetContactModelByID Finished");

            if (null == m_WidgetContactsModelsList)
            {
                return null;
            }

            for (int contactNum = 0; contactNum < m_WidgetContactsModelsList.Count; contactNum++)
            {
                ContactModel contactModel = m_WidgetContactsModelsList[contactNum];
                if (contactModel.ID == contactID)
                {
                    Logger.i(TAG, "GetContactModelByID Finished - contact found");
                    return contactModel;
                }
            }

            Logger.i(TAG, "GetContactModelByID Finished - contact not found");

            return null;
        }

        /// <summary>
        /// Always reloads before counting and counts contacts, not distinct numbers. Two contacts
        /// sharing one number give 2 here, while the number set holds 1.
        /// </summary>
        public static int GetNumOfWidgetPhoneNumbers(Context context)
        {
            Logger.i(TAG, "GetWidgetFavoritesContacts Started");

            ReloadWidgetContacts(context);

            int numOfPhoneNumbers = 0;
            if (null != m_WidgetContactsModelsList)
            {
                numOfPhoneNumbers = m_WidgetContactsModelsList.Count;
            }

            Logger.i(TAG, "GetWidgetFavoritesContacts Finished");

            return numOfPhoneNumbers;
        }

        /// <summary>
        /// Scans the cached list without reloading it and skips contacts whose number is empty. It
        /// returns the first exact, case-sensitive match; a null argument never matches, so null is
        /// returned.
        /// </summary>
        public static ContactModel GetContactModelFromFavoritesContactsByNumber(string normalizedPhoneNumber)
        {
            Logger.i(TAG, "GetContactModelFromFavoritesContactsByNumber Started");

            if ((null != m_WidgetContactsModelsList) && (m_WidgetContactsModelsList.Count != 0))
            {
                for (int contactNum = 0; contactNum < m_WidgetContactsModelsList.Count; contactNum++)
                {
                    if (false == TextUtils.IsEmpty(m_WidgetContactsModelsList[contactNum].NormalizedPhoneNumber) &&
                        m_WidgetContactsModelsList[contactNum].NormalizedPhoneNumber.Equals(normalizedPhoneNumber))
                    {
                        Logger.i(TAG, "GetContactModelFromFavoritesContactsByNumber Finished - found contact");

                        return m_WidgetContactsModelsList[contactNum];
                    }
                }
            }

            Logger.i(TAG, "GetContactModelFromFavoritesContactsByNumber Finished - contact not found");

            return null;
        }

        public static ContactFullStateModel GetContactFullStateModel_IfExists(string normalizedPhoneNumber)
        {
            Logger.i(TAG, "GetContactFullStateModel_IfExists Started");
            ContactFullStateModel retContactFullStateModel = null;
            // Dictionary.ContainsKey throws ArgumentNullException for a null key, so callers must
            // pass a non-null number. A missing number yields null.
            if (m_ContactsFullStateModelsDictionary.ContainsKey(normalizedPhoneNumber))
            {
                retContactFullStateModel = m_ContactsFullStateModelsDictionary[normalizedPhoneNumber];
            }
            Logger.i(TAG, "GetContactFullStateModel_IfExists Finished");

            return retContactFullStateModel;
        }

        public static string GetCurrentlyInterestedPhoneNumber()
        {
            return m_CurrentlyInterestedPhoneNumber;
        }

        /// <summary>
        /// Changing the selection requests fresh states for all widget numbers and starts a close
        /// timer. Repeating the current number returns early, after the counter has already been
        /// incremented.
        /// </summary>
        public static void SetCurrentlyInterestedPhoneNumber(string phoneNumber)
        {
            Logger.i(TAG, "SetCurrentlyInterestedPhoneNumber Started");
            // Incremented before anything else so that any close task scheduled earlier becomes
            // stale.
            ++s_IncrementalNumberOfReplacingContactDetails;
            if (!TextUtils.IsEmpty(m_CurrentlyInterestedPhoneNumber) &&
                m_CurrentlyInterestedPhoneNumber.Equals(phoneNumber))
            {
                // Nothing to do, it's the same number...
                Logger.i(TAG, "SetCurrentlyInterestedPhoneNumber Finished - the same number");
                return;
            }
            m_CurrentlyInterestedPhoneNumber = phoneNumber;

            // Unschedule anything that was there...
            IScheduledExecutorService scheduler1 = Executors.NewSingleThreadScheduledExecutor();
            scheduler1.ShutdownNow();

            if (!TextUtils.IsEmpty(phoneNumber) &&
                null != m_WidgetNotificationService)
            {
                // The whole widget number set is requested, not just the selected number. ToList
                // takes a snapshot so the request does not hold the live set.
                List<string> phoneNumbersList = m_WidgetPhonesNumbersHashSet.ToList();
                InterestedContactsLogics.GetInstance(m_WidgetNotificationService).GetPhonesFullStates(m_WidgetNotificationService, phoneNumbersList, true);

                // Start timer for close event
                IScheduledExecutorService scheduler2 = Executors.NewSingleThreadScheduledExecutor();
                WidgetCloseContactDetailsTimerEvents closeTimerTask =
                    new WidgetCloseContactDetailsTimerEvents(
                        m_WidgetNotificationService, 
                        s_IncrementalNumberOfReplacingContactDetails);

                // The setting value is passed with TimeUnit.Seconds, so a value of 10 runs the
                // close task about 10 seconds later.
                long closeTimeInMillis = InitSettings.getInstance(m_WidgetNotificationService).getIntValue(InitSettingsConsts.NUM_OF_SECONDS_TO_CLOSE_WIDGET_CONTACT_DETAILS);
                scheduler2.Schedule(closeTimerTask, closeTimeInMillis, TimeUnit.Seconds);
                // Shutdown after scheduling still lets the already-scheduled delayed task run
                // under the executor's default policy. It accepts no new work, so the thread can
                // end once the task has run.
                scheduler2.Shutdown();
            }

            Logger.i(TAG, "SetCurrentlyInterestedPhoneNumber Finished");
        }
        
        /// <summary>
        /// In list mode (isDetails false), device conditions take priority in this order: phone
        /// off, in conversation, different time zone, silent ringer. After those, or always in
        /// details mode, the manual availability state picks green, orange or red. Any other state
        /// returns 0.
        /// </summary>
        public static int GetWidgetContactAvailabilityImageId(ContactFullStateModel contactFullStateModel, bool isDetails)
        {
            Logger.i(TAG, "GetWidgetContactAvailabilityImageId Started");

            if (false == isDetails)
            {
                TimeZone timeZone = TimeZone.CurrentTimeZone;
                // Offset in hours, e.g. UTC+2 gives 2.0 and UTC+5:30 gives 5.5. The check below
                // uses exact equality, so a contact at 3.0 shows the time zone icon while one at
                // 2.0 passes on to the ringer check.
                s_MyTimeZone = timeZone.GetUtcOffset(DateTime.Now).TotalHours;

                if (contactFullStateModel.IsPhoneOff)
                {
                    Logger.i(TAG, "GetWidgetContactAvailabilityImageId Finished - Off");
                    return Resource.Drawable.widget_availability_off;
                }

                if (contactFullStateModel.IsInConversation)
                {
                    Logger.i(TAG, "GetWidgetContactAvailabilityImageId Finished - Call");
                    return Resource.Drawable.widget_availability_call;
                }

                if (contactFullStateModel.TimeZone != s_MyTimeZone.Value)
                {
                    Logger.i(TAG, "GetWidgetContactAvailabilityImageId Finished - Timezone");
                    return Resource.Drawable.widget_availability_timezone;
                }

                if (contactFullStateModel.PhoneRingerMode == ContactFullStateModel.PhoneRingerModeEnum.Silent)
                {
                    Logger.i(TAG, "GetWidgetContactAvailabilityImageId Finished - Silent");
                    return Resource.Drawable.widget_availability_silent;
                }
            }

            // Reached only when no device condition matched in list mode, or directly in details
            // mode.
            switch (contactFullStateModel.ManualAvailabilityState)
            {
                case ContactFullStateModel.ManualAvailabilityStateEnum.Availabe:
                    Logger.i(TAG, "GetWidgetContactAvailabilityImageId Finished - Green");
                    return Resource.Drawable.widget_availability_green;

                case ContactFullStateModel.ManualAvailabilityStateEnum.Unknown:
                    Logger.i(TAG, "GetWidgetContactAvailabilityImageId Finished - Orange");
                    return Resource.Drawable.widget_availability_orange;

                case ContactFullStateModel.ManualAvailabilityStateEnum.NotAvailable:
                    Logger.i(TAG, "GetWidgetContactAvailabilityImageId Finished - Red");
                    return Resource.Drawable.widget_availability_red;
            }

            Logger.i(TAG, "GetWidgetContactAvailabilityImageId Finished");

            return 0;
        }

        /// <summary>
        /// Merges a newly received state into the cached instance in place, so any code holding the
        /// cached object sees the update. oldModel is dereferenced without a check and must be
        /// non-null; a null newModel leaves it untouched.
        /// </summary>
        static void FillContactStateModelWithNewData(ContactFullStateModel oldModel, ContactFullStateModel newModel)
        {
            Logger.i(TAG, "FillContactStateModelWithNewData Started");

            // Simple sanity - new model not null
            if (null == newModel)
            {
                Logger.i(TAG, "FillContactStateModelWithNewData Finished - no new model");
                return;
            }

            // Do it field by field...
            if (0 != newModel.AppVersionCode)
            {
                // A zero version code in the new model keeps the stored one.
                oldModel.AppVersionCode = newModel.AppVersionCode;
            }
            oldModel.AvailabilityUpdateDate = newModel.AvailabilityUpdateDate;

            // An empty device type in the new model keeps the stored one.
            if (false == TextUtils.IsEmpty(newModel.DeviceType))
            {
                oldModel.DeviceType = newModel.DeviceType;
            }

            // Booleans, enums, dates and the number below are copied unconditionally, so each new
            // model overwrites them even with default values.
            oldModel.IsAirPlaneMode = newModel.IsAirPlaneMode;
            oldModel.IsBatteryLow = newModel.IsBatteryLow;
            oldModel.IsBlueToothOn = newModel.IsBlueToothOn;
            oldModel.IsCharging = newModel.IsCharging;
            oldModel.IsCrunchedByMe = newModel.IsCrunchedByMe;
            oldModel.IsInConversation = newModel.IsInConversation;
            oldModel.IsNotAvailable = newModel.IsNotAvailable;
            oldModel.IsPhoneOff = newModel.IsPhoneOff;
            oldModel.IsUninstalled = newModel.IsUninstalled;
            oldModel.ManualAvailabilityState = newModel.ManualAvailabilityState;
            oldModel.NormalizedPhoneNumber = newModel.NormalizedPhoneNumber;
            oldModel.PhoneRingerMode = newModel.PhoneRingerMode;
            oldModel.ReconnectPushDate = newModel.ReconnectPushDate;

            if (false == TextUtils.IsEmpty(newModel.StateText))
            {
                // Text and its update date move together, so the date always belongs to the text
                // that is kept.
                oldModel.StateText = newModel.StateText;
                oldModel.TextUpdateDate = newModel.TextUpdateDate;
            }

            // A time zone of exactly -100 in the new model leaves the stored time zone unchanged.
            if (newModel.TimeZone != -100f)
            {
            oldModel.TimeZone = newModel.TimeZone;
            }

            oldModel.UpdateDate = newModel.UpdateDate;

            Logger.i(TAG, "FillContactStateModelWithNewData Finished");
        }

        /// <summary>
        /// The result comes back asynchronously through CrunchOperationsCallbackImpl, which updates
        /// the cached flag and notifies the service.
        /// </summary>
        public static void Crunch_Activate(Context context, string phoneNumber)
        {
            Logger.i(TAG, "Crunch_Activate Started");
            CrunchesLogics.ActivateCrunch(context, phoneNumber, new CrunchOperationsCallbackImpl(m_WidgetNotificationService));
            Logger.i(TAG, "Crunch_Activate Finished");
        }

        public static void Crunch_Deactivate(Context context, string phoneNumber)
        {
            Logger.i(TAG, "Crunch_Deactivate Started");
            CrunchesLogics.DeactivateCrunch(context, phoneNumber, new CrunchOperationsCallbackImpl(m_WidgetNotificationService));
            Logger.i(TAG, "Crunch_Deactivate Finished");
        }

        /// <summary>
        /// Callback registered by SetWidgetAsShown. It folds incoming full states into the shared
        /// dictionary and then notifies the service.
        /// </summary>
        private class InterestedContactsOperationsImpl : IInterestedContactsOperations
        {
            WidgetNotificationService m_WidgetNotificationService;

            public InterestedContactsOperationsImpl(WidgetNotificationService widgetNotificationService)
            {
                m_WidgetNotificationService = widgetNotificationService;
            }

            public void FailedToReceiveFullStates(List<string> phoneNumbers)
            {
                // NOTHING TO DO
            }

            public void ReceivedContactsFullStatesList(List<DataObjects.DataBaseObjects.State> fullStatesList)
            {
                // NOTHING TO DO - DEPRECATED
            }

            /// <summary>
            /// Only numbers in the widget set are cached. The first state for a number is stored as
            /// the incoming object itself, and later states are merged into that stored object. The
            /// service then receives the full incoming list, including entries the filter skipped,
            /// or null if null arrived.
            /// </summary>
            public void ReceivedContactsFullStatesList(List<ContactFullStateModel> fullStatesList)
            {
                Logger.i(TAG, "InterestedContactsOperationsImpl ReceivedContactsFullStatesList Started");

                if (null != fullStatesList)
                {
                    for (int fullStateNum = 0; fullStateNum < fullStatesList.Count; fullStateNum++)
                    {
                        ContactFullStateModel fullStateModel = fullStatesList[fullStateNum];
                        if (m_WidgetPhonesNumbersHashSet.Contains(fullStateModel.NormalizedPhoneNumber))
                        {
                            if (m_ContactsFullStateModelsDictionary.ContainsKey(fullStateModel.NormalizedPhoneNumber))
                            {
                                ContactFullStateModel storedContactFullStateModel =
                                    m_ContactsFullStateModelsDictionary[fullStateModel.NormalizedPhoneNumber];

                                FillContactStateModelWithNewData(storedContactFullStateModel, fullStateModel);

                                // Need to explicitly put back in case I'm using something that actually copies the values, rather than holding references...
                                m_ContactsFullStateModelsDictionary[fullStateModel.NormalizedPhoneNumber] = storedContactFullStateModel;
                            }
                            else
                            {
                                // Stores the received instance by reference, so later merges
                                // mutate this same object.
                                m_ContactsFullStateModelsDictionary.Add(fullStateModel.NormalizedPhoneNumber, fullStateModel);
                            }
                        }
                    }
                }

                // Notifies the service even when the list was null or nothing matched the filter.
                if (null != m_WidgetNotificationService)
                {
                    m_WidgetNotificationService.ReceivedContactsFullStatesList_InThread(fullStatesList);
                }

                Logger.i(TAG, "InterestedContactsOperationsImpl ReceivedContactsFullStatesList Finished");
            }
        }

        /// <summary>
        /// Receives crunch results from CrunchesLogics, keeps the cached IsCrunchedByMe flag in
        /// step for widget numbers and forwards each result to the service.
        /// </summary>
        public class CrunchOperationsCallbackImpl : ICrunchOperations
        {
            WidgetNotificationService m_WidgetNotificationService;

            public CrunchOperationsCallbackImpl(WidgetNotificationService widgetNotificationService)
            {
                m_WidgetNotificationService = widgetNotificationService;
            }

            /// <summary>
            /// Numbers outside the widget set are ignored entirely, without notifying the service.
            /// The flag is updated only if a state for the number is already cached.
            /// </summary>
            public void AddCrunchFinished(string normalizedPhoneNumber, bool succeeded)
            {
                Logger.i(TAG, "AddCrunchFinished Started");
                if (!m_WidgetPhonesNumbersHashSet.Contains(normalizedPhoneNumber))
                {
                    Logger.i(TAG, "AddCrunchFinished Finished - not relevant number");
                    return;
                }

                if (true == m_ContactsFullStateModelsDictionary.ContainsKey(normalizedPhoneNumber))
                {
                    m_ContactsFullStateModelsDictionary[normalizedPhoneNumber].IsCrunchedByMe = true;
                }

                if (null != m_WidgetNotificationService)
                {
                    m_WidgetNotificationService.CrunchActivationFinished_InThread(normalizedPhoneNumber, succeeded);
                }
                Logger.i(TAG, "AddCrunchFinished Finished");
            }

            /// <summary>
            /// Mirrors AddCrunchFinished: it clears the cached flag and forwards the deactivation
            /// result, ignoring numbers outside the widget set.
            /// </summary>
            public void RemoveCrunchFinished(string normalizedPhoneNumber, bool succeeded)
            {
                Logger.i(TAG, "RemoveCrunchFinished Started");
                if (!m_WidgetPhonesNumbersHashSet.Contains(normalizedPhoneNumber))
                {
                    Logger.i(TAG, "RemoveCrunchFinished Finished - not relevant number");
                    return;
                }

                if (true == m_ContactsFullStateModelsDictionary.ContainsKey(normalizedPhoneNumber))
                {
                    m_ContactsFullStateModelsDictionary[normalizedPhoneNumber].IsCrunchedByMe = false;
                }

                if (null != m_WidgetNotificationService)
                {
                    m_WidgetNotificationService.CrunchDectivationFinished_InThread(normalizedPhoneNumber, succeeded);
                }
                Logger.i(TAG, "RemoveCrunchFinished Finished");
            }
        }
    }
}
