/*
 * Lists crunch records for the profile screen, one row per record, using the contact row holder
 * from the base adapter. SetCrunchesWithContactsList swaps in new data. GetView writes the
 * crunch's start time into the row, picks the call-type icon from the crunch type, and then passes
 * the record's contact to the shared row binder. GetContactByPosition returns the contact behind a
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Views;
using Android.Widget;

using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.UI;

namespace WelvaFen
{
    class MyProfileCrunchesAdapter : BaseContactsAdapter
    {
        /// <summary>
        /// This field holds only the text view of the row bound most recently, and GetView
        /// overwrites it for each row.
        /// </summary>
        private TextView m_CrunchTimeTextView;

        public List<CommunicationWithContact_Crunch> m_CrunchesList = new List<CommunicationWithContact_Crunch>();

        public MyProfileCrunchesAdapter(MainActivity mainActivity, LayoutInflater layoutInflater)
            : base(mainActivity, layoutInflater, AnalyticsWindowType.MyProfileCrunchesList, null, false)
        {

        }

        public void SetCrunchesWithContactsList(List<CommunicationWithContact_Crunch> crunchDetails)
        {
            // Resets m_OpenedPosition to -1 when the list is replaced, because old positions no
            // longer match the new rows.
            m_OpenedPosition = -1;
            m_CrunchesList = crunchDetails;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns null for a null or empty list and for any position at or past the end.
            // GetContactByPosition does no such check.
            if (m_CrunchesList.IsNullOrEmpty() || m_CrunchesList.Count <= position)
            {
                return null;
            }
            return m_CrunchesList[position];
        }

        public override Contact GetContactByPosition(int position)
        {
            return m_CrunchesList[position].Contact;
        }

        public override int Count
        {
            get
            {
                return m_CrunchesList.Count;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ContactViewHolder holder = GetContactViewHolder(ref convertView, parent);
            CommunicationWithContact_Crunch detail = m_CrunchesList[position];
            // GetContactViewHolder takes convertView by ref, so by this point it holds the row
            // view used for this position.
            m_CrunchTimeTextView = convertView.FindViewById<TextView>(Resource.Id.callTimeInCircle);
            m_CrunchTimeTextView.Text = DateUtilsHelpers.GetTimeString(m_MainActivity, detail.Crunch.DateStarted);
            // Missed and Out both use the sent-crunch icon. Any type not listed here leaves the
            // icon unchanged.
            switch (detail.Crunch.CrunchType)
            {
                case Crunch.Type.Received:
                    holder.IconCallTypeImageView.SetImageResource(ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_recent_call_received_crunch));
                    break;
                case Crunch.Type.Missed:
                    holder.IconCallTypeImageView.SetImageResource(ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_recent_call_sent_crunch));
                    break;
                case Crunch.Type.Out:
                    holder.IconCallTypeImageView.SetImageResource(ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_recent_call_sent_crunch));
                    break;
            }
            // Where ContactsListAdapter passes m_IsInternetConnected, this call passes true.
            GlobalUI.Resources.s_MyProfileCrunchesRow.BindRow(m_MainActivity, detail.Contact, null, holder, position, m_OpenedPosition, true, false, false, m_MyTimeZone);

            return convertView;
        }
    }
}
