/*
 * Backs an alphabetical contacts list in which section headers and contacts share one sequence of
 * positions. SetContactsListDictionary installs the contacts and a map from list position to
 * header text, and it precomputes the arrays used for fast scrolling. GetItemViewType checks that
 * map to decide whether GetView draws a header or binds a contact row through the shared row
 * binder. The ISectionIndexer methods translate between section indexes and list positions using
 * the same header positions.
 */
using Android.Text;
using Android.Views;
using Android.Widget;
using WelvaFen.Analytics;
using WelvaFen.Common;
using WelvaFen.Fragments;
using Global = GlobalUI.Resources.Global;
using System;
using System.Collections.Generic;

namespace WelvaFen
{
    class ContactsListAdapter : BaseContactsAdapter, Android.Widget.ISectionIndexer
    {
        /// <summary>
        /// Count is taken from this list, so it must span header positions too; GetView never reads
        /// it at a position that is a header key.
        /// </summary>
        public List<Contact> m_ContactsList = new List<Contact>();
        private Dictionary<int, string> m_HeadersDictionary = new Dictionary<int, string>();
        private int[] m_IndexerSections; // saves all the positions of the different sections
        private Java.Lang.Object[] m_IndexerSectionsObjects; // saves the section headers text

        private ContactsListFragment m_ContactsListFragment;

        /// <summary>
        /// The fragment is passed to the base class as well, so the cast in GetView is valid only
        /// for a ContactsListFragment.
        /// </summary>
        public ContactsListAdapter(MainActivity activity, ContactsListFragment contactsListFragment, LayoutInflater inflater)
            : base(activity, inflater, AnalyticsWindowType.ContactsList, contactsListFragment)
        {
            m_ContactsListFragment = contactsListFragment;
        }

        public void SetContactsListDictionary(List<Contact> contactsList, Dictionary<int, string> headersDictionary)
        {
            // Reset before the new data is bound, so that no row is drawn as opened at a position
            // that now holds a different contact.
            m_OpenedPosition = -1;
            
            m_ContactsList = contactsList;
            m_HeadersDictionary = headersDictionary;

            m_IndexerSections = new int[m_HeadersDictionary.Count];
            // The scan in GetSectionForPosition treats this array as ascending, so the keys must
            // enumerate in list order.
            m_HeadersDictionary.Keys.CopyTo(m_IndexerSections, 0);

            m_IndexerSectionsObjects = new Java.Lang.Object[m_IndexerSections.Length];

            for (int i = 0; i < m_IndexerSections.Length; i++)
            {
                string headerText = m_HeadersDictionary[m_IndexerSections[i]];
                // Each header string becomes a Java object here, because the fast-scroll indexer
                // hands sections to Android.
                m_IndexerSectionsObjects[i] = headerText;
            }
        }

        #region implement abstract methods

        public override Java.Lang.Object GetItem(int position)
        {
            // Rows are reached through GetContactByPosition instead.
            return null;
        }

        public override Contact GetContactByPosition(int position)
        {
            return m_ContactsList[position];
        }

        public override int Count // number of items in the list
        {
            get { return m_ContactsList.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // ListView recycles a convertView only into a row of the same type; because
            // ViewTypeCount is 2, the header branch can assume any convertView it gets is a header
            // layout.
            int viewType = GetItemViewType(position);

            if (viewType == (int)ItemType.ITEM)
            {
                // it is an item and not a header 
                ContactViewHolder viewHolder = GetContactViewHolder(ref convertView, parent);

                Contact contact = m_ContactsList[position];

                GlobalUI.Resources.s_ContactsListRow.BindRow(m_MainActivity, contact, null, viewHolder, position, m_OpenedPosition, m_Fragment.GetInternetConnected(),false, ((ContactsListFragment)m_Fragment).GetShowTimesContactedNumbers());
                string searchText = m_MainActivity.searchText;

                // The highlight runs after BindRow has filled the same holder.
                if (!TextUtils.IsEmpty(searchText))
                {
                    AndroidHelpers.setColorSpan(viewHolder.DisplayNameTextView, contact.DisplayName, searchText);
                }
            }
            else
            {
                // It is a header (current letter)
                if (convertView == null)
                {
                    convertView = m_LayoutInflater.Inflate(Resource.Layout.fragment_list_alphabet_header, null);
                }

                string headerText = m_HeadersDictionary[position];

                TextView headerTextView1 = convertView.FindViewById<TextView>(Resource.Id.separatorTextView1);
                headerTextView1.Text = headerText;
                // Both labels are hidden first because a recycled header may still show one of
                // them. Multi-character text then shows separatorTextView1, a single letter such
                // as "B" shows separatorTextView2, and empty text leaves both hidden.
                headerTextView1.Visibility = ViewStates.Gone;

                TextView headerTextView2 = convertView.FindViewById<TextView>(Resource.Id.separatorTextView2);
                headerTextView2.Text = headerText;
                headerTextView2.Visibility = ViewStates.Gone;
                if (!TextUtils.IsEmpty(headerText))
                {
                    if (headerText.Length > 1)
                        headerTextView1.Visibility = ViewStates.Visible;
                    else
                        headerTextView2.Visibility = ViewStates.Visible;
                }


                View separatorView = convertView.FindViewById<View>(Resource.Id.separatorView);
                separatorView.Visibility = ViewStates.Gone;
            }

            return convertView;

        }

        public override int GetItemViewType(int position)
        {
            if (m_HeadersDictionary.ContainsKey(position))
            {
                return (int)ItemType.HEADER;
            }

            return (int)ItemType.ITEM;
        }

        public override int ViewTypeCount // number of view types
        {
            get { return 2; }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        #endregion

        public int GetPositionForSection(int section)
        {
            // A section past the end returns the last section index, not a position; with 5
            // sections, section 7 yields 4.
            if (section < m_IndexerSections.Length)
            {
                return m_IndexerSections[section];
            }
            else
            {
                return m_IndexerSections.Length - 1;
            }
        }

        public int GetSectionForPosition(int position)
        {
            int prevSection = 0;

            // Finds the last header at or before the position. With headers at 0, 5 and 12,
            // position 7 passes 0 and 5 and stops at 12, giving section 1. With no sections the
            // result is 0.
            for (int i = 0; i < m_IndexerSections.Length; i++)
            {
                if (GetPositionForSection(i) > position)
                {
                    break;
                }
                prevSection = i;
            }

            return prevSection;
        }

        public Java.Lang.Object[] GetSections()
        {
            return m_IndexerSectionsObjects;
        }
    }
}
