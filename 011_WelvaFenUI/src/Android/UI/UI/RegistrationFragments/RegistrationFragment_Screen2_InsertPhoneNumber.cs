/*
 * Runs the phone-number step of registration as a fragment that the registration activity hosts.
 * OnCreate splits each "number,code" entry of a string-array resource into three parallel lists,
 * and OnCreateView binds the display list to a spinner, preselects the device's detected country
 * and restores the last typed number. Submitting sends the region, dialing number and raw text to
 * the server on a background task, and a UI-thread continuation then either shows a confirm panel
 * with the normalized number or returns to input. Approving builds and stores the user, then
 * requests a verification SMS whose outcome is kept in shared preferences. OnCreate must fill the
 * lists before OnCreateView builds the spinner, and m_UniformPhoneNumber is only meaningful after
 * a successful check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WelvaFen.Helpers;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Text;
using Android.Text.Method;
using Android.Views.InputMethods;
using Android.Graphics;
using Android.Telephony;

using Global.Resources.ServerAccessLayer;
using WelvaFen.Helpers;
using Android.Views.Animations;
using System.Threading.Tasks;
using Android.Content;
using WelvaFen.Notifications;
using SharedCommuncationObjects;
using Android.Views.Accessibility;

using Android.Content.PM;
using WelvaFen.Logics;

namespace WelvaFen.RegistrationFragments
{
    /// <summary>
    /// Switches between two panels in one layout, an insert panel and a verify panel, with a wait
    /// overlay shown over them while the server check runs.
    /// </summary>
    class RegistrationFragment_Screen2_InsertPhoneNumber : BaseRegistrationFragment
    {
        private const string TAG = "RegistrationFragment_Screen2_InsertPhoneNumber";

        #region Private & Public Fields

        private Spinner m_CountryCodesSpinner;
        public EditText m_PhoneNumberEditText;
        /// <summary>
        /// Index i in all three lists refers to the same resource entry, and to spinner position i,
        /// because the spinner adapter is built from m_CountryNamesList.
        /// </summary>
        private List<String> m_CountryCodesList = new List<string>();
        private List<String> m_CountryNumbersList = new List<string>();
        private List<String> m_CountryNamesList = new List<string>();
        /// <summary>
        /// Holds the index of the first list entry whose code equals Region, or 0 when no entry
        /// matches.
        /// </summary>
        private int m_UserCountryPosition = 0;
        private string m_Region;

        private RegistrationActivity m_RegistrationActivity;
        private LayoutInflater m_LayoutInflater;
        private ViewGroup m_ContainerViewGroup;
        /// <summary>
        /// Set only when the server check returns a non-empty number, and read by the approve
        /// handler for the user object and the SMS request.
        /// </summary>
        private string m_UniformPhoneNumber;

        private RelativeLayout m_InsertPhoneNumberRelativeLayout;
        private RelativeLayout m_VerifyPhoneNumberRelativeLayout;
        /// <summary>
        /// Made visible when a check starts and hidden again at the start of ContinuationFunction,
        /// whatever the result.
        /// </summary>
        private RelativeLayout m_Wait_for_phoneutils;
        private Button checkInsertedNumberButton;
        #endregion

        #region C'tor

        public RegistrationFragment_Screen2_InsertPhoneNumber(RegistrationActivity activity)
        {
            Logger.i(TAG, "C'tor Started");
            // The activity reference is kept for context, package info, telephony and navigation
            // calls, so it is usable before the fragment is attached.
            m_RegistrationActivity = activity;
            Logger.i(TAG, "C'tor Finished");
        }

        #endregion

        #region Life Cycle Methods

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreate Started");
            base.OnCreate(savedInstanceState);

            WelvaFen.Analytics.Analytics_Registration.TrackScreenPhoneNumberEntry();

            string packageName = m_RegistrationActivity.PackageName;
            PackageInfo info = m_RegistrationActivity.PackageManager.GetPackageInfo(packageName, 0);
            // Stores the installed package's version code in shared preferences each time this
            // fragment is created.
            SharedPrefsManager.SaveIntPrefs("versionCode", info.VersionCode);

            // This adapter is used only to read the resource items, and each item must contain a
            // comma or Split(',')[1] throws.
            ArrayAdapter countryCodesSpinnerAdapter = ArrayAdapter.CreateFromResource(Application.Context, Resource.Array.countryCodes, Android.Resource.Layout.SimpleSpinnerItem);

            for (int i = 0; i < countryCodesSpinnerAdapter.Count; i++)
            {
                // Takes Ad_HOC from Array - (972,Ad_HOC)
                m_CountryCodesList.Add(countryCodesSpinnerAdapter.GetItem(i).ToString().Split(',')[1]);

                // Takes 972 from Array - (972,Ad_HOC)
                m_CountryNumbersList.Add(countryCodesSpinnerAdapter.GetItem(i).ToString().Split(',')[0]);

                // Creates Dissplay of Country Code like this: - Ad_HOC(+972)
                m_CountryNamesList.Add(m_CountryCodesList[i] + "(+" + m_CountryNumbersList[i] + ")");
            }

            Logger.i(TAG, "OnCreate Finished");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Each time the view is created, the stored SMS result is reset to INIT before any
            // other work.
            base.OnCreateView(inflater, container, savedInstanceState);

            Logger.i(TAG, "OnCreateView Started");

            m_LayoutInflater = inflater;
            m_ContainerViewGroup = container;

            //If Screen was opened - Reset variable
            WelvaFenSharedPreferences.SetRegistrationLastRequestVerificationSMSResult(WelvaFenSharedPreferences.RequestVerificationCodeSMSResult.INIT);

            View view = inflater.Inflate(Resource.Layout.registration_activity_screen2_phone_number, container, false);

            m_InsertPhoneNumberRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.insert_relative_layout);
            m_VerifyPhoneNumberRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.verify_relative_layout);
            m_Wait_for_phoneutils = view.FindViewById<RelativeLayout>(Resource.Id.wait_for_phoneutils);

            // The fragment starts on the insert panel, and the verify panel appears only after a
            // successful number check.
            m_VerifyPhoneNumberRelativeLayout.Visibility = ViewStates.Gone;

            m_PhoneNumberEditText = view.FindViewById<EditText>(Resource.Id.etPhoneNumber);
            m_PhoneNumberEditText.RequestFocus();

            Button editPhoneNumberButton = m_VerifyPhoneNumberRelativeLayout.FindViewById<Button>(Resource.Id.btnEdit);
            editPhoneNumberButton.Click += editPhoneNumberButton_Click;

            LinearLayout approvePhoneNumberButton = m_VerifyPhoneNumberRelativeLayout.FindViewById<LinearLayout>(Resource.Id.btnNextLinearLayout);
            approvePhoneNumberButton.Click += approvePhoneNumberLinearLayout_Click;

            // Restores the text saved in OnPause, and SetSelection puts the cursor after the last
            // character.
            m_PhoneNumberEditText.Text = WelvaFenSharedPreferences.GetRegistrationLastInsertedPhoneNumber();
            m_PhoneNumberEditText.SetSelection(m_PhoneNumberEditText.Text.Length);
            // The Enter key of a hardware keyboard, the Next action of the soft keyboard and the
            // btnNext button all lead to CheckInsertedNumber.
            m_PhoneNumberEditText.KeyPress += phoneNumberEditText_KeyPress;
            m_PhoneNumberEditText.EditorAction += phoneNumberEditText_EditorAction;
            m_PhoneNumberEditText.SetCursorVisible(true);

            checkInsertedNumberButton = view.FindViewById<Button>(Resource.Id.btnNext);
            checkInsertedNumberButton.Click += checkInsertedNumberButton_Click;

            // Spinner
            m_CountryCodesSpinner = view.FindViewById<Spinner>(Resource.Id.countryCodesSpinner);

            // Because this adapter wraps m_CountryNamesList, a spinner position indexes directly
            // into the codes and numbers lists.
            ArrayAdapter<string> countryCodesSpinnerAdapter = new ArrayAdapter<string>(
                Application.Context, Resource.Layout.registration_drop_down_closed, m_CountryNamesList);
            countryCodesSpinnerAdapter.SetDropDownViewResource(Resource.Layout.registration_drop_down);
            m_CountryCodesSpinner.Adapter = countryCodesSpinnerAdapter;

            // SetCountryRegion runs before ItemSelected is subscribed, so the first Region comes
            // from device detection rather than from the handler.
            SetCountryRegion();

            m_CountryCodesSpinner.ItemSelected += countryCodesSpinner_ItemSelected;

            // Already have registration code button
            Button alreadyHaveRegistrationCodeButton = view.FindViewById<Button>(Resource.Id.alreadyHaveRegistrationCode);
            alreadyHaveRegistrationCodeButton.Click += alreadyHaveRegistrationCode_Click;

            // The shortcut to synchronization stays visible only when the stored result equals
            // SUCCESS at this point.
            if (WelvaFenSharedPreferences.GetRegistrationLastRequestVerificationSMSResult() != WelvaFenSharedPreferences.RequestVerificationCodeSMSResult.SUCCESS)
            {
                alreadyHaveRegistrationCodeButton.Visibility = ViewStates.Gone;
            }

            Logger.i(TAG, "OnCreateView Finished");
            return view;
        }

        public override void OnResume()
        {
            Logger.i(TAG, "OnCreateView Started");
            base.OnResume();
            //Show Keyboard on insertPhoneNumber Only.

            InputMethodManager keyboard = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);

            // Flag 0 requests the keyboard without special flags each time the fragment resumes.
            keyboard.ShowSoftInput(m_PhoneNumberEditText, 0);
            Logger.i(TAG, "OnCreateView Finished");
        }

        public override void OnPause()
        {
            Logger.i(TAG, "OnPause Started");
            base.OnPause();
            // Saving state
            string currentInsertedPhoneNumber = m_PhoneNumberEditText.Text;
            // Saved so that a recreated view refills the field. A successful SMS request clears
            // this value to an empty string.
            WelvaFenSharedPreferences.SetRegistrationLastInsertedPhoneNumber(currentInsertedPhoneNumber);

            Logger.i(TAG, "OnPause Finished");
        }

        #endregion

        #region Event Handlers

        private void alreadyHaveRegistrationCode_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "alreadyHaveRegistrationCode_Click Started");
            // Hands control to the activity's synchronization step without checking or sending the
            // typed number.
            m_RegistrationActivity.ContinueToSyncronize();
            Logger.i(TAG, "alreadyHaveRegistrationCode_Click Finished");
        }

        private void checkInsertedNumberButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "checkInsertedNumberButton_Click Started");

            // Only an empty field is rejected here, and the number itself is validated by the
            // server check.
            if (m_PhoneNumberEditText.Text != string.Empty)
                CheckInsertedNumber();

            Logger.i(TAG, "checkInsertedNumberButton_Click Finished");
        }

        private void phoneNumberEditText_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            Logger.i(TAG, "phoneNumberEditText_EditorAction Started");

            // Virtual Keyboard
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Next)
            {
                if (m_PhoneNumberEditText.Text != string.Empty)
                    CheckInsertedNumber();
            }

            Logger.i(TAG, "phoneNumberEditText_EditorAction Finished");
        }

        private void phoneNumberEditText_KeyPress(object sender, View.KeyEventArgs e)
        {
            Logger.i(TAG, "phoneNumberEditText_KeyPress Started");

            // Hareware keyboard
            if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter && m_PhoneNumberEditText.Text != string.Empty)
            {
                CheckInsertedNumber();
            }
            else
                e.Handled = false;

            Logger.i(TAG, "phoneNumberEditText_KeyPress Finished");
        }

        /// <summary>
        /// Does nothing but show a toast when offline. When online, it starts the server check and
        /// hides the insert panel, and ContinuationFunction decides which panel comes back.
        /// </summary>
        private void CheckInsertedNumber()
        {
            Logger.i(TAG, "CheckInsertedNumber Started");

            if (AndroidHelpers.IsConnectedToInternet(m_RegistrationActivity))
            {
                Analytics.Analytics_Registration.PhoneNumberEntered(m_PhoneNumberEditText.Text);

                // The continuation is scheduled on the synchronization context captured here on
                // the UI thread, so ContinuationFunction can change views, and it receives the
                // finished task.
                Task.Factory.StartNew(CheckRightNumberPopup).ContinueWith(ContinuationFunction, TaskScheduler.FromCurrentSynchronizationContext());

                m_PhoneNumberEditText.SetCursorVisible(false);
                m_Wait_for_phoneutils.Visibility = ViewStates.Visible;

                // Closes Keyboard.
                if (m_PhoneNumberEditText.FindFocus() != null)
                {
                    InputMethodManager keyboard = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
                    // FindFocus is checked for null first because its WindowToken is needed to
                    // close the keyboard.
                    keyboard.HideSoftInputFromWindow(m_PhoneNumberEditText.FindFocus().WindowToken, HideSoftInputFlags.None);
                }

                m_InsertPhoneNumberRelativeLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                Toast.MakeText(base.Activity, base.Activity.Resources.GetString(Resource.String.noInternetTryLater), ToastLength.Long).Show();
            }

            Logger.i(TAG, "CheckInsertedNumber Finished");
        }

        /// <summary>
        /// Runs on the UI thread after the check. An empty PhoneNumber, which includes the empty
        /// placeholder that CheckRightNumberPopup makes when the server returns no content, counts
        /// as an error.
        /// </summary>
        private async void ContinuationFunction(Task<UniformPhoneNumberDetails> uniformPhoneNumberDetailsTask)
        {
            #region Continuation

            Logger.i(TAG, "ContinuationFunction Started");

            m_Wait_for_phoneutils.Visibility = ViewStates.Gone;

            // The task has already finished here, so the await only unwraps it, and an exception
            // from the background check would surface at this point.
            await uniformPhoneNumberDetailsTask;

            if (uniformPhoneNumberDetailsTask.Result.PhoneNumber.IsNullOrEmpty()) // Error
            {
                m_InsertPhoneNumberRelativeLayout.Visibility = ViewStates.Visible;
                m_PhoneNumberEditText.SetCursorVisible(true);
                Toast.MakeText(m_RegistrationActivity, base.Activity.Resources.GetString(Resource.String.RegistrationInsertWrongNumber), ToastLength.Long).Show();
            }
            else // Success
            {
                m_InsertPhoneNumberRelativeLayout.Visibility = ViewStates.Gone;
                m_VerifyPhoneNumberRelativeLayout.Visibility = ViewStates.Visible;

                // Closes Keyboard.
                try
                {
                    InputMethodManager keyboard = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
                    // FindFocus can return null here, and the resulting exception is caught, so a
                    // failure to close the keyboard does not stop the verify panel from showing.
                    keyboard.HideSoftInputFromWindow(m_PhoneNumberEditText.FindFocus().WindowToken, HideSoftInputFlags.None);
                }
                catch { }

                TextView DisplaycurrentPhoneNumber = m_VerifyPhoneNumberRelativeLayout.FindViewById<TextView>(Resource.Id.phoneNumDisplay);
                // The normalized number is kept for sending, while the display string is only
                // shown on screen.
                m_UniformPhoneNumber = uniformPhoneNumberDetailsTask.Result.PhoneNumber;
                DisplaycurrentPhoneNumber.Text = uniformPhoneNumberDetailsTask.Result.NumberForDisplay;

                Logger.i(TAG, "ContinuationFunction Finished");
            }

            #endregion
        }

        private void countryCodesSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Logger.i(TAG, "countryCodesSpinner_ItemSelected Started");

            // Region takes the code part of the chosen entry, and GetCountryPosition returns the
            // first index with that code, which differs from e.Position only when codes repeat.
            Region = m_CountryCodesList[e.Position];
            m_UserCountryPosition = GetCountryPosition(Region);

            Logger.i(TAG, "countryCodesSpinner_ItemSelected Finished");
        }

        /// <summary>
        /// Turns the confirmed number into the current user and requests the verification SMS,
        /// keeping the button disabled until that request and any failure delay have finished.
        /// </summary>
        async void approvePhoneNumberLinearLayout_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "approvePhoneNumberLinearLayout_Click Started");

            Analytics.Analytics_Registration.PhoneNumberApproved();
            // After approve User's PhoneNumber, we need to fill the User Object.

            Java.Util.Locale locale = Resources.Configuration.Locale;

            //create local user with local data
            User localUser = new User(m_RegistrationActivity, true);
            // Language takes the locale's display name, while the static ShortLanguage takes its
            // language code.
            localUser.PhoneNumber = m_UniformPhoneNumber;
            localUser.Region = Region;
            localUser.Language = locale.DisplayLanguage;

            User.ShortLanguage = locale.Language;

            User user = localUser;
            UserUtils.User = user;

            UserUtils.SavePhoneNumber(m_UniformPhoneNumber);

            // disable to prevent a request retry
            var button = ((sender as LinearLayout));
            // The button is dimmed to alpha 0.4 and disabled so that repeated taps cannot start a
            // second request while one is running.
            button.Enabled = false;
            button.Alpha = .4f;

            await RequestVerificationCodeSMS(m_UniformPhoneNumber);

            // Re-enabling after the await matters mostly on failure, since success moves the
            // activity to the next fragment.
            button.Enabled = true;
            button.Alpha = 1f;

            Logger.i(TAG, "approvePhoneNumberLinearLayout_Click Finished");
        }

        /// <summary>
        /// Records FAIL or SUCCESS in shared preferences for the screens that read it. On success
        /// it clears the saved input, registers for GCM and moves to the SMS and contacts step.
        /// </summary>
        private async Task RequestVerificationCodeSMS(string phoneNum)
        {
            Logger.i(TAG, "RequestVerificationCodeSMS Started, PhoneNum = " + phoneNum);
            BaseResponse<SendPhoneVerificationResponse> response = await Global.Resources.ServerAccessLayer.Account.SendVerifyingCodeToDevice(m_RegistrationActivity, phoneNum);

            if (response.Status != BaseResponse.ResponseStatus.SUCCESS)
            {
                WelvaFenSharedPreferences.SetRegistrationLastRequestVerificationSMSResult(WelvaFenSharedPreferences.RequestVerificationCodeSMSResult.FAIL);
                string failureReason = SMSVerification.RequestSMS_GetFailureReason(m_RegistrationActivity, response.Content);
                // The toast text is the failure reason with the server's operation comment
                // appended directly, with no separator.
                Toast.MakeText(m_RegistrationActivity, failureReason + response.OperationComment, ToastLength.Short).Show();
                Logger.i(TAG, "RequestVerificationCodeSMS - Failed To Request Verification Code, failureReason = " + failureReason);
                // Holds the approve button disabled for one more second after the failure toast.
                await Task.Delay(1000);
            }
            else
            {
                Logger.i(TAG, "RequestVerificationCodeSMS - Successfully Requested Verification Code");
                WelvaFenSharedPreferences.SetRegistrationLastRequestVerificationSMSResult(WelvaFenSharedPreferences.RequestVerificationCodeSMSResult.SUCCESS);
                // Clearing the saved number means a later return to this screen starts with an
                // empty field.
                WelvaFenSharedPreferences.SetRegistrationLastInsertedPhoneNumber("");
                //Register for GCM
                GCMNotifications_Registrar.Register(Application.Context);
                m_RegistrationActivity.ShowFragment_RecieveSMSAndSyncContacts();

                Logger.i(TAG, "RequestVerificationCodeSMS Finished");
            }
        }

        /// <summary>
        /// Returns to the insert panel with the typed text unchanged. m_UniformPhoneNumber keeps
        /// its old value until the next successful check replaces it.
        /// </summary>
        private void editPhoneNumberButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "EditPhoneNumberButton_Click Started");

            Analytics.Analytics_Registration.PhoneNumberEdit(m_PhoneNumberEditText.Text);
            m_InsertPhoneNumberRelativeLayout.Visibility = ViewStates.Visible;
            m_VerifyPhoneNumberRelativeLayout.Visibility = ViewStates.Gone;
            m_PhoneNumberEditText.SetCursorVisible(true);

            // Opens Keyboard.
            InputMethodManager keyboard = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);

            keyboard.ShowSoftInput(m_PhoneNumberEditText, 0);

            Logger.i(TAG, "EditPhoneNumberButton_Click Finished");
        }

        #endregion

        #region Network
        /// <summary>
        /// Runs on a background task started by CheckInsertedNumber. It sends Region, the dialing
        /// number at the spinner's position and the raw text, so "Ad_HOC(+972)" selected with
        /// "0501234567" typed sends "Ad_HOC", "972" and "0501234567".
        /// </summary>
        private UniformPhoneNumberDetails CheckRightNumberPopup()
        {
            UniformPhoneNumberDetails uniformPhoneNumberResponse = Global.Resources.ServerAccessLayer.Action.GetUniformPhoneNumberDetails(base.Activity, Region, m_CountryNumbersList[m_CountryCodesSpinner.SelectedItemPosition], m_PhoneNumberEditText.Text).Content;
            if (uniformPhoneNumberResponse == null)
            {
                // A null content becomes empty strings, so the continuation always receives an
                // object and shows its error branch instead of failing on null.
                uniformPhoneNumberResponse = new UniformPhoneNumberDetails() { NumberForDisplay = string.Empty, PhoneNumber = string.Empty };
            }
            Logger.i(TAG, "CheckRightNumberPopup Finished");
            return uniformPhoneNumberResponse;
        }

        #endregion

        #region Setting Region
        /// <summary>
        /// Only logs and releases nothing.
        /// </summary>
        public override void ClearInternalObjects()
        {
            Logger.i(TAG, "ClearInternalObjects Started");
            Logger.i(TAG, "ClearInternalObjects Finished");
        }


        /// <summary>
        /// Detects the country, finds its list index and selects that spinner entry, so a country
        /// missing from the list falls back to entry 0.
        /// </summary>
        private void SetCountryRegion()
        {
            Logger.i(TAG, "SetCountryRegion Started");
            Region = GetDefaultCountryData(m_RegistrationActivity);
            m_UserCountryPosition = GetCountryPosition(Region);
            m_CountryCodesSpinner.SetSelection(m_UserCountryPosition);
            Logger.i(TAG, "SetCountryRegion Finished");
        }

        public string Region
        {
            // A null backing field is filled by device detection on first read, which lets
            // CheckRightNumberPopup send a region even if no selection was ever recorded.
            get { return m_Region ?? (m_Region = GetDefaultCountryData(m_RegistrationActivity)); }
            set { m_Region = value; }
        }

        /// <summary>
        /// CDMA phones use the SIM country and others use the network country, uppercased for the
        /// case-sensitive comparison in GetCountryPosition. A null TelephonyManager gives an empty
        /// string, and any exception, including ToUpper on a null ISO value, falls back to the
        /// configured default country code.
        /// </summary>
        private string GetDefaultCountryData(Context context)
        {
            Logger.i(TAG, "GetDefaultCountryData Started");
            string countryCode = "";
            try
            {
                TelephonyManager telephonyManager = (TelephonyManager)context.GetSystemService(Context.TelephonyService);
                if (telephonyManager != null)
                {
                    if (telephonyManager.PhoneType == PhoneType.Cdma)
                        countryCode = telephonyManager.SimCountryIso.ToUpper();
                    else
                        countryCode = telephonyManager.NetworkCountryIso.ToUpper();
                }
            }
            catch (Exception)
            {
                countryCode = InitSettings.getInstance(m_RegistrationActivity).getStringValue(InitSettingsConsts.SETTING_DEFAULT_COUNTRY_CODE);
            }

            Logger.i(TAG, "GetDefaultCountryData Finished");
            return countryCode;
        }

        /// <summary>
        /// Performs a case-sensitive linear search for the first matching code. Empty or unknown
        /// codes return 0, so "" selects the first spinner entry.
        /// </summary>
        private int GetCountryPosition(string currentCountry)
        {
            Logger.i(TAG, "GetCountryPosition Started");
            int position = 0;
            for (int i = 0; i < m_CountryCodesList.Count; i++)
            {
                if (m_CountryCodesList[i].ToString() == currentCountry)
                {
                    position = i;
                    return position;
                }
            }

            Logger.i(TAG, "GetCountryPosition Finished");
            return position;
        }

        #endregion


    }
}
