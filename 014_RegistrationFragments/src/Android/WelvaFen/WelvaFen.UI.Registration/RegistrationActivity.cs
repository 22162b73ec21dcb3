/*
 * Drives the registration flow as a series of fragments, one per RegistrationScreenPhase. It saves
 * the last phase shown in shared preferences, so OnCreate, through Run, reopens that screen.
 * Fragments and callbacks move the flow forward by calling the public ShowFragment_* methods,
 * CheckSMSCodeWithGCM and GoToApp. Every screen change goes through ShowFragment, which saves the
 * phase, builds the fragment with CreateFragmentInstance and swaps it into the layout. Once a code
 * is verified, a contacts sync service starts; its receivers report progress through
 * ShowSyncPercentage and completion through SyncingContacts_Finished, which leads to the welcome
 * screen, and GoToApp then starts the main activity and background services and closes this one.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using WelvaFen.Analytics;
using WelvaFen.Logics;
using WelvaFen.Helpers;
using System.Threading;

using WelvaFen.Logics.MyProfile;
using WelvaFen.Logics.Registration;
using WelvaFen.Logics.Syncronization;
using WelvaFen.Logics.PhoneStates.PhoneState;
using WelvaFen.Logics.ApplicationTutorial;
using WelvaFen.Logics.BusinessPopup;
using WelvaFen.Logics.Calendar;

namespace WelvaFen.UI.Registration
{
    [Activity(Label = "RegistrationActivity", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class RegistrationActivity : Activity
    {
        private const string TAG = "RegistrationActivity";        

        /// <summary>
        /// Registered in OnCreate for incoming SMS broadcasts and unregistered in OnDestroy.
        /// </summary>
        SMSReceiver m_SMSReceiver = new SMSReceiver();
        
        /// <summary>
        /// Registered through its own RegisterReceiver method in SyncingContacts_Start, and only
        /// when the device is online; OnDestroy unregisters it and ignores any failure.
        /// </summary>
        SyncContactsRegistration_Status_BroadcastReceiver m_SyncContactsRegistration_Status_BroadcastReceiver = new SyncContactsRegistration_Status_BroadcastReceiver();

        /// <summary>
        /// Registered in SyncingContacts_Start before the sync service starts, and unregistered in
        /// SyncingContacts_Finished.
        /// </summary>
        SyncContactsRegistration_Percentage_BroadcastReceiver m_SyncContactsRegistration_Percentage_BroadcastReceiver = new SyncContactsRegistration_Percentage_BroadcastReceiver();

        /// <summary>
        /// Set only by CreateFragmentInstance. The callbacks below test its type to decide whether
        /// the syncing screen is still the one shown.
        /// </summary>
        private Fragment m_CurrentlyDisplayedFragment;

        /// <summary>
        /// Phase of the screen shown now. ShowFragment keeps it equal to the value saved in
        /// preferences, and the back-key and percentage handlers read it.
        /// </summary>
        public RegistrationScreenPhase m_RegistrationScreenPhase;

        protected override void OnCreate(Bundle bundle)
        {            
            base.OnCreate(bundle);
            Logger.i(TAG, "OnCreate Started");

            // Must be set before any fragment is built, because the splash fragment's constructor
            // reads this global to find the activity.
            GlobalLogics.s_RegistrationActivityContext = this;

            ThemesManager.ApplyTheme(this);
            
            InitSettings.getInstance(this).SetDefaultServerAddress();
            
            SetContentView(Resource.Layout.registration_activity);

            Analytics_Registration.Initialize(this); // Start Analytics Tracking of RegistrationActivity
            
            // Registered before Run, so the SMS receiver is active whichever screen is restored;
            // OnDestroy removes it.
            this.RegisterReceiver(m_SMSReceiver, new IntentFilter("android.provider.Telephony.SMS_RECEIVED"));
                        
            // A failure while restoring the screen is logged and reported instead of crashing, and
            // the tutorial reset below still runs.
            try
            {
                Run();
            }
            catch (Exception exception)
            {
                Logger.e(TAG, "OnCreate Failed", exception);
                Raygun.SendHandledException(exception);
            }

            RestartTutorial();

            Logger.i(TAG, "OnCreate Finished");
        }
        
        // Restart tutorial
        private void RestartTutorial()
        {
            // Runs on every OnCreate. Each time the registration activity is created, the tutorial
            // counters and first-time flags are reset and the tutorial is switched back on.
            ApplicationTutorialLogics.GetInstance(this).ResetNumOfInsertsToApplication();
            ApplicationTutorialLogics.GetInstance(this).SetIsFirstTimeInApplication(true);
            ApplicationTutorialLogics.GetInstance(this).SetIsFirstTimeInContactTab(true);
            ApplicationTutorialLogics.GetInstance(this).SetIsFirstTimeInRecentTab(true);
            ApplicationTutorialLogics.GetInstance(this).SetIsFirstCrunchClick(true);
            ApplicationTutorialLogics.GetInstance(this).TurnOnOffTutorial(true);
            ApplicationTutorialLogics.GetInstance(this).SetIsContactUpdatedNeeded(true);  
        }

        /// <summary>
        /// Calls base.OnDestroy first, then reports whether the user left registered or not, then
        /// unregisters the receivers.
        /// </summary>
        protected override void OnDestroy()
        {
            Logger.i(TAG, "OnDestroy Started");
            base.OnDestroy();

            // Registered/Did Not Finish
            AppsFlyerAnalytics.ClosedRegistrationWindow(this, UserUtils.IsRegistered());
            
            // UnregisterReceiver throws when the receiver is not registered. The empty catch
            // blocks let teardown go on in that case.
            if (m_SMSReceiver != null)
            {
                try
                {
                    this.UnregisterReceiver(m_SMSReceiver);
                }
                catch
                {
                }
            }

            if (m_SyncContactsRegistration_Status_BroadcastReceiver != null)
            {
                try
                {
                    this.UnregisterReceiver(m_SyncContactsRegistration_Status_BroadcastReceiver);
                }
                catch
                {
                }
            }
            
            Logger.i(TAG, "OnDestroy Finished");
        }

        public void Run()
        {
            Logger.i(TAG, "Run Started");
            
            // Resumes at the last saved screen. The stored int is cast straight to the enum, and a
            // value that matches no case below shows nothing.
            int lastDisplayedScreenNumber = WelvaFenSharedPreferences.GetRegistrationLastDisplayedScreenNumber();
            m_RegistrationScreenPhase = (RegistrationScreenPhase)lastDisplayedScreenNumber;

            // Switch between displaying the correct screen according to the registration phase
            switch (m_RegistrationScreenPhase)
            {
                case RegistrationScreenPhase.SPLASH:
                    ShowFragment(RegistrationScreenPhase.SPLASH);
                    break;

                case RegistrationScreenPhase.INSERT_NUMBER:
                    ShowFragment_InsertPhoneNumber();
                    break;

                case RegistrationScreenPhase.MANUALLY_INSERT_RECEIVED_CODE:
                    ShowFragment(RegistrationScreenPhase.MANUALLY_INSERT_RECEIVED_CODE);
                    break;

                // Resuming at the sync screen shows it and then checks at once whether a code is
                // still needed, without the 30-second wait used on the first arrival.
                case RegistrationScreenPhase.SYNC_CONTACTS:
                    ShowFragment(RegistrationScreenPhase.SYNC_CONTACTS);
                    ContinueToSyncronize(); 
                    break;
                
                case RegistrationScreenPhase.WELLCOME:
                    ShowFragment_WelcomeScreen();
                    break;
            }

            Logger.i(TAG, "Run Finished");
        }

        /// <summary>
        /// Saves the phase before the fragment is built, so a relaunch returns to this screen even
        /// if the transaction below fails.
        /// </summary>
        private void ShowFragment(RegistrationScreenPhase registrationPhaseToDisplay)
        {
            Logger.i(TAG, "ShowFragment Started - RegistrationPhase = " + registrationPhaseToDisplay);
            
            m_RegistrationScreenPhase = registrationPhaseToDisplay;

            // Save Last Displayed Screen
            WelvaFenSharedPreferences.SetRegistrationLastDisplayedScreenNumber((int)m_RegistrationScreenPhase);

            CreateFragmentInstance();

            try
            {
                FragmentTransaction fragmentTransaction = FragmentManager.BeginTransaction();
                fragmentTransaction.Replace(Resource.Id.registation_activity_linear_layout, m_CurrentlyDisplayedFragment);
                
                // The change to the sync screen is not recorded on the back stack, so Back cannot
                // reverse that transaction; every other screen change can be reversed.
                if (registrationPhaseToDisplay != RegistrationScreenPhase.SYNC_CONTACTS)
                {
                    fragmentTransaction.AddToBackStack(null);
                }
                
                // CommitAllowingStateLoss lets the change go through even after the activity's
                // state has been saved, which can happen when delayed or background callbacks call
                // this method.
                fragmentTransaction.CommitAllowingStateLoss();
            }
            catch (Exception exception)
            {
                Logger.e(TAG, "ShowFragment Failed", exception);
            }

            Logger.i(TAG, "ShowFragment Finished");
        }
        
        /// <summary>
        /// Only the splash and phone-number fragments get this activity through SetContext; the
        /// others are built without it. A phase that matches no case leaves the field null.
        /// </summary>
        private void CreateFragmentInstance()
        {
            Logger.i(TAG, "CreateFragmentInstance Started - RegistrationPhase = " + m_RegistrationScreenPhase);

            Fragment fragmentToReturn = null;

            switch (m_RegistrationScreenPhase)
            {
                case RegistrationScreenPhase.SPLASH: 
                    RegistrationFragment_Screen1_Splash fragmentScreen1 = new RegistrationFragment_Screen1_Splash();
                    fragmentScreen1.SetContext(this);
                    fragmentToReturn = fragmentScreen1;
                    break;

                case RegistrationScreenPhase.INSERT_NUMBER:
                    RegistrationFragment_Screen2_InsertPhoneNumber fragmentScreen2 = new RegistrationFragment_Screen2_InsertPhoneNumber();
                    fragmentScreen2.SetContext(this);
                    fragmentToReturn = fragmentScreen2;
                    break;

                case RegistrationScreenPhase.MANUALLY_INSERT_RECEIVED_CODE:
                    fragmentToReturn = new RegistrationFragmentScreen4_ManuallyInsertCode();
                    break;

                case RegistrationScreenPhase.SYNC_CONTACTS:
                    fragmentToReturn = new RegistrationFragment_Screen5_SyncingContacts();
                    break;

                case RegistrationScreenPhase.WELLCOME:
                    fragmentToReturn = new RegistrationFragment_Screen6_FirstCrunchTutorial();
                    break;
            }

            m_CurrentlyDisplayedFragment = fragmentToReturn;

            Logger.i(TAG, "CreateFragmentInstance Finished");
        }

        public void ShowFragment_InsertPhoneNumber()
        {
            Logger.i(TAG, "ShowFragment_InsertPhoneNumber Started");
            
            ShowFragment(RegistrationScreenPhase.INSERT_NUMBER);

            Logger.i(TAG, "ShowFragment_InsertPhoneNumber Finished");
        }

        public void ShowFragment_ManuallyInsertCode()
        {
            Logger.i(TAG, "ShowFragment_ManuallyInsertCode Started");

            ShowFragment(RegistrationScreenPhase.MANUALLY_INSERT_RECEIVED_CODE);

            Logger.i(TAG, "ShowFragment_ManuallyInsertCode Finished");
        }
        
        /// <summary>
        /// Shows the sync screen at once, then waits 30000 ms (30 seconds) on a pool thread so the
        /// server's SMS can arrive. It returns to the UI thread before ContinueToSyncronize because
        /// that method may change fragments.
        /// </summary>
        public void ShowFragment_RecieveSMSAndSyncContacts()
        {
            Logger.i(TAG, "ShowFragment_RecieveSMSAndSyncContacts Started");

            ShowFragment(RegistrationScreenPhase.SYNC_CONTACTS);

            // Call the next step only 30 seconds after in order to get sms from server
            ThreadPool.QueueUserWorkItem(o =>
            {
                Java.Lang.Thread.Sleep(30000);

                RunOnUiThread(() =>
                {
                    ContinueToSyncronize();
                });
            });

            Logger.i(TAG, "ShowFragment_RecieveSMSAndSyncContacts Finished");
        }

        /// <summary>
        /// Does nothing once a valid code has been recorded. Otherwise it asks SMSVerification for
        /// a code: any result other than an empty string is marked valid and sent for checking, and
        /// an empty result falls back to the manual-entry screen.
        /// </summary>
        public void ContinueToSyncronize()
        {
            Logger.i(TAG, "ContinueToSyncronize Started");

            // If we still don't have valid code from server, we need to extract it from the sms or ask the user to manually enter it
            if (WelvaFenSharedPreferences.GetRegistrationGotValidVerificationCode() == false)
            {
                string extractedCode = SMSVerification.GetCodeFromSms(this);

                if (extractedCode != string.Empty)
                {
                    // The flag is set before the server answers, so later calls skip SMS
                    // extraction whatever that answer turns out to be.
                    WelvaFenSharedPreferences.SetRegistrationGotValidVerificationCode(true);
                    CheckSMSCodeWithGCM(extractedCode);
                }
                else
                {
                    ShowFragment(RegistrationScreenPhase.MANUALLY_INSERT_RECEIVED_CODE);
                }
            }

            Logger.i(TAG, "ContinueToSyncronize Finished");
        }

        /// <summary>
        /// The answer arrives later through CheckSMSCodeWithGCMOperationFinishedImpl, which
        /// forwards it to CheckSMSCodeWithGCMOperationFinished. bypass defaults to an empty string
        /// and is passed on unchanged.
        /// </summary>
        public void CheckSMSCodeWithGCM(string code, string bypass = "")
        {
            Logger.i(TAG, "CheckSMSCodeWithGCM Started");
            
            // Get my phone number to check
            string myPhoneNumber = MyProfileLogics.GetMyProfileProperties().MyPhoneNumber;

            // Check the code with the server, to see it it's valid
            RegistrationLogics.VerifyPhoneCode(this, myPhoneNumber, code, bypass, Analytics_Base.MsKey, new CheckSMSCodeWithGCMOperationFinishedImpl(this));

            Logger.i(TAG, "CheckSMSCodeWithGCM Finished");
        }
        
        /// <summary>
        /// Moves onto the UI thread because the result may arrive on another thread. On success it
        /// makes the sync screen current if it is not already, switches that fragment to its
        /// syncing part and starts the sync; on failure it only shows the error string in a toast.
        /// </summary>
        public void CheckSMSCodeWithGCMOperationFinished(bool succeeded, string errorString)
        {
            RunOnUiThread(() =>
                {
                    if (succeeded)
                    {
                        if (m_RegistrationScreenPhase != RegistrationScreenPhase.SYNC_CONTACTS)
                        {
                            ShowFragment(RegistrationScreenPhase.SYNC_CONTACTS);
                        }

                        if (m_CurrentlyDisplayedFragment != null && m_CurrentlyDisplayedFragment is RegistrationFragment_Screen5_SyncingContacts)
                        {
                            (m_CurrentlyDisplayedFragment as RegistrationFragment_Screen5_SyncingContacts).ShowSyncingPart();
                        }

                        SyncingContacts_Start();
                    }
                    else
                    {
                        Toast.MakeText(this, errorString, ToastLength.Short).Show();
                    }
                });
        }

        /// <summary>
        /// Clears the value stored under "etCodeSMS", then registers the percentage receiver before
        /// starting the service, so progress broadcasts from the service have a listener from the
        /// start.
        /// </summary>
        private void SyncingContacts_Start()
        {
            Logger.i(TAG, "SyncingContacts_Start Started");

            SharedPrefsManager.SavePrefs("etCodeSMS", string.Empty);

            Intent intentSync = new Intent(this, typeof(SyncContacts_Registration_IntentService));
            intentSync.PutExtra("shouldWait", true);

            RegisterReceiver(m_SyncContactsRegistration_Percentage_BroadcastReceiver, new IntentFilter(SyncContacts_Registration_IntentService.BROADCAST_RECEIVER_INTENT_FILTER_SYNC_PERCENTAGE));

            // With no connection, the service is not started and the status receiver is not
            // registered, but the percentage receiver stays registered; only a toast tells the
            // user.
            if (DeviceUtils.IsConnectedToInternet(this) == true)
            {
                StartService(intentSync);
                m_SyncContactsRegistration_Status_BroadcastReceiver.RegisterReceiver(this, new IntentFilter(SyncContacts_ChangesDetected_IntentService.BROADCAST_RECEIVER_INTENT_FILTER_SYNC_FINISHED));
            }
            else
            {
                Toast.MakeText(this, this.Resources.GetString(Resource.String.noInternetTryLater), ToastLength.Long).Show();
            }

            Logger.i(TAG, "SyncingContacts_Start Finisheed");
        }

        /// <summary>
        /// Called when the sync reports completion. The percentage receiver is unregistered first,
        /// and both steps share one try block, so a failure there also skips the move to the
        /// welcome screen. The move happens only if the sync fragment is still the current one.
        /// </summary>
        public void SyncingContacts_Finished()
        {
            Logger.i(TAG, "SyncingContacts_Finished Started");

            try
            {
                this.UnregisterReceiver(m_SyncContactsRegistration_Percentage_BroadcastReceiver);

                if (m_CurrentlyDisplayedFragment is RegistrationFragment_Screen5_SyncingContacts)
                {
                    ShowFragment_WelcomeScreen();
                }
            }
            catch (Exception exception)
            {
                Logger.e(TAG, "SyncingContacts_Finished Failed", exception);
                Raygun.SendHandledException(exception);
            }

            Logger.i(TAG, "SyncingContacts_Finished Finished");
        }

        public void ShowFragment_WelcomeScreen()
        {
            Logger.i(TAG, "ShowFragment_WelcomeScreen Started");

            ShowFragment(RegistrationScreenPhase.WELLCOME);
   
            Logger.i(TAG, "ShowFragment_WelcomeScreen Finished");
        }
        
        /// <summary>
        /// Order matters here. Analytics are finalized before the main activity starts, and Finish
        /// runs last, so any exception on the way leaves this activity open with the failure logged
        /// and reported.
        /// </summary>
        public void GoToApp()
        {
            Logger.i(TAG, "GoToApp Started");
            
            try
            {
                BusinessPopupLogics.GetInstance().GetBusinessPhoneNumbersFromServer(this);

                Analytics_Registration.GoFromRegistrationToApplication();
                
                Analytics_Registration.Dispose();

                // The main activity type comes from a global. If it was never set, no activity
                // starts, but the services still start and this activity still finishes.
                if (GlobalLogics.s_MainActivityType != null)
                {
                    StartActivity(GlobalLogics.s_MainActivityType);
                }
             
                // At most one VoIP detection service starts; the optimized one takes priority when
                // both settings are true.
                if (InitSettings.getInstance(this).getBooleanValue(InitSettingsConsts.VOIP_DETECTION_OPTIMIZED_SERVICE))
                {
                    StartService(new Intent(this, typeof(Voip_Service_Optimize)));
                }
                else if (InitSettings.getInstance(this).getBooleanValue(InitSettingsConsts.VOIP_DETECTION_SIMPLE_SERVICE))
                {
                    StartService(new Intent(this, typeof(Voip_Service_Simple)));
                }

                // Start events service changes detection
                StartService(new Intent(this, typeof(ChangesInCalendarsEvents_Observer_Service)));
                StartService(new Intent(this, typeof(ChangesInCalendarsInstances_Observer_Service)));
                
                // Re-sync calendar events after registration in case our happy flows failed
                CalendarLogics.ReSyncCalendarEventsIfNeeded(this, null);

                WelvaFenSharedPreferences.SetIsDisplayNotificationWidget(true);

                Finish();
            }
            catch (Exception exception)
            {
                Logger.e(TAG, "GoToApp Failed", exception);
                Raygun.SendHandledException(exception);
            }

            Logger.i(TAG, "GoToApp Finished");
        }

        /// <summary>
        /// Passes progress to the sync fragment only while the sync phase and fragment are current.
        /// When justNowSyncedContacts is true, the registration is also recorded in both analytics,
        /// with the contact counts and the profile's language.
        /// </summary>
        public void ShowSyncPercentage(int percentage, bool justNowSyncedContacts, int numOfContacts, int numOfWelvaFenContacts)
        {
            Logger.i(TAG, "ShowSyncPercentage Started, Percentage = " + percentage);

            // In case the user clicked Back button before the sync ended - don't show the percentages
            if (m_RegistrationScreenPhase != RegistrationScreenPhase.SYNC_CONTACTS)
            {
                Logger.i(TAG, "ShowSyncPercentage Finished - sync contacts screen is not displayed now");
                return;
            }

            if (m_CurrentlyDisplayedFragment != null && m_CurrentlyDisplayedFragment is RegistrationFragment_Screen5_SyncingContacts)
            {
                (m_CurrentlyDisplayedFragment as RegistrationFragment_Screen5_SyncingContacts).UpdateSyncPercentage(percentage);

                if (justNowSyncedContacts == true)
                {
                    Analytics_Registration.Registered(numOfContacts, numOfWelvaFenContacts);

                    MyProfileModel myProfile = MyProfileLogics.GetMyProfileProperties();
                    AppsFlyerAnalytics.UserRegistered(this, myProfile.MyLanguage, numOfWelvaFenContacts);                   
                }
            }
            
            Logger.i(TAG, "ShowSyncPercentage Finished");
        }

        // Called when a key is pressed
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            Logger.i(TAG, "OnKeyDown Started");

            // If we click back button on splash screen - close the registration activity
            if (keyCode == Keycode.Back && m_RegistrationScreenPhase == RegistrationScreenPhase.SPLASH)
            {
                // Finish is requested, but the key event still goes on to base.OnKeyDown below. On
                // other screens the key is left to the default handling.
                Finish();
            }

            Logger.i(TAG, "OnKeyDown Finished");

            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Only calls the base implementation.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Adapter that lets RegistrationLogics report the verification result back to the activity
        /// that asked for it.
        /// </summary>
        private class CheckSMSCodeWithGCMOperationFinishedImpl : IRegistrationOperations
        {
            private RegistrationActivity m_RegistrationActivity;

            public CheckSMSCodeWithGCMOperationFinishedImpl(RegistrationActivity registrationActivity)
            {
                m_RegistrationActivity = registrationActivity;
            }

            public void OperationFinished(bool succeeded, string errorString)
            {
                m_RegistrationActivity.CheckSMSCodeWithGCMOperationFinished(succeeded, errorString);
            }
        }
    }
}
