/*
 * Shows the four-box screen where the user types the SMS verification code by hand and hands the
 * joined code to the registration activity for checking. Key handlers on the boxes move focus
 * forward as digits are typed and back on delete. Enter in any box, or the Next button, submits
 * the code. The problem button lays a help view over the form and hides the form until one of that
 * view's three handlers removes it; one of those also returns to phone number entry.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.App;
using Android.Provider;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using WelvaFen.Analytics;
using WelvaFen.Helpers;

namespace WelvaFen.RegistrationFragments
{
    internal class RegistrationFragmentScreen4_ManuallyInsertCode : BaseRegistrationFragment
    {
        private const string TAG = "RegistrationFragmentScreen4_ManuallyInsertCode";
        /// <summary>
        /// The four boxes hold one digit each; every submit and the pause save join their text in
        /// order 1 to 4.
        /// </summary>
        EditText _etDigit1;
        EditText _etDigit2;
        EditText _etDigit3;
        EditText _etDigit4;

        Button btnNext;
        Button btnProblem;

        InputMethodManager _keyboard;

        //This fragment
        RelativeLayout m_AllRelativeLayout;
        /// <summary>
        /// inner_rlAll is the form itself, hidden while the help view is shown; m_AllRelativeLayout
        /// is the root that the help view is added to.
        /// </summary>
        RelativeLayout inner_rlAll;

        /// <summary>
        /// Holds the help view most recently inflated by btnProblem_Click; the three close handlers
        /// remove this instance.
        /// </summary>
        View m_SkipScreenVerifyView;

        LayoutInflater _inflater;
        LayoutInflater m_LayoutInflater;
        ViewGroup m_ContainerViewGroup;

        RegistrationActivity m_RegistrationActivity;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            Logger.i(TAG, "OnCreateView Started");
            _inflater = inflater;
            // Throws InvalidCastException unless the host activity is a RegistrationActivity;
            // submitting and the edit-number path both rely on this reference.
            m_RegistrationActivity = (RegistrationActivity)Activity;

            Analytics_Registration.TrackScreenManualValidation(); 

            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            var layout = inflater.Inflate(Resource.Layout.registration_activity_screen4_manually_insert_code, container, false);

            m_AllRelativeLayout = layout.FindViewById<RelativeLayout>(Resource.Id.rlAll);
            inner_rlAll = layout.FindViewById<RelativeLayout>(Resource.Id.inner_rlAll);     //This is the area of the fragment that will be toggled on and off with other areas drawn in its place

            _keyboard = (InputMethodManager)Android.App.Application.Context.GetSystemService(Context.InputMethodService);

            _etDigit1 = layout.FindViewById<EditText>(Resource.Id.etDigit1);
            _etDigit2 = layout.FindViewById<EditText>(Resource.Id.etDigit2);
            _etDigit3 = layout.FindViewById<EditText>(Resource.Id.etDigit3);
            _etDigit4 = layout.FindViewById<EditText>(Resource.Id.etDigit4);
            _keyboard.ShowSoftInput(_etDigit1, 0);
            _etDigit1.KeyPress += etDigit1_KeyPress;
            _etDigit2.KeyPress += etDigit2_KeyPress;
            _etDigit3.KeyPress += etDigit3_KeyPress;
            _etDigit4.KeyPress += etDigit4_KeyPress;

            btnNext = layout.FindViewById<Button>(Resource.Id.btnNext);
            btnNext.Click += new EventHandler(btnNext_Click);

            btnProblem = layout.FindViewById<Button>(Resource.Id.btnProblem);
            btnProblem.Click += new EventHandler(btnProblem_Click);

            //For creating a new view on button click, these fields are necessary
            m_LayoutInflater = inflater;
            m_ContainerViewGroup = container;

            Logger.i(TAG, "OnCreateView Finished");

            return layout;
        }

        public override void OnResume()
        {
            Logger.i(TAG, "OnResume Started");
            base.OnResume();

            _keyboard.ShowSoftInput(_etDigit1, 0);
            Logger.i(TAG, "OnResume Finished");
        }

        public override void OnPause()
        {
            Logger.i(TAG, "OnPause Started");

            // The saved code is a plain join of the four boxes, so empty boxes shorten it: boxes
            // "1", "2", "" and "4" are saved as "124".
            base.OnPause();
            //Save the code for when the user leaves and comes back to this app
            SharedPrefsManager.SavePrefs("etCodeSMS", _etDigit1.Text + _etDigit2.Text + _etDigit3.Text + _etDigit4.Text);

            Logger.i(TAG, "OnPause Finished");
        }

        /// <summary>
        /// Switches to the help view. It inflates a fresh copy of the waiting-for-SMS layout and
        /// hides the keyboard. Then it adds the copy on top of the root, hides the form, wires the
        /// copy's buttons and fills in the phone number.
        /// </summary>
        void btnProblem_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "btnProblem_Click Started");
            Analytics_Registration.HaveProblemInRegistration();

            // Inflated with attachToRoot false so it can be added to m_AllRelativeLayout below
            // rather than to the fragment's container.
            m_SkipScreenVerifyView = m_LayoutInflater.Inflate(Resource.Layout.registration_activity_screen3_waiting_for_sms, m_ContainerViewGroup, false);

            // Only the box that holds focus supplies the window token; if none of the four has
            // focus, the keyboard is left as it is.
            if (_etDigit1.HasFocus)
            {
                _keyboard.HideSoftInputFromWindow(_etDigit1.FindFocus().WindowToken, 0);
            }
            else if (_etDigit2.HasFocus)
            {
                _keyboard.HideSoftInputFromWindow(_etDigit2.FindFocus().WindowToken, 0);
            }
            else if (_etDigit3.HasFocus)
            {
                _keyboard.HideSoftInputFromWindow(_etDigit3.FindFocus().WindowToken, 0);
            }
            else if (_etDigit4.HasFocus)
            {
                _keyboard.HideSoftInputFromWindow(_etDigit4.FindFocus().WindowToken, 0);
            }

            // The help view is added over the root while the form is set Gone, so only the help
            // view is laid out and seen.
            m_AllRelativeLayout.AddView(m_SkipScreenVerifyView);
            inner_rlAll.Visibility = ViewStates.Gone;

            Button backFromVerifyScreen = m_SkipScreenVerifyView.FindViewById<Button>(Resource.Id.btnBack);
            backFromVerifyScreen.Click += new EventHandler(backFromVerifyButton_Click);

            Button editPhoneNumberButton = m_SkipScreenVerifyView.FindViewById<Button>(Resource.Id.btnEdit);
            editPhoneNumberButton.Click += new EventHandler(editPhoneNumberButton_Click);

            TextView phoneNumDisplay = m_SkipScreenVerifyView.FindViewById<TextView>(Resource.Id.phoneNumDisplay);
            phoneNumDisplay.Text = UserUtils.GetPhoneNumber();

            TextView enterCodeNowText = m_SkipScreenVerifyView.FindViewById<TextView>(Resource.Id.enterCodeNowText);
            enterCodeNowText.SetTypeface(null, TypefaceStyle.Bold);

            // Underlines the whole text, from index 0 to its length, by wrapping it in a span and
            // setting it back as Spannable.
            SpannableString span = new SpannableString(enterCodeNowText.Text);
            span.SetSpan(new UnderlineSpan(), 0, enterCodeNowText.Text.Length, 0);
            enterCodeNowText.SetText(span, TextView.BufferType.Spannable);

            // The text and its surrounding layout both get this handler, so a tap on either
            // returns to the boxes.
            enterCodeNowText.Click += new EventHandler(enterCodeNow_Click);

            LinearLayout enterCodeNowLayout = m_SkipScreenVerifyView.FindViewById<LinearLayout>(Resource.Id.enterCodeNowLayout);
            enterCodeNowLayout.Click += new EventHandler(enterCodeNow_Click);

            Logger.i(TAG, "btnProblem_Click Finished");
        }

        /// <summary>
        /// Removes the help view and shows the form again; the digits already typed in the boxes
        /// are kept.
        /// </summary>
        void enterCodeNow_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "enterCodeNow_Click Started");
            m_AllRelativeLayout.RemoveView(m_SkipScreenVerifyView);
            inner_rlAll.Visibility = ViewStates.Visible;
            Logger.i(TAG, "enterCodeNow_Click Finished");
        }

        /// <summary>
        /// Restores the form first, then asks the activity to show the phone number screen.
        /// </summary>
        void editPhoneNumberButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "editPhoneNumberButton_Click Started");
            m_AllRelativeLayout.RemoveView(m_SkipScreenVerifyView);
            inner_rlAll.Visibility = ViewStates.Visible;

            m_RegistrationActivity.ShowFragment_InsertPhoneNumber();
            Logger.i(TAG, "editPhoneNumberButton_Click Finished");
        }
        /// <summary>
        /// Same as enterCodeNow_Click: the back button and the enter-code link both just return to
        /// the form.
        /// </summary>
        void backFromVerifyButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "backFromVerifyButton_Click Started");
            m_AllRelativeLayout.RemoveView(m_SkipScreenVerifyView);
            inner_rlAll.Visibility = ViewStates.Visible;
            Logger.i(TAG, "backFromVerifyButton_Click Finished");
        }

        /// <summary>
        /// Submits the joined code with an empty second argument and reports the same joined code
        /// to analytics. Then it hides the keyboard from whichever box has focus and shows a short
        /// validating message.
        /// </summary>
        void btnNext_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "btnNext_Click Started");
            m_RegistrationActivity.CheckSMSCodeWithGCM(_etDigit1.Text + _etDigit2.Text + _etDigit3.Text + _etDigit4.Text, ""); 

            Analytics_Registration.CodeEntered(_etDigit1.Text + _etDigit2.Text + _etDigit3.Text + _etDigit4.Text); 

            if (_etDigit1.HasFocus)
            {
                _keyboard.HideSoftInputFromWindow(_etDigit1.FindFocus().WindowToken, 0);
            }
            else if (_etDigit2.HasFocus)
            {
                _keyboard.HideSoftInputFromWindow(_etDigit2.FindFocus().WindowToken, 0);
            }
            else if (_etDigit3.HasFocus)
            {
                _keyboard.HideSoftInputFromWindow(_etDigit3.FindFocus().WindowToken, 0);
            }
            else if (_etDigit4.HasFocus)
            {
                _keyboard.HideSoftInputFromWindow(_etDigit4.FindFocus().WindowToken, 0);
            }

            Toast.MakeText(Activity, Resources.GetString(Resource.String.validatingCode), ToastLength.Short).Show();

            Logger.i(TAG, "btnNext_Click Finished");
        }

        /// <summary>
        /// Acts only on key down. Enter submits the joined code of all four boxes but reports just
        /// this box's text to analytics. Delete clears this box; there is no earlier box to move
        /// to. Any other key is let through with Handled false, and focus moves to the second box.
        /// </summary>
        void etDigit1_KeyPress(object sender, View.KeyEventArgs e)
        {
            Logger.i(TAG, "etDigit1_KeyPress Started");
            if (e.Event.Action == KeyEventActions.Down)
            {
                if (e.KeyCode == Keycode.Enter)
                {
                    m_RegistrationActivity.CheckSMSCodeWithGCM(_etDigit1.Text + _etDigit2.Text + _etDigit3.Text + _etDigit4.Text, ""); 
                    
                    Analytics_Registration.CodeEntered(((EditText)sender).Text); 

                    _keyboard.HideSoftInputFromWindow(((EditText)sender).FindFocus().WindowToken, 0);
                    
                    Toast.MakeText(Activity, Resources.GetString(Resource.String.validatingCode), ToastLength.Short).Show();
                }
                else if (e.KeyCode == Keycode.Del)
                {
                    _etDigit1.Text = String.Empty;
                }
                else
                {
                    e.Handled = false;
                    _etDigit2.RequestFocus();
                }
            }
            else
                e.Handled = false;
            Logger.i(TAG,"etDigit1_KeyPress Finished");
        }

        /// <summary>
        /// Same pattern as the first box, except that Delete clears this box, lets the key through
        /// and moves focus back to the first box; other keys move focus on to the third.
        /// </summary>
        void etDigit2_KeyPress(object sender, View.KeyEventArgs e)
        {
            Logger.i(TAG,"etDigit2_KeyPress Started");
            if (e.Event.Action == KeyEventActions.Down)
            {
                if (e.KeyCode == Keycode.Enter)
                {
                    m_RegistrationActivity.CheckSMSCodeWithGCM(_etDigit1.Text + _etDigit2.Text + _etDigit3.Text + _etDigit4.Text, "");

                    Analytics_Registration.CodeEntered(((EditText)sender).Text); 

                    _keyboard.HideSoftInputFromWindow(((EditText)sender).FindFocus().WindowToken, 0);
                    
                    Toast.MakeText(Activity, Resources.GetString(Resource.String.validatingCode), ToastLength.Short).Show();
                }
                else if (e.KeyCode == Keycode.Del)
                {
                    _etDigit2.Text = String.Empty;
                    e.Handled = false;
                    _etDigit1.RequestFocus();
                }
                else
                {
                    e.Handled = false;
                    _etDigit3.RequestFocus();
                }
            }
            else
                e.Handled = false;
            Logger.i(TAG,"etDigit2_KeyPress Finished");
        }

        /// <summary>
        /// Third box: Delete moves focus back to the second box and other keys move it forward to
        /// the fourth; Enter behaves as in the first box.
        /// </summary>
        void etDigit3_KeyPress(object sender, View.KeyEventArgs e)
        {
            Logger.i(TAG,"etDigit3_KeyPress Started");
            if (e.Event.Action == KeyEventActions.Down)
            {
                if (e.KeyCode == Keycode.Enter)
                {
                    m_RegistrationActivity.CheckSMSCodeWithGCM(_etDigit1.Text + _etDigit2.Text + _etDigit3.Text + _etDigit4.Text, "");

                    Analytics_Registration.CodeEntered(((EditText)sender).Text); 

                    _keyboard.HideSoftInputFromWindow(((EditText)sender).FindFocus().WindowToken, 0);
                    
                    Toast.MakeText(Activity, Resources.GetString(Resource.String.validatingCode), ToastLength.Short).Show();
                }
                else if (e.KeyCode == Keycode.Del)
                {
                    _etDigit3.Text = String.Empty;
                    e.Handled = false;
                    _etDigit2.RequestFocus();
                }
                else
                {
                    e.Handled = false;
                    _etDigit4.RequestFocus();
                }
            }
            else
                e.Handled = false;
            Logger.i(TAG,"etDigit3_KeyPress Finished");
        }

        /// <summary>
        /// Last box: Enter on key down submits, hides this box's cursor and reports the full joined
        /// code. Delete is tested without the key-down check, so it clears the box and moves focus
        /// to the third box on whichever action arrives. All other keys are let through and focus
        /// stays here.
        /// </summary>
        void etDigit4_KeyPress(object sender, View.KeyEventArgs e)
        {
            Logger.i(TAG,"etDigit4_KeyPress Started");
            if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
            {
                m_RegistrationActivity.CheckSMSCodeWithGCM(_etDigit1.Text + _etDigit2.Text + _etDigit3.Text + _etDigit4.Text, "");
                
                _etDigit4.SetCursorVisible(false);
                
                Analytics_Registration.CodeEntered(_etDigit1.Text + _etDigit2.Text + _etDigit3.Text + _etDigit4.Text); 

                _keyboard.HideSoftInputFromWindow(((EditText)sender).FindFocus().WindowToken, 0);
                
                Toast.MakeText(Activity, Resources.GetString(Resource.String.validatingCode), ToastLength.Short).Show();
            }
            else if (e.KeyCode == Keycode.Del)
            {
                _etDigit4.Text = String.Empty;
                e.Handled = false;
                _etDigit3.RequestFocus();
            }
            else
                e.Handled = false;
            Logger.i(TAG,"etDigit4_KeyPress Finished");
        }

        /// <summary>
        /// Holds nothing to release; it only logs, to meet the abstract member of the base class.
        /// </summary>
        public override void ClearInternalObjects()
        {
            Logger.i(TAG, "ClearInternalObjects Started");
            Logger.i(TAG, "ClearInternalObjects Finished");
        }
    }
}
