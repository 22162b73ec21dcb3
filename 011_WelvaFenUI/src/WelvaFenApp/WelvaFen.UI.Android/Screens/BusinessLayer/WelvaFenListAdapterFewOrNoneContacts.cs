/*
 * Extends the WelvaFen list so that phone contacts who are not WelvaFen users can appear below it,
 * each with an invite action. Rows are laid out as an optional WelvaFen header, then the WelvaFen
 * contacts, then an invite header, then the phone contacts. Count, GetItemViewType and
 * GetContactByPosition each apply the same index arithmetic, so they must change together. GetView
 * turns the view type into one of three outputs: a freshly inflated header, an invite row bound by
 * the contacts-list binder, or a WelvaFen row built as in the base adapter. Invited numbers are
 * loaded from storage into a hash set at construction, checked when rows are bound and when the
 * invite button is tapped, and added to after each successful send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SharedCommuncationObjects;
using WelvaFen.Logics;
using WelvaFen.Analytics;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using WelvaFen.Communication;
using Android.Graphics;
using Android.Content.PM;
using WelvaFen.Fragments;
using WelvaFen.Logics.Contacts;
using Contacts;
using Android.OS;
using Android.Gms.Common;
using WelvaFen.Utilities;
using WelvaFen.Helpers;
using Android.Content;
using Android.Provider;
using WelvaFen.Interfaces;
using WelvaFen.Themes;
using global::GlobalUI.Helpers;
using System.Runtime.CompilerServices;

namespace WelvaFen.Fragments
{
    /// <summary>
    /// Adapter for the welvaFen fragment, overridden for handling state where the user have only one welvaFen contact
    /// meaning the fragment is customized for showing phone contacts that are not welvaFen contacts
    /// </summary>
    class WelvaFenListAdapterFewOrNoneContacts : WelvaFenListAdapter
    {
        /// <summary>
        /// Phone contacts not on WelvaFen. It is never null after SetContactsList, and whether it
        /// is empty decides if any header rows exist.
        /// </summary>
        List<Contact> m_NonWelvaFenContactsList = new List<Contact>();
        /// <summary>
        /// Scratch list reused for each send: it is cleared and refilled with a single number
        /// before SendInvitationsToContacts is called.
        /// </summary>
        List<string> invitedList = new List<string>();
        /// <summary>
        /// Normalized phone numbers already invited. It is filled from storage in the constructor
        /// and added to after each successful send, and lookups compare against each contact's
        /// NormalizedPhoneNum.
        /// </summary>
        protected HashSet<string> invitedHash;

        #region Constructor

        public WelvaFenListAdapterFewOrNoneContacts(MainActivity activity, LayoutInflater inflater, WelvaFen.Fragments.WelvaFenListFragment welvaFenListFragment)
            : base(activity, inflater, welvaFenListFragment)
        {
            // Loads invited numbers here so the first bind of the invite rows can already show the
            // already-invited label.
            GetAlreadtSentInvitationsHS();
        }

        #endregion

        #region Public Methods

        //get the count of Items in view
        public override int Count
        {
            get
            {
                // Example with 3 WelvaFen and 5 phone contacts: 3 + 5 + 2 = 10 rows. The WelvaFen
                // header is at 0, WelvaFen contacts at 1 to 3, the invite header at 4, and phone
                // contacts at 5 to 9.
                if (m_NonWelvaFenContactsList.Count > 0)
                {
                    if (m_WelvaFenContactsList.Count > 0)
                    {
                        return m_WelvaFenContactsList.Count + m_NonWelvaFenContactsList.Count + 2;
                    }
                    else //only non WelvaFen contacts
                    {
                        // With no WelvaFen contacts, only the invite header is added: 5 phone
                        // contacts give 6 rows, with the header at 0 and contacts at 1 to 5.
                        return m_NonWelvaFenContactsList.Count + 1;
                    }
                }
                //only WelvaFen contacts
                return m_WelvaFenContactsList.Count;
            }
        }

        /// <summary>
        /// set the contact lists for the UI
        /// </summary>
        /// <param name="WelvaFenContactsList">welvafen contacts </param>
        /// <param name="NonWelvaFenContactsLis">non welvafen content (phone contact list)</param>
        public override void SetContactsList(List<Contact> welvaFenContactsList, List<Contact> nonWelvaFenContactsList)
        {
            // The base call stores the WelvaFen list and resets the opened position. The phone
            // list is stored here, swapped for an empty list when null or empty, so Count and the
            // index arithmetic never meet null.
            base.SetContactsList(welvaFenContactsList, nonWelvaFenContactsList);
            m_OpenedPosition = -1;

            if (nonWelvaFenContactsList.IsNullOrEmpty())
            {
                nonWelvaFenContactsList = new List<Contact>();
            }

            m_NonWelvaFenContactsList = nonWelvaFenContactsList;
        }

        //get the desired contacts by position
        public override Java.Lang.Object GetItem(int position)
        {
            // Returns null for every position; rows are resolved through GetContactByPosition
            // instead.
            return null;
        }

        /// <summary>
        /// /// get the desired contacts by position when there are no welvafen contacts. 
        /// this method is used when clicking on the contact details, so trhe correct contact is displayed
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public override Contact GetContactByPosition(int position)
        {
            // With no phone contacts there are no header rows, so the position indexes the
            // WelvaFen list directly. With phone contacts but no WelvaFen ones, row 0 is the
            // invite header and position p maps to phone contact p - 1.
            if (m_NonWelvaFenContactsList.IsNullOrEmpty())//no non welvaFen contacts => all are welvafens
            {
                if (m_WelvaFenContactsList.IsNullOrEmpty() || m_WelvaFenContactsList.Count < position)//case our only contact is updting it's welvafen data and we are refreshing position one...
                {
                    return null;
                }
                return m_WelvaFenContactsList[position];
            }
            else // we have non welvafen contacts
            {
                // we have only non welvafen contacts
                if (m_WelvaFenContactsList.IsNullOrEmpty())
                {
                    //the first row is notifying there are no welvafen contacts
                    return m_NonWelvaFenContactsList[position - 1];
                }
                //we have both welvafen and non welvafen 
                else
                {
                    // Worked with 3 WelvaFen contacts: positions 1 to 3 give WelvaFen[0..2]
                    // through position - 1, while position 5 gives phone contact 5 - 3 - 2 = 0.
                    // Position 4 is the invite header, which GetView serves without calling this
                    // method.
                    if (m_WelvaFenContactsList.Count < position)//this is the header of non welvafen
                    {
                        return m_NonWelvaFenContactsList[position - m_WelvaFenContactsList.Count - 2];
                    }
                    else
                    {
                        return m_WelvaFenContactsList[position - 1];
                    }
                }
            }
        }

        /// <summary>
        /// grt the type of view by position
        /// </summary>
        public override int GetItemViewType(int position)
        {
            // Row types are 1 for the WelvaFen header, 2 for a WelvaFen contact, 3 for the invite
            // header, 4 for a phone contact, and 0 for anything else. This branch covers positions
            // 0 to the WelvaFen Count, which includes the header slot when phone contacts push the
            // WelvaFen rows down by one.
            if (!m_WelvaFenContactsList.IsNullOrEmpty() && (position <= m_WelvaFenContactsList.Count))
            {
                // Position 0 is a header only when phone contacts exist. With WelvaFen contacts
                // alone it is a regular row, matching Count, which adds no headers in that case.
                if (position == 0 && !m_NonWelvaFenContactsList.IsNullOrEmpty())//non welvafen list...
                {
                    return 1;//the row will be a welvafen header row.
                }
                return 2;//regular welvafen row
            }
            else if (!m_NonWelvaFenContactsList.IsNullOrEmpty() && (position - m_WelvaFenContactsList.Count - 1) <= m_NonWelvaFenContactsList.Count)
            {
                // With 3 WelvaFen contacts, position 4 gives 4 - 3 = 1 and becomes the invite
                // header. Positions 5 to 9 give position - 3 - 1 between 1 and 5, within the 5
                // phone contacts, so they are type 4. With no WelvaFen contacts the invite header
                // sits at 0.
                if (m_WelvaFenContactsList.IsNullOrEmpty())
                {
                    if (position == 0)
                    {
                        return 3; //contact to invite header row.
                    }
                }
                else if (position - m_WelvaFenContactsList.Count == 1)
                {
                    return 3; //contact to invite header row
                }
                return 4;
            }

            return 0;//regular welvafen row
        }


        /// <summary>
        /// Five types, 0 to 4, so every value GetItemViewType returns stays below this count, as
        /// the ListView requires.
        /// </summary>
        public override int ViewTypeCount
        {
            get
            {
                return 5;
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// contact adapter
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // get the view type that is now requested.
            int viewType = GetItemViewType(position);

            // Header rows are inflated anew on each call and the offered convertView is ignored.
            // Returning here also keeps header positions away from GetContactByPosition, whose
            // arithmetic has no contact for them.
            if (viewType == 1)
            {
                convertView = m_LayoutInflater.Inflate(Resource.Layout.fragment_tutorial_welvafen_header, parent, false);
                return convertView;
            }
            else if (viewType == 3)
            {
                convertView = m_LayoutInflater.Inflate(Resource.Layout.fragment_tutorial_contact_to_invite_header, parent, false);
                return convertView;
            }

            var contact = GetContactByPosition(position);

            if (viewType == 4)//contact not welvaFen
            {
                // GetContactViewHolder takes convertView by ref, so it can supply a different
                // view; that view is then the one tagged and returned.
                var holder1 = GetContactViewHolder(ref convertView, parent);
                // Phone rows use the contacts-list binder and pass m_OpenedPosition, whereas
                // WelvaFen rows below pass their own position twice.
                GlobalUI.Resources.s_ContactsListRow.BindRow(m_MainActivity, contact, null, holder1, position, m_OpenedPosition, m_Fragment.GetInternetConnected(), false, false);

                // The invited check below compares NormalizedPhoneNum, so when the number is still
                // empty it is looked up through the contact's lookup key first.
                if (string.IsNullOrEmpty(contact.NormalizedPhoneNum)) //Android contacts -> this contact not yet have the normalized phone number..
                {
                    AndroidContacts.GetContactsPhoneNumberByLookupKey(m_MainActivity, contact);
                }

                // The button text reflects the invited set. After a successful send,
                // NotifyDataSetChanged rebinds this row and switches it to the already-invited
                // label.
                if (invitedHash != null && invitedHash.Contains(contact.NormalizedPhoneNum))
                {
                    holder1.BtnInviteTextView.Text = m_MainActivity.Resources.GetString(Resource.String.Tutorial_was_already_invited);
                }
                else
                {
                    holder1.BtnInviteTextView.Text = m_MainActivity.Resources.GetString(Resource.String.invite2);
                }
                // Removing a handler that is not attached does nothing in C#, so this detach can
                // run on every bind.
                holder1.ViewContainerLinearLayout.Click -= openCloseHubImageView_Click;
                holder1.SuggestedActionLayout.Visibility = ViewStates.Gone;
                convertView.Tag = holder1;
                holder1.SendInviteRelativeLayout.Visibility = ViewStates.Visible;
                // sendInviteRelativeLayout_Click reads this Tag back as an int to find the
                // contact, so it is rewritten on every bind.
                holder1.SendInviteRelativeLayout.Tag = position;
            }
            else// contact welvafen
            {
                //same as the default adapter. way of holder is create and implementation.
                ContactViewHolder holder;

                // Only type 2 inflates a row here; the holder is built and its handlers are wired
                // once per view, as in the base adapter.
                if (convertView == null)//this is a new view we need to create
                {
                    holder = new ContactViewHolder();

                    if (viewType == 2)
                    {

                        convertView = m_LayoutInflater.Inflate(Resource.Layout.fragment_welvafen_list_row, parent, false); ;

                        holder.ContactRowBigLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactRowBigLinearLayout);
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
                        holder.DisplayContactDetailsRelativeLayout.Visibility = ViewStates.Gone;
                        holder.DisplayContactDetailsRelativeLayout.Click += ShowContactDetails;

                        holder.ActionSmsRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionSms);
                        holder.ActionSmsRelativeLayout.Click += actionSms_Click;
                        holder.HighLightBottomSms = convertView.FindViewById<View>(Resource.Id.highLight_bottomSms);
                        holder.ActionWhatsappRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionWhatsapp);
                        holder.ActionWhatsappRelativeLayout.Click += actionWhatsapp_Click;
                        holder.HighLightBottomWhatsapp = convertView.FindViewById<View>(Resource.Id.highLight_bottomWhatsapp);
                        holder.ActionCallRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCall);
                        holder.ActionCallRelativeLayout.Click += actionCall_Click;
                        holder.HighLightBottomCall = convertView.FindViewById<View>(Resource.Id.highLight_bottomCall);
                        holder.ActionEmailRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionEmail);
                        holder.ActionEmailRelativeLayout.Click += actionEmail_Click;
                        //below lines are for see in call animation
                        holder.ContactRowInCallRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.contactRowInCallRelativeLayout);
                        holder.InCallAnimationImageView = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimation);
                        holder.InCallAnimationCorner = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimationCorner);
                        holder.InCallAnimationCornerWrittenState = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimationCornerWrittenState);
                        holder.inCallAnimationBackgroundView = convertView.FindViewById<View>(Resource.Id.inCallAnimationBG);
                        holder.AnimationDrawable = (AnimationDrawable)convertView.FindViewById<ImageView>(Resource.Id.inCallAnimation).Background;

                        holder.ActionCrunchRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCrunch);
                        holder.ActionCrunchRelativeLayout.Click += ActionCrunchRelativeLayout_Click;

                        holder.ToolbarLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.toolbarLinearLayout);

                        var sendInvite = convertView.FindViewById<RelativeLayout>(Resource.Id.rlSendInvite);
                        sendInvite.Visibility = ViewStates.Gone;
                        holder.SendInviteRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlSendInviteInHub);
                        holder.ContactTimeZoneRelativeLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout);
                        holder.ContactTimeZoneRelativeLayout2 = convertView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout2);
                        holder.ContactTimeZoneTextView = convertView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView);
                        holder.ContactTimeZoneTextView2 = convertView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView2);

                        holder.ContactNoConnectionTextView = convertView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView);
                        holder.ContactNoConnectionTextView2 = convertView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView2);

                        convertView.Tag = holder;
                    }
                }
                else
                {
                    holder = (ContactViewHolder)convertView.Tag;
                }

                // Updated on each bind because a recycled view now stands for this position.
                holder.ContactRowBigLinearLayout.Tag = position;

                /**
                 * here we last update the GetView to our viewHolder
                 * */
                GlobalUI.Resources.s_WelvaFenListRow.BindRow(m_MainActivity, contact, null, holder, position, position, m_Fragment.GetInternetConnected(), true, false);

                

                // Highlights the search query in the name after binding, so it overrides the
                // binder's text.
                string searchQuery = m_MainActivity.searchText;
                if (searchQuery != null)
                {
                    AndroidHelpers.setColorSpan(holder.DisplayNameTextView, contact.DisplayName, searchQuery);
                }
            }

            return convertView;
        }

        /// <summary>
        /// when clicking the invite button we send an invitation to the specific contact
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected async override void sendInviteRelativeLayout_Click(object sender, EventArgs e)
        {
            // The Tag set in GetView gives the row position, which is mapped to a contact through
            // the same index arithmetic used for the rows.
            var position = (int)((View)sender).Tag;
            var contact = GetContactByPosition(position);
            // An already-invited number only gets a toast; no request is sent.
            if (invitedHash != null && invitedHash.Contains(contact.NormalizedPhoneNum))
            {
                Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.you_already_invited) + " " + contact.DisplayName, ToastLength.Short).Show();
            }
            else
            {
                // The shared scratch list is cleared so the request carries exactly this one
                // number.
                invitedList.Clear();
                invitedList.Add(contact.NormalizedPhoneNum);
                var msg = m_MainActivity.Resources.GetString(Resource.String.invitation_in_communal_sms);
                // Awaited inside an async void handler, so the click returns at once and the rest
                // of the method runs when the request finishes.
                var res = await sal.Action.SendInvitationsToContacts(m_MainActivity, UserUtils.User.Region, invitedList, msg);
                if (res.Status == SharedCommuncationObjects.BaseResponse.ResponseStatus.Success)
                {
                    // On success the number goes into the in-memory set and is saved through DAL.
                    // That way both this session's rows and the set loaded by the next constructor
                    // include it.
                    invitedHash.Add(contact.NormalizedPhoneNum);

                    var list = new List<WelvaFen.Shared.Models.InvitedContact>();
                    var invitedContact = new WelvaFen.Shared.Models.InvitedContact() { NormalizedNumber = contact.NormalizedPhoneNum };
                    list.Add(invitedContact);
                    DAL.SaveInvitedPhoneNumbers(list);

                    Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.Tutorial_invitation_sent), ToastLength.Short).Show();
                    // Rebinding all rows switches this contact's button label to the
                    // already-invited text.
                    NotifyDataSetChanged();
                }
                else
                {
                    // On failure nothing is recorded, so the contact can be invited again.
                    Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.failure_sending_sms), ToastLength.Short).Show();
                }
            }
        }




        #endregion

        #region Helpers

        /// <summary>
        /// Builds the invited set from stored numbers. A null result leaves an empty set, and
        /// duplicate numbers collapse into one entry.
        /// </summary>
        protected void GetAlreadtSentInvitationsHS()
        {
            invitedHash = new HashSet<string>();
            // This local list shadows the invitedList field, which stays untouched.
            List<string> invitedList = WelvaFen.DAL.GetAllreadyInvitedPhoneNumbers();
            if (invitedList == null)
            {
                return;
            }
            foreach (string phoneNum in invitedList)
            {
                invitedHash.Add(phoneNum);
            }
        }
        #endregion

    }
}
