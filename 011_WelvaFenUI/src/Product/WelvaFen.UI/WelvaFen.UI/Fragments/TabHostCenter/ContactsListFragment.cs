/*
 * Shows the contacts tab as a searchable list that is split into named groups, and keeps each
 * visible contact's state up to date. SetNewContactsList loads every contact into m_ContactsList,
 * and SearchContacts filters that list on a thread-pool thread. SortAndSetContactsListToAdapter
 * then sorts and groups the result by the stored sort type, and SetContactsListToAdapter flattens
 * the groups and hands them to the adapter on the UI thread. When scrolling stops,
 * UpdateCurrentContacts asks the main activity for the state of the contacts near the visible
 * rows. ParseStatesResponse and ContactStateUpdated write the returned states back into contacts
 * and the database. The two ready flags let contact loading and view creation happen in either
 * order; whichever finishes second starts the first search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using Newtonsoft.Json;

using DataObjects.DataBaseObjects;

using SharedCommuncationObjects;

using WelvaFen.Helpers;

using Resource = WelvaFen.Resource.Resource;

using ListViewUtils = WelvaFen.UI.ObservableScrollView.ListViewUtils;

namespace WelvaFen.Fragments
{
    /// <summary>
    /// Fragment for the contacts tab; most of its work is posted back to m_MainActivity's UI thread
    /// with RunOnUiThread.
    /// </summary>
    public class ContactsListFragment : BaseFragment
    {
        #region Members

        #region private Consts

        private const string TAG = "ContactsListFragment";

        #endregion

        #region UI control members

        /// <summary>
        /// Found in OnActivityCreated and null until then, so ScrollToPosition and the scroll
        /// handlers must not run earlier.
        /// </summary>
        private WelvaFen.UI.ObservableScrollView.ObservableListView m_ListView;
        private View m_RootView;
        private LayoutInflater m_LayoutInflater;
        
        /// <summary>
        /// Created in OnActivityCreated; SearchContacts, SetContactsListToAdapter,
        /// UpdateCurrentContactsInThread, ContactStateUpdated and SetInternet check for null so
        /// that calls made before then return quietly.
        /// </summary>
        private ContactsListAdapter m_ContactsListAdapter;

        /// <summary>
        /// Text of the empty view; search threads set the no-results message on it through
        /// RunOnUiThread.
        /// </summary>
        private TextView m_SearchResultEmptyTextView;

        /// <summary>
        /// Given only by the second constructor; after the parameterless constructor it stays null
        /// when passed as the touch interception group.
        /// </summary>
        private ViewGroup m_MainActivityFullLinearLayout;

        private View m_ListView_HeaderView;

        /// <summary>
        /// Cached so that repeated calls to InitContactListFirstTime reuse a single tutorial
        /// fragment instance.
        /// </summary>
        ApplictionTutorial.FirstTimeInContactsTabFragment m_FirstTimeInContactTabFragment;

        #endregion

        #region private members

        /// <summary>
        /// Set once the list view and adapter are wired; SetNewContactsList and
        /// FragmentToBeDisplayed skip their work while it is false.
        /// </summary>
        private bool m_IsFragmentAlreadyCreated = false;
        /// <summary>
        /// Set once contacts have been loaded; OnActivityCreated and FragmentToBeDisplayed wait for
        /// it before searching or requesting states.
        /// </summary>
        private bool m_IsContactsListAlreadyRead = false;

        /// <summary>
        /// Full unfiltered contact list. It starts empty rather than null, so Count is 0 before the
        /// first load, and searches filter this list rather than the adapter's.
        /// </summary>
        private List<Contact> m_ContactsList = new List<Contact>();

        /// <summary>
        /// Passed by ref to GetContactsAroundMyScrollingLocation between requests; (-1, -1) is the
        /// value UpdateCurrentContactsInThread restores when forceResend is true.
        /// </summary>
        private WelvaFen.Helpers.ContactsListHelper.ListPostion m_PreviousListPosition = new WelvaFen.Helpers.ContactsListHelper.ListPostion(-1, -1);

        /// <summary>
        /// Read from shared preferences in OnActivityCreated; SetShowTimesContactedNumbers changes
        /// it and redraws the rows.
        /// </summary>
        private bool m_ShowTimesContactedNumbers;

        #endregion        

        #endregion
        #region C'tor

        /// <summary>
        /// Parameterless constructor, which Android uses when it recreates a fragment; it takes the
        /// activity from the global context and leaves m_MainActivityFullLinearLayout null.
        /// </summary>
        public ContactsListFragment()
        {
            WelvaFen.Helpers.Logger.i(TAG, "C'tor 1 Started " + this.GetHashCode());

            // The cast throws InvalidCastException if the global context is not a MainActivity.
            m_MainActivity = (MainActivity)Global.s_GlobalContext;
            
            WelvaFen.Helpers.Logger.i(TAG, "C'tor 1 Finished");
        }

        /// <summary>
        /// Constructor for code that creates the tab; it keeps the full layout for touch
        /// interception in OnActivityCreated.
        /// </summary>
        public ContactsListFragment(MainActivity mainActivity, ViewGroup mainActivityFullLinearLayout)
            : base(mainActivity)
        {
            WelvaFen.Helpers.Logger.i(TAG, "C'tor 2 Started " + this.GetHashCode());
            m_MainActivityFullLinearLayout = mainActivityFullLinearLayout;

            WelvaFen.Helpers.Logger.i(TAG, "C'tor 2 Finished");
        }

        #endregion

        #region Fragment initializers - Public .cons

        /// <summary>
        /// Inflates the views and keeps the inflater, because OnActivityCreated builds the adapter
        /// and the empty view with it; the screen is tracked for analytics each time the view is
        /// created.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            WelvaFen.Helpers.Logger.i(TAG, "OnCreateView Started");

            WelvaFen.Analytics.Analytics_Fragments_Base.TrackScreen(WelvaFen.Analytics.AnalyticsWindowType.Contacts);

            m_LayoutInflater = inflater;
            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            m_RootView = inflater.Inflate(Resource.Layout.fragment_list, container, false);
            m_ListView_HeaderView = inflater.Inflate(Resource.Layout.main_activity_listview_top_padding, container, false);

            WelvaFen.Helpers.Logger.i(TAG, "OnCreateView Finished");
            return m_RootView;
        }

        /// <summary>
        /// Wires the list view, adapter, empty view and scroll callbacks, then marks the fragment
        /// as created. It runs the first search here only if contacts were loaded earlier.
        /// </summary>
        public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
        {
            WelvaFen.Helpers.Logger.i(TAG, "OnActivityCreated Started " + this.GetHashCode());
            base.OnActivityCreated(savedInstanceState);

            if (null == m_MainActivity)
            {
                m_MainActivity = (MainActivity)Activity;
            }

            // Cleared so that the first delivery to the adapter after this point reports
            // FragmentFinishedLoadingContacts to the activity again.
            m_IsFragmentContentAlreadyDisplayed = false;

            m_ShowTimesContactedNumbers = WelvaFenSharedPreferences.GetShowTimesContactedNumbers();

            m_ContactsListAdapter = new ContactsListAdapter(m_MainActivity, this, m_LayoutInflater);

            // The layout must contain a list view with the platform list id; otherwise
            // FindViewById returns null and the next line throws.
            m_ListView = m_RootView.FindViewById<WelvaFen.UI.ObservableScrollView.ObservableListView>(Android.Resource.Id.List);
            m_ListView.FastScrollEnabled = true;
            m_ListView.Adapter = m_ContactsListAdapter;
            
            m_ListView.ScrollStateChanged += listView_ScrollStateChanged;

            // Inflated against the list for layout params and started as Gone; the ListView shows
            // it when the adapter is empty. Setting EmptyView does not add the view to the
            // hierarchy, which is why it is added to the list's parent by hand.
            var emptyView = (ViewGroup)m_LayoutInflater.Inflate(Resource.Layout.fragment_list_empty, m_ListView, false);
            emptyView.Visibility = ViewStates.Gone;
            m_ListView.EmptyView = emptyView;

            // Add to parent
            ((ViewGroup)m_ListView.Parent).AddView(emptyView);
            // Set your empty view image
            var logoImageView = emptyView.FindViewById<ImageView>(Resource.Id.empty_list_imageview);
            logoImageView.Visibility = ViewStates.Visible;
            m_SearchResultEmptyTextView = emptyView.FindViewById<TextView>(Resource.Id.empty_list_textview);
            m_SearchResultEmptyTextView.Visibility = ViewStates.Visible;

            // The scroll callbacks and touch interception are set only when the activity
            // implements the callbacks interface; otherwise the list scrolls without reporting to
            // it.
            if (m_MainActivity is WelvaFen.UI.ObservableScrollView.ObservableScrollViewCallbacks)
            {
                WelvaFen.UI.ObservableScrollView.ScrollUtils.addOnGlobalLayoutListener(m_ListView,
                    new ObservableScrollRunnable(m_ListView, 0));
                
                m_ListView.setTouchInterceptionViewGroup(m_MainActivityFullLinearLayout);
                m_ListView.setScrollViewCallbacks((WelvaFen.UI.ObservableScrollView.ObservableScrollViewCallbacks)m_MainActivity);
            }

            // The flag is set before the search below, because SetNewContactsList running after
            // this point relies on it to search immediately.
            m_IsFragmentAlreadyCreated = true;

            if (m_IsContactsListAlreadyRead)
            {
                // Searches with an empty string, so the full list or a pending search handed over
                // from another tab is used; SetContactsListToAdapter shows the result only if the
                // search box is empty at that point.
                SearchContacts("");
            }

            WelvaFen.Helpers.Logger.i(TAG, "OnActivityCreated Finished");
        }

        /// <summary>
        /// Clears the scrolling flag and then fakes an idle scroll event, so the visible range is
        /// recorded and states are requested for the rows on screen.
        /// </summary>
        public override void OnResume()
        {
            WelvaFen.Helpers.Logger.i(TAG, "OnResume Started " + this.GetHashCode());
            m_IsFragmentAlreadyCreated = true;
            m_MainActivity.IsScrolling = false;
            StopWatchSnap.Instance.WriteToLog("OnResume Contacts");

            base.OnResume();
            
            // The int overload lets this call go through without event args; the sender is unused.
            listView_ScrollStateChanged(null,(int)ScrollState.Idle);

            WelvaFen.Helpers.Logger.i(TAG, "OnResume Finished");
        }

        /// <summary>
        /// Stops the row animations on the shared row resource while the tab is not in front.
        /// </summary>
        public override void OnPause()
        {
            WelvaFen.Helpers.Logger.i(TAG, "OnPause Started");
            GlobalUI.Resources.s_ContactsListRow.StopAnimations();
            base.OnPause();
            WelvaFen.Helpers.Logger.i(TAG, "OnPause Finished");
        }

        #endregion
        #region UI Initializers - private methods

        /// <summary>
        /// Moves to the first row, which is the first group's header slot whenever any groups
        /// exist.
        /// </summary>
        private void GoToTopOfList()
        {
            WelvaFen.Helpers.Logger.i(TAG, "GoToTopOfList Started");
            m_ListView.ClearFocus();
            m_ListView.SetSelection(0);

            WelvaFen.Helpers.Logger.i(TAG, "GoToTopOfList Finished");
        }

        #endregion

        #region Contact List Initializers - Public methods

        /// <summary>
        /// Reloads every contact on the calling thread. If the view does not exist yet, it only
        /// records that contacts are ready; otherwise it re-runs the activity's current search over
        /// the new list.
        /// </summary>
        public void SetNewContactsList()
        {
            WelvaFen.Helpers.Logger.i(TAG, "SetNewContactsList Started " + this.GetHashCode());
            m_ContactsList = WelvaFen.Logics.Contacts.ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);
            m_IsContactsListAlreadyRead = true;

            if (!m_IsFragmentAlreadyCreated)
            {
                WelvaFen.Helpers.Logger.i(TAG, "SetNewContactsList Finished - fragment is not created yet");
                return;
            }

            SearchContacts(m_MainActivity.GetCurrentSearch());
            WelvaFen.Helpers.Logger.i(TAG, "SetNewContactsList Finished");
        }

        /// <summary>
        /// Returns early before the activity or adapter exist. On the UI thread the filtering goes
        /// to the thread pool; on any other thread it runs inline. Several searches can be in
        /// flight at once, and SetContactsListToAdapter drops the stale ones.
        /// </summary>
        public override void SearchContacts(string searchText)
        {
            WelvaFen.Helpers.Logger.i(TAG, "SearchContact Started " + this.GetHashCode());
            if (null == m_MainActivity)
            {
                WelvaFen.Helpers.Logger.i(TAG, "SearchContacts Finished - no main activity");
                return;
            }
            
            if (null == m_ContactsListAdapter)
            {
                WelvaFen.Helpers.Logger.i(TAG, "SearchContacts Finished - adapter yet not ready");
                return;
            }

            // Thread-pool threads have no looper, so this comparison is true only on the UI
            // thread.
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                ThreadPool.QueueUserWorkItem(o => this.SearchContactsInThread(searchText));
            }
            else
            {
                SearchContactsInThread(searchText);    
            }
           
            WelvaFen.Helpers.Logger.i(TAG, "SearchContact Finished");
        }

        /// <summary>
        /// Chooses between three sources: typed text, a search handed over by the activity, or the
        /// whole list. Each result goes to SortAndSetContactsListToAdapter.
        /// </summary>
        private void SearchContactsInThread(string searchText)
        {
            WelvaFen.Helpers.Logger.i(TAG, "SearchContactsInThread Started" + searchText);
            // With no contacts, null is passed so that the adapter is cleared and the search count
            // shows 0.
            if (0 == m_ContactsList.Count)
            {
                WelvaFen.Helpers.Logger.i(TAG, "SearchContactsInThread Finished - no contacts" + searchText);
                SortAndSetContactsListToAdapter(null, searchText);
                return;
            }
            // searchText must not be null, or Length throws here.
            if (searchText.Length > 0)
            {
                WelvaFen.Analytics.Analytics_Fragments_WithContacts.ActionTaken(WelvaFen.Analytics.AnalyticsWindowType.Contacts, WelvaFen.Analytics.AnalyticsActionType.SearchType);

                m_MainActivity.searchText = searchText;
                
                // FindAll keeps the original order and matches case-insensitively through
                // FindContact; sorting happens later.
                var searchingResults = m_ContactsList.FindAll(s => this.FindContact(s, searchText));
                var searchResultAmount = searchingResults.Count;

                // The message is set only when nothing matches, since the empty view is only
                // visible then.
                if (searchResultAmount == 0)
                {
                    var textToDisplay = m_MainActivity.Resources.GetString(Resource.String.SearchEmptyNoResults) + " \"" + searchText + "\"." + Environment.NewLine + m_MainActivity.Resources.GetString(Resource.String.SearchEmptyTryAgain);
                    m_MainActivity.RunOnUiThread(() => m_SearchResultEmptyTextView.Text = textToDisplay);
                }

                SortAndSetContactsListToAdapter(searchingResults, searchText);
            }
            else if (m_MainActivity.m_SearchFromWelvaFenToContactsText.IsNullOrEmpty() == false)
            {
                WelvaFen.Analytics.Analytics_Fragments_WithContacts.ActionTaken(WelvaFen.Analytics.AnalyticsWindowType.Contacts, WelvaFen.Analytics.AnalyticsActionType.SearchType);
            
                var searchString = m_MainActivity.m_SearchFromWelvaFenToContactsText;

                m_MainActivity.searchText = searchString;

                var searchingResults = m_ContactsList.FindAll(s => this.FindContact(s, searchString));
                var searchResultAmount = searchingResults.Count;

                if (searchResultAmount == 0)
                {
                    var textToDisplay = m_MainActivity.Resources.GetString(Resource.String.SearchEmptyNoResults) + " \"" + searchString + "\"." + Environment.NewLine + m_MainActivity.Resources.GetString(Resource.String.SearchEmptyTryAgain);
                    m_MainActivity.RunOnUiThread(() => m_SearchResultEmptyTextView.Text = textToDisplay);
                }

                SortAndSetContactsListToAdapter(searchingResults, searchText);

                m_MainActivity.m_SearchFromWelvaFenToContactsText = string.Empty;
            }
            else
            {
                // No filter: the stored search text is cleared and the full list is grouped.
                m_MainActivity.searchText = string.Empty;

                SortAndSetContactsListToAdapter(m_ContactsList, searchText);
            }
            WelvaFen.Helpers.Logger.i(TAG, "SearchContactsInThread Finished" + searchText);
        }

        /// <summary>
        /// Counts the full loaded list, not the current search result.
        /// </summary>
        public override int GetContactListCountForThisFragment()
        {
            return m_ContactsList.Count;
        }

        /// <summary>
        /// Publishes the result count, then sorts the contacts by the sort type stored in
        /// preferences and splits them into named groups. A null or empty list becomes an empty
        /// dictionary so the adapter is cleared.
        /// </summary>
        private void SortAndSetContactsListToAdapter(List<Contact> contactsListToSetToAdapter, string searchText)
        {
            WelvaFen.Helpers.Logger.i(TAG, "SortAndSetContactsListToAdapter Started");
            m_MainActivity.RunOnUiThread(() => m_MainActivity.SetSearchAmountText(false == contactsListToSetToAdapter.IsNullOrEmpty() ? contactsListToSetToAdapter.Count : 0));

            if (contactsListToSetToAdapter.IsNullOrEmpty())
            {
                // Clear List

                SetContactsListToAdapter(new Dictionary<string, List<Contact>>(), m_MainActivity.searchText);
                WelvaFen.Helpers.Logger.i(TAG, "SortAndSetContactsListToAdapter Finished - no contacts to display");
                return;
            }

            var sortType = (ContactsSortType)WelvaFenSharedPreferences.GetContactSortType_ContactsList();

            contactsListToSetToAdapter = SortContactsLogics.SortContactsByType(sortType, contactsListToSetToAdapter, 20);

            var contactsDictionary = SortContactsLogics.SplitContactsIntoGroupsByType(m_MainActivity, sortType, contactsListToSetToAdapter);

            SetContactsListToAdapter(contactsDictionary, searchText);
            WelvaFen.Helpers.Logger.i(TAG, "SortAndSetContactsListToAdapter Finished");
        }

        /// <summary>
        /// Turns the groups into one flat list with a null slot before each group, plus a map from
        /// slot index to group name. For groups A with 3 contacts and B with 2: the list is [null,
        /// a1, a2, a3, null, b1, b2] and the headers are {0: A, 4: B}, since index goes 0, then
        /// 0+3+1=4, then 4+2+1=7.
        /// </summary>
        private void SetContactsListToAdapter(Dictionary<string, List<Contact>> contactsDictionary, string searchText)
        {
            WelvaFen.Helpers.Logger.i(TAG, "SetContactsListToAdapter Started " + searchText + " , " + contactsDictionary.Count);

            // Drops a result whose search text no longer matches the search box, so a slower
            // earlier search cannot overwrite the list for a later one typed quickly.
            if (m_MainActivity.m_SearchEditText.Text != searchText)
            {
                WelvaFen.Helpers.Logger.i(TAG, "SetContactsListToAdapter Finished - quick typing" + searchText + " , " + contactsDictionary.Count);
                return;
            }

            if (null == m_ContactsListAdapter)
            {
                WelvaFen.Helpers.Logger.i(TAG, "SetContactsListToAdapter Finished - no adapter" + searchText + " , " + contactsDictionary.Count);
                return;
            }

            var contactsList = new List<Contact>();
                
            var headersDictionary = new Dictionary<int, string>();
            
            if (!contactsDictionary.IsNullOrEmpty())
            {
                var index = 0;
                foreach (var contactDictionaryItem in contactsDictionary)
                {
                    headersDictionary.Add(index, contactDictionaryItem.Key);
                    // Reserves a null slot at the header's index, so positions in contactsList
                    // line up with the keys in headersDictionary.
                    contactsList.Add(null);
                    contactsList.AddRange(contactDictionaryItem.Value);

                    index += contactDictionaryItem.Value.Count + 1;
                }
            }

            // The adapter's data is always replaced on the UI thread. The redraw and state request
            // are skipped while scrolling, because the idle branch of listView_ScrollStateChanged
            // does both when scrolling stops.
            m_MainActivity.RunOnUiThread(() =>
            {
                m_ContactsListAdapter.SetContactsListDictionary(contactsList, headersDictionary);
                
                if (!m_MainActivity.IsScrolling)
                {
                    Adapter_NotifyDataSetChanged();
                    UpdateCurrentContacts(true);
                }
            });

            // Checked on the calling thread, so the activity is told only once after each
            // OnActivityCreated, and it may be told before the posted adapter update has run.
            if (!m_IsFragmentContentAlreadyDisplayed)
            {
                m_IsFragmentContentAlreadyDisplayed = true;
                m_MainActivity.FragmentFinishedLoadingContacts(this);
            }
            
            WelvaFen.Helpers.Logger.i(TAG, "SetContactsListToAdapter Finished" + searchText + " , " + contactsDictionary.Count);
        }

        #endregion
        #region Scroll Handle

        /// <summary>
        /// List view event handler; it forwards to the int overload so OnResume can share that
        /// logic.
        /// </summary>
        public void listView_ScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            listView_ScrollStateChanged(sender, (int)e.ScrollState);
        }

        /// <summary>
        /// Idle records the visible range, redraws and requests states for it. Touch scrolling
        /// hides the keyboard and shows the update bar. Any other state, such as a fling, only
        /// marks the activity as scrolling.
        /// </summary>
        public void listView_ScrollStateChanged(object sender, int scrollState)
        {
            WelvaFen.Helpers.Logger.i(TAG, "listView_ScrollStateChanged Started");

            if (scrollState == (int)ScrollState.Idle)
            {
                m_MainActivity.IsScrolling = false;
                // These fields are the range UpdateCurrentContactsInThread passes to the helper
                // when it picks which contacts to request.
                m_FirstVisiblePosition = m_ListView.FirstVisiblePosition;
                m_LastVisiblePosition = m_ListView.LastVisiblePosition;

                Adapter_NotifyDataSetChanged();
                UpdateCurrentContacts();
            }
            else if (scrollState == (int)ScrollState.TouchScroll)
            {
                m_MainActivity.IsScrolling = true;

                m_MainActivity.HideSearchKeyboard();
                m_MainActivity.ShowUpdateBar(true);
            }
            else
            {
                m_MainActivity.IsScrolling = true;
            }
            WelvaFen.Helpers.Logger.i(TAG, "listView_ScrollStateChanged Finished");
        }

        #endregion

        #region Get Contacts States Implementations

        /// <summary>
        /// isConnected is not used; the rows are only redrawn so they can reflect the new
        /// connection state.
        /// </summary>
        public override void SetInternet(bool isConnected)
        {
            if (null != m_ContactsListAdapter)
            {
                Adapter_NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Shows the contacts tab tutorial overlay the first time the tab is displayed. The
        /// first-time flag is cleared only after the transaction commits.
        /// </summary>
        private void InitContactListFirstTime()
        {
            WelvaFen.Helpers.Logger.i(TAG, "InitContactListFirstTime Started");
            if (WelvaFen.Logics.ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetIsFirstTimeInContactTab())
            {
                WelvaFen.Helpers.Logger.i(TAG, "InitContactListFirstTime 1");
                // The overlay is made visible before the FragmentManager check, so it stays
                // visible even when the method returns early below.
                m_MainActivity.m_FragmentContactListOverlayFirstTime.Visibility = ViewStates.Visible;

                if (null == m_MainActivity)
                {
                    WelvaFen.Helpers.Logger.i(TAG, "InitContactListFirstTime 1a");
                }
                if (null == m_MainActivity.m_FragmentContactListOverlayFirstTime)
                {
                    WelvaFen.Helpers.Logger.i(TAG, "InitContactListFirstTime 1b");
                }
                WelvaFen.Helpers.Logger.i(TAG, "InitContactListFirstTime 2");
                if (null == FragmentManager)
                {
                    WelvaFen.Helpers.Logger.i(TAG, "InitContactListFirstTime Finished - not ready yet");
                    // Returning here leaves the first-time flag set, so the tutorial is tried
                    // again the next time the tab is displayed.
                    return;
                }

                var fragmentTransaction = FragmentManager.BeginTransaction();

                WelvaFen.Helpers.Logger.i(TAG, "InitContactListFirstTime 3");
                // Reuses the cached tutorial fragment, so the replace always puts the same
                // instance into the overlay frame.
                m_FirstTimeInContactTabFragment = m_FirstTimeInContactTabFragment ?? new ApplictionTutorial.FirstTimeInContactsTabFragment(m_MainActivity);
                WelvaFen.Helpers.Logger.i(TAG, "InitContactListFirstTime 4");
                fragmentTransaction.Replace(Resource.Id.fragment_tutorial_overlay_framelayout, m_FirstTimeInContactTabFragment);
                WelvaFen.Helpers.Logger.i(TAG, "InitContactListFirstTime 5");
                fragmentTransaction.Commit();

                WelvaFen.Helpers.Logger.i(TAG, "InitContactListFirstTime 6");
                WelvaFen.Logics.ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInContactTab(false);
            }
            WelvaFen.Helpers.Logger.i(TAG, "InitContactListFirstTime Finished");
        }

        #endregion

        #region Set _ Get _ Has show times contacted reacords

        public bool GetShowTimesContactedNumbers()
        {
            return m_ShowTimesContactedNumbers;
        }

        /// <summary>
        /// Stores the flag and redraws; this needs an adapter, so it must not be called before
        /// OnActivityCreated.
        /// </summary>
        public void SetShowTimesContactedNumbers(bool showTimesContactedNumbers)
        {
            WelvaFen.Helpers.Logger.i(TAG, "SetShowTimesContactedNumbers Started");
            m_ShowTimesContactedNumbers = showTimesContactedNumbers;

            Adapter_NotifyDataSetChanged();
            WelvaFen.Helpers.Logger.i(TAG, "SetShowTimesContactedNumbers Finished");
        }

        #endregion
        #region Get States Implementation

        /// <summary>
        /// Matches each returned state to a contact in the adapter's list by normalized phone
        /// number, skips contacts that are missing or not marked as in WelvaFen, then updates,
        /// records and saves each match one at a time. Needs a non-null adapter.
        /// </summary>
        public override async Task ParseStatesResponse(BaseResponse<List<State>> result)
        {
            WelvaFen.Helpers.Logger.i(TAG, "ParseStatesResponse Started");

            // The outdated map is rebuilt from this response only, so entries from earlier
            // responses are dropped.
            m_OutdatedContactsInfo.Clear();
            foreach (State welvaFenObject in result.Content)
            {
                var contact = m_ContactsListAdapter.m_ContactsList.FindWelvaFenContactByNormalizedPhone(welvaFenObject.PhoneNumber);

                if (contact == null || false == contact.IsInWelvaFen)
                {
                    continue;
                }

                welvaFenObject.UpdateStateLikeObject(contact);
                m_OutdatedContactsInfo.Add(contact, welvaFenObject);

                await DAL.UpdateWelvafenContactByContactAsync(contact);
            }

            // The redraw and WaitAndUpdate are skipped while scrolling; the idle scroll handler
            // requests fresh states later.
            if (false == m_MainActivity.IsScrolling)
            {
                Adapter_NotifyDataSetChanged();
                await m_OutdatedContactsInfo.WaitAndUpdate();
            }

            // Checked again after the await, because scrolling may have started or stopped while
            // waiting.
            if (false == m_MainActivity.IsScrolling)
            {
                Adapter_NotifyDataSetChanged();
            }

            WelvaFen.Helpers.Logger.i(TAG, "ParseStatesResponse Finished");
        }

        /// <summary>
        /// Case-insensitive substring match over display name, title, company and phonetic name, in
        /// that order; the first field that matches wins. For "ann" and the display name "Joanna",
        /// "JOANNA".Contains("ANN") is true. An empty search string matches any contact with at
        /// least one non-empty field.
        /// </summary>
        private bool FindContact(Contact contact, string searchString)
        {
            if (false == contact.DisplayName.IsNullOrEmpty() && contact.DisplayName.ToUpper().Contains(searchString.ToUpper()))
            {
                return true;
            }

            else if (false == contact.Title.IsNullOrEmpty() && contact.Title.ToUpper().Contains(searchString.ToUpper()))
            {
                return true;
            }

            else if (false == contact.Company.IsNullOrEmpty() && contact.Company.ToUpper().Contains(searchString.ToUpper()))
            {
                return true;
            }

            else if (false == contact.PhoneticName.IsNullOrEmpty() && contact.PhoneticName.ToUpper().Contains(searchString.ToUpper()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// async void, so callers cannot await it. With the Favorites or MostContacted sort, a
        /// state change can move the contact, so the whole search is rebuilt; with any other sort
        /// the single contact is patched in place and the rows are redrawn.
        /// </summary>
        public async override void ContactStateUpdated(State state)
        {
            WelvaFen.Helpers.Logger.i(TAG, "ContactStateUpdated Started");
            if (null == m_ContactsListAdapter || null == m_ContactsListAdapter.m_ContactsList)
            {
                WelvaFen.Helpers.Logger.i(TAG, "ContactStateUpdated Finished - no contacts");
                return;
            }

            if (WelvaFenSharedPreferences.GetContactSortType_ContactsList() == (int)ContactsSortType.Favorites || WelvaFenSharedPreferences.GetContactSortType_ContactsList() == (int)ContactsSortType.MostContacted)
            {
                SearchContacts(m_MainActivity.GetCurrentSearch());
            }
            else
            {
                // A state whose phone number matches no contact in the adapter's current list is
                // ignored.
                var contact = m_ContactsListAdapter.m_ContactsList.FindWelvaFenContactByNormalizedPhone(state.PhoneNumber);

                if (null == contact)
                {
                    WelvaFen.Helpers.Logger.i(TAG, "ContactStateUpdated Finished");
                    return;
                }

                state.SaveToExternalObject(contact);
                // A contact that receives a pushed state is marked as in WelvaFen on cellular,
                // whatever values it held before.
                contact.IsInWelvaFen = true;
                contact.InternetMode = InternetMode.Cellular;
                
                // Removes the contact from the outdated set that ParseStatesResponse filled, so
                // the newer pushed state is not treated as outdated.
                m_OutdatedContactsInfo.Remove(contact);
                
                await DAL.UpdateWelvafenContactByContactAsync(contact);

                // The suggested action is worked out after saving, from the updated fields.
                contact.SetContactSuggestedAction(m_MainActivity);

                Adapter_NotifyDataSetChanged();
            }            
            WelvaFen.Helpers.Logger.i(TAG, "ContactStateUpdated Finished");
        }

        /// <summary>
        /// Same thread dispatch as SearchContacts: the UI thread hands the work to the thread pool,
        /// any other thread runs it inline.
        /// </summary>
        public override void UpdateCurrentContacts(bool forceResend = false)
        {
            WelvaFen.Helpers.Logger.i(TAG, "UpdateCurrentContacts Started");
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                ThreadPool.QueueUserWorkItem(o => this.UpdateCurrentContactsInThread(forceResend));
            }
            else
            {
                UpdateCurrentContactsInThread(forceResend);
            }
            WelvaFen.Helpers.Logger.i(TAG, "UpdateCurrentContacts Finished");
        }

        /// <summary>
        /// Builds a state request for the contacts around the visible range and sends it through
        /// the activity only when the helper reports data to update. forceResend restores the (-1,
        /// -1) position first, so the request is built as if there were no earlier position.
        /// </summary>
        private void UpdateCurrentContactsInThread(bool forceResend = false)
        {
            WelvaFen.Helpers.Logger.i(TAG, "UpdateCurrentContactsInThread Started");
            if (null == m_ContactsListAdapter)
            {
                WelvaFen.Helpers.Logger.i(TAG, "UpdateCurrentContactsInThread Finished - no contacts");
                return;
            }

            if (forceResend)
            {
                m_PreviousListPosition = new WelvaFen.Helpers.ContactsListHelper.ListPostion(-1, -1);
            }

            // m_PreviousListPosition is passed by ref, so the helper can update it for comparison
            // on the next call.
            var contactStateRequestObject = WelvaFen.Helpers.ContactsListHelper.GetContactsAroundMyScrollingLocation(ref m_PreviousListPosition, m_ContactsListAdapter.m_ContactsList, m_FirstVisiblePosition, m_LastVisiblePosition);
            if (null != contactStateRequestObject && contactStateRequestObject.IsContainsDataForUpdate)
            {
                m_MainActivity.GetContactsFullState(contactStateRequestObject, this);
            }

            WelvaFen.Helpers.Logger.i(TAG, "UpdateCurrentContactsInThread Finished");
        }

        /// <summary>
        /// The tutorial check runs even when the fragment is not ready. A forced state request is
        /// sent only after both the view and the contacts exist.
        /// </summary>
        public override void FragmentToBeDisplayed()
        {
            WelvaFen.Helpers.Logger.i(TAG, "FragmentToBeDisplayed Started");
            InitContactListFirstTime();

            if (!m_IsFragmentAlreadyCreated)
            {
                WelvaFen.Helpers.Logger.i(TAG, "FragmentToBeDisplayed Finished - not ready yet");
                return;
            }

            if (!m_IsContactsListAlreadyRead)
            {
                WelvaFen.Helpers.Logger.i(TAG, "FragmentToBeDisplayed Started - not ready yet");
                return;
            }

            UpdateCurrentContacts(true);

            WelvaFen.Helpers.Logger.i(TAG, "FragmentToBeDisplayed Finished");
        }

        /// <summary>
        /// Needs m_ListView, so it must not be called before OnActivityCreated.
        /// </summary>
        public override void ScrollToPosition(int pos)
        {
            m_ListView.SmoothScrollToPosition(pos);
        }
        #endregion

        #region Adapter_ContactRowButtonClickListener Implementation

        /// <summary>
        /// Only the active fragment redraws; the contact and its details are not used here.
        /// </summary>
        public override void UpdateContactDetails(Contact contact, WelvaFen.Logics.Contacts.ContactUpdatedDetails_Base updatedContact, bool activeFragment)
        {
            WelvaFen.Helpers.Logger.i(TAG, "UpdateContactDetails Started");
            if (activeFragment)
            {
                Adapter_NotifyDataSetChanged();
            }
            WelvaFen.Helpers.Logger.i(TAG, "UpdateContactDetails Finished");
        }

        #endregion

        #region TopMenu Related

        public override bool GetShowUserUpdateBottomRow()
        {
            return true;
        }

        /// <summary>
        /// Falls back to the global context when the activity is not set, so the title can be read
        /// before OnActivityCreated.
        /// </summary>
        public override string GetLeftTitleText()
        {
            var context = m_MainActivity != null ? m_MainActivity : Global.s_GlobalContext;

            return context.Resources.GetString(Resource.String.Contacts);
        }

        /// <summary>
        /// Slot 3 shows the empty action bar icon, yet GetRightTitleOperation3ClickListener still
        /// returns a search listener for it.
        /// </summary>
        public override Drawable GetRightTitleOperation3Image()
        {
            var context = m_MainActivity != null ? m_MainActivity : Global.s_GlobalContext;

            return ResourcesUtils.resolveDrawable(context, Resource.Attribute.actionBarIconEmpty);
        }

        public override View.IOnClickListener GetRightTitleOperation3ClickListener()
        {
            return new RightTitleOperationClickListener_Search(m_MainActivity);
        }

        public override Drawable GetRightTitleOperation4Image()
        {
            var context = m_MainActivity != null ? m_MainActivity : Global.s_GlobalContext;

            return ResourcesUtils.resolveDrawable(context, Resource.Attribute.actionBarIconSearch);
        }

        public override View.IOnClickListener GetRightTitleOperation4ClickListener()
        {
            return new RightTitleOperationClickListener_Search(m_MainActivity);
        }

        /// <summary>
        /// The string resource ids double as item ids, and HandlerTopMenuOptions matches on these
        /// same ids; clicks go to the main activity as the listener.
        /// </summary>
        public override bool GetTopMenuOptions(IMenu menu)
        {
            var item = menu.Add(0, Resource.String.sort_contacts, 0, Resource.String.sort_contacts);
            item.SetOnMenuItemClickListener(m_MainActivity);

            item = menu.Add(0, Resource.String.addContact, 0, Resource.String.addContact);
            item.SetOnMenuItemClickListener(m_MainActivity);

            item = menu.Add(0, Resource.String.refresh_contacts, 0, Resource.String.refresh_contacts);
            item.SetOnMenuItemClickListener(m_MainActivity);
            return true;
        }

        public override WelvaFen.Analytics.AnalyticsWindowType GetMainAnalyticsFragmentName()
        {
            return WelvaFen.Analytics.AnalyticsWindowType.Contacts;
        }

        /// <summary>
        /// Returns true for the three items added in GetTopMenuOptions and false for any other
        /// item.
        /// </summary>
        public override bool HandlerTopMenuOptions(IMenuItem item)
        {
            if (item.ItemId == Resource.String.addContact)
            {
                MoreActions.ActionAddNewContact(null, m_MainActivity, WelvaFen.Analytics.AnalyticsWindowType.Contacts);
                return true;
            }
            else if (item.ItemId == Resource.String.refresh_contacts)
            {
                // Shows a progress dialog, starts the manual sync service, and registers a
                // receiver for the sync-finished action that is given the dialog; each tap
                // registers a new receiver.
                var progDialog = new ProgressDialog(m_MainActivity);
                progDialog.SetMessage(m_MainActivity.GetString(Resource.String.refreshing_contacts));
                progDialog.Show();

                var refreshContacts = new Intent(m_MainActivity, typeof(WelvaFen.Logics.Syncronization.SyncContacts_Manually_IntentService));
                m_MainActivity.StartService(refreshContacts);

                var br = new SyncContactsManually_Finished_BroadcastReceiver(m_MainActivity, progDialog);
                IntentFilter filter = new IntentFilter("ManualSyncReceiverAction");
                m_MainActivity.RegisterReceiver(br, filter);

                return true;
            }
            else if (item.ItemId == Resource.String.sort_contacts)
            {
                // The order of these labels must match the numeric values of ContactsSortType,
                // because the stored sort type is used as the checked index and the chosen index
                // is saved back as the sort type.
                string[] items = {
                Application.Context.Resources.GetString(Resource.String.name),
                Application.Context.Resources.GetString(Resource.String.favorites_and_most_contacted),
                Application.Context.Resources.GetString(Resource.String.WelvaFen)
                };

                var defaultCheckedItem = (ContactsSortType)WelvaFenSharedPreferences.GetContactSortType_ContactsList();
                
                AlertDialog.Builder builder = new AlertDialog.Builder(m_MainActivity);
                // Declared before the builder so the click lambda can capture it; it is assigned
                // below before the dialog can be shown or clicked.
                AlertDialog alertDialog = null;

                builder.SetTitle(Application.Context.Resources.GetString(Resource.String.sort_by));
                builder.SetSingleChoiceItems(items, (int)defaultCheckedItem, (object sender, DialogClickEventArgs args) =>
                {
                    var val = args.Which;

                    // Only a real choice saves the sort type, re-runs the current search with it
                    // and closes the dialog.
                    if (val != -1)
                    {
                        WelvaFenSharedPreferences.SetContactsSortType_ContactsList(val);
                        SearchContacts(m_MainActivity.GetCurrentSearch());
                        alertDialog.Dismiss();
                    }
                });

                alertDialog = builder.Create();
                alertDialog.Show();
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// NotifyDataSetChanged has to run on the UI thread, so calls from other threads are posted
        /// there. Needs a non-null adapter.
        /// </summary>
        private void Adapter_NotifyDataSetChanged()
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                m_ContactsListAdapter.NotifyDataSetChanged();
            }
            else
            {
                m_MainActivity.RunOnUiThread(() => m_ContactsListAdapter.NotifyDataSetChanged());
            }
        }

        #endregion

        #region Get Search Amount

        /// <summary>
        /// Reports the size of the full loaded list rather than the filtered count; the base value
        /// is used only when the list is null.
        /// </summary>
        public override int GetSearchAmount()
        {
            if (m_ContactsList != null)
            {
                return m_ContactsList.Count;
            }
            return base.GetSearchAmount();
        }

        #endregion
    }
}
