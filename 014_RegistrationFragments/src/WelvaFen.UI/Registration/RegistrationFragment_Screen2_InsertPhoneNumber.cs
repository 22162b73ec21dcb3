/*
 * Runs the registration step where the user picks a country and types a phone number, has the
 * number checked, confirms it and then asks for a verification code. OnCreateView fills three
 * parallel country lists from a resource array and inflates the layout, and OnActivityCreated then
 * wires up the views, so it needs the lists and root view to exist first. A check hides the entry
 * layout and calls RegistrationLogics.CheckPhoneNumber. The nested callback classes pass results
 * back through RunOnUiThread, and that step toggles between the entry and confirmation layouts.
 * The fields m_Region and m_UniformPhoneNumber carry the chosen country and the checked number
 * from the check step to the approve step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Util;
using WelvaFen;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.MyProfile;
using WelvaFen.Logics.Registration;
using WelvaFen.Analytics;

namespace WelvaFen.UI.Registration
{
    /// <summary>
    /// The screen holds two alternative layouts, one to enter a number and one to confirm it, plus
    /// a waiting overlay; the handlers below switch which of them is visible.
    /// </summary>
    public class RegistrationFragment_Screen2_InsertPhoneNumber : Fragment
    {
        private const string TAG = "RegistrationFragment_Screen2_InsertPhoneNumber";
        private Spinner m_CountryCodesSpinner;
        public EditText m_PhoneNumberEditText;
        /// <summary>
        /// Index into the country lists for the current region, taken from GetCountryPosition, so
        /// it falls back to 0 when the region is not in the list.
        /// </summary>
        private int m_UserCountryPosition;
        /// <summary>
        /// Country code for the current selection; it is read through GetRegion, which fills it
        /// lazily from the device when it is still null.
        /// </summary>
        private string m_Region;
        /// <summary>
        /// These three lists are parallel: index i in each describes the same resource entry, and
        /// spinner positions index into all of them.
        /// </summary>
        private List<string> m_CountryCodesList = new List<string>();
        private List<string> m_CountryNumbersList = new List<string>();
        private List<string> m_CountryNamesList = new List<string>();
        private RegistrationActivity m_RegistrationActivity;
        private LayoutInflater m_LayoutInflater;
        private ViewGroup m_ContainerViewGroup;
        /// <summary>
        /// Set only after a successful check; the approve handler sends it to the profile and to
        /// the verification-code request.
        /// </summary>
        private string m_UniformPhoneNumber;

        private RelativeLayout m_InsertPhoneNumberRelativeLayout;
        private RelativeLayout m_VerifyPhoneNumberRelativeLayout;
        /// <summary>
        /// Overlay made visible while a number check is in flight and hidden again in
        /// ContinuationFunction.
        /// </summary>
        private RelativeLayout m_Wait_for_phoneutils;
        private Button checkInsertedNumberButton;
        private LinearLayout m_ApprovePhoneNumberLinearLayout;

        private View m_RootView;

        /// <summary>
        /// The activity comes from a static global that may not be set yet; OnActivityCreated falls
        /// back to the host Activity when this leaves the field null.
        /// </summary>
        public RegistrationFragment_Screen2_InsertPhoneNumber()
        {
            Logger.i(TAG, "C'tor Started");
            m_RegistrationActivity = (RegistrationActivity)GlobalLogics.s_RegistrationActivityContext;
            Logger.i(TAG, "C'tor Finished");
        }

        /// <summary>
        /// Lets the caller replace whatever activity the constructor picked up from the global.
        /// </summary>
        public void SetContext(RegistrationActivity registrationActivity)
        {
            Logger.i(TAG, "SetContext Started");
            m_RegistrationActivity = registrationActivity;
            Logger.i(TAG, "SetContext Finished");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            Logger.i(TAG, "OnCreateView Started");
            // Each array item is a comma-separated string, with the dialing number before the
            // first comma and the country code after it.
            ArrayAdapter countryCodesAdapter = ArrayAdapter.CreateFromResource(Application.Context, WelvaFen.Resource.Array.countryCodes, Android.Resource.Layout.SimpleSpinnerItem);

            // Clearing matters because the names line reads m_CountryCodesList[i]; without it a
            // recreated view would append after old entries and index i would point at stale data.
            m_CountryCodesList.Clear();
            m_CountryNumbersList.Clear();
            m_CountryNamesList.Clear();
            for (int i = 0; i < countryCodesAdapter.Count; i++)
            {
                // Each item must contain a comma, or index [1] of the split throws. For "44,GB"
                // this adds "GB" here, "44" to the numbers list and "GB(+44)" to the names.
                m_CountryCodesList.Add(countryCodesAdapter.GetItem(i).ToString().Split(',')[1]);
                m_CountryNumbersList.Add(countryCodesAdapter.GetItem(i).ToString().Split(',')[0]);
                m_CountryNamesList.Add(m_CountryCodesList[i] + "(+" + m_CountryNumbersList[i] + ")");
            }

            m_LayoutInflater = inflater;
            m_ContainerViewGroup = container;
            // Resets the stored SMS request result each time the view is created; the visibility
            // check at the end of OnActivityCreated reads this same preference.
            WelvaFenSharedPreferences.SetRegistrationLastRequestVerificationSMSResult(WelvaFenSharedPreferences.RequestVerificationCodeSMSResult.NOT_REQUESTED);
            m_RootView = inflater.Inflate(Resource.Layout.registration_activity_screen2_phone_number, container, false);

            Logger.i(TAG, "OnCreateView Finished");
            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");
            base.OnActivityCreated(savedInstanceState);

            // Covers the case where neither the constructor's global nor SetContext supplied an
            // activity.
            if (m_RegistrationActivity == null)
            {
                m_RegistrationActivity = (RegistrationActivity)Activity;
            }

            Analytics_Registration.TrackScreenPhoneNumberEntry();

            String PackageName = m_RegistrationActivity.PackageName;
            PackageInfo packageinfo = m_RegistrationActivity.PackageManager.GetPackageInfo(PackageName, 0);
            // Stores the installed package's version code in shared preferences each time this
            // screen's activity is created.
            SharedPrefsManager.SaveIntPrefs("versionCode", packageinfo.VersionCode);

            m_InsertPhoneNumberRelativeLayout = m_RootView.FindViewById<RelativeLayout>(Resource.Id.insert_relative_layout);
            m_VerifyPhoneNumberRelativeLayout = m_RootView.FindViewById<RelativeLayout>(Resource.Id.verify_relative_layout);

            m_Wait_for_phoneutils = m_RootView.FindViewById<RelativeLayout>(Resource.Id.wait_for_phoneutils);

            // The screen starts on the entry layout; the confirmation layout appears only after a
            // successful check.
            m_VerifyPhoneNumberRelativeLayout.Visibility = ViewStates.Gone;
            m_PhoneNumberEditText = m_RootView.FindViewById<EditText>(Resource.Id.etPhoneNumber);
            m_PhoneNumberEditText.RequestFocus();

            Button EditPhoneNumberButton = m_VerifyPhoneNumberRelativeLayout.FindViewById<Button>(Resource.Id.btnEdit);
            EditPhoneNumberButton.Click += editPhoneNumberButton_Click;

            m_ApprovePhoneNumberLinearLayout = m_VerifyPhoneNumberRelativeLayout.FindViewById<LinearLayout>(Resource.Id.btnNextLinearLayout);
            m_ApprovePhoneNumberLinearLayout.Click += approvePhoneNumberLinearLayout_Click;

            // Restores the text saved in OnPause and puts the cursor at its end, so a returning
            // user can continue typing.
            m_PhoneNumberEditText.Text = WelvaFenSharedPreferences.GetRegistrationLastInsertedPhoneNumber();
            m_PhoneNumberEditText.SetSelection(m_PhoneNumberEditText.Text.Length);
            m_PhoneNumberEditText.KeyPress += phoneNumberEditText_KeyPress;
            m_PhoneNumberEditText.EditorAction += phoneNumberEditText_EditorAction;
            m_PhoneNumberEditText.SetCursorVisible(true);

            checkInsertedNumberButton = m_RootView.FindViewById<Button>(Resource.Id.btnNext);
            checkInsertedNumberButton.Click += checkInsertedNumberButton_Click;

            m_CountryCodesSpinner = m_RootView.FindViewById<Spinner>(Resource.Id.countryCodesSpinner);

            // The spinner shows the "CODE(+NUMBER)" names, so a selected position maps straight
            // back into the code and number lists.
            ArrayAdapter<String> CountryCodesSpinnerAdapter = new ArrayAdapter<String>(Application.Context, Resource.Layout.registration_drop_down_closed, m_CountryNamesList);
            CountryCodesSpinnerAdapter.SetDropDownViewResource(Resource.Layout.registration_drop_down);
            m_CountryCodesSpinner.Adapter = CountryCodesSpinnerAdapter;
            // The default country is selected before the ItemSelected handler is attached.
            SetCountryRegion();
            m_CountryCodesSpinner.ItemSelected += countryCodesSpinner_ItemSelected;

            Button AlreadyHaveRegCode = m_RootView.FindViewById<Button>(Resource.Id.alreadyHaveRegistrationCode);
            AlreadyHaveRegCode.Click += alreadyHaveRegistrationCode_Click;

            // The "already have a code" shortcut stays visible only when the last verification SMS
            // request is recorded as SUCCESS.
            if (WelvaFenSharedPreferences.GetRegistrationLastRequestVerificationSMSResult() != WelvaFenSharedPreferences.RequestVerificationCodeSMSResult.SUCCESS)
            {
                AlreadyHaveRegCode.Visibility = ViewStates.Gone;
            }
            Logger.i(TAG, "OnActivityCreated Finished");
        }

        public override void OnResume()
        {
            Logger.i(TAG, "OnResume Started");
            base.OnResume();
            // Brings up the soft keyboard for the number field each time the fragment resumes.
            InputMethodManager imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
            imm.ShowSoftInput(m_PhoneNumberEditText, 0);
            Logger.i(TAG, "OnResume Finished");
        }

        public override void OnPause()
        {
            Logger.i(TAG, "OnPause Started");
            base.OnPause();
            // Saving the typed text here is what lets OnActivityCreated restore it later.
            WelvaFenSharedPreferences.SetRegistrationLastInsertedPhoneNumber(m_PhoneNumberEditText.Text);
            Logger.i(TAG, "OnPause Finished");
        }

        private void alreadyHaveRegistrationCode_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "alreadyHaveRegistrationCode_Click Started");
            // Skips the SMS request and moves the activity straight to its synchronize step.
            m_RegistrationActivity.ContinueToSyncronize();
            Logger.i(TAG, "alreadyHaveRegistrationCode_Click Finished");
        }

        private void checkInsertedNumberButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "checkInsertedNumberButton_Click Started");
            // An empty field is ignored; the button, the IME Next action and the Enter key all
            // share this guard before CheckInsertedNumber.
            if (m_PhoneNumberEditText.Text != string.Empty)
            {
                CheckInsertedNumber();
            }
            Logger.i(TAG, "checkInsertedNumberButton_Click Finished");
        }

        private void phoneNumberEditText_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            Logger.i(TAG, "phoneNumberEditText_EditorAction Started");
            if (e.ActionId == ImeAction.Next)
            {
                if (m_PhoneNumberEditText.Text != string.Empty)
                {
                    CheckInsertedNumber();
                }
            }
            Logger.i(TAG, "phoneNumberEditText_EditorAction Finished");
        }

        private void phoneNumberEditText_KeyPress(object sender, View.KeyEventArgs e)
        {
            Logger.i(TAG, "phoneNumberEditText_KeyPress Started");
            // Only an Enter key-down with non-empty text starts a check; other keys are marked
            // unhandled so the EditText processes them normally.
            if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter && m_PhoneNumberEditText.Text != string.Empty)
            {
                CheckInsertedNumber();
            }
            else
            {
                e.Handled = false;
            }
            Logger.i(TAG, "phoneNumberEditText_KeyPress Finished");
        }

        private void CheckInsertedNumber()
        {
            Logger.i(TAG, "CheckInsertedNumber Started");
            // Without a connection the user gets a toast and the layouts stay as they are, so
            // nothing has to be restored.
            if (!DeviceUtils.IsConnectedToInternet(m_RegistrationActivity))
            {
                Toast.MakeText(Activity, Activity.Resources.GetString(WelvaFen.Resource.String.noInternetTryLater), ToastLength.Long).Show();
                return;
            }

            Analytics_Registration.PhoneNumberEntered(m_PhoneNumberEditText.Text);
            // Hides the cursor, shows the waiting overlay, drops the keyboard and hides the entry
            // layout; ContinuationFunction later undoes this on failure.
            m_PhoneNumberEditText.SetCursorVisible(false);
            m_Wait_for_phoneutils.Visibility = ViewStates.Visible;

            if (m_PhoneNumberEditText.FindFocus() != null)
            {
                InputMethodManager imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(m_PhoneNumberEditText.FindFocus().WindowToken, 0);
            }

            m_InsertPhoneNumberRelativeLayout.Visibility = ViewStates.Gone;

            CheckPhoneNumberOperationImpl checkPhoneNumberOperationImpl = new CheckPhoneNumberOperationImpl(this);
            // Sends the region, the dialing number at the spinner's selected position and the raw
            // typed text; the result comes back through CheckPhoneNumberOperationImpl into
            // CheckPhoneNumberOperationFinished.
            RegistrationLogics.CheckPhoneNumber(m_RegistrationActivity, GetRegion(), m_CountryNumbersList[m_CountryCodesSpinner.SelectedItemPosition], m_PhoneNumberEditText.Text, checkPhoneNumberOperationImpl);
            Logger.i(TAG, "CheckInsertedNumber Finished");
        }

        private void countryCodesSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Logger.i(TAG, "countryCodesSpinner_ItemSelected Started");
            // Stores the code at the chosen position; the recomputed position equals e.Position
            // unless an earlier entry has the same code, in which case the first match wins.
            SetRegion(m_CountryCodesList[e.Position]);
            m_UserCountryPosition = GetCountryPosition(GetRegion());
            Logger.i(TAG, "countryCodesSpinner_ItemSelected Finished");
        }

        private void SetCountryRegion()
        {
            Logger.i(TAG, "SetCountryRegion Started");
            // Used only for the initial selection; after this the spinner handler keeps m_Region
            // in sync.
            string defaultCountryData = GetDefaultCountryData(m_RegistrationActivity);
            SetRegion(defaultCountryData);
            m_UserCountryPosition = GetCountryPosition(GetRegion());
            m_CountryCodesSpinner.SetSelection(m_UserCountryPosition);
            Logger.i(TAG, "SetCountryRegion Finished");
        }

        private String GetRegion()
        {
            Logger.i(TAG, "GetRegion Started");
            // A null region is filled from the device on first read. An empty string is not null,
            // so it is kept and not looked up again.
            m_Region = m_Region ?? GetDefaultCountryData(m_RegistrationActivity);
            Logger.i(TAG, "GetRegion Finished");
            return m_Region;
        }

        private void SetRegion(String region)
        {
            Logger.i(TAG, "SetRegion Started");
            m_Region = region;
            Logger.i(TAG, "SetRegion Finished");
        }

        /// <summary>
        /// For a CDMA phone the SIM country is used, otherwise the network country, upper-cased in
        /// both cases. A null manager leaves the result empty, and any exception falls back to the
        /// default country from InitSettings.
        /// </summary>
        private string GetDefaultCountryData(Context context)
        {
            Logger.i(TAG, "GetDefaultCountryData Started");
            string sCountry = "";
            try
            {
                TelephonyManager manager = (TelephonyManager)context.GetSystemService(Context.TelephonyService);
                if (manager != null)
                {
                    if (manager.PhoneType == PhoneType.Cdma)
                    {
                        sCountry = manager.SimCountryIso.ToUpper();
                    }
                    else
                    {
                        sCountry = manager.NetworkCountryIso.ToUpper();
                    }
                }
            }
            catch (Exception)
            {
                sCountry = InitSettings.getInstance(m_RegistrationActivity).getStringValue(InitSettingsConsts.SETTING_DEFAULT_COUNTRY_CODE);
            }
            Logger.i(TAG, "GetDefaultCountryData Finished");
            return sCountry;
        }

        /// <summary>
        /// Linear search returning the first index whose code equals the argument, or 0 when none
        /// match. With codes ["GB","US"], "US" gives 1 and "XX" gives 0; the Finished log is only
        /// reached in the no-match case.
        /// </summary>
        private int GetCountryPosition(String currentCountry)
        {
            Logger.i(TAG, "GetCountryPosition Started");
            int position = 0;
            for (int i = 0; i < m_CountryCodesList.Count; i++)
            {
                if (m_CountryCodesList[i].ToString() == currentCountry)
                {
                    return i;
                }
            }
            Logger.i(TAG, "GetCountryPosition Finished");
            return position;
        }

        /// <summary>
        /// Runs on the UI thread through CheckPhoneNumberOperationFinished. Success needs both the
        /// flag and a non-empty uniform number; anything else counts as a wrong number.
        /// </summary>
        private void ContinuationFunction(bool succeeded, string uniformPhoneNumber, string phoneNumberForDisplay)
        {
            Logger.i(TAG, "ContinuationFunction Started");

            m_Wait_for_phoneutils.Visibility = ViewStates.Gone;
            if (succeeded && !TextUtils.IsEmpty(uniformPhoneNumber))
            {
                m_InsertPhoneNumberRelativeLayout.Visibility = ViewStates.Gone;
                m_VerifyPhoneNumberRelativeLayout.Visibility = ViewStates.Visible;

                // FindFocus can return null when nothing has focus; the empty catch swallows any
                // failure here so the layout switch still completes.
                try
                {
                    InputMethodManager inputMethodManager = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
                    inputMethodManager.HideSoftInputFromWindow(m_PhoneNumberEditText.FindFocus().WindowToken, 0);
                }
                catch
                {
                }

                // Kept for the approve handler, while the confirmation layout shows the separate
                // display form of the number.
                m_UniformPhoneNumber = uniformPhoneNumber;
                m_VerifyPhoneNumberRelativeLayout.FindViewById<TextView>(Resource.Id.phoneNumDisplay).Text = phoneNumberForDisplay;
            }
            else
            {
                // Brings back the entry layout and cursor that CheckInsertedNumber hid, so the
                // user can correct the number.
                m_InsertPhoneNumberRelativeLayout.Visibility = ViewStates.Visible;
                m_PhoneNumberEditText.SetCursorVisible(true);
                Toast.MakeText(m_RegistrationActivity, Activity.Resources.GetString(WelvaFen.Resource.String.RegistrationInsertWrongNumber), ToastLength.Long).Show();
            }
            Logger.i(TAG, "ContinuationFunction Finished");
        }

        private void approvePhoneNumberLinearLayout_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "approvePhoneNumberLinearLayout_Click Started");

            Analytics_Registration.PhoneNumberApproved();
            // The current locale's display language and language code are stored in the profile
            // together with the checked number and the region.
            Java.Util.Locale currentLocale = Resources.Configuration.Locale;
            MyProfileLogics.SetMyProfile(m_RegistrationActivity, m_UniformPhoneNumber, GetRegion(), currentLocale.DisplayLanguage, currentLocale.Language);

            // Disabling and dimming the button blocks repeat requests until
            // RequestVerificationCodeOperationFinished turns it back on.
            m_ApprovePhoneNumberLinearLayout.Enabled = false;
            m_ApprovePhoneNumberLinearLayout.Alpha = 0.4f;
            RegistrationLogics.RequestVerificationCode(m_RegistrationActivity, m_UniformPhoneNumber, new RequestVerificationCodeOperationImpl(this));
            Logger.i(TAG, "approvePhoneNumberLinearLayout_Click Finished");
        }

        /// <summary>
        /// Forwards the registration logic's completion to the fragment, which handles the
        /// UI-thread switch itself.
        /// </summary>
        class RequestVerificationCodeOperationImpl : IRegistrationOperations
        {
            private RegistrationFragment_Screen2_InsertPhoneNumber m_RegistrationFragment_Screen2_InsertPhoneNumber;

            public RequestVerificationCodeOperationImpl(RegistrationFragment_Screen2_InsertPhoneNumber registrationFragment_Screen2_InsertPhoneNumber)
            {
                m_RegistrationFragment_Screen2_InsertPhoneNumber = registrationFragment_Screen2_InsertPhoneNumber;
            }

            public void OperationFinished(bool successed, string errorString)
            {
                m_RegistrationFragment_Screen2_InsertPhoneNumber.RequestVerificationCodeOperationFinished(successed, errorString);
            }
        }

        /// <summary>
        /// Can be called off the UI thread, so all work is posted through RunOnUiThread. Success
        /// moves on to the SMS and contacts fragment, failure shows the error text, and the approve
        /// button is re-enabled in both cases.
        /// </summary>
        public void RequestVerificationCodeOperationFinished(bool successed, string errorString)
        {
            m_RegistrationActivity.RunOnUiThread(() =>
            {
                Logger.i(TAG, "RequestVerificationCodeOperationFinished Started");
                if (successed)
                {
                    m_RegistrationActivity.ShowFragment_RecieveSMSAndSyncContacts();
                }
                else
                {
                    string text = errorString;
                    Toast.MakeText((Context)m_RegistrationActivity, text, ToastLength.Short).Show();
                }

                m_ApprovePhoneNumberLinearLayout.Enabled = true;
                m_ApprovePhoneNumberLinearLayout.Alpha = 1;
                Logger.i(TAG, "RequestVerificationCodeOperationFinished Finished");
                return;
            });
        }

        /// <summary>
        /// Returns from the confirmation layout to the entry layout with cursor and keyboard back;
        /// the checked number stays in m_UniformPhoneNumber until the next successful check
        /// replaces it.
        /// </summary>
        private void editPhoneNumberButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "EditPhoneNumberButton_Click Started");
            Analytics_Registration.PhoneNumberEdit(m_PhoneNumberEditText.Text);
            m_InsertPhoneNumberRelativeLayout.Visibility = ViewStates.Visible;
            m_VerifyPhoneNumberRelativeLayout.Visibility = ViewStates.Gone;
            m_PhoneNumberEditText.SetCursorVisible(true);
            InputMethodManager imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
            imm.ShowSoftInput(m_PhoneNumberEditText, 0);
            Logger.i(TAG, "EditPhoneNumberButton_Click Finished");
        }

        /// <summary>
        /// Posts the check result to the UI thread, because ContinuationFunction changes views.
        /// </summary>
        public void CheckPhoneNumberOperationFinished(bool succeeded, string uniformPhoneNumber, string phoneNumberForDisplay)
        {
            m_RegistrationActivity.RunOnUiThread(() =>
            {
                ContinuationFunction(succeeded, uniformPhoneNumber, phoneNumberForDisplay);
                return;
            });
        }

        /// <summary>
        /// Adapter that relays the check result from RegistrationLogics to the fragment that
        /// started the check.
        /// </summary>
        class CheckPhoneNumberOperationImpl : ICheckPhoneNumberOperations
        {
            private RegistrationFragment_Screen2_InsertPhoneNumber m_RegistrationFragment_Screen2_InsertPhoneNumber;

            public CheckPhoneNumberOperationImpl(RegistrationFragment_Screen2_InsertPhoneNumber registrationFragment_Screen2_InsertPhoneNumber)
            {
                m_RegistrationFragment_Screen2_InsertPhoneNumber = registrationFragment_Screen2_InsertPhoneNumber;
            }

            public void OperationFinished(bool succeeded, string uniformPhoneNumber, string phoneNumberForDisplay)
            {
                m_RegistrationFragment_Screen2_InsertPhoneNumber.CheckPhoneNumberOperationFinished(succeeded, uniformPhoneNumber, phoneNumberForDisplay);
            }
        }
    }
}
