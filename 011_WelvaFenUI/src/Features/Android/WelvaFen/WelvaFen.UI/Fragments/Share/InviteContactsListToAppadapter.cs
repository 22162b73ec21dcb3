/*
 * Backs the invite-to-app contact list, where selected rows show a check mark and bold name and
 * contacts found in the local DAL are labelled as already invited. Selections are normalized phone
 * numbers in a set, capped at max_amount for taps. The constructor preselects up to 20
 * not-yet-invited contacts from the top of the list. Each selection change reports the new count
 * to the owning fragment through Change_text_contact_amount before redrawing. SetSearchResults
 * swaps the shown list, and selections survive because they are keyed by phone rather than by
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Graphics;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Provider;
using WelvaFen.Helpers;
using Newtonsoft.Json;
using Object = Java.Lang.Object;
using Uri = Android.Net.Uri;
using Android.Graphics.Drawables;
using Mindscape.Raygun4Net;
using WelvaFen.Analytics;
using SharedCommuncationObjects;
using WelvaFen.Logics;
using WelvaFen.Communication;
using WelvaFen.Logics.Contacts;

namespace WelvaFen.Fragments.Share
{
    class InviteContactsListToAppAdapter : BaseAdapter<Contact>
    {
        private User m_user;
        private LayoutInflater m_LayoutInflater;
        private MainActivity m_MainActivity;
        /// <summary>
        /// Keyed by normalized phone, so two rows with the same number are marked together and
        /// selections outlive list replacement.
        /// </summary>
        private HashSet<String> checkMarkedContactsHS;
        /// <summary>
        /// Phones already invited, read from DAL once in the constructor. It is never null after
        /// that, because the loader starts with an empty set.
        /// </summary>
        private HashSet<string> invitedHash;
        private InviteContactsListToAppFragment m_InviteContactsListToAppFragment;
        private List<Contact> m_ContactsList;
        /// <summary>
        /// Cap on selections made by tapping rows. CheckFirstContacts uses its own literal 20.
        /// </summary>
        private int max_amount = 20;
        static ServerAccessLayer sal = Global.Resources.ServerAccessLayer;

        public int Get_checkMarked_Contacts_amount()
        {
            return checkMarkedContactsHS.Count();
        }

        /// <summary>
        /// Returns the live set, not a copy, so a caller that changes it changes what the adapter
        /// shows.
        /// </summary>
        public HashSet<string> Get_checkMarked_Contacts()
        {
            return checkMarkedContactsHS;
        }

        public override int Count
        {
            get { return m_ContactsList.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Contact this[int position]
        {
            get { return m_ContactsList[position]; }
        }

        /// <summary>
        /// Order matters: invitedHash and the selection set must exist before CheckFirstContacts
        /// reads and fills them.
        /// </summary>
        public InviteContactsListToAppAdapter(MainActivity mainActivity, InviteContactsListToAppFragment inviteContactsListToAppFragment, LayoutInflater layoutInflater, List<Contact> m_contactList)
        {
            m_MainActivity = mainActivity;
            m_InviteContactsListToAppFragment = inviteContactsListToAppFragment;
            m_LayoutInflater = layoutInflater;
            m_ContactsList = m_contactList;
            m_user = UserUtils.User;
            GetAlreadtSentInvitationsHS();
            this.checkMarkedContactsHS = new HashSet<string>();
            CheckFirstContacts();
        }

        /// <summary>
        /// If DAL returns null, invitedHash is left empty and nothing counts as invited.
        /// </summary>
        private void GetAlreadtSentInvitationsHS()
        {
            invitedHash = new HashSet<string>();
            List<String> phoneNumbersList = DAL.GetAllreadyInvitedPhoneNumbers();
            if (phoneNumbersList == null)
            {
                return;
            }
            foreach (String phoneNum in phoneNumbersList)
            {
                invitedHash.Add(phoneNum);
            }
        }

        public void UnCheckAllContacts()
        {
            this.checkMarkedContactsHS.Clear();
            m_InviteContactsListToAppFragment.Change_text_contact_amount(checkMarkedContactsHS.Count());
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Walks from the top until 20 phones are selected or the list ends, skipping invited
        /// contacts. For example, with 25 contacts where items 0 and 3 are invited, it selects
        /// items 1, 2 and 4 through 21, then stops at i = 22.
        /// </summary>
        public void CheckFirstContacts()
        {
            for (int i = 0; checkMarkedContactsHS.Count < 20 && m_ContactsList.Count > i; i++)
            {
                if (!invitedHash.Contains(m_ContactsList[i].NormalizedPhoneNum))
                {
                    checkMarkedContactsHS.Add(m_ContactsList[i].NormalizedPhoneNum);
                }
            }
            m_InviteContactsListToAppFragment.Change_text_contact_amount(checkMarkedContactsHS.Count());
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Rows are recycled through a view holder. The click handler is attached only when a row
        /// is first inflated, so each row view has exactly one handler.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Contact InviteContactInfo = m_ContactsList[position];
            InviteContactViewHolder holder;

            if (convertView == null)
            {
                convertView = m_LayoutInflater.Inflate(Resource.Layout.invite_to_app_contacts_list_row, parent, false);
                holder = new InviteContactViewHolder();
                holder.share_contact_row = convertView.FindViewById<RelativeLayout>(Resource.Id.share_contact_row);
                holder.share_contact_row.Click += share_contact_row_Click;
                holder.m_contact_name = convertView.FindViewById<TextView>(Resource.Id.contact_name);
                holder.m_contactImage = convertView.FindViewById<ImageView>(Resource.Id.contactImage);
                holder.m_ContactFirstLetterTextView = convertView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
                holder.share_check_mark = convertView.FindViewById<ImageView>(Resource.Id.share_check_mark);
                holder.was_invited_text = convertView.FindViewById<TextView>(Resource.Id.was_invited_text);
                convertView.Tag = holder;
            }
            else
            {
                holder = (InviteContactViewHolder)convertView.Tag;
            }
            holder.m_contact_name.Text = InviteContactInfo.DisplayName;
            Icons.SetContactAvatar(m_MainActivity, holder.m_contactImage,
                                                       holder.m_ContactFirstLetterTextView,
                                                       InviteContactInfo, false);
            // The row may be reused for another position, so its Tag is refreshed on every bind
            // for the click handler to read.
            holder.share_contact_row.Tag = position;
            if (invitedHash != null &&
                invitedHash.Contains(InviteContactInfo.NormalizedPhoneNum))
            {
                holder.was_invited_text.Text = m_MainActivity.Resources.GetString(Resource.String.was_already_invited);
            }
            else
            {
                // Contacts not yet invited show their phone number in the same text view.
                holder.was_invited_text.Text = InviteContactInfo.PhoneNumber.ToString();
            }
            String phone = InviteContactInfo.NormalizedPhoneNum;
            if (checkMarkedContactsHS.Contains(phone) && (phone != null))
            {
                holder.m_contact_name.SetTypeface(null, TypefaceStyle.Bold);
                holder.share_check_mark.Visibility = ViewStates.Visible;
            }
            else
            {
                holder.m_contact_name.SetTypeface(null, TypefaceStyle.Normal);
                holder.share_check_mark.Visibility = ViewStates.Gone;
            }
            return convertView;
        }

        /// <summary>
        /// Whether to add is decided by whether the check mark is currently shown, not by looking
        /// in the set. Tapping an already invited contact only shows a toast and leaves the
        /// selection unchanged.
        /// </summary>
        void share_contact_row_Click(object sender, EventArgs e)
        {
            ImageView tmp_share_check_mark = ((RelativeLayout)sender).FindViewById<ImageView>(Resource.Id.share_check_mark);

            bool add = !tmp_share_check_mark.IsShown;
            View viewS = (RelativeLayout)sender;
            int position = (int)viewS.Tag;
            if (invitedHash != null && invitedHash.Contains(m_ContactsList[position].NormalizedPhoneNum))
            {
                Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.you_already_invited) + " " + m_ContactsList[position].DisplayName.ToString(), ToastLength.Short).Show();
            }
            else
            {
                // If the contact has no normalized phone yet, AndroidContacts is asked to resolve
                // it from the lookup key before that number is used as the set key.
                if (String.IsNullOrEmpty(m_ContactsList[position].NormalizedPhoneNum))
                {
                    AndroidContacts.GetContactsPhoneNumberByLookupKey(m_MainActivity, m_ContactsList[position]);
                }
                if (add)
                {
                    // For example, with 20 already selected, a 21st tap adds nothing and shows the
                    // too_many_contacts message followed by 20.
                    if (checkMarkedContactsHS.Count < max_amount)
                    {
                        checkMarkedContactsHS.Add(m_ContactsList[position].NormalizedPhoneNum);
                    }
                    else
                    {
                        Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.too_many_contacts) + " " + max_amount, ToastLength.Long).Show();
                    }
                }
                else
                {
                    checkMarkedContactsHS.Remove(m_ContactsList[position].NormalizedPhoneNum);
                }

                m_InviteContactsListToAppFragment.Change_text_contact_amount(checkMarkedContactsHS.Count());
            }
            this.NotifyDataSetChanged();
        }

        /// <summary>
        /// The selection set is left untouched, so contacts selected before the search stay
        /// selected when they show up in the results.
        /// </summary>
        internal void SetSearchResults(List<Contact> searchResults)
        {
            this.m_ContactsList = searchResults;
            this.NotifyDataSetChanged();
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object so an instance can be stored in View.Tag and cast back in
    /// GetView.
    /// </summary>
    public class InviteContactViewHolder : Object
    {
        public ImageView share_check_mark { get; set; }
        public TextView m_ContactFirstLetterTextView { get; set; }
        public ImageView m_contactImage { get; set; }
        public TextView m_contact_name { get; set; }
        public TextView was_invited_text { get; set; }
        public RelativeLayout share_contact_row { get; set; }
    }
}
