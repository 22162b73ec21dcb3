/*
 * Serves as the shared base for contact list adapters. It inflates a contact row that has an
 * expandable action hub and caches the row's child views in a ContactViewHolder kept on the row's
 * Tag. It also attaches click handlers that find the tapped contact from a position stored in a
 * view Tag and then run call, SMS, WhatsApp, email, invite, catch or crunch actions, each followed
 * by analytics events. Subclasses supply the data through GetContactByPosition. The hub state is a
 * single opened position that is toggled, redrawn with NotifyDataSetChanged and scrolled into
 * view. Crunch and invite results return through small callback classes that post their UI work to
 * the main thread.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using WelvaFen.Fragments;
using WelvaFen.Logics.Calendar;
using WelvaFen.Logics.Catches;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.MyProfile;
using WelvaFen.Logics.Notifications;
using WelvaFen.Logics.PhoneNumberAnimation;
using WelvaFen.UI;
using AnalyticsWindowType = WelvaFen.Analytics.AnalyticsWindowType;
using AnalyticsActionType = WelvaFen.Analytics.AnalyticsActionType;
using Analytics = WelvaFen.Analytics.Analytics;
using WelvaFen.Logics;
using WelvaFen.Helpers;
using WelvaFen.UI.SlideUpTimePicker;
using Android.Util;
using Android.Graphics;
using Android.Graphics.Drawables;
using WelvaFen.Analytics;
using WelvaFen.Logics.PhoneStates;
using System.Collections.Generic;
using WelvaFen.Logics.Crunches;
using WelvaFen.Logics.InviteFriends;

namespace WelvaFen
{
    /// <summary>
    /// Subclasses provide the contacts through GetContactByPosition. GetContactViewHolder is the
    /// helper that builds rows with the shared hub layout and wires every action handler defined
    /// here.
    /// </summary>
    abstract class BaseContactsAdapter : BaseAdapter
    {
        #region Members

        protected LayoutInflater m_LayoutInflater;
        protected MainActivity m_MainActivity;
        protected AnalyticsWindowType m_MainAnalyticsFragment;
        /// <summary>
        /// Position of the row whose hub is expanded, or -1 when none is. Only one position is
        /// held, so opening a row implicitly closes the one opened before it.
        /// </summary>
        protected int m_OpenedPosition = -1;
        protected BaseFragment m_Fragment;
        /// <summary>
        /// Static, so it is shared by every adapter instance and overwritten each time any adapter
        /// is constructed.
        /// </summary>
        protected static double m_MyTimeZone;
        /// <summary>
        /// Static connectivity flag shared by all adapters. It starts as true until
        /// ToggleIsInternetConnected runs, which every constructor does.
        /// </summary>
        protected static bool m_IsInternetConnected = true;
        /// <summary>
        /// When true, the SMS action in an expanded hub is shown even for numbers that are not
        /// mobile.
        /// </summary>
        bool m_IsRecentCallsList;

        #endregion //Members

        #region Methods

        #region Ctor

        /// <summary>
        /// Keeps the activity, inflater, analytics window and owning fragment for the handlers
        /// below. It also refreshes the two static fields as a side effect that every other adapter
        /// sees.
        /// </summary>
        public BaseContactsAdapter(MainActivity mainActivity, LayoutInflater layoutInflater, AnalyticsWindowType mainAnalyticsFragment, BaseFragment fragment, bool isRecentCallsList)
        {
            m_MainActivity = mainActivity;
            m_LayoutInflater = layoutInflater;
            m_MainAnalyticsFragment = mainAnalyticsFragment;
            m_Fragment = fragment;

            BaseContactsAdapter.ToggleIsInternetConnected(m_MainActivity);

            m_MyTimeZone = UserUtils.GetMyTimeZone(false);

            m_IsRecentCallsList = isRecentCallsList;
        }

        #endregion //Ctor

        #region Action Events

        #region Abstract

        public abstract Contact GetContactByPosition(int position);

        #endregion //Abstract

        #region Common Action Events

        /// <summary>
        /// Finds the contact for a click on a hub action layout. The row position is read from an
        /// ancestor's Tag, with three layout shapes tried in order: a RelativeLayout parent, a
        /// LinearLayout grandparent, then a LinearLayout parent. If the last attempt also fails,
        /// its exception propagates to the click handler.
        /// </summary>
        protected Contact GetContact(object sender)
        {
            int position = -1;
            // The sender must be a RelativeLayout, or this cast throws, so only the RelativeLayout
            // action handlers use this helper.
            RelativeLayout layout = (RelativeLayout)sender;

            try
            {
                // A wrong cast, a null Tag or a non-numeric Tag all throw and send control to the
                // next attempt. The Tag goes through ToString before parsing, so a boxed 5 becomes
                // "5" and then 5.
                position = int.Parse(((RelativeLayout)layout.Parent).Tag.ToString());
            }
            catch
            {
                try
                {
                    position = int.Parse(((LinearLayout)layout.Parent.Parent).Tag.ToString());
                }
                catch
                {
                    position = int.Parse(((LinearLayout)layout.Parent).Tag.ToString());
                }
            }

            return GetContactByPosition(position);
        }

        /// <summary>
        /// The id is the position itself, so ids shift whenever the underlying data is reordered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Unlike GetContact, this reads the Tag of the clicked view directly and unboxes it, so
        /// that Tag must hold a boxed int. A null contact makes the click do nothing.
        /// </summary>
        protected void ShowContactDetails(object sender, EventArgs e)
        {
            int position = (int)((View)sender).Tag;
            Contact contact = GetContactByPosition(position);
            if (contact != null)
            {
                // Hides the search keyboard before the details screen is shown.
                m_MainActivity.HideSearchKeyboard();
                ContactDetailsManager.ShowContactDetails(contact, m_MainActivity, this);
            }
        }

        /// <summary>
        /// Starts an SMS-app invite whose outcome reaches InviteFriendsFinished through the
        /// forwarding callback. The analytics window here is fixed to MyCircle_PersonalView rather
        /// than taken from m_MainAnalyticsFragment.
        /// </summary>
        protected virtual void sendInviteRelativeLayout_Click(object sender, EventArgs e)
        {
            Contact contact = GetContact(sender);
            InviteFriendsLogics.InviteThroughSMSApplication(m_MainActivity, contact.PhoneNumber, new InviteFriendsCallbackImpl(this));
            AnalyticsWindowType analyticsWindowType = AnalyticsWindowType.MyCircle_PersonalView;
            Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.SendInvite, null, analyticsWindowType);

            AppsFlyerAnalytics.InvitedSingleContactToApp(m_MainActivity);
        }

        /// <summary>
        /// Callback for the invite result, posted to the UI thread because the Toast must be shown
        /// there. Only a failure produces feedback, and the phone number list is not used.
        /// </summary>
        public void InviteFriendsFinished(List<string> phoneNumbers, bool succeeded)
        {
            m_MainActivity.RunOnUiThread(delegate
                {
                    if (!succeeded)
                    {
                        Toast.MakeText(m_MainActivity, Resource.String.InviteFailure, ToastLength.Long).Show();
                    }
                });
        }

        /// <summary>
        /// Email needs no phone number, so unlike the other actions there is no lookup-key fill
        /// step. Analytics is recorded under the fixed Main_Contacts_AdapterCrunch window.
        /// </summary>
        protected void actionEmail_Click(object sender, EventArgs e)
        {
            Contact contact = GetContact(sender);
            MoreActions.ActionDefaultEmail(m_MainActivity, contact);

            AnalyticsWindowType analyticsWindowType = AnalyticsWindowType.Main_Contacts_AdapterCrunch;
            Analytics_Fragments_WithContacts.ActionTaken(analyticsWindowType, AnalyticsActionType.Email);

            AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);
        }

        protected void actionWhatsapp_Click(object sender, EventArgs e)
        {
            Contact contact = GetContact(sender);
            // When the normalized number is empty, the phone number is filled in from the
            // contact's lookup key before the action runs.
            if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
            {
                AndroidContacts.GetContactsPhoneNumberByLookupKey(m_MainActivity, contact);
            }
            MoreActions.ActionWhatsApp(m_MainActivity, contact);

            AnalyticsWindowType analyticsWindowType = AnalyticsWindowType.Main_Contacts_AdapterCrunch;
            Analytics_Fragments_WithContacts.ActionTaken(analyticsWindowType, AnalyticsActionType.Whatsapp);
            AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);
        }

        /// <summary>
        /// Sends the contact's PhoneNumber to the SMS action after the same lookup-key fill step
        /// used by the other phone-based actions.
        /// </summary>
        protected void actionSms_Click(object sender, EventArgs e)
        {
            Contact contact = GetContact(sender);
            if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
            {
                AndroidContacts.GetContactsPhoneNumberByLookupKey(m_MainActivity, contact);
            }
            MoreActions.ActionSMS(m_MainActivity, contact.PhoneNumber, "");

            AnalyticsWindowType analyticsWindowType = AnalyticsWindowType.Main_Contacts_AdapterCrunch;
            Analytics_Fragments_WithContacts.ActionTaken(analyticsWindowType, AnalyticsActionType.SMS);

            AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);
        }

        /// <summary>
        /// Hands the contact to the activity's catch screen. No analytics event is recorded here.
        /// </summary>
        protected void ActionCatchRelativeLayout_Click(object sender, EventArgs e)
        {
            Contact contact = GetContact(sender);
            m_MainActivity.DisplayCatchFragment(contact);
        }

        /// <summary>
        /// Dials PhoneNumber, fills it from the lookup key first if the normalized number is
        /// missing, then records analytics under the fixed window.
        /// </summary>
        protected void actionCall_Click(object sender, EventArgs e)
        {
            Contact contact = GetContact(sender);
            if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
            {
                AndroidContacts.GetContactsPhoneNumberByLookupKey(m_MainActivity, contact);
            }
            MoreActions.ActionCall(m_MainActivity, contact.PhoneNumber);

            AnalyticsWindowType analyticsWindowType = AnalyticsWindowType.Main_Contacts_AdapterCrunch;
            Analytics_Fragments_WithContacts.ActionTaken(analyticsWindowType, AnalyticsActionType.Call);

            AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);
        }

        /// <summary>
        /// Toggles the contact's crunch state optimistically in memory and redraws. The change is
        /// then sent through CrunchesLogics, and the result comes back to AddCrunchFinished or
        /// RemoveCrunchFinished.
        /// </summary>
        protected void ActionCrunchRelativeLayout_Click(object sender, EventArgs e)
        {
            Contact contact = GetContact(sender);

            // ExecuteCrunch is keyed by NormalizedPhoneNum, so the number has to be resolved
            // before it is called.
            if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
            {
                AndroidContacts.GetContactsPhoneNumberByLookupKey(m_MainActivity, contact);
            }

            // Only NotCrunched counts as not crunched. Any other state toggles back to
            // NotCrunched, for example CrunchedFromPhone becomes NotCrunched with shouldAddCrunch
            // set to false.
            bool shouldAddCrunch = (contact.CrunchedState == ContactCrunchStatus.NotCrunched);

            contact.CrunchedState = shouldAddCrunch? ContactCrunchStatus.CrunchedFromPhone : ContactCrunchStatus.NotCrunched;

            // Redraws straight away so the row reflects the new state before the crunch operation
            // reports back.
            NotifyDataSetChanged();

            CrunchesLogics.ExecuteCrunch(m_MainActivity, contact.NormalizedPhoneNum,
                new CrunchOperationsCallbackImpl(this), shouldAddCrunch);
            // The analytics action is derived from the state just set, so the Crunch event follows
            // NotCrunched→CrunchedFromPhone and the Unchrunch event follows the reverse change.
            Analytics_Fragments_WithContacts.ActionTaken(m_MainAnalyticsFragment, contact.CrunchedState == ContactCrunchStatus.CrunchedFromPhone
                ? AnalyticsActionType.Crunch
                : AnalyticsActionType.Unchrunch);

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Runs the contact's suggested action. The sender must be a LinearLayout whose Tag holds a
        /// boxed int position. A null contact returns without doing anything or recording
        /// analytics.
        /// </summary>
        protected virtual void contactSuggestedActionImageView_Click(object sender, EventArgs e)
        {
            int position = (int)((LinearLayout)sender).Tag;
            Contact contact = GetContactByPosition(position);
            if (contact == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
            {
                AndroidContacts.GetContactsPhoneNumberByLookupKey(m_MainActivity, contact);
            }
            // Suggested action values without a case here do nothing in the switch. The
            // SuggestedAction analytics event after the switch is still recorded for them, as
            // NoValue.
            switch (contact.SuggestedAction)
            {
                case ContactSuggestedAction.Call:
                    MoreActions.ActionCall(m_MainActivity, contact.PhoneNumber);
                    Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.MyCircle_PersonalView, AnalyticsActionType.Call);
                    AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);
                    break;
                case ContactSuggestedAction.Whatsapp:
                    MoreActions.ActionWhatsApp(m_MainActivity, contact);
                    Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.MyCircle_PersonalView, AnalyticsActionType.Whatsapp);
                    AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);
                    break;
                case ContactSuggestedAction.SMS:
                    MoreActions.ActionSMS(m_MainActivity, contact.PhoneNumber, "");
                    Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.MyCircle_PersonalView, AnalyticsActionType.SMS);
                    AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);
                    break;
                case ContactSuggestedAction.Crunch:
                    // Sets the state directly instead of toggling it, then lets subclasses copy it
                    // to other rows of the same contact before the redraw and the server call.
                    contact.CrunchedState = ContactCrunchStatus.CrunchedFromPhone;
                    CrunchAllInstancesOfThisContact(contact);
                    NotifyDataSetChanged();
                    CrunchesLogics.ExecuteCrunch(m_MainActivity, contact.NormalizedPhoneNum, new CrunchOperationsCallbackImpl(this), true);
                    Analytics_Fragments_WithContacts.ActionTaken(m_MainAnalyticsFragment, AnalyticsActionType.Crunch);
                    break;
                case ContactSuggestedAction.Unchrunch:
                    contact.CrunchedState = ContactCrunchStatus.NotCrunched;
                    CrunchAllInstancesOfThisContact(contact);
                    NotifyDataSetChanged();
                    CrunchesLogics.ExecuteCrunch(m_MainActivity, contact.NormalizedPhoneNum, new CrunchOperationsCallbackImpl(this), false);
                    // The state was just set to NotCrunched, so this condition always yields
                    // Unchrunch.
                    Analytics_Fragments_WithContacts.ActionTaken(m_MainAnalyticsFragment, contact.CrunchedState == ContactCrunchStatus.CrunchedFromPhone
                        ? AnalyticsActionType.Crunch
                        : AnalyticsActionType.Unchrunch);
                    break;
            }
            // Recorded for every non-null contact in addition to any per-case event. Crunch and
            // Unchrunch both map to Crunch here.
            Analytics_Fragments_WithContacts.SuggestedAction(m_MainAnalyticsFragment, GetAnalyticsActionFromSuggectedAction(contact.SuggestedAction));
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Empty hook called before the redraw on suggested crunch and uncrunch. Subclasses that
        /// show the same contact in several rows can override it to copy CrunchedState to those
        /// rows.
        /// </summary>
        protected virtual void CrunchAllInstancesOfThisContact(Contact contact)
        {

        }

        #endregion //Common Action Events

        #region Catches Action Events

        /// <summary>
        /// Expands or collapses a row's hub. The clicked view's Tag must hold a boxed int position.
        /// The number is resolved first so PhoneNumbersLogics can classify it as mobile.
        /// </summary>
        protected void openCloseHubImageView_Click(object sender, EventArgs e)
        {
            AnalyticsActionType analyticsAction;
            int position = (int)((View)sender).Tag;
            Contact contact = GetContactByPosition(position);
            if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
            {
                AndroidContacts.GetContactsPhoneNumberByLookupKey(m_MainActivity, contact);
            }

            // Tapping a different row opens it, and because only one position is stored, the
            // previously open row closes on the next redraw.
            if (position != this.m_OpenedPosition)
            {
                analyticsAction = AnalyticsActionType.Expand;
                // Hub visibility is set on the clicked row's own views: SMS shows for mobile
                // numbers or in the recent calls list, and catch shows only for mobile numbers.
                this.m_OpenedPosition = position;

                // sms & catch availability
                bool isMobile = PhoneNumbersLogics.GetIsMobile(contact.PhoneNumber);
                ((View)sender).FindViewById<RelativeLayout>(Resource.Id.rlActionSms).Visibility = (isMobile || m_IsRecentCallsList) ? ViewStates.Visible : ViewStates.Gone;
                ((View)sender).FindViewById<RelativeLayout>(Resource.Id.rlActionCatch).Visibility = isMobile ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                analyticsAction = AnalyticsActionType.Collapse;
                // Tapping the open row again collapses it by resetting to the -1 sentinel.
                this.m_OpenedPosition = -1;
            }

            // Uses the fragment's own analytics name rather than m_MainAnalyticsFragment, and
            // records nothing when there is no fragment.
            if (m_Fragment != null)
            {
                Analytics_Fragments_WithContacts.ActionTaken(m_Fragment.GetMainAnalyticsFragmentName(), analyticsAction);
            }

            // Rebinds all rows so both the newly opened row and the previously opened one redraw.
            NotifyDataSetChanged();

            // Scrolls only after an expand, so the opened hub comes into view.
            if (m_OpenedPosition != -1 && m_Fragment != null)
            {
                m_Fragment.ScrollToPosition(this.m_OpenedPosition);
            }
        }

        #endregion //Catches Action Events

        #endregion //Action Events

        #region Functionality

        /// <summary>
        /// Updates the static flag, so the change applies to every adapter instance at once.
        /// </summary>
        public static void ToggleIsInternetConnected(Context context)
        {
            m_IsInternetConnected = DeviceUtils.IsConnectedToInternet(context);
        }

        /// <summary>
        /// Returns the cached views for a row. When convertView is null, it inflates a new row
        /// through the ref parameter, looks up every child once and subscribes the handlers.
        /// Otherwise it reuses the holder stored on the recycled row's Tag. Because handlers are
        /// attached only when the row is created, a recycled row never gets duplicate
        /// subscriptions, and the binding code must refresh the position Tags that the handlers
        /// read.
        /// </summary>
        protected ContactViewHolder GetContactViewHolder(ref View convertView, ViewGroup parent)
        {
            ContactViewHolder viewHolder;
            if (convertView == null)
            {
                // attachToRoot is false because the list view adds the returned row itself.
                convertView = m_LayoutInflater.Inflate(Resource.Layout.contact_row_small_with_hub, parent, false);
                viewHolder = new ContactViewHolder
                {
                    ViewContainerLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactRowSmallWithHubLinearLayout),
                    ContactRowBottomSeparatorView = convertView.FindViewById<View>(Resource.Id.contactRowSmallBottomSeparatorView),
                    ContactRowWithHubTopSeparatorView = convertView.FindViewById<View>(Resource.Id.contactRowSmallWithHubTopSeparatorView),
                    ContactRowWithHubBottomSeparatorView = convertView.FindViewById<View>(Resource.Id.contactRowSmallWithHubBottomSeparatorView),
                    ContactRowSmallLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contact_row_small_linear_layout),
                    ContactPhotoImageView = convertView.FindViewById<ImageView>(Resource.Id.contactImage),
                    ContactImageBackgroundImageView = convertView.FindViewById<ImageView>(Resource.Id.contactImageBG),
                    ContactFirstLetterTextView = convertView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView),
                    StarFavouriteImage = convertView.FindViewById<ImageView>(Resource.Id.starOnContact),
                    ColorStateImageView = convertView.FindViewById<ImageView>(Resource.Id.contactColorState),
                    ContactNameAndAutomaticIconsLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contact_row_name_and_automatic_states_linear_layout),
                    ContactRowInCallRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.contactRowInCallRelativeLayout),
                    inCallAnimationBackgroundView = convertView.FindViewById<View>(Resource.Id.inCallAnimationBG),
                    InCallAnimationImageView = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimation),
                    InCallAnimationCorner = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimationCorner),
                    InCallAnimationCornerWrittenState = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimationCornerWrittenState),
                    DisplayNameTextView = convertView.FindViewById<TextView>(Resource.Id.contactDisplayName),
                    TimesContactedTextView = convertView.FindViewById<TextView>(Resource.Id.contactTimesContactedTextView),
                    AppleIcon = convertView.FindViewById<ImageView>(Resource.Id.iconApple),
                    AppleIcon2 = convertView.FindViewById<ImageView>(Resource.Id.iconApple2),
                    ContactAutomaticIconsLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIcons),
                    ContactAutomaticIconsLinearLayout2 = convertView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIcons2),
                    ContactAutomaticIconsInternalLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIconsInternal),
                    ContactAutomaticIconsInternalLinearLayout2 = convertView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIconsInternal2),
                    ContactNoConnectionTextView = convertView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView),
                    ContactNoConnectionTextView2 = convertView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView2),
                    ContactTimeZoneRelativeLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout),
                    ContactTimeZoneRelativeLayout2 = convertView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout2),
                    ContactTimeZoneTextView = convertView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView),
                    ContactTimeZoneTextView2 = convertView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView2),
                    IconChargingOrBatteryLowImageView = convertView.FindViewById<ImageView>(Resource.Id.iconChargingOrBatteryLow),
                    IconChargingOrBatteryLowImageView2 = convertView.FindViewById<ImageView>(Resource.Id.iconChargingOrBatteryLow2),
                    IconMuteOrVibrateImageView = convertView.FindViewById<ImageView>(Resource.Id.iconMuteOrVibrate),
                    IconMuteOrVibrateImageView2 = convertView.FindViewById<ImageView>(Resource.Id.iconMuteOrVibrate2),
                    RecentCallsDataLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.recent_calls_linear_layout),
                    RecentCallsDataImageView = convertView.FindViewById<ImageView>(Resource.Id.recentCallsData),
                    IconCallTypeImageView = convertView.FindViewById<ImageView>(Resource.Id.iconCallTypeInCircle),
                    CallTimeTextView = convertView.FindViewById<TextView>(Resource.Id.callTimeInCircle),
                    CallAmountTextView = convertView.FindViewById<TextView>(Resource.Id.callAmountInCircleTextView),
                    SuggestedActionImageView = convertView.FindViewById<ImageView>(Resource.Id.contactSuggestedAction),
                    SuggestedActionLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactSuggestedActionLayout),
                    ContactHubRlativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.contactRowSmallWithHubRelativeLayout),
                    ContactHubLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactRowHubLinearLayout),
                    WrittenStateLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactWrittenStateLinearLayout),
                    WrittenStateTextView = convertView.FindViewById<TextView>(Resource.Id.contactWrittenStateTextView),
                    LastUpdateTimeTextView = convertView.FindViewById<TextView>(Resource.Id.contactUpdateTimeTextView),
                    ToolbarLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.toolbarLinearLayout),
                    DisplayContactDetailsRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlDisplayContactDetails),
                    ContactPhoneNumberAndContactDetailsRow = convertView.FindViewById<LinearLayout>(Resource.Id.phoneNumberAndContactDetailsRow),
                    ContactPhonNumberTextView = convertView.FindViewById<TextView>(Resource.Id.tvContactPhoneNumber),
                    ContactPhoneNumberImageView = convertView.FindViewById<ImageView>(Resource.Id.ivContactPhoneNumber),
                    ActionSmsRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionSms),
                    HighLightBottomSms = convertView.FindViewById<View>(Resource.Id.highLight_bottomSms),
                    SmsImageView = convertView.FindViewById<ImageView>(Resource.Id.ivActionSms),
                    ActionCatchRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCatch),
                    CatchImageView = convertView.FindViewById<ImageView>(Resource.Id.ivActionCatch),
                    ActionCallRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCall),
                    HighLightBottomCall = convertView.FindViewById<View>(Resource.Id.highLight_bottomCall),
                    CallImageView = convertView.FindViewById<ImageView>(Resource.Id.ivActionCall),
                    ActionWhatsappRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionWhatsapp),
                    HighLightBottomWhatsapp = convertView.FindViewById<View>(Resource.Id.highLight_bottomWhatsapp),
                    WhatsAppImageView = convertView.FindViewById<ImageView>(Resource.Id.ivActionWhatsapp),
                    ActionEmailRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionEmail),
                    EmailImageView = convertView.FindViewById<ImageView>(Resource.Id.ivActionEmail),
                    ActionCrunchRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCrunch),
                    SendInviteRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlSendInviteInHub),
                    BtnInviteTextView = convertView.FindViewById<TextView>(Resource.Id.btnInviteTextView),
                };

                // The container is the tap target that toggles the hub, and it is only wired when
                // the layout contains it.
                if (viewHolder.ViewContainerLinearLayout != null)
                {
                    viewHolder.ViewContainerLinearLayout.Click += openCloseHubImageView_Click;
                }

                // The in-call image's background must be an AnimationDrawable, or this cast throws
                // during row creation.
                viewHolder.AnimationDrawable = (AnimationDrawable)viewHolder.InCallAnimationImageView.Background;

                viewHolder.ContactPhonNumberTextView.SetTextIsSelectable(true);

                // Both the phone number row and the details layout open contact details, so each
                // needs an int Tag when the row is bound.
                viewHolder.ContactPhoneNumberAndContactDetailsRow.Click += ShowContactDetails;
                viewHolder.ContactPhoneNumberAndContactDetailsRow.Visibility = ViewStates.Visible;
                viewHolder.DisplayContactDetailsRelativeLayout.Click += ShowContactDetails;

                // The passover build replaces the catch icon with its own drawable.
                if (viewHolder.CatchImageView != null && ApplicationLogics.IsPassoverVersion())
                {
                    viewHolder.CatchImageView.SetImageResource(Resource.Drawable.contact_row_operation_catch_passover);
                }

                viewHolder.ActionSmsRelativeLayout.Click += actionSms_Click;
                viewHolder.ActionCatchRelativeLayout.Click += ActionCatchRelativeLayout_Click;
                viewHolder.ActionCallRelativeLayout.Click += actionCall_Click;
                viewHolder.ActionWhatsappRelativeLayout.Click += actionWhatsapp_Click;
                viewHolder.ActionEmailRelativeLayout.Click += actionEmail_Click;
                viewHolder.ActionCrunchRelativeLayout.Click += ActionCrunchRelativeLayout_Click;

                viewHolder.SendInviteRelativeLayout.Click += sendInviteRelativeLayout_Click;

                viewHolder.SuggestedActionLayout.Click += contactSuggestedActionImageView_Click;

                // Storing the holder on the Tag lets the else branch reuse it for recycled rows.
                convertView.Tag = viewHolder;
            }
            else
            {
                // Assumes the recycled row was created by this method. A convertView whose Tag is
                // not a ContactViewHolder makes this cast throw.
                viewHolder = (ContactViewHolder)convertView.Tag;
            }
            return viewHolder;
        }

        /// <summary>
        /// Crunch-add result, posted to the UI thread. On success it redraws and shows the
        /// activity's success message. On failure it shows a toast and leaves the optimistically
        /// set state unchanged.
        /// </summary>
        public void AddCrunchFinished(string phoneNumber, bool succeeded)
        {
            m_MainActivity.RunOnUiThread(delegate
            {
                if (succeeded)
                {
                    NotifyDataSetChanged();
                    m_MainActivity.ShowCrunchSuccededMessage();
                }
                else
                {
                    Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.CrunchWillBeSentSoon), ToastLength.Short).Show();
                }
            });
        }

        /// <summary>
        /// Crunch-remove result, handled like the add result. Failure shows a toast and keeps the
        /// optimistic NotCrunched state.
        /// </summary>
        public void RemoveCrunchFinished(string phoneNumber, bool succeeded)
        {
            m_MainActivity.RunOnUiThread(delegate
            {
                if (succeeded)
                {
                    NotifyDataSetChanged();
                }
                else
                {
                    Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.CrunchWillBeRemoved), ToastLength.Short).Show();
                }
            });
        }

        #region Invite Friends Callback

        /// <summary>
        /// Adapts the invite operation's callback interface to the adapter and forwards the result
        /// unchanged. It holds a reference to the adapter for as long as the operation keeps the
        /// callback.
        /// </summary>
        private class InviteFriendsCallbackImpl : IInviteFriendsOperations
        {
            private BaseContactsAdapter m_BaseContactsAdapter;

            public InviteFriendsCallbackImpl(BaseContactsAdapter baseContactsAdapter)
            {
                m_BaseContactsAdapter = baseContactsAdapter;
            }

            public void InviteFriendsFinished(List<string> phoneNumbers, bool succeeded)
            {
                m_BaseContactsAdapter.InviteFriendsFinished(phoneNumbers, succeeded);
            }
        }

        #endregion

        #region Crunch Operation Callback

        /// <summary>
        /// Forwards crunch add and remove results to the adapter's methods of the same names, which
        /// handle the UI-thread work.
        /// </summary>
        private class CrunchOperationsCallbackImpl : ICrunchOperations
        {
            private BaseContactsAdapter m_BaseContactsAdapter;

            public CrunchOperationsCallbackImpl(BaseContactsAdapter baseContactsAdapter)
            {
                m_BaseContactsAdapter = baseContactsAdapter;
            }

            public void AddCrunchFinished(string phoneNumber, bool succeeded)
            {
                m_BaseContactsAdapter.AddCrunchFinished(phoneNumber, succeeded);
            }

            public void RemoveCrunchFinished(string phoneNumber, bool succeeded)
            {
                m_BaseContactsAdapter.RemoveCrunchFinished(phoneNumber, succeeded);
            }
        }

        #endregion

        #endregion //Functionality

        #region Others

        /// <summary>
        /// Maps a suggested action to the analytics action. Both crunch directions report Crunch,
        /// and any value not listed falls through to NoValue.
        /// </summary>
        private AnalyticsActionType GetAnalyticsActionFromSuggectedAction(ContactSuggestedAction suggestedAction)
        {
            switch (suggestedAction)
            {
                case ContactSuggestedAction.Call:
                    return AnalyticsActionType.Call;
                case ContactSuggestedAction.Whatsapp:
                    return AnalyticsActionType.Whatsapp;
                case ContactSuggestedAction.SMS:
                    return AnalyticsActionType.SMS;
                case ContactSuggestedAction.Crunch:
                case ContactSuggestedAction.Unchrunch:
                    return AnalyticsActionType.Crunch;
            }
            return AnalyticsActionType.NoValue;
        }

        #endregion //Others

        #endregion //Methods
    }
}
