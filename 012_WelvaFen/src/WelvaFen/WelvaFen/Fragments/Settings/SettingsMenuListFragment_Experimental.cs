/*
 * Builds the experimental settings page, a list of developer actions. It lets the user choose the
 * backend server, force a new GCM code request, toggle several display and logging preferences,
 * and unregister. Labels are fixed when CreateMenuItems runs, based on the current preference
 * values. Each toggle lambda captures its local flag, flips it and saves it. Changes that affect
 * the rest of the app start a new MainActivity of the same class and finish the current one. The
 * toast and log toggles instead call RefreshSettingsMenuItems, which rebuilds the list from the
 * stored values. The title bar shows the experimental caption and hides the version text.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Registration;
using WelvaFen.Logics.Syncronization;
using WelvaFen.Logics.MyProfile;
using WelvaFen.Logics.Contacts;
using WelvaFen.UI;

namespace WelvaFen.Fragments.Settings
{
	public class SettingsMenuListFragment_Experimental : SettingsMenuListFragment_Base
	{
		/* ----- Fields ----- */
		
		private const string TAG = "SettingsMenuListFragment_Experimental";
		
		
		/* ----- Constructors ----- */
		
		public SettingsMenuListFragment_Experimental() : base() // containing activity must implement iInterface
		{
		}
		
		public SettingsMenuListFragment_Experimental(MainActivity mainActivity) : base(mainActivity)
		{
		}
		
		
		
		/* ----- Methods ----- */

		public override void OnPause()
		{
			Logger.i(TAG, "OnPause Started");
			
			base.OnPause();
			
			m_MainActivity.FragmentManager.PopBackStack(this.Class.Name, PopBackStackFlags.Inclusive);
			
			Logger.i(TAG, "OnPause Finished");
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The base builds the list and title layout first, so the title views looked up below
			// already exist.
			View view = base.OnCreateView (inflater, container, savedInstanceState);

			TextView leftPartTextView = view.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
			// Reads the fragment's Resources, which needs the fragment to be attached to its
			// activity at this point.
			leftPartTextView.Text = Resources.GetString(Resource.String.experimental);
			leftPartTextView.Visibility = ViewStates.Visible;

			TextView versionTextView = view.FindViewById<TextView>(Resource.Id.appVersionTextView);
			versionTextView.Visibility = ViewStates.Gone;

			return view;
		}

		protected override List<SettingsMenuListItem> CreateMenuItems()
		{
			List<SettingsMenuListItem> items = new List<SettingsMenuListItem>();

			SettingsMenuListItem selectServerItem = new SettingsMenuListItem();
			selectServerItem.text = "Select Server";
			selectServerItem.clickFunction = (object sender, EventArgs arge) =>
			{
				// The order of these labels defines the positions 0 to 3 that both switches below
				// map to the four server addresses.
				string[] items_selectServerTextArray = new string[] {
					"Production",
					"Stage",
					"Dev",
					"Test",
				};
				// Stays -1, meaning no option is pre-checked, when the stored address matches none
				// of the four known ones.
				int checkedItem = -1;
				string serverAddress = InitSettings.getInstance (m_MainActivity).GetServerAddress();
				switch(serverAddress)
				{
					case "https://www.api.example/api":
						checkedItem = 0;
						break;
					case "https://stage.api.example/api":
						checkedItem = 1;
						break;
					case "https://dev.api.example/api":
						checkedItem = 2;
						break;
					case "https://test.api.example/api":
						checkedItem = 3;
						break;
				}
				Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(m_MainActivity);
				// Declared before the click delegate so the delegate can capture it; Create
				// assigns it before the dialog can be shown or clicked.
				Android.App.AlertDialog alertDialog = null;
				builder.SetTitle("Select Server");
				builder.SetSingleChoiceItems(items_selectServerTextArray, checkedItem, (EventHandler<Android.Content.DialogClickEventArgs>)delegate (object selectServerSender, Android.Content.DialogClickEventArgs selectServerArgs) {
					//Which is the position.
					int i = selectServerArgs.Which;
					// Example: tapping Stage gives Which 1, which stores the stage address, renews
					// the server and then restarts the activity.
					if(i != -1)
					{
						switch(i)
						{
							case 0: // production
								InitSettings.getInstance(m_MainActivity).SetServerAddressToWhichTheAppMoved("https://www.api.example/api");
								ApplicationLogics.RenewServer();
								break;
							case 1: // stage
								InitSettings.getInstance(m_MainActivity).SetServerAddressToWhichTheAppMoved("https://stage.api.example/api");
								ApplicationLogics.RenewServer();
								break;
							case 2: // dev
								InitSettings.getInstance(m_MainActivity).SetServerAddressToWhichTheAppMoved("https://dev.api.example/api");
								ApplicationLogics.RenewServer();
								break;
							case 3: // test
								InitSettings.getInstance(m_MainActivity).SetServerAddressToWhichTheAppMoved("https://test.api.example/api");
								ApplicationLogics.RenewServer();
								break;
						}
						Intent intent = new Intent();
						intent.SetClass(m_MainActivity, m_MainActivity.Class);
						m_MainActivity.StartActivity(intent);
						m_MainActivity.Finish();
					} // end of if(i != -1)
					// Dismisses the dialog on every click, including after the activity has been
					// told to finish.
					alertDialog.Dismiss ();
				});
				alertDialog = builder.Create (); 
				alertDialog.Show ();
			};
			items.Add(selectServerItem);
			
			SettingsMenuListItem requestGoogleCodeItem = new SettingsMenuListItem();
			requestGoogleCodeItem.text = "Request Google Code";
			requestGoogleCodeItem.clickFunction = (object sender, EventArgs arge) =>
			{
				Logger.i(TAG, "RefreshGcmCode Started");

				// The forced request reports back through the callback class below, which shows
				// its success flag as a True or False toast.
				GCMNotificationsLogics.RefreshGcmCode_Force_WithAnswer(m_MainActivity,
					new AcquireGCMCodeFromGoogleComponent_OperationCallbackImplementation(m_MainActivity));

				Logger.i(TAG, "RefreshGcmCode Finished");
			};
			items.Add(requestGoogleCodeItem);
			
			SettingsMenuListItem showTimesContactedItem = new SettingsMenuListItem();
			// This local is both the source of the label and the value flipped on click; it is not
			// re-read from preferences before flipping.
			bool showTimesContactedNumbers = WelvaFenSharedPreferences.GetShowTimesContactedNumbers ();
			if(showTimesContactedNumbers)
			{
				showTimesContactedItem.text = "Hide 'Times Contacted'";
			}
			else
			{
				showTimesContactedItem.text = "Show 'Times Contacted'";
			}
			showTimesContactedItem.clickFunction = (object sender, EventArgs arge) =>
			{
				// Example: a stored false gives the Show label; a click flips the local to true
				// and saves it, and the restarted activity builds this list again with the Hide
				// label.
				showTimesContactedNumbers = !showTimesContactedNumbers;
				WelvaFenSharedPreferences.SetShowTimesContactedNumbers(showTimesContactedNumbers);

				// Starting a new MainActivity and finishing this one rebuilds the whole UI with
				// the saved value, not just this list.
				Intent intent = new Intent();
				intent.SetClass(m_MainActivity, m_MainActivity.Class);
				m_MainActivity.StartActivity(intent);
				m_MainActivity.Finish();
			};
			items.Add(showTimesContactedItem);
			
			SettingsMenuListItem showAppleDevicesAutomaticStatesItem = new SettingsMenuListItem();
			bool isShowAppleDevicesAutomaticStatesEnabled = WelvaFenSharedPreferences.GetIsShowAppleDevicesAutomaticStatesEnabled ();
			if(isShowAppleDevicesAutomaticStatesEnabled)
			{
				showAppleDevicesAutomaticStatesItem.text = "Hide Apple Automatic States";
			}
			else
			{
				showAppleDevicesAutomaticStatesItem.text = "Show Apple Automatic States";
			}
			showAppleDevicesAutomaticStatesItem.clickFunction = (object sender, System.EventArgs args) =>
			{
				isShowAppleDevicesAutomaticStatesEnabled = !isShowAppleDevicesAutomaticStatesEnabled;
				WelvaFenSharedPreferences.SetIsShowAppleDevicesAutomaticStates(isShowAppleDevicesAutomaticStatesEnabled);

				Intent intent = new Intent();
				intent.SetClass(m_MainActivity, m_MainActivity.Class);
				m_MainActivity.StartActivity(intent);
				m_MainActivity.Finish();
			};
			items.Add(showAppleDevicesAutomaticStatesItem);
			
			SettingsMenuListItem toggleContactUpdateToastItem = new SettingsMenuListItem();
			bool displayToastWhenContactUpdateReceived = WelvaFenSharedPreferences.GetIsDisplayToastWhenContactUpdateReceivedEnabled ();
			if(displayToastWhenContactUpdateReceived)
			{
				toggleContactUpdateToastItem.text = "Stop Showing Contact Updated Toast";
			}
			else
			{
				toggleContactUpdateToastItem.text = "Start Showing Contact Updated Toast";
			}
			toggleContactUpdateToastItem.clickFunction = (object sender, EventArgs arge) =>
			{
				displayToastWhenContactUpdateReceived = !displayToastWhenContactUpdateReceived;
				WelvaFenSharedPreferences.SetIsDisplayToastWhenContactUpdateReceivedEnabled(displayToastWhenContactUpdateReceived);

				// There is no restart here: rebuilding the list re-reads the saved flag and swaps
				// the label.
				RefreshSettingsMenuItems();
			};
			items.Add(toggleContactUpdateToastItem);
			
			SettingsMenuListItem toggleLogsItem = new SettingsMenuListItem();
			bool isLogEnabled = WelvaFenSharedPreferences.GetIsLogEnabled ();
			if(isLogEnabled)
			{
				toggleLogsItem.text = "Disable Logs";
			}
			else
			{
				toggleLogsItem.text = "Enable Logs";
			}
			toggleLogsItem.clickFunction = (object sender, EventArgs args) =>
			{
				isLogEnabled = !isLogEnabled;
				WelvaFenSharedPreferences.SetIsLogEnabled(isLogEnabled);
				// The logger is switched at once as well as saved, so logging changes without a
				// restart.
				ELogger.SetEnable(isLogEnabled);

				RefreshSettingsMenuItems();
			};
			items.Add(toggleLogsItem);
			
			SettingsMenuListItem unregisterItem = new SettingsMenuListItem();
			unregisterItem.text = "Unregister";
			unregisterItem.clickFunction = (object sender, EventArgs args) =>
			{
				// The widget notification service is told to stop, via the view extra, before the
				// registration state is cleared.
				Intent intent = new Intent(m_MainActivity, GlobalLogics.s_WidgetNotificationServiceType);
				intent.PutExtra("view", "stop");
				m_MainActivity.StartService(intent);

				// Clears the registered flag, the saved registration step, the phone number, the
				// last SMS result and the theme, then the sync service state and all stored phone
				// numbers, before the activity is restarted.
				UserUtils.SaveRegistered(false);
				WelvaFenSharedPreferences.SetRegistrationLastDisplayedScreenNumber(0);
				WelvaFenSharedPreferences.SetRegistrationGotValidVerificationCode(false);
				WelvaFenSharedPreferences.SetRegistrationLastInsertedPhoneNumber("");
				WelvaFenSharedPreferences.SetRegistrationLastRequestVerificationSMSResult(WelvaFenSharedPreferences.RequestVerificationCodeSMSResult.None);
				WelvaFenSharedPreferences.SetCurrentTheme("");

				SharedPrefsManager.SavePrefs(SyncContacts_Registration_IntentService.ServiceState, "");
				PhoneNumbersLogics.DeleteAll();

				//Open the registration screen
				Intent newIntent = new Intent();
				newIntent.SetClass(m_MainActivity, m_MainActivity.Class);
				m_MainActivity.StartActivity(newIntent);
				m_MainActivity.Finish();
			};
			items.Add(unregisterItem);
			
			return items;
		}
		
		
		/// <summary>
		/// Receives the result of the forced GCM code request and keeps the activity so the toast
		/// can be posted on that activity's UI thread.
		/// </summary>
		private class AcquireGCMCodeFromGoogleComponent_OperationCallbackImplementation : GCMNotificationsLogics.IOperationResultCallback
		{
			private Activity m_Activity;
			public AcquireGCMCodeFromGoogleComponent_OperationCallbackImplementation(Activity activity)
			{
				m_Activity = activity;
			}

			#region IOperationResultCallback implementation
			public void OperationFinished (bool succeeded)
			{
				// The toast is posted through RunOnUiThread so it is shown on the UI thread
				// whichever thread reports the result.
				m_Activity.RunOnUiThread (() => {
					Toast.MakeText(m_Activity, succeeded.ToString() , ToastLength.Short).Show();
				});
			}
			#endregion
		}
	}
}
