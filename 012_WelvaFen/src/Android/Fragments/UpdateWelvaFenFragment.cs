/*
 * Shows a popup where the user sets a three-color availability state and a short written status,
 * sends changes through MyProfileLogics and reports the result. OnCreateView inflates the layout.
 * OnActivityCreated then finds the controls, wires their handlers, may prefill the text from the
 * activity's textForShare, sets m_IsWindowReady and loads the current profile values. A short
 * click on a color radio button sends availability and keeps the popup open; a long click closes
 * it on success. The OK button or the Enter key sends the written text. Results come back through
 * three small callback classes that forward to the SendMyFullStateFinished variants, which move
 * onto the UI thread to show toasts, refresh the main activity and hide the popup.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Text;
using SharedCommuncationObjects;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.UI;
using WelvaFen.Analytics;
using WelvaFen.Resource;

namespace WelvaFen.Fragments
{
    class UpdateWelvaFenFragment : Fragment
    {
        private const string TAG = "UpdateWelvaFenFragment";
        /// <summary>
        /// Maximum length of the written state. A prefilled shared text is cut to this length, and
        /// the counter shows this value minus the current text length.
        /// </summary>
        private const int MAX_MY_WRITTEN_STATE_LENGTH = 30;

        // My Profile fragment Elements
        private CircleImageView m_MyAvatarImageView;
        private TextView m_FirstLetterTextView;
        private ImageView m_UpdateWrittenStateEditImageView;
        private EditText m_MyWrittenStateEditText;
        private TextView m_MyWrittenStateLengthTextView;
        private TextView m_MyNameTextView;
        private RadioGroup m_ColorStateButtonsRadioGroup;
        private RadioButton m_ColorStateRadioButton_Green;
        private RadioButton m_ColorStateRadioButton_Orange;
        private RadioButton m_ColorStateRadioButton_Red;

        /// <summary>
        /// Set by OnCreateView. Every FindViewById in OnActivityCreated goes through it, so
        /// OnActivityCreated depends on OnCreateView having run first.
        /// </summary>
        private View m_RootView;

        /// <summary>
        /// Used for system services, resources, toasts, RunOnUiThread and hiding the popup. Either
        /// constructor sets it; OnActivityCreated falls back to this.Activity if it is still null.
        /// </summary>
        private MainActivity m_MainActivity;

        /// <summary>
        /// Stays false until OnActivityCreated has looked up and wired all controls. LoadWelvaFen
        /// returns early while it is false, so a FragmentToBeDisplayed call before then touches no
        /// views.
        /// </summary>
        private bool m_IsWindowReady = false;

        //constructor
        public UpdateWelvaFenFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");

            // Takes the activity from a global static context. The cast throws
            // InvalidCastException if that context is not a MainActivity.
            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;

            Logger.i(TAG, "C'tor 1 Finished");
        }

        public UpdateWelvaFenFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");

            m_MainActivity = mainActivity;

            Logger.i(TAG, "C'tor 2 Finished");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);

            int layoutId = Resource.Layout.fragment_update_welvafen_material;
            // attachToRoot is false because the framework adds the returned view to the container
            // itself.
            m_RootView = inflater.Inflate(layoutId, container, false);
            // Attaching a click listener makes the view clickable, so taps on the popup's
            // background are consumed here.
            m_RootView.Click += delegate
            {
                // click on the root container - do nothing, and specifically, don't close the fragment
            };

            Logger.i(TAG, "OnCreateView Finished");

            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");

            base.OnActivityCreated(savedInstanceState);

            if (m_MainActivity == null)
            {
                // Covers the case where the stored activity was null, for example if the global
                // context was not yet set when the fragment was built.
                m_MainActivity = (MainActivity)this.Activity;
            }

            //Find Controls
            LinearLayout popupLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.popupLinearLayout);
            if (popupLinearLayout != null)
            {
                popupLinearLayout.Click += delegate
                {
                    // click on the container - do nothing, and specifically, don't close the fragment
                };
            }

            var closeWindowImageView = m_RootView.FindViewById<ImageView>(Resource.Id.closeWindowImageView);
            if (closeWindowImageView != null)
            {
                closeWindowImageView.Click += delegate
                {
                };
            }

            //My Profile fragment Elements
            m_MyAvatarImageView = m_RootView.FindViewById<CircleImageView>(Resource.Id.myAvatarImageView);
            // The border color comes from the current theme's primary-600 attribute, resolved
            // against the activity.
            m_MyAvatarImageView.SetBorderColor(ResourcesUtils.resolveData(m_MainActivity, Resource.Attribute.theme_primary_color_600));
            m_MyAvatarImageView.Click += myAvatarImageView_Click;

            m_FirstLetterTextView = m_RootView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);

            m_UpdateWrittenStateEditImageView = m_RootView.FindViewById<ImageView>(Resource.Id.updateWrittenStateEditImageView);
            // The edit icon shares the text field's click handler, so tapping either one asks for
            // the soft keyboard.
            m_UpdateWrittenStateEditImageView.Click += myWrittenStateEditText_Click;
            
            m_MyNameTextView = m_RootView.FindViewById<TextView>(Resource.Id.myNameTextView);
            
            
            var popupButtonCancel = m_RootView.FindViewById<TextView>(Resource.Id.popupButtonCancel);
            if (popupButtonCancel != null)
            {
                popupButtonCancel.Click += delegate
                {
                    // Cancel only hides the popup; availability or text changes already sent are
                    // kept.
                    m_MainActivity.HideUpdateWelvaFenFragment();
                };
            }

            var popupButtonOK = m_RootView.FindViewById<TextView>(Resource.Id.popupButtonOK);
            if (popupButtonOK != null)
            {
                // OK sends only the written text. Availability is sent on its own each time a
                // color button is clicked.
                popupButtonOK.Click += sendWrittenTextImageView_Click;
            }

            m_ColorStateButtonsRadioGroup = m_RootView.FindViewById<RadioGroup>(Resource.Id.colorStateButtonsRadioGroup);
            
            m_ColorStateRadioButton_Green = m_RootView.FindViewById<RadioButton>(Resource.Id.colorStateRadioButton_Green);
            // Each color button has a click handler (send, keep open), a long-click handler (send,
            // close on success) and the shared CheckedChange handler that switches its font.
            m_ColorStateRadioButton_Green.Click += radioButtonGreen_Click;
            m_ColorStateRadioButton_Green.LongClick += radioButtonGreen_LongClick;
            m_ColorStateRadioButton_Green.CheckedChange += colorStateRadioButton_CheckedChange;
            
            m_ColorStateRadioButton_Orange = m_RootView.FindViewById<RadioButton>(Resource.Id.colorStateRadioButton_Orange);
            m_ColorStateRadioButton_Orange.Click += radioButtonOrange_Click;
            m_ColorStateRadioButton_Orange.LongClick += radioButtonOrange_LongClick;
            m_ColorStateRadioButton_Orange.CheckedChange += colorStateRadioButton_CheckedChange;

            m_ColorStateRadioButton_Red = m_RootView.FindViewById<RadioButton>(Resource.Id.colorStateRadioButton_Red);
            m_ColorStateRadioButton_Red.Click += radioButtonRed_Click;
            m_ColorStateRadioButton_Red.LongClick += radioButtonRed_LongClick;
            m_ColorStateRadioButton_Red.CheckedChange += colorStateRadioButton_CheckedChange;

            m_MyWrittenStateLengthTextView = m_RootView.FindViewById<TextView>(Resource.Id.userTextLength);
            
            m_MyWrittenStateEditText = m_RootView.FindViewById<EditText>(Resource.Id.myWrittenStateEditText);
            m_MyWrittenStateEditText.Click += myWrittenStateEditText_Click;
            m_MyWrittenStateEditText.KeyPress += myWrittenState_KeyPress;
            m_MyWrittenStateEditText.TextChanged += myWrittenState_TextChanged;
            m_MyWrittenStateEditText.FocusChange += m_MyWrittenStateEditText_FocusChange;
            
            string textForShare = m_MainActivity.textForShare;
            if (!string.IsNullOrEmpty(textForShare))
            {
                // Takes the shorter of the text length and the maximum. For example, a
                // 45-character shared text keeps its first 30 characters, and a 10-character text
                // is kept whole.
                int count = textForShare.Length < MAX_MY_WRITTEN_STATE_LENGTH ? textForShare.Length : MAX_MY_WRITTEN_STATE_LENGTH;
                m_MyWrittenStateEditText.Text = textForShare.Substring(0, count);
                m_MyWrittenStateEditText.RequestFocus();
                ((InputMethodManager)m_MainActivity.GetSystemService(Context.InputMethodService)).ShowSoftInput(m_MyWrittenStateEditText, 0);
                // Cleared so that the shared text is used for only one opening of the popup.
                m_MainActivity.textForShare = "";
            }

            // Must be set before the LoadWelvaFen call below, otherwise that call would return
            // without loading anything.
            m_IsWindowReady = true;

            LoadWelvaFen();

            Logger.i(TAG, "OnActivityCreated Finished");
        }

        /// <summary>
        /// Gives the checked button the medium Roboto typeface and an unchecked one the regular
        /// typeface. A RadioGroup change raises this for both the newly checked and the previously
        /// checked button.
        /// </summary>
        void colorStateRadioButton_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var button = (RadioButton)sender;
            if (e.IsChecked)
            {
                button.SetTypeface(FontsUtils.GetRobotoMediumTypeface(m_MainActivity), Android.Graphics.TypefaceStyle.Normal);
            }
            else
            {
                button.SetTypeface(FontsUtils.GetRobotoRegularTypeface(m_MainActivity), Android.Graphics.TypefaceStyle.Normal);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            //Set Avatar
            Icons.SetMyAvatar(m_MainActivity, m_MyAvatarImageView, m_FirstLetterTextView);
        }

        /// <summary>
        /// Copies the stored profile into the controls. The availability selects the matching radio
        /// button; None or any other value leaves the group's selection unchanged. The text field
        /// is then replaced with the stored user text. It is called from OnActivityCreated and from
        /// FragmentToBeDisplayed.
        /// </summary>
        public void LoadWelvaFen()
        {
            Logger.i(TAG, "LoadWelvaFen Started");

            if (!m_IsWindowReady)
            {
                Logger.i(TAG, "LoadWelvaFen Finished - Window not ready yet");
                return;
            }

            WelvaFen.Logics.MyProfile.MyProfileModel myProfileStateData = WelvaFen.Logics.MyProfile.MyProfileLogics.GetMyProfileProperties();
            
            //Seet avaliability state colored button group
            switch (myProfileStateData.Availability)
            {
                case SharedCommuncationObjects.ManualAvailabilityStateEnum.Available:
                    m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Green);
                    break;

                case SharedCommuncationObjects.ManualAvailabilityStateEnum.OnlyMessaging:
                    m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Orange);
                    break;

                case SharedCommuncationObjects.ManualAvailabilityStateEnum.DoNotDisturb:
                    m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Red);
                    break;

                default:
                    break;
            }
            
            m_MyWrittenStateEditText.Text = myProfileStateData.UserText;

            Logger.i(TAG, "LoadWelvaFen Finished");
        }      
        
        private void sendWrittenTextImageView_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "sendWrittenTextImageView_Click Started");
            // Sending goes through the same path as the Enter key.
            SendWelvaFen();
            Logger.i(TAG, "sendWrittenTextImageView_Click Finished");
        }              

        void myAvatarImageView_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "myAvatarImageView_Click Started");

            // Opens the profile screen first, then hides this popup so that the two do not
            // overlap.
            MyProfileManager.StartFragment(m_MainActivity);

            m_MainActivity.HideUpdateWelvaFenFragment();

            Logger.i(TAG, "myAvatarImageView_Click Finished");
        }

        void myWrittenState_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            Logger.i(TAG, "myWrittenState_TextChanged Started");
            // The remaining character count. For example, 25 typed characters show "5", and an
            // empty field shows "30".
            m_MyWrittenStateLengthTextView.Text = (MAX_MY_WRITTEN_STATE_LENGTH - m_MyWrittenStateEditText.Text.Length).ToString();
            Logger.i(TAG, "myWrittenState_TextChanged Finished");
        }

        void m_MyWrittenStateEditText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            Logger.i(TAG, "m_MyWrittenStateEditText_FocusChange Started");

            m_UpdateWrittenStateEditImageView.Visibility = e.HasFocus ? ViewStates.Gone : ViewStates.Gone;

            Logger.i(TAG, "m_MyWrittenStateEditText_FocusChange Finished");
        }

        void myWrittenState_KeyPress(object sender, View.KeyEventArgs e)
        {
            Logger.i(TAG, "myWrittenState_KeyPress Started");

            // Only the key-down Enter event sends. It is marked handled, so the EditText does not
            // insert a line break for it. Every other event, including Enter key-up, is left
            // unhandled and reaches the field normally.
            if (e.Event.Action == KeyEventActions.Down &&
                e.KeyCode == Keycode.Enter)
            {
                SendWelvaFen();
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }

            Logger.i(TAG, "myWrittenState_KeyPress Finished");
        }

        /// <summary>
        /// The three short-click handlers differ only in which button they check explicitly. Each
        /// then sends with close set to false, so the popup stays open after a successful send.
        /// </summary>
        void radioButtonGreen_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "radioButtonGreen_Click Started");

            m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Green);

            radioButton_SendColorState(sender, e, false);

            Logger.i(TAG, "radioButtonGreen_Click Finished");
        }

        void radioButtonOrange_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "radioButtonOrange_Click Started");

            m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Orange);

            radioButton_SendColorState(sender, e, false);

            Logger.i(TAG, "radioButtonOrange_Click Finished");
        }

        void radioButtonRed_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "radioButtonRed_Click Started");

            m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Red);

            radioButton_SendColorState(sender, e , false);

            Logger.i(TAG, "radioButtonRed_Click Finished");
        }

        /// <summary>
        /// The long-click handlers check their button too, because a long click alone does not
        /// check it. They send with close set to true, so the popup is hidden once the send
        /// succeeds.
        /// </summary>
        void radioButtonGreen_LongClick(object sender, EventArgs e)
        {
            Logger.i(TAG, "radioButtonGreen_LongClick Started");

            m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Green);
            
            radioButton_SendColorState(sender, e, true);

            Logger.i(TAG, "radioButtonGreen_LongClick Finished");
        }

        void radioButtonOrange_LongClick(object sender, EventArgs e)
        {
            Logger.i(TAG, "radioButtonOrange_LongClick Started");

            m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Orange);

            radioButton_SendColorState(sender, e, true);

            Logger.i(TAG, "radioButtonOrange_LongClick Finished");
        }

        void radioButtonRed_LongClick(object sender, EventArgs e)
        {
            Logger.i(TAG, "radioButtonRed_LongClick Started");

            m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Red);

            radioButton_SendColorState(sender, e, true);

            Logger.i(TAG, "radioButtonRed_LongClick Finished");
        }

        /// <summary>
        /// Compares the selected availability with the stored one. If nothing is selected, or the
        /// selection equals the stored state, the popup is hidden and nothing is sent. For example,
        /// clicking green while the stored state is Available just closes the popup. Otherwise the
        /// close flag chooses which callback receives the result.
        /// </summary>
        void radioButton_SendColorState(object sender, EventArgs e, bool close)
        {
            Logger.i(TAG, "radioButton_LongClick Started");

            WelvaFen.Logics.MyProfile.MyProfileModel currentMyProfileState = WelvaFen.Logics.MyProfile.MyProfileLogics.GetMyProfileProperties();
            
            ManualAvailabilityStateEnum currentlySelectedAvailablility = GetCurrentlySelectedAvailablility();
            if (currentlySelectedAvailablility == ManualAvailabilityStateEnum.None ||
                currentlySelectedAvailablility == currentMyProfileState.Availability)
            {
                m_MainActivity.HideUpdateWelvaFenFragment();
                return;
            }

            WelvaFen.Logics.MyProfile.IMyProfileOperations callbackClass;
            if(close)
            {
                callbackClass = new MyProfileOperationsCallbackImpl_CloseOnFinish(this);
            }
            else
            {
                callbackClass = new MyProfileOperationsCallbackImpl(this);
            }

            // The result arrives later through the chosen callback's SendMyFullStateFinished, not
            // through a return value.
            WelvaFen.Logics.MyProfile.MyProfileLogics.SetMyAvailability(m_MainActivity,
                                            currentlySelectedAvailablility,
                                            callbackClass);

            Logger.i(TAG, "radioButton_Click Finished");
        }

        void myWrittenStateEditText_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "myWrittenStateEditText_Click Started");

            InputMethodManager inputManager = (InputMethodManager)m_MainActivity.GetSystemService(Context.InputMethodService);
            // Shows the soft keyboard for the text field; flag 0 means no special show options.
            inputManager.ShowSoftInput(m_MyWrittenStateEditText, 0);

            Logger.i(TAG, "myWrittenStateEditText_Click Finished");
        }
        
        private void SendWelvaFen()
        {
            // If the text equals the stored user text, no request is made and the popup is only
            // hidden.
            if (WelvaFen.Logics.MyProfile.MyProfileLogics.GetMyProfileProperties().UserText.Equals(m_MyWrittenStateEditText.Text))
            {
                if (m_MainActivity != null)
                {
                    m_MainActivity.HideUpdateWelvaFenFragment();
                }
                return;
            }

            Logger.i(TAG, "SendWelvaFen Started");

            // Hides the keyboard before the request, because the popup is closed when the result
            // succeeds.
            FragmentToBeHidden();

            // This event is logged when the request is started, not after it succeeds.
            Analytics_Fragments_UpdateWelvaFen.PersonalStateUpdate(AnalyticsWindowType.UpdateWelvaFen,
                AnalyticsUpdateWelvaFenActionType.WrittenStateUpdate, null);
            
            // CloseOnFinish2 routes the result to SendMyFullStateFinished_CloseOnFinish2, which
            // hides the popup and shows the saved text.
            WelvaFen.Logics.MyProfile.MyProfileLogics.SetMyUserText(m_MainActivity, m_MyWrittenStateEditText.Text, new MyProfileOperationsCallbackImpl_CloseOnFinish2(this));

            Logger.i(TAG, "SendWelvaFen Finished");
        }

        /// <summary>
        /// Each of the three callback classes holds the fragment and forwards the profile logic's
        /// result to one of the fragment's SendMyFullStateFinished variants. Availability sends
        /// without closing use this one.
        /// </summary>
        private class MyProfileOperationsCallbackImpl : WelvaFen.Logics.MyProfile.IMyProfileOperations
        {
            private UpdateWelvaFenFragment m_UpdateWelvaFenFragment;
            public MyProfileOperationsCallbackImpl(UpdateWelvaFenFragment updateWelvaFenFragment)
            {
                m_UpdateWelvaFenFragment = updateWelvaFenFragment;
            }
            public virtual void SendMyFullStateFinished(bool succeeded)
            {
                m_UpdateWelvaFenFragment.SendMyFullStateFinished(succeeded);
            }
        }

        /// <summary>
        /// Used by long-click availability sends. It forwards to the variant that also hides the
        /// popup on success.
        /// </summary>
        private class MyProfileOperationsCallbackImpl_CloseOnFinish : WelvaFen.Logics.MyProfile.IMyProfileOperations
        {
            private UpdateWelvaFenFragment m_UpdateWelvaFenFragment;
            public MyProfileOperationsCallbackImpl_CloseOnFinish(UpdateWelvaFenFragment updateWelvaFenFragment)
            {
                m_UpdateWelvaFenFragment = updateWelvaFenFragment;
            }
            public virtual void SendMyFullStateFinished(bool succeeded)
            {
                m_UpdateWelvaFenFragment.SendMyFullStateFinished_CloseOnFinish(succeeded);
            }
        }

        /// <summary>
        /// Used by written-text sends. It forwards to the variant that refreshes the UI, hides the
        /// popup and confirms the text.
        /// </summary>
        private class MyProfileOperationsCallbackImpl_CloseOnFinish2 : WelvaFen.Logics.MyProfile.IMyProfileOperations
        {
            private UpdateWelvaFenFragment m_UpdateWelvaFenFragment;
            public MyProfileOperationsCallbackImpl_CloseOnFinish2(UpdateWelvaFenFragment updateWelvaFenFragment)
            {
                m_UpdateWelvaFenFragment = updateWelvaFenFragment;
            }
            public virtual void SendMyFullStateFinished(bool succeeded)
            {
                m_UpdateWelvaFenFragment.SendMyFullStateFinished_CloseOnFinish2(succeeded);
            }
        }

        public void SendMyFullStateFinished(bool succeeded)
        {
            // Everything runs inside RunOnUiThread, so toasts and view updates happen on the UI
            // thread whatever thread the profile logic calls back on.
            m_MainActivity.RunOnUiThread(() =>
            {
                if (!succeeded)
                {
                    // On failure only the "can not update now" toast is shown; the popup and the
                    // selection stay as they are.
                    Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.can_not_update_now), ToastLength.Short).Show();
                    return;
                }

                // The analytics action comes from the button that is checked now, while the toast
                // below uses the availability read back from the stored profile.
                AnalyticsUpdateWelvaFenActionType actionType = GetCurrentlySelectedAvailablilityAction();
                Analytics_Fragments_UpdateWelvaFen.PersonalStateUpdate(AnalyticsWindowType.UpdateWelvaFen, actionType, null);

                WelvaFen.Logics.MyProfile.MyProfileModel myProfileState = WelvaFen.Logics.MyProfile.MyProfileLogics.GetMyProfileProperties();

                ShowToast_StateWasSet(myProfileState.Availability);

                // Lets the main activity redraw its own display of the state after a successful
                // update.
                m_MainActivity.UpdateWelvaFenUI();
            });
        }

        public void SendMyFullStateFinished_CloseOnFinish(bool succeeded)
        {
            // Runs the shared result handling first, then queues the hide. Both pieces run or are
            // queued in call order, so the toast and the refresh happen before the popup closes.
            SendMyFullStateFinished(succeeded);
            m_MainActivity.RunOnUiThread(() =>
            {
                if (succeeded)
                {
                    m_MainActivity.HideUpdateWelvaFenFragment();
                }
            });
        }

        /// <summary>
        /// Handles the result of a written-text send. A failure shows the same toast as an
        /// availability failure and keeps the popup open.
        /// </summary>
        public void SendMyFullStateFinished_CloseOnFinish2(bool succeeded)
        {
            m_MainActivity.RunOnUiThread(() =>
            {
                if (!succeeded)
                {
                    Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.can_not_update_now), ToastLength.Short).Show();
                    return;
                }

                if (m_MainActivity != null)
                {
                    m_MainActivity.UpdateWelvaFenUI();
                    m_MainActivity.HideUpdateWelvaFenFragment();
                }
                m_MyWrittenStateEditText.ClearFocus();
                // The confirmation quotes the sent text. For example, sending At lunch shows the
                // TextSuccess string followed by 'At lunch' in quotes.
                Toast.MakeText(m_MainActivity, (m_MainActivity.Resources.GetString(Resource.String.TextSuccess) + " '" + m_MyWrittenStateEditText.Text + "'"), ToastLength.Short).Show();
            });
        }


        /// <summary>
        /// Called when the popup is about to be shown again. It reloads the stored values, so edits
        /// not sent in an earlier opening are replaced.
        /// </summary>
        public void FragmentToBeDisplayed()
        {
            Logger.i(TAG, "FragmentToBeDisplayed Started");

            LoadWelvaFen();

            Logger.i(TAG, "FragmentToBeDisplayed Finished");
        }

        public void FragmentToBeHidden()
        {
            Logger.i(TAG, "FragmentToBeHidden Started");

            try
            {
                // FindFocus returns the focused view within the text field's hierarchy. The
                // keyboard is hidden only when something there has focus, using that view's window
                // token.
                if (m_MyWrittenStateEditText.FindFocus() != null)
                {
                    ((InputMethodManager)Activity.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(m_MyWrittenStateEditText.FindFocus().WindowToken, 0);
                }
            }
            catch (Exception)
            {}

            Logger.i(TAG, "FragmentToBeHidden Finished");
        }

        /// <summary>
        /// Maps the checked radio id to an availability value. When no button is checked the id
        /// matches none of the three, and None is returned.
        /// </summary>
        public SharedCommuncationObjects.ManualAvailabilityStateEnum GetCurrentlySelectedAvailablility()
        {
            int checkedRadioButtonId = m_ColorStateButtonsRadioGroup.CheckedRadioButtonId;

            if (checkedRadioButtonId == Resource.Id.colorStateRadioButton_Green)
            {
                return ManualAvailabilityStateEnum.Available;
            }
            else if (checkedRadioButtonId == Resource.Id.colorStateRadioButton_Orange)
            {
                return ManualAvailabilityStateEnum.OnlyMessaging;
            }
            else if (checkedRadioButtonId == Resource.Id.colorStateRadioButton_Red)
            {
                return ManualAvailabilityStateEnum.DoNotDisturb;
            }
            return ManualAvailabilityStateEnum.None;
        }

        /// <summary>
        /// Follows the same id checks as GetCurrentlySelectedAvailablility but returns the
        /// analytics action; nothing checked gives Availability_None.
        /// </summary>
        public AnalyticsUpdateWelvaFenActionType GetCurrentlySelectedAvailablilityAction()
        {
            int checkedRadioButtonId = m_ColorStateButtonsRadioGroup.CheckedRadioButtonId;

            if (checkedRadioButtonId == Resource.Id.colorStateRadioButton_Green)
            {
                return AnalyticsUpdateWelvaFenActionType.Availability_Green;
            }
            else if (checkedRadioButtonId == Resource.Id.colorStateRadioButton_Orange)
            {
                return AnalyticsUpdateWelvaFenActionType.Availability_Orange;
            }
            else if (checkedRadioButtonId == Resource.Id.colorStateRadioButton_Red)
            {
                return AnalyticsUpdateWelvaFenActionType.Availability_Red;
            }

            return AnalyticsUpdateWelvaFenActionType.Availability_None;
        }

        private void ShowToast_StateWasSet(ManualAvailabilityStateEnum userAvailability)
        {
            string availabliltyString = "";

            // Picks the phrase for the stored availability. Any other value leaves it empty, so
            // the toast shows only the success text followed by a space.
            switch (userAvailability)
            {
                case ManualAvailabilityStateEnum.Available:
                    availabliltyString = m_MainActivity.Resources.GetString(Resource.String.YoureFree);
                    break;

                case ManualAvailabilityStateEnum.OnlyMessaging:
                    availabliltyString = m_MainActivity.Resources.GetString(Resource.String.YoureOnlyMessage);
                    break;

                case ManualAvailabilityStateEnum.DoNotDisturb:
                    availabliltyString = m_MainActivity.Resources.GetString(Resource.String.YoureBusy);
                    break;

                default:
                    break;
            }

            Toast.MakeText(m_MainActivity, (m_MainActivity.GetString(Resource.String.AvailabilitySuccess) + " " + availabliltyString), ToastLength.Short).Show();
        }
    }
}
