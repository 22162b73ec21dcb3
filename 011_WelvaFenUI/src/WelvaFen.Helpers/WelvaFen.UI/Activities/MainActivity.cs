/*
 * Runs the app's main screen: a view pager of contact lists and a dialer, a header with the user's
 * own avatar, availability and status text, a search bar, sliding update, about and tutorial
 * panels, and a header that hides or shows as lists scroll. OnCreate may hand off to registration
 * or to an update wait screen; otherwise it builds the header, creates the fragments, picks a tab
 * and loads contacts on pool threads. OnResume registers receivers, starts a sync service and
 * opens any contact named by the launching intent. The displayed fragment is shared state: it
 * supplies header icons and menu items and receives search text. Tab positions are logical (0
 * WelvaFen, 1 Contacts, 2 Recents, 3 Dialer) and are mirrored to pager indexes in left-to-right
 * layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Gms.Gcm;
using DataObjects.DataBaseObjects;

using WelvaFen.Analytics;
using WelvaFen.Analytics.App_Lovin;
using WelvaFen.Fragments;
using WelvaFen.Fragments.ApplictionTutorial;
using WelvaFen.Helpers;
using WelvaFen.Logics.ApplicationTutorial;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.Syncronization;
using WelvaFen.PhoneState;
using WelvaFen.Shared.Models;
using WelvaFen.Shared.Objects;
using WelvaFen.UI;
using WelvaFen.UI.ObservableScrollView;
using WelvaFen.Utils;
using NineOldAndroids.View;
using SharedCommuncationObjects;

using Android.Animation;
using System.Threading.Tasks;
using Android.Runtime;
using WelvaFen.Utils.ContactDetails;
using Java.Lang;
using Activity = Android.App.Activity;
using HideSoftInputFlags = Android.Views.InputMethods.HideSoftInputFlags;
using Mindscape.Raygun4Net;
using ShowFlags = Android.Views.InputMethods.ShowFlags;
using WindowManagerLayoutParams = Android.Views.WindowManagerLayoutParams;

using Android.Views.Animations;
using WelvaFen.UI.Activities;
using static Android.Animation.ObjectAnimator;
using static Android.Views.View;
using Android.Support.V4.View;
using static Android.Support.V4.View.ViewPager;
using Android.Util;
using Android.Database.Sqlite;
using WelvaFen.Logics;
using WelvaFen.Utils.Universal_Code;

namespace WelvaFen
{
    /// <summary>
    /// Besides being the launcher, the activity answers contact "view" and "quick contact" intents
    /// for person, contact and raw contact items, plus plain-text shares; CheckIsFromIntent and
    /// InitActivityDataMembers read those intents.
    /// </summary>
    [Activity(Label = "WelvaFen", Icon = "@drawable/icon_welvafen", MainLauncher = true, WindowSoftInputMode = SoftInput.AdjustPan, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    [IntentFilter(new string[] { "com.android.contacts.action.QUICK_CONTACT", "android.provider.action.QUICK_CONTACT" }, Categories = new[] { "android.intent.category.DEFAULT" }, DataMimeType = "vnd.android.cursor.item/person")]
    [IntentFilter(new string[] { "android.intent.action.VIEW" }, Categories = new[] { "android.intent.category.DEFAULT" }, DataMimeType = "vnd.android.cursor.item/raw_contact")]
    [IntentFilter(new string[] { "com.android.contacts.action.QUICK_CONTACT", "android.provider.action.QUICK_CONTACT" }, Categories = new[] { "android.intent.category.DEFAULT" }, DataMimeType = "vnd.android.cursor.item/contact")]
    [IntentFilter(new string[] { "android.intent.action.SEND" }, Categories = new[] { "android.intent.category.DEFAULT" }, DataMimeType = "text/plain" )]
    [IntentFilter(new string[] { "android.intent.action.VIEW" }, Categories = new[] { "android.intent.category.DEFAULT" }, DataMimeType = "vnd.android.cursor.item/person")]
    [IntentFilter(new string[] { "android.intent.action.VIEW" }, Categories = new[] { "android.intent.category.DEFAULT" }, DataMimeType = "vnd.android.cursor.item/contact")]
    public class MainActivity :    BaseActivity
    {
        #region Consts

        // Log tag shared by this activity and its nested receivers, which log under the activity's
        // name.
        const string TAG = "MainActivity";

        #endregion

        #region Events Handling

        // Listens for the sync service's "finished" broadcast; registered in OnResume and
        // unregistered by ReloadData when that broadcast arrives, so it fires at most once per
        // registration.
        private SyncCompletedReceiver m_SyncCompletedReceiver = new SyncCompletedReceiver();
        // Listens for connectivity changes; registered in OnResume and unregistered in OnPause.
        private InnerStatesReceiver statesReceiver = new InnerStatesReceiver();

        // Singleton contacts store obtained in OnCreate; the restart receiver and ReloadData
        // reload through it.
        private ContactsLogics m_ContactsLogics = null;
        StopWatchSnap _sw = StopWatchSnap.Instance;
        // Stays true until the first OnResume, so the resume that directly follows OnCreate skips
        // the contact refresh that OnCreate has already started.
        bool m_IsFirstRun = true;

        #endregion

        #region Data Members

        bool _isOnFullLifeCycle = true;
        // Not read by the code below; the live search text is kept in m_SearchEditText.
        public string searchText = "";
        // Holds search text while it is carried from the WelvaFen tab to the Contacts tab; while
        // it is non-empty, SetFragmentAsSelected leaves the search bar open instead of closing it.
        public string m_SearchFromWelvaFenToContactsText = null;

        // Last logical tab position passed to SetCurrentFragment, not the pager index; it starts
        // at 1, the Contacts tab.
        public int previousFragmentPosition = 1;


        // Container of the loading animation shown while the displayed fragment's contacts load;
        // Show/HideLoadingIndicator test its visibility to stay idempotent.
        private LinearLayout m_LoadingContactsLinearLayout = null;
        private ImageView m_LoadingIndicatorEatedCrunchImageView = null;

        private AboutFragment m_AboutFragment;
        private UpdateWelvaFenFragment m_UpdateWelvaFenFragment;

        FirstTimeInApplicationIconsFragment m_ContactListOverlayFirstTimeFragment;
        ThirdTimeInApplicationTutorialMyProfile m_FragmentTutorialMyProfile;

        // Overlay frames for the personal update panel and the About panel; the back key and taps
        // on the frame itself hide them.
        FrameLayout m_FragmentUpdateWelvaFenRowHolder = null, m_FragmentAboutRowHolder = null;
        // Shared overlay frame used by both the first-time and the third-time tutorials.
        public FrameLayout m_FragmentContactListOverlayFirstTime = null;
        private LinearLayout m_FullMainActivityPageLinearLayout = null;

        // The four pager pages; AddAllFragmentsToPager puts them into the adapter in an order that
        // depends on layout direction.
        WelvaFenListFragment m_WelvaFenListFragment;
        ContactsListFragment m_ContactsListFragment;
        RecentsListFragment m_RecentsListFragment;
        BaseFragment m_DialerFragment;

        View m_ContactListOverlayTopPart;

        // Created only when an application update is detected; it restarts this activity once the
        // update sync broadcast arrives.
        private SyncCompletedRestartReceiver m_SyncCompletedRestartReceiver;
        // Forwards "updateMainActivity" broadcasts to the displayed fragment or contact details
        // fragment; SetFragmentAsSelected and SetCurrentFragment keep its target current.
        public MessagesReceiver m_MessagesReceiver = null;
        // Registered in OnCreate for "WelvafenUpdateContactMainActivity" and given
        // UpdateOneContact and UpdateAllContacts as callbacks; unregistered in OnDestroy.
        public NotificationsInnerReceiver m_NotificationsInnerReceiver = null;

        // The page currently in front. OnCreate starts it as a NullTabFragment so calls made
        // before the real pages exist have a non-null target; header icons, menu, search and
        // connectivity all go to it.
        private BaseFragment m_CurrentlyDisplayedFragment = null;

        // Option menu item ids used by the debug submenu and the unregister item; they must stay
        // distinct from the Resource.String ids that are also used as menu item ids.
        int menu_code_debug = 100;
        int menu_code_request_google_code = 200;
        int menu_code_load_contacts_pictures = 300, menu_code_show_hide_times_contacted_numbers = 400;
        int menu_code_unregister = 500;
        int menu_code_tutorial = 600;


        private TextView m_WarningLineTextView = null;

        System.Guid latestGuid = System.Guid.NewGuid();

        // Plain text received through an ACTION_SEND share, kept for other code to pick up.
        public string textForShare = null;
        public bool isSearchingInTabContacts = false;
        public bool isSearchingInTabWelvaFen = false;

        #endregion

        #region Action Bar

        // Public flag for other code; nothing in this class reads or sets it.
        public bool IsScrolling;

        // Header that slides up and down with list scrolling; its Y translation ranges from 0
        // (shown) to minus the action bar height (hidden).
        private LinearLayout m_ActivityHeaderLinearLayout = null;
        private LinearLayout m_ActionBarLinearLayout = null;
        private LinearLayout m_ActionBarShadowLinearLayout = null;



        private ImageView m_LeftTitleOperationImageView_Invisible = null;
        private RelativeLayout m_LeftTitlePartLinearLayout = null;
        private LinearLayout m_CentralTitlePartLinearLayout = null;
        private CircleImageView m_LeftTitleOperationImageView = null;
        private ImageView m_LeftTitleColorState = null;
        private TextView m_ContactFirstLetterTextView = null;
        private TextView m_LeftTitlePartTextView = null;
        private TextView m_RightTitlePartTextView = null;
        // Five icon slots on the right of the header whose image and click listener come from the
        // displayed fragment in UpdateActionBarItems.
        private ImageView m_RightTitleOperation1ImageView = null;
        private ImageView m_RightTitleOperation2ImageView = null;
        private ImageView m_RightTitleOperation3ImageView = null;
        private ImageView m_RightTitleOperation4ImageView = null;
        private ImageView m_RightTitleOperation5ImageView = null;
        // Search bar that replaces the action bar and tab indicator while a search is open; its
        // visibility is the test for "search is open".
        private LinearLayout m_SearchLinearLayout = null;
        private ImageView m_CloseSearchImageView = null;
        public EditText m_SearchEditText = null;
        private TextView m_SearchResultAmount = null;
        private ImageView m_ClearSearchImageView = null;

        // OffscreenPageLimit is set to 4 in InitActionBar, so with four pages every page stays
        // created.
        ViewPager m_FragmentsViewPager = null;

        MainActivityViewPagerAdapter m_MainActivityViewPagerAdapter = null;

        // Tab strip bound to the pager; the page change listener is attached through it, not to
        // the pager itself.
        MainActivityViewPagerTabIndicator m_MainActivityViewPagerTabIndicator = null; // ViewPageIndicator

        // Relays page selection from the tab indicator to MainActivity.SetFragmentAsSelected;
        // scroll callbacks are ignored.
        class ViewPager_ChangedListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
        {
            MainActivity m_MainActivity = null;

            public ViewPager_ChangedListener(MainActivity mainActivity)
            {
                m_MainActivity = mainActivity;
            }


            /// <summary>
            /// Not part of the page change interface; when called it opens the activity's options
            /// menu.
            /// </summary>
            public void OnClick(View v)
            {
                m_MainActivity.OpenOptionsMenu();
            }

            public void OnPageScrollStateChanged(int state)
            {
                
            }

            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
            }

            /// <summary>
            /// Receives the pager index, not the logical tab position; SetFragmentAsSelected
            /// handles the conversion for saving.
            /// </summary>
            public void OnPageSelected(int position)
            {
                m_MainActivity.SetFragmentAsSelected(position); 
            }
        }



        #endregion

        #region Intent (Share)

        // The launching intent, captured in OnCreate; CheckIsFromIntent reads it on every resume
        // and clears it only after a popup contact is shown.
        Intent m_intent = null;

        #endregion

        #region Animation

        // Scroll Y recorded when a drag begins, used as the zero point for the header offset;
        // reset to 0 when the finger lifts.
        private int mBaseTranslationY;

        #endregion

        #region Events Handling

        // Reacts to the sync service's finished broadcast by reloading contacts in the activity.
        class SyncCompletedReceiver : BroadcastReceiver
        {

            public override void OnReceive(Context context, Intent intent)
            {
                Logger.i(TAG, "SyncCompletedReceiver OnRecive Started");

                // An intent without the "ShouldRefresh" extra counts as true, so the lists are
                // refreshed after the reload.
                bool shouldRefresh = intent.GetBooleanExtra("ShouldRefresh", true);

                ((MainActivity)context).ReloadData(shouldRefresh);

                Logger.i(TAG, "SyncCompletedReceiver OnRecive Finished");
            }
        }

        // One-shot receiver for the post-update sync: it unregisters itself, reloads all contacts,
        // then replaces the activity with a fresh MainActivity so the new data is shown from a
        // clean start.
        public class SyncCompletedRestartReceiver : BroadcastReceiver
        {
            readonly MainActivity _mainActivity;
            /// <summary>
            /// Broadcast action this receiver's filter is built from in
            /// ShouldWaitForApplicationUpdate.
            /// </summary>
            public const string Action = "WelvaFen.SyncCompletedRestartReceiver";

            public SyncCompletedRestartReceiver (MainActivity mainActivity)
            {
                _mainActivity = mainActivity;
            }

            public override void OnReceive (Context context, Intent intent)
            {
                Logger.i (TAG, "SyncCompletedReceiver OnRecive Started");
                // Unregistering first keeps a second broadcast from starting another restart while
                // this one finishes.
                _mainActivity.UnregisterReceiver (this);

                _mainActivity.m_ContactsLogics.ReloadAllContacts (_mainActivity); 

                // A new instance is started before Finish so the task is never left without a main
                // screen.
                _mainActivity.StartActivity (typeof(MainActivity));

                _mainActivity.Finish();

                Logger.i (TAG, "SyncCompletedReceiver OnRecive Finished");
            }
        }
        #endregion

        #region Animator Closing SearchView Events Handling

        // Listens to the close-search rotation animation; the search is closed only when the
        // animation ends, so the icon finishes turning before the bar disappears.
        class AnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
        {
            private MainActivity m_MainActivity;

            #region Animator.IAnimatorListener impl

            public AnimatorListener(MainActivity mainActivity)
            {
                m_MainActivity = mainActivity;
            }

            public void OnAnimationStart(Animator animation)
            {
            }

            public void OnAnimationRepeat(Animator animation)
            {
            }

            public void OnAnimationEnd(Animator animation)
            {
                // Cancellation does not reach this method, only a normal end closes the search
                // here.
                m_MainActivity.CloseSearch();
                Analytics_Fragments_WithContacts.CloseSearchAction_ThroughCloseSearchButton();
            }

            public void OnAnimationCancel(Animator animation)
            {
            }

            #endregion
        }
        #endregion

        #region Override Methods

        // Startup path: each early return leaves isFinishingNow true so OnResume does nothing and
        // OnDestroy finds no notifications receiver to unregister.
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Must run before SetContentView, since Android rejects window features requested
            // after content is set.
            RequestWindowFeature(WindowFeatures.NoTitle);
            Logger.i(TAG, "OnCreate Started");

            AppsFlyerAnalytics.Init(this);

            m_intent = Intent;

            // Publishes this activity as the app-wide context for code that has no context of its
            // own.
            Global.s_GlobalContext = this;

            // Theme is applied before any view is inflated so the layout picks up its attributes.
            ThemesManager.ApplyTheme(this);

            m_ContactsLogics = ContactsLogics.GetInstance();

            // Placeholder so header, search and connectivity calls made before the real pages are
            // chosen have something to act on.
            m_CurrentlyDisplayedFragment = new NullTabFragment(this);
            m_MessagesReceiver = new MessagesReceiver(this);

            // Unregistered users are sent to RegistrationActivity and this activity finishes.
            if (ShouldGoToRegistration())
            {
                Logger.i(TAG, "OnCreate Finished - Not Registered");
                isFinishingNow = true;
                return;
            }

            // When an update's database step fails the user waits on another screen; when it
            // succeeds startup continues with the restart receiver registered.
            if (ShouldWaitForApplicationUpdate())
            {
                Logger.i(TAG, "OnCreate Finished - Application Updated Is Performed");
                isFinishingNow = true;
                return;
            }  

            Logger.i(TAG, "OnCreate 1");
            RaygunClient.Current.User = UserUtils.GetPhoneNumber();


            AppsFlyerAnalytics.OpenedMainActivity(this);
            
            Logger.i(TAG, "OnCreate 2");
            // The server layer's fault flag is cleared only when a connection is present; it is
            // left as is when offline.
            if (AndroidHelpers.IsConnectedToInternet(this))
            {
                Global.Resources.ServerAccessLayer.Server.IsFaultyConnection = false;
            }

            Logger.i(TAG, "OnCreate 3");
            // Starts the service named for watching contact changes; it is started on every full
            // OnCreate.
            StartService(new Intent(this, typeof(ChangesInContacts_Observer_Service)));

            Logger.i(TAG, "OnCreate 4");

            Logger.i(TAG, "OnCreate 5");
            // Keeps the keyboard closed on entry even though the search field is in the layout.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

            Logger.i(TAG, "OnCreate 6");
            Analytics_Fragments_Base.Initialize(this);

            Logger.i(TAG, "OnCreate 7");
            // Locale is set before SetContentView so inflated views use strings for the user's
            // language.
            SetLocale();

            SetContentView(Resource.Layout.main_activity);

            Logger.i(TAG, "OnCreate 8");
            m_WarningLineTextView = FindViewById<TextView>(Resource.Id.warningLineTextView);

            m_FragmentUpdateWelvaFenRowHolder = FindViewById<FrameLayout>(Resource.Id.fragment_update_welvafen_holder_framelayout);
            // Both overlay panels start hidden; tapping outside their inner content (on the holder
            // frame) hides them again.
            m_FragmentUpdateWelvaFenRowHolder.Visibility = ViewStates.Gone;
            m_FragmentUpdateWelvaFenRowHolder.Click += delegate
            {
                HideUpdateWelvaFenFragment();
            };

            Logger.i(TAG, "OnCreate 9");
            m_FragmentAboutRowHolder = FindViewById<FrameLayout>(Resource.Id.fragment_about_holder_framelayout);
            m_FragmentAboutRowHolder.Visibility = ViewStates.Gone;
            m_FragmentAboutRowHolder.Click += delegate
            {
                m_FragmentAboutRowHolder.Visibility = ViewStates.Gone;
            };

            Logger.i(TAG, "OnCreate 10");
            m_FragmentContactListOverlayFirstTime = FindViewById<FrameLayout>(Resource.Id.fragment_tutorial_overlay_framelayout);
            m_FragmentContactListOverlayFirstTime.Visibility = ViewStates.Gone;

            // When SetNumOfInsertsToApplication returns true, the third-time flag is set and
            // TutorialThirdTimeInApplication shows the profile tutorial later in this method.
            if (ApplicationTutorialLogics.GetInstance().SetNumOfInsertsToApplication())
                ApplicationTutorialLogics.GetInstance().SetIsThirdTimeInApplication(true);

            Logger.i(TAG, "OnCreate 11");

            // Order matters: InitActionBar creates the pager adapter that InitActivityDataMembers
            // fills, and the update fragment must exist because SetCurrentFragment calls
            // FragmentToBeHidden on it.
            InitActionBar();
            InitFragment_UpdateWelvaFen();
            InitFragment_About();

            Logger.i(TAG, "OnCreate 12");
            InitActivityDataMembers();
            // Tutorials run after the default tab is chosen so the first-time tutorial's switch to
            // tab 0 wins; if both flags are set, the third-time Replace is committed later and its
            // fragment ends up in the shared frame.
            TutorialFirstTimeInApplication();
            TutorialThirdTimeInApplication();

            Logger.i(TAG, "OnCreate 13");
            m_NotificationsInnerReceiver = new NotificationsInnerReceiver(this);
            IntentFilter notificationsInnerReceiverFilter = new IntentFilter("WelvafenUpdateContactMainActivity");
            RegisterReceiver(m_NotificationsInnerReceiver, notificationsInnerReceiverFilter);

            // The fragments exist by now, so the receiver can be handed the WelvaFen list and the
            // two update callbacks.
            m_NotificationsInnerReceiver.FragmentWelvaFen = m_WelvaFenListFragment;
            m_NotificationsInnerReceiver.UpdateFragmentsWithContact = UpdateOneContact;
            m_NotificationsInnerReceiver.UpdateFragmentsWithAllContact = UpdateAllContacts;

            Logger.i(TAG, "OnCreate 14");

            // Contact lists are loaded off the UI thread; the loading indicator stays up until the
            // displayed fragment reports it is done.
            SetContactsListToFragments();

            Logger.i(TAG, "OnCreate Finished");
        }

        // async void: everything after the await of UpdateWelvaFenContactsLookups, including the
        // sync receiver registration and intent handling, runs only once that task completes.
        protected override async void OnResume()
        {
            Logger.i(TAG, "OnResume Started");

            base.OnResume();

            // OnCreate may have handed off to registration or an update screen without building
            // views, so the rest of this method must not run.
            if(IsFinishing==true||isFinishingNow==true)
            {
                Logger.i(TAG, "OnResume Finished - activity is finishing");
                return;
            }

            RegisterReceiver(statesReceiver, new IntentFilter(ConnectivityManager.ConnectivityAction));
            RegisterReceiver(this.m_MessagesReceiver, new IntentFilter("updateMainActivity"));

            // Other code can read this preference to know whether the main screen is in front.
            SharedPrefsManager.SavePrefs("isOnPause", "resumed");

            bool isConnected = AndroidHelpers.IsConnectedToInternet(this);
            SetWarningLine(isConnected);

            bool ischanges = SharedPrefsManager.GetBoolean("ischanges", false);

            // The first resume follows OnCreate, which already loads contacts; later resumes
            // refresh the displayed fragment and, when the "ischanges" preference is set, update
            // lookups from the device's contacts.
            if (!m_IsFirstRun)
            {

                if (m_CurrentlyDisplayedFragment != null)
                {
                    m_CurrentlyDisplayedFragment.UpdateCurrentContacts(true);
                }



                if (ischanges)
                {
                    await AndroidContacts.UpdateWelvaFenContactsLookups(this);
                }
            }
            else
            {
                m_IsFirstRun = false;
            }

            // The sync service's finished broadcast triggers ReloadData, which unregisters this
            // receiver again.
            IntentFilter changesDetectedIntentFilter = new IntentFilter(SyncContacts_ChangesDetected_IntentService.BROADCAST_RECEIVER_INTENT_FILTER_SYNC_FINISHED);
            RegisterReceiver(m_SyncCompletedReceiver, changesDetectedIntentFilter);

            Intent changesDetectedIntent = new Intent(this, typeof(SyncContacts_ChangesDetected_IntentService));
            StartService(changesDetectedIntent);

            // true also refreshes the user's own avatar, which may have changed while the activity
            // was paused.
            UpdateActionBarItems(true);

            CheckIsFromIntent();

            Logger.i(TAG, "OnResume Finished");
        }

        // Opens a contact chosen outside the app. A "popup" extra of "true" with a "contact"
        // number opens that contact's details; otherwise a contact URI in the intent data is
        // parsed for a lookup key or a row id.
        private void CheckIsFromIntent()
        {
            if (m_intent != null)
            {
                if (m_intent.Extras != null && m_intent.Extras.Get("popup") != null && m_intent.Extras.Get("contact") != null)
                {
                    string popup = m_intent.Extras.Get("popup").ToString();
                    string num = m_intent.Extras.Get("contact").ToString();
                    if (popup != null && popup == "true" && num != null)
                    {
                        string phoneNumber = num.ToString();
                        Contact contactByNumber = ContactsLogics.GetInstance().GetContactByPhoneNumber(this, phoneNumber);
                        Analytics_Popup.EnterContactDetailsFromPopUp();
                        ContactDetailsManager.ShowContactDetails(contactByNumber, this);

                        // Cleared only on this path; the data URI path leaves m_intent set, so it
                        // is evaluated again on the next resume.
                        m_intent = null;
                    }
                }
                else
                {
                    string uri = m_intent.DataString;


                    if (uri != null)
                    {
                        // Any URI containing "profile" opens the user's own profile instead of a
                        // contact.
                        if (uri.Contains("profile"))
                        {
                            MyProfileFragment.StartFragment(this);
                            return;
                        }


                        string contactPath = uri.Replace("content://com.android.contacts/contacts/", "");

                        if (contactPath.Contains("lookup"))
                        {
                            contactPath = contactPath.Replace("lookup/", "");
                            string[] dataParts = contactPath.Split('/');
                            var lookupData = dataParts[0];

                            if (lookupData != null)
                            {
                                Contact contactToDisplay = AndroidContacts.GetContactByLookupKey(this, lookupData);
                                // A device contact with a normalized number is merged with the
                                // matching WelvaFen record, if any, so details show WelvaFen state
                                // too.
                                if (contactToDisplay != null && !string.IsNullOrEmpty(contactToDisplay.NormalizedPhoneNum))
                                {
                                    WelvaFenContact welvaFenContact = DAL.GetWelvaFenContactByNormalizedPhoneNumber(contactToDisplay.NormalizedPhoneNum);
                                    if(welvaFenContact != null)
                                    {
                                        contactToDisplay = welvaFenContact.ToContact(contactToDisplay);
                                    }
                                }

                                if (contactToDisplay != null)
                                {
                                    Analytics_Contact_Details.EnterContactDetailsFromOutSide();
                                    ContactDetailsManager.ShowContactDetails(contactToDisplay, this);
                                }
                            }
                        }
                        else
                        {
                            string[] dataParts = contactPath.Split('/');
                            var id = dataParts[0];

                            if (id != null)
                            {
                                Contact contactToDisplay = AndroidContacts.GetContactById(this, id);

                                if (contactToDisplay != null && !string.IsNullOrEmpty(contactToDisplay.NormalizedPhoneNum))
                                {
                                    WelvaFenContact welvaFenContact = DAL.GetWelvaFenContactByNormalizedPhoneNumber(contactToDisplay.NormalizedPhoneNum);
                                    if (welvaFenContact != null)
                                    {
                                        contactToDisplay = welvaFenContact.ToContact(contactToDisplay);
                                    }
                                }

                                if (contactToDisplay != null)
                                {
                                    ContactDetailsManager.ShowContactDetails(contactToDisplay, this);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Undoes OnResume's registrations. If OnResume returned early the receivers were never
        // registered, Android throws on UnregisterReceiver, and the catch reports it instead of
        // crashing.
        protected override void OnPause()
        {
            Logger.i(TAG, "OnPause Started");

            base.OnPause();
            try
            {
                SharedPrefsManager.SavePrefs("isOnPause", "paused");
                UnregisterReceiver(m_MessagesReceiver); ;
                UnregisterReceiver(statesReceiver); 

                // Telling the server to drop the contacts this user is interested in runs on a
                // pool thread so OnPause does not block on the network call.
                ThreadPool.QueueUserWorkItem(
                    o => Global.Resources.ServerAccessLayer.States.DeleteMyInterestedContactsAsync(this)
                    );
            }
            catch(System.Exception e)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(e, Global.Resources.DefaultRayGunArguments);
                }
            }
            Logger.i(TAG, "OnPause Finished");
        }


        protected override void OnDestroy()
        {
            Logger.i(TAG, "OnDestroy Started");

            // Null when OnCreate returned early before creating it.
            if (m_NotificationsInnerReceiver != null)
            {
                try
                {
                    UnregisterReceiver(m_NotificationsInnerReceiver);
                }
                catch(System.Exception e)
                {
                    if (RaygunClient.Current != null)
                    {
                        RaygunClient.Current.SendInBackground(e, Global.Resources.DefaultRayGunArguments);
                    }
                }
            }

            base.OnDestroy();

            Logger.i(TAG, "OnDestroy Finished");
        }

        // Back closes layers in priority order: an open search, then the update panel, then the
        // About panel; only when none is open does the default back behavior run.
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            Logger.i(TAG, "OnKeyDown Started");
            #region Back Button Pressed

            if (keyCode == Keycode.Back)
            {
                if (m_SearchLinearLayout.Visibility == ViewStates.Visible)
                {
                    CloseSearch();
                    Analytics_Fragments_WithContacts.CloseSearchAction_ThroughBackOfDevice();
                    Logger.i(TAG, "OnKeyDown Finished");
                    return true;
                }
                if (m_FragmentUpdateWelvaFenRowHolder.Visibility == ViewStates.Visible)
                {
                    // The fragment is told before its holder is hidden so it can react while still
                    // visible.
                    m_UpdateWelvaFenFragment.FragmentToBeHidden();

                    m_FragmentUpdateWelvaFenRowHolder.Visibility = ViewStates.Gone;

                    Logger.i(TAG, "OnKeyDown Finished");
                    return true;
                }
                if (m_FragmentAboutRowHolder.Visibility == ViewStates.Visible)
                {
                    m_FragmentAboutRowHolder.Visibility = ViewStates.Gone;

                    Logger.i(TAG, "OnKeyDown Finished");
                    return true;
                }
            }
            #endregion

            Logger.i(TAG, "OnKeyDown Finished");
            return base.OnKeyDown(keyCode, e);
        }

        // Set when OnCreate hands off to another screen; OnResume checks it alongside IsFinishing.
        private bool isFinishingNow = false;

        #endregion

        #region Activity Implementation

        // Binds the header views, wires the update panel toggles and the search bar, and creates
        // the pager adapter; it must run before AddAllFragmentsToPager, which returns early
        // without an adapter.
        private void InitActionBar()
        {
            Logger.i(TAG, "InitActionBar Started");

            m_ActivityHeaderLinearLayout = FindViewById<LinearLayout>(Resource.Id.main_activity_header_linear_layout);

            m_ActionBarLinearLayout = FindViewById<LinearLayout>(Resource.Id.screensTitleActionBarLinearViewExternal);

            m_FragmentsViewPager = FindViewById<ViewPager>(Resource.Id.fragments_viewpager);
            // With four pages and a limit of 4 on each side, no page is destroyed when swiping.
            m_FragmentsViewPager.OffscreenPageLimit = 4;
            m_MainActivityViewPagerTabIndicator = FindViewById<MainActivityViewPagerTabIndicator>(Resource.Id.fragments_viewpager_indicator);
            // Setup the Touch Listener for ViewPage Indicator
            m_MainActivityViewPagerTabIndicator.SetOnPageChangeListener(new ViewPager_ChangedListener(this));
            m_ActionBarShadowLinearLayout = FindViewById<LinearLayout>(Resource.Id.action_bar_shadow_linear_layout);

            m_ActionBarLinearLayout.Visibility = ViewStates.Visible;
            m_FragmentsViewPager.Visibility = ViewStates.Visible;
            m_MainActivityViewPagerTabIndicator.Visibility = ViewStates.Visible;

            // The theme's status bar color attribute is resolved to a resource id and used for
            // both the status bar and the recent-apps title color.
            int resId = ResourcesUtils.resolveData(this, Resource.Attribute.status_bar_background_color);
            m_FragmentUpdateWelvaFenRowHolder.Visibility = ViewStates.Gone;

            ActivityUtils.SetStatusBarBackground(this, resId);
            ActivityUtils.SetAppTitle(this, resId, Resource.Drawable.icon_welvafen);

            m_ActionBarShadowLinearLayout.Visibility = ViewStates.Gone;


            #region Initialize Left Title Part

            m_LeftTitleColorState = FindViewById<ImageView>(Resource.Id.leftTitleColorState);
            m_LeftTitleOperationImageView_Invisible = FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView_Invisible);
            m_LeftTitlePartLinearLayout = FindViewById<RelativeLayout>(Resource.Id.leftTitlePartLinearLayout);

            m_ContactFirstLetterTextView = FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);

            m_LeftTitleOperationImageView = FindViewById<CircleImageView>(Resource.Id.leftTitleOperationImageView);
            m_LeftTitleOperationImageView.SetBorderColor((int)Android.Graphics.Color.White);

            // Tapping the user's own avatar toggles the update panel; opening it also logs
            // analytics and tells the fragment it is being shown.
            m_LeftTitleOperationImageView.Click += delegate
            {
                if (m_FragmentUpdateWelvaFenRowHolder.Visibility == ViewStates.Visible)
                {
                    m_FragmentUpdateWelvaFenRowHolder.Visibility = ViewStates.Gone;
                }
                else
                {
                    m_FragmentUpdateWelvaFenRowHolder.Visibility = ViewStates.Visible;//MyRowHolder
                    Analytics_Fragments_UpdateWelvaFen.OpenPersonalStateUpdate(AnalyticsUpdateWelvaFenActionType.ClickSelfImage);
                    m_UpdateWelvaFenFragment.FragmentToBeDisplayed();
                }
            };

            m_CentralTitlePartLinearLayout = FindViewById<LinearLayout>(Resource.Id.centralTitlePartLinearLayout);

            // Tapping the title center toggles the same panel without telling the fragment or
            // logging.
            m_CentralTitlePartLinearLayout.Click += delegate
            {
                if (m_FragmentUpdateWelvaFenRowHolder.Visibility == ViewStates.Visible)
                {
                    m_FragmentUpdateWelvaFenRowHolder.Visibility = ViewStates.Gone;
                }
                else
                {
                    m_FragmentUpdateWelvaFenRowHolder.Visibility = ViewStates.Visible;
                }
            };

            m_LeftTitlePartTextView = FindViewById<TextView>(Resource.Id.leftTitlePartTextView);

            m_RightTitlePartTextView = FindViewById<TextView>(Resource.Id.rightTitlePartTextView);

            m_RightTitleOperation1ImageView = FindViewById<ImageView>(Resource.Id.rightTitleOperation1ImageView);
            m_RightTitleOperation2ImageView = FindViewById<ImageView>(Resource.Id.rightTitleOperation2ImageView);
            m_RightTitleOperation3ImageView = FindViewById<ImageView>(Resource.Id.rightTitleOperation3ImageView);
            m_RightTitleOperation4ImageView = FindViewById<ImageView>(Resource.Id.rightTitleOperation4ImageView);
            m_RightTitleOperation5ImageView = FindViewById<ImageView>(Resource.Id.rightTitleOperation5ImageView);
            #endregion

            #region Initialize Search Title Part

            m_SearchLinearLayout = FindViewById<LinearLayout>(Resource.Id.searchLinearLayout);
            m_SearchLinearLayout.Visibility = ViewStates.Gone;


            m_CloseSearchImageView = FindViewById<ImageView>(Resource.Id.closeSearchImageView);
            m_CloseSearchImageView.Click += closeSearch_Click;

            m_SearchEditText = FindViewById<EditText>(Resource.Id.queryEditText);
            m_SearchEditText.TextChanged += searchEditText_TextChanged;

            m_SearchEditText.FocusChange += m_SearchEditText_FocusChange;

            m_SearchResultAmount = FindViewById<TextView>(Resource.Id.searchResultAmount);

            m_ClearSearchImageView = FindViewById<ImageView>(Resource.Id.search_edittext_clear_imageview);
            // The clear button starts hidden and disabled; searchEditText_TextChanged shows it and
            // enables it only while there is text.
            m_ClearSearchImageView.Visibility = ViewStates.Gone;
            m_ClearSearchImageView.Enabled = false;

            m_ClearSearchImageView.Click += clearSearch_Click;

            #endregion

            // The adapter's fragment list is empty here; InitActivityDataMembers fills it and
            // calls NotifyDataSetChanged again.
            m_MainActivityViewPagerAdapter = new MainActivityViewPagerAdapter(this, FragmentManager);

            m_FragmentsViewPager.Adapter = m_MainActivityViewPagerAdapter;
            m_MainActivityViewPagerAdapter.NotifyDataSetChanged();
            m_MainActivityViewPagerTabIndicator.SetViewPager(m_FragmentsViewPager);

            Logger.i(TAG, "InitActionBar Finished");
        }

        // When the search field gains focus the result count starts at the size of the displayed
        // fragment's whole list.
        void m_SearchEditText_FocusChange (object sender, View.FocusChangeEventArgs e)
        {
            if (m_SearchEditText.HasFocus)
            {
                int contactListCount = m_CurrentlyDisplayedFragment.GetContactListCountForThisFragment();
                SetSearchAmountText(contactListCount);
            }
        }


        // Rebuilds the adapter's page list. Right-to-left layouts get WelvaFen, Contacts, Recents,
        // Dialer; left-to-right get the reverse, so the WelvaFen tab sits at the reading start
        // either way. Null fragments are skipped, which shrinks Count used by the position
        // mirroring.
        private void AddAllFragmentsToPager()
        {
            Logger.i(TAG, "AddAllFragmentsToPager Started");

            if (m_MainActivityViewPagerAdapter == null)
            {
                Logger.i(TAG, "AddAllFragmentsToPager Finished - view pager adapter not yet ready");
                return;
            }

            m_MainActivityViewPagerAdapter.m_FragmentsList.Clear();

            if (ResourcesUtils.getLayoutDirection() != (int)Android.Util.LayoutDirection.Ltr)
            {
                if (m_WelvaFenListFragment != null)
                {
                    m_MainActivityViewPagerAdapter.m_FragmentsList.Add(m_WelvaFenListFragment);
                }
                if (m_ContactsListFragment != null)
                {
                    m_MainActivityViewPagerAdapter.m_FragmentsList.Add(m_ContactsListFragment);
                }
                if (m_RecentsListFragment != null)
                {
                    m_MainActivityViewPagerAdapter.m_FragmentsList.Add(m_RecentsListFragment);
                }
                if (m_DialerFragment != null)
                {
                    m_MainActivityViewPagerAdapter.m_FragmentsList.Add(m_DialerFragment);
                }
            }
            else
            {
                if (m_DialerFragment != null)
                {
                    m_MainActivityViewPagerAdapter.m_FragmentsList.Add(m_DialerFragment);
                }
                if (m_RecentsListFragment != null)
                {
                    m_MainActivityViewPagerAdapter.m_FragmentsList.Add(m_RecentsListFragment);
                }
                if (m_ContactsListFragment != null)
                {
                    m_MainActivityViewPagerAdapter.m_FragmentsList.Add(m_ContactsListFragment);
                }
                if (m_WelvaFenListFragment != null)
                {
                    m_MainActivityViewPagerAdapter.m_FragmentsList.Add(m_WelvaFenListFragment);
                }
            }

            Logger.i(TAG, "AddAllFragmentsToPager Finished");
        }




        // Called with the pager index when a page is selected. The old page is told it is left,
        // the new one that it is displayed, and the messages receiver is retargeted before the
        // header icons are refreshed.
        public void SetFragmentAsSelected(int position)
        {
            // While a search is being carried from the WelvaFen tab (the carry text is not empty),
            // the search bar stays open across the page change.
            if (m_SearchFromWelvaFenToContactsText.IsNullOrEmpty() == true)
            {
                CloseSearch();
            }

            if (m_CurrentlyDisplayedFragment != null)
                m_CurrentlyDisplayedFragment.LeavingFragment();
           
            var fragment = m_MainActivityViewPagerAdapter.GetItem(position) as BaseFragment;
            m_CurrentlyDisplayedFragment = fragment;
            fragment.FragmentToBeDisplayed();
            m_MessagesReceiver.SetCurrentlyDisplayedFragment(m_CurrentlyDisplayedFragment);
            #region Analytics

            ThreadPool.QueueUserWorkItem(
                o =>
                {
                    Analytics_Fragments_Navigation.Navigation(m_CurrentlyDisplayedFragment.GetMainAnalyticsFragmentName());
                    string lastTab = position.ToString();
                    // Stores the logical position: in left-to-right layouts the index is mirrored,
                    // e.g. with 4 pages, pager index 3 (WelvaFen) is saved as "0".
                    if (ResourcesUtils.getLayoutDirection() == (int)Android.Util.LayoutDirection.Ltr)
                    {
                        lastTab = (m_MainActivityViewPagerAdapter.Count - 1 - position).ToString();
                    }
                    SharedPrefsManager.SavePrefs("lastTab", lastTab);
                }
            );

            #endregion
            UpdateActionBarItems(false);

            // If the new page already shows its content, no load-finished callback will come for
            // it, so the indicator is hidden here.
            if (m_CurrentlyDisplayedFragment.GetIsFragmentContentAlreadyDisplayed())
            {
                HideLoadingIndicator();
            }
        }

        // Redraws the header from the user's state and the displayed fragment. Each right-side
        // slot gets the fragment's image and listener, and is Gone whenever the fragment returns a
        // null image.
        public void UpdateActionBarItems(bool updateUserImage)
        {
            Logger.i(TAG, "UpdateActionBarItems Started");

            #region null check
            if (m_CurrentlyDisplayedFragment == null)
            {
                Logger.i(TAG, "UpdateActionBarItems Finished - no current fragment");
                return;
            }
            #endregion

            #region user's image

            // Passing false skips reloading the avatar on tab switches, where only the
            // fragment-driven icons change.
            if (updateUserImage)
                AndroidHelpers.SetMyAvatar(this, m_LeftTitleOperationImageView, m_ContactFirstLetterTextView);

            #endregion

            #region avliability state

            ManualAvailabilityStateEnum availabilityState = User.Availability;
            Icons.SetAvailabilityImage_ActionBar(this, true, availabilityState, m_LeftTitleColorState);

            string leftTitlePartText = "";
            // Available, Maybe and Busy map to their own strings; any other state leaves the text
            // empty, which hides the label below.
            switch (availabilityState)
            {
                case ManualAvailabilityStateEnum.Available:
                    leftTitlePartText = GetString(Resource.String.Free);
                    break;
                case ManualAvailabilityStateEnum.Maybe:
                    leftTitlePartText = GetString(Resource.String.TextMe);
                    break;
                case ManualAvailabilityStateEnum.Busy:
                    leftTitlePartText = GetString(Resource.String.Busy);
                    break;
                default:
                    break;
            }

            #endregion

            #region user's avliable text

            string rightTitlePartText = User.UserText;


            m_LeftTitlePartTextView.Text = leftTitlePartText;
            if (TextUtils.IsEmpty(leftTitlePartText))
            {
                m_LeftTitlePartTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                m_LeftTitlePartTextView.Visibility = ViewStates.Visible;
            }

            m_RightTitlePartTextView.Text = rightTitlePartText;
            if (TextUtils.IsEmpty(rightTitlePartText))
            {
                m_RightTitlePartTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                m_RightTitlePartTextView.Visibility = ViewStates.Visible;
            }
            #endregion

            #region Right Title operation

            Drawable rightOperation1Image = m_CurrentlyDisplayedFragment.GetRightTitleOperation1Image();
            m_RightTitleOperation1ImageView.SetImageDrawable(rightOperation1Image);
            if (rightOperation1Image == null)
            {
                m_RightTitleOperation1ImageView.Visibility = ViewStates.Gone;
            }
            else
            {
                m_RightTitleOperation1ImageView.Visibility = ViewStates.Visible;
            }
            IOnClickListener rightOperation1ClickListener = m_CurrentlyDisplayedFragment.GetRightTitleOperation1ClickListener();
            m_RightTitleOperation1ImageView.SetOnClickListener(rightOperation1ClickListener);



            Drawable rightOperation2Image = m_CurrentlyDisplayedFragment.GetRightTitleOperation2Image();
            m_RightTitleOperation2ImageView.SetImageDrawable(rightOperation2Image);
            if (rightOperation2Image == null)
            {
                m_RightTitleOperation2ImageView.Visibility = ViewStates.Gone;
            }
            else
            {
                m_RightTitleOperation2ImageView.Visibility = ViewStates.Visible;
            }
            IOnClickListener rightOperation2ClickListener = m_CurrentlyDisplayedFragment.GetRightTitleOperation2ClickListener();
            m_RightTitleOperation2ImageView.SetOnClickListener(rightOperation2ClickListener);



            Drawable rightOperation3Image = m_CurrentlyDisplayedFragment.GetRightTitleOperation3Image();
            m_RightTitleOperation3ImageView.SetImageDrawable(rightOperation3Image);
            if (rightOperation3Image == null)
            {
                m_RightTitleOperation3ImageView.Visibility = ViewStates.Gone;
            }
            else
            {
                m_RightTitleOperation3ImageView.Visibility = ViewStates.Visible;
            }
            // Slot 3 alone has its background cleared on every refresh.
            m_RightTitleOperation3ImageView.SetBackgroundResource(0);
            IOnClickListener rightOperation3ClickListener = m_CurrentlyDisplayedFragment.GetRightTitleOperation3ClickListener();
            m_RightTitleOperation3ImageView.SetOnClickListener(rightOperation3ClickListener);



            Drawable rightOperation4Image = m_CurrentlyDisplayedFragment.GetRightTitleOperation4Image();
            m_RightTitleOperation4ImageView.SetImageDrawable(rightOperation4Image);
            if (rightOperation4Image == null)
            {
                m_RightTitleOperation4ImageView.Visibility = ViewStates.Gone;
            }
            else
            {
                m_RightTitleOperation4ImageView.Visibility = ViewStates.Visible;
            }
            IOnClickListener rightOperation4ClickListener = m_CurrentlyDisplayedFragment.GetRightTitleOperation4ClickListener();
            m_RightTitleOperation4ImageView.SetOnClickListener(rightOperation4ClickListener);



            Drawable rightOperation5Image = m_CurrentlyDisplayedFragment.GetRightTitleOperation5Image();
            m_RightTitleOperation5ImageView.SetImageDrawable(rightOperation5Image);
            if (rightOperation5Image == null)
            {
                m_RightTitleOperation5ImageView.Visibility = ViewStates.Gone;
            }
            else
            {
                m_RightTitleOperation5ImageView.Visibility = ViewStates.Visible;
            }
            // Slot 5's listener is built with the view itself, unlike the other four slots.
            IOnClickListener rightOperation5ClickListener = m_CurrentlyDisplayedFragment.GetRightTitleOperation5ClickListener(m_RightTitleOperation5ImageView);
            m_RightTitleOperation5ImageView.SetOnClickListener(rightOperation5ClickListener);
            #endregion

            Logger.i(TAG, "UpdateActionBarItems Finished");
        }

        // Tells the fragment first, then hides its holder; used by the holder's own click handler.
        public void HideUpdateWelvaFenFragment()
        {
            m_UpdateWelvaFenFragment.FragmentToBeHidden();
            m_FragmentUpdateWelvaFenRowHolder.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// This function handles the case that an update was received, whether the application version and the
        /// New update block the access to WelvaFen.
        ///     If the application version is lower than the update:
        ///         Set a receiver to get a response when sync is finished
        ///         Update the database of the user
        ///             Start a new MainActivity
        ///     If the application version is up to date, Normal flow
        /// </summary>
        /// <returns>true - restart of the welvafen flow, false - no need to restart</returns>
        private bool ShouldWaitForApplicationUpdate()
        {
            Logger.i(TAG, "ShouldWaitForApplicationUpdate Started");
            PackageInfo pInfo = PackageManager.GetPackageInfo(PackageName, 0);

            // Compares the installed version code with the one stored at the last completed
            // update; ShouldUpdate decides whether the database step must run.
            var isUpdated = ActionMyPackageReplacedService.ShouldUpdate(pInfo.VersionCode, SharedPrefsManager.GetInt("versionCode"));

            // The waiting flag is true when no update is needed or the version codes match; the
            // success branch below sets it true as well.
            UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted = isUpdated == false || pInfo.VersionCode == SharedPrefsManager.GetInt("versionCode");

            if (!isUpdated)
            {
                Logger.i(TAG, "ShouldWaitForApplicationUpdate Finished - no need to update");
                return false;
            }

            // Registered before the database update so the restart broadcast from the update sync
            // is not missed; it stays registered when startup continues.
            IntentFilter getBroadcastintentfilter = new IntentFilter(SyncCompletedRestartReceiver.Action);
            m_SyncCompletedRestartReceiver = new SyncCompletedRestartReceiver(this);
            RegisterReceiver(m_SyncCompletedRestartReceiver, getBroadcastintentfilter);
            if (DAL.UpdateDb())
            {
                // The new version code is stored only after the database update succeeds, so a
                // failed update is retried on the next start.
                SharedPrefsManager.SaveIntPrefs("versionCode", pInfo.VersionCode);
                UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted = true;
            }
            else
            {
                // On failure the user is moved to the waiting screen and this activity finishes;
                // returning true stops OnCreate.
                StartActivity(typeof(WaitForAppliactionUpdate));
                Finish();
                return true;
            }
            Logger.i(TAG, "ShouldWaitForApplicationUpdate Finished - will update");
            return false;
        }

        /// <summary>
        /// Set the locale to enable language switch
        /// </summary>
        private void SetLocale()
        {
            Logger.i(TAG, "SetLocale Started");
            // Sets both the JVM default locale and the resources configuration, so formatting and
            // string lookup both follow the user's language.
            Java.Util.Locale.Default = new Java.Util.Locale(User.ShortLanguage);

            Android.Util.DisplayMetrics dm = Resources.DisplayMetrics;
            Android.Content.Res.Configuration conf = Resources.Configuration;

            conf.Locale = Java.Util.Locale.Default;
            Resources.UpdateConfiguration(conf, dm);

            Logger.i(TAG, "SetLocale Finished");
        }

        /// <summary>
        /// Checks if the user isn't registered, if so go to register
        /// </summary>
        /// <returns>true-This is not a registered user, false-registered</returns>
        private bool ShouldGoToRegistration()
        {
            Logger.i(TAG, "ShouldGoToRegistration Started");

            bool isRegistered = UserUtils.IsRegistered();

            // if the user isn't registered, go to registration screen
            if (!isRegistered)
            {
                StartActivity(typeof(RegistrationActivity));
                Finish();
                Logger.i(TAG, "ShouldGoToRegistration Finished - will register");
                return true;
            }
            Logger.i(TAG, "ShouldGoToRegistration Finished - no need to register");
            return false;
        }

        // Creates the four pages, fills the pager, and shows either the tab an intent asks for or
        // the last saved logical tab (default 1, Contacts). The loading indicator is shown first
        // and hidden when the displayed page finishes loading.
        private void InitActivityDataMembers()
        {
            Logger.i(TAG, "InitActivityDataMembers Started");
            m_LoadingContactsLinearLayout = FindViewById<LinearLayout>(Resource.Id.loadingContactsLinearLayout);
            m_LoadingIndicatorEatedCrunchImageView = FindViewById<ImageView>(Resource.Id.loadingContactsIndicatorEatedCrunch);
            ShowLoadingIndicator();
            int colorPrimary = ResourcesUtils.resolveData(this, Resource.Attribute.theme_primary_color_600);

            m_WelvaFenListFragment = new WelvaFenListFragment(this, m_FullMainActivityPageLinearLayout);
            m_ContactsListFragment = new ContactsListFragment(this, m_FullMainActivityPageLinearLayout );
            m_RecentsListFragment = new RecentsListFragment(this, m_FullMainActivityPageLinearLayout );
            m_DialerFragment = new DialerFragment(this);

            // Looked up after the list fragments have been constructed with this field.
            m_FullMainActivityPageLinearLayout = FindViewById<LinearLayout>(Resource.Id.main_activity_full_page_linear_layout);

            m_FullMainActivityPageLinearLayout.Clickable = false;

            AddAllFragmentsToPager();
            if (m_MainActivityViewPagerAdapter != null)
            {
                m_MainActivityViewPagerAdapter.NotifyDataSetChanged();
                m_MainActivityViewPagerTabIndicator.NotifyDataSetChanged();
            }

            string lastDisplayedTab = SharedPrefsManager.GetPrefs("lastTab");
            // The saved value is always written from an int by SetCurrentFragment or
            // SetFragmentAsSelected, so it converts back directly.
            int fragmentPosition = string.IsNullOrEmpty(lastDisplayedTab) ? 1 : Convert.ToInt32(lastDisplayedTab);

            // An intent that opens a profile or contact picks its own tab; only otherwise is the
            // saved tab restored.
            if (!HandleAdditionalIntent())
            {
                SetCurrentFragment(fragmentPosition);
            }

            // Plain-text shares into the app keep their text in textForShare; a share without
            // EXTRA_TEXT leaves it null.
            if (Intent.Action == Intent.ActionSend && Intent.Type == "text/plain")
            {
                string text = Intent.GetStringExtra(Intent.ExtraText);

                if (text != null)
                {
                    textForShare = text;
                }
            }
            _isOnFullLifeCycle = false;

            Logger.i(TAG, "InitActivityDataMembers Finished");
        }

        // Puts the update panel fragment into its holder, reusing an existing instance; failures
        // are reported to Raygun and startup continues.
        private void InitFragment_UpdateWelvaFen()
        {
            Logger.i(TAG, "InitFragment_UpdateWelvaFen Started");
            try
            {
                FragmentTransaction fragmentTranscation = FragmentManager.BeginTransaction();
                m_UpdateWelvaFenFragment = m_UpdateWelvaFenFragment ?? new UpdateWelvaFenFragment(this);
                fragmentTranscation.Replace(Resource.Id.fragment_update_welvafen_holder_internal_framelayout, m_UpdateWelvaFenFragment);
                // The fragment is told it is displayed before the transaction commits, even though
                // its holder is still hidden.
                m_UpdateWelvaFenFragment.FragmentToBeDisplayed();
                fragmentTranscation.Commit();
            }
            catch (System.Exception e)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(e, Global.Resources.DefaultRayGunArguments);
                }
            }
            Logger.i(TAG, "InitFragment_UpdateWelvaFen Finished");
        }

        // Same pattern for the About panel; the fragment is reused if it already exists.
        private void InitFragment_About()
        {
            Logger.i(TAG, "InitFragment_About Started");
            try
            {
                FragmentTransaction fragmentTranscation = FragmentManager.BeginTransaction();
                m_AboutFragment = m_AboutFragment ?? new AboutFragment(this);
                fragmentTranscation.Replace(Resource.Id.fragment_about_holder_internal_framelayout, m_AboutFragment);
                fragmentTranscation.Commit();
            }
            catch (System.Exception e)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(e, Global.Resources.DefaultRayGunArguments);
                }
            }

            Logger.i(TAG, "InitFragment_About Finished");
        }

        /// <summary>
        /// This function tell the ApplicationTutorialLogics that this is the first time in application
        /// then checks: if it is the first time of the application, shows the 1st time tutorial
        /// </summary>
        private void TutorialFirstTimeInApplication()
        {
            Logger.i(TAG, "TutorialFirstTimeInApplication Started");

            if (ApplicationTutorialLogics.GetInstance().GetIsFirstTimeInApplication())
            {
                // Shows the icons tutorial over the lists, switches to logical tab 0 and clears
                // the flag so the tutorial appears only once.
                m_FragmentContactListOverlayFirstTime.Visibility = ViewStates.Visible;
                FragmentTransaction fragmentTranscation = FragmentManager.BeginTransaction();
                m_ContactListOverlayFirstTimeFragment = m_ContactListOverlayFirstTimeFragment ?? new FirstTimeInApplicationIconsFragment(this);
                fragmentTranscation.Replace(Resource.Id.fragment_tutorial_overlay_framelayout, m_ContactListOverlayFirstTimeFragment);
                fragmentTranscation.Commit();
                SetCurrentFragment(0);

                ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInApplication(false);
            }
            Logger.i(TAG, "TutorialFirstTimeInApplication Finished");
        }
        
        /// <summary>
        /// This function shows tutorials for the 3rd time in the application:
        /// Only shows the MyProfile tutorial
        /// </summary>
        private void TutorialThirdTimeInApplication()
        {
            // Uses the same overlay frame as the first-time tutorial and clears its flag after
            // showing it.
            if (ApplicationTutorialLogics.GetInstance().GetIsThirdTimeInApplication())
            {

                m_FragmentContactListOverlayFirstTime.Visibility = ViewStates.Visible;
                FragmentTransaction fragmentTranscation = FragmentManager.BeginTransaction();
                m_FragmentTutorialMyProfile = m_FragmentTutorialMyProfile ?? new ThirdTimeInApplicationTutorialMyProfile(this);
                fragmentTranscation.Replace(Resource.Id.fragment_tutorial_overlay_framelayout, m_FragmentTutorialMyProfile);
                fragmentTranscation.Commit();
                ApplicationTutorialLogics.GetInstance().SetIsThirdTimeInApplication(false);

            }
        }

        // Handles "IntentType" extras. "crunch" opens logical tab 0, then the user's profile when
        // "id" is missing or the WelvaFen contact with that normalized number. "userAdded" needs
        // an id and shows that contact. Returns true only when it handled the intent, so the
        // caller skips restoring the saved tab.
        private bool HandleAdditionalIntent()
        {
            Logger.i(TAG, "HandleAdditionalIntent Started");

            string intentType = Intent.GetStringExtra("IntentType");
            string id = Intent.GetStringExtra("id");

            if (string.IsNullOrEmpty(intentType))
            {
                Logger.i(TAG, "HandleAdditionalIntent Finished - no intent type");
                return false;
            }

            switch (intentType)
            {
                case "crunch":
                    SetCurrentFragment(0);
                    if (id == null)
                    {
                        MyProfileFragment.StartFragment(this);
                        Logger.i(TAG, "HandleAdditionalIntent Finished (usernumber)");
                        return true;
                    }

                    Contact contactByNumber = m_ContactsLogics.FindWelvaFenContactByNormalizedPhoneNumber(this, id);
                    if (contactByNumber != null)
                    {
                        ContactDetailsManager.ShowContactDetails(contactByNumber, this);
                    }

                    Logger.i(TAG, "HandleAdditionalIntent Finished (usernumber)");
                    return true;
                case "userAdded":
                    if (id != null)
                    {
                        SetCurrentFragment(0);
                        Contact addedContact = m_ContactsLogics.FindWelvaFenContactByNormalizedPhoneNumber(this, id);
                        if (addedContact != null)
                        {
                            ContactDetailsManager.ShowContactDetails(addedContact, this);
                        }

                        // The contact is marked as a WelvaFen member before its details are shown
                        // again.
                        if (addedContact != null)
                        {
                            addedContact.IsInWelvaFen = true;

                            ContactDetailsManager.ShowContactDetails(addedContact, this);
                        }

                        Logger.i(TAG, "HandleAdditionalIntent Finished (userAdded)");
                        return true;
                    }
                    // A "userAdded" intent with no id falls through to false, so the saved tab is
                    // restored.
                    break;

            }

            Logger.i(TAG, "HandleAdditionalIntent Finished");
            return false;
        }

        // Reloads the update panel's contents and the header, including the user's avatar.
        public void UpdateWelvaFenUI()
        {
            Logger.i(TAG, "UpdateWelvaFenUI Started");
            m_UpdateWelvaFenFragment.LoadWelvaFen();
            UpdateActionBarItems(true);
            Logger.i(TAG, "UpdateWelvaFenUI Finished");
        }

        public void SetCurrentFragmentContacts(List<Contact> searchResults)
        {
            Logger.i(TAG, "SetCurrentFragmentContacts Started");
            // Example: 7 results shows the localized "Results" string, a space, then "7".
            m_SearchResultAmount.Text = Resources.GetString(Resource.String.Results) + " " + searchResults.Count.ToString();
            Logger.i(TAG, "SetCurrentFragmentContacts Finished");
        }

        public void UpdateContactsInCurrentlyDisplayedFragment()
        {
            Logger.i(TAG, "UpdateContactsInCurrentlyDisplayedFragment Started");
            m_CurrentlyDisplayedFragment.UpdateCurrentContacts(true);
            Logger.i(TAG, "UpdateContactsInCurrentlyDisplayedFragment Finished");
        }

        /// <summary>
        /// When searching from me companion to contacts, searching from tabWelvaFen and then switching to tabContact so we 
        /// need to save and restore the searchText to the editText
        /// we need to search before the text start watching the editTextText changed else there is repopulating search result
        /// </summary>
        public void SearchFromTabWelvaFenToTabContacts()
        {
            Logger.i(TAG, "SearchFromTabWelvaFenToTabContacts Started");
            m_CurrentlyDisplayedFragment.SearchContacts("");
            m_SearchFromWelvaFenToContactsText = m_SearchEditText.Text;
            SetCurrentFragment(1);
            ShowSearch(AnalyticsWindowType.Search);
            m_SearchEditText.PostDelayed(() => { }, 1000);
            m_SearchEditText.Text = m_SearchFromWelvaFenToContactsText;
            m_SearchFromWelvaFenToContactsText = "";
            Logger.i(TAG, "SearchFromTabWelvaFenToTabContacts Finished");
        }

        // Animated switch to a pager index; callers must pass the already mirrored index.
        private void SwitchTabs_Material(int fragmentPosition)
        {
            Logger.i(TAG, "SwitchTabs_Material Started");
            m_FragmentsViewPager.SetCurrentItem(fragmentPosition, true);
            Logger.i(TAG, "SwitchTabs_Material Finished");
        }

        // Takes a logical position. In left-to-right layouts it is mirrored to the pager index:
        // with 4 pages, logical 1 becomes 4 - 1 - 1 = 2, which is Contacts in the Dialer, Recents,
        // Contacts, WelvaFen order. The logical value is what is saved and logged.
        public void SetCurrentFragment(int currentFragmentPosition)
        {
            Logger.i(TAG, "SetCurrentFragment Started");
            try
            {
                #region Analytics

                // The logical position is cast straight to AnalyticsWindowType, so the enum's
                // values line up with tab positions.
                Analytics_Fragments_Navigation.Navigation((AnalyticsWindowType)currentFragmentPosition);
                SharedPrefsManager.SavePrefs("lastTab", currentFragmentPosition.ToString());

                #endregion
                previousFragmentPosition = currentFragmentPosition;
                m_CurrentlyDisplayedFragment = (BaseFragment)m_MainActivityViewPagerAdapter.GetItem(currentFragmentPosition);
                if (ResourcesUtils.getLayoutDirection() == (int)Android.Util.LayoutDirection.Ltr)
                {
                    currentFragmentPosition = m_MainActivityViewPagerAdapter.Count - 1 - currentFragmentPosition;
                    m_CurrentlyDisplayedFragment = (BaseFragment)m_MainActivityViewPagerAdapter.GetItem(currentFragmentPosition); ;
                }
                m_CurrentlyDisplayedFragment.FragmentToBeDisplayed();

                // Switching tabs always hides the update panel's fragment state; the holder itself
                // is not hidden here.
                m_UpdateWelvaFenFragment.FragmentToBeHidden();
                m_MessagesReceiver.SetCurrentlyDisplayedFragment(m_CurrentlyDisplayedFragment);
                // Changing the pager page also reaches SetFragmentAsSelected through the page
                // change listener when the page differs.
                SwitchTabs_Material(currentFragmentPosition);
                UpdateActionBarItems(false);
            }
            catch(System.Exception e)
            {
                Logger.e(TAG, "SetCurrentFragment Failed", e);
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(e, Global.Resources.DefaultRayGunArguments);
                }
            }

            Logger.i(TAG, "SetCurrentFragment Finished");
        }

        #region  Update fragments

        // Passes one changed contact to all three lists; each learns whether it is the displayed
        // one. Wired as a callback of the notifications receiver in OnCreate.
        internal bool UpdateOneContact(Contact contact, ContactUpdatedDetails_Base updatedContact)
        {
            m_WelvaFenListFragment.UpdateContactDetails(contact, updatedContact, m_CurrentlyDisplayedFragment == m_WelvaFenListFragment);
            m_ContactsListFragment.UpdateContactDetails(contact, updatedContact, m_CurrentlyDisplayedFragment == m_ContactsListFragment);
            m_RecentsListFragment.UpdateContactDetails(contact, updatedContact, m_CurrentlyDisplayedFragment == m_RecentsListFragment);

            return true;
        }

        // Makes all three lists rebuild their contact lists; also a notifications receiver
        // callback.
        internal bool UpdateAllContacts()
        {
            m_WelvaFenListFragment.SetNewContactsList();
            m_ContactsListFragment.SetNewContactsList();
            m_RecentsListFragment.SetNewContactsList();

            return true;
        }
        #endregion

        /// <summary>
        /// This function update the custom message and the state in TabWelvaFen, and in TabContact the custom message, the row,
        /// and the state (if the contact is also in WelvaFen Contacts)
        /// </summary>
        /// <param name="isShow">True - show the tab, False - hide the tab</param>
        /// <param name="isTabWelvaFen">True - The message is from tab WelvaFen, cause the ui needs to be updated and the search</param>
        public void ShowUpdateBar(bool isShow, bool isTabWelvaFen = false)
        {
            Logger.i(TAG, "ShowUpdateBar Started");

            if (isShow)
            {
                m_FragmentUpdateWelvaFenRowHolder.Visibility = ViewStates.Gone;
            }
            Logger.i(TAG, "ShowUpdateBar Finished");
        }

        // Builds the menu through PrepareOptionsMenu and returns false, which per Android's menu
        // contract keeps the system options menu from being shown.
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            Logger.i(TAG, "OnCreateOptionsMenu Started");

            PrepareOptionsMenu(menu);
            base.OnPrepareOptionsMenu(menu);
            OptionsMenuClickListener(null); 

            return false;
        }

        // Rebuilds the menu from scratch: the displayed fragment adds its items first, then
        // Settings, rate us, a hidden help item and a hidden debug submenu. The unregister item is
        // made visible only when the init setting allows it.
        protected override void PrepareOptionsMenu(IMenu menu)
        {
            Logger.i(TAG, "PrepareOptionsMenu Started");

            menu.Clear();
            IMenuItem menuItem;

            bool isFragmentContainTop = m_CurrentlyDisplayedFragment.GetTopMenuOptions(menu);

            menuItem = menu.Add(0, Resource.String.Settings, 0, Resource.String.Settings);
            menuItem.SetOnMenuItemClickListener(this);

            menuItem = menu.Add(0, Resource.String.rate_us, 0, Resource.String.rate_us);
            menuItem.SetOnMenuItemClickListener(this);

            menuItem = menu.Add(0, Resource.String.help_about, 0, Resource.String.help_about);
            menuItem.SetOnMenuItemClickListener(this);
            menuItem.SetVisible(false);

            ISubMenu debugSubMenu = menu.AddSubMenu(0, menu_code_debug, 0, "Debug");
            debugSubMenu.Item.SetVisible(false);

            menuItem = debugSubMenu.Add(0, menu_code_load_contacts_pictures, 0, "Load contacts pictures - Enabled");
            menuItem.SetOnMenuItemClickListener(this);
            menuItem.SetVisible(false);


            menuItem = debugSubMenu.Add(0, menu_code_request_google_code, 0, "Request Google Code");
            menuItem.SetOnMenuItemClickListener(this);
            menuItem.SetVisible(false);


            menuItem = debugSubMenu.Add(0, menu_code_show_hide_times_contacted_numbers, 0, "Toggle Times Contacted");
            menuItem.SetOnMenuItemClickListener(this);
            menuItem.SetVisible(false);

            menuItem = debugSubMenu.Add(0, menu_code_unregister, 0, "Unregister");
            menuItem.SetOnMenuItemClickListener(this);
            menuItem.SetVisible(false);

            menuItem = debugSubMenu.Add(0, menu_code_tutorial, 0, "Tutorial");
            menuItem.SetOnMenuItemClickListener(this);
            menuItem.SetVisible(false);

            InitSettings initSettings = InitSettings.getInstance(this);
            bool showUnregisterOption = initSettings.getBooleanValue(InitSettingsConsts.SETTING_SHOW_UNREGISTER_OPTION);
            if (showUnregisterOption)
            {
                menuItem = menu.FindItem(menu_code_unregister);
                menuItem.SetVisible(true);
            }


            Logger.i(TAG, "PrepareOptionsMenu Finished");
        }

        // Sets the titles of two debug items from current state; both items are added by
        // PrepareOptionsMenu, which must run first.
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            Logger.i(TAG, "OnPrepareOptionsMenu Started");

            IMenuItem menuItem = menu.FindItem(menu_code_load_contacts_pictures);
            // The title names the action a tap would take: when pictures are shown it offers to
            // disable them.
            string loadContactsPictures = GlobalUI.Resources.ShowContactsPictures ? "Load contacts pictures - Disabled" : "Load contacts pictures - Enabled";

            menuItem.SetTitle(loadContactsPictures);

            menuItem = menu.FindItem(menu_code_show_hide_times_contacted_numbers);
            string showHideTimesContactedNumbers = WelvaFenSharedPreferences.GetShowTimesContactedNumbers()
                ? "Hide Times Contacted"
                : "Show Times Contacted";

            menuItem.SetTitle(showHideTimesContactedNumbers);
            Logger.i(TAG, "OnPrepareOptionsMenu Finished");

            return base.OnPrepareOptionsMenu(menu);
        }
        // The displayed fragment gets first chance at every item; only unhandled items reach the
        // branches below.
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Logger.i(TAG, "OnOptionsItemSelected Called");
            if (m_CurrentlyDisplayedFragment != null)
            {
                bool isHandled = m_CurrentlyDisplayedFragment.HandlerTopMenuOptions(item);
                if (isHandled == true)
                {
                    return true;
                }
            }


            if (item.ItemId == Resource.String.rate_us)
            {
                #region Analytics

                Analytics_Fragments_Navigation.Navigation(AnalyticsWindowType.Settings);
                AppsFlyerAnalytics.ClickedRateUs(this);

                #endregion

                // The market link opens the store app; if starting it throws (for example when no
                // store app is installed) the web store page is opened instead.
                try
                {
                    this.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + this.PackageName)));
                }
                catch
                {
                    this.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + this.PackageName)));
                }
            }
            else if (item.ItemId == menu_code_request_google_code)
            {
                RefreshGcmCode();
                return true;
            }
            else if (item.ItemId == menu_code_show_hide_times_contacted_numbers)
            {
                bool showTimesContactedNumbers = WelvaFenSharedPreferences.GetShowTimesContactedNumbers();
                showTimesContactedNumbers = !showTimesContactedNumbers;
                WelvaFenSharedPreferences.SetShowTimesContactedNumbers(showTimesContactedNumbers);

                if (m_ContactsListFragment != null)
                {
                    m_ContactsListFragment.SetShowTimesContactedNumbers(showTimesContactedNumbers);
                }

                return true;
            }
            else if (item.ItemId == Resource.String.help_about)
            {
                return true;
            }
            else if (item.ItemId == menu_code_load_contacts_pictures)
            {
                // Toggles picture loading; OnPrepareOptionsMenu updates the item's title the next
                // time the menu is prepared.
                GlobalUI.Resources.ShowContactsPictures = !GlobalUI.Resources.ShowContactsPictures;
                return true;
            }
            else if (item.ItemId == Resource.String.Settings)
            {
                SettingsFragmentManager.StartFragment_GeneralMenu(this);
            }
            else if(item.ItemId == menu_code_tutorial)
            {
                // Resets every tutorial flag and restarts this activity, so the next OnCreate
                // shows the first-time tutorial again.
                ApplicationTutorialLogics.GetInstance().ResetNumOfInsertsToApplication();
                ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInApplication(true);
                ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInContactTab(true);
                ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInRecentTab(true);
                ApplicationTutorialLogics.GetInstance().SetIsThirdTimeInApplication(false);
                ApplicationTutorialLogics.GetInstance().TurnOnOffTutorial(true);
                var intent_restart = new Intent();
                intent_restart.SetClass(this, this.Class);
                StartActivity(intent_restart);
                Finish();
            }
            else if(item.ItemId == menu_code_unregister)
            {
                // Clears the registration state and restarts, so the next OnCreate sends the user
                // to RegistrationActivity.
                UserUtils.SaveRegistered(false);
                WelvaFenSharedPreferences.SetRegistrationLastDisplayedScreenNumber(0);
                WelvaFenSharedPreferences.SetRegistrationGotValidVerificationCode(false);
                WelvaFenSharedPreferences.SetRegistrationLastInsertedPhoneNumber(""); 
                WelvaFenSharedPreferences.SetRegistrationLastRequestVerificationSMSResult(WelvaFenSharedPreferences.RequestVerificationCodeSMSResult.Idle_NeverPressedSubscribeButton);
                WelvaFenSharedPreferences.SetCurrentTheme(""); 
                SharedPrefsManager.SavePrefs(SyncContacts_Registration_IntentService.ServiceState, "");
                var intent_restart = new Intent();
                intent_restart.SetClass(this, this.Class);
                StartActivity(intent_restart);
                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }

        // GCM registration blocks until it gets a code, so it runs in a background task; the code
        // is then sent to the server.
        private void RefreshGcmCode()
        {
            Logger.i(TAG, "RefreshGcmCode Started");
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                GoogleCloudMessaging gcm = GoogleCloudMessaging.GetInstance(this);
                string id = global::Android.App.Application.Context.Resources.GetString(Resource.String.GCM_SENDER_ID);
                string code = gcm.Register(id);

                Global.Resources.ServerAccessLayer.Account.UpdateGcmCode(this, code);
            });
            Logger.i(TAG, "RefreshGcmCode Finished");
        }

        // The warning line shows only when offline; the displayed fragment is told the
        // connectivity too.
        public void SetWarningLine(bool isConnected)
        {
            Logger.i(TAG, "SetWarningLine Started");
            m_WarningLineTextView.Visibility = !isConnected ? ViewStates.Visible : ViewStates.Gone;

            m_CurrentlyDisplayedFragment.SetInternet(isConnected);

            Logger.i(TAG, "SetWarningLine Finished");
        }


        // Fetches full states for the given phone numbers, converts their times to local time and
        // lets the calling fragment parse them; a non-success response is ignored.
        public async void GetContactsFullState(List<string> contactsPhones, BaseFragment callerFragment)
        {
            Logger.i(TAG, "GetContactsFullState Started");

            BaseResponse<List<State>> response = await Global.Resources.ServerAccessLayer.States.GetContactsFullStatesAsync(this, contactsPhones);

            if (response.Status == BaseResponse.ResponseStatus.Success)
            {

                HelperMethods.ToLocalTime(response.Content);
                 await callerFragment.ParseStatesResponse(response);
            }
            Logger.i(TAG, "GetContactsFullState Finished");
        }


        // Same flow as the list overload but with a request object and a synchronous server call,
        // which runs on the caller's thread; the stopwatch logs time around it.
        public async void GetContactsFullState(SharedCommuncationObjects.RequestContactsStates requestContactsStatesList, BaseFragment callerFragment)
        {
            Logger.i(TAG, "GetContactsFullState Started");
            _sw.WriteToLog("Before GetContactsFullStatesAsync");
            var response = Global.Resources.ServerAccessLayer.States.GetContactsFullStates(this, requestContactsStatesList);
            _sw.WriteToLog("After GetContactsFullStatesAsync");
            if (response.Status == BaseResponse.ResponseStatus.Success)
            {
                HelperMethods.ToLocalTime(response.Content);
                await callerFragment.ParseStatesResponse(response);
            }
            Logger.i(TAG, "GetContactsFullState Finished");
        }

        // Runs when the sync finishes. The receiver is unregistered so it fires once per OnResume
        // registration; the reload and list refresh run on a pool thread.
        private void ReloadData(bool shouldRefresh = true)
        {
            Logger.i(TAG, "ReloadData Started");
            try
            {
                this.UnregisterReceiver(m_SyncCompletedReceiver);
            }
            catch(System.Exception e)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(e, Global.Resources.DefaultRayGunArguments);
                }
            }
            ThreadPool.QueueUserWorkItem(
                o =>
                {
                    m_ContactsLogics.ReloadAllContacts(this);

                    if (shouldRefresh)
                    {
                        SetContactsListToFragments();
                    }
                }
            );
           
            Logger.i(TAG, "ReloadData Finished");
        }

        // Ensures the list refresh never runs on the UI thread: from the main looper it queues
        // work, otherwise it calls the worker directly, which queues again.
        private void SetContactsListToFragments()
        {
            Logger.i(TAG, "SetContactsListToFragments Started");
            if (Android.OS.Looper.MyLooper() == Android.OS.Looper.MainLooper)
            {
                ThreadPool.QueueUserWorkItem(
                    o =>
                    {
                        SetContactsListToFragments_InThread();
                    }
                );
            }
            else
            {
                SetContactsListToFragments_InThread();
            }
            Logger.i(TAG, "SetContactsListToFragments Finished");
        }
        // Each existing list rebuilds its contacts, and the first-time tutorial, if created, picks
        // its most contacted contact from the new data.
        private void SetContactsListToFragments_InThread()
        {
            Logger.i(TAG, "SetContactsListToFragments_Async Started");

            ThreadPool.QueueUserWorkItem(
                o =>
                {
                    Logger.i(TAG, "SetContactsListToFragments_Async QueueUserWorkItem Started");
                    if (m_WelvaFenListFragment != null)
                    {
                        m_WelvaFenListFragment.SetNewContactsList();
                    }
                    if (m_ContactsListFragment != null)
                    {
                        m_ContactsListFragment.SetNewContactsList();
                    }
                    if (m_RecentsListFragment != null)
                    {
                        m_RecentsListFragment.SetNewContactsList();
                    }
                    if (m_ContactListOverlayFirstTimeFragment != null)
                    {
                        m_ContactListOverlayFirstTimeFragment.SetMostContactedContact();
                    }
                    Logger.i(TAG, "SetContactsListToFragments_Async QueueUserWorkItem Finished");
                }
            );

            Logger.i(TAG, "SetContactsListToFragments_Async Finished");
        }



        // Only the displayed page's completion hides the loading indicator; the hide runs on the
        // UI thread because callers may be on pool threads.
        public void FragmentFinishedLoadingContacts(BaseFragment fragment)
        {
            Logger.i(TAG, "FragmentFinishedLoadingContacts Started");

            if (fragment != m_CurrentlyDisplayedFragment)
            {
                Logger.i(TAG, "FragmentFinishedLoadingContacts Finished - not currently displayed fragment");
                return;
            }

            RunOnUiThread(() =>
            {
                Logger.i(TAG, "FragmentFinishedLoadingContacts RunOnUiThread Started");
                HideLoadingIndicator();
                Logger.i(TAG, "FragmentFinishedLoadingContacts RunOnUiThread Finished");
            }
            );

            Logger.i(TAG, "FragmentFinishedLoadingContacts Finished");
        }

        // Does nothing before the views are bound or when already visible, so the animation is
        // never restarted mid-run.
        private void ShowLoadingIndicator()
        {
            Logger.i(TAG, "ShowLoadingIndicator Started");

            if (m_LoadingContactsLinearLayout == null || m_LoadingContactsLinearLayout.Visibility == ViewStates.Visible)
            {
                Logger.i(TAG, "HideLoadingIndicator Finished");
                return;
            }

            m_LoadingContactsLinearLayout.Visibility = ViewStates.Visible;
            m_LoadingIndicatorEatedCrunchImageView.Visibility = ViewStates.Visible;
            // The image's background must be an AnimationDrawable for this cast; it is started and
            // stopped with the indicator.
            AnimationDrawable backgroundAnimation = (AnimationDrawable)m_LoadingIndicatorEatedCrunchImageView.Background;

            backgroundAnimation.Start();
            Logger.i(TAG, "ShowLoadingIndicator Finished");
        }
        // Mirror of ShowLoadingIndicator: a no-op when unbound or already Gone.
        private void HideLoadingIndicator()
        {
            Logger.i(TAG, "HideLoadingIndicator Started");

            if (m_LoadingContactsLinearLayout == null || m_LoadingContactsLinearLayout.Visibility == ViewStates.Gone)
            {
                Logger.i(TAG, "HideLoadingIndicator Finished");
                return;
            }

            m_LoadingContactsLinearLayout.Visibility = ViewStates.Gone;
            m_LoadingIndicatorEatedCrunchImageView.Visibility = ViewStates.Gone;
            AnimationDrawable backgroundAnimation = (AnimationDrawable)m_LoadingIndicatorEatedCrunchImageView.Background;

            backgroundAnimation.Stop();
            Logger.i(TAG, "HideLoadingIndicator Finished");

        }

        // Lets the messages receiver route updates to an open contact details fragment.
        internal void SetCurrentDetailsFragment(BaseContactDetailsFragment contactDetailsFragment)
        {
            Logger.i(TAG, "SetCurrentDetailsFragment Started");
            m_MessagesReceiver.SetCurrentDetailsFragment(contactDetailsFragment);
            Logger.i(TAG, "SetCurrentDetailsFragment Finished");
        }

        // Runs the current search text again in the displayed page.
        public void RefreshCurrentFragmentContacts()
        {
                m_CurrentlyDisplayedFragment.SearchContacts(m_SearchEditText.Text);          
        }
        #endregion

        #region Search

        // Swaps the action bar and tab strip for the search bar, focuses the field, asks the page
        // for its result count, logs the search and opens the keyboard.
        public void ShowSearch(AnalyticsWindowType windowType)
        {
            Logger.i(TAG, "ShowSearch Started");

            m_SearchLinearLayout.Visibility = ViewStates.Visible;

            m_ActionBarLinearLayout.Visibility = ViewStates.Gone;
            m_MainActivityViewPagerTabIndicator.Visibility = ViewStates.Gone;


            m_SearchEditText.RequestFocus();

            if (m_CurrentlyDisplayedFragment != null)
            {
                m_CurrentlyDisplayedFragment.GetSearchAmount();
            }

            Analytics_Fragments_WithContacts.SearchAction(windowType, AnalyticsActionType.Click);

            ShowSoftKeyboard();

            Logger.i(TAG, "ShowSearch Finished");
        }

        // Rotates the close icon from 180 to 360 degrees over 180 ms; AnimatorListener closes the
        // search when it ends, and the keyboard is hidden after the same 180 ms.
        private void closeSearch_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "closeSearch_Click Started");

            ITimeInterpolator interpolator = new LinearInterpolator();
            AnimatorSet animatorSet = new AnimatorSet();

            List<Animator> animations = new List<Animator>();
            animations.Add(OfFloat(m_CloseSearchImageView, "rotation", 180f, 360f));
            animatorSet.PlayTogether(animations);

            animatorSet.SetDuration(180);
            animatorSet.SetInterpolator(interpolator);
            animatorSet.AddListener(new AnimatorListener(this));
            animatorSet.Start();
            m_SearchEditText.PostDelayed(() =>
            {
                HideSearchKeyboard();
            }, 180);

            Logger.i(TAG, "closeSearch_Click Finished");
        }


        // Restores the action bar and tab strip and clears the text; a no-op when the search bar
        // is already Gone.
        public void CloseSearch()
        {
            Logger.i(TAG, "CloseSearch Started");

            if (m_SearchLinearLayout.Visibility == ViewStates.Gone)
            {
                Logger.i(TAG, "CloseSearch Finished");
                return;
            }

            m_SearchLinearLayout.Visibility = ViewStates.Gone;

            m_ActionBarLinearLayout.Visibility = ViewStates.Visible;
            m_MainActivityViewPagerTabIndicator.Visibility = ViewStates.Visible;
            m_ActionBarShadowLinearLayout.Visibility = ViewStates.Gone;

            UpdateActionBarItems(false);

            // Clearing the text fires TextChanged, so the displayed page searches "" and shows its
            // full list again.
            m_SearchEditText.Text = "";

            // we need to close first before we hide the keyboard else when we will 
            // again click the UI and open the keyboard it will push the UI down
            HideSearchKeyboard();

            // Done after clearing the text, because TextChanged makes the clear button visible
            // again.
            m_ClearSearchImageView.Visibility = ViewStates.Gone;

            Logger.i(TAG, "CloseSearch Finished");
        }

        public void SetSearchAmountText(int searchAmount)
        {
            m_SearchResultAmount.Text = Resources.GetString(Resource.String.Results) + " " + searchAmount.ToString();
        }

        // Clearing the text also reruns the page's search with "", then the result count is
        // blanked.
        private void clearSearch_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "clearSearch_Click Started");

            m_SearchEditText.Text = "";
            m_SearchResultAmount.Text = "";

            Analytics_Fragments_WithContacts.CleanSearchAction(AnalyticsActionType.Click);

            Logger.i(TAG, "clearSearch_Click Finished");
        }

        // Runs on every edit, including programmatic ones; the clear button is shown at once but
        // enabled only while text is present.
        private void searchEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            Logger.i(TAG, "searchEditText_TextChanged Started");

            m_ClearSearchImageView.Visibility = ViewStates.Visible;

            if(TextUtils.IsEmpty(m_SearchEditText.Text))
            { 
                m_ClearSearchImageView.Enabled = false;
            }
            else
            { 
                m_ClearSearchImageView.Enabled = true;
            }

            if (m_CurrentlyDisplayedFragment != null)
            {
                m_CurrentlyDisplayedFragment.SearchContacts(m_SearchEditText.Text);
            }

            Logger.i(TAG, "searchEditText_TextChanged Finished");
        }

        public string GetCurrentSearch()
        {
            return m_SearchEditText.Text;
        }

        // Shows the keyboard for the search field; ShowSearch requests focus first.
        public void ShowSoftKeyboard()
        {
            Logger.i(TAG, "ShowSoftKeyboard Started");
            InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
            inputMethodManager.ShowSoftInput(m_SearchEditText, 0);
            Logger.i(TAG, "ShowSoftKeyboard Finished");
        }

        public void HideSearchKeyboard()
        {
            Logger.i(TAG, "HideSoftKeyboard Started");
            try
            {
                InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(m_SearchEditText.WindowToken, HideSoftInputFlags.None);
            }
            catch (System.Exception e)
            {
                // this is in case the app is closed and this method is called (closing of the search)
                // so we can't get the system service then, and there is an error
            }
            Logger.i(TAG, "HideSoftKeyboard Finished");
        }
        #endregion

        #region Animation

        
        // While dragging, the header moves with the list. The first scroll event of a drag records
        // the base scroll Y unless the header is already fully hidden; the offset passed on is
        // -(scrollY - base), bounded by -toolbarHeight and 0. Example: base 100, scrollY 130 gives
        // -30.
        public void onScrollChanged(int scrollY, bool firstScroll, bool dragging)
        {
            if (dragging)
            {
                int toolbarHeight = m_ActionBarLinearLayout.Height;
                float currentHeaderTranslationY = ViewHelper.GetTranslationY(m_ActivityHeaderLinearLayout);
                if (firstScroll && -toolbarHeight < currentHeaderTranslationY)
                {
                    mBaseTranslationY = scrollY;
                }
                float headerTranslationY = ScrollUtils.getFloat(-(scrollY - mBaseTranslationY), -toolbarHeight, 0);
                // Any running show or hide animation is cancelled so it does not fight the direct
                // translation.
                NineOldAndroids.View.ViewPropertyAnimator.Animate(m_ActivityHeaderLinearLayout).Cancel();
                ViewHelper.SetTranslationY(m_ActivityHeaderLinearLayout, headerTranslationY);
            }
        }

        public void onDownMotionEvent()
        {

        }

        // When the finger lifts, the header settles: a downward scroll shows it, an upward scroll
        // hides it once the list has scrolled at least one toolbar height, and otherwise a fully
        // shown or hidden header is kept while a partly shown one is shown.
        public void onUpOrCancelMotionEvent(UI.ObservableScrollView.ScrollState scrollState)
        {
            mBaseTranslationY = 0;
            if( m_CurrentlyDisplayedFragment == null )
            {
                return;
            }
            View fragmentView = m_CurrentlyDisplayedFragment.View;
            if (fragmentView == null)
            {
                return;
            }
            int toolbarHeight = m_ActionBarLinearLayout.Height;
            // Looks for the page's list by the platform list id; pages without one, such as the
            // dialer, stop the method here.
            ObservableListView scrollable = (ObservableListView)fragmentView.FindViewById( Android.Resource.Id.List );
            if ( scrollable == null )
            {
                return;
            }
            int currentScrollY = scrollable.getCurrentScrollY( );
            if (scrollState == UI.ObservableScrollView.ScrollState.DOWN) {
                showToolbar();
            } else if (scrollState == UI.ObservableScrollView.ScrollState.UP) {
                // Example: with a 56 pixel toolbar, an upward scroll ending at Y 30 shows the
                // header, while one ending at Y 56 or more hides it.
                if (toolbarHeight <= currentScrollY) {
                    hideToolbar();
                } else {
                    showToolbar();
                }
            } else {
                if( toolbarIsShown( ) || toolbarIsHidden( ) )
                {
                    
                    propagateToolbarState( toolbarIsShown( ) );
                }
                else
                {
                    showToolbar( );
                }
            }
        }

        // Aligns the pager and the other pages with the header: the pager scrolls by 0 or one
        // toolbar height, and off-screen lists jump to the top when the header shows or to item 1
        // when it hides. The first page found without a list view ends the loop for the remaining
        // pages.
        private void propagateToolbarState(bool isShown)
            {
                int toolbarHeight = m_ActionBarLinearLayout.Height;
                m_FragmentsViewPager.ScrollY = isShown ? 0 : toolbarHeight;

            // Uses the pager's child count and index positions; GetItem is called with the same
            // index as the pager's current item for comparison.
            for (int i = 0; i < m_FragmentsViewPager.ChildCount; ++i)
                {
                    if( i != m_FragmentsViewPager.CurrentItem )
                    {
                        Android.App.Fragment fragment = m_MainActivityViewPagerAdapter.GetItem(i);
                        if( fragment != null ) {
                            View fragmentView = fragment.View;
                            if( fragmentView != null ) {

                                ObservableListView scrollable = (ObservableListView)fragmentView.FindViewById( Android.Resource.Id.List );
                                if( scrollable == null ) {
                                    return;
                                }
                                if( isShown ) {
                                    // Scroll up
                                    if (0 < scrollable.getCurrentScrollY()) {
                                        scrollable.SetSelection(0);
                                    }
                                } else {
                                    // Scroll down (to hide padding)
                                    if (scrollable.getCurrentScrollY() < toolbarHeight) {
                                        scrollable.SetSelection(1);
                                    }
                                }
                            }
                        }
                    }
                }
            }

        // Exact float comparison: only a header translated exactly to 0 counts as shown.
        private bool toolbarIsShown() {
            return ViewHelper.GetTranslationY(m_ActivityHeaderLinearLayout) == 0;
        }

        // Fully hidden means translated up by exactly the action bar's height.
        private bool toolbarIsHidden() {
            return ViewHelper.GetTranslationY(m_ActivityHeaderLinearLayout) == -m_ActionBarLinearLayout.Height;
        }

        // Animates the header back to 0 over 200 ms when not already there, then syncs the pages
        // as shown.
        private void showToolbar() {
            float headerTranslationY = ViewHelper.GetTranslationY(m_ActivityHeaderLinearLayout);
            if (headerTranslationY != 0) {
                NineOldAndroids.View.ViewPropertyAnimator.Animate(m_ActivityHeaderLinearLayout).Cancel();
                NineOldAndroids.View.ViewPropertyAnimator.Animate(m_ActivityHeaderLinearLayout).TranslationY(0).SetDuration(200).Start();
            }
            propagateToolbarState(true);
        }

        // Animates the header up by one toolbar height over 200 ms when not already there, then
        // syncs the pages as hidden.
        private void hideToolbar() {
            float headerTranslationY = ViewHelper.GetTranslationY(m_ActivityHeaderLinearLayout);
           int toolbarHeight = m_ActionBarLinearLayout.Height;
            if( headerTranslationY != -toolbarHeight ) {
                NineOldAndroids.View.ViewPropertyAnimator.Animate(m_ActivityHeaderLinearLayout).Cancel();
                NineOldAndroids.View.ViewPropertyAnimator.Animate(m_ActivityHeaderLinearLayout).TranslationY(-toolbarHeight).SetDuration(200).Start();
            }
            propagateToolbarState(false);
        }
        #endregion

    }
}
