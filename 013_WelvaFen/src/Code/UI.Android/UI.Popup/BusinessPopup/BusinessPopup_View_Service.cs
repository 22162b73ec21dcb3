/*
 * Shows a floating card with business details over other apps for an outgoing phone number, and
 * runs as an Android started service. A "start" intent resets the views built once in OnCreate to
 * a loading state. It then adds them to the window manager and asks BusinessPopupLogics for the
 * number's details, passing a BusinessPopupOperationsImpl that calls back into
 * GotBusinessPopupDetails. That callback drops answers for other numbers and failed answers, then
 * posts to the main looper, where LoadBusinessDetailsToUI fills the name, address, opening hours,
 * up to five properties and up to four action buttons. The card closes through its close button, a
 * non-crunch action, a horizontal swipe handled by OnTouch, or a stop intent after ten seconds.
 * The static flag BusinessPopupLogics.s_ShowFakeBusinessPopup switches between bundled and
 * downloaded images in every method that touches the logo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using WelvaFen.Logics.BusinessPopup;
using DataObjects;
using Android.Views;
using Android.Widget;
using WelvaFen.Helpers;
using Android.Graphics;
using Android.Animation;
using WelvaFen.Analytics;
using Android.Net;
using Android.Provider;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Media;

namespace WelvaFen.UI.Popup
{
    /// <summary>
    /// Declared as an Android service so it can own an overlay window without an activity; it is
    /// only started, never bound, since OnBind returns null.
    /// </summary>
    [Service]
    public class BusinessPopup_View_Service : Service
    {
        /// <summary>
        /// Number of property text views in the layout; LoadBusinessDetailsToUI shows at most this
        /// many of the model's BPDataTexts and hides the rest.
        /// </summary>
        private const int MAX_POSSIBLE_PROPERTIES = 5;
        /// <summary>
        /// Number of action slots in the layout (action1 to action4); any BPActions beyond the
        /// fourth are not shown.
        /// </summary>
        private const int MAX_POSSIBLE_ACTIONS = 4;
        private const int MAX_POSSIBLE_SALES = 3;

        /// <summary>
        /// Swipe threshold: releasing the finger while the card's alpha is below 0.5, that is after
        /// dragging it more than half the screen width, closes it. During the drag it closes as
        /// soon as alpha drops below 0.4.
        /// </summary>
        public const float AlphaToClosePopup = .5f;


        /// <summary>
        /// While alpha stays at or above 0.9, that is a horizontal drag under a tenth of the screen
        /// width, a Move event drags the whole window vertically instead of sliding the card
        /// sideways.
        /// </summary>
        public const float MaxAlphaToMoveXPopup = .9f;

        /// <summary>
        /// Window parameters passed to AddView; OnTouch later reads the attached view's
        /// LayoutParameters and updates its Y for vertical drags.
        /// </summary>
        WindowManagerLayoutParams m_PopupLayoutParams;
        /// <summary>
        /// Root of the inflated layout, created once in OnCreate and added to or removed from the
        /// window manager on each show and close; its IsShown flag decides whether a close still
        /// has work to do.
        /// </summary>
        View m_InflatedView;

        View popupInternal;
        ImageView m_BusinessLogoBluredImageView;
        RelativeLayout m_BusinessLogoRelativeLayout;
        ImageView m_BusinessLogoImageView;
        Android.Widget.TextView m_BusinessLogoFirstLetterTextView;
        CircleImageView m_BusinessLogoCircleImageView;

        /// <summary>
        /// Model currently on screen; it stays null until the first successful response, which is
        /// why the touch handlers check it before logging analytics.
        /// </summary>
        BusinessPopupModel m_CurrentlyDisplayedBusinessDetails;
        TextView business_name_text_view;
        TextView business_address_text_view;
        LinearLayout business_popup_availability_close;
        LinearLayout business_popup_availability_open;
        LinearLayout m_Business_popup_details_linear_layout;
        LinearLayout m_Business_popup_actions_linear_layout;
        TextView closed_now_will_reopen;
        TextView open_now_will_close;
        RelativeLayout business_popup_top_part;

        /// <summary>
        /// Close button; it is kept invisible while loading and only revealed at the end of
        /// LoadBusinessDetailsToUI, after m_CurrentlyDisplayedBusinessDetails has been set.
        /// </summary>
        ImageView x_DisplaySmallPopup;

        /// <summary>
        /// Screen width in pixels, used by OnTouch as the distance that maps horizontal drag to
        /// alpha; a drag of the full width gives alpha 0.
        /// </summary>
        int x_ForDismiss;

        /// <summary>
        /// Filled in OnCreate in slot order 1 to 4; the three action lists are indexed in parallel,
        /// so position i in each belongs to the same button.
        /// </summary>
        List<TextView> actionTextViews = new List<TextView>(MAX_POSSIBLE_ACTIONS);
        List<LinearLayout> actionLinearLayout = new List<LinearLayout>(MAX_POSSIBLE_ACTIONS);
        List<ImageView> actionImages = new List<ImageView>(MAX_POSSIBLE_ACTIONS);

        /// <summary>
        /// Five property views and four dividers; for n visible properties LoadBusinessDetailsToUI
        /// shows dividers 0 to n-2.
        /// </summary>
        List<TextView> properties = new List<TextView>(MAX_POSSIBLE_PROPERTIES);
        List<TextView> properties_dividers = new List<TextView>(MAX_POSSIBLE_ACTIONS);

        /// <summary>
        /// Loading panel and its frame animation, shown by LoadingPopupUI and hidden again when a
        /// response reaches the main thread.
        /// </summary>
        LinearLayout m_PopupIsLoadingLinearLayout;
        ImageView m_PopupIsLoadingAnimationImageView;

        /// <summary>
        /// Number from the most recent start request; responses for any other number are ignored,
        /// so a lookup that finishes late cannot overwrite a newer card.
        /// </summary>
        string m_OutGoingCallNumber = "";

        static string TAG = "BusinessPopup_View_Service";

        /// <summary>
        /// Offsets captured on a Down event: finger X minus the card's X, and finger Y minus the
        /// window's Y, so later Move events keep the same grip point.
        /// </summary>
        int _xDelta;
        int _yDelta;

        /// <summary>
        /// Builds the overlay once per service instance: window parameters, the inflated layout and
        /// cached references to every view that later methods touch.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();

            Logger.i(TAG, "OnCreate Started");

            // The theme is applied before inflation so that themed attributes in the layout
            // resolve against it.
            WelvaFen.ThemesManager.ApplyTheme(this);
            // Full-width window pinned to the top centre. Phone type places it above other apps,
            // NotFocusable leaves key input with the app underneath, and Translucent allows
            // see-through areas. X and Y start from the last saved drag position.
            m_PopupLayoutParams = new WindowManagerLayoutParams
            {
                Width = ViewGroup.LayoutParams.MatchParent,
                Height = ViewGroup.LayoutParams.WrapContent,
                Gravity = GravityFlags.Top | GravityFlags.CenterHorizontal,
                Type = WindowManagerTypes.Phone,
                Flags = WindowManagerFlags.NotFocusable,
                Format = Android.Graphics.Format.Translucent,
                X = WelvaFenSharedPreferences.GetPopupLocationX(),
                Y = WelvaFenSharedPreferences.GetPopupLocationY()
            };

            // Replaces the WrapContent height and the saved X set just above; see SetPopupHeight.
            SetPopupHeight(false);



            x_ForDismiss = Resources.DisplayMetrics.WidthPixels;


            LayoutInflater layoutInflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            // Inflated with no parent because the window manager becomes its container in
            // LoadingPopupUI.
            m_InflatedView = layoutInflater.Inflate(Resource.Layout.business_popup, null);

            popupInternal = m_InflatedView.FindViewById<View>(Resource.Id.business_popup_linear_layout);
            // Touches on the inner card drive swipe-to-close and vertical dragging through
            // OnTouch.
            popupInternal.SetOnTouchListener(new PopupOnTouchListener(this));

            m_BusinessLogoBluredImageView = m_InflatedView.FindViewById<ImageView>(Resource.Id.business_logo_large_blurr);

            m_BusinessLogoRelativeLayout = m_InflatedView.FindViewById<RelativeLayout>(Resource.Id.business_logo_relative_layout);
            m_BusinessLogoFirstLetterTextView = m_InflatedView.FindViewById<Android.Widget.TextView>(Resource.Id.business_logo_FirstLetterTextView);
            // Both branches look up the same id, but under different types. Only one of
            // m_BusinessLogoImageView and m_BusinessLogoCircleImageView is assigned, and later
            // code picks the field by reading the same static flag again, so the flag must not
            // change while the service lives. In fake mode the first-letter placeholder is hidden
            // for good.
            if (BusinessPopupLogics.s_ShowFakeBusinessPopup)
            {
                m_BusinessLogoImageView = m_InflatedView.FindViewById<ImageView>(Resource.Id.business_logo_circleimageview);
                m_BusinessLogoFirstLetterTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                m_BusinessLogoCircleImageView = m_InflatedView.FindViewById<CircleImageView>(Resource.Id.business_logo_circleimageview);
                m_BusinessLogoCircleImageView.SetBorderColor((int)Color.White);
            }

            business_name_text_view = m_InflatedView.FindViewById<TextView>(Resource.Id.business_name_text_view);
            business_address_text_view = m_InflatedView.FindViewById<TextView>(Resource.Id.business_address_text_view);
            closed_now_will_reopen = m_InflatedView.FindViewById<TextView>(Resource.Id.closed_now_will_reopen);
            open_now_will_close = m_InflatedView.FindViewById<TextView>(Resource.Id.open_now_will_close);

            business_popup_availability_close = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.business_popup_availability_close);
            business_popup_availability_open = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.business_popup_availability_open);

            m_Business_popup_details_linear_layout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.business_popup_details_linear_layout);
            m_Business_popup_actions_linear_layout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.business_popup_actions_linear_layout);

            m_PopupIsLoadingLinearLayout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.popupLoadingLinearLayout);
            // The loading panel starts hidden; LoadingPopupUI shows it for each request.
            m_PopupIsLoadingLinearLayout.Visibility = ViewStates.Gone;

            m_PopupIsLoadingAnimationImageView = m_InflatedView.FindViewById<ImageView>(Resource.Id.iv_PopupLoadingAnimation);


            actionTextViews.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.action1_textView));
            actionTextViews.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.action2_textView));
            actionTextViews.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.action3_textView));
            actionTextViews.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.action4_textView));

            actionLinearLayout.Add(m_InflatedView.FindViewById<LinearLayout>(Resource.Id.action1));
            actionLinearLayout.Add(m_InflatedView.FindViewById<LinearLayout>(Resource.Id.action2));
            actionLinearLayout.Add(m_InflatedView.FindViewById<LinearLayout>(Resource.Id.action3));
            actionLinearLayout.Add(m_InflatedView.FindViewById<LinearLayout>(Resource.Id.action4));

            actionImages.Add(m_InflatedView.FindViewById<ImageView>(Resource.Id.action1_imageView));
            actionImages.Add(m_InflatedView.FindViewById<ImageView>(Resource.Id.action2_imageView));
            actionImages.Add(m_InflatedView.FindViewById<ImageView>(Resource.Id.action3_imageView));
            actionImages.Add(m_InflatedView.FindViewById<ImageView>(Resource.Id.action4_imageView));


            properties.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.property1_textview));
            properties.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.property2_textview));
            properties.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.property3_textview));
            properties.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.property4_textview));
            properties.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.property5_textview));

            properties_dividers.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.property1_divider));
            properties_dividers.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.property2_divider));
            properties_dividers.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.property3_divider));
            properties_dividers.Add(m_InflatedView.FindViewById<TextView>(Resource.Id.property4_divider));

            x_DisplaySmallPopup = m_InflatedView.FindViewById<ImageView>(Resource.Id.x_close_popup);
            // The close button is hidden and its click wired once here; each new show hides it
            // again until details arrive.
            x_DisplaySmallPopup.Visibility = ViewStates.Invisible;
            x_DisplaySmallPopup.Click += x_DisplaySmallPopup_Click;

            business_popup_top_part = m_InflatedView.FindViewById<RelativeLayout>(Resource.Id.business_popup_top_part);

            Logger.i(TAG, "OnCreate Finished");
        }

        /// <summary>
        /// Close-button handler, also reused by non-crunch action clicks. It logs a close event for
        /// the current business, then removes the window. It reads
        /// m_CurrentlyDisplayedBusinessDetails, so it expects details to be loaded, which the
        /// button's visibility rules provide.
        /// </summary>
        void x_DisplaySmallPopup_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "x_DisplaySmallPopup_Click Started");

            Analytics_Popup_Business.ButtonClose(m_CurrentlyDisplayedBusinessDetails.BusinessName, m_CurrentlyDisplayedBusinessDetails.IsOpenNow);

            ClosePopup();

            Logger.i(TAG, "x_DisplaySmallPopup_Click Finished");
        }



        /// <summary>
        /// Sets the window height to 40% of the display height, e.g. 768 px on a screen 1920 px
        /// high, and resets the X offset to 0.
        /// </summary>
        void SetPopupHeight(bool withCrunch)
        {
            Logger.i(TAG, "SetPopupHeight Started");
            int DisplayHeight = Resources.DisplayMetrics.HeightPixels;

            m_PopupLayoutParams.X = 0;
            m_PopupLayoutParams.Height = (int)(DisplayHeight * 0.4);

            Logger.i(TAG, "SetPopupHeight Finished");
        }

        /// <summary>
        /// Removes the overlay and leaves the foreground state. With wait=true it first waits ten
        /// seconds without blocking the caller. It then checks IsShown again, because a swipe, the
        /// close button or a new start request may have removed the view during the delay, and
        /// removing a view that is not attached throws.
        /// </summary>
        async void ClosePopup(bool wait = false)
        {
            Logger.i(TAG, "ClosePopup Started");
            if (m_InflatedView.IsShown)
            {
                if (wait)
                {
                    await Task.Delay(10000);
                }
                if (m_InflatedView.IsShown)
                {
                    IWindowManager windowManager = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                    windowManager.RemoveView(m_InflatedView);

                    StopForeground(true);

                }
            }

            Logger.i(TAG, "ClosePopup Finished");
        }









        /// <summary>
        /// Entry point for every start intent. The "view" extra selects the command. A null intent
        /// or an unknown command falls through to NotSticky, so the system does not restart the
        /// service after killing it.
        /// </summary>
        public override StartCommandResult OnStartCommand(Android.Content.Intent intent, StartCommandFlags flags, int startId)
        {

            Logger.i(TAG, "OnStartCommand Started");
            try
            {
                if (intent != null)
                {
                    // extract our message from the intent
                    string msg = intent.GetStringExtra("view");

                    switch (msg)
                    {
                        case "start":
                            {
                                Logger.i(TAG, "OnStartCommand Command Start");

                                string outgoingNumber = intent.GetStringExtra("outgoingNumber");
                                bool fromSmallPopup = intent.GetBooleanExtra("fromSmallPopup", false);

                                // Without a connection no request is made and no card is shown.
                                if (!DeviceUtils.IsConnectedToInternet(this))
                                {
                                    Logger.i(TAG, "OnStartCommand Finished");
                                    return StartCommandResult.NotSticky;
                                }

                                // A card left over from a previous number is removed first, so the
                                // AddView in LoadingPopupUI attaches a fresh window.
                                if (m_InflatedView.IsShown)
                                {
                                    IWindowManager windowManager = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                                    windowManager.RemoveView(m_InflatedView);

                                    StopForeground(true);

                                    waitOneSecond();



                                }

                                // Analytics is set up for each request before the screen-view
                                // event is logged.
                                Analytics_Popup_Business.Initialize(this);
                                Analytics_Popup_Business.TrackScreen();
                                // The card appears at once in its loading state; the details fill
                                // it later on the main thread.
                                LoadingPopupUI(fromSmallPopup);

                                //string to smallPopup 4 cheking if the chosen number is still the same
                                m_OutGoingCallNumber = outgoingNumber;

                                // The callback wrapper routes the result back to
                                // GotBusinessPopupDetails on this instance. The fake variant is
                                // chosen by the same flag that picked the logo views in OnCreate.
                                if (BusinessPopupLogics.s_ShowFakeBusinessPopup)
                                    BusinessPopupLogics.RequestBusinessDetailsFake(this, outgoingNumber, new BusinessPopupOperationsImpl(this));
                                else
                                    BusinessPopupLogics.RequestBusinessDetails(this, outgoingNumber, new BusinessPopupOperationsImpl(this));
                            }
                            break;
                        // Stop command: the card closes after ten seconds, and only if it is still
                        // shown then.
                        case "stop_BusinessPopupType":
                            {
                                Logger.i(TAG, "OnStartCommand Command Stop");
                                ClosePopup(true);
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("action:", intent.Action);
                dic.Add("extra", intent.GetStringExtra("view"));
            }
            Logger.i(TAG, "OnStartCommand Finished");

            // Tells the OS not to bother trying to resume the service after restarts
            return StartCommandResult.NotSticky;
        }

        async void waitOneSecond()
        {
            Logger.i(TAG, "waitOneSecond Started");
            await Task.Delay(1000);
            Logger.i(TAG, "waitOneSecond Finished");
        }




        /// <summary>
        /// Resets every view left over from the previous card to the loading state, attaches the
        /// window and, unless the card was reopened from the small popup, schedules the alert
        /// sound. The reset runs before AddView, so the old business's data is not drawn.
        /// </summary>
        void LoadingPopupUI(bool isFromSmallPopup)
        {
            Logger.i(TAG, "LoadingPopupUI Started");
            // Undoes a partial swipe from the previous card: X goes back to 0 and opacity back to
            // full.
            popupInternal.SetX(0);
            popupInternal.Alpha = 1;
            m_Business_popup_details_linear_layout.Visibility = ViewStates.Gone;
            m_Business_popup_actions_linear_layout.Visibility = ViewStates.Gone;

            m_PopupIsLoadingLinearLayout.Visibility = ViewStates.Visible;

            m_PopupIsLoadingAnimationImageView.Visibility = ViewStates.Visible;
            // The drawable is set again each time before it is cast to AnimationDrawable; the cast
            // relies on popup_loading_animation being a frame-animation resource.
            m_PopupIsLoadingAnimationImageView.SetImageResource(Resource.Drawable.popup_loading_animation);

            AnimationDrawable popupIsLoadingAnimation = (AnimationDrawable)m_PopupIsLoadingAnimationImageView.Drawable;
            popupIsLoadingAnimation.Start();

            business_popup_availability_close.Visibility = ViewStates.Gone;
            business_popup_availability_open.Visibility = ViewStates.Gone;

            business_popup_top_part.SetBackgroundResource(Resource.Color.welvafenblue);

            // Clears the logo in the view that belongs to the current mode. Outside fake mode the
            // previous bitmaps first go through RecycleNotNeededBitmaps, and the logo block is
            // made invisible.
            if (BusinessPopupLogics.s_ShowFakeBusinessPopup)
            {
                m_BusinessLogoImageView.SetImageResource(0);
            }
            else
            {
                ImageViewsUtils.RecycleNotNeededBitmaps(m_BusinessLogoCircleImageView);
                m_BusinessLogoCircleImageView.SetImageResource(0);
                m_BusinessLogoRelativeLayout.Visibility = ViewStates.Invisible;
            }

            m_BusinessLogoFirstLetterTextView.Text = "";
            if (!BusinessPopupLogics.s_ShowFakeBusinessPopup)
            {
                ImageViewsUtils.RecycleNotNeededBitmaps(m_BusinessLogoBluredImageView);
            }
            m_BusinessLogoBluredImageView.SetImageResource(0);
            m_BusinessLogoBluredImageView.Visibility = ViewStates.Invisible;


            business_name_text_view.Text = String.Empty;
            business_name_text_view.Visibility = ViewStates.Gone;

            business_address_text_view.Text = String.Empty;
            business_address_text_view.Visibility = ViewStates.Gone;

            // Clears all five property texts and hides the dividers and action slots, so a shorter
            // list on the next card shows no stale entries; LoadBusinessDetailsToUI only shows
            // again what it needs.
            for (int i = 0; i < MAX_POSSIBLE_PROPERTIES; ++i)
            {
                properties[i].Text = String.Empty;
            }

            for (int i = 0; i < MAX_POSSIBLE_ACTIONS; i++)
            {
                properties_dividers[i].Visibility = ViewStates.Gone;
            }

            for (int i = 0; i < MAX_POSSIBLE_ACTIONS; i++)
            {
                actionLinearLayout[i].Visibility = ViewStates.Gone;
            }

            x_DisplaySmallPopup.Visibility = ViewStates.Invisible;

            // Any exception from AddView is swallowed, for example when the view is still
            // attached; the rest of the method runs either way.
            try
            {
                IWindowManager windowManager = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                windowManager.AddView(m_InflatedView, m_PopupLayoutParams);
            }
            catch { };

            // Three seconds after the card is shown, PopupSound plays a sound and vibrates, and
            // only if the card is still on screen by then. Reopening from the small popup skips
            // it.
            if (!isFromSmallPopup)
            {
                new Android.OS.Handler().PostDelayed(new PopupSoundRunnable(this), 3000);
            }




            Logger.i(TAG, "LoadingPopupUI - Before WaitAndClosedPopup");

            Logger.i(TAG, "LoadingPopupUI Finished");
        }

        /// <summary>
        /// Fills the card from a model in a fixed order: availability line, name and first letter,
        /// logo and header images, address, properties, action buttons, and finally the close
        /// button. A null model leaves the loading-state views as they are. It must run on the main
        /// thread, which PopupGotBusinessDetailsInUIThread provides.
        /// </summary>
        void LoadBusinessDetailsToUI(BusinessPopupModel businessPopupDetails)
        {
            Logger.i(TAG, "LoadBusinessDetailsToUI Started");
            if (businessPopupDetails == null)
            {
                Logger.i(TAG, "LoadBusinessDetailsToUI Finished - no business popup details");
                return;
            }
            m_CurrentlyDisplayedBusinessDetails = businessPopupDetails;
            // Removes the blue loading background from the top part so the header image can show
            // through.
            business_popup_top_part.SetBackgroundColor(Color.Transparent);

            // Exactly one of the open and closed rows is visible; its text comes from
            // CalculateDateTimeToDisplay, with isOpen matching the row.
            if (m_CurrentlyDisplayedBusinessDetails.IsOpenNow)
            {
                business_popup_availability_close.Visibility = ViewStates.Gone;
                business_popup_availability_open.Visibility = ViewStates.Visible;
                open_now_will_close.Text = CalculateDateTimeToDisplay(m_CurrentlyDisplayedBusinessDetails.NextChangeOpen_Close_AbsoluteTime, true);
            }
            else
            {
                business_popup_availability_close.Visibility = ViewStates.Visible;
                business_popup_availability_open.Visibility = ViewStates.Gone;
                closed_now_will_reopen.Text = CalculateDateTimeToDisplay(m_CurrentlyDisplayedBusinessDetails.NextChangeOpen_Close_AbsoluteTime, false);
            }

            business_name_text_view.Text = m_CurrentlyDisplayedBusinessDetails.BusinessName;
            // The first letter is only set when the name is non-empty, so Substring(0, 1) always
            // has a character to take. With an empty name the placeholder keeps the empty text set
            // by LoadingPopupUI.
            if (TextUtils.IsEmpty(m_CurrentlyDisplayedBusinessDetails.BusinessName))
            {
                business_name_text_view.Visibility = ViewStates.Gone;
            }
            else
            {
                business_name_text_view.Visibility = ViewStates.Visible;
                m_BusinessLogoFirstLetterTextView.Text = m_CurrentlyDisplayedBusinessDetails.BusinessName.Substring(0, 1).ToUpper();
            }



            // Fake mode uses bundled header and logo drawables, picked by matching
            // BusinessPhoneNumber against fixed digit patterns, either as a substring or, after
            // trimming spaces, as an exact match. A number that matches none keeps empty images.
            if (BusinessPopupLogics.s_ShowFakeBusinessPopup)
            {
                m_BusinessLogoImageView.Visibility = ViewStates.Visible;
                m_BusinessLogoImageView.SetImageResource(0);
                m_BusinessLogoImageView.SetImageBitmap(null);

                if (this.m_CurrentlyDisplayedBusinessDetails.BusinessPhoneNumber.Contains("*6900"))
                {
                    m_BusinessLogoBluredImageView.SetImageResource(Resource.Drawable.hot_header);
                    m_BusinessLogoImageView.SetImageResource(Resource.Drawable.hot_logo);
                }
                else if (this.m_CurrentlyDisplayedBusinessDetails.BusinessPhoneNumber.Contains("6622719000") || this.m_CurrentlyDisplayedBusinessDetails.BusinessPhoneNumber.Trim(' ').Equals("1175"))
                {
                    m_BusinessLogoBluredImageView.SetImageResource(Resource.Drawable.business_fake_ais_blur);
                    m_BusinessLogoImageView.SetImageResource(Resource.Drawable.business_fake_ais_logo);
                }
                else if (this.m_CurrentlyDisplayedBusinessDetails.BusinessPhoneNumber.Contains("6622028110") || this.m_CurrentlyDisplayedBusinessDetails.BusinessPhoneNumber.Trim(' ').Equals("1678"))
                {
                    m_BusinessLogoBluredImageView.SetImageResource(Resource.Drawable.business_fake_dtac_blur);
                    m_BusinessLogoImageView.SetImageResource(Resource.Drawable.business_fake_dtac_logo);
                }
                else if (this.m_CurrentlyDisplayedBusinessDetails.BusinessPhoneNumber.Contains("66891001331") || this.m_CurrentlyDisplayedBusinessDetails.BusinessPhoneNumber.Trim(' ').Equals("1331"))
                {
                    m_BusinessLogoBluredImageView.SetImageResource(Resource.Drawable.business_fake_true_blur);
                    m_BusinessLogoImageView.SetImageResource(Resource.Drawable.business_fake_true_logo);
                }




            }
            else
            {
                // Previous bitmaps are recycled and cleared before new downloads start, so nothing
                // from the last card stays visible. The logo download also receives the logo
                // layout and the first-letter view; the large-image download is created with true.
                ImageViewsUtils.RecycleNotNeededBitmaps(m_BusinessLogoCircleImageView);
                m_BusinessLogoCircleImageView.SetImageResource(0);
                m_BusinessLogoCircleImageView.SetImageBitmap(null);

                ImageViewsUtils.RecycleNotNeededBitmaps(m_BusinessLogoBluredImageView);
                m_BusinessLogoBluredImageView.SetImageResource(0);
                m_BusinessLogoBluredImageView.SetImageBitmap(null);

                m_BusinessLogoRelativeLayout.Visibility = ViewStates.Invisible;
                string url = m_CurrentlyDisplayedBusinessDetails.BusinessLogoUrl;
                new DownloadImageTask(this, m_BusinessLogoCircleImageView, false, m_BusinessLogoRelativeLayout, m_BusinessLogoFirstLetterTextView).Execute(url);

                string bluredUrl = m_CurrentlyDisplayedBusinessDetails.BusinessLargeUmageUrl;
                new DownloadImageTask(this, m_BusinessLogoBluredImageView, true).Execute(bluredUrl);
            }

            // The header image view is shown in both modes, even while it is still empty.
            m_BusinessLogoBluredImageView.Visibility = ViewStates.Visible;


            business_address_text_view.Text = m_CurrentlyDisplayedBusinessDetails.BusinessAddress;
            if (TextUtils.IsEmpty(m_CurrentlyDisplayedBusinessDetails.BusinessAddress))
            {
                business_address_text_view.Visibility = ViewStates.Gone;
            }
            else
            {
                business_address_text_view.Visibility = ViewStates.Visible;
            }



            // LoadBusinessDetailsToUI data
            var properties_ = m_CurrentlyDisplayedBusinessDetails.BPDataTexts;

            // A null or empty property list hides the whole details block.
            if (properties_.IsNullOrEmpty())
            {
                m_Business_popup_details_linear_layout.Visibility = ViewStates.Gone;
            }
            else
            {
                // n is the count capped at five; for example 7 entries give 5 and 3 entries give
                // 3.
                int actualpropertiesSize = m_CurrentlyDisplayedBusinessDetails.BPDataTexts.Count > MAX_POSSIBLE_PROPERTIES ? MAX_POSSIBLE_PROPERTIES : m_CurrentlyDisplayedBusinessDetails.BPDataTexts.Count;

                // Sorts the model's own list in place with BusinessPopupDataComparer, so only the
                // first n in sorted order are shown, and the model keeps that order afterwards.
                properties_.Sort(new BusinessPopupDataComparer());

                m_Business_popup_details_linear_layout.Visibility = ViewStates.Visible;
                for (int i = 0; i < actualpropertiesSize; i++)
                {
                    properties[i].Text = properties_[i].BPAttribute_Name;
                    properties[i].Visibility = ViewStates.Visible;
                }

                // Hides slots from the last one down to index n; with n = 3 it hides indexes 4 and
                // 3, and with n = 5 it hides none.
                for (int i = (MAX_POSSIBLE_PROPERTIES - 1); i > actualpropertiesSize - 1; i--)
                {
                    properties[i].Visibility = ViewStates.Gone;
                }

                // Shows n-1 dividers for n properties, e.g. dividers 0 and 1 for three items; the
                // others stay hidden from LoadingPopupUI.
                for (int i = 0; i < actualpropertiesSize - 1; i++)
                {
                    properties_dividers[i].Visibility = ViewStates.Visible;
                }
            }

            // LoadActionsToUI
            int actualActoinSize = m_CurrentlyDisplayedBusinessDetails.BPActions.Count > MAX_POSSIBLE_ACTIONS ? MAX_POSSIBLE_ACTIONS : m_CurrentlyDisplayedBusinessDetails.BPActions.Count;

            // Actions are capped the same way, at four slots, and keep list order; six actions
            // show the first four.
            var actions = m_CurrentlyDisplayedBusinessDetails.BPActions;

            if (actions.IsNullOrEmpty())
            {
                m_Business_popup_actions_linear_layout.Visibility = ViewStates.Gone;
            }
            else
            {
                m_Business_popup_actions_linear_layout.Visibility = ViewStates.Visible;

            }

            // Each visible slot gets an icon from SetActionImage, replaced by a download when
            // BPAction_IconURL is set, plus its label and a click listener. currentAction and
            // currentImageView are declared inside the loop body, so each listener captures its
            // own slot's action.
            for (int i = 0; i < actualActoinSize; i++)
            {
                actionLinearLayout[i].Visibility = ViewStates.Visible;

                var currentAction = actions[i];

                var currentImageView = actionImages[i];
                actions[i].SetActionImage(this, currentImageView, currentAction.BPAction_LinkToAction, m_CurrentlyDisplayedBusinessDetails.isCrunched, false);

                if (!TextUtils.IsEmpty(currentAction.BPAction_IconURL))
                {
                    new DownloadImageTask(this, currentImageView, false).Execute(currentAction.BPAction_IconURL);
                }

                actions[i].SetActionName(actionTextViews[i]);



                LocalOnclickListener buttonClickListener = new LocalOnclickListener();
                buttonClickListener.HandleOnClick = delegate
                {
                    {
                        {
                            // A crunch action toggles isCrunched on the model and redraws its
                            // icon, and the card stays open. Any other action first closes the
                            // card through the close-button handler, which also logs a close
                            // event. Then the action runs and its analytics event is sent.
                            if (currentAction is BusinessAction_Crunch)
                            {
                                this.m_CurrentlyDisplayedBusinessDetails.isCrunched = !this.m_CurrentlyDisplayedBusinessDetails.isCrunched;
                                currentAction.SetActionImage(this, currentImageView, currentAction.BPAction_LinkToAction, m_CurrentlyDisplayedBusinessDetails.isCrunched, true);
                            }
                            else
                            {
                                this.x_DisplaySmallPopup_Click(null, null);
                            }

                            currentAction.Run(m_CurrentlyDisplayedBusinessDetails, true);

                            this.SendBusineesActionAnalytics(m_CurrentlyDisplayedBusinessDetails, currentAction.BPAction_Name, currentAction);
                        }
                    }
                };
                actionLinearLayout[i].SetOnClickListener(buttonClickListener);


            }

            // Hides unused slots from the last one down; with two actions it hides slots 3 and 2.
            for (int i = (MAX_POSSIBLE_ACTIONS - 1); i > actualActoinSize - 1; i--)
            {
                actionLinearLayout[i].Visibility = ViewStates.Gone;
            }

            x_DisplaySmallPopup.Visibility = ViewStates.Visible;
            Logger.i(TAG, "LoadBusinessDetailsToUI Finished");
        }

        /// <summary>
        /// Maps the action's runtime type to one analytics event; types not listed here log
        /// nothing. For crunch, the event follows isCrunched as the click handler has just set it:
        /// true logs Stop_Crunch and false logs Start_Crunch.
        /// </summary>
        private void SendBusineesActionAnalytics(BusinessPopupModel details, string actionName, BaseBusinessPopupAction baseBusinessPopupAction)
        {
            if (baseBusinessPopupAction == null)
                return;

            if (baseBusinessPopupAction is BusinessAction_Call)
            {
                Analytics_Popup_Business.CallingNumber(details.BusinessName, details.IsOpenNow, actionName);
            }

            if (baseBusinessPopupAction is BusinessAction_Crunch)
            {
                if (details.isCrunched)
                {
                    Analytics_Popup_Business.Stop_Crunch(details.BusinessName, details.IsOpenNow, actionName);
                }
                else
                {
                    Analytics_Popup_Business.Start_Crunch(details.BusinessName, details.IsOpenNow, actionName);
                }
            }

            if (baseBusinessPopupAction is BusinessAction_Email)
            {
                Analytics_Popup_Business.SendingEmailMessage(details.BusinessName, details.IsOpenNow, actionName);
            }

            if (baseBusinessPopupAction is BusinessAction_Navigate)
            {
                Analytics_Popup_Business.NavigatingToAddress(details.BusinessName, details.IsOpenNow, actionName);
            }

            if (baseBusinessPopupAction is BusinessAction_SMS)
            {
                Analytics_Popup_Business.SendingSMSMessage(details.BusinessName, details.IsOpenNow, actionName);
            }

            if (baseBusinessPopupAction is BusinessAction_WebSite)
            {
                Analytics_Popup_Business.OpeningLink(details.BusinessName, details.IsOpenNow, actionName);
            }

        }


        /// <summary>
        /// Adapts a C# delegate to Android's click-listener interface; HandleOnClick must be set
        /// before the first click, because OnClick invokes it directly.
        /// </summary>
        public class LocalOnclickListener : Java.Lang.Object, View.IOnClickListener
        {
            public void OnClick(View v)
            {
                HandleOnClick.Invoke();
            }

            public System.Action HandleOnClick { get; set; }
        }


        /// <summary>
        /// Turns the next open or close time into the availability text. A negative value gives an
        /// empty string and 0 gives "Open 24/7". Any other value is read as absolute DateTime
        /// ticks. For today the text is the Now_close or Now_open string, then the at string and
        /// HH:mm; tomorrow inserts the tomorrow string; later days put dd/MM before the time. Each
        /// non-empty result except "Open 24/7" ends with ")".
        /// </summary>
        string CalculateDateTimeToDisplay(long ticksUntilChange, bool isOpen)
        {
            Logger.i(TAG, "CalculateDateTimeToDisplay Started");
            if (ticksUntilChange < 0)
            {
                Logger.i(TAG, "CalculateDateTimeToDisplay Finished");
                return "";
            }
            else if (ticksUntilChange == 0)
            {
                Logger.i(TAG, "CalculateDateTimeToDisplay Finished");
                return "Open 24/7";
            }

            DateTime arrivalDate;

            // In fake mode the time comes from the phone number instead of the argument. One
            // pattern gets today at 21:00; any other number gets default(DateTime), which lands in
            // the dd/MM branch. Example at 14:00 for an open business with the 21:00 time:
            // Now_close + " " + at + " 21:00)".
            if (BusinessPopupLogics.s_ShowFakeBusinessPopup)
            {
                arrivalDate = new DateTime();

                if (this.m_CurrentlyDisplayedBusinessDetails.BusinessPhoneNumber.Contains("*6900"))
                {
                    arrivalDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 21, 0, 0);
                }
            }
            else
            {
                arrivalDate = new DateTime(ticksUntilChange);
            }


            string returnSrting;

            // Days are compared through their short-date strings in the current culture, so only
            // the calendar day counts, not the hours in between.
            if (arrivalDate.ToShortDateString().Equals(DateTime.Now.Date.ToShortDateString()))
            {

                returnSrting = isOpen ? Application.Context.Resources.GetString(Resource.String.Now_close) + " " + Application.Context.Resources.GetString(Resource.String.at) + " " + arrivalDate.ToString("HH:mm") + ")" : Application.Context.Resources.GetString(Resource.String.Now_open) + " " + Application.Context.Resources.GetString(Resource.String.at) + " " + arrivalDate.ToString("HH:mm") + ")";
            }
            else if (arrivalDate.ToShortDateString().Equals(DateTime.Now.Date.AddDays(1).ToShortDateString()))
            {
                string tommorowString = Application.Context.Resources.GetString(Resource.String.tomorrow);
                returnSrting = isOpen ? Application.Context.Resources.GetString(Resource.String.Now_close) + " " + tommorowString + " " + Application.Context.Resources.GetString(Resource.String.at) + " " + arrivalDate.ToString("HH:mm") + ")" : Application.Context.Resources.GetString(Resource.String.Now_open) + " " + tommorowString + " " + Application.Context.Resources.GetString(Resource.String.at) + " " + arrivalDate.ToString("HH:mm") + ")";
            }
            else
            {
                string sDate = arrivalDate.ToString("dd/MM");
                returnSrting = isOpen ? Application.Context.Resources.GetString(Resource.String.Now_close) + " " + Application.Context.Resources.GetString(Resource.String.at) + " " + sDate + " " + arrivalDate.ToString("HH:mm") + ")" : Application.Context.Resources.GetString(Resource.String.Now_open) + " " + Application.Context.Resources.GetString(Resource.String.at) + " " + sDate + " " + arrivalDate.ToString("HH:mm") + ")";
            }
            Logger.i(TAG, "CalculateDateTimeToDisplay Finished");

            return returnSrting;
        }







        /// <summary>
        /// Not bindable; clients reach the service only through start intents.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        /// <summary>
        /// Drag handling for the card. Down records the grip offsets. Move either slides the card
        /// sideways and fades it by distance or, while alpha stays at or above 0.9, moves the
        /// window vertically and saves its position. Up closes the card when alpha is below 0.5 and
        /// otherwise snaps it back. It always returns true so the card receives the whole gesture.
        /// </summary>
        public bool OnTouch(View view, MotionEvent e)
        {
            WindowManagerLayoutParams popupLayoutParams = (WindowManagerLayoutParams)m_InflatedView.LayoutParameters;
            var layoutParams = (FrameLayout.LayoutParams)view.LayoutParameters;

            int X = (int)e.RawX;
            int Y = (int)e.RawY;
            int xDelta;
            MotionEventActions eventAction = e.Action & MotionEventActions.Mask;
            switch (eventAction)
            {
                case MotionEventActions.Down:
                    xDelta = (int)view.GetX();
                    _xDelta = X - xDelta;
                    _yDelta = Y - popupLayoutParams.Y;
                    break;
                case MotionEventActions.Up:

                    if (view.Alpha < AlphaToClosePopup)
                    {
                        ClosePopup();
                        if (this.m_CurrentlyDisplayedBusinessDetails != null)
                            Analytics_Popup_Business.SwipeClose(m_CurrentlyDisplayedBusinessDetails.BusinessName, m_CurrentlyDisplayedBusinessDetails.IsOpenNow);
                    }
                    else
                    {
                        view.SetX(0);
                        view.Alpha = 1;
                    }
                    break;
                case MotionEventActions.Move:
                    // New card X that keeps the grip offset. Example on a screen 1080 px wide: a
                    // 216 px drag gives 0.2 and alpha 0.8, below 0.9, so the card slides; at 648
                    // px alpha reaches 0.4, and any further drag closes the card mid-gesture.
                    int xLocation = Math.Abs(X) - Math.Abs(_xDelta);

                    float directXValue = (float)xLocation / x_ForDismiss;
                    float alphaValue = 1.0f - Math.Abs(directXValue);

                    if (alphaValue < MaxAlphaToMoveXPopup)
                    {
                        view.SetX(xLocation);
                        // Alpha is only applied inside 0 to 1; a drag wider than the screen would
                        // give a negative value.
                        if (alphaValue >= 0 && alphaValue <= 1)
                            view.Alpha = alphaValue;

                        // alpha < 0.4f
                        if (alphaValue < (AlphaToClosePopup - 0.1f))
                        {
                            if (this.m_CurrentlyDisplayedBusinessDetails != null)
                                Analytics_Popup_Business.SwipeClose(m_CurrentlyDisplayedBusinessDetails.BusinessName, m_CurrentlyDisplayedBusinessDetails.IsOpenNow);

                            ClosePopup();
                        }

                        view.LayoutParameters = layoutParams;
                    }
                    else
                    {
                        // Vertical drag: the window's Y follows the finger minus the grip offset,
                        // the card stays at X 0, and X and Y are written to the preferences that
                        // OnCreate reads. A failing UpdateViewLayout, for example after the view
                        // was removed, is ignored.
                        popupLayoutParams.Y = Math.Abs(Y) - Math.Abs(_yDelta);
                        view.SetX(0);

                        try
                        {
                            IWindowManager windowManager = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                            windowManager.UpdateViewLayout(m_InflatedView, popupLayoutParams);
                        }
                        catch { }

                        WelvaFenSharedPreferences.SetPopupLocationX(popupLayoutParams.X);
                        WelvaFenSharedPreferences.SetPopupLocationY(popupLayoutParams.Y);

                    }

                    break;
                case MotionEventActions.Cancel:
                    break;
                case MotionEventActions.Outside:
                    break;
                case MotionEventActions.PointerDown:
                    break;
                case MotionEventActions.PointerUp:
                    break;
            }
            return true;
        }



        /// <summary>
        /// Bridges Android's touch-listener interface to the service's OnTouch and keeps a
        /// reference to the service for as long as the view holds the listener.
        /// </summary>
        class PopupOnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            BusinessPopup_View_Service m_Popup;

            public PopupOnTouchListener(BusinessPopup_View_Service popup)
            {
                m_Popup = popup;
            }

            public bool OnTouch(View v, MotionEvent e)
            {
                return m_Popup.OnTouch(v, e);
            }

        }


        /// <summary>
        /// Result callback from BusinessPopupLogics, reached through BusinessPopupOperationsImpl
        /// and possibly arriving off the UI thread. It discards results for any number other than
        /// m_OutGoingCallNumber, and failed results too. It then logs an auto-open event and posts
        /// the rest to the main looper, because views may only be changed on the UI thread.
        /// </summary>
        public void GotBusinessPopupDetails(string phoneNumber, bool succeeded, BusinessPopupModel businessPopupModel)
        {
            Logger.i(TAG, "GotBusinessPopupDetails Started");
            // check if correct popup 
            if (!phoneNumber.Equals(m_OutGoingCallNumber))
            {
                Logger.i(TAG, "GotBusinessPopupDetails Finished");
                return;
            }

            // check if success
            if (!succeeded)
            {
                Logger.i(TAG, "GotBusinessPopupDetails Finished");
                return;
            }

            Analytics_Popup_Business.AutoOpen(businessPopupModel.BusinessName, businessPopupModel.IsOpenNow);

            Handler mainThread = new Handler(this.MainLooper);
            PopupGotBusinessDetailsRunnable runnable = new PopupGotBusinessDetailsRunnable(this, phoneNumber, succeeded, businessPopupModel);
            mainThread.Post(runnable);
            Logger.i(TAG, "GotBusinessPopupDetails Finished");
        }

        /// <summary>
        /// Runs on the main thread. It first stops the loading animation so it does not keep
        /// running behind the loaded card, then either shows a server-error toast and closes, or
        /// stores the model and fills the card.
        /// </summary>
        public void PopupGotBusinessDetailsInUIThread(string phoneNumber, bool succeeded, BusinessPopupModel businessPopupModel)
        {
            Logger.i(TAG, "PopupGotBusinessDetailsInUIThread Started");
            m_PopupIsLoadingLinearLayout.Visibility = ViewStates.Gone;
            m_PopupIsLoadingAnimationImageView.Visibility = ViewStates.Gone;
            AnimationDrawable popupIsLoadingAnimation = (AnimationDrawable)m_PopupIsLoadingAnimationImageView.Drawable;
            if (popupIsLoadingAnimation != null)
            {
                popupIsLoadingAnimation.Stop();
            }

            if (!succeeded)
            {
                Toast.MakeText(Application.Context, Application.Context.Resources.GetString(Resource.String.server_error), ToastLength.Long).Show();
                ClosePopup();
                return;
            }
            m_CurrentlyDisplayedBusinessDetails = businessPopupModel;

            LoadBusinessDetailsToUI(m_CurrentlyDisplayedBusinessDetails);
            Logger.i(TAG, "PopupGotBusinessDetailsInUIThread Finished");
        }

        /// <summary>
        /// Carries the callback arguments over to the main looper; Run forwards them unchanged.
        /// </summary>
        private class PopupGotBusinessDetailsRunnable : Java.Lang.Object, Java.Lang.IRunnable
        {
            BusinessPopup_View_Service m_BusinessPopup_View_Service;
            string m_PhoneNumber;
            bool m_Succeeded;
            BusinessPopupModel m_BusinessPopupDetails;

            public PopupGotBusinessDetailsRunnable(BusinessPopup_View_Service businessPopup_View_Service, string phoneNumber, bool succeeded, BusinessPopupModel businessPopupDetails)
            {
                m_BusinessPopup_View_Service = businessPopup_View_Service;
                m_PhoneNumber = phoneNumber;
                m_Succeeded = succeeded;
                m_BusinessPopupDetails = businessPopupDetails;
            }

            public void Run()
            {
                m_BusinessPopup_View_Service.PopupGotBusinessDetailsInUIThread(m_PhoneNumber, m_Succeeded, m_BusinessPopupDetails);
            }

        }

        /// <summary>
        /// Callback object handed to BusinessPopupLogics; it only forwards results to the service
        /// instance it was created with.
        /// </summary>
        public class BusinessPopupOperationsImpl : IBusinessPopupOperations
        {
            BusinessPopup_View_Service m_BusinessPopupViewService;

            public BusinessPopupOperationsImpl(BusinessPopup_View_Service businessPopup_View_Service)
            {
                m_BusinessPopupViewService = businessPopup_View_Service;
            }

            public void GotBusinessPopupDetails(string phoneNumber, bool succeeded, BusinessPopupModel businessPopupModel)
            {
                m_BusinessPopupViewService.GotBusinessPopupDetails(phoneNumber, succeeded, businessPopupModel);
            }
        }

        /// <summary>
        /// Plays the bundled sound on the music stream and vibrates for 800 ms, but only if the
        /// card is still shown when the delayed runnable fires. The sound is addressed by an
        /// android.resource URI built from the package name and the raw resource id.
        /// </summary>
        void PopupSound()
        {
            Logger.i(TAG, "PopupSound Started");
            if (m_InflatedView != null && m_InflatedView.IsShown)
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse("android.resource://" + Application.Context.PackageName + "/raw/" + Resource.Raw.welvafen_sound_reshit);
                MediaPlayer mediaPlayer1 = MediaPlayer.Create(Application.Context, uri);
                mediaPlayer1.SetAudioStreamType(Android.Media.Stream.Music);
                mediaPlayer1.Start();

                ((Vibrator)GetSystemService(Context.VibratorService)).Vibrate(800);

            }
            Logger.i(TAG, "PopupSound Finished");
        }

        /// <summary>
        /// Wraps PopupSound so Handler.PostDelayed can run it on the looper of the thread that
        /// created the handler in LoadingPopupUI.
        /// </summary>
        private class PopupSoundRunnable : Java.Lang.Object, Java.Lang.IRunnable
        {
            BusinessPopup_View_Service m_BusinessPopup_View_Service;

            public PopupSoundRunnable(BusinessPopup_View_Service businessPopup_View_Service)
            {
                m_BusinessPopup_View_Service = businessPopup_View_Service;
            }

            public void Run()
            {
                m_BusinessPopup_View_Service.PopupSound();
            }
        }

    }
}
