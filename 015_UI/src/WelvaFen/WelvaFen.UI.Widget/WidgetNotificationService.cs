/*
 * Runs an Android service that shows the contacts widget as an ongoing foreground notification and
 * keeps it current as commands and background results arrive. OnStartCommand reads the "view"
 * extra. "start", or a system restart with no intent, clears and re-registers the broadcast
 * receivers through LoadWidget. "stop" hides the widget, and "update" hides it and then sends the
 * service a fresh "start". Receivers and rendering helpers get an UpdateWidgetNotificationImpl,
 * which passes each rendered RemoteViews back into UpdateNotification. Background results are
 * posted to the main looper, and UpdateWidgetUI redraws the details view only when the changed
 * number is the one currently shown.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using Java.Lang;
using System;

namespace WelvaFen.UI.Widget
{
    /// <summary>
    /// OnBind returns null, so clients cannot bind to this service. It is driven only by start
    /// intents and by the receivers it registers.
    /// </summary>
    [Service]
    public class WidgetNotificationService : Service
    {
        /// <summary>
        /// Log tag shared by the service and its nested runnables.
        /// </summary>
        private const string TAG = "WidgetNotificationService";
        /// <summary>
        /// Fixed id passed to StartForeground on every UpdateNotification call. Each new
        /// RemoteViews therefore replaces the same ongoing notification instead of adding another
        /// one.
        /// </summary>
        private const int NOTIFICATION_ID = Int32.MaxValue;

        /// <summary>
        /// Receivers are kept in static fields so UnregisterAllBroadcastReceivers can find the
        /// instances registered by an earlier LoadWidget. Each field is set to null after
        /// unregistering, so a later pass skips it.
        /// </summary>
        public static WidgetBroadcastReceiver_ContactOperation_Call m_WidgetBroadcastReceiver_ContactOperation_Call;
        public static WidgetBroadcastReceiver_ContactOperation_SendSMS m_WidgetBroadcastReceiver_ContactOperation_SendSMS;
        public static WidgetBroadcastReceiver_ContactOperation_SendWhatsApp m_WidgetBroadcastReceiver_ContactOperation_SendWhatsApp;
        public static WidgetBroadcastReceiver_ContactOperation_SendEmail m_WidgetBroadcastReceiver_ContactOperation_SendEmail;
        public static WidgetBroadcastReceiver_ContactOperation_ToggleCrunch m_WidgetBroadcastReceiver_ContactOperation_ToggleCrunch;
        public static WidgetBroadcastReceiver_CloseMoreContacts m_WidgetBroadcastReceiver_CloseMoreContacts;
        public static WidgetBroadcastReceiver_ContactDetails m_WidgetBroadcastReceiver_ContactDetails;
        public static WidgetBroadcastReceiver_ContactsList m_WidgetBroadcastReceiver_ContactsList;
        public static WidgetBroadcastReceiver_MoreContacts m_WidgetBroadcastReceiver_MoreContacts;
        public static WidgetBroadcastReceiver_OpenWidgetSettings m_WidgetBroadcastReceiver_OpenWidgetSettings;
        /// <summary>
        /// Bridge that receivers and helpers use to push views back into this service. OnCreate
        /// sets it, and LoadWidget replaces it just before RegisterAllBroadcastReceivers hands it
        /// to every receiver.
        /// </summary>
        public static WidgetNotificationService.UpdateWidgetNotificationImpl m_UpdateWidgetNotificationImpl;

        /// <summary>
        /// Runs once per service instance. It applies the theme, initializes the widget logic with
        /// this context, and creates the bridge, so UpdateWidgetUI has a non-null bridge even
        /// before LoadWidget runs.
        /// </summary>
        public override void OnCreate()
        {
            Logger.i(TAG, "OnCreate Started");
            base.OnCreate();
            ThemesManager.ApplyTheme(this);

            WidgetNotificationLogics.InitLogics(this);

            m_UpdateWidgetNotificationImpl = new UpdateWidgetNotificationImpl(this);

            Logger.i(TAG, "OnCreate Finished");
        }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        /// <summary>
        /// Dispatches on the "view" string extra; any other value, or a missing extra, does
        /// nothing. Exceptions are logged and reported but not rethrown, and Sticky is returned in
        /// every case. After the process is killed, Android restarts the service with a null
        /// intent, which the first branch treats like "start".
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, Android.App.StartCommandFlags flags, int startId)
        {
            Logger.i(TAG, "OnStartCommand Started, StartCommandFlags = " + flags);
            try
            {
                if (intent == null)
                {
                    Logger.i(TAG, "OnStartCommand - intent is null - the service is restarted by the system");

                    // The restart path does the same work as "start": it initializes analytics,
                    // then unregisters before loading so no receiver is left registered twice.
                    WelvaFen.Analytics.Analytics_Widget.Initialize(this);

                    // Unregister all broadcast receviers
                    UnregisterAllBroadcastReceivers();

                    // Load the widget
                    LoadWidget();
                }
                else
                {
                    Logger.i(TAG, "OnStartCommand view = " + intent.GetStringExtra("view"));
                    string viewValue = intent.GetStringExtra("view");
                    // The literal is on the left, so a null or missing extra fails the comparison
                    // instead of throwing.
                    if ("start".Equals(viewValue))
                    {
                        Logger.i(TAG, "OnStartCommand Command Start");

                        WelvaFen.Analytics.Analytics_Widget.Initialize(this);

                        // Unregister all broadcast receviers
                        UnregisterAllBroadcastReceivers();

                        // Load the widget
                        LoadWidget();
                    }
                    else if ("stop".Equals(viewValue))
                    {
                        // Stop only hides the widget, but HideWidget also stops this service and
                        // records the hidden state.
                        Logger.i(TAG, "OnStartCommand Command Stop");

                        // Hide the widget
                        HideWidget();
                    }
                    else if ("update".Equals(viewValue))
                    {
                        // "update" does not reload in place. HideWidget stops the service, and the
                        // intent below asks for it to be started again.
                        Logger.i(TAG, "OnStartCommand Command Update");

                        // Hide the widget
                        HideWidget();

                        // Start the widget again with 0 delay and new configurations
                        Intent ii = new Intent(this, typeof(WidgetNotificationService));
                        // The "start" value routes the next OnStartCommand into the branch that
                        // calls LoadWidget.
                        ii.PutExtra("view", "start");
                        StartService(ii);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures from any command end here after logging and reporting, so the Sticky
                // return below is always reached.
                Logger.e(TAG, "OnStartCommand Failed", ex);
                Raygun.SendHandledException(ex);
            }
            Logger.i(TAG, "OnStartCommand Finished");
            return StartCommandResult.Sticky;
        }

        /*
         * Methods
         */
        public static RemoteViews GetRemoteView()
        {
            // Builds a new RemoteViews for the widget_notification layout from the application
            // context. It is static, so helpers can call it without a service instance, and each
            // call returns a fresh, unfilled view.
            Logger.i(TAG, "GetRemoteView Started");
            RemoteViews remoteViews = new RemoteViews(Android.App.Application.Context.PackageName, Resource.Layout.widget_notification);
            Logger.i(TAG, "GetRemoteView Finished");

            return remoteViews;
        }

        /// <summary>
        /// The widget is shown only when the number of widget phone numbers reaches the configured
        /// minimum. For example, with a minimum of 5 and 4 numbers, 4 &lt; 5 returns before
        /// anything is drawn or registered. Otherwise the method renders favorites, replaces the
        /// bridge, registers receivers and marks the widget shown, in that order.
        /// </summary>
        public void LoadWidget()
        {
            Logger.i(TAG, "LoadWidget Started");
            int numOfWidgetPhoneNumbers = WidgetNotificationLogics.GetNumOfWidgetPhoneNumbers(this);
            int minimalNumberOfContactsToDisplayWidget = InitSettings.getInstance(this).getIntValue(InitSettingsConsts.MINIMAL_NUMBER_OF_CONTACTS_TO_DISPLAY_WIDGET);
            if (numOfWidgetPhoneNumbers < minimalNumberOfContactsToDisplayWidget)
            {
                Logger.i(TAG, "LoadWidget Finished - less 5 people");
                return;
            }
            // The favorites view is rendered with its own bridge instance. Both that instance and
            // the one stored below forward to this service's UpdateNotification.
            WidgetNotification_FavoriteContacts.DisplayNotification(this, new UpdateWidgetNotificationImpl(this), true);

            Logger.i(TAG, "LoadWidget 2");
            // Create the implementation
            m_UpdateWidgetNotificationImpl = new UpdateWidgetNotificationImpl(this);

            // Register broadcast receviers
            RegisterAllBroadcastReceivers();
            Logger.i(TAG, "LoadWidget 3");

            // The widget is marked shown only after receivers are registered. The early return
            // above leaves the shown state untouched.
            WidgetNotificationLogics.SetWidgetAsShown();

            Logger.i(TAG, "LoadWidget Finished");
        }

        /// <summary>
        /// Unregisters receivers, asks Android to stop this service, then records the hidden state.
        /// Once the service is destroyed, Android removes the foreground notification that
        /// UpdateNotification started.
        /// </summary>
        public void HideWidget()
        {
            Logger.i(TAG, "HideWidget Started");
            // Unregister broadcast receviers
            UnregisterAllBroadcastReceivers();

            // Stop the service
            Intent intent = new Intent(Android.App.Application.Context, typeof(WidgetNotificationService));
            StopService(intent);
            WidgetNotificationLogics.SetWidgetAsHidden();
            Logger.i(TAG, "HideWidget Finished");
        }

        /// <summary>
        /// Creates one new receiver per action string and registers it on this service's context.
        /// Every receiver shares m_UpdateWidgetNotificationImpl, so the bridge must be set before
        /// this runs. Callers unregister first, because a second registration pass would overwrite
        /// the static fields and the earlier instances could no longer be unregistered.
        /// </summary>
        private void RegisterAllBroadcastReceivers()
        {
            Logger.i(TAG, "RegisterAllBroadcastReceivers Started");
            m_WidgetBroadcastReceiver_ContactOperation_Call = new WidgetBroadcastReceiver_ContactOperation_Call(m_UpdateWidgetNotificationImpl);
            IntentFilter Widget_ContactOperation_Call_InentFilter = new IntentFilter("Widget_ContactOperation_Call");
            this.RegisterReceiver(m_WidgetBroadcastReceiver_ContactOperation_Call, Widget_ContactOperation_Call_InentFilter);

            m_WidgetBroadcastReceiver_ContactOperation_SendSMS = new WidgetBroadcastReceiver_ContactOperation_SendSMS(m_UpdateWidgetNotificationImpl);
            IntentFilter Widget_ContactOperation_SendSMS_InentFilter = new IntentFilter("Widget_ContactOperation_SendSMS");
            this.RegisterReceiver(m_WidgetBroadcastReceiver_ContactOperation_SendSMS, Widget_ContactOperation_SendSMS_InentFilter);

            m_WidgetBroadcastReceiver_ContactOperation_SendWhatsApp = new WidgetBroadcastReceiver_ContactOperation_SendWhatsApp(m_UpdateWidgetNotificationImpl);
            IntentFilter Widget_ContactOperation_SendWhatsApp_InentFilter = new IntentFilter("Widget_ContactOperation_SendWhatsApp");
            this.RegisterReceiver(m_WidgetBroadcastReceiver_ContactOperation_SendWhatsApp, Widget_ContactOperation_SendWhatsApp_InentFilter);

            m_WidgetBroadcastReceiver_ContactOperation_SendEmail = new WidgetBroadcastReceiver_ContactOperation_SendEmail(m_UpdateWidgetNotificationImpl);
            IntentFilter Widget_ContactOperation_SendEmail_InentFilter = new IntentFilter("Widget_ContactOperation_SendEmail");
            this.RegisterReceiver(m_WidgetBroadcastReceiver_ContactOperation_SendEmail, Widget_ContactOperation_SendEmail_InentFilter);

            m_WidgetBroadcastReceiver_ContactOperation_ToggleCrunch = new WidgetBroadcastReceiver_ContactOperation_ToggleCrunch(m_UpdateWidgetNotificationImpl);
            IntentFilter Widget_ContactOperation_ToggleCrunch_InentFilter = new IntentFilter("Widget_ContactOperation_ToggleCrunch");
            this.RegisterReceiver(m_WidgetBroadcastReceiver_ContactOperation_ToggleCrunch, Widget_ContactOperation_ToggleCrunch_InentFilter);

            m_WidgetBroadcastReceiver_CloseMoreContacts = new WidgetBroadcastReceiver_CloseMoreContacts(m_UpdateWidgetNotificationImpl);
            IntentFilter Widget_ContactCloseMoreContacts_InentFilter = new IntentFilter("WidgetDisplayCloseMoreContacts");
            this.RegisterReceiver(m_WidgetBroadcastReceiver_CloseMoreContacts, Widget_ContactCloseMoreContacts_InentFilter);

            m_WidgetBroadcastReceiver_ContactDetails = new WidgetBroadcastReceiver_ContactDetails(m_UpdateWidgetNotificationImpl);
            IntentFilter Widget_ContactDetails_InentFilter = new IntentFilter("WidgetDisplayContactDetails");
            this.RegisterReceiver(m_WidgetBroadcastReceiver_ContactDetails, Widget_ContactDetails_InentFilter);

            m_WidgetBroadcastReceiver_ContactsList = new WidgetBroadcastReceiver_ContactsList(m_UpdateWidgetNotificationImpl);
            IntentFilter Widget_ContactsList_InentFilter = new IntentFilter("WidgetDisplayContactsList");
            this.RegisterReceiver(m_WidgetBroadcastReceiver_ContactsList, Widget_ContactsList_InentFilter);

            m_WidgetBroadcastReceiver_MoreContacts = new WidgetBroadcastReceiver_MoreContacts(m_UpdateWidgetNotificationImpl);
            IntentFilter Widget_MoreContacts_InentFilter = new IntentFilter("WidgetDisplayContactsList");
            this.RegisterReceiver(m_WidgetBroadcastReceiver_MoreContacts, Widget_MoreContacts_InentFilter);

            m_WidgetBroadcastReceiver_OpenWidgetSettings = new WidgetBroadcastReceiver_OpenWidgetSettings(m_UpdateWidgetNotificationImpl);
            IntentFilter Widget_OpenWidgetSettings_InentFilter = new IntentFilter("WidgetDisplayOpenWidgetSettings");
            this.RegisterReceiver(m_WidgetBroadcastReceiver_OpenWidgetSettings, Widget_OpenWidgetSettings_InentFilter);

            Logger.i(TAG, "RegisterAllBroadcastReceivers Finished");
        }

        /// <summary>
        /// Handles each receiver independently: a null field is skipped, and any exception from
        /// UnregisterReceiver is ignored. One failure therefore does not stop the rest. Every field
        /// ends as null, so calls after the first do nothing.
        /// </summary>
        private void UnregisterAllBroadcastReceivers()
        {
            Logger.i(TAG, "UnregisterAllBroadcastReceivers Started");
            if (m_WidgetBroadcastReceiver_ContactOperation_Call != null)
            {
                try
                {
                    this.UnregisterReceiver(m_WidgetBroadcastReceiver_ContactOperation_Call);
                }
                catch { }
                // The field is set to null even when unregistering threw, so a later pass does not
                // retry the old instance.
                m_WidgetBroadcastReceiver_ContactOperation_Call = null;
            }
            if (m_WidgetBroadcastReceiver_ContactOperation_ToggleCrunch != null)
            {
                try
                {
                    this.UnregisterReceiver(m_WidgetBroadcastReceiver_ContactOperation_ToggleCrunch);
                }
                catch { }
                m_WidgetBroadcastReceiver_ContactOperation_ToggleCrunch = null;
            }
            if (m_WidgetBroadcastReceiver_ContactOperation_SendEmail != null)
            {
                try
                {
                    this.UnregisterReceiver(m_WidgetBroadcastReceiver_ContactOperation_SendEmail);
                }
                catch { }
                m_WidgetBroadcastReceiver_ContactOperation_SendEmail = null;
            }
            if (m_WidgetBroadcastReceiver_ContactOperation_SendSMS != null)
            {
                try
                {
                    this.UnregisterReceiver(m_WidgetBroadcastReceiver_ContactOperation_SendSMS);
                }
                catch { }
                m_WidgetBroadcastReceiver_ContactOperation_SendSMS = null;
            }
            if (m_WidgetBroadcastReceiver_ContactOperation_SendWhatsApp != null)
            {
                try
                {
                    this.UnregisterReceiver(m_WidgetBroadcastReceiver_ContactOperation_SendWhatsApp);
                }
                catch { }
                m_WidgetBroadcastReceiver_ContactOperation_SendWhatsApp = null;
            }
            if (m_WidgetBroadcastReceiver_CloseMoreContacts != null)
            {
                try
                {
                    this.UnregisterReceiver(m_WidgetBroadcastReceiver_CloseMoreContacts);
                }
                catch { }
                m_WidgetBroadcastReceiver_CloseMoreContacts = null;
            }
            if (m_WidgetBroadcastReceiver_ContactDetails != null)
            {
                try
                {
                    this.UnregisterReceiver(m_WidgetBroadcastReceiver_ContactDetails);
                }
                catch { }
                m_WidgetBroadcastReceiver_ContactDetails = null;
            }
            if (m_WidgetBroadcastReceiver_ContactsList != null)
            {
                try
                {
                    this.UnregisterReceiver(m_WidgetBroadcastReceiver_ContactsList);
                }
                catch { }
                m_WidgetBroadcastReceiver_ContactsList = null;
            }
            if (m_WidgetBroadcastReceiver_MoreContacts != null)
            {
                try
                {
                    this.UnregisterReceiver(m_WidgetBroadcastReceiver_MoreContacts);
                }
                catch { }
                m_WidgetBroadcastReceiver_MoreContacts = null;
            }
            if (m_WidgetBroadcastReceiver_OpenWidgetSettings != null)
            {
                try
                {
                    this.UnregisterReceiver(m_WidgetBroadcastReceiver_OpenWidgetSettings);
                }
                catch { }
                m_WidgetBroadcastReceiver_OpenWidgetSettings = null;
            }
            Logger.i(TAG, "UnregisterAllBroadcastReceivers Finished");
        }

        /// <summary>
        /// Wraps the given RemoteViews in an ongoing, max-priority notification and promotes this
        /// service to the foreground with it. Because the id is constant, each call swaps the
        /// displayed content in place. Receivers and rendering helpers reach this method through
        /// UpdateWidgetNotificationImpl.
        /// </summary>
        public void UpdateNotification(RemoteViews remoteView)
        {
            Logger.i(TAG, "UpdateNotification Started");
            var notificationPriority_Max = NotificationPriority.Max;
            Android.App.Notification notification = new NotificationCompat.Builder(this)
                                 .SetSmallIcon(Resource.Drawable.widget_statusbar_icon)
                                 .SetOngoing(true)
                                 .SetPriority((int)notificationPriority_Max)
                                 .Build();

            // ContentView is assigned after Build, which replaces the builder's default layout
            // with the custom widget view.
            notification.ContentView = remoteView;

            NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            StartForeground(NOTIFICATION_ID, notification);
            Logger.i(TAG, "UpdateNotification Finished");
        }

        /// <summary>
        /// Entry point for contact state lists produced off the main thread. A null or empty list
        /// returns at once, so the runnable never sees an empty list. The runnable keeps this same
        /// list reference, so the caller should not change the list until the main thread has run
        /// it.
        /// </summary>
        public void ReceivedContactsFullStatesList_InThread(System.Collections.Generic.List<Logics.Contacts.ContactFullStateModel> fullStatesList)
        {
            if (fullStatesList == null || fullStatesList.Count == 0)
            {
                return;
            }
            // A Handler on MainLooper queues the runnable onto the main thread, where
            // UpdateWidgetUI builds views and where toasts can be shown.
            Handler mHandler = new Handler(MainLooper);

            ReceivedFullStateRunnable receivedFullStateRunnable = new ReceivedFullStateRunnable(this, fullStatesList);
            mHandler.Post(receivedFullStateRunnable);
        }

        /// <summary>
        /// Returns from the contact-details view to favorites by redrawing favorites with a new
        /// bridge. It runs on the calling thread and does not post to the main looper.
        /// </summary>
        public void CloseContactDetailsTimerEnded()
        {
            Logger.i(TAG, "CloseContactDetailsTimerEnded Started");
            WidgetNotification_FavoriteContacts.DisplayNotification(this, new UpdateWidgetNotificationImpl(this), true);
            Logger.i(TAG, "CloseContactDetailsTimerEnded Finished");
        }

        /// <summary>
        /// Hands a crunch activation result to the main thread. CrunchActivationFinished_UIThread
        /// then redraws and shows a toast.
        /// </summary>
        public void CrunchActivationFinished_InThread(string phoneNumber, bool succeeded)
        {
            Handler mHandler = new Handler(MainLooper);

            CrunchActivationFinished_Runnable crunchActivationFinished_Runnable = new CrunchActivationFinished_Runnable(this, phoneNumber, succeeded);
            mHandler.Post(crunchActivationFinished_Runnable);
        }

        /// <summary>
        /// Shows a toast only when UpdateWidgetUI reports that the number matches the contact
        /// currently shown; otherwise the result is ignored by the widget. The succeeded flag
        /// chooses between the two messages.
        /// </summary>
        private void CrunchActivationFinished_UIThread(string phoneNumber, bool succeeded)
        {
            Logger.i(TAG, "CrunchActivationFinished_UIThread Started");
            bool isNeedUpdateWidgetUI = UpdateWidgetUI(new string[] { phoneNumber });
            if (!isNeedUpdateWidgetUI)
            {
                Logger.i(TAG, "CrunchActivationFinished_UIThread Finished - not relevant for widget");
                return;
            }

            // Show toast
            if (succeeded)
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.CrunchStarted), ToastLength.Short).Show();
            }
            else
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.CrunchWillBeSentSoon), ToastLength.Short).Show();
            }
            Logger.i(TAG, "CrunchActivationFinished_UIThread Finished");
        }

        /// <summary>
        /// Main-thread hand-off for deactivation results, mirroring the activation path.
        /// </summary>
        public void CrunchDectivationFinished_InThread(string normalizedPhoneNumber, bool succeeded)
        {
            Handler mHandler = new Handler(MainLooper);
            CrunchDectivationFinished_Runnable crunchDectivationFinished_Runnable = new CrunchDectivationFinished_Runnable(this, normalizedPhoneNumber, succeeded);
            mHandler.Post(crunchDectivationFinished_Runnable);
        }

        /// <summary>
        /// Uses the same matching rule as activation: no toast unless the normalized number is the
        /// one currently shown. On failure it shows the CrunchWillBeRemoved message.
        /// </summary>
        private void CrunchDeactivationFinished_UIThread(string normalizedPhoneNumber, bool succeeded)
        {
            Logger.i(TAG, "CrunchDeactivationFinished_UIThread Started");
            bool isNeedUpdateWidgetUI = UpdateWidgetUI(new string[] { normalizedPhoneNumber });
            if (!isNeedUpdateWidgetUI)
            {
                Logger.i(TAG, "CrunchDeactivationFinished_UIThread Finished - not relevant for widget");
                return;
            }

            // Show toast
            if (succeeded)
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.CrunchStarted), ToastLength.Short).Show();
            }
            else
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.CrunchWillBeRemoved), ToastLength.Short).Show();
            }
            Logger.i(TAG, "CrunchDeactivationFinished_UIThread Finished");
        }
        /*
         * Returns true if UI updated
         */
        private bool UpdateWidgetUI(string[] phoneNumbersArray)
        {
            // Compares every given number with the currently interested number. For example, with
            // "123" shown and the array {"555","123"}, the flag becomes true at i = 1. The loop
            // does not break, so every number is logged. With no interested number it returns
            // false without looking at the array. On a match it reloads the details view for that
            // contact. If the contact is not in favorites, nothing is redrawn but true is still
            // returned, so callers still show their toast.
            Logger.i(TAG, "UpdateWidgetUI Started");
            bool isNeedUpdateWidgetUI = false;
            if (!TextUtils.IsEmpty(WidgetNotificationLogics.GetCurrentlyInterestedPhoneNumber()))
            {
                for (int i = 0; i < phoneNumbersArray.Length; i++)
                {
                    string phoneNumberToCheck = phoneNumbersArray[i];
                    Logger.i(TAG, "UpdateWidgetUI, CurrentlyInterestedPhoneNumber = " + WidgetNotificationLogics.GetCurrentlyInterestedPhoneNumber() + " PhoneNumberToCheck: " + phoneNumberToCheck);

                    // Plain string equality, so both numbers must share the same normalization.
                    // For example, "123" and "+123" do not match.
                    if (phoneNumberToCheck.Equals(WidgetNotificationLogics.GetCurrentlyInterestedPhoneNumber()))
                    {
                        isNeedUpdateWidgetUI = true;
                    }
                }
                Logger.i(TAG, "UpdateWidgetUI 1");
                if (isNeedUpdateWidgetUI)
                {
                    Logger.i(TAG, "UpdateWidgetUI 2");
                    ContactModel contactModel = WidgetNotificationLogics.GetContactModelFromFavoritesContactsByNumber(WidgetNotificationLogics.GetCurrentlyInterestedPhoneNumber());
                    if (contactModel != null)
                    {
                        Logger.i(TAG, "UpdateWidgetUI 3");
                        WidgetNotification_ContactDetails.LoadWidgetContactDetails(this, contactModel, m_UpdateWidgetNotificationImpl);
                    }
                }
            }
            Logger.i(TAG, "UpdateWidgetUI Finished");
            return isNeedUpdateWidgetUI;
        }

        /// <summary>
        /// Adapter implementing IUpdateWidgetNotification. It stores the service and forwards each
        /// RemoteViews to UpdateNotification, so receivers and helpers only depend on the
        /// interface.
        /// </summary>
        public class UpdateWidgetNotificationImpl : IUpdateWidgetNotification
        {
            private WidgetNotificationService m_WidgetNotificationService;

            public UpdateWidgetNotificationImpl(WidgetNotificationService widgetNotificationService)
            {
                this.m_WidgetNotificationService = widgetNotificationService;
            }

            public void UpdateWidgetNotification(RemoteViews remoteView)
            {
                m_WidgetNotificationService.UpdateNotification(remoteView);
            }
        }

        /// <summary>
        /// Runs on the main thread after ReceivedContactsFullStatesList_InThread posts it. It
        /// reduces the state models to their normalized numbers in list order, and UpdateWidgetUI
        /// decides whether to redraw; the bool result is discarded here.
        /// </summary>
        private class ReceivedFullStateRunnable : Java.Lang.Object, IRunnable
        {
            WidgetNotificationService m_WidgetNotificationService;
            System.Collections.Generic.List<Logics.Contacts.ContactFullStateModel> m_ContactFullStateModelsList;
            public ReceivedFullStateRunnable(WidgetNotificationService widgetNotificationService, System.Collections.Generic.List<Logics.Contacts.ContactFullStateModel> contactFullStateModelsList)
            {
                m_WidgetNotificationService = widgetNotificationService;
                m_ContactFullStateModelsList = contactFullStateModelsList;
            }

            public void Run()
            {
                Logger.i(TAG, "ReceivedFullStateRunnable Run Started");
                // The array has one slot per model. The list is non-empty because of the guard in
                // ReceivedContactsFullStatesList_InThread.
                string[] phoneNumbersArray = new string[m_ContactFullStateModelsList.Count];
                for (int i = 0; i < m_ContactFullStateModelsList.Count; i++)
                {
                    phoneNumbersArray[i] = m_ContactFullStateModelsList[i].NormalizedPhoneNumber;
                }
                m_WidgetNotificationService.UpdateWidgetUI(phoneNumbersArray);
                Logger.i(TAG, "ReceivedFullStateRunnable Run Finished");
            }
        }

        /// <summary>
        /// Carries the activation arguments to the main thread, where Run only forwards them.
        /// Deriving from Java.Lang.Object lets this class implement the Java IRunnable interface
        /// that Handler.Post accepts.
        /// </summary>
        private class CrunchActivationFinished_Runnable : Java.Lang.Object, IRunnable
        {
            WidgetNotificationService m_WidgetNotificationService;
            string m_PhoneNumber;
            bool m_Succeeded;
            public CrunchActivationFinished_Runnable(WidgetNotificationService widgetNotificationService, string phoneNumber, bool succeeded)
            {
                m_WidgetNotificationService = widgetNotificationService;
                m_PhoneNumber = phoneNumber;
                m_Succeeded = succeeded;
            }

            public void Run()
            {
                m_WidgetNotificationService.CrunchActivationFinished_UIThread(m_PhoneNumber, m_Succeeded);
            }
        }

        /// <summary>
        /// Deactivation counterpart: it captures the normalized number and the result, and Run
        /// forwards them to CrunchDeactivationFinished_UIThread.
        /// </summary>
        private class CrunchDectivationFinished_Runnable : Java.Lang.Object, IRunnable
        {
            WidgetNotificationService m_WidgetNotificationService;
            string m_NormalizedPhoneNumber;
            bool m_Succeeded;
            public CrunchDectivationFinished_Runnable(WidgetNotificationService widgetNotificationService, string normalizedPhoneNumber, bool succeeded)
            {
                m_WidgetNotificationService = widgetNotificationService;
                m_NormalizedPhoneNumber = normalizedPhoneNumber;
                m_Succeeded = succeeded;
            }

            public void Run()
            {
                m_WidgetNotificationService.CrunchDeactivationFinished_UIThread(m_NormalizedPhoneNumber, m_Succeeded);
            }
        }
    }
}
