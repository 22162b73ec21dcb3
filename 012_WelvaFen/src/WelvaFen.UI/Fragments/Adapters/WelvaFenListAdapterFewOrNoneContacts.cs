/*
 * Feeds an Android list with the user's WelvaFen contacts, followed by non-WelvaFen contacts
 * suggested for invitation, and adds header rows only when the invite group exists. Count,
 * GetItemViewType and GetContactByPosition all follow the same position layout. With both groups,
 * position 0 is a tutorial header, then the WelvaFen contacts, then an invite header, then the
 * invite rows. With only invite candidates there is a single header first, and with only WelvaFen
 * contacts there are no headers. GetView inflates a layout per view type and binds contact rows
 * through shared row binders. Tapping an invite row sends an SMS invitation, and the callback
 * marks the number as invited and refreshes the list on the UI thread.
 */
using System.Collections.Generic;
using Java.Lang;

using Android.Widget;
using Android.Views;
using Android.OS;
using Android.Graphics.Drawables;

using Object = Java.Lang.Object;
using WelvaFen.Activities.Dialogs;
using WelvaFen.Dialogs;
using WelvaFen.Logics.Contacts;
using Orientation = Android.Content.Res.Orientation;

using WelvaFen.Helpers;
using WelvaFen.Logics;

using Android.App;
using WelvaFen.Analytics;
using WelvaFen.UI;
using WelvaFen.Logics.InviteFriends;
using WelvaFen.WebServicesLogics;

namespace WelvaFen.Fragments
{
	internal class WelvaFenListAdapterFewOrNoneContacts : WelvaFenListAdapter
	{
		/// <summary>
		/// Starts as an empty list so Count and GetItemViewType can read it before SetContactsList
		/// runs; SetContactsList keeps it non-null by swapping a null argument for a new empty
		/// list.
		/// </summary>
		private List<Contact> m_NonWelvaFenContactsList = new List<Contact>();
		/// <summary>
		/// Normalized phone numbers already invited, loaded once when the adapter is built and
		/// added to after each successful SMS send; GetView checks it to choose the invite button
		/// text.
		/// </summary>
		protected HashSet<string> m_InvitedPhoneNumbersHashSet;

		public WelvaFenListAdapterFewOrNoneContacts(MainActivity activity, LayoutInflater inflater, WelvaFenListFragment welvaFenListFragment)
			: base(activity, inflater, welvaFenListFragment)
		{
			m_InvitedPhoneNumbersHashSet = InviteFriendsLogics.GetAllreadyInvitedPhoneNumbers();
		}

		 /// <summary>
		 /// Row count including headers. For example, 3 WelvaFen and 2 non-WelvaFen contacts give 3
		 /// + 2 + 2 = 7 rows, 0 and 2 give 2 + 1 = 3 rows, and 3 and 0 give just 3 rows with no
		 /// headers.
		 /// </summary>
		 public override int Count
	  {
		  get
		  {
			  if (m_NonWelvaFenContactsList.Count > 0)
			  {
				  //there are also non welvafen contacts
				  if (m_WelvaFenContactsList.Count > 0)
				  {
					  return m_WelvaFenContactsList.Count + m_NonWelvaFenContactsList.Count + 2; //2 are the 2 headers
				  }
				  else
				  {
					  return m_NonWelvaFenContactsList.Count + 1; //1 for the header
				  }
			  }
			  else
			  {
				  return m_WelvaFenContactsList.Count;
			  }
		  }
	  }

	  public override void SetContactsList(List<Contact> welvaFenContactsList, List<Contact> nonWelvaFenContactsList)
	  {
		  base.SetContactsList(welvaFenContactsList, nonWelvaFenContactsList);
		  // Resets the expanded row, because a position stored from the old lists may point at a
		  // different contact in the new ones.
		  m_OpenedPosition = -1;

		  // Null and empty both become a fresh empty list, so later code can read Count without a
		  // null check.
		  if (nonWelvaFenContactsList.IsNullOrEmpty())
		  {
			  nonWelvaFenContactsList = new List<Contact>();
		  }
		  m_NonWelvaFenContactsList = nonWelvaFenContactsList;
	  }

	  /// <summary>
	  /// Rows are not looked up through GetItem; contacts are resolved with GetContactByPosition
	  /// instead.
	  /// </summary>
	  public override Object GetItem(int position)
	  {
		return null;
	  }

	  /// <summary>
	  /// Maps a list position to its contact by skipping header rows. With 3 WelvaFen and 2
	  /// non-WelvaFen contacts, position 2 gives WelvaFen[2 - 1] = WelvaFen[1], and position 5
	  /// gives non-WelvaFen[5 - 3 - 2] = non-WelvaFen[0]. Header positions are never passed here
	  /// from GetView, because it returns before calling this method for headers.
	  /// </summary>
	  public override Contact GetContactByPosition(int position)
	  {
		  if (m_NonWelvaFenContactsList.IsNullOrEmpty())
		  {
			  // With no invite group there are no headers, so the position is used directly as the
			  // WelvaFen index.
			  if (m_WelvaFenContactsList.IsNullOrEmpty() || m_WelvaFenContactsList.Count < position)
			  {
				  return null;
			  }
			  return m_WelvaFenContactsList[position];
		  }

		  if (m_WelvaFenContactsList.IsNullOrEmpty())
		  {
			  // With only invite candidates, position 0 is the header, so position 1 maps to index
			  // 0.
			  return m_NonWelvaFenContactsList[position - 1]; //minus 1 for the header.
		  }
		  //both types of contacts exist.
		  if (m_WelvaFenContactsList.Count < position)
		  {
			  //non welvafen
			  return m_NonWelvaFenContactsList[position - m_WelvaFenContactsList.Count - 2];//minus 2 for the 2 headers
		  }
		  //welvafen contacts
		  return m_WelvaFenContactsList[position - 1];//minus 1 - 1 for the first separator
	  }

	  /// <summary>
	  /// Classifies a position by the same layout as Count. With 3 WelvaFen and 2 non-WelvaFen
	  /// contacts: 0 is the tutorial header, 1 to 3 are contacts, 4 is the invite header because 4
	  /// - 3 == 1, and 5 and 6 are invite rows. With 0 WelvaFen contacts and 2 others: 0 is the
	  /// invite header and 1 and 2 are invite rows.
	  /// </summary>
	  public override int GetItemViewType(int position)
		{
		  //contacts
		  if (!m_WelvaFenContactsList.IsNullOrEmpty() && position <= m_WelvaFenContactsList.Count)
		 {
			 // The tutorial header is shown only when an invite group follows; with WelvaFen
			 // contacts alone, position 0 is an ordinary contact row.
			 if (position == 0 && !m_NonWelvaFenContactsList.IsNullOrEmpty())
			 {
				 return (int)ItemViewTypes.OPERATIONS_TUTORIAL_HEADER;
			 }
			 return (int)ItemViewTypes.CONTACT;
		 }
		 //non welvafen contacts
		 else if(!m_NonWelvaFenContactsList.IsNullOrEmpty() && position - m_WelvaFenContactsList.Count - 1 <= m_NonWelvaFenContactsList.Count)
		  {
			 // Without WelvaFen contacts there is no tutorial header, so the invite header sits at
			 // position 0 rather than just after the WelvaFen rows.
			 if (m_WelvaFenContactsList.IsNullOrEmpty())
			 {
				 if (position == 0)
				 {
					 return (int)ItemViewTypes.NON_WELVAFEN_CONTACT_HEADER;
				 }
			 }
			 else if (position - m_WelvaFenContactsList.Count == 1)
			 {
				 return (int)ItemViewTypes.NON_WELVAFEN_CONTACT_HEADER; 
			 }
			 // Any other position in the invite range is an invite row, resolved by
			 // GetContactByPosition.
			 return (int)ItemViewTypes.SUGGEST_CONTACT_TO_INVITE; 
		  }
		 else//misunderstanding with the list
		 {
			 // Reached only by a position outside both groups; GetView handles it like a contact
			 // row.
			 return (int)ItemViewTypes.MISUNDERSTANDING;
		 }
		}

		/// <summary>
		/// The adapter reports five row types to Android so recycled views are only handed back to
		/// rows of a matching type.
		/// </summary>
		public override int ViewTypeCount
		{
			get
			{
				//since there are 5 cells types, view type count will be 5
				return 5;
			}
		}

		/// <summary>
		/// Headers return their own layout at once. Invite rows get a holder from
		/// GetContactViewHolder and a fresh binding each time. Contact rows build a holder on first
		/// inflation, reuse it through the view's Tag afterwards, then bind the contact and
		/// highlight the search text.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var itemViewType = GetItemViewType(position);

			//cell- welvafen header
			if (itemViewType == (int)ItemViewTypes.OPERATIONS_TUTORIAL_HEADER)
			{
				// Header rows are inflated fresh on every call and ignore convertView, so no
				// holder is needed for them.
				convertView = m_LayoutInflater.Inflate(Resource.Layout.fragment_tutorial_welvafen_header, parent, false);
				return convertView;
			}

			//cell- contacts header
			if (itemViewType == (int)ItemViewTypes.NON_WELVAFEN_CONTACT_HEADER)
			{
				convertView = m_LayoutInflater.Inflate(Resource.Layout.fragment_tutorial_contact_to_invite_header, parent, false);
				return convertView;
			}


			ContactViewHolder holder;
		  var contact = GetContactByPosition(position);

		  if (itemViewType == (int)ItemViewTypes.SUGGEST_CONTACT_TO_INVITE)
		  {
			  // convertView is passed by ref, so the helper can supply the inflated view that is
			  // configured and returned below.
			  holder = GetContactViewHolder(ref convertView, parent);

				// Binds with m_OpenedPosition, so an invite row appears expanded only when it
				// matches the row the user opened.
				GlobalUI.Resources.s_ContactsListRow.BindRow(m_MainActivity, contact, null, holder, position, m_OpenedPosition ,m_IsInternetConnected, false, false, m_MyTimeZone);
				
				// The number is looked up by the contact's lookup key only when missing, so the
				// invited-set check below has a normalized number to compare.
				if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
				{
					AndroidContacts.GetContactsPhoneNumberByLookupKey(m_MainActivity, contact);
				}

				// Numbers added to the set by InviteFriendsFinished switch this row to the
				// already-invited text on the next refresh.
				if (m_InvitedPhoneNumbersHashSet != null && m_InvitedPhoneNumbersHashSet.Contains(contact.NormalizedPhoneNum))
				{
					//Something like: "Invited, yet not a welvafen user".
					holder.BtnInviteTextView.Text = m_MainActivity.Resources.GetString(Resource.String.Tutorial_was_already_invited);
				}
				else
				{
					holder.BtnInviteTextView.Text = m_MainActivity.Resources.GetString(Resource.String.invite2);
				}

				// Detaches the expand/collapse handler so tapping an invite row does not open the
				// hub.
				holder.ViewContainerLinearLayout.Click -= openCloseHubImageView_Click;
				holder.SuggestedActionLayout.Visibility = Android.Views.ViewStates.Gone;
				convertView.Tag = holder;
				holder.SendInviteRelativeLayout.Visibility = ViewStates.Visible;
				// The position is stored on the invite layout so sendInviteRelativeLayout_Click
				// can recover which contact was tapped.
				holder.SendInviteRelativeLayout.Tag = position;
				return convertView;
		  }

		  if (convertView == null)
		  {
			  //create ViewHolder
			  holder = new ContactViewHolder();
			  	//WelvaFen cell
				if (itemViewType == (int)ItemViewTypes.CONTACT)
				{
					// A holder is filled only when a contact row is inflated; recycled views reuse
					// the holder saved in Tag instead.
					convertView = m_LayoutInflater.Inflate(Resource.Layout.fragment_welvafen_list_row, parent, false);
				
				
				holder.ContactRowBigLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactRowBigLinearLayout);
				// Click handlers are attached only here, when the view is first created, so a
				// recycled row never collects duplicate subscriptions.
				holder.ContactRowBigLinearLayout.Click += ShowContactDetails;
				holder.ContactRowBottomSeparatorView = convertView.FindViewById<View>(Resource.Id.contactRowSmallBottomSeparatorView);
				holder.ContactRowWithHubTopSeparatorView = convertView.FindViewById<View>(Resource.Id.contactRowSmallWithHubTopSeparatorView);
				holder.ContactRowWithHubBottomSeparatorView = convertView.FindViewById<View>(Resource.Id.contactRowSmallWithHubBottomSeparatorView);
				holder.ContactHubLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactRowHubLinearLayout);
				holder.ContactAutomaticIconsLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIcons);
                holder.ContactAutomaticIconsLinearLayout2 = convertView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIcons2);
				holder.DisplayNameTextView = convertView.FindViewById<TextView>(Resource.Id.contactDisplayName);
                holder.TimesContactedTextView = convertView.FindViewById<TextView>(Resource.Id.contactTimesContactedTextView);
				holder.ContactPhotoImageView = convertView.FindViewById<ImageView>(Resource.Id.contactImage);
				holder.IconMuteOrVibrateImageView = convertView.FindViewById<ImageView>(Resource.Id.iconMuteOrVibrate);
				holder.IconMuteOrVibrateImageView2 = convertView.FindViewById<ImageView>(Resource.Id.iconMuteOrVibrate2);
				holder.AppleIcon = convertView.FindViewById<ImageView>(Resource.Id.iconApple);
				holder.AppleIcon2 = convertView.FindViewById<ImageView>(Resource.Id.iconApple2);
				holder.ContactAutomaticIconsInternalLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIconsInternal);
				holder.ContactAutomaticIconsInternalLinearLayout2 = convertView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIconsInternal2);
                holder.ContactFirstLetterTextView = convertView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
                holder.ContactImageBackgroundImageView = convertView.FindViewById<ImageView>(Resource.Id.contactImageBG);
                holder.StarFavouriteImage = convertView.FindViewById<ImageView>(Resource.Id.starOnContact);
				holder.WrittenStateLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactWrittenStateLinearLayout);
                holder.WrittenStateTextView = convertView.FindViewById<TextView>(Resource.Id.contactWrittenStateTextView);
				holder.ColorStateImageView = convertView.FindViewById<ImageView>(Resource.Id.contactColorState);
				holder.LastUpdateTimeTextView = convertView.FindViewById<TextView>(Resource.Id.contactUpdateTimeTextView);
				holder.IconChargingOrBatteryLowImageView = convertView.FindViewById<ImageView>(Resource.Id.iconChargingOrBatteryLow);
				holder.IconChargingOrBatteryLowImageView2 = convertView.FindViewById<ImageView>(Resource.Id.iconChargingOrBatteryLow2);
				holder.DisplayContactDetailsRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlDisplayContactDetails);
				// The details area starts hidden; the row binder decides what to show for each
				// contact.
				holder.DisplayContactDetailsRelativeLayout.Visibility = ViewStates.Gone;
				holder.DisplayContactDetailsRelativeLayout.Click += ShowContactDetails;
				holder.ActionSmsRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionSms);
				holder.ActionSmsRelativeLayout.Click += actionSms_Click;
				holder.HighLightBottomSms = convertView.FindViewById<View>(Resource.Id.highLight_bottomSms);
				holder.SmsImageView = convertView.FindViewById<ImageView>(Resource.Id.ivActionSms);
				holder.ActionCatchRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCatch);
				holder.ActionCatchRelativeLayout.Click += ActionCatchRelativeLayout_Click;
				holder.CatchImageView = convertView.FindViewById<ImageView>(Resource.Id.ivActionCatch);
				
				if (holder.CatchImageView != null)
				{
					// The catch action swaps in a holiday icon when IsPassoverVersion reports
					// true.
					if (ApplicationLogics.IsPassoverVersion() == true)
					{
						holder.CatchImageView.SetImageResource(Resource.Drawable.contact_row_operation_catch_passover);
					}
				}

				holder.ActionWhatsappRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionWhatsapp);
				holder.ActionWhatsappRelativeLayout.Click += actionWhatsapp_Click;
				holder.HighLightBottomWhatsapp = convertView.FindViewById<View>(Resource.Id.highLight_bottomWhatsapp);
				holder.WhatsAppImageView = convertView.FindViewById<ImageView>(Resource.Id.ivActionWhatsapp);
				holder.ActionCallRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCall);
				holder.ActionCallRelativeLayout.Click += actionCall_Click;
				holder.HighLightBottomCall = convertView.FindViewById<View>(Resource.Id.highLight_bottomCall);
				holder.CallImageView = convertView.FindViewById<ImageView>(Resource.Id.ivActionCall);
				holder.ActionEmailRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionEmail);
				holder.ActionEmailRelativeLayout.Click += actionEmail_Click;
				holder.EmailImageView = convertView.FindViewById<ImageView>(Resource.Id.ivActionEmail);
				holder.ContactRowInCallRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.contactRowInCallRelativeLayout);
				holder.InCallAnimationImageView = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimation);
				holder.InCallAnimationCorner = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimationCorner);
				holder.InCallAnimationCornerWrittenState = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimationCornerWrittenState);
				holder.inCallAnimationBackgroundView = convertView.FindViewById<View>(Resource.Id.inCallAnimationBG);
				// The in-call frame animation is read from the image view's background drawable,
				// so the layout must set an AnimationDrawable there.
				holder.AnimationDrawable = (AnimationDrawable)holder.InCallAnimationImageView.Background;
				holder.ActionCrunchRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCrunch);
				holder.ActionCrunchRelativeLayout.Click += ActionCrunchRelativeLayout_Click;
				holder.ToolbarLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.toolbarLinearLayout);
				// In WelvaFen contact rows the standalone invite button is hidden; only the invite
				// control inside the hub is kept as SendInviteRelativeLayout.
				convertView.FindViewById<RelativeLayout>(Resource.Id.rlSendInvite).Visibility = ViewStates.Gone;
				holder.SendInviteRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlSendInviteInHub);
				holder.ContactTimeZoneRelativeLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout);
                holder.ContactTimeZoneRelativeLayout2 = convertView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout2);
                holder.ContactTimeZoneTextView = convertView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView);
                holder.ContactTimeZoneTextView2 = convertView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView2);
				holder.ContactNoConnectionTextView = convertView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView);
                holder.ContactNoConnectionTextView2 = convertView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView2);
				holder.ContactPhoneNumberAndContactDetailsRow = convertView.FindViewById<LinearLayout>(Resource.Id.phoneNumberAndContactDetailsRow);
                // The phone number and details row stays hidden for every WelvaFen contact row.
                holder.ContactPhoneNumberAndContactDetailsRow.Visibility = ViewStates.Gone;
					//save holder
				convertView.Tag = holder;
				}
		  }
		  else
		  {
			  //get holder
			  holder = (ContactViewHolder)convertView.Tag;
		  }
			  

		  //set data
		  holder.ContactRowBigLinearLayout.Tag = position;

		  // The current position is also passed as the opened-position argument, unlike invite
		  // rows, which pass m_OpenedPosition.
		  GlobalUI.Resources.s_WelvaFenListRow.BindRow(m_MainActivity, contact, null, holder, position, position, m_IsInternetConnected, true, false, m_MyTimeZone);

		  
				// When a search is active, the matching part of the display name is
				// colour-highlighted.
				string filter = m_MainActivity.searchText;
				if (filter != null)
				{
					AndroidHelpers.SetColorSpan(holder.DisplayNameTextView, contact.DisplayName, filter);
				}
			
		  return convertView;
		}



		/// <summary>
		/// Reads the row position saved on the tapped layout and resolves its contact. It sends an
		/// SMS invitation to that single number and logs the invite with the count of numbers sent,
		/// which is always 1 here.
		/// </summary>
		protected override async void sendInviteRelativeLayout_Click(object sender, System.EventArgs e)
		{
			// The Tag holds a boxed Java object, and the explicit cast turns it back into the row
			// position set in GetView.
			Java.Lang.Object n = ((RelativeLayout)sender).Tag;
			var position = (int)n;
			Contact contact = GetContactByPosition(position);
			

			//send invitation to the contact//
			List<string> phoneNumbers = new List<string>();
			phoneNumbers.Add(contact.NormalizedPhoneNum);
			var invitationMsg = m_MainActivity.Resources.GetString(Resource.String.invitation_in_communal_sms);

			// The result comes back asynchronously through InviteFriendsCallbackImpl, which
			// forwards it to InviteFriendsFinished on this adapter.
			InviteFriendsLogics.SendSmsInvitations(m_MainActivity, phoneNumbers, invitationMsg, new InviteFriendsCallbackImpl(this));

			Analytics_Fragments_WithContacts.InviteActionWithLabel(AnalyticsActionType.SEND_SMS_INVITE_TUTORIAL_HEADER_FEW_CONTACTS, phoneNumbers.Count.ToString());
		}

		//sms invitation
		private class InviteFriendsCallbackImpl : IInviteFriendsOperations
		{
			private WelvaFenListAdapterFewOrNoneContacts m_WelvaFenListAdapterFewOrNoneContacts;

			public InviteFriendsCallbackImpl(WelvaFenListAdapterFewOrNoneContacts welvaFenListAdapterFewOrNoneContacts)
			{
				m_WelvaFenListAdapterFewOrNoneContacts = welvaFenListAdapterFewOrNoneContacts;
			}
			/// <summary>
			/// Forwards the result unchanged; the adapter moves the work onto the UI thread itself.
			/// </summary>
			public void InviteFriendsFinished(List<string> phoneNumbers, bool succeeded)
			{
				m_WelvaFenListAdapterFewOrNoneContacts.InviteFriendsFinished(phoneNumbers, succeeded);
			}
		}

		/// <summary>
		/// Handles the result of an SMS invite. On failure it shows a toast. On success it adds
		/// every number to the invited set, shows a confirmation and refreshes the list, so the
		/// affected rows redraw with the already-invited text.
		/// </summary>
		public void InviteFriendsFinished(List<string> phoneNumbers, bool succeeded)
		{
			// The callback may arrive off the UI thread, and toasts and adapter refreshes must run
			// on it.
			m_MainActivity.RunOnUiThread(() =>
			{
				if (succeeded == false)
				{
					Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.failure_sending_sms), ToastLength.Short).Show();
				}
				else
				{
					for (int i = 0; i < phoneNumbers.Count; i++ )
					{
						var phoneNumber = phoneNumbers[i];
						m_InvitedPhoneNumbersHashSet.Add(phoneNumber);
					}
					Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.Tutorial_invitation_sent), ToastLength.Short).Show();
					// Forces the visible rows to rebind so they read the updated invited set.
					NotifyDataSetChanged();
				}
			});
		}
	}
}
