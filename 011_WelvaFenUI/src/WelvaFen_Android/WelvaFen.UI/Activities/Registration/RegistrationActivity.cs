/*
 * Runs a phone-number registration flow by swapping one fragment per RegistrationScreenPhase into
 * a single container. The current phase is saved to shared preferences on every switch, so Run can
 * reopen the last shown screen when the activity is created again. The flow goes from number
 * entry, to waiting for an SMS code (read automatically or typed by hand), to verifying that code
 * with the server together with the GCM code and the device ID. It then starts a background
 * contact-sync service, and the finished broadcast leads to the welcome screen, where GoToApp
 * opens MainActivity. m_RegistrationScreenPhase and m_CurrentlyDisplayedFragment are the shared
 * state, and ShowFragment keeps them in step. The public methods let other objects move the flow
 * forward; the insert-number fragment is handed the activity for that purpose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Android.Telephony;
using Android.Provider;
using Android.Webkit;
using Android.Graphics.Drawables.Shapes;
using Android.Net;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Text;
using Org.Json;
using Mindscape.Raygun4Net;
using WelvaFen.Helpers;
using WelvaFen.RegistrationFragments;
using SharedCommuncationObjects;
using WelvaFen.Services;
using WelvaFen.Logics.Syncronization;
using WelvaFen.Logics.ApplicationTutorial;

namespace WelvaFen
{
    /// <summary>
    /// NoHistory keeps this activity out of the history stack once the user leaves it; the screen
    /// is locked to portrait and the soft keyboard starts hidden.
    /// </summary>
    [Activity(Label = "RegistrationActivity", NoHistory = true,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.StateHidden)]
    public class RegistrationActivity : Activity
    {
        private const string TAG = "RegistrationActivity";

        #region Fields

        /// <summary>
        /// Created with the activity, registered for SMS_RECEIVED in OnCreate, and unregistered in
        /// OnDestroy.
        /// </summary>
        private SMSReceiver m_SMSReceiver = new SMSReceiver();

        /// <summary>
        /// Registered through its own RegisterReceiver method in SyncingContacts_Start, and only
        /// when a connection exists; OnDestroy tries to unregister it either way.
        /// </summary>
        private SyncContactsRegistration_Status_BroadcastReceiver m_SyncContactsRegistration_Status_BroadcastReceiver = new SyncContactsRegistration_Status_BroadcastReceiver();
        /// <summary>
        /// Registered in SyncingContacts_Start whether or not the device is online, and
        /// unregistered in SyncingContacts_Finished.
        /// </summary>
        private SyncContactsRegistration_Percentage_BroadcastReceiver m_SyncContactsRegistration_Percentage_BroadcastReceiver = new SyncContactsRegistration_Percentage_BroadcastReceiver();

        /// <summary>
        /// Holds the fragment last built by CreateFragmentInstance; its runtime type decides
        /// whether progress and completion updates reach the syncing screen. It is null until the
        /// first ShowFragment.
        /// </summary>
        private BaseRegistrationFragment m_CurrentlyDisplayedFragment = null;

        /// <summary>
        /// The phase's int value is what gets persisted, so the numeric values of
        /// RegistrationScreenPhase are the stored format; renumbering them would make Run reopen a
        /// different screen than the one last shown.
        /// </summary>
        public RegistrationScreenPhase m_RegistrationScreenPhase;

        #endregion

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate (bundle);

            Logger.i(TAG, "OnCreate Started");


            //<------- theme
            ThemesManager.ApplyTheme(this);
            // The theme is applied before SetContentView because a theme only affects views
            // inflated after it is set.
            InitSettings.SetServerAddress();

            SetContentView(Resource.Layout.registration_activity);

            Analytics.Analytics_Registration.Initialize(this);

            // Registered before Run so an SMS that arrives while the sync screen is waiting can be
            // picked up.
            RegisterReceiver(m_SMSReceiver, new IntentFilter("android.provider.Telephony.SMS_RECEIVED"));

            try
            {
                Run();
            }
            catch (Exception ex)
            {
                // Errors are reported only when a Raygun client exists; otherwise they are
                // dropped, and OnCreate continues to the tutorial reset.
                if (RaygunClient.Current != null)
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
            }

            // Every creation of this activity puts the tutorial back into its first-time state and
            // switches it on.
            RestartTutorial();

            Logger.i(TAG, "OnCreate Finished");
        }

        private void RestartTutorial()
        {
            //Application's Tutorial Login
            ApplicationTutorialLogics.GetInstance().ResetNumOfInsertsToApplication();
            ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInApplication(true);
            ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInContactTab(true);
            ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInRecentTab(true);
            ApplicationTutorialLogics.GetInstance().SetIsFirstCrunchClick(true);
            ApplicationTutorialLogics.GetInstance().TurnOnOffTutorial(true);
        }

        protected override void OnDestroy()
        {
            Logger.i(TAG, "OnDestroy Started");

            // The receivers are unregistered after base.OnDestroy.
            base.OnDestroy ();

            // raise app related event
            Analytics.AppsFlyerAnalytics.ClosedRegistrationWindow(this);

            // Each unregister sits in a try with an empty catch because UnregisterReceiver throws
            // for a receiver that is not currently registered, for example the status receiver
            // when SyncingContacts_Start found no connection.
            if (m_SMSReceiver != null)
            {
                try
                {
                    UnregisterReceiver(m_SMSReceiver);
                }
                catch (Exception)
                {
                }
            }

            if (m_SyncContactsRegistration_Status_BroadcastReceiver != null)
            {
                try
                {
                    UnregisterReceiver(m_SyncContactsRegistration_Status_BroadcastReceiver);
                }
                catch (Exception)
                {
                }
            }

            Logger.i(TAG, "OnDestroy Finished");
        }

        // here i manual choose witch screen to displey
        public async void Run()
        {
            Logger.i(TAG, "Run Started");

            // The stored number is cast straight to the enum; a value that matches none of the
            // cases below shows no fragment.
            int numberOfLastDisplayedRegistrationScreen = WelvaFenSharedPreferences.GetRegistrationLastDisplayedScreenNumber();
            m_RegistrationScreenPhase = (RegistrationScreenPhase) numberOfLastDisplayedRegistrationScreen;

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
                case RegistrationScreenPhase.SYNC_CONTACTS:
                    // Resuming at this phase calls ContinueToSyncronize at once, without the
                    // 30-second wait used by ShowFragment_RecieveSMSAndSyncContacts.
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
        /// Records the phase, then builds a new fragment for it and replaces the container's
        /// content. The phase is persisted before the fragment exists, so a restart reopens this
        /// screen even if the transaction fails.
        /// </summary>
        private void ShowFragment(RegistrationScreenPhase registrationPhaseToDisplay)
        {
            Logger.i(TAG, "ShowFragment Started - RegistrationPhase = " + registrationPhaseToDisplay);

            m_RegistrationScreenPhase = registrationPhaseToDisplay;
            // Persisting here is what makes Run resume at this screen the next time the activity
            // is created.
            WelvaFenSharedPreferences.SetRegistrationLastDisplayedScreenNumber((int)m_RegistrationScreenPhase);

            // 1.
            CreateFragmentInstance();

            // 2.
            try
            {
                // Replace swaps out whatever fragment occupies the container, and AddToBackStack
                // records the swap. CommitAllowingStateLoss lets the commit go through even after
                // the activity state was saved, for example from an await continuation after the
                // activity was paused; the transaction may then be lost on restore.
                FragmentTransaction fragmentTransaction = FragmentManager.BeginTransaction();
                // Replace the container with the new fragment
                fragmentTransaction.Replace(Resource.Id.registation_activity_linear_layout, m_CurrentlyDisplayedFragment);
                fragmentTransaction.AddToBackStack(null);
                fragmentTransaction.CommitAllowingStateLoss();
            }
            catch (Exception )
            {
                var client = RaygunClient.Current;
            }

            Logger.i(TAG, "ShowFragment Finished");
        }

        // Create an instance of the fragment corresponding to the RegistrationPhase
        private void CreateFragmentInstance()
        {
            Logger.i(TAG, "CreateFragmentInstance Started - RegistrationPhase = " + m_RegistrationScreenPhase);

            // Stays null for a phase not listed below, and that null becomes the displayed
            // fragment.
            BaseRegistrationFragment chosenFragmentInstance = null;

            switch (m_RegistrationScreenPhase)
            {
                case RegistrationScreenPhase.SPLASH:
                    chosenFragmentInstance = new RegistrationFragment_Screen1_Splash();
                    break;
                case RegistrationScreenPhase.INSERT_NUMBER:
                    // Only the insert-number fragment receives the activity, so it can call the
                    // public methods here.
                    chosenFragmentInstance = new RegistrationFragment_Screen2_InsertPhoneNumber(this); // this = RegistrationActivity passed in ctor
                    break;
                case RegistrationScreenPhase.MANUALLY_INSERT_RECEIVED_CODE:
                    chosenFragmentInstance = new RegistrationFragmentScreen4_ManuallyInsertCode();
                    break;
                case RegistrationScreenPhase.SYNC_CONTACTS:
                    chosenFragmentInstance = new RegistrationFragment_Screen5_SyncingContacts();
                    break;
                case RegistrationScreenPhase.WELLCOME:
                    chosenFragmentInstance = new RegistrationFragment_Screen6_Welcome();
                    break;
            }

            m_CurrentlyDisplayedFragment = chosenFragmentInstance;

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

        public async void ShowFragment_RecieveSMSAndSyncContacts()
        {
            Logger.i(TAG, "ShowFragment_RecieveSMSAndSyncContacts Started");

            ShowFragment(RegistrationScreenPhase.SYNC_CONTACTS);

            // Waits 30 seconds after showing the sync screen so the SMS receiver has time to
            // capture the code before ContinueToSyncronize looks for it.
            await Task.Delay(30000); // give the SMSReceiver time to receive the sms
            ContinueToSyncronize();

            Logger.i(TAG, "ShowFragment_RecieveSMSAndSyncContacts Finished");
        }

        public void ContinueToSyncronize()
        {
            Logger.i(TAG, "ContinueToSyncronize Started");

            // The flag is set as soon as a code is found, before the server accepts it, so any
            // later call, such as Run resuming at SYNC_CONTACTS, skips SMS reading entirely.
            if ( WelvaFenSharedPreferences.GetRegistrationGotValidVerificationCode() == false)
            {
                string smsCode = SMSVerification.GetCodeFromSms(this);
                // An empty string means no code was found in the SMS; in that case the user is
                // sent to the manual entry screen.
                if (smsCode != string.Empty)
                {
                    WelvaFenSharedPreferences.SetRegistrationGotValidVerificationCode(true);
                    CheckSMSCodeWithGCM(smsCode);
                }
                else
                {
                    ShowFragment(RegistrationScreenPhase.MANUALLY_INSERT_RECEIVED_CODE);
                }
            }

            Logger.i(TAG, "ContinueToSyncronize Finished");
        }


        /// <summary>
        /// A non-empty bypass changes the argument passed to GetUserGCMCode and is forwarded to
        /// VerifyPhoneCode; the default empty string means the normal SMS-code path.
        /// </summary>
        public async void CheckSMSCodeWithGCM(string code, string bypass = "")
        {
            Logger.i(TAG, "CheckSMSCodeWithGCM Started");

            var gcmCode = await AppUtils.GetUserGCMCode(bypass != "");
            var gcm = gcmCode;

            // A missing GCM code is reported with the phone number and stack trace attached, but
            // verification still goes ahead with that empty value.
            if (string.IsNullOrEmpty(gcm))
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.User = UserUtils.GetPhoneNumber();
                    var ex = new Exception("Gcm code was not received");
                    ex.Data.Add("PhoneNumber", UserUtils.User.PhoneNumber);
                    ex.Data.Add("StackTrace", System.Environment.StackTrace);
                    RaygunClient.Current.SendInBackground(ex, new List<string>() { "HandledException" });
                }
            }

            // The device's ANDROID_ID is read and sent along with the code, phone number, time
            // zone and user text.
            var androidId = Android.Provider.Settings.Secure.GetString(ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            BaseResponse<VerifyPhoneResponse> response = await Global.Resources.ServerAccessLayer.Account.VerifyPhoneCode(this,
                UserUtils.User.PhoneNumber, code, gcm, bypass, Analytics.Analytics_Base.MsKey, UserUtils.GetMyTimeZone(), User.UserText, androidId);
            if (response.Status == BaseResponse.ResponseStatus.OK)
            {
                // make sure we are at the sync contacts page ( in case it was switched to manually insert code screen because didnt read code in time )
                if (m_RegistrationScreenPhase != RegistrationScreenPhase.SYNC_CONTACTS)
                {
                    ShowFragment(RegistrationScreenPhase.SYNC_CONTACTS);
                }

                if (m_CurrentlyDisplayedFragment != null && m_CurrentlyDisplayedFragment is RegistrationFragment_Screen5_SyncingContacts)
                {
                    RegistrationFragment_Screen5_SyncingContacts registrationFragment_Screen5_SyncingContacts = m_CurrentlyDisplayedFragment as RegistrationFragment_Screen5_SyncingContacts;
                    registrationFragment_Screen5_SyncingContacts.ShowSyncingPart();
                }

                RaygunClient.Current.User = UserUtils.GetPhoneNumber();
                // The installed VersionCode is sent to the server and awaited before the contact
                // sync is started.
                var verCode = PackageManager.GetPackageInfo(PackageName, 0).VersionCode;
                await Global.Resources.ServerAccessLayer.Account.UpdateVersionCodeAsync(this, verCode);

                SyncingContacts_Start();
            }
            else
            {
                // The failure reason becomes a prefix joined by a space. For example, a reason of
                // "Wrong code" and a comment of "try again" give "Wrong code try again"; an empty
                // reason shows only the server comment.
                string errorStartWith = SMSVerification.VerifyReceivedSMS_GetFailureReason(this, response.Content);
                if (!TextUtils.IsEmpty(errorStartWith))
                {
                    errorStartWith += " ";
                }
                Toast.MakeText(this, errorStartWith + response.OperationComment, ToastLength.Short).Show();
            }

            Logger.i(TAG, "CheckSMSCodeWithGCM Finished");
        }


        private void SyncingContacts_Start()
        {
            Logger.i(TAG, "SyncingContacts_Start Started");

            // reset the verification code, to make sure we wont take it by accident
            SharedPrefsManager.SavePrefs("etCodeSMS", string.Empty);

            Intent intent = new Intent(this, typeof(SyncContacts_Registration_IntentService));
            intent.PutExtra("shouldWait", true);

            // register to receive the syncronization progress percentage
                RegisterReceiver(m_SyncContactsRegistration_Percentage_BroadcastReceiver, new IntentFilter(SyncContacts_Registration_IntentService.BROADCAST_RECEIVER_INTENT_FILTER_SYNC_PERCENTAGE));

            // When offline, the service is not started and only a toast is shown; the percentage
            // receiver registered above stays registered.
            if (AndroidHelpers.IsConnectedToInternet(this))
            {
                StartService(intent);

                // register to receive response when "syncContacts registration" is finished
                m_SyncContactsRegistration_Status_BroadcastReceiver.RegisterReceiver(this, new IntentFilter(SyncContacts_ChangesDetected_IntentService.BROADCAST_RECEIVER_INTENT_FILTER_SYNC_FINISHED));
            }
            else
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.noInternetTryLater), ToastLength.Long).Show();
            }

            Logger.i(TAG, "SyncingContacts_Start Finisheed");
        }

        // called from receiver
        public void SyncingContacts_Finished()
        {
            Logger.i(TAG, "SyncingContacts_Finished Started");

            try
            {
                // The percentage receiver is unregistered first; if that throws, the move to the
                // welcome screen is skipped and the error is reported.
                UnregisterReceiver(m_SyncContactsRegistration_Percentage_BroadcastReceiver);

                // if the sync contacts screen is still displayed - continue to the welcome screen.
                if (m_CurrentlyDisplayedFragment is RegistrationFragment_Screen5_SyncingContacts)
                {
                    ShowFragment_WelcomeScreen();
                }
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
            }

            Logger.i(TAG, "SyncingContacts_Finished Finished");
        }

        public void ShowFragment_WelcomeScreen()
        {
            Logger.i(TAG, "ShowFragment_WelcomeScreen Started");

            ShowFragment(RegistrationScreenPhase.WELLCOME);

            Logger.i(TAG, "ShowFragment_WelcomeScreen Finished");
        }

        public async void GoToApp()
        {
            Logger.i(TAG, "GoToApp Started");

            try
            {
                Analytics.Analytics_Base.SendEvent("Registration", "Button:Lets_Start", null, null, null);

                // Analytics are disposed and a collection is forced, then after a 200 ms pause
                // MainActivity is started and this activity finishes.
                DisposeExplicitly();
                System.GC.Collect();

                // issue : scrolling is really slow when lots of images in contacts list
                // solution : sometimes GC didnt collect the registration activity

                // sleep for a while, let the activity that is leaving will completly unbinded from the system,
                //  than start the new activity ( need GC to collect dead registration activity , so the scrolling in contacts list will be less lagy )
                await Task.Delay(200);
                StartActivity(typeof(MainActivity));

                Finish();
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
            }

            Logger.i(TAG, "GoToApp Finished");
        }


        private void DisposeExplicitly()
        {
            Logger.i(TAG, "DisposeExplicitly Started");

            Analytics.Analytics_Registration.Dispose();

            Logger.i(TAG, "DisposeExplicitly Finished");
        }

        /// <summary>
        /// Calls Dispose only on a non-null object; a null argument does nothing apart from
        /// logging.
        /// </summary>
        private void DisposeIfNotNull(IDisposable obj)
        {
            Logger.i(TAG, "DisposeIfNotNull Started");

            if (obj != null)
            {
                obj.Dispose();
            }

            Logger.i(TAG, "DisposeIfNotNull Finished");
        }


        public void ShowSyncPercentage(int percentage)
        {
            Logger.i(TAG, "ShowSyncPercentage Started, Percentage = " + percentage);

            // Progress is ignored unless the sync phase is current and the displayed fragment
            // really is the syncing fragment.
            if (m_RegistrationScreenPhase != RegistrationScreenPhase.SYNC_CONTACTS)
            {
                Logger.i(TAG, "ShowSyncPercentage Finished - sync contacts screen is not displayed now");
                return;
            }

            if (m_CurrentlyDisplayedFragment != null && m_CurrentlyDisplayedFragment is RegistrationFragment_Screen5_SyncingContacts)
            {
                RegistrationFragment_Screen5_SyncingContacts registrationFragment_Screen5_SyncingContacts
                        = m_CurrentlyDisplayedFragment as RegistrationFragment_Screen5_SyncingContacts;

                registrationFragment_Screen5_SyncingContacts.UpdateSyncPercentage(percentage);
            }

            Logger.i(TAG, "ShowSyncPercentage Finished");
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            Logger.i(TAG, "OnKeyDown Started");

            // if Back-Key is clicked when first screen displayed, close app
            if (keyCode == Keycode.Back && m_RegistrationScreenPhase == RegistrationScreenPhase.SPLASH)
                this.Finish();

            Logger.i(TAG, "OnKeyDown Finished");

            return base.OnKeyDown(keyCode, e);
        }
    }
}
