/*
 * Shows one contact's details screen: a header with avatar, state indicators and action-bar
 * buttons sits above a list of calls, crunches and contact details. OnCreateView finds every view,
 * then calls LoadDetails, which picks the header panels from the contact's state on the UI thread
 * and loads the history on a thread-pool thread before giving the adapter to the list. Blocking,
 * crunching and inviting are asynchronous: small nested callback classes forward each result to a
 * fragment method, which moves to the UI thread with RunOnUiThread. The overflow menu is built on
 * every click, and it can be shown only after a block-status reply arrives, so the menu, its
 * progress dialog and m_IsBlocked are shared between the click handler and the reply handler.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;

using SharedCommuncationObjects;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Text.Method;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Support.V4.Content;
using Android.Views.InputMethods;

using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.Crunches;
using WelvaFen.Logics.InviteFriends;
using WelvaFen.Logics.MyProfile;
using WelvaFen.Logics.Privacy;
using WelvaFen.Logics.Syncronization;
using WelvaFen.Logics.ConnectionsWithContacts;

using WelvaFen.UI;

using Environment = Android.OS.Environment;
using Uri = Android.Net.Uri;

namespace WelvaFen
{
	/// <summary>
	/// Implements IMenuItemOnMenuItemClickListener so that it receives clicks on the overflow menu
	/// items it adds in menuImageView_Click.
	/// </summary>
	public class ContactDetailsFragment : BaseContactDetailsFragment, IMenuItemOnMenuItemClickListener
	{
		#region Private properties

		private const String TAG = "ContactDetailsFragment";
		/// <summary>
		/// Set to true at the end of OnCreateView. LoadDetails returns early while it is false,
		/// because it uses view fields that are only assigned there and ReloadDetails_IfRelevant
		/// can call it at any time.
		/// </summary>
		private bool m_IsFinishedCreate;
		/// <summary>
		/// Last known block state. ReceivedIsNumberBlockedStatus sets it from the server reply, and
		/// OnMenuItemClick flips it before sending the request, so after a click it holds the state
		/// being requested.
		/// </summary>
		private bool m_IsBlocked;
		/// <summary>
		/// The contact shown. It is null when a constructor without a contact was used, which
		/// OnCreateView checks first.
		/// </summary>
		private Contact m_Contact;
        private View m_View;
		private View m_InCallAnimation;

		private ImageView m_CrunchImageView;
		private ImageView m_DeviceIsOffImageView;
		private TextView m_ContactNameTextView;
		private TextView m_ContactFirstLetterTextView;

		private ImageView m_RightTitleOperation3ImageView;

		private LinearLayout m_ContactWrittenStateLinearLayout;
		private TextView m_ContactWrittenStateTextView;
		private TextView m_ContactUpdateTimeTextView;
		private TextView m_ContactNoConnectionTextView;

		private LinearLayout m_SoundMuteOrVibrateAreaLinearLayout;
		private ImageView m_SoundMuteOrVibrateImageView;
		private TextView m_SoundMuteOrVibrateTextView;

		private LinearLayout m_BatteryChargingOrLowAreaLinearLayout;		
		private ImageView m_ChargingOrBatteryLowImageView;
		private TextView m_BatteryChargingOrLowTextView;

		private LinearLayout m_TimeZoneAreaLinearLayout;
		private TextView m_TimeZoneTextView;

		private ImageView m_ColorStateImageView;

		private LinearLayout m_PopupIsLoading;
		private LinearLayout m_DeviceIsInCallLinearLayout;
		private LinearLayout m_DeviceIsOffLinearLayout;
		private LinearLayout m_DeviceStateAndIconsLinearLayout;
		private LinearLayout m_InviteToWelvaFenLinearLayout;
		/// <summary>
		/// Invite button, hidden on its own when the number is not mobile so that the invite panel
		/// shows without this action.
		/// </summary>
		private LinearLayout inviteFriendToWelvaFenLinearLayout;
		private LinearLayout m_BottomPartLayout;

		private ImageView m_ContactDeviceIsAppleImageView;

		private ImageView topPartShadowIcons;
		private ImageView topPartShadowInCall;
		private ImageView topPartShadowOff;

		private ListView m_ContactDetailsCallsAndCrunchesListView;

		/// <summary>
		/// Replaced by a new adapter on every LoadDetails run. SetContactBlockedNotblocked also
		/// notifies it.
		/// </summary>
		private ContactDetailsCallsAndCrunchesAdapter m_ContactDetailsCallsAndCrunchesAdapter;
		/// <summary>
		/// Adapter of the list passed in by the caller. UpdateUiChanges notifies it and skips it
		/// when null.
		/// </summary>
		private BaseAdapter m_ListAdapterToUpdateOnCrunch;

		private LayoutInflater m_LayoutInflater;
		
		/// <summary>
		/// The popup, its menu and the progress dialog are kept in fields because
		/// ReceivedIsNumberBlockedStatus shows the popup later, on another call.
		/// </summary>
		private PopupMenu m_ContactDetailsPopupMenu;
		private IMenu m_Menu;
		private ProgressDialog m_WaitingForMenuProgressDialog;

		/// <summary>
		/// Cleared in OnResume and set by the star click. OnPause refreshes the contacts list only
		/// when it is true.
		/// </summary>
		private bool m_DidChangeStarStatus;

		#endregion

		#region C'tors
		/// <summary>
		/// The framework recreates fragments through this constructor. m_Contact then stays null,
		/// and OnCreateView handles that case.
		/// </summary>
		public ContactDetailsFragment()
		{

		}

		/// <summary>
		/// Stores the activity in the inherited m_MainActivity field, which almost every method
		/// here uses for resources, threads and actions.
		/// </summary>
		public ContactDetailsFragment(MainActivity mainActivity)
		{
			Logger.i(TAG, "C'tor 1 Started");

			m_MainActivity = mainActivity;

			Logger.i(TAG, "C'tor 1 Finished");
		}

		/// <summary>
		/// Chains to the activity constructor. listAdapter may be null, and UpdateUiChanges allows
		/// for that.
		/// </summary>
		public ContactDetailsFragment(MainActivity mainActivity, Contact currentContact, BaseAdapter listAdapter) : this(mainActivity)
		{
			Logger.i(TAG, "C'tor 2 Started");

			m_Contact = currentContact;
			m_ListAdapterToUpdateOnCrunch = listAdapter;

			Logger.i(TAG, "C'tor 2 Finished");
		}

		#endregion

		#region LifeCycle

		/// <summary>
		/// Builds the list with the top part as its header, finds and presets every header view,
		/// marks creation finished and fills the screen through LoadDetails.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			Logger.i(TAG, "OnCreateView Started");

			base.OnCreateView(inflater, container, savedInstanceState);

			// Nothing can be shown without a contact, so it restarts MainActivity, finishes the
			// current one and returns no view.
			if (m_Contact == null)
			{
				m_MainActivity.StartActivity(typeof(MainActivity));
				m_MainActivity.Finish();
				return null;
			}

			// Fills NormalizedPhoneNum from the lookup key when it is missing, because block
			// status, crunches and ReloadDetails_IfRelevant all match on it.
			if (string.IsNullOrEmpty(m_Contact.NormalizedPhoneNum))
			{
				AndroidContacts.GetContactsPhoneNumberByLookupKey(m_MainActivity, m_Contact);
			}

			int resId = Resource.Layout.contact_details;

            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            m_View = inflater.Inflate(resId, container, false);

			m_View.SetBackgroundColor(Color.White);

			Analytics_Fragments_Base.Track_Page(AnalyticsWindowType.ContactDetails);

			m_LayoutInflater = inflater;

			m_ContactDetailsCallsAndCrunchesListView = m_View.FindViewById<ListView>(Resource.Id.lvContactDetailsCalls);

			// The top part is inflated against the list without being attached, so it gets list
			// layout parameters. It is then added as a non-selectable header, which makes it
			// scroll with the history.
			ViewGroup listViewHeaderViewGroup = (ViewGroup)inflater.Inflate(Resource.Layout.contact_details_top_part, m_ContactDetailsCallsAndCrunchesListView, false);
			m_ContactDetailsCallsAndCrunchesListView.AddHeaderView(listViewHeaderViewGroup, null, false);

			// Must follow the header inflation, because InitActionBar searches the header and
			// reads m_Contact.Starred.
			InitActionBar(listViewHeaderViewGroup);

			m_BottomPartLayout = listViewHeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.bottom_part_layout);

			m_ContactNameTextView = listViewHeaderViewGroup.FindViewById<TextView>(Resource.Id.contact_name_text_view);
			m_ContactNoConnectionTextView = listViewHeaderViewGroup.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView);
			m_ContactDeviceIsAppleImageView = listViewHeaderViewGroup.FindViewById<ImageView>(Resource.Id.contact_device_is_apple_image_view);

			m_PopupIsLoading = listViewHeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.popupLoadingLinearLayout);
			// These panels start hidden. LoadDetails reveals the ones that match the contact's
			// state.
			m_PopupIsLoading.Visibility = ViewStates.Gone;

			m_DeviceIsOffLinearLayout = listViewHeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.deviceIsOffLinearLayout);
			m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

			m_DeviceIsInCallLinearLayout = listViewHeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.deviceIsInCallLinearLayout);
			m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;

			m_DeviceStateAndIconsLinearLayout = listViewHeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.deviceStateAndIconsLinearLayout);
			m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;

			m_InviteToWelvaFenLinearLayout = listViewHeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.popupInviteToWelvaFenLinearLayout);
			m_InviteToWelvaFenLinearLayout.Visibility = ViewStates.Gone;

			m_BatteryChargingOrLowAreaLinearLayout = listViewHeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.battery_charging_or_low_area_linear_layout);
			m_ChargingOrBatteryLowImageView = listViewHeaderViewGroup.FindViewById<ImageView>(Resource.Id.battery_charging_or_low_image_view);
			m_BatteryChargingOrLowTextView = listViewHeaderViewGroup.FindViewById<TextView>(Resource.Id.battery_charging_or_low_text_view);

			m_SoundMuteOrVibrateAreaLinearLayout = listViewHeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.sound_mute_or_vibrate_area_linear_layout);
			m_SoundMuteOrVibrateImageView = listViewHeaderViewGroup.FindViewById<ImageView>(Resource.Id.sound_mute_or_vibrate_image_view);
			m_SoundMuteOrVibrateTextView = listViewHeaderViewGroup.FindViewById<TextView>(Resource.Id.sound_mute_or_vibrate_text_view);

			CircleImageView circleImageView = listViewHeaderViewGroup.FindViewById<CircleImageView>(Resource.Id.contact_avatar_image_view);
			circleImageView.SetBorderColor((int)Color.White);

			m_ContactFirstLetterTextView = listViewHeaderViewGroup.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
			
			// Draws the avatar, or the first letter in the given text colour.
			Icons.SetContactAvatar(m_MainActivity, circleImageView, m_ContactFirstLetterTextView, m_Contact, "#ffffff", false);
			m_View.FindViewById<ViewGroup>(Resource.Id.whole_screen_relative_layout).Click += rlWholePage_Click;

			m_ColorStateImageView = listViewHeaderViewGroup.FindViewById<ImageView>(Resource.Id.color_state_image_view);

			m_ContactWrittenStateLinearLayout = listViewHeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.contactWrittenStateLinearLayout);
			m_ContactWrittenStateTextView = listViewHeaderViewGroup.FindViewById<TextView>(Resource.Id.contactWrittenStateTextView);
			m_ContactUpdateTimeTextView = listViewHeaderViewGroup.FindViewById<TextView>(Resource.Id.contactUpdateTimeTextView);

			m_TimeZoneAreaLinearLayout = listViewHeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.timezone_area_linear_layout);
			m_TimeZoneTextView = listViewHeaderViewGroup.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView);

			m_CrunchImageView = listViewHeaderViewGroup.FindViewById<ImageView>(Resource.Id.ivCrunch);
			
			Icons.SetCrunchIcon(m_MainActivity, m_Contact, m_CrunchImageView);

			m_CrunchImageView.Click += ivCrunch_Click;
			// The crunch icon starts visible only for a contact that is not available. LoadDetails
			// shows it again for a contact that is in a call or has the phone shut down.
			m_CrunchImageView.Visibility = m_Contact.IsAvailable ? ViewStates.Gone : ViewStates.Visible;

			m_DeviceIsOffImageView = listViewHeaderViewGroup.FindViewById<ImageView>(Resource.Id.offImage);
			m_InCallAnimation = listViewHeaderViewGroup.FindViewById<View>(Resource.Id.inCallAnimation);

			inviteFriendToWelvaFenLinearLayout = listViewHeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.btn_invite_friend_linear_layout);
			inviteFriendToWelvaFenLinearLayout.Click += inviteIcon_Click;

			topPartShadowIcons = listViewHeaderViewGroup.FindViewById<ImageView>(Resource.Id.contact_details_state_and_icons_top_part_shadow_2);
			topPartShadowInCall = listViewHeaderViewGroup.FindViewById<ImageView>(Resource.Id.contact_details_device_in_call_top_part_shadow_2);
			topPartShadowOff = listViewHeaderViewGroup.FindViewById<ImageView>(Resource.Id.contact_details_device_off_top_part_shadow_2);
			topPartShadowIcons.Visibility = ViewStates.Visible;
			topPartShadowInCall.Visibility = ViewStates.Visible;
			topPartShadowOff.Visibility = ViewStates.Visible;

			// Set just before LoadDetails so that its readiness guard passes.
			m_IsFinishedCreate = true;
			
			LoadDetails();

			Logger.i(TAG, "OnCreateView Finished");

			return m_View;
		}

		public override void OnResume()
		{
			Logger.i(TAG, "OnResume Started");

			base.OnResume();

			// A new visit starts with no star change, so OnPause refreshes only after a toggle in
			// this visit.
			m_DidChangeStarStatus = false;

			Logger.i(TAG, "OnResume Finished");
		}

		public override void OnPause()
		{
			Logger.i(TAG, "OnPause Started");

			base.OnPause();

			//Removes details fragment, returns to Contacts if needed
			m_MainActivity.FragmentManager.PopBackStack(this.Class.Name, PopBackStackFlags.Inclusive);

			// The star change affects the contact lists, so they are refreshed once this screen is
			// left.
			if (m_DidChangeStarStatus)
			{
				m_MainActivity.RefreshCurrentFragmentContacts();
			}

			Logger.i(TAG, "OnPause Finished");
		}

		#endregion

		#region Actionbar UI

		/// <summary>
		/// Sizes the header's top area and sets up the transparent title bar and its back, star,
		/// edit and menu buttons.
		/// </summary>
		private void InitActionBar(ViewGroup listView_HeaderViewGroup)
		{
			Logger.i(TAG, "InitActionBar Started");
			// The top area takes 44% of the screen height, truncated. A 1920 px screen gives 844
			// px (844.8 cut to 844).
			int topPartHeight = (int)(Resources.DisplayMetrics.HeightPixels  * 0.44);
			listView_HeaderViewGroup.FindViewById<ViewGroup>(Resource.Id.top_part_external_relative_layout).LayoutParameters.Height = topPartHeight;

			// The title bar is made transparent and its shadow hidden so the wallpaper shows
			// through.
			listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.screensTitleActionBarLinearView).SetBackgroundColor(Color.Transparent);
			listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.action_bar_shadow_linear_layout).Visibility = ViewStates.Gone;
			listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.contact_details_wallpaper).SetBackgroundResource(Resource.Drawable.contact_details_wallpaper2);

			//add back button functionality
			this.m_BackImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
			// Most title views are null-checked and skipped when missing. The menu button found
			// below is used without a check.
			if (m_BackImageView != null)
			{
				m_BackImageView.Click += back_Click;
			}

			TextView leftTitlePartTextView = listView_HeaderViewGroup.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
			if (leftTitlePartTextView != null)
			{
				leftTitlePartTextView.Visibility = ViewStates.Gone;
			}

			TextView rightTitlePartTextView = listView_HeaderViewGroup.FindViewById<TextView>(Resource.Id.rightTitlePartTextView);
			if (rightTitlePartTextView != null)
			{
				rightTitlePartTextView.Visibility = ViewStates.Gone;
			}

			this.m_RightTitleOperation3ImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.rightTitleOperation3ImageView);
			if (m_RightTitleOperation3ImageView != null)
			{
				m_RightTitleOperation3ImageView.Click += m_IsFavoriteImageView_Click;

				Drawable starBackgroundDrawable = null;

				// The star icon is resolved from a theme attribute, chosen by the current Starred
				// value.
				if(m_Contact.Starred)
				{
					starBackgroundDrawable = ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconStarSet);
				}
				else
				{
					starBackgroundDrawable = ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconStarUnset);
				}

				m_RightTitleOperation3ImageView.SetImageDrawable(starBackgroundDrawable);
				// The star shows only for Id 0 or above. The favourite click sends Id as a string,
				// so Id -1 hides the button.
				m_RightTitleOperation3ImageView.Visibility = m_Contact.Id > -1 ? ViewStates.Visible : ViewStates.Gone;
			}

			ImageView rightTitleOperation4ImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.rightTitleOperation4ImageView);
			if (rightTitleOperation4ImageView != null)
			{
				rightTitleOperation4ImageView.SetImageDrawable(ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconEdit));
				rightTitleOperation4ImageView.Click += editContactImageView_Click;
				rightTitleOperation4ImageView.Visibility = ViewStates.Visible;
			}

			ImageView rightTitleOperation5ImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.rightTitleOperation5ImageView);
			rightTitleOperation5ImageView.Visibility = ViewStates.Visible;
			rightTitleOperation5ImageView.SetImageResource(Resource.Drawable.action_bar_operation_options_menu_material);
			rightTitleOperation5ImageView.Click += menuImageView_Click;

			Logger.i(TAG, "InitActionBar Finished");
		}

		#endregion

		#region Overflow Menu

		/// <summary>
		/// Builds a fresh popup on every click. Each item uses its string resource id both as item
		/// id and as title, which is what OnMenuItemClick compares ItemId against.
		/// </summary>
		private void menuImageView_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "ivPopupMenu_Click Started");

			m_ContactDetailsPopupMenu = new PopupMenu(m_MainActivity, (View)sender);

			m_Menu = m_ContactDetailsPopupMenu.Menu;

			m_Menu.Add(0, Resource.String.contact_details_menu_edit_contact, 0, Resource.String.contact_details_menu_edit_contact).SetOnMenuItemClickListener(this);
			m_Menu.Add(0, Resource.String.contact_details_menu_block_contact, 0, Resource.String.contact_details_menu_block_contact).SetOnMenuItemClickListener(this);
			m_Menu.Add(0, Resource.String.contact_details_menu_delete_contact, 0, Resource.String.contact_details_menu_delete_contact).SetOnMenuItemClickListener(this);

			// Blocking is offered only for a contact with IsInWelvaFen set while the device is
			// online. Otherwise the block item is hidden and the menu opens at once.
			if (!m_Contact.IsInWelvaFen || !DeviceUtils.IsConnectedToInternet(m_MainActivity))
			{
				m_Menu.FindItem(Resource.String.contact_details_menu_block_contact).SetVisible(false);
				m_ContactDetailsPopupMenu.Show();
			}
			else
			{
				// The menu is not shown on this path. A progress dialog stays up until
				// ReceivedIsNumberBlockedStatus shows the popup.
				m_WaitingForMenuProgressDialog = new ProgressDialog(m_MainActivity);
				m_WaitingForMenuProgressDialog.SetMessage(m_MainActivity.GetString(Resource.String.contact_details_preparing_menu));
				m_WaitingForMenuProgressDialog.Show();

				// The callback is registered on the shared instance before the request is sent, so
				// the reply comes back to this fragment.
				BlackListLogics.GetInstance(m_MainActivity).SetBlackListOperationsCallback(new BlackListOperationsCallback(this));
				BlackListLogics.GetInstance(m_MainActivity).GetIsContactBlocked(m_MainActivity, m_Contact.NormalizedPhoneNum);
			}

			Logger.i(TAG, "ivPopupMenu_Click Finished");
		}

		/// <summary>
		/// Forwards blacklist results to the fragment. Block and unblock results both go to
		/// SetContactBlockedNotblocked, with the isBlocked flag telling them apart.
		/// </summary>
		public class BlackListOperationsCallback : IBlackListOperations
		{
			private ContactDetailsFragment m_ContactDetailsFragment;

			public BlackListOperationsCallback(ContactDetailsFragment contactDetailsFragment)
			{
				m_ContactDetailsFragment = contactDetailsFragment;
			}
			public void BlockContactFinished(String phoneNumber, String name, bool successed)
			{
				this.m_ContactDetailsFragment.SetContactBlockedNotblocked(phoneNumber, name, true, successed);
			}

			public void UnBlockContactFinished(String phoneNumber, String name, bool successed)
			{
				this.m_ContactDetailsFragment.SetContactBlockedNotblocked(phoneNumber, name, false, successed);
			}

			public void ReceivedIsNumberBlockedStatus(String phoneNumber, PhoneNumberBlockStatus contactBlockStatus)
			{
				m_ContactDetailsFragment.ReceivedIsNumberBlockedStatus(phoneNumber, contactBlockStatus);
			}

			/// <summary>
			/// This screen does not use the full blocked list, so the reply is ignored.
			/// </summary>
			public void ReceivedBlockedNumbersList(HashSet<String> blockedList, bool successed)
			{
				
			}
		}

		/// <summary>
		/// Updates the block item's title from the server status and then opens the popup prepared
		/// in menuImageView_Click.
		/// </summary>
		private void ReceivedIsNumberBlockedStatus(String phoneNumber, PhoneNumberBlockStatus contactBlockStatus)
		{
			Logger.i(TAG, "ReceivedIsNumberBlockedStatus Started");

			// Only a reply for this contact's normalized number may change this menu.
			if (!phoneNumber.Equals(m_Contact.NormalizedPhoneNum))
			{
				Logger.i(TAG, "ReceivedIsNumberBlockedStatus Finished - not relevant number");
				return;
			}

			// Runs on the UI thread because it changes the menu, the dialog and the popup.
			m_MainActivity.RunOnUiThread(() =>
			{
				IMenuItem blockContactMenuItem = m_Menu.FindItem(Resource.String.contact_details_menu_block_contact);

				// A NotValid status hides the block item and returns from the lambda at this
				// point.
				if (contactBlockStatus == PhoneNumberBlockStatus.NotValid)
				{
					blockContactMenuItem.SetVisible(false);
					Logger.i(TAG, "ReceivedIsNumberBlockedStatus Finished - didnt get relevant data");

					return;
				}

				// Only Blocked counts as blocked. Any other valid status leaves the item reading
				// "block".
				m_IsBlocked = contactBlockStatus == PhoneNumberBlockStatus.Blocked;

				String menuTitle = m_IsBlocked ? m_MainActivity.GetString(Resource.String.contact_details_menu_unblock_contact) :
					m_MainActivity.GetString(Resource.String.contact_details_menu_block_contact);

				blockContactMenuItem.SetTitle(menuTitle);

				m_WaitingForMenuProgressDialog.Hide();
				m_ContactDetailsPopupMenu.Show();

				Logger.i(TAG, "ReceivedIsNumberBlockedStatus Finished");
			});
		}

		/// <summary>
		/// Explicit interface implementation. The three ids are tested one after another, and it
		/// returns true so the click counts as handled.
		/// </summary>
		bool IMenuItemOnMenuItemClickListener.OnMenuItemClick(IMenuItem item)
		{
			Logger.i(TAG, "OnMenuItemClick Started");

			if (item.ItemId == Resource.String.contact_details_menu_edit_contact)
			{
				MoreActions.ActionViewContact(m_MainActivity, m_Contact);

				// Analytics
				Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.OpenedNumberInAndroidContactApp, null,
					AnalyticsWindowType.ContactDetails);
			}
			if (item.ItemId == Resource.String.contact_details_menu_block_contact)
			{
				String phoneNumber = this.m_Contact.NormalizedPhoneNum;
				String name = this.m_Contact.DisplayName;
				// Flipping first makes m_IsBlocked the requested state. For example, a status of
				// Blocked sets it true, the menu reads "unblock", and a click flips it to false
				// and sends an unblock request. The outcome arrives through
				// BlackListOperationsCallback.
				m_IsBlocked = !m_IsBlocked;

				BlackListLogics.GetInstance(m_MainActivity).SetContactBlockedUnBlocked(m_MainActivity, phoneNumber, name, m_IsBlocked);
			}
			if (item.ItemId == Resource.String.contact_details_menu_delete_contact)
			{
				AlertDialog.Builder alert = new AlertDialog.Builder(m_MainActivity);
				alert.SetTitle(Resource.String.contact_delete_alert_title);
				String msg = m_MainActivity.GetString(Resource.String.contact_delete_alert_message);
				// The display name is formatted into the localized confirmation text.
				msg = string.Format(msg, this.m_Contact.DisplayName.ToString());
				alert.SetMessage(msg);
				// Add the buttons
				alert.SetNegativeButton(Resource.String.contact_delete_alert_cancel, NegativeDeleteContact_Click);
				alert.SetPositiveButton(Resource.String.contact_delete_alert_ok, PositiveDeleteContact_Click);
				alert.Show();
			}

			Logger.i(TAG, "OnMenuItemClick Finished");

			return true;
		}

		/// <summary>
		/// Closes the confirmation dialog without deleting anything.
		/// </summary>
		private void NegativeDeleteContact_Click(object sender, EventArgs e)
		{
			
			Logger.i(TAG, "NegativeDeleteContact_Click Started");

			((Dialog)sender).Cancel();

			Logger.i(TAG, "NegativeDeleteContact_Click Finished");
		}

		/// <summary>
		/// Deletes the contact from the address book through its lookup-key URI, leaves this screen
		/// and starts a manual address-book sync with a progress dialog.
		/// </summary>
		private void PositiveDeleteContact_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "PositiveDeleteContact_Click Started");

			// Get Content Resolver
			ContentResolver cr = m_MainActivity.ContentResolver;

			// Creating contact uri using lookup key
			Uri deleteUri = Uri.WithAppendedPath(ContactsContract.Contacts.ContentLookupUri, m_Contact.LookupKey);

			// Delete from DB using Content Resolver
			try
			{
				// Every step after Delete runs only if it returns. An exception skips them all and
				// leaves the screen as it is.
				cr.Delete(deleteUri, null, null);

				// Contact deleted successfully ! Go to contacts list.
				CloseThisFragment();

				// The dialog names the deleted contact and is handed to the broadcast receiver
				// registered below.
				ProgressDialog addressbookDialog = new ProgressDialog(m_MainActivity);
				string msg = m_MainActivity.GetString(Resource.String.contact_deleted_message);
				msg = string.Format(msg, this.m_Contact.DisplayName.ToString());
				addressbookDialog.SetMessage(msg);
				addressbookDialog.Show();

				// update addressbook manually
				Intent intent = new Intent(m_MainActivity, typeof (SyncContacts_Manually_IntentService));
				// The sync service starts first, then a receiver for "ManualSyncReceiverAction" is
				// registered with the dialog.
				m_MainActivity.StartService(intent);

				SyncContactsManually_Finished_BroadcastReceiver receiver = new SyncContactsManually_Finished_BroadcastReceiver(m_MainActivity, addressbookDialog);
				IntentFilter intentFilter = new IntentFilter("ManualSyncReceiverAction");
				m_MainActivity.RegisterReceiver(receiver, intentFilter);
			}
			catch (System.Exception)
			{
				// DELETE FAILED
			}

			Logger.i(TAG, "PositiveDeleteContact_Click Finished");
		}

		#endregion 

		#region Crunch Logics
		/// <summary>
		/// Toggles the crunch locally first so the icon changes at once, then sends the add or
		/// remove request. Its result comes back through CrunchOperationsCallbackImpl.
		/// </summary>
		private void ivCrunch_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "ivCrunch_Click Started");

			// For example, CrunchNotExist gives shouldAddCrunch true and the new state
			// CrunchExists. Any other state gives false and CrunchNotExist.
			bool shouldAddCrunch = m_Contact.CrunchedState == ContactCrunchStatus.CrunchNotExist;
			m_Contact.CrunchedState = shouldAddCrunch ? ContactCrunchStatus.CrunchExists : ContactCrunchStatus.CrunchNotExist;
			Icons.SetCrunchIcon(m_MainActivity, m_Contact, m_CrunchImageView);

			CrunchesLogics.ExecuteCrunch(m_MainActivity, m_Contact.NormalizedPhoneNum, new CrunchOperationsCallbackImpl(this), shouldAddCrunch);

			// The analytics event reads the new state, so adding a crunch logs ClickedCrunchIcon.
			Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.ContactDetails,
				m_Contact.CrunchedState == ContactCrunchStatus.CrunchExists
				? AnalyticsActionType.ClickedCrunchIcon
				: AnalyticsActionType.ClickedUnCrunchIcon);

			Logger.i(TAG, "ivCrunch_Click Finished");
		}

		/// <summary>
		/// Forwards crunch results to the fragment methods below, which move to the UI thread.
		/// </summary>
		private class CrunchOperationsCallbackImpl : ICrunchOperations
		{
			private ContactDetailsFragment m_ContactDetailsFragment;
			
			public CrunchOperationsCallbackImpl(ContactDetailsFragment contactDetailsFragment)
			{
				m_ContactDetailsFragment = contactDetailsFragment;
			}
			
			public void AddCrunchFinished(String phoneNumber, bool succeeded)
			{
				m_ContactDetailsFragment.AddCrunchFinished(phoneNumber, succeeded);
			}

			public void RemoveCrunchFinished(String phoneNumber, bool succeeded)
			{
				m_ContactDetailsFragment.RemoveCrunchFinished(phoneNumber, succeeded);
			}
		}

		/// <summary>
		/// On success it redraws the icon and shows the success message. On failure it only shows a
		/// toast, and the state set by ivCrunch_Click stays as it is.
		/// </summary>
		public void AddCrunchFinished(string phoneNumber, bool succeeded)
		{
			m_MainActivity.RunOnUiThread(() =>
			{
				if (succeeded)
				{
					Icons.SetCrunchIcon(m_MainActivity, m_Contact, m_CrunchImageView);
					m_MainActivity.ShowCrunchSuccededMessage();
				}
				else
				{
					Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.CrunchWillBeSentSoon), ToastLength.Short).Show();
				}
			});
		}

		/// <summary>
		/// Same pattern as AddCrunchFinished, with no success message.
		/// </summary>
		public void RemoveCrunchFinished(string phoneNumber, bool succeeded)
		{
			m_MainActivity.RunOnUiThread(() =>
			{
				if (succeeded)
				{
					Icons.SetCrunchIcon(m_MainActivity, m_Contact, m_CrunchImageView);
				}
				else
				{
					Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.CrunchWillBeRemoved), ToastLength.Short).Show();
				}
			});
		}
		#endregion

		#region Load details

		/// <summary>
		/// Reloads the screen only when the incoming states contain this contact's number. It
		/// returns after the first match, so LoadDetails runs at most once per call.
		/// </summary>
		public override void ReloadDetails_IfRelevant(List<ContactFullStateModel> fullStatesList)
		{
			Logger.i(TAG, "ReloadDetails_IfRelevant Started");

			// Contacts without IsInWelvaFen get no state updates, so they are not reloaded.
			if (m_Contact == null)
			{
				Logger.i(TAG, "ReloadDetails_IfRelevant Finished - no contact");

				return;
			}

			if (!m_Contact.IsInWelvaFen)
			{
				Logger.i(TAG, "ReloadDetails_IfRelevant Finished - contact is not welvafen");

				return;
			}

			// IsNullOrEmpty covers both a null list and an empty list.
			if (fullStatesList.IsNullOrEmpty())
			{
				Logger.i(TAG, "ReloadDetails_IfRelevant Finished - no new states");

				return;
			}

			String contactPhoneNumber = m_Contact.NormalizedPhoneNum;

			foreach (ContactFullStateModel fullState in fullStatesList)
			{
				if (fullState.NormalizedPhoneNumber.Equals(contactPhoneNumber))
				{
					// Posted to the UI thread because LoadDetails changes views.
					m_MainActivity.RunOnUiThread(() =>
					{
						LoadDetails();
					});
					Logger.i(TAG, "ReloadDetails_IfRelevant Finished - reladed contact details");

					return;
				}
			}

			Logger.i(TAG, "ReloadDetails_IfRelevant Finished - not relevant contacts");
		}

		/// <summary>
		/// Sets the header panels from the contact's state, then loads calls, crunches and details
		/// off the UI thread.
		/// </summary>
		public override void LoadDetails()
		{
			Logger.i(TAG, "LoadDetails Started");

			if(!m_IsFinishedCreate)
			{
				Logger.i(TAG, "LoadDetails Finished - fragment not ready yet");
				return;
			}

			m_BottomPartLayout.Visibility = ViewStates.Visible;

			// Three cases: a mobile number without IsInWelvaFen gets the invite panel; a number
			// that is not mobile gets the panel without the invite button, even with IsInWelvaFen
			// set; a mobile number with IsInWelvaFen gets the state panels.
			bool isMobilePhoneNumber = PhoneNumbersLogics.GetIsMobile(m_Contact.PhoneNumber);

			if (!m_Contact.IsInWelvaFen && isMobilePhoneNumber)
			{
				m_InviteToWelvaFenLinearLayout.Visibility = ViewStates.Visible;
			}
			else if (!isMobilePhoneNumber)
			{
				m_InviteToWelvaFenLinearLayout.Visibility = ViewStates.Visible;
				inviteFriendToWelvaFenLinearLayout.Visibility = ViewStates.Gone;
			}
			else
			{
				// The loading panel is shown and hidden within this same synchronous call, which
				// ends with the state and icons panel visible.
				m_PopupIsLoading.Visibility = ViewStates.Visible;
				m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;
				m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;
				m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

				m_ContactWrittenStateTextView.Text = (m_Contact.TextState);
				m_ContactUpdateTimeTextView.Text = DateUtilsHelpers.GetLastUpdate(m_MainActivity, m_Contact.TextStateUpdateDate, m_MainActivity.GetString(Resource.String.Yesterday));
				m_ContactWrittenStateLinearLayout.Visibility = ViewStates.Visible;

				m_ColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(m_MainActivity, m_Contact, true, true));
				m_ColorStateImageView.Visibility = ViewStates.Visible;

				// These helpers also set the icons' visibility, which is copied to their areas
				// further down.
				Icons.PopupSetContactMuteOrVibrate(m_MainActivity, m_Contact.PhoneRingerMode, m_SoundMuteOrVibrateImageView, m_SoundMuteOrVibrateTextView);
				Icons.PopupSetContactBatteryState(m_MainActivity, m_Contact.BatteryMode, m_Contact.ChargingMode, m_ChargingOrBatteryLowImageView, m_BatteryChargingOrLowTextView);
				
				m_PopupIsLoading.Visibility = ViewStates.Gone;
				m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Visible;
				m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;
				m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

				// For an Apple device with automatic Apple states turned off, only the Apple image
				// is shown and all detailed state handling is skipped.
				if(!TextUtils.IsEmpty(m_Contact.DeviceType) && m_Contact.DeviceType.Equals("Apple") && !WelvaFenSharedPreferences.GetIsShowAppleDevicesAutomaticStatesEnabled())
				{
					m_ContactDeviceIsAppleImageView.Visibility = ViewStates.Visible;
				}
				else
				{

					// With no data and the phone not shut down, a no-connection message replaces
					// the sound, battery and time zone areas.
					if (m_Contact.InternetMode == InternetMode.NoDataAvailable && m_Contact.ShutPhone == ShutDownMode.OFF)
					{
						m_ContactNoConnectionTextView.Visibility = ViewStates.Visible;

						m_SoundMuteOrVibrateAreaLinearLayout.Visibility = ViewStates.Gone;
						m_BatteryChargingOrLowAreaLinearLayout.Visibility = ViewStates.Gone;
						m_TimeZoneAreaLinearLayout.Visibility = ViewStates.Gone;
					}
					else
					{
						// For example, contact offset 3 and own offset 2 give |5| < 50 and |1| >
						// 0.0001, so the area shows. Equal offsets give a difference of 0, which
						// hides it.
						if (Math.Abs(m_Contact.TimeZone + UserUtils.GetMyTimeZone(false)) < 50 &&
						    Math.Abs(m_Contact.TimeZone - UserUtils.GetMyTimeZone(false)) > 0.0001)
						{
							m_TimeZoneAreaLinearLayout.Visibility = ViewStates.Visible;

							// The local time at the contact's offset is computed as UtcNow plus
							// that many hours.
							DateTime timeZoneDateTime = DateTime.UtcNow.AddHours(m_Contact.TimeZone);
							m_TimeZoneTextView.Text = DateUtilsHelpers.GetTimeString(m_MainActivity, timeZoneDateTime);
						}
						else
						{
							m_TimeZoneAreaLinearLayout.Visibility = ViewStates.Gone;
						}

						// Each area follows the visibility its icon got from the Icons helpers
						// above.
						m_BatteryChargingOrLowAreaLinearLayout.Visibility = m_ChargingOrBatteryLowImageView.Visibility;
						m_SoundMuteOrVibrateAreaLinearLayout.Visibility = m_SoundMuteOrVibrateImageView.Visibility;
					}

					// Talking takes priority over shut down. The crunch icon is hidden in every
					// other case.
					if (m_Contact.ConversationMode == ConversationMode.Talking)
					{
						m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;
						m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Visible;
						m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

						m_InCallAnimation.SetBackgroundResource(Resource.Drawable.popup_in_call_animation);
						// TextView applies input filters to text that is set later, so the name
						// assigned after these branches is cut to 13 characters; a 20-character
						// name shows only its first 13.
						m_ContactNameTextView.SetFilters(new [] { new InputFilterLengthFilter(13)});
						
						((AnimationDrawable)m_InCallAnimation.Background).Start();
						m_CrunchImageView.Visibility = ViewStates.Visible;

						bool isContactCrunched = m_Contact.CrunchedState == ContactCrunchStatus.CrunchExists;
						Icons.SetCrunchIcon_Popup(m_MainActivity, isContactCrunched, m_CrunchImageView);
					}
					else if (m_Contact.ShutPhone == ShutDownMode.ON)
					{
						m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;
						m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;
						m_DeviceIsOffLinearLayout.Visibility = ViewStates.Visible;

						m_DeviceIsOffImageView.SetImageResource(Resource.Drawable.critical_icon_is_shutdown);
						m_ContactNameTextView.SetFilters(new [] { new InputFilterLengthFilter(13)});

						m_CrunchImageView.Visibility = ViewStates.Visible;

						bool isContactCrunched = m_Contact.CrunchedState == ContactCrunchStatus.CrunchExists;
						Icons.SetCrunchIcon_Popup(m_MainActivity, isContactCrunched, m_CrunchImageView);
					}
					else
					{
						m_CrunchImageView.Visibility = ViewStates.Gone;
					}
				}
			}

			// Set after the branches so that any length filter applied above takes effect.
			m_ContactNameTextView.Text = (m_Contact.DisplayName);
			
			// History queries run on a thread-pool thread. Only setting the adapter is posted back
			// to the UI thread.
			ThreadPool.QueueUserWorkItem(o =>
			{
				Logger.i(TAG, "LoadDetails - Thread - Started");

				// The query helpers take a list, so the single contact is wrapped in one.
				List<Contact> contactsInQueryForm = new List<Contact>();
				contactsInQueryForm.Add(m_Contact);

				List<CommunicationWithContact_Crunch> crunches_Received = CommuncationsWithContactsLogics_Crunches.GetCrunchesWithContact_Received(contactsInQueryForm);
				List<CommunicationWithContact_Crunch> crunches_Sent = CommuncationsWithContactsLogics_Crunches.GetCrunchesWithContact_Sent(contactsInQueryForm);
				List<CommunicationWithContact_Crunch> crunches_Business = CommuncationsWithContactsLogics_Crunches.GetCrunchesWithContact_Business(contactsInQueryForm);

				// Recent calls and the received, sent and business crunch lists are merged into
				// groups keyed by string.
				Dictionary<String, List<CommunicationWithContact_Call>> callsAndCrunchesWithContact = SplitContactsIntoGroups.SplitContactsIntoGroups_CallsAndCrunches(CommuncationsWithContactsLogics_Calls.GetRecentPhoneCallsForContact(m_MainActivity, m_Contact),
					crunches_Received, crunches_Sent, crunches_Business);

				List<DetailOfContact> contactDetailsList = ContactsLogics.GetInstance().GetContactDetails(m_MainActivity, m_Contact);
				
				// The adapter is built on the worker thread and gets this fragment as its last
				// argument.
				m_ContactDetailsCallsAndCrunchesAdapter = new ContactDetailsCallsAndCrunchesAdapter(m_MainActivity, m_LayoutInflater, m_Contact, callsAndCrunchesWithContact, contactDetailsList, this);

				m_MainActivity.RunOnUiThread(() =>
				{
					// The fragment may have left the activity while the queries ran, so the list
					// is updated only if it is still added.
					if(!IsAdded)
					{
						Logger.i(TAG, "LoadDetails - Thread - Finished - Fragment in not added to activity");
						return;
					}

					m_ContactDetailsCallsAndCrunchesListView.Adapter = m_ContactDetailsCallsAndCrunchesAdapter;
					m_ContactDetailsCallsAndCrunchesAdapter.NotifyDataSetChanged();
				});

				Logger.i(TAG, "LoadDetails - Thread - Finished");
			});
			
			Logger.i(TAG, "LoadDetails Finished");
		}

		#endregion

		#region All UI events
		#region In-App Interactions

		/// <summary>
		/// Attached to the whole-screen layout in OnCreateView, with an empty body.
		/// </summary>
		private void rlWholePage_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Toggles the favourite flag in the address book and locally, redraws the star and marks
		/// the change for OnPause.
		/// </summary>
		private void m_IsFavoriteImageView_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "m_IsFavoriteImageView_Click Started");

			m_DidChangeStarStatus = true;

			// The value sent is the opposite of the current flag. A starred contact sends 0 to
			// unstar, an unstarred contact sends 1.
			MoreActions.AddOrRemoveContactToFromFavorites(m_MainActivity, m_Contact.Id.ToString(), m_Contact.Starred ? 0 : 1);

			m_Contact.Starred = m_Contact.Starred ? false : true;

			if (m_RightTitleOperation3ImageView != null)
			{
				Drawable starBackgroundDrawable = null;

				if (m_Contact.Starred)
				{
					starBackgroundDrawable = ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconStarSet);
				}
				else
				{
					starBackgroundDrawable = ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconStarUnset);
				}

				m_RightTitleOperation3ImageView.SetImageDrawable(starBackgroundDrawable);
			}

			Logger.i(TAG, "m_IsFavoriteImageView_Click Finished");
		}

		private void inviteIcon_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "inviteIcon_Click Started");

			// Opens the SMS application with the raw phone number. The result arrives through
			// InviteFriendsCallbackImpl.
			InviteFriendsLogics.InviteThroughSMSApplication(m_MainActivity, this.m_Contact.PhoneNumber, new InviteFriendsCallbackImpl(this));

			// Analytics
			Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.InvitationStarted, null,
				AnalyticsWindowType.ContactDetails);

			AppsFlyerAnalytics.InvitedSingleContactToApp(m_MainActivity);

			Logger.i(TAG, "inviteIcon_Click Finished");
		}

		private class InviteFriendsCallbackImpl : IInviteFriendsOperations
		{
			private ContactDetailsFragment m_ContactDetailsFragment;

			public InviteFriendsCallbackImpl(ContactDetailsFragment contactDetailsFragment)
			{
				m_ContactDetailsFragment = contactDetailsFragment;
			}

			public void InviteFriendsFinished(List<String> phoneNumbers, bool succeeded)
			{
				m_ContactDetailsFragment.InviteFriendsFinished(phoneNumbers, succeeded);
			}
		}

		/// <summary>
		/// Only a failure is reported, with a long toast. Success changes nothing here.
		/// </summary>
		public void InviteFriendsFinished(List<string> phoneNumbers, bool succeeded)
		{
			m_MainActivity.RunOnUiThread(() =>
			{
				if (!succeeded)
				{
					Toast.MakeText(m_MainActivity, Resource.String.InviteFailure, ToastLength.Long).Show();
				}
			});
		}

		#endregion

		#region Action Bar

		/// <summary>
		/// Dials the raw PhoneNumber rather than the normalized one.
		/// </summary>
		private void rlActionCall_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "rlActionCall_Click Started");
			
			MoreActions.ActionCall(m_MainActivity, m_Contact.PhoneNumber);

			// Analytics
			Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.ContactDetails,
				AnalyticsActionType.ClickedContactQuickCallButton);

			AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);

			Logger.i(TAG, "rlActionCall_Click Finished");
		}

		/// <summary>
		/// The sender argument is not used. It always returns the current contact.
		/// </summary>
		public Contact GetCurrentContact(object sender)
		{
			return m_Contact;
		}

		#endregion

		/// <summary>
		/// Refreshes the list that opened this screen. It does nothing when no adapter was passed
		/// in.
		/// </summary>
		public void UpdateUiChanges()
		{
			Logger.i(TAG, "UpdateUiChanges Started");

			if (m_ListAdapterToUpdateOnCrunch != null)
			{
				m_ListAdapterToUpdateOnCrunch.NotifyDataSetChanged();
			}

			Logger.i(TAG, "UpdateUiChanges Finished");
		}

		private void rlActionEmail_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "rlActionEmail_Click Started");
			MoreActions.ActionDefaultEmail(m_MainActivity, m_Contact);

			// Analytics
			Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.ContactDetails,
				AnalyticsActionType.ClickedContactQuickEmailButton);

			AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);

			Logger.i(TAG, "rlActionEmail_Click Finished");
		}

		private void rlActionWhatsapp_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "rlActionWhatsapp_Click Started");

			// Fills the normalized number before the WhatsApp action, in the same way as
			// OnCreateView.
			if (string.IsNullOrEmpty(m_Contact.NormalizedPhoneNum))
			{
				AndroidContacts.GetContactsPhoneNumberByLookupKey(Activity, m_Contact);
			}

			MoreActions.ActionWhatsApp(m_MainActivity, m_Contact);

			// Analytics
			Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.ContactDetails,
				AnalyticsActionType.ClickedContactQuickWhatsAppButton);

			AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);

			Logger.i(TAG, "rlActionWhatsapp_Click Finished");
		}

		/// <summary>
		/// Logs one analytics event before the SMS action and another after it, and opens the SMS
		/// with an empty body.
		/// </summary>
		private void rlActionSms_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "rlActionSms_Click Started");

			// Analytics
			Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.ContactDetails,
				AnalyticsActionType.ClickedContactQuickSmsButton);
			MoreActions.ActionSMS(m_MainActivity, m_Contact.PhoneNumber, "");

			// Analytics
			Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.ContactDetails,
				AnalyticsActionType.ActualContactQuickSmsButton);

			AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);

			Logger.i(TAG, "rlActionSms_Click Finished");
		}

		/// <summary>
		/// Same action and analytics as the edit item in the overflow menu.
		/// </summary>
		private void editContactImageView_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "editContactImageView_Click Started");

			MoreActions.ActionViewContact(m_MainActivity, m_Contact);

			// Analytics
			Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.OpenedNumberInAndroidContactApp, null,
				AnalyticsWindowType.ContactDetails);

			Logger.i(TAG, "editContactImageView_Click Finished");
		}

		#endregion

		/// <summary>
		/// Reports a block or unblock result with toasts built from the application context. Only a
		/// success refreshes the history adapter.
		/// </summary>
		public void SetContactBlockedNotblocked(String phoneNumber, String name, bool isBlocked, bool succeeded)
		{
			Logger.i(TAG, "SetContactBlockedNotblocked Started");

			m_MainActivity.RunOnUiThread(() =>
			{
				if (!succeeded)
				{
					Toast.MakeText(Android.App.Application.Context, Android.App.Application.Context.Resources.GetString(Resource.String.update_fail), ToastLength.Short)
						.Show();
				}
				else
				{
					if (isBlocked)
					{
						Toast.MakeText(Android.App.Application.Context, name + "  " + Android.App.Application.Context.Resources.GetString(Resource.String.update_success_add_to_blacklist), ToastLength.Short)
							.Show();
					}
					else
					{
						Toast.MakeText(Android.App.Application.Context, name + "  " + Android.App.Application.Context.Resources.GetString(Resource.String.update_success_remove_from_blacklist), ToastLength.Short)
							.Show();
					}

					m_ContactDetailsCallsAndCrunchesAdapter.NotifyDataSetChanged();
				}
			});

			Logger.i(TAG, "SetContactBlockedNotblocked Finished");
		}
	}
}
