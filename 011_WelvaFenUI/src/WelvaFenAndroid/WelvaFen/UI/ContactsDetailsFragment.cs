/*
 * Shows one contact's details screen and crunch controls. The header is inflated as a list-view
 * header and holds the avatar, star and edit buttons, written state and device-state panels, and
 * below it runs a list of calls, crunches and contact details. OnCreateView binds every header
 * view, sets m_IsFinishedCreate and then calls LoadDetails. LoadDetails picks which panels to show
 * from the contact's fields and builds the list adapter on a thread-pool thread. A CrunchHelper
 * gets GetCurrentContact and UpdateUiChanges as callbacks so it can read the contact and refresh
 * the caller's list. A star toggle sets a flag that OnPause uses to refresh the contacts list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using WelvaFen.UI.ObservableScrollView;
using Object = Java.Lang.Object;
using String = System.String;
using WelvaFen.UI.Helpers;
using System.Runtime.CompilerServices;
using WelvaFen.Logics;
using WelvaFen.Analytics.Helpers;
using WelvaFen.Logics.ConnectionsWithContacts;
using SharedCommuncationObjects;

namespace WelvaFen
{
    /// <summary>
    /// Holds its contact and the caller's list adapter in fields that are set only through the
    /// three-argument constructor. Its views are all looked up once in OnCreateView and then reused
    /// by LoadDetails and the click handlers.
    /// </summary>
    public class ContactDetailsFragment : BaseContactDetailsFragment
    {
        #region Fields

        private const string TAG = "ContactDetailsFragment";
        /// <summary>
        /// Guards LoadDetails. LoadDetails is a public override and can be called before
        /// OnCreateView has found the views, and it does nothing until this is true.
        /// </summary>
        private bool m_IsFinishedCreate;
        /// <summary>
        /// Null unless the three-argument constructor ran. When it is null, OnCreateView restarts
        /// MainActivity instead of building the screen.
        /// </summary>
        private Contact m_Contact;
        private View m_View;
        private View m_InCallAnimation;
        private ImageView m_CrunchImageView;
        private ImageView m_DeviceIsOffImageView;
        private TextView m_ContactNameTextView;
        private TextView m_ContactFirstLetterTextView;
        private ImageView m_RightTitleOperation3ImageView;
        private LinearLayout m_ContactTopImageLinearLayout;
        private LinearLayout m_ContactWrittenStateLinearLayout;
        private TextView m_ContactWrittenStateTextView;
        private TextView m_ContactUpdateTimeTextView;
        private TextView m_ContactNoConnectionTextView;
        private LinearLayout m_SoundMuteOrVibrateAreaLinearLayout;
        private ImageView m_SoundMuteOrVibrateImageView;
        private TextView m_SoundMuteOrVibrateTextView;
        private LinearLayout m_BatteryChargingOrLowAreaLinearLayout;
        private ImageView m_ChargingOrBatteryLowImageView;
        private TextView m_BatteryChargingOrLowTextView;
        private LinearLayout m_TimeZoneAreaLinearLayout;
        private TextView m_TimeZoneTextView;
        private ImageView m_ColorStateImageView;
        private ImageView m_ivAnimationLoading;
        private LinearLayout m_PopupIsLoading;
        private LinearLayout m_DeviceIsInCallLinearLayout;
        private LinearLayout m_DeviceIsOffLinearLayout;
        private LinearLayout m_DeviceStateAndIconsLinearLayout;
        private LinearLayout m_InviteToWelvaFenLinearLayout;
        private LinearLayout m_ContactAutomaticIconsInternalLinearLayout;
        private LinearLayout m_BottomPartLayout;
        private ImageView m_ContactDeviceIsAppleImageView;
      	private CrunchHelper m_CrunchHelper;

        private ImageView topPartShadowIcons;
        private ImageView topPartShadowInCall;
        private ImageView topPartShadowOff;

        private ObservableListView m_ContactDetailsCallsAndCrunchesListView;
        private ContactDetailsCallsAndCrunchesAdapter m_ContactDetailsCallsAndCrunchesAdapter;
        /// <summary>
        /// The list that opened this screen, if any. UpdateUiChanges notifies it after a crunch so
        /// its rows redraw. It may be null.
        /// </summary>
        private BaseAdapter m_ListAdapterToUpdateOnCrunch;
        private LayoutInflater m_LayoutInflater;

        /// <summary>
        /// Set by the star toggle and cleared on each resume. When it is true, OnPause asks
        /// MainActivity to reload its contacts, so the refresh only happens after a star change
        /// made since the last resume.
        /// </summary>
        private bool m_DidChangeStarStatus;

        #endregion

        #region Constructors

        /// <summary>
        /// An instance built this way has no MainActivity or contact.
        /// </summary>
        public ContactDetailsFragment()
        {
        }

        /// <summary>
        /// Only stores the activity that later calls use for resources, navigation and the UI
        /// thread.
        /// </summary>
        public ContactDetailsFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 1 Started");
            m_MainActivity = mainActivity;
            Logger.i(TAG, "C'tor 1 Finished");
        }

        /// <summary>
        /// Chains to the one-argument constructor so m_MainActivity is set before the contact and
        /// the adapter to refresh are stored.
        /// </summary>
        public ContactDetailsFragment(MainActivity mainActivity, Contact currentContact, BaseAdapter listAdapter)
            : this(mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");
            m_Contact = currentContact;
            m_ListAdapterToUpdateOnCrunch = listAdapter;
            Logger.i(TAG, "C'tor 2 Finished");
        }

        #endregion

        #region View methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);

            // Without a contact there is nothing to show. This branch launches a fresh
            // MainActivity, finishes the current one and returns no view.
            if(m_Contact == null)
            {
                m_MainActivity.StartActivity(typeof (MainActivity));
                m_MainActivity.Finish();
                return null;
            }

            // Fills in the contact's phone number from its lookup key before any later step reads
            // it.
            if (string.IsNullOrEmpty(m_Contact.NormalizedPhoneNum))
            {
                AndroidContacts.GetContactsPhoneNumberByLookupKey(m_MainActivity, m_Contact);
            }

            // Passes this fragment's methods as callbacks. The helper then gets the live m_Contact
            // through GetCurrentContact and can refresh the caller's list through UpdateUiChanges
            // after a crunch.
            m_CrunchHelper = new CrunchHelper(m_MainActivity, AnalyticsWindowType.ContactDetails, UpdateUiChanges, GetCurrentContact);
                        
            m_View = inflater.Inflate(Resource.Layout.contact_details, container, false);
            m_View.SetBackgroundColor(global::Android.Graphics.Color.White);

            Analytics_Fragments_Base.TrackScreen(AnalyticsWindowType.ContactDetails);

            m_LayoutInflater = inflater;

            m_ContactDetailsCallsAndCrunchesListView = m_View.FindViewById<ObservableListView>(Resource.Id.lvContactDetailsCalls);

            // Inflated against the list view so it gets list layout parameters, but not attached,
            // because AddHeaderView attaches it. Passing false as the last argument makes the
            // header rows non-selectable, so the top part scrolls with the calls list.
            var listView_HeaderViewGroup = (ViewGroup)inflater.Inflate(Resource.Layout.contact_details_top_part, m_ContactDetailsCallsAndCrunchesListView, false);
            m_ContactDetailsCallsAndCrunchesListView.AddHeaderView(listView_HeaderViewGroup, null, false);

            // Runs before the other lookups. It reads m_Contact.Starred and Id to set up the star
            // button and stores m_RightTitleOperation3ImageView for the favorite toggle.
            InitActionBar(listView_HeaderViewGroup);

            m_BottomPartLayout = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.bottom_part_layout);
            m_ContactNameTextView = listView_HeaderViewGroup.FindViewById<TextView>(Resource.Id.contact_name_text_view);
            m_ContactNoConnectionTextView = listView_HeaderViewGroup.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView);
            m_ContactDeviceIsAppleImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.contact_device_is_apple_image_view);

            //Initializing Loading Linear Layout
            m_PopupIsLoading = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.popupLoadingLinearLayout);
            // All the state panels start hidden. LoadDetails then shows the ones that match the
            // contact.
            m_PopupIsLoading.Visibility = ViewStates.Gone;

            m_DeviceIsOffLinearLayout = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.deviceIsOffLinearLayout);
            m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

            m_DeviceIsInCallLinearLayout = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.deviceIsInCallLinearLayout);
            m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;

            m_DeviceStateAndIconsLinearLayout = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.deviceStateAndIconsLinearLayout);
            m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;

            m_InviteToWelvaFenLinearLayout = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.popupInviteToWelvaFenLinearLayout);
            m_InviteToWelvaFenLinearLayout.Visibility = ViewStates.Gone;

            //Linear Layout - Battery Charing Or Low Area
            m_BatteryChargingOrLowAreaLinearLayout = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.battery_charging_or_low_area_linear_layout);
            m_ChargingOrBatteryLowImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.battery_charging_or_low_image_view);
            m_BatteryChargingOrLowTextView = listView_HeaderViewGroup.FindViewById<TextView>(Resource.Id.battery_charging_or_low_text_view);

            //Linear Layout - Sound Mute or Vibrate Area
            m_SoundMuteOrVibrateAreaLinearLayout = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.sound_mute_or_vibrate_area_linear_layout);
            m_SoundMuteOrVibrateImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.sound_mute_or_vibrate_image_view);
            m_SoundMuteOrVibrateTextView = listView_HeaderViewGroup.FindViewById<TextView>(Resource.Id.sound_mute_or_vibrate_text_view);

            //Linear Layout - Circle Image View
            var contactImageCircleImageView = listView_HeaderViewGroup.FindViewById<UI.CircleImageView>(Resource.Id.contact_avatar_image_view);
            contactImageCircleImageView.SetBorderColor((int)global::Android.Graphics.Color.White);

            m_ContactFirstLetterTextView = listView_HeaderViewGroup.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
            Icons.SetContactAvatar(m_MainActivity, contactImageCircleImageView, m_ContactFirstLetterTextView, m_Contact, "#ffffff", false);

            //Create Whole Screen Clickable
            var wholeScreenRelativeLayout = m_View.FindViewById<ViewGroup>(Resource.Id.whole_screen_relative_layout);
            wholeScreenRelativeLayout.Click += rlWholePage_Click;

            m_ColorStateImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.color_state_image_view);

            m_ContactWrittenStateLinearLayout = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.contactWrittenStateLinearLayout);
            m_ContactWrittenStateTextView = listView_HeaderViewGroup.FindViewById<TextView>(Resource.Id.contactWrittenStateTextView);
           
            m_ContactUpdateTimeTextView = listView_HeaderViewGroup.FindViewById<TextView>(Resource.Id.contactUpdateTimeTextView);

            m_TimeZoneAreaLinearLayout = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.timezone_area_linear_layout);
            m_TimeZoneTextView = listView_HeaderViewGroup.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView);

            m_CrunchImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.ivCrunch);
            Icons.SetCrunchIcon(m_MainActivity, m_Contact, m_CrunchImageView);
            m_CrunchImageView.Click += ivCrunch_Click;
            // The crunch button is hidden for available contacts and shown otherwise. LoadDetails
            // can show it again when the contact is in a call or has the phone off.
            m_CrunchImageView.Visibility = m_Contact.IsAvailable ? ViewStates.Gone : ViewStates.Visible;
            
            m_DeviceIsOffImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.offImage);
            m_InCallAnimation = listView_HeaderViewGroup.FindViewById<View>(Resource.Id.inCallAnimation);

            var inviteFriendLinearLayout = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.btn_invite_friend_linear_layout);
            inviteFriendLinearLayout.Click += inviteIcon_Click;

            //For Future Version
            topPartShadowIcons = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.contact_details_state_and_icons_top_part_shadow_2);
            topPartShadowInCall = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.contact_details_device_in_call_top_part_shadow_2);
            topPartShadowOff = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.contact_details_device_off_top_part_shadow_2);
            topPartShadowIcons.Visibility=ViewStates.Visible;
            topPartShadowInCall.Visibility=ViewStates.Visible;
            topPartShadowOff.Visibility=ViewStates.Visible;

            // Set before LoadDetails so that its guard lets it run.
            m_IsFinishedCreate = true;
            LoadDetails();
            
            Logger.i(TAG, "OnCreateView Finished");

            return m_View;
        }

        public override void OnResume()
        {
            Logger.i(TAG, "OnResume Started");
            base.OnResume();

            m_DidChangeStarStatus = false;

            Logger.i(TAG, "OnResume Finished");
        }

        public override void OnPause()
        {
            Logger.i(TAG, "OnPause Started");
            base.OnPause();

            // PopBackStack with Inclusive pops every back-stack entry down to and including the
            // one named by this class's Java name. Pausing therefore removes this screen's entry.
            m_MainActivity.FragmentManager.PopBackStack(this.Class.Name, PopBackStackFlags.Inclusive);

            if (m_DidChangeStarStatus)
            {
                m_MainActivity.RefreshCurrentFragmentContacts();
            }

            Logger.i(TAG, "OnPause Finished");
        }

        #endregion

        #region Inflate methods

        private void InitActionBar(ViewGroup listView_HeaderViewGroup)
		{
			Logger.i(TAG, "InitActionBar Started");

            // The header's top part takes 44% of the screen height. For example, a 1920 px high
            // screen gives 1920 × 0.44 = 844.8, which the int cast cuts to 844.
            var dHeight = (int)(Resources.DisplayMetrics.HeightPixels * 0.44);
            var tmpLayout = listView_HeaderViewGroup.FindViewById<ViewGroup>(Resource.Id.top_part_external_relative_layout);
            tmpLayout.LayoutParameters.Height = dHeight;

			var screenTitleActionBarLinearView = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.screensTitleActionBarLinearView);
            screenTitleActionBarLinearView.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
			
			var actionBarShadow = listView_HeaderViewGroup.FindViewById<LinearLayout>(Resource.Id.action_bar_shadow_linear_layout);
			actionBarShadow.Visibility = ViewStates.Gone;

			var contactWallpaperCoverImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.contact_details_wallpaper);
			contactWallpaperCoverImageView.SetBackgroundResource(Resource.Drawable.contact_details_wallpaper2);
			
			// The back button, title text views and action icons may be absent from the layout.
			// Each lookup is checked for null before it is used.
			m_BackImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
			if (m_BackImageView != null)
			{
				m_BackImageView.Click += back_Click;
			}
			
			var leftTitlePartTextView = listView_HeaderViewGroup.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
			if (leftTitlePartTextView != null)
			{
				leftTitlePartTextView.Visibility = ViewStates.Gone;
			}

			var screenTitleTextView = listView_HeaderViewGroup.FindViewById<TextView>(Resource.Id.rightTitlePartTextView);
			if (screenTitleTextView != null)
			{
				screenTitleTextView.Visibility = ViewStates.Gone;
			}

		    m_RightTitleOperation3ImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.rightTitleOperation3ImageView);
            if (m_RightTitleOperation3ImageView != null)
            {
                m_RightTitleOperation3ImageView.Click += m_IsFavoriteImageView_Click;

                Drawable drawable = null;

                // Chooses the filled or empty star from theme attributes. The favorite click
                // handler repeats this choice after flipping Starred.
                if (m_Contact.Starred == true)
                    drawable = ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconStarSet);
                else
                    drawable = ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconStarUnset);

                m_RightTitleOperation3ImageView.SetImageDrawable(drawable);
                // The star is shown only for contacts with Id above -1. An Id of -1 or less hides
                // it, because the favorite call uses that Id.
                m_RightTitleOperation3ImageView.Visibility = m_Contact.Id > -1 ? ViewStates.Visible : ViewStates.Gone;
            }
            
			var editContactImageView = listView_HeaderViewGroup.FindViewById<ImageView>(Resource.Id.rightTitleOperation4ImageView);
			if (editContactImageView != null)
			{
                editContactImageView.SetImageDrawable(ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconEdit));
				editContactImageView.Click += editContactImageView_Click;
				editContactImageView.Visibility = ViewStates.Visible;
			}

			Logger.i(TAG, "InitActionBar Finished");
		}

        /// <summary>
        /// Flips the crunch state and redraws the icon before the await so the tap shows at once.
        /// After ExecuteCrunchNew finishes, it redraws again from m_Contact so the icon matches the
        /// state the contact holds at that point.
        /// </summary>
        private async void ivCrunch_Click(object sender, EventArgs e)
        {
            m_Contact.CrunchedState = m_Contact.CrunchedState == CrunchEnum.On ? CrunchEnum.Off : CrunchEnum.On;
            Icons.SetCrunchIcon(m_MainActivity, m_Contact, m_CrunchImageView);
            
            await m_CrunchHelper.ExecuteCrunchNew(m_MainActivity, m_Contact, m_MainActivity);
            Icons.SetCrunchIcon(m_MainActivity, m_Contact, m_CrunchImageView);
        }

        /// <summary>
        /// Sets panel visibility from the contact in a fixed order. It checks non-WelvaFen contacts
        /// first, then Apple devices, then no connection, then in-call, then phone off. It ends by
        /// starting the background load of the calls and details list.
        /// </summary>
        public override void LoadDetails()
        {
            Logger.i(TAG, "LoadDetails Started");
            
            if (!m_IsFinishedCreate)
            {
                return;
            }

            m_BottomPartLayout.Visibility = ViewStates.Visible;

            //Is not in WelvaFen
            if (!m_Contact.IsInWelvaFen)
            {
                m_InviteToWelvaFenLinearLayout.Visibility = ViewStates.Visible;
            } 
                //In WelvaFen
            else
            {

                m_PopupIsLoading.Visibility = ViewStates.Visible;

                m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;
                m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;
                m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

                m_ContactWrittenStateTextView.Text = m_Contact.TextState;
                m_ContactUpdateTimeTextView.Text = HelperMethods.GetLastUpdate(m_MainActivity, m_Contact.TextStateUpdateDate);
                m_ContactWrittenStateLinearLayout.Visibility = ViewStates.Visible;

                // The two true flags are passed as given to pick the availability image for this
                // screen.
                m_ColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(m_MainActivity, m_Contact, true, true));
                m_ColorStateImageView.Visibility = ViewStates.Visible;

                //Set Sound Mute Or Vibrate in Linear Layout
                Icons.PopupSetContactMuteOrVibrate(m_MainActivity, m_Contact.PhoneRingerMode, m_SoundMuteOrVibrateImageView, m_SoundMuteOrVibrateTextView);
                //Set Battery Charging Or Low in Linear Layout
                Icons.PopupSetContactBatteryState(m_MainActivity, m_Contact.BatteryMode, m_Contact.ChargingMode, m_ChargingOrBatteryLowImageView, m_BatteryChargingOrLowTextView);

                m_PopupIsLoading.Visibility = ViewStates.Gone;

                // The state-and-icons panel is the default view. The in-call and phone-off
                // branches below replace it with their own panel.
                m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Visible;
                m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;
                m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

                //Is Apple Phone
                if (m_Contact != null && !String.IsNullOrEmpty(m_Contact.DeviceType) && m_Contact.DeviceType.Equals("Apple"))
                {
                    if (m_ContactAutomaticIconsInternalLinearLayout != null)
                    {
                        m_ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Gone;
                    }

                    m_ContactDeviceIsAppleImageView.Visibility = ViewStates.Visible;
                }
                    //Not Apple Phone
                else
                {
                    //No Connection
                    if ((m_Contact.InternetMode == InternetMode.Darkness) && (m_Contact.ShutPhone == ShutDownMode.Off))
                    {
                        m_ContactNoConnectionTextView.Visibility = ViewStates.Visible;
                       
                        m_SoundMuteOrVibrateAreaLinearLayout.Visibility= ViewStates.Gone;
                        m_BatteryChargingOrLowAreaLinearLayout.Visibility=ViewStates.Gone;
                        m_TimeZoneAreaLinearLayout.Visibility=ViewStates.Gone;
                    }
                        //There is Connection
                    else
                    {
                        //Time Zone handling
                        bool isNotSaneTimezone = Math.Abs((m_Contact.TimeZone + UserUtils.GetMyTimeZone(false))) > 50;
                        bool sameTimezone = Math.Abs(m_Contact.TimeZone - UserUtils.GetMyTimeZone(false)) < 0.0001;

                        // Set TimeZone in Linear Layout
                        if (!isNotSaneTimezone && !sameTimezone)
                        {
                            m_TimeZoneAreaLinearLayout.Visibility = ViewStates.Visible;
                            DateTime currentContactDateTime = DateTime.UtcNow.AddHours(m_Contact.TimeZone);
                            m_TimeZoneTextView.Text = HelperMethods.GetTimeString(m_MainActivity, currentContactDateTime);
                        }
                        else
                        {
                            m_TimeZoneAreaLinearLayout.Visibility = ViewStates.Gone;
                        }

                        // Copies the visibility that the Icons calls above left on each image onto
                        // its surrounding area. An area whose icon was hidden is hidden too.
                        m_BatteryChargingOrLowAreaLinearLayout.Visibility
                            = m_ChargingOrBatteryLowImageView.Visibility;

                        m_SoundMuteOrVibrateAreaLinearLayout.Visibility 
                            = m_SoundMuteOrVibrateImageView.Visibility;
                    }

                    //In Call Mode
                    if (m_Contact.ConversationMode == ConversationMode.Active)
                    {
                        m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;
                        m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Visible;
                        m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

                        m_InCallAnimation.SetBackgroundResource(Resource.Drawable.popup_in_call_animation);
                        // The length filter is installed before the display name is set further
                        // down. TextView applies its filters when text is set, so the name shown
                        // is cut to 13 characters.
                        m_ContactNameTextView.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(13) });

                        // The cast needs the drawable set just above to be an animation list.
                        // Start then begins cycling its frames.
                        var frameAnimation = (AnimationDrawable) m_InCallAnimation.Background;
                        frameAnimation.Start();

                        m_CrunchImageView.Visibility = ViewStates.Visible;
                        Icons.SetCrunchIcon_Popup(m_MainActivity, m_Contact.CrunchedState, m_CrunchImageView);
                    }
                        //Contact is Off
                    else if (m_Contact.ShutPhone == ShutDownMode.On)
                    {
                        m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;
                        m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;
                        m_DeviceIsOffLinearLayout.Visibility = ViewStates.Visible;
                        m_DeviceIsOffImageView.SetImageResource(Resource.Drawable.critical_icon_is_shutdown);

                        m_ContactNameTextView.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(13) });

                        m_CrunchImageView.Visibility = ViewStates.Visible;
                        Icons.SetCrunchIcon_Popup(m_MainActivity, m_Contact.CrunchedState, m_CrunchImageView);
                    }
                }
            }

            m_ContactNameTextView.Text = m_Contact.DisplayName;

            // The crunches, recent calls and details are queried on a thread-pool thread, and the
            // adapter is built there. Only attaching the adapter to the list view goes back to the
            // UI thread.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                var contactsList = new List<Contact> { m_Contact };
                var massages = CommuncationsWithContactsLogics_Crunches.GetCrunchWithContact(contactsList, global::Shared.CrunchType.Text);
                var calls = CommuncationsWithContactsLogics_Crunches.GetCrunchWithContact(contactsList, global::Shared.CrunchType.Call);
                var recentPhoneCalls = CommuncationsWithContactsLogics_Calls.GetRecentPhoneCallsForContact(m_MainActivity, m_Contact);
                // Merges recent phone calls with text and call crunches into the grouped rows the
                // adapter shows.
                var dateToList = SortContactsLogics.SplitContactsIntoGroups_CallsAndCrunches(recentPhoneCalls, massages, calls);
                var detailsList = ContactsLogics.GetInstance().GetContactDetails(m_MainActivity, m_Contact);

                m_ContactDetailsCallsAndCrunchesAdapter = new ContactDetailsCallsAndCrunchesAdapter(m_MainActivity,
                                                                                                    m_LayoutInflater,
                                                                                                    m_Contact,
                                                                                                    dateToList,
                                                                                                    detailsList);

                m_MainActivity.RunOnUiThread(() =>
                {
                    // The fragment may have been removed by the time the background work ends.
                    // Without this check the adapter would be attached to the view of a fragment
                    // that is no longer added.
                    if (!IsAdded)
                        return;
                    m_ContactDetailsCallsAndCrunchesListView.Adapter = m_ContactDetailsCallsAndCrunchesAdapter;
                    m_ContactDetailsCallsAndCrunchesAdapter.NotifyDataSetChanged();
                });
            });
        }
        #endregion

        #region Actions

        private void rlWholePage_Click(object sender, EventArgs e)
        {
        }
        
        private async void inviteIcon_Click(object sender, EventArgs e)
        {
            // Uses the fragment's own Activity rather than m_MainActivity to send the SMS invite.
            await InviteHandler.InviteThroughSms(m_Contact, Activity, AnalyticsWindowType.ContactDetails);
        }

        /// <summary>
        /// Sends 1 to add the contact to favorites when it is not starred and 0 to remove it, then
        /// flips the local flag and redraws the star. For example, Starred false sends 1 and then
        /// becomes true.
        /// </summary>
        private void m_IsFavoriteImageView_Click(object sender, EventArgs eventArgs)
        {
            // Marks the change so OnPause refreshes the contacts list.
            m_DidChangeStarStatus = true;

            MoreActions.AddContactToFavorites(m_MainActivity, m_Contact.Id.ToString(), m_Contact.Starred ? 0 : 1);
            m_Contact.Starred = !m_Contact.Starred;

            if (m_RightTitleOperation3ImageView != null)
            {
                Drawable drawable = null;

                if (m_Contact.Starred == true)
                    drawable = ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconStarSet);
                else
                    drawable = ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconStarUnset);

                m_RightTitleOperation3ImageView.SetImageDrawable(drawable);
            }
        }

        private void rlActionCall_Click(object sender, EventArgs e)
		{
			// Dials the raw PhoneNumber, not the normalized number.
			MoreActions.ActionCall(m_Contact.PhoneNumber, Activity, AnalyticsWindowType.ContactDetails);
		}

        /// <summary>
        /// Callback for CrunchHelper. It ignores sender and always returns this screen's contact.
        /// </summary>
        public Contact GetCurrentContact(object sender)
        {
            return m_Contact;
        }
        /// <summary>
        /// Callback for CrunchHelper. It refreshes the list that opened this screen. When no
        /// adapter was given, it does nothing.
        /// </summary>
        public void UpdateUiChanges()
        {
            if (m_ListAdapterToUpdateOnCrunch != null)
            {
                m_ListAdapterToUpdateOnCrunch.NotifyDataSetChanged();
            }
        }

        private void rlActionEmail_Click(object sender, EventArgs e)
        {
            MoreActions.ActionDefaultEmail(m_Contact, Activity, AnalyticsWindowType.ContactDetails);
        }

		/// <summary>
		/// Looks up the phone number first if the normalized one is missing, the same step
		/// OnCreateView takes, before opening WhatsApp.
		/// </summary>
		private void rlActionWhatsapp_Click(object sender, EventArgs e)
		{
			//Case 1 - The Contact Has No Phone Number
			if (string.IsNullOrEmpty(m_Contact.NormalizedPhoneNum))
			{
				AndroidContacts.GetContactsPhoneNumberByLookupKey(Activity, m_Contact);
			}

			MoreActions.ActionWhatsapp(m_Contact, Activity, AnalyticsWindowType.ContactDetails);
		}


        private void rlActionSms_Click(object sender, EventArgs e)
		{
		    // Records the SMS action for analytics, then opens the SMS screen with an empty
		    // message body.
		    Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.ContactDetails, AnalyticsActionType.Sms);
			MoreActions.ActionSms(m_Contact.PhoneNumber, Activity, AnalyticsWindowType.ContactDetails, "");
		}

		private void editContactImageView_Click(object sender, EventArgs e)
		{
			// Opens the contact's entry for viewing, from the edit icon set up in InitActionBar.
			MoreActions.ActionViewContact(m_Contact, m_MainActivity, AnalyticsWindowType.ContactDetails);
		}

        #endregion
    }
}
