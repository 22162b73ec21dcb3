/*
 * Backs the profile screen's list of crunches with contacts. SetCrunchesWithContactsList swaps in
 * a new list and collapses any open row. Count, GetItem and GetContactByPosition read that list.
 * GetView reuses a row through GetContactViewHolder, fills in the time and the direction icon, and
 * hands the rest of the binding to the shared s_MyProfileCrunchesRow binder.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using WelvaFen.Logics.ConnectionsWithContacts;
using Android.App;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using Shared;
using WelvaFen.Logics.Contacts;

namespace WelvaFen
{
	internal class MyProfileCrunchesAdapter : BaseContactsAdapter
	{
		public List<CommunicationWithContact_Crunch> m_CrunchesList = new List<CommunicationWithContact_Crunch>();
		private TextView m_CrunchTimeTextView;

		public MyProfileCrunchesAdapter(MainActivity mainActivity, LayoutInflater layoutInflater) : base(mainActivity, layoutInflater, AnalyticsWindowType.MyProfile, null)
		{
		}

		public void SetCrunchesWithContactsList(List<CommunicationWithContact_Crunch> crunchDetails)
		{
			// -1 means no row is open, so an index that was open in the old list is not carried
			// over to entries that now sit at that position.
			m_OpenedPosition = -1;
			m_CrunchesList = crunchDetails;
		}

		public override Java.Lang.Object GetItem(int position)
		{
			// An empty list, or a position at or past Count, returns null instead of indexing into
			// the list.
			if ((m_CrunchesList.IsNullOrEmpty() == true) || (m_CrunchesList.Count <= position))
			{
				return null;
			}

			return m_CrunchesList[position];
		}

		public override Contact GetContactByPosition(int position)
		{
			// Unlike GetItem there is no range check here, so the caller must pass a position
			// below Count.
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

			CommunicationWithContact_Crunch entry = m_CrunchesList[position];

			// This field is overwritten on every GetView call, so it only ever holds the text view
			// of the row bound last.
			m_CrunchTimeTextView = convertView.FindViewById<TextView>(Resource.Id.callTimeInCircle);
			m_CrunchTimeTextView.Text = HelperMethods.GetTimeString(m_MainActivity, entry.Crunch.DateStarted);
			// Crunch types other than Incoming and Outgoing skip both cases, so a recycled row
			// keeps whatever icon its previous binding set.
			switch (entry.Crunch.CrunchType)
			{
				case CrunchType.Incoming:
					holder.IconCallTypeImageView.SetImageResource(ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_recent_call_received_crunch));
					break;
				case CrunchType.Outgoing:
					holder.IconCallTypeImageView.SetImageResource(ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_recent_call_sent_crunch));
					break;
			}

			GlobalUI.Resources.s_MyProfileCrunchesRow.BindRow(m_MainActivity, entry.Contact, null, holder, position, m_OpenedPosition, true, false, false);

			return convertView;
		}
	}
}
