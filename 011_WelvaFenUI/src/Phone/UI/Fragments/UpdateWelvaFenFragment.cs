/*
 * Shows a popup where the user picks an availability colour (green, orange or red) and edits a
 * short written status, then sends the whole state to the server. OnActivityCreated finds and
 * wires every view, pre-fills the text from a pending share, sets m_IsWindowReady and calls
 * LoadWelvaFen, which copies User.Availability and User.UserText into the controls.
 * FragmentToBeDisplayed repeats that load later. Colour taps go through
 * radioButton_SendColorState, and Enter or the OK button go through SendWelvaFen. Both write the
 * new values onto User first, then call UpdateFullStateAsync, and on success refresh the main
 * activity's UI and hide the popup.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Graphics.Drawables;
using Android.Widget;
using WelvaFen.Analytics;
using WelvaFen.UI;
using WelvaFen.Helpers;

using SharedCommuncationObjects;
using WelvaFen.Communication;
using WelvaFen.Resource;

namespace WelvaFen.Fragments
{
	class UpdateWelvaFenFragment : Android.App.Fragment
	{
		private const string TAG = "UpdateWelvaFenFragment";

		/// <summary>
		/// Character budget for the written status. It cuts shared text and drives the
		/// remaining-count label: for example, 12 typed characters show 18.
		/// </summary>
		private const int MAX_MY_WRITTEN_STATE_LENGTH = 30;

		private CircleImageView					m_MyAvatarImageView;
		private TextView						m_FirstLetterTextView;

		private ImageView						m_UpdateWrittenStateEditImageView;
		private EditText 						m_MyWrittenStateEditText;
		private TextView 						m_MyWrittenStateLengthTextView;

		private TextView						m_MyNameTextView;
		private RadioGroup 						m_ColorStateButtonsRadioGroup;
		private RadioButton						m_ColorStateRadioButton_Green;
		private RadioButton						m_ColorStateRadioButton_Orange;
		private RadioButton						m_ColorStateRadioButton_Red;

		private View							m_RootView;

		/// <summary>
		/// Taken from Global.Resources in OnActivityCreated and null before that, so both send
		/// paths depend on that callback having run.
		/// </summary>
		private ServerAccessLayer 				m_ServiceAccessLayer;
		/// <summary>
		/// Set by either constructor. OnActivityCreated falls back to the host Activity if it is
		/// still null.
		/// </summary>
		private MainActivity 					m_MainActivity;

		/// <summary>
		/// Becomes true only after OnActivityCreated has found every view. LoadWelvaFen returns
		/// early while it is false, so a FragmentToBeDisplayed call made before the views exist
		/// does nothing instead of touching null fields.
		/// </summary>
		private bool							m_IsWindowReady;

		/// <summary>
		/// Parameterless constructor for framework recreation. Global.s_GlobalContext must hold a
		/// MainActivity, or the cast throws InvalidCastException.
		/// </summary>
		public UpdateWelvaFenFragment()
		{
			Logger.i(TAG, "C'tor 1 Started");

			m_MainActivity		= (MainActivity)Global.s_GlobalContext;

			Logger.i(TAG, "C'tor 1 Finished");
		}

		public UpdateWelvaFenFragment(MainActivity mainActivity)
		{
			Logger.i(TAG, "C'tor 2 Started");

			m_MainActivity		= mainActivity;

			Logger.i(TAG, "C'tor 2 Finished");
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			Logger.i(TAG, "OnCreateView Started");

			base.OnCreateView(inflater, container, savedInstanceState);

			int fragmentLayoutResource = Resource.Layout.fragment_update_welvafen_material;

			m_RootView = inflater.Inflate(fragmentLayoutResource, container, false);
			// Subscribing a click handler makes the view clickable, so touches on the popup are
			// consumed here rather than passing to views behind it.
			m_RootView.Click += delegate {
				return;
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
				m_MainActivity	= (MainActivity)Activity;
			}

			m_ServiceAccessLayer = Global.Resources.ServerAccessLayer;

			// FindViewById returns null when the id is not in the inflated layout, so these views
			// are wired only if they are present.
			var popupLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.popupLinearLayout);
			if (popupLinearLayout != null)
			{
				popupLinearLayout.Click += delegate {
					return;
				};
			}

			var closeWindowButtonImageView = m_RootView.FindViewById<ImageView>(Resource.Id.closeWindowImageView);
			if (closeWindowButtonImageView != null)
			{
				closeWindowButtonImageView.Click += delegate {
					return;
				};
			}

			// No null check is made here, so the layout must contain this view. Tapping the avatar
			// opens the profile screen and hides this popup.
			m_MyAvatarImageView = m_RootView.FindViewById<CircleImageView>(Resource.Id.myAvatarImageView);
			m_MyAvatarImageView.SetBorderColor(ResourcesUtils.resolveData(m_MainActivity, Resource.Attribute.theme_primary_color_600));
			m_MyAvatarImageView.Click += myAvatarImageView_Click;

			m_FirstLetterTextView = m_RootView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);

			// The pencil icon shares the edit text's click handler, so tapping either one shows
			// the soft keyboard.
			m_UpdateWrittenStateEditImageView 			= m_RootView.FindViewById<ImageView>(Resource.Id.updateWrittenStateEditImageView);
			m_UpdateWrittenStateEditImageView.Click 	+= myWrittenStateEditText_Click;

			m_MyNameTextView						= m_RootView.FindViewById<TextView>(Resource.Id.myNameTextView);

			// Cancel only hides the popup; nothing is written to User or sent to the server.
			var buttonCancel = m_RootView.FindViewById<TextView>(Resource.Id.popupButtonCancel);
			if (buttonCancel != null)
			{
				buttonCancel.Click += delegate {
					m_MainActivity.HideUpdateWelvaFenFragment();
				};
			}

			var buttonSendWrittenText = m_RootView.FindViewById<TextView>(Resource.Id.popupButtonOK);
			if (buttonSendWrittenText != null)
			{
				buttonSendWrittenText.Click	+= sendWrittenTextImageView_Click;
			}

			// Each colour button gets three handlers. A click sends the state and keeps the popup
			// open, a long click sends it and closes the popup, and CheckedChange only swaps the
			// font weight.
			m_ColorStateButtonsRadioGroup = m_RootView.FindViewById<RadioGroup>(Resource.Id.colorStateButtonsRadioGroup);

			m_ColorStateRadioButton_Green 					= m_RootView.FindViewById<RadioButton>(Resource.Id.colorStateRadioButton_Green);
			m_ColorStateRadioButton_Green.Click				+= radioButtonGreen_Click;
			m_ColorStateRadioButton_Green.LongClick			+= radioButtonGreen_LongClick;
			m_ColorStateRadioButton_Green.CheckedChange		+= colorStateRadioButton_CheckedChange;

			m_ColorStateRadioButton_Orange 					= m_RootView.FindViewById<RadioButton>(Resource.Id.colorStateRadioButton_Orange);
			m_ColorStateRadioButton_Orange.Click			+= radioButtonOrange_Click;
			m_ColorStateRadioButton_Orange.LongClick		+= radioButtonOrange_LongClick;
			m_ColorStateRadioButton_Orange.CheckedChange	+= colorStateRadioButton_CheckedChange;

			m_ColorStateRadioButton_Red 					= m_RootView.FindViewById<RadioButton>(Resource.Id.colorStateRadioButton_Red);
			m_ColorStateRadioButton_Red.Click				+= radioButtonRed_Click;
			m_ColorStateRadioButton_Red.LongClick			+= radioButtonRed_LongClick;
			m_ColorStateRadioButton_Red.CheckedChange		+= colorStateRadioButton_CheckedChange;
		
			m_MyWrittenStateLengthTextView 					= m_RootView.FindViewById<TextView>(Resource.Id.userTextLength);

			m_MyWrittenStateEditText 						= m_RootView.FindViewById<EditText>(Resource.Id.myWrittenStateEditText);
			m_MyWrittenStateEditText.Click 					+= myWrittenStateEditText_Click;
			m_MyWrittenStateEditText.KeyPress				+= myWrittenState_KeyPress;
			m_MyWrittenStateEditText.TextChanged			+= myWrittenState_TextChanged;
			m_MyWrittenStateEditText.FocusChange			+= m_MyWrittenStateEditText_FocusChange;

			// Share received intent
			var sharedText = m_MainActivity.textForShare;
			// Shared text is cut to MAX_MY_WRITTEN_STATE_LENGTH: a 45-character share keeps its
			// first 30 characters, while a 10-character share is kept whole. The field is then
			// focused with the keyboard shown, and textForShare is cleared so the same text is not
			// applied on a later pass.
			if (!string.IsNullOrEmpty(sharedText))
			{
				var textForShare		= sharedText;
				var textForShareLen 	= (textForShare.Length < MAX_MY_WRITTEN_STATE_LENGTH) ? textForShare.Length : MAX_MY_WRITTEN_STATE_LENGTH;

				m_MyWrittenStateEditText.Text 		= textForShare.Substring(0, textForShareLen);
				m_MyWrittenStateEditText.RequestFocus();

				InputMethodManager inputManager = (InputMethodManager)m_MainActivity.GetSystemService(Context.InputMethodService);
				inputManager.ShowSoftInput(m_MyWrittenStateEditText, 0);

				m_MainActivity.textForShare	= "";
			}

			// The flag must be set before LoadWelvaFen, otherwise that call returns without
			// loading anything.
			m_IsWindowReady = true;

			LoadWelvaFen();

			Logger.i(TAG, "OnActivityCreated Finished");
		}

		/// <summary>
		/// When a RadioGroup switches its selection, it unchecks the old button and checks the new
		/// one. Both raise this event, so one button becomes Medium and the other returns to
		/// Regular.
		/// </summary>
		void colorStateRadioButton_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			RadioButton colorStateRadioButton = (RadioButton)sender;
			if (e.IsChecked)
			{
				colorStateRadioButton.SetTypeface(FontsUtils.GetRobotoMediumTypeface(m_MainActivity), TypefaceStyle.Normal);
			}
			else
			{
				colorStateRadioButton.SetTypeface(FontsUtils.GetRobotoRegularTypeface(m_MainActivity), TypefaceStyle.Normal);
			}
		}

		/// <summary>
		/// Refreshes the avatar and first-letter view on every resume, so profile changes show up
		/// when the user comes back.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();

			AndroidHelpers.SetMyAvatar(m_MainActivity, m_MyAvatarImageView, m_FirstLetterTextView);
		}

		/// <summary>
		/// Maps the stored availability to a radio id. Any other value, such as NONE, leaves the
		/// current selection unchanged. RadioGroup.Check raises CheckedChange but not Click, so
		/// loading never triggers a server update.
		/// </summary>
		public void LoadWelvaFen()
		{
			Logger.i(TAG, "LoadWelvaFen Started");

			if (!m_IsWindowReady)
			{
				Logger.i(TAG, "LoadWelvaFen Finished - Window not ready yet");	
				return;
			}

			var curntUserAvailability = User.Availability;
			switch (curntUserAvailability)
			{
			case ManualAvailabilityStateEnum.FREE:
				m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Green);
				break;
			case ManualAvailabilityStateEnum.LIMITED:
				m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Orange);
				break;
			case ManualAvailabilityStateEnum.BUSY:
				m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Red);
				break;
			}
				
			// Overwrites whatever is in the field. The resulting TextChanged event refreshes the
			// remaining-count label.
			m_MyWrittenStateEditText.Text = User.UserText;

			Logger.i(TAG, "LoadWelvaFen Finished");
		}

		/// <summary>
		/// Async void event handler; it awaits the shared send path used by the Enter key.
		/// </summary>
		async private void sendWrittenTextImageView_Click(Object sender, EventArgs e)
		{
			Logger.i(TAG, "sendWrittenTextImageView_Click Started");

			await SendWelvaFen();

			Logger.i(TAG, "sendWrittenTextImageView_Click Finished");
		}

		void myAvatarImageView_Click(Object sender, EventArgs e)
		{
			Logger.i(TAG, "myAvatarImageView_Click Started");

			MyProfileFragment.StartFragment(m_MainActivity);

			m_MainActivity.HideUpdateWelvaFenFragment();

			Logger.i(TAG, "myAvatarImageView_Click Finished");
		}

		/// <summary>
		/// Remaining count is the budget minus the current length: 7 characters give "23", and 34
		/// characters give "-4".
		/// </summary>
		void myWrittenState_TextChanged(Object sender, TextChangedEventArgs e)
		{
			Logger.i(TAG, "myWrittenState_TextChanged Started");

			m_MyWrittenStateLengthTextView.Text = (MAX_MY_WRITTEN_STATE_LENGTH - m_MyWrittenStateEditText.Text.Length).ToString();

			Logger.i(TAG, "myWrittenState_TextChanged Finished");
		}

		void m_MyWrittenStateEditText_FocusChange(object sender, View.FocusChangeEventArgs e)
		{			
			Logger.i(TAG, "m_MyWrittenStateEditText_FocusChange Started");
			
			m_UpdateWrittenStateEditImageView.Visibility = e.HasFocus ? ViewStates.Gone : ViewStates.Gone;
			
			Logger.i(TAG, "m_MyWrittenStateEditText_FocusChange Finished");
		}

		async private void myWrittenState_KeyPress(Object sender, View.KeyEventArgs e)
		{
			Logger.i(TAG, "myWrittenState_KeyPress Started");

			// Only the key-down of Enter sends, so the matching key-up does not send a second
			// time.
			if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
			{
				await SendWelvaFen();
				e.Handled = true;
			}

			e.Handled = false;

			Logger.i(TAG, "myWrittenState_KeyPress Finished");
		}
		
		/// <summary>
		/// The button is checked explicitly before sending, so GetCurrentlySelectedAvailablility
		/// reads this colour. Passing false keeps the popup open after a successful update.
		/// </summary>
		void radioButtonGreen_Click(Object sender, EventArgs e)
		{
			Logger.i(TAG, "radioButtonGreen_Click Started");
			
			m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Green);
			radioButton_SendColorState(sender, e, false);
			
			Logger.i(TAG, "radioButtonGreen_Click Finished");
		}
		
		void radioButtonOrange_Click(Object sender, EventArgs e)
		{
			Logger.i(TAG, "radioButtonOrange_Click Started");
			
			m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Orange);
			radioButton_SendColorState(sender, e, false);
			
			Logger.i(TAG, "radioButtonOrange_Click Finished");
		}
		
		void radioButtonRed_Click(Object sender, EventArgs e)
		{
			Logger.i(TAG, "radioButtonRed_Click Started");
			
			m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Red);
			radioButton_SendColorState(sender, e, false);
			
			Logger.i(TAG, "radioButtonRed_Click Finished");
		}
		
		/// <summary>
		/// A long click sends the same colour as a click, but passes true so the popup closes after
		/// a successful update.
		/// </summary>
		void radioButtonGreen_LongClick(Object sender, EventArgs e)
		{
			Logger.i(TAG, "radioButtonGreen_LongClick Started");
			
			m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Green);
			radioButton_SendColorState(sender, e, true);
			
			Logger.i(TAG, "radioButtonGreen_LongClick Finished");
		}
		
		void radioButtonOrange_LongClick(Object sender, EventArgs e)
		{
			Logger.i(TAG, "radioButtonOrange_LongClick Started");
			
			m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Orange);
			radioButton_SendColorState(sender, e, true);
			
			Logger.i(TAG, "radioButtonOrange_LongClick Finished");
		}
		
		void radioButtonRed_LongClick(Object sender, EventArgs e)
		{
			Logger.i(TAG, "radioButtonRed_LongClick Started");
			
			m_ColorStateButtonsRadioGroup.Check(Resource.Id.colorStateRadioButton_Red);
			radioButton_SendColorState(sender, e, true);
			
			Logger.i(TAG, "radioButtonRed_LongClick Finished");
		}

		/// <summary>
		/// Reads the selection back from the group. If it is NONE or equal to User.Availability,
		/// the method only hides the popup and makes no request. Otherwise User is updated before
		/// the request, because GetStateByBitsRequest builds the payload from the current user
		/// state.
		/// </summary>
		async private void radioButton_SendColorState(Object sender, EventArgs e, bool close)
		{			
			Logger.i(TAG, "radioButton_LongClick Started");			
			
			// get state and validate if there is a change:
			ManualAvailabilityStateEnum newState 	= GetCurrentlySelectedAvailablility();			
			if (newState == ManualAvailabilityStateEnum.NONE || newState == User.Availability)
			{
				m_MainActivity.HideUpdateWelvaFenFragment();
				
				return;
			}
			
			// The manual flag stays true if the request fails and is reset to false only on an OK
			// response. User.Availability keeps the new value in both cases.
			User.IsManualAvailabilityUpdated 	= true;
			User.ManualAvailabilityDate 		= DateTime.Now;
			User.Availability 					= newState;
			
			// analytics:
			var analyticsAction = GetCurrentlySelectedAvailablilityAction();
			var analyticsUpdateAction = AnalyticsUpdateWelvaFenActionType.Unknown;
			
			BaseResponse response = await m_ServiceAccessLayer.States.UpdateFullStateAsync(
				this.Activity,
				UserUtils.User.GetStateByBitsRequest(this.Activity));
			
			if (response.Status == BaseResponse.ResponseStatus.OK)
			{
				Analytics_Fragments_UpdateWelvaFen.PersonalStateUpdate(AnalyticsWindowType.UpdateStateWindow, analyticsAction);
				
				// Since we are updating the UI, update local Is manual updated flag.
				User.IsManualAvailabilityUpdated 	= false;
				
				// The toast uses User.Availability, which now holds newState.
				ShowToast_StateWasSet(User.Availability);
				Analytics_Fragments_UpdateWelvaFen.PersonalStateUpdate(AnalyticsWindowType.UpdateStateWindow, analyticsUpdateAction);
				
				// The close flag is honoured only on success; on failure the popup stays open for
				// another try.
				if (m_MainActivity != null)
				{					
					m_MainActivity.UpdateWelvaFenUI();
					
					if (close)
					{
						m_MainActivity.HideUpdateWelvaFenFragment();
					}
				}
			}
			else
			{
				Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.can_not_update_now), ToastLength.Short).Show();
			}			
			
			Logger.i(TAG, "radioButton_Click Finished");
		}

		/// <summary>
		/// Asks the input method to show the keyboard for the edit text, whichever of the two views
		/// was tapped.
		/// </summary>
		void myWrittenStateEditText_Click(Object sender, EventArgs e)
		{			
			Logger.i(TAG, "myWrittenStateEditText_Click Started");
			
			InputMethodManager inputManager = (InputMethodManager)m_MainActivity.GetSystemService(Context.InputMethodService);
			inputManager.ShowSoftInput(m_MyWrittenStateEditText, 0);
			
			Logger.i(TAG, "myWrittenStateEditText_Click Finished");
		}

		/// <summary>
		/// If the text matches User.UserText, the method only hides the popup. Otherwise it hides
		/// the keyboard, records analytics, stamps the text, the updated flag and the time on User,
		/// and sends the full state. On an OK response it refreshes the main UI, hides the popup
		/// and shows a toast with the sent text; on failure it shows an error toast. The field's
		/// focus is cleared after either outcome.
		/// </summary>
		async private System.Threading.Tasks.Task SendWelvaFen()
		{
			if (User.UserText != m_MyWrittenStateEditText.Text)
			{
				FragmentToBeHidden();

				Logger.i(TAG, "SendWelvaFen Started");

				Analytics_Fragments_UpdateWelvaFen.PersonalStateUpdate(AnalyticsWindowType.UpdateStateWindow, AnalyticsUpdateWelvaFenActionType.Update_By_State_Text);

				User.UserText						= m_MyWrittenStateEditText.Text;
				User.WasTextUpdated					= true;
				User.UserTextDate					= DateTime.Now;

				BaseResponse response 				= await m_ServiceAccessLayer.States.UpdateFullStateAsync(
					this.Activity,
					UserUtils.User.GetStateByBitsRequest(this.Activity));

				if (response.Status == BaseResponse.ResponseStatus.OK)
				{
					// Since we are updating the UI, update local Is manual updated flag.
					User.IsManualAvailabilityUpdated 	= false;

					if (m_MainActivity != null)
					{
						m_MainActivity.UpdateWelvaFenUI();	
						
						m_MainActivity.HideUpdateWelvaFenFragment();
					}
					
					// The edit text still holds the sent value here, since hiding the popup does
					// not clear it.
					Toast.MakeText(m_MainActivity, 
						m_MainActivity.Resources.GetString(Resource.String.TextSuccess) + " '" + m_MyWrittenStateEditText.Text + "'", 
						ToastLength.Short).Show();
				}
				else
				{
					Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.can_not_update_now), ToastLength.Short).Show();
				}

				m_MyWrittenStateEditText.ClearFocus();

				Logger.i(TAG, "SendWelvaFen Finished");
			}
			else
			{
				if (m_MainActivity != null)
				{
					m_MainActivity.HideUpdateWelvaFenFragment();
				}
			}
		}

		/// <summary>
		/// Called by the activity before it shows the popup, so the controls reflect User's current
		/// values rather than stale edits.
		/// </summary>
		public void FragmentToBeDisplayed()
		{
			Logger.i(TAG, "FragmentToBeDisplayed Started");

			LoadWelvaFen();

			Logger.i(TAG, "FragmentToBeDisplayed Finished");
		}

		/// <summary>
		/// FindFocus on the edit text returns itself or a focused descendant; the keyboard is
		/// hidden only when one of these has focus. Any exception, such as one from a null Activity
		/// after detaching, is swallowed so hiding can go on.
		/// </summary>
		public void FragmentToBeHidden()
		{
			Logger.i(TAG, "FragmentToBeHidden Started");

			try
			{
				if (m_MyWrittenStateEditText.FindFocus() != null)
				{
					InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
					imm.HideSoftInputFromWindow(m_MyWrittenStateEditText.FindFocus().WindowToken, 0);
				}
			}
			catch (Exception)
			{
			}

			Logger.i(TAG, "FragmentToBeHidden Finished");
		}

		/// <summary>
		/// CheckedRadioButtonId is -1 when no button is checked, and that falls through to NONE.
		/// </summary>
		public ManualAvailabilityStateEnum GetCurrentlySelectedAvailablility()
		{
			var newAvailability = m_ColorStateButtonsRadioGroup.CheckedRadioButtonId;
			if (newAvailability == Resource.Id.colorStateRadioButton_Green)
			{
				return ManualAvailabilityStateEnum.FREE;
			}
			else if (newAvailability == Resource.Id.colorStateRadioButton_Orange)
			{
				return ManualAvailabilityStateEnum.LIMITED;
			}
			else if (newAvailability == Resource.Id.colorStateRadioButton_Red)
			{
				return ManualAvailabilityStateEnum.BUSY;
			}
			else
			{
				return ManualAvailabilityStateEnum.NONE;
			} 
		}

		/// <summary>
		/// Mirrors GetCurrentlySelectedAvailablility for analytics; the two mappings must be kept
		/// in step when colours change.
		/// </summary>
		public AnalyticsUpdateWelvaFenActionType GetCurrentlySelectedAvailablilityAction()
		{
			var newAvailability = m_ColorStateButtonsRadioGroup.CheckedRadioButtonId;
			if (newAvailability == Resource.Id.colorStateRadioButton_Green)
			{
				return AnalyticsUpdateWelvaFenActionType.Update_By_Status_GREEN;
			}
			else if (newAvailability == Resource.Id.colorStateRadioButton_Orange)
			{
				return AnalyticsUpdateWelvaFenActionType.Update_By_Status_ORANGE;
			}
			else if (newAvailability == Resource.Id.colorStateRadioButton_Red)
			{
				return AnalyticsUpdateWelvaFenActionType.Update_By_Status_RED;
			}
			else
			{
				return AnalyticsUpdateWelvaFenActionType.Unknown;
			} 
		}

		/// <summary>
		/// Joins the success prefix with a phrase for the state. NONE leaves the phrase empty, so
		/// only the prefix and a trailing space are shown.
		/// </summary>
		void ShowToast_StateWasSet(ManualAvailabilityStateEnum userAvailability)
		{
			string myAvailableStateString = "";
			switch (userAvailability)
			{
			case ManualAvailabilityStateEnum.FREE:
				myAvailableStateString = m_MainActivity.Resources.GetString(Resource.String.YoureFree);
				break;
			case ManualAvailabilityStateEnum.LIMITED:
				myAvailableStateString = m_MainActivity.Resources.GetString(Resource.String.YoureOnlyMessage);
				break;
			case ManualAvailabilityStateEnum.BUSY:
				myAvailableStateString = m_MainActivity.Resources.GetString(Resource.String.YoureBusy);
				break;
			}
			
			Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.AvailabilitySuccess) + " " + myAvailableStateString, ToastLength.Short).Show();
		}
	}
}
