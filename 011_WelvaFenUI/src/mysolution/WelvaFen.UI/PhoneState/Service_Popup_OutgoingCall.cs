/*
 * Shows a draggable overlay window above other apps with the status of the contact that matches a
 * dialed number, using data fetched from the server. OnCreate builds the window parameters and
 * inflates and wires the views once. A "start" command then looks up the contact, registers a
 * broadcast receiver and runs a synchronous state request (SendContactForUpdating,
 * GetUpdatedState, ParseStatesResponse). It then calls LoadingPopupUI, which adds the view to the
 * window manager, fetches the state again asynchronously and draws it through UpdatePopupUI.
 * m_Contact, initial_conversation_mode and m_OutGoingCallNumber are shared by these steps and the
 * click handlers, and the counter lets only the latest load's 30-second timer close the window.
 * ClosePopup removes the view, unregisters the receiver and clears the running flag; a "stop"
 * command calls it directly, and dragging moves the window and saves its position for the next
 * creation.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using WelvaFen;
using WelvaFen.Communication;
using SharedCommuncationObjects;
using Android.Util;
using System.Threading.Tasks;
using System.Collections.Generic;
using SharedCommuncationObjects.ExternalClassInterfaces;
using DataObjects.DataBaseObjects;
using Android.Graphics;
using WelvaFen.Logics.Contacts;
using System.Diagnostics;
using WelvaFen.Helpers;

namespace WelvaFen.PhoneState
{
    /// <summary>
    /// Declared as a started service: OnBind returns null, and all work is driven by the "view"
    /// extra of the intents passed to OnStartCommand.
    /// </summary>
    [global::Android.App.Service]
    public class Service_Popup_OutgoingCall : Service
    {
        private static string TAG = "Service_Popup_OutgoingCall";
        /// <summary>
        /// Intent extra key whose string value is the dialed number; OnStartCommand reads it to
        /// find the matching contact.
        /// </summary>
        public const string OutGoingNumber = "outGoingNumber";

        /// <summary>
        /// Java-side touch listeners must derive from Java.Lang.Object, so this adapter holds the
        /// service and forwards each event to the service's OnTouch, where the drag state and
        /// window manager are available.
        /// </summary>
        private class PopupOnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            private Service_Popup_OutgoingCall m_Popup;

            public PopupOnTouchListener(Service_Popup_OutgoingCall popup)
            {
                m_Popup = popup;
            }

            public bool OnTouch(View v, MotionEvent e)
            {
                return m_Popup.OnTouch(v, e);
            }
        }

        /// <summary>
        /// Window parameters for the overlay, created in OnCreate, sized by SetPopupHeight, passed
        /// to AddView in LoadingPopupUI and changed in place by OnTouch while dragging.
        /// </summary>
        private global::Android.Views.WindowManagerLayoutParams m_PopupLayoutParams;

        private ServerAccessLayer accessLayer;
        private User user;

        /// <summary>
        /// Contact matched to the dialed number, replaced on every "start" command; a null value
        /// stops the start path before anything is shown, and the click handlers, CrunchHelper and
        /// state updates all read and write this one object.
        /// </summary>
        private Contact m_Contact;

        //the whole popup view
        private View m_InflatedView;
        /// <summary>
        /// Its background is set to the in-call animation drawable and started only when the
        /// contact's conversation mode is Frozen.
        /// </summary>
        private View m_InCallAnimation;

        //contact avatar
        private TextView m_ContactNameTextView;
        private TextView m_ContactWrittenStateTextView;
        private TextView m_ContactUpdateTimeTextView;
        private TextView m_ContactNoConnectionTextView;
        private ImageView m_CrunchImageView;
        private ImageView m_CrunchDeviceIsInCallImageView;
        private ImageView m_CrunchDeviceIsOffImageView;
        private ImageView m_OffImageView;
        private TextView m_CrunchExplanationDeviceIsInCallTextView;
        private TextView m_CrunchExplanationDeviceIsOffTextView;
        private LinearLayout m_SoundMuteOrVibrateAreaLinearLayout;
        private ImageView m_SoundMuteOrVibrateImageView;
        private TextView m_SoundMuteOrVibrateTextView;
        private LinearLayout m_BatteryChargingOrLowAreaLinearLayout;
        private ImageView m_BatteryChargingOrLowImageView;
        private TextView m_BatteryChargingOrLowTextView;
        private LinearLayout m_TimeZoneAreaLinearLayout;
        private TextView m_TimeZoneTextView;
        private ImageView m_ClosePopupImageView;
        private ImageView m_ColorStateImageView;
        private WelvaFen.UI.CircleImageView m_CircleContactImage;

        private ImageView ivAnimationTopPart, ivAnimationLoading;
        private AnimationDrawable animationTopPart, animationLoading;

        /// <summary>
        /// The animation drawables started by LoadingPopupUI and UpdatePopupUI, paired with the
        /// views that hold them in the next list; WaitAndClosePopup stops the top-part animation
        /// and removes it from both lists.
        /// </summary>
        private List<AnimationDrawable> runningAnimations = new List<AnimationDrawable>();
        private List<ImageView> runningAnimationsHolders = new List<ImageView>();

        //layouts
        private RelativeLayout m_TopImageRelativeLayout;
        private global::Android.Widget.LinearLayout m_BottomPartLayout;
        private LinearLayout m_PopupIsLoading;
        private LinearLayout m_DeviceIsInCallLinearLayout;
        private LinearLayout m_DeviceIsOffLinearLayout;
        private LinearLayout m_DeviceStateAndIconsLinearLayout;
        private LinearLayout m_ContactAutomaticIconsInternalLinearLayout;
        private ImageView m_ContactDeviceIsAppleImageView;

        private ImageView topPartShadowIcons;
        private ImageView topPartShadowInCall;
        private ImageView topPartShadowOff;

        /// <summary>
        /// Conversation mode captured in LoadingPopupUI before and after its server fetch;
        /// UpdatePopupUI writes it back onto the contact on every redraw, so later state updates
        /// cannot change which panel is shown.
        /// </summary>
        private ConversationMode initial_conversation_mode;

        /// <summary>
        /// Created once in OnCreate, registered on each "start" command and unregistered only in
        /// ClosePopup.
        /// </summary>
        private MessagesReceiverForPopUp m_MessagesReceiver;

        /// <summary>
        /// Rebuilt on every "start" command with GetContactFunction, so the helper reads whichever
        /// contact m_Contact holds when it runs.
        /// </summary>
        private CrunchHelper _crunchHelper;

        /// <summary>
        /// Load counter, pre-incremented at the end of each completed LoadingPopupUI; each
        /// 30-second close timer keeps its own value and closes the window only if no newer load
        /// has happened since.
        /// </summary>
        private int m_OutGoingCallNumber;

        /// <summary>
        /// True from the first UpdatePopupUI call until ClosePopup removes the view; exposed
        /// through IsShowing.
        /// </summary>
        private bool is_popup_showing = false;

        /// <summary>
        /// Runs once per service instance; every view found here is reused by all later start
        /// commands, so nothing here depends on the dialed number.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
            WelvaFen.Helpers.Logger.i(TAG, "OnCreate Started");

			// Theme and analytics setup run before any view is inflated and before the theme
			// attribute lookup for the details button below.
			ThemesManager.ApplyTheme (this);
            global::WelvaFen.Analytics.Analytics_Popup.Initialize(this);
            global::WelvaFen.Analytics.Analytics_Popup.TrackScreen();
            global::WelvaFen.Analytics.Analytics_Popup.AutoOpen();

            //initiate general variables
            m_PopupLayoutParams = new global::Android.Views.WindowManagerLayoutParams();
            // -1 and -2 are the Android MatchParent and WrapContent values; SetPopupHeight may
            // replace the height with a fraction of the screen.
            m_PopupLayoutParams.Width = -1;
            m_PopupLayoutParams.Height = -2;
            m_PopupLayoutParams.Gravity = GravityFlags.Top | GravityFlags.CenterHorizontal;
			// Phone-type windows are drawn above application windows. NotFocusable keeps key focus
			// with the window behind, and Translucent lets the transparent parts of the layout
			// show what lies beneath.
			m_PopupLayoutParams.Type = global::Android.Views.WindowManagerTypes.Phone;
            m_PopupLayoutParams.Flags = global::Android.Views.WindowManagerFlags.NotFocusable;
            m_PopupLayoutParams.Format = Android.Graphics.Format.Translucent;

            // Restores the last position saved by OnTouch; with Top|CenterHorizontal gravity, X
            // and Y are offsets from the top centre of the screen.
            m_PopupLayoutParams.X = WelvaFen.WelvaFenSharedPreferences.GetPopupLocationX();
			m_PopupLayoutParams.Y = WelvaFen.WelvaFenSharedPreferences.GetPopupLocationY();

            // Needs m_PopupLayoutParams to exist, because it writes its height and gravity.
            SetPopupHeight();

			Android.Views.LayoutInflater inflater = (Android.Views.LayoutInflater)GetSystemService(LayoutInflaterService);
			// Inflated without a parent; the window manager applies m_PopupLayoutParams when
			// LoadingPopupUI adds the view.
			m_InflatedView = inflater.Inflate(global::WelvaFen.Resource.Layout.contact_details_top_part, null);

			//view
			View topPartViewHolder = m_InflatedView.FindViewById<View> (global::WelvaFen.Resource.Id.top_part_external_relative_layout);
			// The listener is set on the root view, so a drag started anywhere on the popup moves
			// the whole window.
			m_InflatedView.SetOnTouchListener (new PopupOnTouchListener (this));
            m_TopImageRelativeLayout = m_InflatedView.FindViewById<RelativeLayout>(global::WelvaFen.Resource.Id.contact_details_top_image_relative_layout);
			m_BottomPartLayout = m_InflatedView.FindViewById<LinearLayout> (global::WelvaFen.Resource.Id.bottom_part_layout);

            //action bar
            LinearLayout actionBar = m_InflatedView.FindViewById<LinearLayout>(global::WelvaFen.Resource.Id.screensTitleActionBarLinearView);
			// The title bar is drawn transparent and its shadow removed so the popup wallpaper
			// shows behind it.
			actionBar.SetBackgroundColor (Color.Transparent);
			
            LinearLayout actionBarShadow = m_InflatedView.FindViewById<LinearLayout>(global::WelvaFen.Resource.Id.action_bar_shadow_linear_layout);
			actionBarShadow.Visibility = ViewStates.Gone;

			ImageView ivWallpaper = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.contact_details_wallpaper);
			ivWallpaper.SetBackgroundResource (global::WelvaFen.Resource.Drawable.popup_wallpaper);

			//animation and buttons
			ivAnimationTopPart = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.ivAnimation);

            // The right-hand title slot becomes the close button, whose click closes the window
            // and records analytics.
            m_ClosePopupImageView = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.rightTitleOperation5ImageView);
			m_ClosePopupImageView.Visibility = ViewStates.Visible;
			m_ClosePopupImageView.SetImageResource (global::WelvaFen.Resource.Drawable.popup_x);
            m_ClosePopupImageView.Click += ivX_Click;

			ImageView ivShowContactDetails = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.leftTitleOperationImageView);
			// The details button is wired only if the layout contains it; its icon comes from the
			// theme attribute popupShowContactDetails.
			if (ivShowContactDetails != null) {
				ivShowContactDetails.SetImageDrawable (global::WelvaFen.ResourcesUtils.resolveDrawable(this,global::WelvaFen.Resource.Attribute.popupShowContactDetails));
				ivShowContactDetails.Click += ShowContactDetails;
				ivShowContactDetails.Visibility = ViewStates.Visible;
			}

			//avatar
            m_CircleContactImage = m_InflatedView.FindViewById<global::WelvaFen.UI.CircleImageView>(global::WelvaFen.Resource.Id.contact_avatar_image_view);
			m_CircleContactImage.SetBorderColor((int)Color.White);

            m_ContactNameTextView = m_InflatedView.FindViewById<TextView>(global::WelvaFen.Resource.Id.contact_name_text_view);
			View contactNameEmptyView = m_InflatedView.FindViewById<View>(global::WelvaFen.Resource.Id.contact_name_empty_view);
			contactNameEmptyView.Visibility = ViewStates.Visible;

            m_DeviceStateAndIconsLinearLayout = m_InflatedView.FindViewById<LinearLayout>(global::WelvaFen.Resource.Id.deviceStateAndIconsLinearLayout);

            m_ColorStateImageView = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.color_state_image_view);
			m_ContactWrittenStateTextView = m_InflatedView.FindViewById<TextView>(global::WelvaFen.Resource.Id.contactWrittenStateTextView);
			m_ContactUpdateTimeTextView = m_InflatedView.FindViewById<TextView>(global::WelvaFen.Resource.Id.contactUpdateTimeTextView);
			LinearLayout contactWrittenStateLinearLayout = m_InflatedView.FindViewById<LinearLayout>(global::WelvaFen.Resource.Id.contactWrittenStateLinearLayout);
			contactWrittenStateLinearLayout.Visibility = ViewStates.Visible;

			m_ContactAutomaticIconsInternalLinearLayout = m_InflatedView.FindViewById<LinearLayout>(global::WelvaFen.Resource.Id.contactAutomaticIconsInternal);
			m_ContactNoConnectionTextView = m_InflatedView.FindViewById<TextView>(global::WelvaFen.Resource.Id.contactNoConnectionTextView);
			m_ContactDeviceIsAppleImageView = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.contact_device_is_apple_image_view);

			m_TimeZoneAreaLinearLayout = m_InflatedView.FindViewById<LinearLayout>(global::WelvaFen.Resource.Id.timezone_area_linear_layout);
			m_TimeZoneTextView = m_InflatedView.FindViewById<TextView>(global::WelvaFen.Resource.Id.contactTimeZoneTextView);

			m_SoundMuteOrVibrateAreaLinearLayout = m_InflatedView.FindViewById<LinearLayout>(global::WelvaFen.Resource.Id.sound_mute_or_vibrate_area_linear_layout);
			m_SoundMuteOrVibrateImageView = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.sound_mute_or_vibrate_image_view);
			m_SoundMuteOrVibrateTextView = m_InflatedView.FindViewById<TextView>(global::WelvaFen.Resource.Id.sound_mute_or_vibrate_text_view);

			m_BatteryChargingOrLowAreaLinearLayout = m_InflatedView.FindViewById<LinearLayout>(global::WelvaFen.Resource.Id.battery_charging_or_low_area_linear_layout);
			m_BatteryChargingOrLowImageView = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.battery_charging_or_low_image_view);
			m_BatteryChargingOrLowTextView = m_InflatedView.FindViewById<TextView>(global::WelvaFen.Resource.Id.battery_charging_or_low_text_view);

			m_PopupIsLoading = m_InflatedView.FindViewById<LinearLayout>(global::WelvaFen.Resource.Id.popupLoadingLinearLayout);

			m_DeviceIsOffLinearLayout = m_InflatedView.FindViewById<LinearLayout>(global::WelvaFen.Resource.Id.deviceIsOffLinearLayout);
			ivAnimationLoading = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.iv_PopupLoadingAnimation);

            m_DeviceIsInCallLinearLayout = m_InflatedView.FindViewById<LinearLayout>(global::WelvaFen.Resource.Id.deviceIsInCallLinearLayout);
            m_OffImageView = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.offImage);

            m_InCallAnimation = m_InflatedView.FindViewById<View>(global::WelvaFen.Resource.Id.inCallAnimation);

            // All three crunch images share one click handler, which toggles the contact's crunch
            // state.
            m_CrunchImageView = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.ivCrunch);
            m_CrunchImageView.Click += ivCrunch_Click;
            
            m_CrunchDeviceIsInCallImageView = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.ivCrunch_device_is_in_call);
            m_CrunchDeviceIsInCallImageView.Click += ivCrunch_Click;
            m_CrunchExplanationDeviceIsInCallTextView = m_InflatedView.FindViewById<TextView>(global::WelvaFen.Resource.Id.crunch_explanation_device_is_in_call_textview);
            m_CrunchExplanationDeviceIsOffTextView = m_InflatedView.FindViewById<TextView>(global::WelvaFen.Resource.Id.crunch_explanation_device_is_off_textview);

            m_CrunchDeviceIsOffImageView = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.ivCrunch_device_is_off);
            m_CrunchDeviceIsOffImageView.Click += ivCrunch_Click;

            //animations
			topPartShadowIcons = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.contact_details_state_and_icons_top_part_shadow_1);
			topPartShadowInCall = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.contact_details_device_in_call_top_part_shadow_1);
			topPartShadowOff = m_InflatedView.FindViewById<ImageView>(global::WelvaFen.Resource.Id.contact_details_device_off_top_part_shadow_1);

			// The top-part shadows of the three panels are made visible here and never hidden
			// again in this class.
			topPartShadowIcons.Visibility = ViewStates.Visible;
			topPartShadowInCall.Visibility = ViewStates.Visible;
			topPartShadowOff.Visibility = ViewStates.Visible;

			accessLayer = WelvaFen.Global.Resources.ServerAccessLayer;

			user = WelvaFen.UserUtils.User;

            // Receiver created now but only registered once a "start" command passes its checks.
            m_MessagesReceiver = new MessagesReceiverForPopUp(this);

            WelvaFen.Helpers.Logger.i(TAG, "OnCreate Finished");
        }

        /// <summary>
        /// Maps the popup-type preference to a height: 0 gives 40% and 1 gives 22% of the display
        /// height, and 2 or any other value keeps WrapContent. On a 1920-pixel display, type 0
        /// gives (int)768.0 = 768 and type 1 gives (int)422.4 = 422 pixels.
        /// </summary>
        private void SetPopupHeight()
        {
            WelvaFen.Helpers.Logger.i(TAG, "SetPopupHeight Started");

            DisplayMetrics displayMetrics = this.Resources.DisplayMetrics;
            int displayHeight = displayMetrics.HeightPixels;

            int popup_type = WelvaFen.WelvaFenSharedPreferences.GetPopupType();

            // Type 2 means the popup is not shown; LoadingPopupUI returns early for the same
            // value, so the height is irrelevant.
            if (popup_type == 2)
            {
                //do nothing
                WelvaFen.Helpers.Logger.i(TAG, "SetPopupHeight Finished");
                return;
            }
            else if (popup_type == 0)//big
            {
                m_PopupLayoutParams.Height = (int)(displayHeight * 0.4);
            }
            else if (popup_type == 1) //small
            {
                // Gravity is set to the same value as in OnCreate, so small popups stay anchored
                // at the top centre.
                m_PopupLayoutParams.Gravity = GravityFlags.Top | GravityFlags.CenterHorizontal;
                m_PopupLayoutParams.Height = (int)(displayHeight * 0.22);
            }

            WelvaFen.Helpers.Logger.i(TAG, "SetPopupHeight Finished");
        }

        /// <summary>
        /// Opens the app's main activity for the current contact, passing "popup" = true and the
        /// contact's normalized number, then closes the overlay; if there is no contact, nothing
        /// happens.
        /// </summary>
        private void ShowContactDetails(object sender, EventArgs e)
        {
            WelvaFen.Helpers.Logger.i(TAG, "ShowContactDetails Started");
            if (m_Contact != null)
            {
                MainActivity act = new MainActivity();

                Intent intentWelvaFenMain = new Intent();
                intentWelvaFenMain.SetAction(Intent.ActionMain);
                intentWelvaFenMain.AddCategory(Intent.CategoryLauncher);
                // NewTask is required when starting an activity from a service context; ClearTask
                // replaces any existing task of the app with this one.
                intentWelvaFenMain.SetFlags(global::Android.Content.ActivityFlags.NewTask | global::Android.Content.ActivityFlags.ClearTask);
                intentWelvaFenMain.PutExtra("popup", true);
                intentWelvaFenMain.PutExtra("contact", m_Contact.NormalizedPhoneNum);
                // The component is named from the package name and the Java class name of
                // MainActivity.
                intentWelvaFenMain.SetComponent(new ComponentName(ApplicationContext.PackageName, act.Class.Name));

                StartActivity(intentWelvaFenMain);

                ClosePopup();
            }
            WelvaFen.Helpers.Logger.i(TAG, "ShowContactDetails Finished");
        }

        /// <summary>
        /// Works only while the view is attached and visible, so repeated calls (close button,
        /// timer, "stop", details button) tear down once. That guard keeps RemoveView and
        /// UnregisterReceiver from running for a view that is no longer attached.
        /// </summary>
        private void ClosePopup()
        {
            WelvaFen.Helpers.Logger.i(TAG, "ClosePopup Started");
            if (m_InflatedView.IsShown)
            {
				global::Android.Views.IWindowManager wm = GetSystemService (global::Android.Content.Context.WindowService).JavaCast<global::Android.Views.IWindowManager> ();
				wm.RemoveView (m_InflatedView);
                WelvaFen.SharedPrefsManager.SavePrefs("isPopUpRunning", "false");
                is_popup_showing = false;
                UnregisterReceiver(m_MessagesReceiver);
                // Passing true also removes any foreground notification this service holds.
                StopForeground(true);
            }

            WelvaFen.Helpers.Logger.i(TAG, "ClosePopup Finished");
        }

        /// <summary>
        /// Passed to CrunchHelper as a delegate so the helper reads m_Contact at the time it needs
        /// it rather than at construction.
        /// </summary>
        private Contact GetContactFunction(object sender)
        {
            WelvaFen.Helpers.Logger.i(TAG, "GetContactFunction Called");
            return m_Contact;
        }

                        
        /// <summary>
        /// Closes first and then records the close event in analytics.
        /// </summary>
        private void ivX_Click(object sender, EventArgs e)
        {
            WelvaFen.Helpers.Logger.i(TAG, "ivX_Click Started");
            ClosePopup();
            global::WelvaFen.Analytics.Analytics_Popup.ButtonClose();

            WelvaFen.Helpers.Logger.i(TAG, "ivX_Click Finished");
        }

        /// <summary>
        /// Dispatches on the "view" extra: "start" loads and shows the popup, "stop" closes it, and
        /// a null intent or any other value does nothing. Every path returns NotSticky, so the
        /// system does not recreate the service with a null intent after killing it.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            WelvaFen.Helpers.Logger.i(TAG, "OnStartCommand Started");
            try
            {
                if (intent != null)
                {
                    switch (intent.GetStringExtra("view"))
                    {
                        case "start":
                            WelvaFen.Helpers.Logger.i(TAG, "OnStartCommand Command Start");
                            // The running flag is written before the connectivity and contact
                            // checks below.
                            WelvaFen.SharedPrefsManager.SavePrefs("isPopUpRunning", "true");

                            string outGoingNumberAsString = intent.GetStringExtra(Service_Popup_OutgoingCall.OutGoingNumber);

                            // Resolves the dialed number to a stored contact; the result is
                            // checked for null only after the connectivity test.
                            m_Contact = ContactsLogics.GetInstance().GetContactByPhoneNumber(this, outGoingNumberAsString);

                            // Without an internet connection no popup is shown and no receiver is
                            // registered.
                            if (!AndroidHelpers.IsConnectedToInternet(this))
                            {
                                WelvaFen.Helpers.Logger.i(TAG, "OnStartCommand Finished");
                                return StartCommandResult.NotSticky;
                            }

                            if (m_Contact == null)
                            {
                                WelvaFen.Helpers.Logger.i(TAG, "OnStartCommand Finished");
                                return StartCommandResult.NotSticky;
                            }
                            // The crunch helper is created for the Popup analytics window type and
                            // with no activity.
                            _crunchHelper = new CrunchHelper(this, global::WelvaFen.Analytics.AnalyticsWindowType.Popup, null, GetContactFunction);
                            // A window left open by an earlier call is removed first, because
                            // adding a view that is already attached to the window manager throws.
                            // waitOneSecond is started without await, so execution continues at
                            // once.
                            if (m_InflatedView.IsShown)
                            {
								global::Android.Views.IWindowManager wm = GetSystemService (global::Android.Content.Context.WindowService).JavaCast<global::Android.Views.IWindowManager> ();
								wm.RemoveView (m_InflatedView);
                                StopForeground(true);
                                waitOneSecond();
                            }

                            // Registers for the "updateMainActivity" broadcast action; ClosePopup
                            // unregisters it.
                            RegisterReceiver(m_MessagesReceiver, new IntentFilter("updateMainActivity"));

                            // Runs the synchronous state request first, so the contact and views
                            // are filled before LoadingPopupUI adds the window and starts its own
                            // asynchronous fetch.
                            SendContactForUpdating();
                            LoadingPopupUI();

                            break;
                        case "stop":
                            WelvaFen.Helpers.Logger.i(TAG, "OnStartCommand Command Stop");
                            ClosePopup();
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Dictionary<string, string> data = new Dictionary<string, string> ();
                data.Add ("action:", intent.Action);
                data.Add ("extra", intent.GetStringExtra ("view"));
            }

            WelvaFen.Helpers.Logger.i(TAG, "OnStartCommand Finished");
            return StartCommandResult.NotSticky;
        }

        /// <summary>
        /// Waits 1000 ms and logs; because it is async void, callers cannot await it, and their own
        /// execution does not pause.
        /// </summary>
        private async void waitOneSecond()
        {
            WelvaFen.Helpers.Logger.i(TAG, "waitOneSecond Started");
            await Task.Delay(1000);
            WelvaFen.Helpers.Logger.i(TAG, "waitOneSecond Finished");
        }

        /// <summary>
        /// Shows the window in its loading state, fetches the contact's full state asynchronously,
        /// redraws, and starts the close timer. It returns early, without showing anything or
        /// bumping the counter, when the contact is missing or not in WelvaFen, or when popup type
        /// is 2.
        /// </summary>
        async private void LoadingPopupUI()
        {
            WelvaFen.Helpers.Logger.i(TAG, "LoadingPopupUI Started");
            if ((m_Contact == null) || !m_Contact.IsInWelvaFen)
            {
                WelvaFen.Helpers.Logger.i(TAG, "LoadingPopupUI Finished - no contact, or not in welvafen");
                return;
            }

            int popupType = WelvaFen.WelvaFenSharedPreferences.GetPopupType();
            if (popupType == 2)
            {
                WelvaFen.Helpers.Logger.i(TAG, "LoadingPopupUI Finished - user asked to not display the popup");
                return;
            }

            // Type 0 (big) shows the top image area and type 1 (small) hides it; other values
            // leave it as it is.
            if (popupType == 0)
            {
                m_TopImageRelativeLayout.Visibility = ViewStates.Visible;
            }
            else if (popupType == 1)
            {
                m_TopImageRelativeLayout.Visibility = ViewStates.Gone;

            }
            m_BottomPartLayout.Visibility = ViewStates.Visible;

            m_CircleContactImage.Visibility = ViewStates.Gone;

            // Captured before the fetch so UpdatePopupUI has a mode to restore even if the request
            // fails.
            this.initial_conversation_mode = m_Contact.ConversationMode;

            m_PopupIsLoading.Visibility = ViewStates.Visible;

            ivAnimationLoading.Visibility = ViewStates.Visible;
            ivAnimationLoading.SetImageResource(global::WelvaFen.Resource.Drawable.popup_loading_animation);
            // The image resource is an animation list; its drawable and view are recorded so
            // WaitAndClosePopup or later cleanup can find them.
            animationLoading = ivAnimationLoading.Drawable as AnimationDrawable;
            animationLoading.Start();
            runningAnimations.Add(animationLoading);
            runningAnimationsHolders.Add(ivAnimationLoading);

            m_ContactNameTextView.Text = m_Contact.DisplayName;

            // All three state panels stay hidden while loading; UpdatePopupUI chooses which one to
            // show.
            m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;
            m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;
            m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

            m_CrunchImageView.Visibility = ViewStates.Gone;
            m_CrunchExplanationDeviceIsInCallTextView.Visibility = ViewStates.Visible;
            m_CrunchExplanationDeviceIsOffTextView.Visibility = ViewStates.Visible;

			global::Android.Views.IWindowManager wm = GetSystemService (global::Android.Content.Context.WindowService).JavaCast<global::Android.Views.IWindowManager> ();
			// From here the view is shown, so ClosePopup and the re-show check in OnStartCommand
			// will remove it.
			wm.AddView (m_InflatedView, m_PopupLayoutParams);

            List<string> list = new List<string>();
            list.Add(m_Contact.NormalizedPhoneNum);
            // Requests the full state of the single normalized number.
            var result = await Global.Resources.ServerAccessLayer.States.GetContactsFullStatesAsync(this,list,false);

            // On success the first returned state is copied into the contact; an empty list leaves
            // the contact unchanged, but it is still saved and its mode recaptured.
            if (result.Status == BaseResponse<List<State>>.ResponseStatus.Success)
            {
                if (result.Content != null && result.Content.Count > 0)
                {
                    State updatedContact = result.Content[0];
                    HelperMethods.UpdateStateLikeObject(updatedContact, m_Contact);
                    m_Contact.IsInWelvaFen = true;
                }
                DAL.UpdateWelvaFenContact(m_Contact.ToWelvaFenContact());
                this.initial_conversation_mode = m_Contact.ConversationMode;
            }
            // Runs whether or not the fetch succeeded; on failure the popup shows the contact's
            // existing data.
            UpdatePopupUI(m_Contact);

            WelvaFen.Helpers.Logger.i(TAG, "LoadingPopupUI - Befire WaitAndClosedPopup");
            // Pre-increment: the first load moves the counter from 0 to 1 and passes 1. If a
            // second call loads within 30 seconds, the counter becomes 2, the first timer sees 2 ≠
            // 1 and returns, and only the second timer closes the window.
            WaitAndClosePopup(++this.m_OutGoingCallNumber);
            WelvaFen.Helpers.Logger.i(TAG, "LoadingPopupUI Finished");
        }

        /// <summary>
        /// Redraws every section from the contact: written state, last-update time, ringer,
        /// battery, availability, and then one of three panels. The Frozen conversation mode gives
        /// the in-call panel, ShutPhone On gives the off panel, and otherwise the states-and-icons
        /// panel is shown. Apple devices always get the states-and-icons panel with the Apple
        /// image.
        /// </summary>
        private void UpdatePopupUI(Contact contact)
        {
            WelvaFen.Helpers.Logger.i(TAG, "UpdatePopupUI Started");
            this.is_popup_showing = true;
            // Overwrites the contact's mode with the captured one, so updates from
            // UpdateUIOnReceive or ParseStatesResponse cannot switch the in-call panel on or off.
            contact.ConversationMode = initial_conversation_mode;

            m_ContactNoConnectionTextView.Visibility = ViewStates.Gone;

            m_ContactWrittenStateTextView.Text = contact.TextState;
            m_ContactUpdateTimeTextView.Text = HelperMethods.GetLastUpdate(this, contact.TextStateUpdateDate);

			// These helpers set the icon views; later, the enclosing areas copy the icons'
			// visibility.
			Icons.PopupSetContactMuteOrVibrate (this, contact.PhoneRingerMode, m_SoundMuteOrVibrateImageView, m_SoundMuteOrVibrateTextView);
			Icons.PopupSetContactBatteryState (this, contact.BatteryMode, contact.ChargingMode, m_BatteryChargingOrLowImageView, m_BatteryChargingOrLowTextView);

            Icons.GetAvailabilityImage_Popup(contact.Availability, m_ColorStateImageView);

            // Each call sets and starts the top-part animation and appends it to the tracking
            // lists.
            ivAnimationTopPart.Visibility = ViewStates.Visible;
            ivAnimationTopPart.SetImageResource(global::WelvaFen.Resource.Drawable.popup_animation);
            animationTopPart = ivAnimationTopPart.Drawable as AnimationDrawable;
            animationTopPart.Start();
            runningAnimations.Add(animationTopPart);
            runningAnimationsHolders.Add(ivAnimationTopPart);

            m_PopupIsLoading.Visibility = ViewStates.Gone;

            m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Visible;
            m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;
            m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

            // For "Apple" devices the automatic-icons area is replaced by the Apple image, and
            // none of the connection, time-zone or panel logic below runs.
            if (!TextUtils.IsEmpty(contact.DeviceType) && contact.DeviceType.Equals("Apple"))
            {
                if (m_ContactAutomaticIconsInternalLinearLayout != null)
                {
                    m_ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Gone;
                }
                m_ContactDeviceIsAppleImageView.Visibility = ViewStates.Visible;
            }
            else
            {
                if (m_ContactAutomaticIconsInternalLinearLayout != null)
                {
                    m_ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Visible;
                }
                m_ContactDeviceIsAppleImageView.Visibility = ViewStates.Gone;

                // No connection while the phone is not shut down shows the no-connection text and
                // hides the ringer, battery and time-zone areas.
                if (contact.InternetMode == InternetMode.NoConnection && contact.ShutPhone == ShutDownMode.Off)
                {
                    m_ContactNoConnectionTextView.Visibility = ViewStates.Visible;

                    m_SoundMuteOrVibrateAreaLinearLayout.Visibility = ViewStates.Gone;
                    m_BatteryChargingOrLowAreaLinearLayout.Visibility = ViewStates.Gone;
                    m_TimeZoneAreaLinearLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    //get contact time zone
                    if ((Math.Abs(contact.TimeZone + UserUtils.GetMyTimeZone(false)) < 50) &&
                        (Math.Abs(contact.TimeZone - UserUtils.GetMyTimeZone(false)) > 0.0001))
                    {
                        // Reached when |contact + local| < 50 and |contact − local| > 0.0001. For
                        // example, contact -5 and local 2 give |−3| < 50 and 7 > 0.0001, so the
                        // area shows UtcNow shifted by −5 hours; equal zones hide it.
                        m_TimeZoneAreaLinearLayout.Visibility = ViewStates.Visible;
                        DateTime contactLocalTime = DateTime.UtcNow.AddHours(contact.TimeZone);
                        m_TimeZoneTextView.Text = HelperMethods.GetTimeString(this, contactLocalTime);
                    }
                    else
                    {
                        m_TimeZoneAreaLinearLayout.Visibility = ViewStates.Gone;
                    }
                    // Each area takes the visibility its icon received from the Icons helpers, so
                    // an area is hidden exactly when its icon was hidden.
                    m_BatteryChargingOrLowAreaLinearLayout.Visibility = m_BatteryChargingOrLowImageView.Visibility;
                    m_SoundMuteOrVibrateAreaLinearLayout.Visibility = m_SoundMuteOrVibrateImageView.Visibility;
                }

                int popupType = WelvaFen.WelvaFenSharedPreferences.GetPopupType();

                // Frozen is tested before ShutPhone, so a contact that matches both gets the
                // in-call panel.
                if (contact.ConversationMode == ConversationMode.Frozen)
                {
                    m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;
                    m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Visible;
                    m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

                    // The in-call animation is set as the view's background and started on each
                    // redraw in this mode.
                    m_InCallAnimation.SetBackgroundResource(global::WelvaFen.Resource.Drawable.popup_in_call_animation);
                    AnimationDrawable animation = m_InCallAnimation.Background as AnimationDrawable;
                    animation.Start();

                    m_CrunchImageView.Visibility = ViewStates.Visible;
					Icons.SetCrunchIcon_Popup(this, contact.CrunchedState, m_CrunchImageView);
                    global::WelvaFen.Analytics.Analytics_Popup.AutoCrunchOffered();
                }
                else if (contact.ShutPhone == ShutDownMode.On)
                {
                    m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;
                    m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;
                    m_DeviceIsOffLinearLayout.Visibility = ViewStates.Visible;
                    // The off panel shows the shutdown icon; in both panels the crunch icon
                    // reflects the contact's current CrunchedState.
                    m_OffImageView.SetImageResource(global::WelvaFen.Resource.Drawable.critical_icon_is_shutdown);

                    m_CrunchImageView.Visibility = ViewStates.Visible;
					Icons.SetCrunchIcon_Popup(this, contact.CrunchedState, m_CrunchImageView);
                    global::WelvaFen.Analytics.Analytics_Popup.AutoCrunchOffered();
                }
            }

            WelvaFen.Helpers.Logger.i(TAG, "UpdatePopupUI Finished");
        }

        /// <summary>
        /// Waits 30 seconds, then closes only if no newer load has bumped the counter. After
        /// closing, it stops the top-part animation, removes it and its view from the tracking
        /// lists, and clears the image.
        /// </summary>
        async private void WaitAndClosePopup(int number)
        {
            WelvaFen.Helpers.Logger.i(TAG, "WaitAndClosePopup Started");
            await Task.Delay(30000);

            if (this.m_OutGoingCallNumber != number)
            {
                WelvaFen.Helpers.Logger.i(TAG, "WaitAndClosePopup Finished - another number");
                return;
            }

            ClosePopup();
            if (animationTopPart != null)
            {
                animationTopPart.Stop();
                runningAnimations.Remove(animationTopPart);
								
                ivAnimationTopPart.SetImageDrawable(null);
                ivAnimationTopPart.ClearAnimation();
                runningAnimationsHolders.Remove(ivAnimationTopPart);
            }

            WelvaFen.Helpers.Logger.i(TAG, "WaitAndClosePopup Finished");
        }

        /// <summary>
        /// Toggles the crunch state right away: CrunchOn becomes CrunchOff, and any other value
        /// becomes CrunchOn. The icon is redrawn, the helper is awaited, and the icon is redrawn
        /// again from whatever state m_Contact holds afterwards. It relies on m_Contact and
        /// _crunchHelper having been set by a "start" command.
        /// </summary>
        private async void ivCrunch_Click(object sender, EventArgs e)
        {
            WelvaFen.Helpers.Logger.i(TAG, "ivCrunch_Click Started");
			m_Contact.CrunchedState = m_Contact.CrunchedState == CrunchEnum.CrunchOn ? CrunchEnum.CrunchOff : CrunchEnum.CrunchOn;
			Icons.SetCrunchIcon_Popup (this, m_Contact.CrunchedState, m_CrunchImageView);
			await _crunchHelper.ExecuteCrunchNew(this, m_Contact, (Activity)null);
			//fixing the arrow icon remove after success operation
			Icons.SetCrunchIcon_Popup(this, m_Contact.CrunchedState, m_CrunchImageView);
            WelvaFen.Helpers.Logger.i(TAG, "ivCrunch_Click Finished");
        }

        /// <summary>
        /// Builds a selective-update request for the single current number with an empty removal
        /// list; OnStartCommand has already checked that m_Contact is not null.
        /// </summary>
        private void SendContactForUpdating()
        {
            WelvaFen.Helpers.Logger.i(TAG, "SendContactForUpdating Started");
            List<string> contacts_to_add = new List<string>();
            contacts_to_add.Add(m_Contact.NormalizedPhoneNum);

            List<string> contacts_to_remove = new List<string>();

            RequestContactsStates _RequestContactsStates = new RequestContactsStates()
            {
                PhoneNumbers = contacts_to_add,
                PhoneNumbersToRemove = contacts_to_remove,
                UpdateInterestredNumbers = true,
                UseSelectiveUpdate = true
            };

            GetUpdatedState(_RequestContactsStates);
            WelvaFen.Helpers.Logger.i(TAG, "SendContactForUpdating Finished");
        }

        /// <summary>
        /// Blocks the calling thread on the synchronous server request. On success it converts the
        /// returned times to local time and parses the states; on failure nothing changes and
        /// LoadingPopupUI fills the popup later.
        /// </summary>
        private void GetUpdatedState(RequestContactsStates requestContactsStatesList)
        {
            WelvaFen.Helpers.Logger.i(TAG, "GetUpdatedState Started");
            
            var result = WelvaFen.Global.Resources.ServerAccessLayer.States.GetContactsFullStates(this, requestContactsStatesList, true);
            if (result.Status == BaseResponse<List<State>>.ResponseStatus.Success)
            {
                HelperMethods.ToLocalTime(result.Content);
                // The returned Task is not awaited, so this method returns once
                // ParseStatesResponse reaches its first pending await.
                ParseStatesResponse(result);
            }

            WelvaFen.Helpers.Logger.i(TAG, "GetUpdatedState Finished");
        }

        /// <summary>
        /// Copies every returned state into the same m_Contact, so with several states the last one
        /// wins. It saves the contact after each copy and then redraws once; states are skipped
        /// while the contact is missing or not in WelvaFen.
        /// </summary>
        async public Task ParseStatesResponse(BaseResponse<List<State>> result)
        {
            WelvaFen.Helpers.Logger.i(TAG, "ParseStatesResponse Started");
            foreach (State state in result.Content)
            {
                if (m_Contact == null || !m_Contact.IsInWelvaFen)
                {
                    continue;
                }
                HelperMethods.UpdateStateLikeObject(state, m_Contact);
                await DAL.UpdateWelvafenContactByContactAsync(m_Contact);
            }

            UpdatePopupUI(m_Contact);

            WelvaFen.Helpers.Logger.i(TAG, "ParseStatesResponse Finished");
        }

        /// <summary>
        /// True between the first redraw and the window's removal by ClosePopup.
        /// </summary>
        public bool IsShowing()
        {
            return this.is_popup_showing;
        }

        /// <summary>
        /// Applies a pushed state to the current contact and marks it as in WelvaFen with a
        /// connection, which rules out the no-connection branch of UpdatePopupUI. It then saves the
        /// contact and redraws; with no contact it does nothing.
        /// </summary>
        public async void UpdateUIOnReceive(State state)
        {
            WelvaFen.Helpers.Logger.i(TAG, "UpdateUIOnReceive Started");
            if (m_Contact != null)
            {
                state.SaveToExternalObject(m_Contact);
                m_Contact.IsInWelvaFen = true;
                m_Contact.InternetMode = InternetMode.Yes;
                await DAL.UpdateWelvafenContactByContactAsync(m_Contact);
                UpdatePopupUI(m_Contact);
            }
            WelvaFen.Helpers.Logger.i(TAG, "UpdateUIOnReceive Finished");
        }

        /// <summary>
        /// No binding is offered; the service is controlled only through start intents.
        /// </summary>
        public override global::Android.OS.IBinder OnBind(Intent intent)
        {
            return null;
        }


        /// <summary>
        /// Offset between the finger's raw screen position and the window or view origin, recorded
        /// on Down and reused on every Move.
        /// </summary>
        private int _xDelta;
        private int _yDelta;

        /// <summary>
        /// Drags the overlay window. On Down it stores finger minus window position; on each Move
        /// it sets the position to finger minus that offset. Window X=0, Y=100 with Down at (300,
        /// 150) gives delta (300, 50), and a Move to (340, 400) gives X=40, Y=350. Every move is
        /// applied through the window manager and saved for OnCreate; all events are consumed.
        /// </summary>
        public bool OnTouch(View view, MotionEvent e)
        {
            // The cast holds because the view was added through the window manager with
            // WindowManagerLayoutParams.
            WindowManagerLayoutParams layoutParams = (WindowManagerLayoutParams)view.LayoutParameters;

            int x = (int)e.RawX;
            int y = (int)e.RawY;

            switch (e.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    _xDelta = x - layoutParams.X;
                    _yDelta = y - layoutParams.Y;
                    break;
                case MotionEventActions.Move:
                    layoutParams.X = x - _xDelta;
                    layoutParams.Y = y - _yDelta;
                    view.LayoutParameters = layoutParams;
                    global::Android.Views.IWindowManager wm = GetSystemService (Context.WindowService).JavaCast<global::Android.Views.IWindowManager> ();
					wm.UpdateViewLayout (view, layoutParams);
					WelvaFen.WelvaFenSharedPreferences.SetPopupLocationX (layoutParams.X);
					WelvaFen.WelvaFenSharedPreferences.SetPopupLocationY (layoutParams.Y);
                    break;
                case MotionEventActions.Cancel:
                    break;
                case MotionEventActions.Outside:
                    break;
                case MotionEventActions.Pointer1Down:
                    break;
                case MotionEventActions.Pointer1Up:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Margin-based version of the drag for the top_part_external_relative_layout view inside a
        /// FrameLayout; any other view gets false, so the event is not consumed. With LeftMargin=10
        /// and Down at raw x=60, the delta is 50, and a Move to x=200 sets LeftMargin=150.
        /// </summary>
        public bool OnTouch1(View view, MotionEvent e)
        {
            if (view.Id != global::WelvaFen.Resource.Id.top_part_external_relative_layout)
            {
                return false;
            }

            FrameLayout.LayoutParams layoutParams = (FrameLayout.LayoutParams)(view.LayoutParameters);

            int x = (int)e.RawX;
            int y = (int)e.RawY;
            switch (e.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    _xDelta = x - layoutParams.LeftMargin;
                    _yDelta = y - layoutParams.TopMargin;
                    break;
                case MotionEventActions.Move:
                    layoutParams.LeftMargin = x - _xDelta;
                    layoutParams.TopMargin = y - _yDelta;
                    // The right and bottom margins are fixed at -250 on every move.
                    layoutParams.RightMargin = -250;
                    layoutParams.BottomMargin = -250;
                    view.LayoutParameters = layoutParams;
                    break;
                case MotionEventActions.Cancel:
                    break;
                case MotionEventActions.Outside:
                    break;
                case MotionEventActions.Pointer1Down:
                    break;
                case MotionEventActions.Pointer1Up:
                    break;
            }
            return true;
        }

    }
}
