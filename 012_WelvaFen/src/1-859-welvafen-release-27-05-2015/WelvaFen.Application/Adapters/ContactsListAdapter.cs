/*
 * Feeds a ListView a flat list in which contact rows and alphabet header rows share one position
 * range, and provides fast-scroll sections for it. SetContactsListDictionary supplies the contacts
 * together with a dictionary that maps header positions to header text. GetItemViewType uses that
 * dictionary's keys to choose between the contact-row layout and the header layout. The same keys,
 * copied into an array, become the start positions of the ISectionIndexer sections, and their
 * texts become the section labels. Count comes from the contact list alone, so that list must span
 * every position, header positions included.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;

using WelvaFen.Analytics;
using WelvaFen.Fragments;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.UI;

namespace WelvaFen
{
    /// <summary>
    /// ISectionIndexer gives the ListView's fast-scroll thumb its section labels and jump targets.
    /// </summary>
    class ContactsListAdapter : BaseContactsAdapter, ISectionIndexer
    {
        private ContactsListFragment m_ContactsListFragment;

        /// <summary>
        /// This list is indexed directly by list position and is replaced as a whole by
        /// SetContactsListDictionary.
        /// </summary>
        public List<Contact> m_ContactsList = new List<Contact>();
        /// <summary>
        /// The key is a list position that shows a header, and the value is the header text. It
        /// starts empty, so GetItemViewType returns contact rows before any data is set.
        /// </summary>
        private Dictionary<int, string> m_HeadersDictionary = new Dictionary<int, string>();
        /// <summary>
        /// This array stays null until SetContactsListDictionary runs, and all three indexer
        /// methods read it.
        /// </summary>
        private int[] m_IndexerSections;
        /// <summary>
        /// This array runs parallel to m_IndexerSections: entry i is the label of the section that
        /// starts at m_IndexerSections[i].
        /// </summary>
        private Java.Lang.Object[] m_IndexerSectionsObjects;

        public ContactsListAdapter(MainActivity activity, ContactsListFragment contactsListFragment, LayoutInflater inflater)
            : base(activity, inflater, AnalyticsWindowType.ContactsList, contactsListFragment, false)
        {
            m_ContactsListFragment = contactsListFragment;
        }

        public void SetContactsListDictionary(List<Contact> contactsList, Dictionary<int, string> headersDictionary)
        {
            // Resets m_OpenedPosition to -1 before the data is swapped, because positions from the
            // old list no longer refer to the same rows.
            m_OpenedPosition = -1;
            m_ContactsList = contactsList;
            m_HeadersDictionary = headersDictionary;
            m_IndexerSections = new int[m_HeadersDictionary.Count];
            // The keys are copied in the dictionary's enumeration order, and index i becomes
            // section i. For example, header positions 0, 5 and 12 give sections 0, 1 and 2
            // starting at those positions. GetSectionForPosition relies on this order being
            // ascending.
            m_HeadersDictionary.Keys.CopyTo(m_IndexerSections, 0);

            m_IndexerSectionsObjects = new Java.Lang.Object[m_IndexerSections.Length];
            // The labels are filled in the same order as the keys, so each label lines up with its
            // start position. Each string is converted to a Java.Lang.Object when it is stored.
            for (int i = 0; i < m_IndexerSections.Length; i++)
            {
                string headerContent = m_HeadersDictionary[m_IndexerSections[i]];
                m_IndexerSectionsObjects[i] = headerContent;
            }
        }

        /// <summary>
        /// Rows are not exposed through GetItem. GetContactByPosition gives the Contact for a
        /// position instead.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override Contact GetContactByPosition(int position)
        {
            return m_ContactsList[position];
        }

        public override int Count
        {
            get
            {
                return m_ContactsList.Count;
            }
        }

        /// <summary>
        /// Builds either a contact row or a header row, depending on whether the position is a key
        /// in the header dictionary.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (GetItemViewType(position) == 0)
            {
                //contact row
                ContactViewHolder holder = GetContactViewHolder(ref convertView, parent);
                // The contact is read at the same index as the list position, which is why the
                // contact list covers header positions as well.
                Contact contact = m_ContactsList[position];
                // m_Fragment is cast to ContactsListFragment here, which holds because the
                // constructor passes that fragment to the base class.
                GlobalUI.Resources.s_ContactsListRow.BindRow(m_MainActivity, contact, null, holder, position, m_OpenedPosition, m_IsInternetConnected,
                                                             false, ((ContactsListFragment)m_Fragment).GetShowTimesContactedNumbers(), m_MyTimeZone);

                string searchText = m_MainActivity.searchText;
                // Matches of the current search text are highlighted in the display name. This
                // runs after BindRow, so the highlight is applied on top of the bound row.
                if (!TextUtils.IsEmpty(searchText))
                {
                    AndroidHelpers.SetColorSpan(holder.DisplayNameTextView, contact.DisplayName, searchText);
                }
            }
            else
            {
                //header
                if (convertView == null)
                {
                    // A header layout is inflated only when no recycled view is given. Because
                    // there are two view types, a recycled view reaching this branch is already a
                    // header view.
                    convertView = m_LayoutInflater.Inflate(Resource.Layout.fragment_list_alphabet_header, null);
                }
                // This lookup cannot miss, because this branch runs only when GetItemViewType
                // found the position as a key.
                string header = m_HeadersDictionary[position];

                TextView separatorTextView1 = convertView.FindViewById<TextView>(Resource.Id.separatorTextView1);
                separatorTextView1.Text = header;

                // Both text views are hidden first, then at most one is shown. A header longer
                // than one character, such as "AB", uses separatorTextView1. A single character,
                // such as "A", uses separatorTextView2. An empty header shows neither.
                separatorTextView1.Visibility = ViewStates.Gone;

                TextView separatorTextView2 = convertView.FindViewById<TextView>(Resource.Id.separatorTextView2);
                separatorTextView2.Text = header;
                separatorTextView2.Visibility = ViewStates.Gone;
                if (!TextUtils.IsEmpty(header))
                {
                    if (header.Length > 1)
                    {
                        separatorTextView1.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        separatorTextView2.Visibility = ViewStates.Visible;
                    }
                }
                
                // The separator line under the header is hidden for every header row.
                convertView.FindViewById<View>(Resource.Id.separatorView).Visibility = ViewStates.Gone;
            }
            return convertView;
        }

        public override int GetItemViewType(int position)
        {
            // Type 0 is a contact row and type 1 is a header row. ViewTypeCount and both branches
            // of GetView depend on these two values.
            if (!m_HeadersDictionary.ContainsKey(position))
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// With two view types, the ListView keeps header views and contact views in separate
        /// recycling pools. As a result, convertView always matches the layout expected by the
        /// branch in GetView.
        /// </summary>
        public override int ViewTypeCount
        {
            get
            {
                return 2;
            }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        #region ISectionIndexer

        /// <summary>
        /// A section inside the array returns its header position. Any section index at or past the
        /// end returns m_IndexerSections.Length - 1.
        /// </summary>
        public int GetPositionForSection(int section)
        {
            if (section < m_IndexerSections.Length)
            {
                return m_IndexerSections[section];
            }
            return m_IndexerSections.Length - 1;
        }

        /// <summary>
        /// Scans the sections in order and keeps the last one whose start is at or before the
        /// position. For starts [0, 5, 12] and position 7: section 0 (start 0) and section 1 (start
        /// 5) pass, then start 12 is greater than 7 and stops the scan, so the result is 1. With no
        /// sections at all, the result is 0.
        /// </summary>
        public int GetSectionForPosition(int position)
        {
            int sectionIndex = 0;
            for (int i = 0; i < m_IndexerSections.Length; i++)
            {
                if (GetPositionForSection(i) > position)
                {
                    break;
                }
                sectionIndex = i;
            }

            return sectionIndex;
        }

        /// <summary>
        /// Returns the array built in SetContactsListDictionary itself, not a copy.
        /// </summary>
        public Java.Lang.Object[] GetSections()
        {
            return m_IndexerSectionsObjects;
        }

        #endregion
    }

    /// <summary>
    /// Holds references to the views of one contact row, so binding code can reach them without
    /// searching the layout again. Deriving from Java.Lang.Object allows an instance to be passed
    /// to Android APIs that take Java objects.
    /// </summary>
    public class ContactViewHolder : Java.Lang.Object
    {
        //Common:
        public TextView UpdateTimeTextView { get; set; }
        public TextView DisplayNameTextView { get; set; }
        public TextView TimesContactedTextView { get; set; }
        public LinearLayout WrittenStateLinearLayout { get; set; }
        public TextView WrittenStateTextView { get; set; }
        public AnimationDrawable AnimationDrawable { get; set; }
        public LinearLayout ContactAutomaticIconsLinearLayout { get; set; }
        public LinearLayout ContactAutomaticIconsLinearLayout2 { get; set; }
        public LinearLayout ContactAutomaticIconsInternalLinearLayout { get; set; }
        public LinearLayout ContactAutomaticIconsInternalLinearLayout2 { get; set; }
        public ImageView ContactPhotoCrunchedByMeImageView { get; set; }
        public ImageView StarFavouriteImage { get; set; }
        public ImageView RecentCallsDataImageView { get; set; }
        public LinearLayout RecentCallsDataLinearLayout { get; set; }
        public ImageView MoreImageView { get; set; }
        public ImageView ColorStateImageView { get; set; }
        public ImageView AppleIcon { get; set; }
        public ImageView AppleIcon2 { get; set; }
        public ImageView ContactPhotoImageView { get; set; }
        public ImageView ContactImageBackgroundImageView { get; set; }
        public ImageView IconChargingOrBatteryLowImageView { get; set; }
        public ImageView IconChargingOrBatteryLowImageView2 { get; set; }
        public ImageView IconMuteOrVibrateImageView { get; set; }
        public ImageView IconMuteOrVibrateImageView2 { get; set; }
        public ImageView IconAirplaneOrNoConnectivityImageView { get; set; }
        public ImageView SuggestedActionImageView { get; set; }
        public LinearLayout SuggestedActionLayout { get; set; }
        public ImageView IconCallTypeImageView { get; set; }
        
        public TextView LastUpdateTimeTextView { get; set; }
        public TextView CallTimeTextView { get; set; }
        public TextView CallAmountTextView { get; set; }
        
        //Actions screen:
        public LinearLayout ToolbarLinearLayout { get; set; }
        public View HighLightBottomSms { get; set; }
        public View HighLightBottomCall { get; set; }
        public View HighLightBottomWhatsapp { get; set; }
        public LinearLayout ContactRowSmallLinearLayout { get; set; }
        public RelativeLayout DisplayContactDetailsRelativeLayout { get; set; }
        public RelativeLayout ActionWhatsappRelativeLayout { get; set; }
        public ImageView WhatsAppImageView { get; set; }
        public RelativeLayout ActionEmailRelativeLayout { get; set; }
        public ImageView EmailImageView { get; set; }
        public RelativeLayout ActionSmsRelativeLayout { get; set; }
        public ImageView SmsImageView { get; set; }
        public RelativeLayout ActionCatchRelativeLayout { get; set; }
        public ImageView CatchImageView { get; set; }
        public RelativeLayout ActionCallRelativeLayout { get; set; }
        public ImageView CallImageView { get; set; }
        public RelativeLayout ActionCrunchRelativeLayout { get; set; }
        public RelativeLayout SendInviteRelativeLayout { get; set; }
        public TextView BtnInviteTextView { get; set; }
        public ImageView InCallAnimationImageView { get; set; }
        public ImageView InCallAnimationCorner { get; set; }
        public ImageView InCallAnimationCornerWrittenState { get; set; }
        public View inCallAnimationBackgroundView { get; set; }
	    public LinearLayout ViewContainerLinearLayout { get; set; }

        public View ContactRowBottomSeparatorView { get; set; }
        public View ContactRowWithHubTopSeparatorView { get; set; }
        public View ContactRowWithHubBottomSeparatorView { get; set; }
        public LinearLayout ContactTimeZoneRelativeLayout { get; set; }
        public LinearLayout ContactTimeZoneRelativeLayout2 { get; set; }
        public TextView ContactTimeZoneTextView { get; set; }
        public TextView ContactTimeZoneTextView2 { get; set; }
        public TextView ContactNoConnectionTextView { get; set; }
        public TextView ContactNoConnectionTextView2 { get; set; }
        public TextView ContactFirstLetterTextView { get; set; }
        public RelativeLayout ContactHubRlativeLayout { get; set; }
        public LinearLayout ContactHubLinearLayout { get; set; }
        public LinearLayout ContactNameAndAutomaticIconsLinearLayout { get; set; }
	    public RelativeLayout ContactRowInCallRelativeLayout { get; set; }
	    public LinearLayout ContactRowBigLinearLayout { get; set; }
        public LinearLayout ContactPhoneNumberAndContactDetailsRow { get; set; }
        public TextView ContactPhonNumberTextView { get; set; }
        public ImageView ContactPhoneNumberImageView { get; set; }
        public LinearLayout ContactMiddleCard { get; set; }
        public ImageView ContactTopCard { get; set; }
        public ImageView ContactBottomCard { get; set; }
    }
}
