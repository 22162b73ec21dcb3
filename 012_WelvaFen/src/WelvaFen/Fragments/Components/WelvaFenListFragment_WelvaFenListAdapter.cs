/*
 * Turns a list of contacts into rows of a ListView. SetContactsList swaps in the backing list and
 * resets the opened row. Count, GetContactByPosition and GetView all read that same list by
 * position. GetView inflates a row layout once, caches its child views in a ContactViewHolder kept
 * in the row's Tag, and attaches click handlers only while creating the row, so a recycled row
 * never gains a second handler. Each call then has s_WelvaFenListRow.BindRow fill the holder from
 * the contact, and highlights the current search text in the name. Every row uses a single view
 * type.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using GlobalUI.Resources;
using WelvaFen.Analytics;
using WelvaFen.Fragments;
using WelvaFen.Helpers;
using WelvaFen.Helpers.Lollipop;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.Notifications;
using WelvaFen.UI;

namespace WelvaFen
{
    class WelvaFenListAdapter : BaseContactsAdapter
    {
        /// <summary>
        /// Starts as an empty list, so Count is 0 and GetView is never asked for a row before
        /// SetContactsList runs.
        /// </summary>
        protected List<Contact> m_WelvaFenContactsList = new List<Contact>();

        public WelvaFenListAdapter(MainActivity activity, LayoutInflater inflater, WelvaFenListFragment welvaFenListFragment) : base(activity, inflater, AnalyticsWindowType.WelvaFenList, welvaFenListFragment, false)
        {
        }

        /// <summary>
        /// Returns the adapter's own list instance rather than a copy. A caller that changes it
        /// changes what Count and GetView report.
        /// </summary>
        public List<Contact> GetContactsList()
        {
            return m_WelvaFenContactsList;
        }

        /// <summary>
        /// Resets m_OpenedPosition to -1, so no row index from the previous data stays marked as
        /// opened. This method raises no change notification itself.
        /// </summary>
        public virtual void SetContactsList(List<Contact> welvaFenContactsList, List<Contact> contactsList)
        {
            this.m_OpenedPosition = -1;

            // When IsNullOrEmpty reports the incoming list as null or empty, a new empty list is
            // stored. Count and the indexers below therefore never read a null list.
            if(welvaFenContactsList.IsNullOrEmpty())
            {
                welvaFenContactsList = new List<Contact>();
            }
      
            m_WelvaFenContactsList = welvaFenContactsList;
        }

        /// <summary>
        /// Rows are not exposed as Java objects; contacts are reached through GetContactByPosition
        /// instead.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// There is no range check. A position outside 0..Count-1 makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override Contact GetContactByPosition(int position)
        {
            return m_WelvaFenContactsList[position];
        }

        public override int Count
        {
            get
            { 
                return m_WelvaFenContactsList.Count;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            int type = GetItemViewType(position);

            ContactViewHolder holder;

            // The contact is fetched before the row view is created or recycled, so a bad position
            // fails before any inflation.
            Contact contact = m_WelvaFenContactsList[position];

            // Only a fresh row is inflated and wired up. All FindViewById lookups and all Click
            // subscriptions happen here once per view object, not on every bind.
            if (convertView == null)
            {
                convertView = m_LayoutInflater.Inflate(Resource.Layout.fragment_welvafen_list_row, parent, false);
                holder = new ContactViewHolder();
                holder.ContactRowBigLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactRowBigLinearLayout);
                // The same ShowContactDetails handler serves every row. The row's current position
                // is written into this layout's Tag on every bind further down.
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
                // The details layout starts hidden on each newly created row.
                holder.DisplayContactDetailsRelativeLayout.Visibility = ViewStates.Gone;
                holder.DisplayContactDetailsRelativeLayout.Click += ShowContactDetails;
                holder.ActionSmsRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionSms);
                holder.ActionSmsRelativeLayout.Click += actionSms_Click;
                holder.HighLightBottomSms = convertView.FindViewById<View>(Resource.Id.highLight_bottomSms);
                holder.SmsImageView = convertView.FindViewById<ImageView>(Resource.Id.ivActionSms);
                holder.ActionCatchRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCatch);
                holder.ActionCatchRelativeLayout.Click += ActionCatchRelativeLayout_Click;
                holder.CatchImageView = convertView.FindViewById<ImageView>(Resource.Id.ivActionCatch);
                // The catch icon is null-checked, so a layout without it still works. When
                // ApplicationLogics.IsPassoverVersion() is true, the icon is swapped for the
                // passover drawable.
                if(holder.CatchImageView != null && ApplicationLogics.IsPassoverVersion())
                {
                    holder.CatchImageView.SetImageResource(Resource.Drawable.contact_row_operation_catch_passover);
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
                // The inCallAnimation view's background must be an AnimationDrawable in the
                // layout; any other drawable makes this cast throw InvalidCastException.
                holder.AnimationDrawable = (AnimationDrawable)holder.InCallAnimationImageView.Background;
                holder.ActionCrunchRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCrunch);
                holder.ActionCrunchRelativeLayout.Click += ActionCrunchRelativeLayout_Click;
                holder.ToolbarLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.toolbarLinearLayout);
                
                // This invite button is hidden and no reference to it is kept. The hub variant on
                // the next line is kept in the holder instead.
                convertView.FindViewById<RelativeLayout>(Resource.Id.rlSendInvite).Visibility = ViewStates.Gone;
                
                holder.SendInviteRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlSendInviteInHub);
                
                holder.ContactTimeZoneRelativeLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout);
                holder.ContactTimeZoneRelativeLayout2 = convertView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout2);
                
                holder.ContactTimeZoneTextView = convertView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView);
                holder.ContactTimeZoneTextView2 = convertView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView2);
                holder.ContactNoConnectionTextView = convertView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView);
                holder.ContactNoConnectionTextView2 = convertView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView2);
                
                holder.ContactPhoneNumberAndContactDetailsRow = convertView.FindViewById<LinearLayout>(Resource.Id.phoneNumberAndContactDetailsRow);
                // The phone-number and details row starts hidden for every created row.
                holder.ContactPhoneNumberAndContactDetailsRow.Visibility = ViewStates.Gone;

                // The holder is stored on the view so that a recycled convertView skips every
                // lookup above.
                convertView.Tag = holder;
            }
            else
            {
                // A recycled row brings the holder that was built when it was first inflated.
                holder = (ContactViewHolder)convertView.Tag;
            }

            // The Tag must be refreshed on every call because a recycled view can move to another
            // position. Handlers attached once at creation only see the right row through this
            // value.
            holder.ContactRowBigLinearLayout.Tag = position;
            
            int openedPosition = this.m_OpenedPosition;

            // BindRow fills every cached view from the contact, using the base class's
            // internet-connected flag and m_MyTimeZone. The position is passed twice, as BindRow's
            // signature takes two index arguments.
            s_WelvaFenListRow.BindRow(m_MainActivity, contact, null, holder, position, position, m_IsInternetConnected, true, false, m_MyTimeZone);
            
            // This runs after BindRow, so the coloured name span is the last thing written to the
            // name view. A null searchText leaves the row as BindRow drew it.
            string searchText = m_MainActivity.searchText;
            if(searchText != null)
            {
                AndroidHelpers.SetColorSpan(holder.DisplayNameTextView, contact.DisplayName, searchText);
            }

            return convertView;
        }

        /// <summary>
        /// Android requires this value to lie in 0..ViewTypeCount-1. With one view type, 0 is the
        /// only valid answer, and every recycled view fits any row.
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

        public override bool HasStableIds
        {
            get
            { 
                return true;
            }
        }
    }
}
