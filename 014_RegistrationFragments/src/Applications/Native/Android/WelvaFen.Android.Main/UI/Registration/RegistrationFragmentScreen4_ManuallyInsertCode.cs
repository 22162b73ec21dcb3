/*
 * Collects a verification code typed into four EditText boxes, joins their texts in order, and
 * sends the result to the hosting RegistrationActivity for checking. OnCreateView wires each box
 * and the layout around it so a tap focuses the box, selects its text and shows the soft keyboard.
 * Typing into a box moves focus to the next one. The code is submitted by the Next button, or by
 * the keyboard's Send action, which reaches OnEditorAction through the nested
 * EditorActionListener. The problem button lays the waiting-for-SMS layout over the form, its
 * buttons take it away again, and OnPause saves whatever has been typed.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Runtime;
using Android.Util;
using WelvaFen.Analytics;
using WelvaFen.Logics;
using WelvaFen.Helpers;
using WelvaFen.Logics.MyProfile;
using Android.Content;


namespace WelvaFen.UI.Registration
{
    public class RegistrationFragmentScreen4_ManuallyInsertCode : Fragment
    {
        private const string TAG = "RegistrationFragmentScreen4_ManuallyInsertCode";

        private EditText _etDigit1;
        private EditText _etDigit2;
        private EditText _etDigit3;
        private EditText _etDigit4;

        private Button btnNext;
        private Button btnProblem;

        /// <summary>
        /// Fetched from the application context in OnCreateView and used by every focus and submit
        /// handler to show or hide the soft keyboard.
        /// </summary>
        InputMethodManager _keyboard;

        private RelativeLayout m_AllRelativeLayout;
        private RelativeLayout inner_rlAll;

        /// <summary>
        /// Overlay inflated anew on each btnProblem_Click. The remove handlers only act on the
        /// instance stored here, which is the most recent one.
        /// </summary>
        private View m_SkipScreenVerifyView;
        private LayoutInflater _inflater;

        /// <summary>
        /// Kept with m_ContainerViewGroup so btnProblem_Click can inflate the overlay later, with
        /// the same parent for layout parameters.
        /// </summary>
        private LayoutInflater m_LayoutInflater;
        private ViewGroup m_ContainerViewGroup;

        /// <summary>
        /// A direct cast, so hosting this fragment in any other activity type throws
        /// InvalidCastException here.
        /// </summary>
        private RegistrationActivity m_RegistrationActivity;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            Logger.i(TAG, "OnCreateView Started");

            _inflater = inflater;

            m_RegistrationActivity = (RegistrationActivity)Activity;

            //track screen view
            Analytics_Registration.TrackScreenManualValidation();

            // attachToRoot is false because the fragment manager adds the returned view itself.
            // The container only supplies layout parameters.
            View manuallyInsertCodeView = inflater.Inflate(Resource.Layout.registration_activity_screen4_manually_insert_code, container, false);

            m_AllRelativeLayout = manuallyInsertCodeView.FindViewById<RelativeLayout>(Resource.Id.rlAll);
            inner_rlAll = manuallyInsertCodeView.FindViewById<RelativeLayout>(Resource.Id.inner_rlAll);

            _keyboard = (InputMethodManager)Application.Context.GetSystemService(global::Android.Content.Context.InputMethodService);

            // One listener instance is shared by all four boxes and forwards every editor action
            // to this fragment's OnEditorAction.
            EditorActionListener _editorActionListener = new EditorActionListener(this);

            var etDigit1RelativeLayout = manuallyInsertCodeView.FindViewById<RelativeLayout>(Resource.Id.etDigit1RelativeLayout);

            // Tapping the wrapper layout behaves like tapping the box: it focuses the box and
            // selects its text so the next keystroke replaces it. The delegate reads _etDigit1
            // when the click happens, so assigning the field a few lines later is fine.
            etDigit1RelativeLayout.Click += delegate
            {
                _etDigit1.RequestFocus();
                _etDigit1.SelectAll();
                _keyboard.ShowSoftInput(_etDigit1, 0);
            };

            _etDigit1 = manuallyInsertCodeView.FindViewById<EditText>(Resource.Id.etDigit1);

            // Touch fires for each motion event of a gesture (down, move, up), so these three
            // steps can run several times during a single tap.
            _etDigit1.Touch += delegate
            {

                _etDigit1.RequestFocus();
                _etDigit1.SelectAll();
                _keyboard.ShowSoftInput(_etDigit1, 0);
            };

            // Each box's TextChanged handler moves focus to the following box, forming the chain 1
            // to 2 to 3 to 4.
            _etDigit1.TextChanged += _etDigit1_TextChanged;
            _etDigit1.SetOnEditorActionListener(_editorActionListener);

            var etDigit2RelativeLayout = manuallyInsertCodeView.FindViewById<RelativeLayout>(Resource.Id.etDigit2RelativeLayout);

            etDigit2RelativeLayout.Click += delegate
            {
                _etDigit2.RequestFocus();
                _etDigit2.SelectAll();
                _keyboard.ShowSoftInput(_etDigit2, 0);
            };

            _etDigit2 = manuallyInsertCodeView.FindViewById<EditText>(Resource.Id.etDigit2);
            _etDigit2.Touch += delegate
            {
                _etDigit2.RequestFocus();
                _etDigit2.SelectAll();
                _keyboard.ShowSoftInput(_etDigit2, 0);

            };

            _etDigit2.TextChanged += _etDigit2_TextChanged;
            _etDigit2.SetOnEditorActionListener(_editorActionListener);

            var etDigit3RelativeLayout = manuallyInsertCodeView.FindViewById<RelativeLayout>(Resource.Id.etDigit3RelativeLayout);

            etDigit3RelativeLayout.Click += delegate
            {
                _etDigit3.RequestFocus();
                _etDigit3.SelectAll();
                _keyboard.ShowSoftInput(_etDigit3, 0);

            };

            _etDigit3 = manuallyInsertCodeView.FindViewById<EditText>(Resource.Id.etDigit3);
            _etDigit3.Touch += delegate
            {

                _etDigit3.RequestFocus();
                _etDigit3.SelectAll();
                _keyboard.ShowSoftInput(_etDigit3, 0);

            };

            _etDigit3.TextChanged += _etDigit3_TextChanged;
            _etDigit3.SetOnEditorActionListener(_editorActionListener);

            var etDigit4RelativeLayout = manuallyInsertCodeView.FindViewById<RelativeLayout>(Resource.Id.etDigit4RelativeLayout);

            etDigit4RelativeLayout.Click += delegate
            {
                _etDigit4.RequestFocus();
                _etDigit4.SelectAll();
                _keyboard.ShowSoftInput(_etDigit4, 0);
            };

            _etDigit4 = manuallyInsertCodeView.FindViewById<EditText>(Resource.Id.etDigit4);

            _etDigit4.Touch += delegate
            {
                _etDigit4.RequestFocus();
                _etDigit4.SelectAll();
                _keyboard.ShowSoftInput(_etDigit4, 0);
            };

            _etDigit4.TextChanged += _etDigit4_TextChanged;
            _etDigit4.SetOnEditorActionListener(_editorActionListener);

            btnNext = manuallyInsertCodeView.FindViewById<Button>(Resource.Id.btnNext); //hold the enter button
            btnNext.Click += btnNext_Click;

            btnProblem = manuallyInsertCodeView.FindViewById<Button>(Resource.Id.btnProblem); //skip to insert phone number
            btnProblem.Click += btnProblem_Click;

            m_LayoutInflater = inflater;
            m_ContainerViewGroup = container;

            Logger.i(TAG, "OnCreateView Finished");

            return manuallyInsertCodeView;
        }
        
        /// <summary>
        /// Joins the four box texts in order, for example "1", "2", "3", "4" gives "1234", and
        /// passes the result with an empty second argument to CheckSMSCodeWithGCM. Only
        /// ImeAction.Send submits. Both branches return true, so every editor action counts as
        /// handled. The analytics call receives v.Text, the text of the box where Send was pressed,
        /// whereas btnNext_Click reports the joined code.
        /// </summary>
        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            if (actionId == ImeAction.Send)
            {
                m_RegistrationActivity.CheckSMSCodeWithGCM(_etDigit1.Text + _etDigit2.Text + _etDigit3.Text + _etDigit4.Text, "");

                //track the event
                Analytics_Registration.CodeEntered(v.Text);

                // Hides the keyboard using the window token of the focused view found from the box
                // that raised the action.
                _keyboard.HideSoftInputFromWindow(v.FindFocus().WindowToken, 0);
                Toast.MakeText(Activity, Resources.GetString(Resource.String.validatingCode), ToastLength.Short).Show();
                return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Runs on any change. When box 1 becomes non-empty, box 2's text is selected first and
        /// then box 2 is focused, so a digit typed there overwrites the old one. If box 1 is
        /// cleared instead, focus stays where it is.
        /// </summary>
        void _etDigit1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!TextUtils.IsEmpty(_etDigit1.Text))
            {
                _etDigit2.SelectAll();
                _etDigit2.RequestFocus();
            }
        }

        void _etDigit2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!TextUtils.IsEmpty(_etDigit2.Text))
            {
                _etDigit3.SelectAll();
                _etDigit3.RequestFocus();
            }
        }

        void _etDigit3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!TextUtils.IsEmpty(_etDigit3.Text))
            {
                _etDigit4.SelectAll();
                _etDigit4.RequestFocus();
            }
        }

        /// <summary>
        /// The last box ends the chain. Focus stays there and nothing is submitted until Send or
        /// Next is pressed.
        /// </summary>
        void _etDigit4_TextChanged(object sender, TextChangedEventArgs e)
        {
            //do nothing
        }

        public override void OnResume()
        {
            Logger.i(TAG, "OnResume Started");

            base.OnResume();

            // Opens the keyboard for the first box each time the fragment resumes, with no flags.
            _keyboard.ShowSoftInput(_etDigit1, 0);

            Logger.i(TAG, "OnResume Finished");
        }

        public override void OnPause()
        {
            Logger.i(TAG, "OnPause Started");
            base.OnPause();

            // Stores the joined text of all four boxes under "etCodeSMS" on every pause. If
            // nothing was typed, an empty string is stored.
            SharedPrefsManager.SavePrefs("etCodeSMS", _etDigit1.Text + _etDigit2.Text + _etDigit3.Text + _etDigit4.Text);

            Logger.i(TAG, "OnPause Finished");
        }

        //Skip to insert phone number screen
        private void btnProblem_Click(object sender, EventArgs e)
        {
            // Lays the waiting-for-SMS layout over the form. It inflates the layout, hides the
            // keyboard for whichever box has focus, adds the layout to the outer layout, hides the
            // inner content, and wires the overlay's back, edit and enter-now controls.
            Logger.i(TAG, "btnProblem_Click Started");

            Analytics_Registration.HaveProblemInRegistration();

            // Inflated without attaching, then added by hand to m_AllRelativeLayout below.
            m_SkipScreenVerifyView = m_LayoutInflater.Inflate(Resource.Layout.registration_activity_screen3_waiting_for_sms, m_ContainerViewGroup, false);

            //hide keyboard incase there is one
            if (_etDigit1.HasFocus)
                _keyboard.HideSoftInputFromWindow(_etDigit1.FindFocus().WindowToken, 0);

            else if (_etDigit2.HasFocus)
                _keyboard.HideSoftInputFromWindow(_etDigit2.FindFocus().WindowToken, 0);

            else if (_etDigit3.HasFocus)
                _keyboard.HideSoftInputFromWindow(_etDigit3.FindFocus().WindowToken, 0);

            else if (_etDigit4.HasFocus)
                _keyboard.HideSoftInputFromWindow(_etDigit4.FindFocus().WindowToken, 0);

            // The overlay goes into the outer layout while the inner form is set to Gone, so the
            // form takes no space while hidden. Every remove handler reverses these two steps.
            m_AllRelativeLayout.AddView(m_SkipScreenVerifyView);
            inner_rlAll.Visibility = global::Android.Views.ViewStates.Gone;

            m_SkipScreenVerifyView.FindViewById<Button>(Resource.Id.btnBack).Click += backFromVerifyButton_Click;

            m_SkipScreenVerifyView.FindViewById<Button>(Resource.Id.btnEdit).Click += editPhoneNumberButton_Click;

            // Shows the phone number returned by UserUtils so the user can check it before
            // choosing to edit it.
            m_SkipScreenVerifyView.FindViewById<TextView>(Resource.Id.phoneNumDisplay).Text = UserUtils.GetPhoneNumber();

            //sets the text to underline
            TextView enterNowTextView = m_SkipScreenVerifyView.FindViewById<TextView>(Resource.Id.enterCodeNowText);
            enterNowTextView.SetTypeface(null, global::Android.Graphics.TypefaceStyle.Bold);
            SpannableString content = new SpannableString(enterNowTextView.Text);
            // The underline span runs from 0 to the full text length, so all of the label is
            // underlined. SetText with BufferType.Spannable keeps the span.
            content.SetSpan(new UnderlineSpan(), 0, enterNowTextView.Text.Length, 0);
            enterNowTextView.SetText(content, TextView.BufferType.Spannable);
            enterNowTextView.Click += enterCodeNow_Click;

            // The label and its surrounding layout both route to enterCodeNow_Click, so either one
            // can be tapped.
            m_SkipScreenVerifyView.FindViewById<LinearLayout>(Resource.Id.enterCodeNowLayout).Click += enterCodeNow_Click;

            Logger.i(TAG, "btnProblem_Click Finished");
        }

        /// <summary>
        /// Removes the overlay and shows the form again. The fragment stays as it is, because this
        /// screen is already the code-entry screen.
        /// </summary>
        private void enterCodeNow_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "enterCodeNow_Click Started");

            m_AllRelativeLayout.RemoveView(m_SkipScreenVerifyView);
            inner_rlAll.Visibility = global::Android.Views.ViewStates.Visible;

            Logger.i(TAG, "enterCodeNow_Click Finished");
        }

        /// <summary>
        /// Removes the overlay the same way, then asks the activity to switch to the phone-number
        /// fragment.
        /// </summary>
        private void editPhoneNumberButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "editPhoneNumberButton_Click Started");

            m_AllRelativeLayout.RemoveView(m_SkipScreenVerifyView);
            inner_rlAll.Visibility = global::Android.Views.ViewStates.Visible;

            m_RegistrationActivity.ShowFragment_InsertPhoneNumber();

            Logger.i(TAG, "editPhoneNumberButton_Click Finished");
        }

        private void backFromVerifyButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "backFromVerifyButton_Click Started");

            m_AllRelativeLayout.RemoveView(m_SkipScreenVerifyView);
            inner_rlAll.Visibility = global::Android.Views.ViewStates.Visible;

            Logger.i(TAG, "backFromVerifyButton_Click Finished");
        }

        /// <summary>
        /// Submits the joined code the same way OnEditorAction does, but reports the full code to
        /// analytics. Only the first focused box, checked from 1 to 4, has its keyboard hidden. If
        /// no box has focus, the keyboard is left alone.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "btnNext_Click Started");

            m_RegistrationActivity.CheckSMSCodeWithGCM(_etDigit1.Text + _etDigit2.Text + _etDigit3.Text + _etDigit4.Text, "");

            //track the event
            Analytics_Registration.CodeEntered(_etDigit1.Text + _etDigit2.Text + _etDigit3.Text + _etDigit4.Text);

            //hide keyboard incase there is one
            if (_etDigit1.HasFocus)
                _keyboard.HideSoftInputFromWindow(_etDigit1.FindFocus().WindowToken, 0);

            else if (_etDigit2.HasFocus)
                _keyboard.HideSoftInputFromWindow(_etDigit2.FindFocus().WindowToken, 0);

            else if (_etDigit3.HasFocus)
                _keyboard.HideSoftInputFromWindow(_etDigit3.FindFocus().WindowToken, 0);

            else if (_etDigit4.HasFocus)
                _keyboard.HideSoftInputFromWindow(_etDigit4.FindFocus().WindowToken, 0);

            Toast.MakeText(Activity, Resources.GetString(Resource.String.validatingCode), ToastLength.Short).Show();

            Logger.i(TAG, "btnNext_Click Finished");
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can implement the Java listener interface that
        /// Android calls into. It holds the fragment and forwards each call to it.
        /// </summary>
        class EditorActionListener : Java.Lang.Object, TextView.IOnEditorActionListener
        {
            RegistrationFragmentScreen4_ManuallyInsertCode m_RegistrationFragmentScreen4_ManuallyInsertCode;

            public EditorActionListener(RegistrationFragmentScreen4_ManuallyInsertCode registrationFragmentScreen4_ManuallyInsertCode)
            {
                m_RegistrationFragmentScreen4_ManuallyInsertCode = registrationFragmentScreen4_ManuallyInsertCode;
            }

            public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
            {
                return m_RegistrationFragmentScreen4_ManuallyInsertCode.OnEditorAction(v, actionId, e);
            }
        }
    }
}
