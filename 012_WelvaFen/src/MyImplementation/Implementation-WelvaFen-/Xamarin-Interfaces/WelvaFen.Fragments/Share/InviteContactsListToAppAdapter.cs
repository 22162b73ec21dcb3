/*
 * Feeds a contact list for inviting people to the app, flattened into two sections that each start
 * with a header. Recommended contacts come first, at positions 1..R after header 1, then header 2,
 * then the non-recommended contacts. The selection is a set of normalized phone numbers, capped at
 * 20. SetContactsLists pre-selects recommended contacts that were not already invited, and row
 * taps add or remove numbers. After each such change the count is pushed to the fragment's
 * Change_text_contact_amount and the list is redrawn. SetContactsLists has to run before selection
 * methods or row binding, because the selection and invited sets are created there.
 */
using System.Collections.Generic;
using System.Linq;
using WelvaFen.Logics.Contacts;
using WelvaFen.Helpers;
using Android.Views;
using WelvaFen.Logics.ContactsDeDuplication;
using Java.Lang;
using Android.Net;
using Android.Database;
using Android.Provider;
using Android.Widget;
using WelvaFen.UI;
using WelvaFen.Logics.InviteFriends;
using Android.App;

namespace WelvaFen.Fragments.Share
{
    class InviteContactsListToAppAdapter : BaseAdapter<Contact>
    {
        #region Class Memebers

        /// <summary>
        /// View-type IDs. They stay below ViewTypeCount (5), which Android requires of every type
        /// returned by GetItemViewType.
        /// </summary>
        private const int NONE = 0;
        private const int HEADER_1 = 1;
        private const int RECOMMENDED = 2;
        private const int HEADER_2 = 3;
        private const int NON_RECOMMENDED = 4;

        List<Contact> m_RecommendedContactsList = new List<Contact>();
        List<Contact> m_NonRecommendedContactsList = new List<Contact>();
        private LayoutInflater m_LayoutInflater;
        private MainActivity m_MainActivity;
        private InviteContactsListToAppFragment m_InviteContactsListToAppFragment;
        /// <summary>
        /// Selection is keyed by NormalizedPhoneNum, so two contacts that share a number count as
        /// one selection.
        /// </summary>
        private System.Collections.Generic.HashSet<string> checkMarkedContactsHS;
        private System.Collections.Generic.HashSet<string> m_InvitedPhoneNumbersHashSet;
        private bool m_ShowTimesContactedNumbers;
        /// <summary>
        /// The click handler enforces this cap. CheckFirstContacts uses its own literal 20.
        /// </summary>
        int max_amount = 20;
        

        public int Get_checkMarked_Contacts_amount()
        {
            return checkMarkedContactsHS.Count();
        }

        public System.Collections.Generic.HashSet<string> Get_checkMarked_Contacts()
        {
            // Returns the live set, so later changes in the adapter show through it.
            return checkMarkedContactsHS;
        }

        public override long GetItemId(int position)
        {
            return position;
        }
        
        
        public override Contact this[int position]
        {
            get
            {
                // Indexes the recommended list directly, without the header offset that
                // GetContactByPosition applies.
                return m_RecommendedContactsList[position];
            }
        }

        
        #endregion
        #region C'tor

        public InviteContactsListToAppAdapter(MainActivity mainActivity, InviteContactsListToAppFragment inviteContactsListToAppFragment, LayoutInflater layoutInflater)
        {
            m_MainActivity = mainActivity;
            m_InviteContactsListToAppFragment = inviteContactsListToAppFragment;
            m_LayoutInflater = layoutInflater;
            // Read once, so a changed preference takes effect only in a new adapter.
            m_ShowTimesContactedNumbers = WelvaFenSharedPreferences.GetShowTimesContactedNumbers();
        }

        /// <summary>
        /// Replaces both lists, reloads the already-invited numbers, starts a fresh empty
        /// selection, then pre-selects.
        /// </summary>
        public void SetContactsLists(List<Contact> m_recomnendedContactList, List<Contact> m_nonRecomnendedContactList)
        {
            m_RecommendedContactsList = m_recomnendedContactList;
            m_NonRecommendedContactsList = m_nonRecomnendedContactList;
            m_InvitedPhoneNumbersHashSet = InviteFriendsLogics.GetAllreadyInvitedPhoneNumbers();
            checkMarkedContactsHS = new HashSet<string>();
            CheckFirstContacts();
           

        }

        public void UnCheckAllContacts ()
        {
            checkMarkedContactsHS.Clear();
            m_InviteContactsListToAppFragment.Change_text_contact_amount(checkMarkedContactsHS.Count());
            this.NotifyDataSetChanged();
        }

        /// <summary>
        /// Unlike SetContactsLists, this keeps the selection and invited set, and it does not call
        /// NotifyDataSetChanged itself.
        /// </summary>
        public void SetContactsToAdapter(List<Contact> m_recomnendedContactList, List<Contact> m_nonRecomnendedContactList)
        {
            m_RecommendedContactsList = m_recomnendedContactList;
            m_NonRecommendedContactsList = m_nonRecomnendedContactList;
        }



        public void CheckFirstContacts()
        {
            // Stops when 20 numbers are selected or the list runs out, skipping invited numbers.
            // Example: with 25 recommended contacts whose first 3 were invited, indexes 3..22 get
            // selected.
            for (int i = 0; checkMarkedContactsHS.Count < 20 && m_RecommendedContactsList.Count > i; i++)
            {
                if (!m_InvitedPhoneNumbersHashSet.Contains(m_RecommendedContactsList[i].NormalizedPhoneNum))
                {
                    checkMarkedContactsHS.Add(m_RecommendedContactsList[i].NormalizedPhoneNum);
                }
            }

            m_InviteContactsListToAppFragment.Change_text_contact_amount(checkMarkedContactsHS.Count());
            this.NotifyDataSetChanged();
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Each non-empty section adds one header row. Example: R=5 and N=3 give 10; R=0 and N=3
        /// give 4; R=5 and N=0 give 6.
        /// </summary>
        public override int Count
        {
            get
            {
                if (m_RecommendedContactsList.Count > 0)
                {
                    if (m_NonRecommendedContactsList.Count > 0)
                    {
                        return m_RecommendedContactsList.Count + m_NonRecommendedContactsList.Count + 2;
                    }
                    return m_RecommendedContactsList.Count + 1;
                }
                if (m_NonRecommendedContactsList.Count > 0)
                {
                    return m_NonRecommendedContactsList.Count + 1;
                }
                return 0;
            }
        }


        /// <summary>
        /// Maps a flat list position to a contact by skipping the header rows. Example with R=5 and
        /// N=3: position 3 gives recommended[2], and position 7 gives non-recommended[7-5-2=0].
        /// With R=0, position p gives non-recommended[p-1].
        /// </summary>
        public Contact GetContactByPosition(int position)
        {
            if (m_NonRecommendedContactsList.IsNullOrEmpty())
            {
                if (m_RecommendedContactsList.IsNullOrEmpty() || m_RecommendedContactsList.Count < position)
                {
                    return null;
                }
                return m_RecommendedContactsList[position - 1];
            }
            if (m_RecommendedContactsList.IsNullOrEmpty())
            {
                return m_NonRecommendedContactsList[position - 1];
            }
            if (m_RecommendedContactsList.Count < position)
            {
                return m_NonRecommendedContactsList[position - m_RecommendedContactsList.Count - 2];
            }
            return m_RecommendedContactsList[position - 1];
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            int viewType = GetItemViewType(position);

            // Header rows are inflated fresh on each call instead of reusing convertView.
            if (viewType == HEADER_1)
            {
                convertView = m_LayoutInflater.Inflate(Resource.Layout.invite_to_app_recommended_contacts_header, parent, false);
                TextView headerTextView = convertView.FindViewById<TextView>(Resource.Id.headerTextView);
                headerTextView.Text = Application.Context.Resources.GetString(Resource.String.invite_contacts_to_app_recommended_header);
                return convertView;
            }
            else if (viewType == HEADER_2)
            {
                convertView = m_LayoutInflater.Inflate(Resource.Layout.invite_to_app_recommended_contacts_header, parent, false);
                TextView headerTextView = convertView.FindViewById<TextView>(Resource.Id.headerTextView);
                headerTextView.Text = Application.Context.Resources.GetString(Resource.String.invite_contacts_to_app_nonRecommended_header);
                return convertView;
            }

            if (viewType == RECOMMENDED || viewType == NON_RECOMMENDED)
            {
                Contact contact = GetContactByPosition(position);
                InviteContactViewHolder holder;
                // The list view passes back only a view of the same view type, so an item row's
                // Tag always holds an InviteContactViewHolder.
                if (convertView == null)
                {
                    convertView = m_LayoutInflater.Inflate(Resource.Layout.invite_to_app_contacts_list_row, parent, false);
                    holder = new InviteContactViewHolder();
                    holder.share_contact_row = convertView.FindViewById<LinearLayout>(Resource.Id.share_contact_row);
                    // The click handler is attached once, when the row is created. Recycled rows
                    // keep it and get a new Tag each bind.
                    holder.share_contact_row.Click += share_contact_row_Click;
                    holder.m_contact_name = convertView.FindViewById<TextView>(Resource.Id.contactDisplayName);
                    holder.m_contact_times_contacted = convertView.FindViewById<TextView>(Resource.Id.contactTimesContactedTextView);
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

                holder.m_contact_name.Text = contact.DisplayName;

                holder.m_contact_times_contacted.Text = "(" + contact.TimesContacted.ToString() + ")";
                // The count is hidden when the preference is off or the contact was never
                // contacted.
                if (m_ShowTimesContactedNumbers && contact.TimesContacted != 0 )
                {
                    holder.m_contact_times_contacted.Visibility = ViewStates.Visible;
                }
                else
                {
                    holder.m_contact_times_contacted.Visibility = ViewStates.Gone;
                }

                Icons.SetContactAvatar(m_MainActivity, holder.m_contactImage, holder.m_ContactFirstLetterTextView, contact, false);

                // && binds tighter than ||, so this reads RECOMMENDED or (NON_RECOMMENDED with no
                // recommended section). The Tag becomes an index into recommended followed by
                // non-recommended. Example with R=5: position 3 gets tag 2, and position 7 gets
                // tag 5, which the click handler maps to non-recommended[0].
                if (viewType == RECOMMENDED || viewType == NON_RECOMMENDED && m_RecommendedContactsList.IsNullOrEmpty())
                {
                    holder.share_contact_row.Tag = position - 1;
                }
                else
                {
                    holder.share_contact_row.Tag = position - 2;
                }

                // Contacts that were already invited show a label in place of their phone number.
                if (m_InvitedPhoneNumbersHashSet != null && m_InvitedPhoneNumbersHashSet.Contains(contact.NormalizedPhoneNum))
                {
                    holder.was_invited_text.Text = m_MainActivity.Resources.GetString(Resource.String.was_already_invited);
                }
                else
                {
                    holder.was_invited_text.Text = contact.PhoneNumber.ToString();
                }

                string phone = contact.NormalizedPhoneNum;
                // Selected rows are shown in bold with the check mark visible.
                if (checkMarkedContactsHS.Contains(phone) && phone != null)
                {
                    holder.m_contact_name.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
                    holder.share_check_mark.Visibility = ViewStates.Visible;
                }
                else
                {
                    holder.m_contact_name.SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
                    holder.share_check_mark.Visibility = ViewStates.Gone;
                }

            }

            return convertView;
        }

        
        public override int ViewTypeCount
        {
            get
            {
                //This method is minimum 1.
                //1- for ths header 1 
                //2-for the header 2
                //1-for the recommended contacts.
                //1-for the non recommended contacts.
                return 5;
            }
        }

        /// <summary>
        /// Example with R=5 and N=3: position 0 is header 1, 1..5 are recommended, 6 is header 2
        /// (6-5==1), and 7..9 are non-recommended. With R=0, position 0 is header 2 and 1..N are
        /// non-recommended.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (!m_RecommendedContactsList.IsNullOrEmpty() && position <= m_RecommendedContactsList.Count )
            {
                if (position == 0)
                {
                    return HEADER_1;
                }
                else
                {
                    return RECOMMENDED;
                }
            }
            else if (!m_NonRecommendedContactsList.IsNullOrEmpty() && position - m_RecommendedContactsList.Count - 1 <= m_NonRecommendedContactsList.Count )
            {
                if (m_RecommendedContactsList.IsNullOrEmpty())
                {
                    if (position == 0)
                    {
                        return HEADER_2;
                    }
                }
                else
                {
                    if (position - m_RecommendedContactsList.Count == 1)
                    {
                        return HEADER_2;
                    }
                }
                return NON_RECOMMENDED;
            }
            return NONE;
        }

        #endregion
        

        private void share_contact_row_Click(object sender, System.EventArgs e)
        {
            LinearLayout contact_row = (LinearLayout)sender;
            // Whether to add or remove depends on the check mark currently shown on the row, not
            // on a lookup in the set.
            bool suppose_to_be_add = !contact_row.FindViewById<ImageView>(Resource.Id.share_check_mark).IsShown;
            int contact_position = (int)contact_row.Tag;
            Contact selectedContact;
            // The Tag set in GetView is split here: indexes below R are recommended, and the rest
            // are offset by R into the non-recommended list.
            if (contact_position < m_RecommendedContactsList.Count)
            {
                selectedContact = m_RecommendedContactsList[contact_position];
            }
            else
            {
                selectedContact = m_NonRecommendedContactsList[contact_position - m_RecommendedContactsList.Count];
            }

            // When the contact has no normalized number, a lookup by the contact's lookup key runs
            // before the number is used as the set key.
            if (string.IsNullOrEmpty(selectedContact.NormalizedPhoneNum))
            {
                WelvaFen.Logics.Contacts.AndroidContacts.GetContactsPhoneNumberByLookupKey(m_MainActivity, selectedContact);
            }

            if (suppose_to_be_add)
            {
                // At the cap (20 selected), a toast shows the cap formatted into the resource
                // string, and the selection does not change.
                if (checkMarkedContactsHS.Count < max_amount)
                {
                    checkMarkedContactsHS.Add(selectedContact.NormalizedPhoneNum);
                }
                else
                {
                    string toast_text = m_MainActivity.Resources.GetString(Resource.String.too_many_contacts);
                    toast_text = string.Format(toast_text, max_amount.ToString());
                    Toast.MakeText(m_MainActivity, toast_text, ToastLength.Long).Show();
                }
            }
            else
            {
                checkMarkedContactsHS.Remove(selectedContact.NormalizedPhoneNum);
            }
            // The count is reported even when the cap blocked the addition, so the fragment always
            // shows the current size.
            m_InviteContactsListToAppFragment.Change_text_contact_amount(checkMarkedContactsHS.Count());
            this.NotifyDataSetChanged();
        }
        internal void SetSearchResults(List<Logics.Contacts.Contact> searchResults)
        {
            // Only the recommended section is replaced. The non-recommended list and the selection
            // stay, so rows found in a search keep their check marks.
            m_RecommendedContactsList = searchResults;
            this.NotifyDataSetChanged();
        }
    }
}
