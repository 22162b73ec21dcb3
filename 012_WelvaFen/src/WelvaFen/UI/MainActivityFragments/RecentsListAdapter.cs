/*
 * Feeds an Android list with recent calls and crunches grouped under text headers, and lets fast
 * scroll jump between those groups. SetContactsListDictionary flattens a dictionary of header text
 * to entries into one list, putting a null placeholder before each group and recording that
 * placeholder's index as a header position. Those positions drive GetItemViewType, the header text
 * in GetView, and the section indexer arrays. The indexer methods read arrays that only
 * SetContactsListDictionary creates. CrunchAllInstancesOfThisContact copies a crunched state onto
 * every matching row.
 */
using System;
using DataObjects.DBDataCommon.RelateEnums;
using GlobalUI.Resources;
using Helpers;
using Helpers.Logic;
using Helpers.Log;
using Java.Lang;
using WelvaFen.Analytics;
using WelvaFen.Fragments;
using WelvaFen.Logics;
using WelvaFen.Logics.AlreadyManaged;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.Contacts;
using WelvaFen.OneToOneConnection;
using WelvaFen.OneToOneConnection.LogicForConnection;
using WelvaFen.UI;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using CommuncationObjects.API.Controller.Users.Return;
using DataObjects.DataBaseObjects;
using DataObjects.DBDataCommon;
using WelvaFen.InfoWindow;
using WelvaFen.Interfaces;
using Resource = WelvaFen.Resource;
using SocialMediaAppCommonLogic.Activity;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using WelvaFen.Adapters;
using System.Linq;

namespace WelvaFen
{
    internal class RecentsListAdapter : BaseContactsAdapter, Android.Widget.ISectionIndexer
    {
        public List<Contact> m_ContactsListRecentCalls = new List<Contact>();
        public List<CommunicationWithContact> m_CallsAndCrunchesWithContactList = new List<CommunicationWithContact>();
        /// <summary>
        /// Maps a flat list position to its header text. Only header positions are keys, so a
        /// lookup tells GetItemViewType whether a row is a header.
        /// </summary>
        private Dictionary<int, string> m_HeadersDictionary = new Dictionary<int, string>();
        /// <summary>
        /// Header positions indexed by section number. Each one is larger than the one before,
        /// which GetSectionForPosition relies on when it stops at the first larger value.
        /// </summary>
        private int[] m_IndexerSections;
        private Java.Lang.Object[] m_IndexerSectionsObjects;


        public RecentsListAdapter( MainActivity activity, RecentsListFragment fragmentRecents, Android.Views.LayoutInflater inflater )
            : base(activity, inflater, AnalyticsWindowType.RecentsListAdapter, fragmentRecents, isAllContactsAdapter: true)
        {
        }

        public void SetContactsListDictionary( Dictionary<string, List<CommunicationWithContact>> contactsListDictionary )
        {
            // Resets m_OpenedPosition to -1 before positions are rebuilt, so an index from the old
            // list is not passed on to BindRow.
            m_OpenedPosition = -1;

            m_HeadersDictionary.Clear();
            m_CallsAndCrunchesWithContactList.Clear();

            var totalSections = 0;

            if ( contactsListDictionary.IsNullOrEmpty() == false )
            {
                foreach ( var contacts in contactsListDictionary )
                {
                    // Example: header "A" with 2 entries, then "B" with 3. "A" sits at 0 with
                    // entries at 1–2, and "B" sits at 3 with entries at 4–6. totalSections ends at
                    // 7.
                    m_HeadersDictionary.Add(totalSections, contacts.Key);

                    // The null placeholder takes the header's slot so list indices line up with
                    // m_HeadersDictionary keys. GetView never reads it as an entry, because
                    // GetItemViewType returns 1 there.
                    m_CallsAndCrunchesWithContactList.Add(null);
                    m_CallsAndCrunchesWithContactList.AddRange(contacts.Value);
                    totalSections += contacts.Value.Count + 1; //the subtotal for each header
                }
            }

            m_IndexerSections = new int[m_HeadersDictionary.Count];
            m_HeadersDictionary.Keys.CopyTo(m_IndexerSections, 0);

            // create section items from headers
            m_IndexerSectionsObjects = new Java.Lang.Object[m_IndexerSections.Length];
            for ( int i = 0; i < m_IndexerSections.Length; i++ )
            {
                var s = m_HeadersDictionary[m_IndexerSections[i]];
                // Header texts are wrapped as Java strings because GetSections must return Java
                // objects.
                m_IndexerSectionsObjects[i] = new Java.Lang.String(s);
            }
        }

        public override Contact GetContactByPosition( int position )
        {
            // Header positions hold null, so calling this with a header position throws.
            return m_CallsAndCrunchesWithContactList[position].contact;
        }

        public override int Count
        {
            get
            {
                return m_CallsAndCrunchesWithContactList.Count;
            }
        }

        public override Java.Lang.Object GetItem( int position )
        {
            // Returns null instead of throwing when the list is empty or the position is at or
            // past its end. A header position also returns null, since its slot holds null.
            if (m_CallsAndCrunchesWithContactList.IsNullOrEmpty() || m_CallsAndCrunchesWithContactList.Count <= position) {
                return null;
            }
            return m_CallsAndCrunchesWithContactList[position];
        }

        public override View GetView( int position, View convertView, ViewGroup parent )
        {
            var viewType = GetItemViewType(position);

            if (viewType == 0) //states
            {
                // The holder comes from the base class, which reuses or fills convertView through
                // the ref parameter.
                var holder = GetContactViewHolder(ref convertView, parent);
                holder.RecentCallsDataLinearLayout.Visibility = ViewStates.Visible;
                var contact = m_CallsAndCrunchesWithContactList[position].contact;
                GlobalUI.Resources.s_RecentsListRow.BindRow(m_MainActivity, contact, m_CallsAndCrunchesWithContactList[position], holder, position, m_OpenedPosition, m_IsInternetConnected, false,
                                                    isRequestedRow: false, timeZone: m_MyTimeZone);
            }
            else if (viewType == 1) //Header
            {
                // The header layout is inflated only when there is no view to reuse.
                if (convertView == null)
                    convertView = m_LayoutInflater.Inflate( Resource.Layout.fragment_list_alphabet_header, null);

                var headerTextView = convertView.FindViewById<TextView>( Resource.Id.separatorTextView1 );
                headerTextView.Text = m_HeadersDictionary[position];
                headerTextView.Visibility = ViewStates.Visible;
            }
            return convertView;
        }

        public override int GetItemViewType( int position )
        {
            if ( m_HeadersDictionary.ContainsKey( position ) == false )
                return 0;

            return 1;
        }

        public override int ViewTypeCount
        {
            get
            {
                return 3; //contact, group, header
            }
        }

        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// A row matches when its display name matches and either its normalized or raw phone
        /// number matches. Every match gets the new CrunchedState, and null header placeholders are
        /// skipped.
        /// </summary>
        protected override void CrunchAllInstancesOfThisContact(Contact contact)
        {
            foreach ( var callOrCrunch in m_CallsAndCrunchesWithContactList )
            {
                if ( callOrCrunch != null && ( callOrCrunch.contact.DisplayName == contact.DisplayName ) )
                {
                    if ( callOrCrunch.contact.NormalizedPhoneNum == contact.NormalizedPhoneNum || callOrCrunch.contact.PhoneNumber == contact.PhoneNumber )
                    {
                        callOrCrunch.contact.CrunchedState = contact.CrunchedState;
                    }
                }
            }
        }

        #region ISectionIndexer

        public int GetPositionForSection( int section )
        {
            // With header positions [0, 3], section 1 maps to list position 3.
            if ( section < m_IndexerSections.Length )
                return m_IndexerSections[section];

            return m_IndexerSections.Length - 1;
        }

        public int GetSectionForPosition( int position )
        {
            var bestMatchSoFar = 0; // default to 0, just in case

            // Linear scan keeping the last header at or before position. With [0, 3], position 5
            // returns 1 and position 2 returns 0, since the scan breaks when 3 > 2.
            for ( int i = 0; i < m_IndexerSections.Length; i++ )
            {
                if ( GetPositionForSection(i) > position )
                    break; // position wasn't in the last group

                bestMatchSoFar = i;
            }
            return bestMatchSoFar;
        }

        public Java.Lang.Object[] GetSections()
        {
            // This array is built by SetContactsListDictionary and stays null until it first runs.
            return m_IndexerSectionsObjects;
        }

        #endregion ISectionIndexer
    }
}
