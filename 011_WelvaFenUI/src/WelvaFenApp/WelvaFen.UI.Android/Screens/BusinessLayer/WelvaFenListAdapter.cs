/*
 * Shows WelvaFen contacts in a list with one row type and one row per contact, in the order
 * SetContactsList supplies them. SetContactsList stores the list, using an empty list when given
 * null, and resets the opened position. Count, GetContactByPosition and GetView all read that same
 * list by plain index. GetView inflates a row layout only when there is no view to recycle, caches
 * its child views and click handlers in a ContactViewHolder kept on the view's Tag, then passes
 * rendering to the shared WelvaFen row binder. After binding, it highlights any active search text
 * in the contact's name.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Contacts;
using WelvaFen.Analytics;
using WelvaFen.Fragments;
using WelvaFen.Helpers;
using System;
using System.Collections.Generic;

namespace WelvaFen
{
    /// <summary>
    /// WelvaFen list adapter 
    /// </summary>
    class WelvaFenListAdapter : BaseContactsAdapter
    {
        /// <summary>
        /// Static, so every instance shares it; it is read from Global.Resources when the class is
        /// first used, and the subclass sends invitations through it.
        /// </summary>
        protected static Communication.ServerAccessLayer sal = Global.Resources.ServerAccessLayer;
        /// <summary>
        /// Backing list for Count, GetContactByPosition and GetView. It starts empty, and
        /// SetContactsList replaces it with an empty list rather than null, so those members can
        /// always read Count.
        /// </summary>
        protected List<Contact> m_WelvaFenContactsList = new List<Contact>(); 

        #region Constructor

        public WelvaFenListAdapter(MainActivity activity, LayoutInflater inflater, Fragments.WelvaFenListFragment welvaFenListFragment)
            : base(activity, inflater, AnalyticsWindowType.WelvaFen, welvaFenListFragment)
        {
        }

        #endregion
         
        #region Public Methods

        /// <summary>
        /// Hands back the stored list itself, not a copy, so changes made by the caller show up in
        /// the adapter's rows.
        /// </summary>
        public  List<Contact> GetContactsList()
        {
            return m_WelvaFenContactsList;
        }

        /// <summary>
        /// set the contact list for the UI
        /// </summary>
        /// <param name="WelvaFenContactsList">welvafen contacts </param>
        public virtual void SetContactsList(List<Contact> welvaFenContactsList, List<Contact> contactsList)
        {
            // Clears the opened position to -1 before the new data is stored, since an index kept
            // from the old list could point at a different contact.
            m_OpenedPosition = -1;

            // A null or empty input is swapped for a fresh empty list, so Count returns 0 instead
            // of failing on null.
            if (welvaFenContactsList.IsNullOrEmpty())
            {
                welvaFenContactsList = new List<Contact>();
            }

            m_WelvaFenContactsList = welvaFenContactsList;
           
        }

        /// <summary>
        /// Returns null for every position; this adapter's rows are reached by index into the
        /// contact list rather than through Java objects.
        /// </summary>
        public override  Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// Indexes the list directly with no bounds check, so a position outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override Contact GetContactByPosition(int position)
        {
            return m_WelvaFenContactsList[position];
        }


        /// <summary>
        /// One row per contact with no header rows; the subclass overrides this to add headers.
        /// </summary>
        public override int Count
        {
            get
            {
                return m_WelvaFenContactsList.Count;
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
            ContactViewHolder holder;

            // The position maps straight onto the list index, the same mapping used by Count and
            // GetContactByPosition.
            var contact = m_WelvaFenContactsList[position];

            // A null convertView means there is nothing to recycle: the row is inflated, each
            // child view is looked up once and cached in the holder, and click handlers are
            // attached. A recycled view keeps its handlers, which is why they are only added in
            // this branch.
            if (convertView == null) //this is a new view we need to create
            {
                // Passing false for attachToRoot lets the ListView attach the row itself, while
                // parent still supplies the layout parameters.
                convertView = m_LayoutInflater.Inflate(Resource.Layout.fragment_welvafen_list_row, parent, false); ;

                holder = new ContactViewHolder();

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
                // The details area starts hidden each time a row view is created.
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
                /***********************See in call animation*******************/
                holder.ContactRowInCallRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.contactRowInCallRelativeLayout);
                holder.InCallAnimationImageView = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimation);
                holder.InCallAnimationCorner = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimationCorner);
                holder.InCallAnimationCornerWrittenState = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimationCornerWrittenState);
                holder.inCallAnimationBackgroundView = convertView.FindViewById<View>(Resource.Id.inCallAnimationBG);
                // Explicit cast: the inCallAnimation image in the layout must have an
                // AnimationDrawable background, otherwise this throws InvalidCastException.
                holder.AnimationDrawable = (AnimationDrawable)convertView.FindViewById<ImageView>(Resource.Id.inCallAnimation).Background;
                /***********************End of See in call animation*******************/
                holder.ActionCrunchRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCrunch);
                holder.ActionCrunchRelativeLayout.Click += ActionCrunchRelativeLayout_Click;
                holder.ToolbarLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.toolbarLinearLayout);
                // The plain invite button is hidden on this layout, and only its in-hub
                // counterpart is kept in the holder.
                var sendInvite = convertView.FindViewById<RelativeLayout>(Resource.Id.rlSendInvite);
                sendInvite.Visibility = ViewStates.Gone;
                holder.SendInviteRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlSendInviteInHub);
                holder.ContactTimeZoneRelativeLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout);
                holder.ContactTimeZoneRelativeLayout2 = convertView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout2);
                holder.ContactTimeZoneTextView = convertView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView);
                holder.ContactTimeZoneTextView2 = convertView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView2);

                holder.ContactNoConnectionTextView = convertView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView);
                holder.ContactNoConnectionTextView2 = convertView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView2);

                // The else branch reads the holder stored here when the view is recycled.
                convertView.Tag = holder;
            }
            else
            {
                holder = (ContactViewHolder)convertView.Tag;
            }

            // Written on every bind, not only at creation, because a recycled view now stands for
            // a new position while its handlers were attached earlier.
            holder.ContactRowBigLinearLayout.Tag = position;

            /**
             * here we last update the GetView to our viewHolder
             * */
            GlobalUI.Resources.s_WelvaFenListRow.BindRow(m_MainActivity, contact, null, holder, position, position, m_Fragment.GetInternetConnected(), true, false);

            // Highlighting runs after BindRow, so it is applied on top of whatever the binder
            // wrote into the name view. A null query leaves the name as bound.
            string searchQuery = m_MainActivity.searchText;
            if (searchQuery != null)
            {
                AndroidHelpers.setColorSpan(holder.DisplayNameTextView, contact.DisplayName, searchQuery);
            }

            return convertView;
        }

        /// <summary>
        /// All rows share type 0, which matches a ViewTypeCount of 1, so any recycled view can be
        /// reused at any position.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return 0;
        }
        public override int ViewTypeCount
        {
            get
            {
                return 1;
            }
        }
        /// <summary>
        /// Tells the ListView that an item's ID stays tied to the same item across data changes.
        /// </summary>
        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        #endregion
    }
}
