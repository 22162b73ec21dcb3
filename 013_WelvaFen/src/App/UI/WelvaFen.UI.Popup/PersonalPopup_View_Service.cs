/*
 * Shows a floating overlay window with a contact's live state when the service is started with a
 * phone number, and removes it on a stop command, a horizontal swipe, a timer or a menu action.
 * OnStartCommand looks up the contact, and LoadingPopupUI adds the window in a loading state,
 * registers for state callbacks and requests the contact's full state. Results arrive through
 * nested listener classes and are posted to the main looper, where UpdatePopupUI fills in the view
 * and resizes the window. Touch handling drags the window vertically or swipes it sideways, and
 * the crunch buttons toggle a crunch whose result is also posted back to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Telephony;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.ApplicationTutorial;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.Crunches;
using WelvaFen.Logics.MyProfile;
using WelvaFen.Notifications;

namespace WelvaFen.UI.Popup
{
    /// <summary>
    /// Declared as an Android service that is started with intents; OnBind returns null, so clients
    /// cannot bind to it.
    /// </summary>
    [Service]
    public class PersonalPopup_View_Service : Service, IMenuItemOnMenuItemClickListener
    {
        /// <summary>
        /// Intent extra key for the phone number; OnStartCommand reads it on the "start" command.
        /// </summary>
        public const string outgoingNumber = "outgoingNumber";
        /// <summary>
        /// Frame animations started for the popup, kept together with the views that host them in
        /// the list below. WaitAndClosePopup removes the top-part entry from both lists.
        /// </summary>
        private List<AnimationDrawable> m_RunningAnimations = new List<AnimationDrawable>();
        private List<ImageView> runningAnimationsHolders = new List<ImageView>();
        private const string TAG = "Service_Popup_OutgoingCall";

        /// <summary>
        /// When a touch is released and the dragged view's alpha is below this value, the popup
        /// closes; otherwise the view snaps back.
        /// </summary>
        public const float AlphaToClosePopup = 0.5f;
        /// <summary>
        /// During a move, a computed alpha below this value means the finger has gone far enough
        /// sideways to count as a swipe instead of a vertical drag.
        /// </summary>
        public const float MaxAlphaToMoveXPopup = 0.9f;
        /// <summary>
        /// Window parameters built once in OnCreate and reused for every AddView and
        /// UpdateViewLayout call; SetPopupHeight changes them in place.
        /// </summary>
        private WindowManagerLayoutParams m_PopupLayoutParams;
        private ContactModel m_ContactModel;
        /// <summary>
        /// Set true only by the first state update after a start, and cleared by any update
        /// reporting no conversation; the stop command reads it to decide on the tutorial
        /// notification.
        /// </summary>
        private bool m_IsInConversation = false;
        private bool m_IsCrunchedByMe = false;
        /// <summary>
        /// True from a "start" command until the first state update, which lets UpdatePopupUI tell
        /// that first update apart from later ones.
        /// </summary>
        private bool m_IsFirstUpdateOfContact = false;

        private View m_InflatedView;
        private View popupInternal;
        private View m_InCallAnimation;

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

        private ImageView m_PopupMenuView;
        private ImageView m_ColorStateImageView;

        private CircleImageView m_CircleContactImage;
        private ImageView ivAnimationTopPart;
        private ImageView m_PopupIsLoadingAnimationImageView;
        private AnimationDrawable animationTopPart;

        private RelativeLayout m_TopImageRelativeLayout;
        private LinearLayout m_BottomPartLayout;
        private LinearLayout m_PopupIsLoadingLinearLayout;
        private LinearLayout m_DeviceIsInCallLinearLayout;
        private LinearLayout m_DeviceIsOffLinearLayout;
        private LinearLayout m_DeviceStateAndIconsLinearLayout;
        private LinearLayout m_ContactAutomaticIconsInternalLinearLayout;
        private ImageView m_ContactDeviceIsAppleImageView;

        private ImageView topPartShadowIcons;
        private ImageView topPartShadowInCall;
        private ImageView topPartShadowOff;

        private InterestedContactsOperationsImpl m_InterestedContactsOperationsImpl;

        /// <summary>
        /// Counter bumped by each LoadingPopupUI call; WaitAndClosePopup compares it with the value
        /// it was given so that an older call can tell a newer popup has replaced it.
        /// </summary>
        private int m_OutGoingCallNumber;
        /// <summary>
        /// Screen width in pixels, used as the divisor when turning horizontal drag distance into
        /// alpha.
        /// </summary>
        private int x_ForDismiss;
        /// <summary>
        /// Set by UpdatePopupUI and cleared by ClosePopup; IsShowing returns it, and UpdatePopupUI
        /// uses it to decide whether to push new layout parameters.
        /// </summary>
        private bool is_popup_showing = false;
        /// <summary>
        /// Offsets between the finger and the view recorded on touch down, so later move events
        /// keep the same grab point.
        /// </summary>
        private int _xDelta;
        private int _yDelta;

        /// <summary>
        /// Builds the window parameters and inflates the popup once per service instance; later
        /// start commands reuse these views rather than inflating again.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
            Logger.i(TAG, "OnCreate Started");

            // The theme is applied before the layout is inflated, so the inflated views pick up
            // its attributes.
            ThemesManager.ApplyTheme(this);

            m_PopupLayoutParams = new WindowManagerLayoutParams();
            m_PopupLayoutParams.Width = ViewGroup.LayoutParams.MatchParent;
            m_PopupLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
            m_PopupLayoutParams.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Top;
            // A phone-type overlay window that cannot take key focus, so it floats over the call
            // screen and lets other windows keep input focus; the translucent format allows
            // transparent regions.
            m_PopupLayoutParams.Type = WindowManagerTypes.Phone;
            m_PopupLayoutParams.Flags = WindowManagerFlags.NotFocusable;
            m_PopupLayoutParams.Format = Android.Graphics.Format.Translucent;
            // The last position saved by a vertical drag is restored here, though SetPopupHeight
            // below resets X to 0 for every popup type except 2.
            m_PopupLayoutParams.X = WelvaFenSharedPreferences.GetPopupLocationX();
            m_PopupLayoutParams.Y = WelvaFenSharedPreferences.GetPopupLocationY();
            SetPopupHeight(false);

            // Captured once at creation, so a later rotation does not change the swipe distance
            // used in OnTouch.
            x_ForDismiss = this.Resources.DisplayMetrics.WidthPixels;

            var layoutInflater = (LayoutInflater)this.GetSystemService("layout_inflater");
            m_InflatedView = layoutInflater.Inflate(Resource.Layout.contact_details_top_part, null);
            popupInternal = m_InflatedView.FindViewById<View>(Resource.Id.top_part_external_relative_layout);
            // Touches on the inner layout drive both the vertical drag and the swipe-to-dismiss in
            // OnTouch.
            popupInternal.SetOnTouchListener(new PopupOnTouchListener(this));
            m_TopImageRelativeLayout = m_InflatedView.FindViewById<RelativeLayout>(Resource.Id.contact_details_top_image_relative_layout);
            m_BottomPartLayout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.bottom_part_layout);

            // The reused detail layout has an action bar; its background is made transparent and
            // its shadow hidden so it blends into the popup wallpaper.
            m_InflatedView.FindViewById<LinearLayout>(Resource.Id.screensTitleActionBarLinearView).SetBackgroundColor(Color.Transparent);
            m_InflatedView.FindViewById<LinearLayout>(Resource.Id.action_bar_shadow_linear_layout).Visibility = ViewStates.Gone;
            m_InflatedView.FindViewById<ImageView>(Resource.Id.contact_details_wallpaper).SetBackgroundResource(Resource.Drawable.popup_wallpaper);

            ivAnimationTopPart = m_InflatedView.FindViewById<ImageView>(Resource.Id.ivAnimation);

            m_PopupMenuView = m_InflatedView.FindViewById<ImageView>(Resource.Id.rightTitleOperation5ImageView);
            m_PopupMenuView.Visibility = ViewStates.Visible;
            m_PopupMenuView.SetImageResource(Resource.Drawable.action_bar_operation_options_menu_material);
            m_PopupMenuView.Click += ivPopupMenu_Click;

            m_InflatedView.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView).Visibility = ViewStates.Gone;

            m_CircleContactImage = m_InflatedView.FindViewById<CircleImageView>(Resource.Id.contact_avatar_image_view);
            m_CircleContactImage.SetBorderColor((int)Color.White);

            m_ContactNameTextView = m_InflatedView.FindViewById<TextView>(Resource.Id.contact_name_text_view);
            m_InflatedView.FindViewById<View>(Resource.Id.contact_name_empty_view).Visibility = ViewStates.Visible;

            m_DeviceStateAndIconsLinearLayout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.deviceStateAndIconsLinearLayout);
            m_ColorStateImageView = m_InflatedView.FindViewById<ImageView>(Resource.Id.color_state_image_view);
            m_ContactWrittenStateTextView = m_InflatedView.FindViewById<TextView>(Resource.Id.contactWrittenStateTextView);
            m_ContactUpdateTimeTextView = m_InflatedView.FindViewById<TextView>(Resource.Id.contactUpdateTimeTextView);
            m_InflatedView.FindViewById<LinearLayout>(Resource.Id.contactWrittenStateLinearLayout).Visibility = ViewStates.Visible;
            m_ContactAutomaticIconsInternalLinearLayout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIconsInternal);
            m_ContactNoConnectionTextView = m_InflatedView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView);
            m_ContactDeviceIsAppleImageView = m_InflatedView.FindViewById<ImageView>(Resource.Id.contact_device_is_apple_image_view);

            m_TimeZoneAreaLinearLayout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.timezone_area_linear_layout);
            m_TimeZoneTextView = m_InflatedView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView);

            m_SoundMuteOrVibrateAreaLinearLayout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.sound_mute_or_vibrate_area_linear_layout);
            m_SoundMuteOrVibrateImageView = m_InflatedView.FindViewById<ImageView>(Resource.Id.sound_mute_or_vibrate_image_view);
            m_SoundMuteOrVibrateTextView = m_InflatedView.FindViewById<TextView>(Resource.Id.sound_mute_or_vibrate_text_view);

            m_BatteryChargingOrLowAreaLinearLayout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.battery_charging_or_low_area_linear_layout);
            m_BatteryChargingOrLowImageView = m_InflatedView.FindViewById<ImageView>(Resource.Id.battery_charging_or_low_image_view);
            m_BatteryChargingOrLowTextView = m_InflatedView.FindViewById<TextView>(Resource.Id.battery_charging_or_low_text_view);

            m_PopupIsLoadingLinearLayout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.popupLoadingLinearLayout);
            m_DeviceIsOffLinearLayout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.deviceIsOffLinearLayout);
            m_PopupIsLoadingAnimationImageView = m_InflatedView.FindViewById<ImageView>(Resource.Id.iv_PopupLoadingAnimation);

            m_DeviceIsInCallLinearLayout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.deviceIsInCallLinearLayout);
            m_OffImageView = m_InflatedView.FindViewById<ImageView>(Resource.Id.offImage);
            m_InCallAnimation = m_InflatedView.FindViewById<View>(Resource.Id.inCallAnimation);

            m_CrunchImageView = m_InflatedView.FindViewById<ImageView>(Resource.Id.ivCrunch);
            // All three crunch buttons (normal, in-call and device-off) share ivCrunch_Click, so
            // each toggles the same m_IsCrunchedByMe flag.
            m_CrunchImageView.Click += ivCrunch_Click;

            m_CrunchDeviceIsInCallImageView = m_InflatedView.FindViewById<ImageView>(Resource.Id.ivCrunch_device_is_in_call);
            m_CrunchDeviceIsInCallImageView.Click += ivCrunch_Click;
            m_CrunchExplanationDeviceIsInCallTextView = m_InflatedView.FindViewById<TextView>(Resource.Id.crunch_explanation_device_is_in_call_textview);
            m_CrunchExplanationDeviceIsOffTextView = m_InflatedView.FindViewById<TextView>(Resource.Id.crunch_explanation_device_is_off_textview);

            m_CrunchDeviceIsOffImageView = m_InflatedView.FindViewById<ImageView>(Resource.Id.ivCrunch_device_is_off);
            m_CrunchDeviceIsOffImageView.Click += ivCrunch_Click;

            topPartShadowIcons = m_InflatedView.FindViewById<ImageView>(Resource.Id.contact_details_state_and_icons_top_part_shadow_1);
            topPartShadowInCall = m_InflatedView.FindViewById<ImageView>(Resource.Id.contact_details_device_in_call_top_part_shadow_1);
            topPartShadowOff = m_InflatedView.FindViewById<ImageView>(Resource.Id.contact_details_device_off_top_part_shadow_1);

            // The three shadow images are made visible here and are not changed again in this
            // class.
            topPartShadowIcons.Visibility = ViewStates.Visible;
            topPartShadowInCall.Visibility = ViewStates.Visible;
            topPartShadowOff.Visibility = ViewStates.Visible;

            // Created once and reused; LoadingPopupUI adds it to the shared callback updater and
            // ClosePopup removes it, so at most this one listener is tied to this service.
            m_InterestedContactsOperationsImpl = new InterestedContactsOperationsImpl(this);

            Logger.i(TAG, "OnCreate Finished");
        }

        /// <summary>
        /// Sizes the window from the screen height and the saved popup type. Type 2 returns without
        /// changes, keeping the restored X and the WrapContent height. Otherwise X is reset to 0;
        /// type 0 takes 40% of the height, and type 1 takes 23% when a crunch button is shown and
        /// 13% when not. For a 2000-pixel screen that gives 800, 460 or 260 pixels.
        /// </summary>
        private void SetPopupHeight(bool withCrunch)
        {
            Logger.i(TAG, "SetPopupHeight Started");

            int height = this.Resources.DisplayMetrics.HeightPixels;
            int popupType = WelvaFenSharedPreferences.GetPopupType();

            if (popupType == 2)
            {
                Logger.i(TAG, "SetPopupHeight Finished");
                return;
            }

            m_PopupLayoutParams.X = 0;

            if (popupType == 0)
            {
                m_PopupLayoutParams.Height = (int)(height * 0.4);
            }
            else if (popupType == 1)
            {
                m_PopupLayoutParams.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Top;
                if (withCrunch)
                {
                    m_PopupLayoutParams.Height = (int)(height * 0.23);
                }
                else
                {
                    m_PopupLayoutParams.Height = (int)(height * 0.13);
                }
            }

            Logger.i(TAG, "SetPopupHeight Finished");
        }

        /// <summary>
        /// Opens the app's main activity for the current contact and closes the popup; with no
        /// contact, no normalized number or no registered activity type it does nothing.
        /// </summary>
        public void ShowContactDetails()
        {
            Logger.i(TAG, "ShowContactDetails Started");

            if (m_ContactModel != null &&
                !TextUtils.IsEmpty(m_ContactModel.NormalizedPhoneNumber) &&
                GlobalLogics.s_MainActivityType != null)
            {
                Intent browserIntent = new Intent(this, GlobalLogics.s_MainActivityType);
                browserIntent.SetAction("android.intent.action.MAIN");
                browserIntent.AddCategory("android.intent.category.LAUNCHER");
                // NewTask is needed to start an activity from a service context, and ClearTask
                // replaces any existing task so the activity starts fresh with the extras below.
                browserIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                browserIntent.PutExtra("popup", true);
                browserIntent.PutExtra("contact", m_ContactModel.NormalizedPhoneNumber);
                this.StartActivity(browserIntent);
                ClosePopup();
            }

            Logger.i(TAG, "ShowContactDetails Finished");
        }

        /// <summary>
        /// Removes the overlay and tears down its state only while the view is attached, so calling
        /// it again, for example from the display timer after a swipe, has no effect.
        /// </summary>
        private void ClosePopup()
        {
            Logger.i(TAG, "ClosePopup Started");

            if (m_InflatedView.IsShown)
            {
                var windowManager = this.GetSystemService("window").JavaCast<IWindowManager>();
                windowManager.RemoveView(m_InflatedView);
                SharedPrefsManager.SavePrefs("isPopUpRunning", "false");
                is_popup_showing = false;

                if (m_InterestedContactsOperationsImpl != null)
                {
                    // Unregistering here stops state callbacks from reaching the popup while it is
                    // closed; LoadingPopupUI registers again for the next start.
                    InterestedContactsCallbacksUpdater.GetInstance(this).RemoveInterestedContactsCallback(m_InterestedContactsOperationsImpl);
                }

                this.StopForeground(true);
            }

            Logger.i(TAG, "ClosePopup Finished");
        }

        /// <summary>
        /// Builds a three-item menu anchored to the tapped icon. The item IDs 1, 2 and 3 must match
        /// the cases handled in OnMenuItemClick, and this service is the click listener for each
        /// item.
        /// </summary>
        void ivPopupMenu_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "ivPopupMenu_Click Started");

            PopupMenu menu = new PopupMenu(this, (View)sender);
            IMenu popupMenu = menu.Menu;

            int sendSMSMenuItem = 1;
            int sendWhatsAppMenuItem = 2;
            int contactDetailsMenuItem = 3;

            popupMenu.Add(0, sendSMSMenuItem, 0, Resource.String.popup_menu_send_sms).SetOnMenuItemClickListener(this);
            popupMenu.Add(0, sendWhatsAppMenuItem, 0, Resource.String.popup_menu_send_whatsApp).SetOnMenuItemClickListener(this);
            popupMenu.Add(0, contactDetailsMenuItem, 0, Resource.String.popup_menu_contact_details).SetOnMenuItemClickListener(this);

            menu.Show();

            Logger.i(TAG, "ivPopupMenu_Click Finished");
        }

        /// <summary>
        /// Hangs up the current call before the SMS or WhatsApp action, but only when the user's
        /// setting for it is on. The hang-up is done through reflection: it fetches the telephony
        /// manager's declared getITelephony method, makes it accessible, calls it and then calls
        /// endCall on the returned object.
        /// </summary>
        private void EndCallIfRelevant()
        {
            Logger.i(TAG, "EndCallIfRelevant Started");

            if (!WelvaFenSharedPreferences.GetEndCallOnPopupOperations())
            {
                Logger.i(TAG, "EndCallIfRelevant Finished");
                return;
            }

            TelephonyManager telephonyManager = (TelephonyManager)this.GetSystemService(Context.TelephonyService);
            Java.Lang.Reflect.Method getITelephonyMethod = telephonyManager.Class.GetDeclaredMethod("getITelephony");
            getITelephonyMethod.Accessible = true;

            Java.Lang.Object iTelephony = getITelephonyMethod.Invoke(telephonyManager);
            Java.Lang.Reflect.Method endCall = iTelephony.Class.GetDeclaredMethod("endCall");
            endCall.Invoke(iTelephony);

            Logger.i(TAG, "EndCallIfRelevant Finished");

        }

        /// <summary>
        /// Dispatches on the item IDs set in ivPopupMenu_Click. SMS and WhatsApp may end the call
        /// first, then open the app, record analytics and close the popup; contact details hands
        /// off to ShowContactDetails, which closes the popup itself. Every path reports the click
        /// as handled.
        /// </summary>
        bool IMenuItemOnMenuItemClickListener.OnMenuItemClick(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case 1:
                    EndCallIfRelevant();
                    MoreActions.ActionSMS(this, m_ContactModel.PhoneNumber, "");
                    Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.CallDialog, AnalyticsActionType.IsPressedSMS);
                    Analytics.AppsFlyerAnalytics.CommunicatedContact(this);
                    ClosePopup();
                    break;
                case 2:
                    EndCallIfRelevant();
                    MoreActions.ActionWhatsAppPopup(this, m_ContactModel.WhatsAppPhoneNumber, m_ContactModel.NormalizedPhoneNumber);
                    Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.CallDialog, AnalyticsActionType.IsPressedWhatsApp);
                    Analytics.AppsFlyerAnalytics.CommunicatedContact(this);
                    ClosePopup();
                    break;
                case 3:
                    ShowContactDetails();
                    break;

                default: return true;
            }
            return true;
        }

        /// <summary>
        /// Handles two commands carried in the "view" extra; any other value or a null intent only
        /// logs. Every path returns NotSticky, so the system does not restart the service with a
        /// null intent after killing it.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Logger.i(TAG, "OnStartCommand Started");

            try
            {
                if (intent != null)
                {
                    string view = intent.GetStringExtra("view");

                    switch (view)
                    {
                        // The running flag is saved and the per-call state reset before the
                        // connectivity and contact checks, so those early returns still leave it
                        // saved as running with the new contact loaded.
                        case "start":
                            Logger.i(TAG, "OnStartCommand Command Start");
                            SharedPrefsManager.SavePrefs("isPopUpRunning", "true");

                            String phoneNumber = intent.GetStringExtra(PersonalPopup_View_Service.outgoingNumber);
                            // Looks up the contact for the dialled number; m_ContactModel can end
                            // up null, which the next checks and every later callback handle.
                            m_ContactModel = ContactsLogics.GetInstance().GetContactModelByPhoneNumber(this, phoneNumber);
                            m_IsInConversation = false;
                            m_IsCrunchedByMe = false;
                            // Marks the next state update as the first one, the only one allowed
                            // to set m_IsInConversation to true.
                            m_IsFirstUpdateOfContact = true;

                            if (!DeviceUtils.IsConnectedToInternet(this))
                            {
                                Logger.i(TAG, "OnStartCommand Finished");
                                return StartCommandResult.NotSticky;
                            }

                            if (m_ContactModel == null || m_ContactModel.IsInWelvaFen == false)
                            {
                                Logger.i(TAG, "OnStartCommand Finished");
                                return StartCommandResult.NotSticky;
                            }

                            // If an earlier popup is still attached, it is removed before
                            // LoadingPopupUI adds the window again with the same view.
                            if (m_InflatedView.IsShown)
                            {
                                var windowManager = this.GetSystemService("window").JavaCast<IWindowManager>();
                                windowManager.RemoveView(m_InflatedView);
                                this.StopForeground(true);

                                waitOneSecond();
                            }

                            Analytics_Popup_Personal.Initialize(this);
                            Analytics_Popup_Personal.TrackScreen();
                            Analytics_Popup_Personal.AutoOpen();

                            LoadingPopupUI();
                            break;

                        // Closes the popup, then, if the tutorial still wants this hint, sends it
                        // when the contact had been in a conversation and was not crunched by this
                        // user.
                        case "stop_WelvafenContactPopupType":
                            Logger.i(TAG, "OnStartCommand Command Stop");

                            ClosePopup();
                            if (ApplicationTutorialLogics.GetInstance(this).GetIsFirstTimeInPopupNotCrunchedNeeded() && m_IsInConversation && !m_IsCrunchedByMe)
                            {
                                SendExplanationNotificationToUser();
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("action:", intent.Action);
                parameters.Add("extra", intent.GetStringExtra("view"));
            }

            Logger.i(TAG, "OnStartCommand Finished");
            return StartCommandResult.NotSticky;
        }

        /// <summary>
        /// Builds the first-time tutorial notification about not crunching a contact who was in a
        /// call, using the current contact's name and normalized number; it does nothing when no
        /// contact is loaded.
        /// </summary>
        private void SendExplanationNotificationToUser()
        {
            if (m_ContactModel != null)
            {
                TutorialNotification_Handler_FirstTime_DidntCrunchSomeoneWhoWasDuringCall tutorialNotificationHandlerFirstTimeDidntCrunchSomeoneWhoWasDuringCall = new TutorialNotification_Handler_FirstTime_DidntCrunchSomeoneWhoWasDuringCall();

                tutorialNotificationHandlerFirstTimeDidntCrunchSomeoneWhoWasDuringCall.ShowNotificationFirstTimeInPopupNotCrunched(this,
                    m_ContactModel.DisplayName, m_ContactModel.NormalizedPhoneNumber);
            }
        }

        private async void waitOneSecond()
        {
            Logger.i(TAG, "waitOneSecond Started");
            await Task.Delay(1000);
            Logger.i(TAG, "waitOneSecond Finished");
        }

        /// <summary>
        /// Puts the popup on screen in its loading state and starts fetching the contact's state.
        /// It returns early when there is no usable contact or when popup type 2 is selected.
        /// </summary>
        private void LoadingPopupUI()
        {
            Logger.i(TAG, "LoadingPopupUI Started");

            if (m_ContactModel == null || !m_ContactModel.IsInWelvaFen || TextUtils.IsEmpty(m_ContactModel.NormalizedPhoneNumber))
            {
                Logger.i(TAG, "LoadingPopupUI Finished - no contact, or not in welvafen");
                return;
            }

            int popupType = WelvaFenSharedPreferences.GetPopupType();

            if (popupType == 2)
            {
                Logger.i(TAG, "LoadingPopupUI Finished - user asked to not display the popup");
                return;
            }

            if (popupType == 0)
            {
                m_TopImageRelativeLayout.Visibility = ViewStates.Visible;
            }
            else if (popupType == 1)
            {
                m_TopImageRelativeLayout.Visibility = ViewStates.Gone;
            }

            // A previous swipe may have left the view shifted and faded, so position and alpha are
            // reset before showing it again.
            popupInternal.SetX(0);
            popupInternal.Alpha = 1;
            m_BottomPartLayout.Visibility = ViewStates.Visible;

            m_CircleContactImage.Visibility = ViewStates.Gone;
            // The avatar is hidden and the loading animation shown until UpdatePopupUI replaces
            // this state with the real data.
            m_PopupIsLoadingLinearLayout.Visibility = ViewStates.Visible;
            m_PopupIsLoadingAnimationImageView.Visibility = ViewStates.Visible;
            m_PopupIsLoadingAnimationImageView.SetImageResource(Resource.Drawable.popup_loading_animation);
            AnimationDrawable animation = (AnimationDrawable)m_PopupIsLoadingAnimationImageView.Drawable;
            animation.Start();
            m_RunningAnimations.Add(animation);
            runningAnimationsHolders.Add(m_PopupIsLoadingAnimationImageView);
            m_ContactNameTextView.Text = m_ContactModel.DisplayName;

            // All state sections stay hidden while loading; UpdatePopupUI decides which one to
            // show.
            m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;
            m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;
            m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;
            m_CrunchImageView.Visibility = ViewStates.Gone;

            m_CrunchExplanationDeviceIsInCallTextView.Visibility = ViewStates.Visible;
            m_CrunchExplanationDeviceIsOffTextView.Visibility = ViewStates.Visible;

            // Any exception from AddView is ignored, so the method still registers the callback
            // and requests the state even if the window could not be added.
            try
            {
                GetSystemService(WindowService).JavaCast<IWindowManager>().AddView(m_InflatedView, m_PopupLayoutParams);
            }
            catch
            {
                // ignore
            }

            // The callback is registered before the request below, so the response can reach this
            // service.
            if (m_InterestedContactsOperationsImpl != null)
            {
                InterestedContactsCallbacksUpdater.GetInstance(this).AddInterestedContactsCallback(m_InterestedContactsOperationsImpl);
            }

            // Asks for the full state of only this contact's number; the result comes back through
            // InterestedContactsOperationsImpl.
            InterestedContactsLogics.GetInstance(this).GetPhonesFullStates(this, new List<String> { m_ContactModel.NormalizedPhoneNumber }, false);

            Logger.i(TAG, "LoadingPopupUI - Before WaitAndClosedPopup");
            // The pre-increment gives this popup a new number and passes that same value on for
            // comparison.
            WaitAndClosePopup(++m_OutGoingCallNumber);
            Logger.i(TAG, "LoadingPopupUI Finished");
        }

        /// <summary>
        /// Fills in the popup from a received state on the main thread and resizes the window to
        /// fit. Only the in-call or device-off cases show the crunch button and make the popup
        /// taller for type 1.
        /// </summary>
        private void UpdatePopupUI(ContactFullStateModel contactFullStateModel)
        {
            Logger.i(TAG, "UpdatePopupUI Started");

            if (contactFullStateModel == null)
            {
                Logger.i(TAG, "UpdatePopupUI Finished - no contact");
                return;
            }

            Logger.i(TAG, contactFullStateModel.ToString());

            // Any update without a conversation clears the flag, but only the first update after a
            // start can set it. For example, if the first update says in conversation and a later
            // one says not, the flag ends false; if only the second says in conversation, it stays
            // false.
            if (contactFullStateModel.IsInConversation == false)
            {
                m_IsInConversation = false;
            }

            if (contactFullStateModel.IsInConversation == true && m_IsFirstUpdateOfContact == true)
            {
                m_IsInConversation = true;
            }

            m_IsFirstUpdateOfContact = false;
            // The server's crunch state replaces any local toggle made in ivCrunch_Click.
            m_IsCrunchedByMe = contactFullStateModel.IsCrunchedByMe;
            // Set before the IsShowing check at the end of this method, so the window layout is
            // always updated after the first state arrives.
            is_popup_showing = true;

            bool withCrunch = false;

            m_ContactNoConnectionTextView.Visibility = ViewStates.Gone;

            // An empty state text leaves the previous text and update time in place.
            if (!TextUtils.IsEmpty(contactFullStateModel.StateText))
            {
                m_ContactWrittenStateTextView.Text = contactFullStateModel.StateText;
                m_ContactUpdateTimeTextView.Text = DateUtilsHelpers.GetLastUpdate(this, contactFullStateModel.TextUpdateDate, GetString(Resource.String.Yesterday));
            }

            // These helpers set the icon and text views, and their visibility is copied to the
            // enclosing areas further down.
            Icons.PopupSetContactMuteOrVibrate(this,contactFullStateModel.PhoneRingerMode, m_SoundMuteOrVibrateImageView, m_SoundMuteOrVibrateTextView);
            Icons.PopupSetContactBatteryState(this, contactFullStateModel.IsBatteryLow, contactFullStateModel.IsCharging,m_BatteryChargingOrLowImageView, m_BatteryChargingOrLowTextView);
            Icons.SetAvailabilityImage_Popup(contactFullStateModel.ManualAvailabilityState, m_ColorStateImageView);

            ivAnimationTopPart.Visibility = ViewStates.Visible;
            ivAnimationTopPart.SetImageResource(Resource.Drawable.popup_animation);
            animationTopPart = (AnimationDrawable)ivAnimationTopPart.Drawable;
            animationTopPart.Start();
            m_RunningAnimations.Add(animationTopPart);
            runningAnimationsHolders.Add(ivAnimationTopPart);

            m_PopupIsLoadingLinearLayout.Visibility = ViewStates.Gone;

            m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Visible;
            m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;
            m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

            // For an Apple device, when the setting to show automatic states for them is off, the
            // automatic icons are hidden and an Apple marker is shown instead; in this branch the
            // in-call and device-off sections are never shown, so withCrunch stays false.
            if (!string.IsNullOrEmpty(contactFullStateModel.DeviceType) && contactFullStateModel.DeviceType.Equals("Apple") && !WelvaFenSharedPreferences.GetIsShowAppleDevicesAutomaticStatesEnabled())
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

                // A reconnect push date means the contact's device cannot be reached, so the
                // no-connection text replaces the sound, battery and time zone areas.
                if (!contactFullStateModel.ReconnectPushDate.IsNullOrEmpty())
                {
                    m_ContactNoConnectionTextView.Visibility = ViewStates.Visible;
                    m_SoundMuteOrVibrateAreaLinearLayout.Visibility = ViewStates.Gone;
                    m_BatteryChargingOrLowAreaLinearLayout.Visibility = ViewStates.Gone;
                    m_TimeZoneAreaLinearLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    // The local time row is shown only when the two offsets differ by more than
                    // 0.0001 and their sum has a magnitude under 50. For a contact at +3 and this
                    // device at +2, the sum is 5 and the difference 1, so the row shows UTC now
                    // plus 3 hours.
                    if ((Math.Abs(contactFullStateModel.TimeZone + UserUtils.GetMyTimeZone(false)) < 50) && ((Math.Abs(contactFullStateModel.TimeZone - UserUtils.GetMyTimeZone(false)) > 0.0001)))
                    {
                        m_TimeZoneAreaLinearLayout.Visibility = ViewStates.Visible;

                        DateTime cal = DateTime.UtcNow.AddHours(contactFullStateModel.TimeZone);
                        m_TimeZoneTextView.Text = DateUtilsHelpers.GetTimeString(this, cal);
                    }
                    else
                    {
                        m_TimeZoneAreaLinearLayout.Visibility = ViewStates.Gone;
                    }
                    // Each area follows the visibility its helper gave the icon, so an area with
                    // nothing to show stays hidden.
                    m_BatteryChargingOrLowAreaLinearLayout.Visibility = m_BatteryChargingOrLowImageView.Visibility;
                    m_SoundMuteOrVibrateAreaLinearLayout.Visibility = m_SoundMuteOrVibrateImageView.Visibility;

                }
                WelvaFenSharedPreferences.GetPopupType();
                // In conversation takes priority over phone off. Either case swaps the icon row
                // for its own section, shows the crunch button with the current crunch state and
                // records that a crunch was offered.
                if (m_IsInConversation)
                {
                    m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;
                    m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Visible;
                    m_DeviceIsOffLinearLayout.Visibility = ViewStates.Gone;

                    m_InCallAnimation.SetBackgroundResource(Resource.Drawable.popup_in_call_animation);
                    AnimationDrawable animation = (AnimationDrawable)m_InCallAnimation.Background;
                    animation.Start();

                    m_CrunchImageView.Visibility = ViewStates.Visible;
                    bool isCrunchedByMe = contactFullStateModel.IsCrunchedByMe;
                    Icons.SetCrunchIcon_Popup(this, isCrunchedByMe, m_CrunchImageView);
                    withCrunch = true;
                    Analytics_Popup_Personal.AutoCrunchOffered();
                }
                else if (contactFullStateModel.IsPhoneOff == true)
                {
                    m_DeviceStateAndIconsLinearLayout.Visibility = ViewStates.Gone;
                    m_DeviceIsInCallLinearLayout.Visibility = ViewStates.Gone;
                    m_DeviceIsOffLinearLayout.Visibility = ViewStates.Visible;

                    m_OffImageView.SetImageResource(Resource.Drawable.critical_icon_is_shutdown);

                    m_CrunchImageView.Visibility = ViewStates.Visible;
                    bool isCrunchedByMe = contactFullStateModel.IsCrunchedByMe;
                    Icons.SetCrunchIcon_Popup(this, isCrunchedByMe, m_CrunchImageView);
                    withCrunch = true;
                    Analytics_Popup_Personal.AutoCrunchOffered();
                }
            }

            // Called after withCrunch is known, because type 1 sets a taller window when the
            // crunch button is shown.
            SetPopupHeight(withCrunch);

            if (this.IsShowing())
            {
                try
                {
                    GetSystemService(WindowService).JavaCast<IWindowManager>().UpdateViewLayout(m_InflatedView, m_PopupLayoutParams);
                }
                catch
                {
                    // ignore
                }
            }

            Logger.i(TAG, "UpdatePopupUI Finished");
        }

        /// <summary>
        /// Starts the display timer, then checks whether a newer LoadingPopupUI call has
        /// incremented the counter since this call was made, and returns early if so. Otherwise it
        /// stops the top-part animation, if one has been assigned, clears its image and removes it
        /// from both tracking lists.
        /// </summary>
        private void WaitAndClosePopup(int number)
        {
            Logger.i(TAG, "WaitAndClosePopup Started");

            // This call is not awaited, so the code below runs at once and the timed close happens
            // separately when the delay ends.
            GetTimeToDisplayPopup();

            if (m_OutGoingCallNumber != number)
            {
                Logger.i(TAG, "WaitAndClosePopup Finished - another number");
                return;
            }

            if (animationTopPart != null)
            {
                animationTopPart.Stop();
                m_RunningAnimations.Remove(animationTopPart);
                ivAnimationTopPart.SetImageDrawable(null);
                ivAnimationTopPart.ClearAnimation();
                runningAnimationsHolders.Remove(ivAnimationTopPart);
            }

            Logger.i(TAG, "WaitAndClosePopup Finished");
        }

        /// <summary>
        /// Reads the display time in milliseconds; if it is positive, waits that long and then
        /// calls ClosePopup. Zero or a negative value leaves the popup open until it is closed
        /// another way.
        /// </summary>
        private async void GetTimeToDisplayPopup()
        {
            int popupTimeInMiliseconds = WelvaFenSharedPreferences.GetPopupTime();
            if (popupTimeInMiliseconds > 0)
            {
                await Task.Delay(popupTimeInMiliseconds);
                ClosePopup();
            }
        }

        /// <summary>
        /// Flips the local crunch flag and updates the icon at once, then sends the request.
        /// Tapping also marks the tutorial hint as no longer needed, so the stop command will not
        /// send it. The callback below later confirms the result or shows a toast.
        /// </summary>
        private void ivCrunch_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "ivCrunch_Click Started");

            ApplicationTutorialLogics.GetInstance(this).SetIsFirstTimeInPopupNotCrunchedNeeded(false);
            m_IsCrunchedByMe = !m_IsCrunchedByMe;
            AnalyticsActionType analyticsActionType = m_IsCrunchedByMe ? AnalyticsActionType.IsPressedSendCrunch : AnalyticsActionType.IsPressedSendEraseMyCrunch;
            Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.CallDialog, analyticsActionType);

            Icons.SetCrunchIcon_Popup(this, m_IsCrunchedByMe, m_CrunchImageView);
            CrunchesLogics.ExecuteCrunch(this, 
                m_ContactModel.NormalizedPhoneNumber,
                (new CrunchOperationsCallbackImpl(this)),
                m_IsCrunchedByMe);

            Logger.i(TAG, "ivCrunch_Click Finished");
        }

        #region Crunch

        /// <summary>
        /// May be called off the main thread by the crunch logic, so the UI work is posted to the
        /// main looper through a runnable.
        /// </summary>
        public void AddCrunchFinished(String phoneNumber, bool succeeded)
        {
            Handler mainHandler = new Handler(this.MainLooper);
            PopupAddCrunchFinishedRunnable popupAddCrunchFinishedRunnable = new PopupAddCrunchFinishedRunnable(this, phoneNumber, succeeded);
            mainHandler.Post(popupAddCrunchFinishedRunnable);
        }

        /// <summary>
        /// Ignores results for a number other than the one shown. On success it shows the crunched
        /// icon and a toast; on failure it shows only a toast, and the flag keeps the value set by
        /// the tap.
        /// </summary>
        private void AddCrunchFinishedInUIThread(String phoneNumber, bool succeeded)
        {
            if (m_ContactModel == null || TextUtils.IsEmpty(m_ContactModel.NormalizedPhoneNumber) || !phoneNumber.Equals(m_ContactModel.NormalizedPhoneNumber))
            {
                return;
            }

            if (succeeded)
            {
                Icons.SetCrunchIcon_Popup(this, true, m_CrunchImageView);
                m_IsCrunchedByMe = true;
                Toast.MakeText(this, Resources.GetString(Resource.String.CrunchStarted), ToastLength.Short).Show();
            }
            else
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.CrunchWillBeSentSoon), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Same main-thread handoff as AddCrunchFinished, for removals.
        /// </summary>
        public void RemoveCrunchFinished(String phoneNumber, bool succeeded)
        {
            Handler mainHandler = new Handler(this.MainLooper);
            PopupRemoveCrunchFinishedRunnable popupRemoveCrunchFinishedRunnable = new PopupRemoveCrunchFinishedRunnable(this, phoneNumber, succeeded);
            mainHandler.Post(popupRemoveCrunchFinishedRunnable);
        }

        /// <summary>
        /// Like the add handler: results for another number are ignored, success shows the
        /// uncrunched icon and clears the flag, and failure only shows a toast.
        /// </summary>
        public void RemoveCrunchFinishedInUIThread(String phoneNumber, bool succeeded)
        {
            if (m_ContactModel == null || TextUtils.IsEmpty(m_ContactModel.NormalizedPhoneNumber) || !phoneNumber.Equals(m_ContactModel.NormalizedPhoneNumber))
            {
                return;
            }

            if (succeeded)
            {
                Icons.SetCrunchIcon_Popup(this, false, m_CrunchImageView);
                m_IsCrunchedByMe = false;
            }
            else
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.CrunchWillBeRemoved), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Passes crunch results from CrunchesLogics back to the service; ivCrunch_Click creates a
        /// new one for each tap.
        /// </summary>
        private class CrunchOperationsCallbackImpl : ICrunchOperations
        {
            private PersonalPopup_View_Service m_Service_Popup_OutgoingCall;

            public CrunchOperationsCallbackImpl(PersonalPopup_View_Service service_Popup_OutgoingCall)
            {
                m_Service_Popup_OutgoingCall = service_Popup_OutgoingCall;
            }

            public void AddCrunchFinished(String phoneNumber, bool succeeded)
            {
                m_Service_Popup_OutgoingCall.AddCrunchFinished(phoneNumber, succeeded);
            }

            public void RemoveCrunchFinished(String phoneNumber, bool succeeded)
            {
                m_Service_Popup_OutgoingCall.RemoveCrunchFinished(phoneNumber, succeeded);
            }
        }

        /// <summary>
        /// A Java runnable that carries the add result to the main looper, where Run updates the
        /// popup.
        /// </summary>
        private class PopupAddCrunchFinishedRunnable : Java.Lang.Object, Java.Lang.IRunnable
        {
            private PersonalPopup_View_Service m_Service_Popup_OutgoingCall;
            private String m_PhoneNumber;
            private bool m_Succeeded;

            public PopupAddCrunchFinishedRunnable(PersonalPopup_View_Service service_Popup_OutgoingCall, String phoneNumber, bool succeeded)
            {
                m_Service_Popup_OutgoingCall = service_Popup_OutgoingCall;
                m_PhoneNumber = phoneNumber;
                m_Succeeded = succeeded;
            }

            public void Run()
            {
                m_Service_Popup_OutgoingCall.AddCrunchFinishedInUIThread(m_PhoneNumber, m_Succeeded);
            }
        }

        /// <summary>
        /// A Java runnable that carries the remove result to the main looper.
        /// </summary>
        private class PopupRemoveCrunchFinishedRunnable : Java.Lang.Object, Java.Lang.IRunnable
        {
            private PersonalPopup_View_Service m_Service_Popup_OutgoingCall;
            private String m_PhoneNumber;
            private bool m_Succeeded;

            public PopupRemoveCrunchFinishedRunnable(PersonalPopup_View_Service service_Popup_OutgoingCall, String phoneNumber, bool succeeded)
            {
                m_Service_Popup_OutgoingCall = service_Popup_OutgoingCall;
                m_PhoneNumber = phoneNumber;
                m_Succeeded = succeeded;
            }

            public void Run()
            {
                m_Service_Popup_OutgoingCall.RemoveCrunchFinishedInUIThread(m_PhoneNumber, m_Succeeded);
            }
        }

        #endregion

        public bool IsShowing()
        {
            return is_popup_showing;
        }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }


        /// <summary>
        /// Forwards touch events from the inner layout to the service's OnTouch, since the listener
        /// must be a Java object.
        /// </summary>
        private class PopupOnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            private PersonalPopup_View_Service m_Popup;

            public PopupOnTouchListener(PersonalPopup_View_Service popup)
            {
                m_Popup = popup;
            }

            public bool OnTouch(View v, MotionEvent e)
            {
                return m_Popup.OnTouch(v,e);
            }
        }

        /// <summary>
        /// Tells a vertical drag from a horizontal swipe by the alpha a sideways move would give.
        /// On a 1080-pixel screen, with a grab point 500 pixels from the view's left edge, a move
        /// to X=700 gives offset 200 and alpha 1-200/1080≈0.81, below 0.9, so the view slides and
        /// fades. A move to X=550 gives alpha≈0.95, so the window moves vertically and its position
        /// is saved instead. The event is always consumed.
        /// </summary>
        public bool OnTouch(View view, MotionEvent e)
        {
            WindowManagerLayoutParams layoutParamsInflatedView = (WindowManagerLayoutParams)m_InflatedView.LayoutParameters;
            FrameLayout.LayoutParams layoutParamsView = (FrameLayout.LayoutParams)view.LayoutParameters;
            int X = (int)e.RawX;
            int Y = (int)e.RawY;
            int xDelta;

            switch (e.Action & MotionEventActions.Mask)
            {
                // Saves the finger's offset from the view's left edge and from the window's top,
                // so the view does not jump on the first move.
                case MotionEventActions.Down:
                    xDelta = (int)view.GetX();
                    _xDelta = X - xDelta;
                    _yDelta = Y - layoutParamsInflatedView.Y;
                    break;

                // On release, a view faded below 0.5 closes the popup; otherwise it snaps back to
                // full opacity at X=0.
                case MotionEventActions.Up:
                    if (view.Alpha < AlphaToClosePopup)
                    {
                        ClosePopup();
                    }
                    else
                    {
                        view.SetX(0);
                        view.Alpha = 1;
                    }
                    break;

                case MotionEventActions.Move:
                    // Horizontal offset of the view from its starting point, turned into alpha by
                    // dividing by the screen width; a drag to either side lowers alpha.
                    int xOffset = Math.Abs(X) - Math.Abs(_xDelta);
                    int yOffset = Math.Abs(Y);
                    int offsetToUse = Math.Abs(_yDelta);
                    float xAlphaCalculation = ((float)xOffset / (float)x_ForDismiss);
                    float xAlpha = 1 - Math.Abs(xAlphaCalculation);
                    if (xAlpha < MaxAlphaToMoveXPopup)
                    {
                        view.SetX(xOffset);
                        // Alpha is only applied while inside 0 to 1; a drag past the screen width
                        // gives a negative value that is not applied, though it still closes the
                        // popup below.
                        if (xAlpha >= 0 && xAlpha <= 1)
                        {
                            view.Alpha = xAlpha;
                        }
                        // A swipe that fades the view below 0.4 closes the popup during the move
                        // itself, without waiting for release.
                        if (xAlpha < 0.4)
                        {
                            ClosePopup();
                        }
                        view.LayoutParameters = layoutParamsView;
                    }
                    else
                    {
                        // The window's Y follows the finger minus the grab offset, and the view is
                        // kept at X=0 so vertical drags do not drift sideways.
                        layoutParamsInflatedView.Y = yOffset - offsetToUse;
                        view.SetX(0);
                        try
                        {
                            GetSystemService(WindowService).JavaCast<IWindowManager>().UpdateViewLayout(m_InflatedView, layoutParamsInflatedView);
                        }
                        catch
                        {
                            // ignore
                        }
                        // The new position is saved so the next popup in OnCreate opens where the
                        // user left this one.
                        WelvaFenSharedPreferences.SetPopupLocationX(layoutParamsInflatedView.X);
                        WelvaFenSharedPreferences.SetPopupLocationY(layoutParamsInflatedView.Y);
                    }
                    break;
            }

            return true;
        }

        #region Loading Data

        /// <summary>
        /// Reached from the callback thread when a state request fails; it posts an update-failed
        /// toast only when the failed list holds the number shown now, and ignores a missing
        /// contact or an empty list.
        /// </summary>
        private void FailedToReceiveFullStates(List<string> phoneNumbers)
        {
            Logger.i(TAG, "FailedToReceiveFullStates Started");

            if (m_ContactModel == null || TextUtils.IsEmpty(m_ContactModel.NormalizedPhoneNumber))
            {
                Logger.i(TAG, "FailedToReceiveFullStates Finished - no contact");
                return;
            }

            if (phoneNumbers.IsNullOrEmpty())
            {
                Logger.i(TAG, "FailedToReceiveFullStates Finished - no numbers");
                return;
            }

            if (((List<String>)phoneNumbers).Contains(m_ContactModel.NormalizedPhoneNumber))
            {
                Handler mainHandler = new Handler(this.MainLooper);
                PopupFailedToReceiveFullStateRunnable popupFailedToReceiveFullStateRunnable = new PopupFailedToReceiveFullStateRunnable(this);
                mainHandler.Post(popupFailedToReceiveFullStateRunnable);
            }

            Logger.i(TAG, "FailedToReceiveFullStates Finished");
        }

        /// <summary>
        /// Registered with the shared callback updater while the popup is open; it forwards the
        /// failure and the ContactFullStateModel results to the service, and ignores the overload
        /// that carries database State objects.
        /// </summary>
        private class InterestedContactsOperationsImpl : IInterestedContactsOperations
        {
            private PersonalPopup_View_Service m_Service_Popup_OutgoingCall;

            public InterestedContactsOperationsImpl(PersonalPopup_View_Service service_Popup_OutgoingCall)
            {
                m_Service_Popup_OutgoingCall = service_Popup_OutgoingCall;
            }

            public void FailedToReceiveFullStates(List<string> phoneNumbers)
            {
                m_Service_Popup_OutgoingCall.FailedToReceiveFullStates(phoneNumbers);
            }

            public void ReceivedContactsFullStatesList(List<DataObjects.DataBaseObjects.State> fullStatesList)
            {
                /* Not relevant here*/
            }

            public void ReceivedContactsFullStatesList(List<ContactFullStateModel> fullStatesList)
            {
                m_Service_Popup_OutgoingCall.ReceivedContactsFullStatesList(fullStatesList);
            }
        }

        /// <summary>
        /// Update UI with retrieved data. 
        /// <para> Note: Verify that the number we got data for is still relevant. Otherwise, don't update the UI.</para>
        /// </summary>
        /// <param name="fullStatesList"></param>
        private void ReceivedContactsFullStatesList(List<ContactFullStateModel> fullStatesList)
        {
            // Empty or null results and a missing contact end here, leaving the loading state on
            // screen.
            if (fullStatesList == null || fullStatesList.Count == 0)
            {
                Logger.i(TAG, "ReceivedContactsFullStatesList Finished - no full states");
                return;
            }

            if (m_ContactModel == null || TextUtils.IsEmpty(m_ContactModel.NormalizedPhoneNumber))
            {
                Logger.i(TAG, "ReceivedContactsFullStatesList Finished - no contact");
                return;
            }

            ContactFullStateModel contactFullStateModel = null;
            // Takes the first entry whose normalized number matches; later duplicates are ignored.
            for (int i = 0; i < fullStatesList.Count; i++)
            {
                ContactFullStateModel item = fullStatesList[i];
                if (item.NormalizedPhoneNumber.Equals(m_ContactModel.NormalizedPhoneNumber))
                {
                    contactFullStateModel = item;
                    break;
                }
            }

            if (contactFullStateModel == null)
            {
                Logger.i(TAG, "ReceivedContactsFullStatesList Finished - not relevant to number displayed in popup now");
                return;
            }

            // The UI update is posted to the main looper because this callback may arrive on
            // another thread.
            Handler mainHandler = new Handler(this.MainLooper);
            PopupFullStateRunnable popupFullStateRunnable = new PopupFullStateRunnable(this, contactFullStateModel);
            mainHandler.Post(popupFullStateRunnable);
        }

        /// <summary>
        /// A Java runnable that passes one contact state to UpdatePopupUI on the main looper.
        /// </summary>
        private class PopupFullStateRunnable : Java.Lang.Object, Java.Lang.IRunnable
        {
            private PersonalPopup_View_Service m_Service_Popup_OutgoingCall;
            private ContactFullStateModel m_ContactFullStateModel;

            public PopupFullStateRunnable(PersonalPopup_View_Service service_Popup_OutgoingCall, ContactFullStateModel contactFullStateModel)
            {
                m_Service_Popup_OutgoingCall = service_Popup_OutgoingCall;
                m_ContactFullStateModel = contactFullStateModel;
            }

            public void Run()
            {
                m_Service_Popup_OutgoingCall.UpdatePopupUI(m_ContactFullStateModel);
            }
        }

        /// <summary>
        /// A Java runnable that shows the update-failed toast on the main looper.
        /// </summary>
        private class PopupFailedToReceiveFullStateRunnable : Java.Lang.Object, Java.Lang.IRunnable
        {
            private PersonalPopup_View_Service m_Service_Popup_OutgoingCall;

            public PopupFailedToReceiveFullStateRunnable(PersonalPopup_View_Service service_Popup_OutgoingCall)
            {
                m_Service_Popup_OutgoingCall = service_Popup_OutgoingCall;
            }

            public void Run()
            {
                Toast.MakeText(m_Service_Popup_OutgoingCall, m_Service_Popup_OutgoingCall.Resources.GetString(Resource.String.update_fail), ToastLength.Short).Show();
            }
        }

        #endregion
    }
}
