/*
 * Shows the device's contacts as a sectioned, searchable list inside the main activity and asks
 * for live states of the rows near the scroll position. SetNewContactsList loads the contacts, and
 * SearchContacts filters them off the UI thread, sorts them and splits them into named groups. The
 * groups are then flattened into one row list with null header slots and handed to the adapter on
 * the UI thread. Lifecycle callbacks and the contacts load can arrive in either order, so two
 * flags let whichever comes last start the first search. Scroll-idle events, fragment display and
 * list refreshes call UpdateCurrentContacts. State results come back through ParseStatesResponse
 * and ContactStateUpdated, which change the contacts in place and redraw the list.
 */
namespace WelvaFen.Fragments
{
    using Android.App;
    using Android.Content;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using API;
    using DataObjects.DataBaseObjects;
    using DataObjects.DataEnums.DataBaseEnums;
    using WelvaFen.Analytics;
    using WelvaFen.Fragments.ApplictionTutorial;
    using WelvaFen.Helpers;
    using WelvaFen.Logics;
    using WelvaFen.Logics.ApplicationTutorial;
    using WelvaFen.Logics.Contacts;
    using WelvaFen.Logics.ConnectionsWithContacts;
    using WelvaFen.Resource;
    using WelvaFen.UI;
    using SharedCommuncationObjects;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Fragment for the contacts tab; m_MainActivity, m_FirstVisiblePosition,
    /// m_LastVisiblePosition, m_OutdatedContactsInfo and m_IsFragmentContentAlreadyDisplayed are
    /// not declared here, so they come from BaseFragment and are shared with it.
    /// </summary>
    public class ContactsListFragment : BaseFragment
    {
        private const string TAG = "ContactsListFragment";

        private ListView m_ListView = null;
        private View m_RootView = null;
        private LayoutInflater m_LayoutInflater = null;
        private ContactsListAdapter m_ContactsListAdapter = null;
        /// <summary>
        /// Full, unfiltered result of the last load; searches filter a copy of it, and it starts
        /// empty so count checks work before any load.
        /// </summary>
        private List<Contact> m_ContactsList = new List<Contact>();
        private TextView m_SearchResultEmptyTextView;
        private View m_ListView_HeaderView = null;
        /// <summary>
        /// Set once the list view and adapter exist; SetNewContactsList and
        /// FragmentToBeDisplayed_InThread return early until then.
        /// </summary>
        private bool m_IsFragmentAlreadyCreated = false;
        /// <summary>
        /// Set once contacts were loaded, so OnActivityCreated knows it must run the search that an
        /// early SetNewContactsList skipped.
        /// </summary>
        private bool m_IsContactsListAlreadyRead = false;
        /// <summary>
        /// Range of rows last sent for a state request; (-1, -1) is the same value
        /// UpdateCurrentContactsInThread writes on forceResend to make the next range count as new.
        /// </summary>
        private Helpers.ContactsListHelper.ListPostion m_PreviousListPosition = new Helpers.ContactsListHelper.ListPostion(-1, -1);
        /// <summary>
        /// Cached from shared preferences in OnActivityCreated and changed through
        /// SetShowTimesContactedNumbers.
        /// </summary>
        private bool m_ShowTimesContactedNumbers = false;

        #region Constructors

        /// <summary>
        /// Parameterless constructor, which Android needs to recreate a fragment; it takes the
        /// activity from the global static context instead of a parameter.
        /// </summary>
        public ContactsListFragment() : base()
        {
            Logger.i(TAG, "C'tor 1 Started " + this.GetHashCode());
            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }

        public ContactsListFragment(MainActivity mainActivity) : base(mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Called");
        }

        #endregion

        #region Override

        //See:
        //http://stackoverflow.com/questions/21120602/opening-android-fragment-with-animation-is-glitchy
        //http://developer.android.com/reference/android/app/Fragment.html
        //http://stackoverflow.com/questions/30908221/loading-android-fragments-without-lag
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            Logger.i(TAG, "OnCreateView Started");

            m_LayoutInflater = inflater;
            // attachToRoot is false because the framework adds the returned view to the container
            // itself.
            m_RootView = inflater.Inflate(Resource.Layout.fragment_list, container, false);
            // The header view is only inflated here and is not added to the list in this file.
            m_ListView_HeaderView = inflater.Inflate(Resource.Layout.main_activity_listview_top_padding, container, false);

            Logger.i(TAG, "OnCreateView Finished");

            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started " + this.GetHashCode());

            base.OnActivityCreated(savedInstanceState);

            // Fallback for when the global context was null at construction, so the hosting
            // activity is used.
            if (m_MainActivity == null)
            {
                m_MainActivity = (MainActivity)this.Activity;
            }

            // Reset so the first SetContactsListToAdapter after a (re)creation reports
            // FragmentFinishedLoadingContacts to the activity again.
            m_IsFragmentContentAlreadyDisplayed = false;

            m_ShowTimesContactedNumbers = WelvaFenSharedPreferences.GetShowTimesContactedNumbers();
            m_ContactsListAdapter = new ContactsListAdapter(m_MainActivity, this, m_LayoutInflater);
            // Uses the platform list id, so fragment_list must contain a ListView with that id.
            m_ListView = (ListView)m_RootView.FindViewById(Android.Resource.Id.List);
            m_ListView.FastScrollEnabled = true;
            m_ListView.Adapter = m_ContactsListAdapter;
            // Scroll state drives both the IsScrolling flag that pauses refreshes and the requests
            // for row states.
            m_ListView.ScrollStateChanged += listView_ScrollStateChanged;

            // The empty view starts Gone; once it is set as EmptyView, the ListView itself
            // switches it to visible whenever the adapter has no rows.
            var inverseView = (ViewGroup)m_LayoutInflater.Inflate(Resource.Layout.fragment_list_empty, m_ListView, false);
            inverseView.Visibility = ViewStates.Gone;
            m_ListView.EmptyView = inverseView;

            // The empty view must be in the view hierarchy to be drawn, so it is added next to the
            // list in the list's parent.
            var parentView = (ViewGroup)m_ListView.Parent;
            parentView.AddView(inverseView);
            ImageView emptyListImageView = inverseView.FindViewById<ImageView>(Resource.Id.empty_list_imageview);
            emptyListImageView.Visibility = ViewStates.Visible;
            m_SearchResultEmptyTextView = inverseView.FindViewById<TextView>(Resource.Id.empty_list_textview);
            m_SearchResultEmptyTextView.Visibility = ViewStates.Visible;

            m_IsFragmentAlreadyCreated = true;

            //This is a case for: the initial search request, arrived before.
            if (m_IsContactsListAlreadyRead)
            {
                this.SearchContacts("");
            }

            Logger.i(TAG, "OnActivityCreated Finished");
        }

        public override void OnResume()
        {
            Logger.i(TAG, "OnResume Started " + this.GetHashCode());

            // Scrolling may have been cut off by leaving the screen; clearing the flag lets
            // adapter refreshes run again.
            m_IsFragmentAlreadyCreated = true;
            m_MainActivity.IsScrolling = false;

            base.OnResume();
            //This is done too make sure that the update button will be displayed if needed (only if needed)
            this.listView_ScrollStateChanged(null, 0);

            Logger.i(TAG, "OnResume Finished");
        }

        public override void OnPause()
        {
            Logger.i(TAG, "OnPause Started");

            // Row animations are stopped while the fragment is not shown.
            GlobalUI.Resources.s_ContactsListRow.StopAnimations();
            base.OnPause();

            Logger.i(TAG, "OnPause Finished");
        }

        private void GoToTopOfList()
        {
            Logger.i(TAG, "GoToTopOfList Started");

            m_ListView.ClearFocus();
            // SetSelection jumps straight to row 0, unlike the smooth scroll in ScrollToPosition.
            m_ListView.SetSelection(0);

            Logger.i(TAG, "GoToTopOfList Finished");
        }

        public override void SetNewContactsList()
        {
            Logger.i(TAG, "SetNewContactsList Started " + this.GetHashCode());

            // Replaces the whole list; the flag is set before the created check so
            // OnActivityCreated can start the search later if needed.
            m_ContactsList = WelvaFen.Logics.Contacts.ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);
            m_IsContactsListAlreadyRead = true;

            if (!m_IsFragmentAlreadyCreated)
            {
                Logger.i(TAG, "SetNewContactsList Finished - fragment is not created yet");
                return; //Check again //because we arrived too early //See: OnActivityCreated
            }

            // Reapplies whatever is currently typed, so new data respects the active filter.
            SearchContacts(m_MainActivity.GetCurrentSearch());

            Logger.i(TAG, "SetNewContactsList Finished");
        }

        public override void SearchContacts(string searchText)
        {
            Logger.i(TAG, "SearchContact Started " + this.GetHashCode());

            if (m_MainActivity == null)
            {
                Logger.i(TAG, "SearchContacts Finished - no main activity");
                return;
            }

            // The adapter is created in OnActivityCreated; before that there is nothing to fill.
            if (m_ContactsListAdapter == null)
            {
                Logger.i(TAG, "SearchContacts Finished - adapter yet not ready");
                return;
            }

            // On the UI thread, filtering and sorting are moved to the thread pool; on any other
            // thread they run inline, so SearchContactsInThread never runs on the UI thread from
            // here.
            if (Android.OS.Looper.MyLooper() == Android.OS.Looper.MainLooper)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback((o) => this.SearchContactsInThread(searchText)));
            }
            else
            {
                SearchContactsInThread(searchText);
            }

            Logger.i(TAG, "SearchContact Finished");
        }

        private void SearchContactsInThread(string searchText)
        {
            Logger.i(TAG, "SearchContactsInThread Started" + searchText);

            // No contacts loaded: a null list makes the sort step show a count of 0 and give the
            // adapter an empty dictionary.
            if (m_ContactsList.Count == 0)
            {
                Logger.i(TAG, "SearchContactsInThread Finished - no contacts" + searchText);
                SortAndSetContactsListToAdapter(null, searchText);
                return;
            }

            #region Search From WelvaFen Home

            // Three cases: typed text filters the list; otherwise text handed over from the home
            // screen filters it once; otherwise the full list is shown.
            if (searchText.Length > 0)
            {
                Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.ContactListFragment, AnalyticsActionType.Contact_ShortPress_Search);

                m_MainActivity.searchText = searchText;

                // FindAll keeps the original order; FindContact does the case-insensitive match.
                List<Contact> stateContactsAfterSearch = m_ContactsList.FindAll(s => FindContact(s, searchText));

                if (stateContactsAfterSearch.Count == 0)
                {
                    // The empty view's message is only rewritten when nothing matches; the view
                    // change is posted to the UI thread because this runs on a pool thread.
                    var textToDisplay = m_MainActivity.Resources.GetString(Resource.String.SearchEmptyNoResults) + " \"" + searchText + "\"." + System.Environment.NewLine + m_MainActivity.Resources.GetString(Resource.String.SearchEmptyTryAgain);
                    m_MainActivity.RunOnUiThread(() => { m_SearchResultEmptyTextView.Text = textToDisplay; });
                }

                SortAndSetContactsListToAdapter(stateContactsAfterSearch, searchText);
            }
            else if (!m_MainActivity.m_SearchFromWelvaFenToContactsText.IsNullOrEmpty())
            {
                Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.ContactListFragment, AnalyticsActionType.Contact_ShortPress_Search);

                var searchString = m_MainActivity.m_SearchFromWelvaFenToContactsText;
                m_MainActivity.searchText = searchString;

                List<Contact> stateContactsAfterSearch = m_ContactsList.FindAll(s => FindContact(s, searchString));

                if (stateContactsAfterSearch.Count == 0)
                {
                    var textToDisplay = m_MainActivity.Resources.GetString(Resource.String.SearchEmptyNoResults) + " \"" + searchString + "\"." + System.Environment.NewLine + m_MainActivity.Resources.GetString(Resource.String.SearchEmptyTryAgain);
                    m_MainActivity.RunOnUiThread(() => { m_SearchResultEmptyTextView.Text = textToDisplay; });
                }

                SortAndSetContactsListToAdapter(stateContactsAfterSearch, searchText);

                // Cleared so the handed-over text is applied only once and a later empty search
                // shows the full list.
                m_MainActivity.m_SearchFromWelvaFenToContactsText = string.Empty; //Clear the text after the search was applied.
            }
            else
            {
                m_MainActivity.searchText = string.Empty;
                // No filter, so the whole loaded list goes to sorting and grouping.
                SortAndSetContactsListToAdapter(m_ContactsList, searchText);
            }

            #endregion

            Logger.i(TAG, "SearchContactsInThread Finished" + searchText);
        }

        public override int GetContactListCountForThisFragment()
        {
            // Count of the full loaded list, not of the filtered rows.
            return m_ContactsList.Count;
        }

        #endregion

        #region Contacts List Methods

        private void SortAndSetContactsListToAdapter(List<Contact> contactsListToSetToAdapter, string searchText)
        {
            Logger.i(TAG, "SortAndSetContactsListToAdapter Started");

            // The result count is posted to the UI before sorting, so it shows the number of
            // matches, with 0 for null or empty.
            m_MainActivity.RunOnUiThread(() =>
            {
                m_MainActivity.SetSearchAmountText(contactsListToSetToAdapter.IsNullOrEmpty() ? 0 : contactsListToSetToAdapter.Count);
            });

            if (contactsListToSetToAdapter.IsNullOrEmpty())
            {
                // Empty input clears the adapter by passing an empty dictionary.
                SetContactsListToAdapter(new Dictionary<string, List<Contact>>(), m_MainActivity.searchText);
                Logger.i(TAG, "SortAndSetContactsListToAdapter Finished - no contacts to display");
                return;
            }

            // The sort type stored in preferences controls both the sort and the grouping into
            // headed sections.
            var contactSortType = (ContactsSortType)WelvaFenSharedPreferences.GetContactSortType_ContactsList();
                contactsListToSetToAdapter = SortContactsLogics.SortContactsByType(m_MainActivity, contactSortType, contactsListToSetToAdapter, 20);
                var contactsDictionary = SplitContactsIntoGroups.SplitContactsIntoGroupsByType(m_MainActivity, contactSortType, contactsListToSetToAdapter);
                SetContactsListToAdapter(contactsDictionary, searchText);    
            

            Logger.i(TAG, "SortAndSetContactsListToAdapter Finished");
        }

        private void SetContactsListToAdapter(Dictionary<string, List<Contact>> contactsDictionary, string searchText)
        {
            Logger.i(TAG, "SetContactsListToAdapter Started " + searchText + " , " + contactsDictionary.Count);

            //This happen with quick typing.
            if (m_MainActivity.m_SearchEditText.Text != searchText)
            {
                Logger.i(TAG, "SetContactsListToAdapter Finished - quick typing" + searchText + " , " + contactsDictionary.Count);
                return;
            }

            // Guards the case where the adapter was never created.
            if (m_ContactsListAdapter == null)
            {
                //This happens with welvafen view
                Logger.i(TAG, "SetContactsListToAdapter Finished - no adapter" + searchText + " , " + contactsDictionary.Count);
                return;
            }

            // Flattens the groups into rows with a null slot per header, e.g.
            // {"A":[a1,a2],"B":[b1]} gives [null,a1,a2,null,b1] and headers {0:"A",3:"B"}; 3 comes
            // from 0 + 2 contacts + 1 header row.
            var contactsList = new List<Contact>();
            var headersDictionary = new Dictionary<int, string>();
            //Prepare the lists for the adapter
            if (!contactsDictionary.IsNullOrEmpty())
            {
                int itemsCounterIndex = 0;
                foreach (var pair in contactsDictionary)
                {
                    headersDictionary.Add(itemsCounterIndex, pair.Key);
                    contactsList.Add(null);
                    contactsList.AddRange(pair.Value);
                    itemsCounterIndex += pair.Value.Count + 1;
                }
            }

            // The data is always swapped, but while the user scrolls the redraw and state request
            // are skipped; the next idle scroll event does both.
            m_MainActivity.RunOnUiThread(() =>
                                         {
                                             m_ContactsListAdapter.SetContactsListDictionary(contactsList, headersDictionary);
                                             
                                             if (!m_MainActivity.IsScrolling)
                                             {
                                                 Adapter_NotifyDataSetChanged();
                                                 this.UpdateCurrentContacts(true);
                                             }
                                         });

            // Only the first delivery after creation tells the activity that this fragment
            // finished loading.
            if(!m_IsFragmentContentAlreadyDisplayed)
            {
                m_IsFragmentContentAlreadyDisplayed = true;
                m_MainActivity.FragmentFinishedLoadingContacts(this);
            }

            Logger.i(TAG, "SetContactsListToAdapter Finished" + searchText + " , " + contactsDictionary.Count);
        }

        #endregion

        #region On Scroll Handling

        /// <summary>
        /// Event overload that forwards the raw scroll state to the int overload, which OnResume
        /// also calls directly.
        /// </summary>
        public void listView_ScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            listView_ScrollStateChanged(sender, (int)e.ScrollState);
        }

        public void listView_ScrollStateChanged(object sender, int scrollState)
        {
            Logger.i(TAG, "listView_ScrollStateChanged Started");

            switch (scrollState)
            {
                // Idle: saves the visible range that UpdateCurrentContactsInThread uses, redraws
                // and asks for states of those rows.
                case (int)Android.Widget.ScrollState.Idle:
                    {
                        m_MainActivity.IsScrolling = false;
                        //Saving first visible position for resume:
                        this.m_FirstVisiblePosition = m_ListView.FirstVisiblePosition;
                        this.m_LastVisiblePosition = m_ListView.LastVisiblePosition;
                        this.Adapter_NotifyDataSetChanged();
                        this.UpdateCurrentContacts();
                    }
                    break;

                case (int)Android.Widget.ScrollState.TouchScroll:
                    {
                        // A touch scroll hides the search keyboard and shows the update bar, and
                        // marks scrolling so list refreshes wait.
                        m_MainActivity.IsScrolling = true;
                        m_MainActivity.HideSearchKeyboard();
                        m_MainActivity.ShowUpdateBar(true, false);
                    }
                    break;

                default:
                    {
                        //for too fast scrolling, I don't want to update
                        m_MainActivity.IsScrolling = true;
                    }
                    break;
            }

            Logger.i(TAG, "listView_ScrollStateChanged Finished");
        }

        #endregion

        #region On Update From Base

        public override void SetInternet(bool isConnected)
        {
            // The base records the connection state, and the rows are then redrawn if the adapter
            // already exists.
            base.SetInternet(isConnected);

            if (m_ContactsListAdapter != null)
            {
                Adapter_NotifyDataSetChanged();
            }
        }

        #endregion

        #region First Time Tutorial

        private void DisplayFirstTimeTutorial_IfNeeded_InThread()
        {
            Logger.i(TAG, "DisplayFirstTimeTutorial_IfNeeded_InThread Started");

            // The tutorial is shown once: the first-time flag is cleared after the fragment
            // display is posted to the UI thread.
            if (ApplicationTutorialLogics.GetInstance(m_MainActivity).GetIsFirstTimeInContactTab())
            {
                Logger.i(TAG, "DisplayFirstTimeTutorial_IfNeeded_InThread 1");

                if (m_MainActivity == null)
                {
                    Logger.i(TAG, "DisplayFirstTimeTutorial_IfNeeded_InThread Finished - no main activity");
                    return;
                }

                Logger.i(TAG, "DisplayFirstTimeTutorial_IfNeeded_InThread 2");

                m_MainActivity.RunOnUiThread(() =>
                {
                    var newFragment = new FirstTimeInContactsTabFragment(m_MainActivity);
                    m_MainActivity.DisplayFirstTimeDisplayFragment(newFragment);
                });

                ApplicationTutorialLogics.GetInstance(m_MainActivity).SetIsFirstTimeInContactTab(false);
            }

            Logger.i(TAG, "DisplayFirstTimeTutorial_IfNeeded_InThread Finished");
        }

        #endregion

        #region Show Times Contacted Numbers

        public bool GetShowTimesContactedNumbers()
        {
            return m_ShowTimesContactedNumbers;
        }

        public void SetShowTimesContactedNumbers(bool showTimesContactedNumbers)
        {
            Logger.i(TAG, "SetShowTimesContactedNumbers Started");

            // Rows are redrawn so the adapter picks up the new setting.
            m_ShowTimesContactedNumbers = showTimesContactedNumbers;
            this.Adapter_NotifyDataSetChanged();

            Logger.i(TAG, "SetShowTimesContactedNumbers Finished");
        }

        #endregion

        #region Get States

        public override async Task ParseStatesResponse(List<State> result)
        {
            Logger.i(TAG, "ParseStatesResponse Started");

            // The outdated map is rebuilt from scratch for each response.
            m_OutdatedContactsInfo.Clear();

            foreach (var state in result)
            {
                // The lookup runs on the adapter's current rows, so one phone number can match
                // several contacts or none.
                var allStates = m_ContactsListAdapter.m_ContactsList.FindWelvaFenContactByNormalizedPhone(state.PhoneNumber);
                foreach (var contact in allStates)
                {
                    //This is how we know which number is the state for:
                    if (contact != null)
                    {
                        // Only contacts already marked as in WelvaFen take the state; they are
                        // recorded as outdated and saved.
                        if (contact.IsInWelvaFen)
                        {
                            Helpers.ContactsListHelper.UpdateStateLikeObjectFromState(state, contact);

                            m_OutdatedContactsInfo.Add(contact, state);

                            await WelvaFen.Logics.Contacts.ContactsLogics.GetInstance().UpdateWelvafenContactFromContactAsync(contact);
                        }
                    }
                }
            }

            // Checked twice because the user may start scrolling while WaitAndUpdate is awaited;
            // the second redraw is then skipped too.
            if (!m_MainActivity.IsScrolling)
            {
                Adapter_NotifyDataSetChanged();
                await m_OutdatedContactsInfo.WaitAndUpdate();
            }

            if (!m_MainActivity.IsScrolling)
            {
                Adapter_NotifyDataSetChanged();
            }

            Logger.i(TAG, "ParseStatesResponse Finished");
        }

        /// <summary>
        /// Case-insensitive substring match over four fields, where empty fields are skipped, e.g.
        /// "an" matches the DisplayName "Dana"; ToUpper uses the current culture.
        /// </summary>
        private bool FindContact(Contact contact, string searchString)
        {
            //Searching in 4 ways:
            //Display name (the default android name) 
            if (!string.IsNullOrEmpty(contact.DisplayName) && contact.DisplayName.ToUpper().Contains(searchString.ToUpper()))
            {
                return true;
            }

            //or title
            if (!string.IsNullOrEmpty(contact.Title) && contact.Title.ToUpper().Contains(searchString.ToUpper()))
            {
                return true;
            }

            //or company
            if (!string.IsNullOrEmpty(contact.Company) && contact.Company.ToUpper().Contains(searchString.ToUpper()))
            {
                return true;
            }

            //or Phonetic name
            if (!string.IsNullOrEmpty(contact.PhoneticName) && contact.PhoneticName.ToUpper().Contains(searchString.ToUpper()))
            {
                return true;
            }

            //Not Found:
            return false;
        }

        #region State Updated

        //Even if the contact isn't "In welvafen"
        public override async void ContactStateUpdated(State state)
        {
            Logger.i(TAG, "ContactStateUpdated Started");

            // Nothing to update before the adapter has a row list.
            if (m_ContactsListAdapter == null || m_ContactsListAdapter.m_ContactsList == null)
            {
                Logger.i(TAG, "ContactStateUpdated Finished - no contacts");
                return;
            }

            // With these two sort types a state change can move a contact to another position or
            // group, so the whole search is run again instead of updating in place.
            if (WelvaFenSharedPreferences.GetContactSortType_ContactsList() == (int)ContactsSortType.Favorites_And_MostContacted ||
                WelvaFenSharedPreferences.GetContactSortType_ContactsList() == (int)ContactsSortType.State)
            {
                this.SearchContacts(m_MainActivity.GetCurrentSearch());
                Logger.i(TAG, "ContactStateUpdated Finished");
                return;
            }

            // For other sort types the matching rows are updated in place.
            var allContacts = m_ContactsListAdapter.m_ContactsList.FindWelvaFenContactByNormalizedPhone(state.PhoneNumber);

            foreach (var contact in allContacts)
            {
                if (contact != null)
                {
                    // Copies the state onto the contact and sets it to state-only internet mode;
                    // removing it from the outdated map stops tracking it as outdated.
                    state.SaveToExternalObject(contact);
                    //This is how we know which number is the state for:
                    contact.IsInWelvaFen = true;
                    contact.InternetMode = InternetMode.OnlyState;

                    m_OutdatedContactsInfo.Remove(contact);

                    //Be Aware - This comes before saving to Data Base, because on Resume, we read from DB again.
                    await WelvaFen.Logics.Contacts.ContactsLogics.GetInstance().UpdateWelvafenContactFromContactAsync(contact);

                    AndroidHelpers.SetContactSuggestedAction(contact, m_MainActivity);

                    // Each updated contact triggers its own redraw, posted to the UI thread when
                    // needed.
                    Adapter_NotifyDataSetChanged();
                }
            }

            Logger.i(TAG, "ContactStateUpdated Finished");
        }

        #endregion

        #region Send Contacts in Range

        /// <summary>
        /// Updates the current contacts in the screen
        /// </summary>
        /// <param name="forceResend">Force resend the current contacts regardless they were sent recently</param>
        public override void UpdateCurrentContacts(bool forceResend = false)
        {
            Logger.i(TAG, "UpdateCurrentContacts Started");

            // Same thread rule as SearchContacts: the request work is moved off the UI thread.
            if (Android.OS.Looper.MyLooper() == Android.OS.Looper.MainLooper)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback((o) => this.UpdateCurrentContactsInThread(forceResend)));
            }
            else
            {
                UpdateCurrentContactsInThread(forceResend);
            }

            Logger.i(TAG, "UpdateCurrentContacts Finished");
        }

        private void UpdateCurrentContactsInThread(bool forceResend = false)
        {
            Logger.i(TAG, "UpdateCurrentContactsInThread Started");

            if (m_ContactsListAdapter == null)
            {
                Logger.i(TAG, "UpdateCurrentContactsInThread Finished - no contacts");
                return;
            }

            if (forceResend)
            {
                // forceResend resets the last position to (-1, -1) so the visible range is treated
                // as new even if it was just sent.
                m_PreviousListPosition = new Helpers.ContactsListHelper.ListPostion(-1, -1);
            }

            // The helper gets the previous position by ref and updates it; a null result or one
            // without update data sends nothing.
            var requestContactsStats = Helpers.ContactsListHelper.GetContactsAroundMyScrollingLocation(ref m_PreviousListPosition, m_ContactsListAdapter.m_ContactsList, m_FirstVisiblePosition, m_LastVisiblePosition);
            if (requestContactsStats != null && requestContactsStats.IsContainsDataForUpdate)
            {
                // The request goes through the activity, with this fragment passed along with it.
                m_MainActivity.GetContactsFullState(requestContactsStats, this);
            }

            Logger.i(TAG, "UpdateCurrentContactsInThread Finished");
        }

        #endregion

        #region To Be Displayed

        public override void FragmentToBeDisplayed_InThread()
        {
            Logger.i(TAG, "FragmentToBeDisplayed_InThread Started");
            // The tutorial check runs before the readiness checks, so it can appear even when the
            // list is not ready yet.
            DisplayFirstTimeTutorial_IfNeeded_InThread();

            if (!m_IsFragmentAlreadyCreated)
            {
                Logger.i(TAG, "FragmentToBeDisplayed_InThread Finished - not ready yet");
                return; //Check again //because we arrived too early //See: OnActivityCreated
            }

            if (!m_IsContactsListAlreadyRead)
            {
                Logger.i(TAG, "FragmentToBeDisplayed_InThread Started - not ready yet");
                return; //Check again //because we arrived too early 
            }

            // Both the views and the contacts exist, so states for the visible rows are requested
            // even if that range was sent before.
            this.UpdateCurrentContacts(true);
            Logger.i(TAG, "FragmentToBeDisplayed_InThread Finished");
        }

        #endregion

        #endregion

        #region Scroll To Position

        public override void ScrollToPosition(int pos)
        {
            // Animated scroll, unlike the jump in GoToTopOfList.
            m_ListView.SmoothScrollToPosition(pos);
        }

        #endregion

        #region Update Contact Details

        public override void UpdateContactDetails(Contact contact, ContactUpdatedDetails_Base updatedContact, bool activeFragment)
        {
            Logger.i(TAG, "UpdateContactDetails Started");

            // Only the active fragment redraws for a contact change.
            if (activeFragment)
            {
                this.Adapter_NotifyDataSetChanged();
            }

            Logger.i(TAG, "UpdateContactDetails Finished");
        }

        #endregion

        #region Override - UI

        public override bool GetShowUserUpdateBottomRow()
        {
            return true;
        }

        public override string GetLeftTitleText()
        {
            return m_MainActivity.Resources.GetString(Resource.String.Contacts);
        }

        public override Drawable GetRightTitleOperation3Image()
        {
            // Operation slot 3 gets the empty icon attribute, while both slots 3 and 4 get the
            // search click listener.
            return ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconEmpty);
        }

        public override View.IOnClickListener GetRightTitleOperation3ClickListener()
        {
            return new RightTitleOperationClickListener_Search(m_MainActivity);
        }

        public override Drawable GetRightTitleOperation4Image()
        {
            return ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconSearch);
        }

        public override View.IOnClickListener GetRightTitleOperation4ClickListener()
        {
            return new RightTitleOperationClickListener_Search(m_MainActivity);
        }

        public override bool GetTopMenuOptions(IMenu menu)
        {
            // The string resource id doubles as the menu item id, which HandlerTopMenuOptions
            // matches; the activity is set as the click listener.
            menu.Add(0, Resource.String.sort_contacts, 0, Resource.String.sort_contacts).SetOnMenuItemClickListener(m_MainActivity);

            return true;
        }

        /// <summary>
        /// Sorting
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override bool HandlerTopMenuOptions(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.String.sort_contacts:
                    {
                        // The index of each label is used both as the checked item and as the
                        // stored sort value, so this order must match the ContactsSortType values.
                        var array = new String[3];
                        array[0] = Application.Context.Resources.GetString(Resource.String.name);
                        array[1] = Application.Context.Resources.GetString(Resource.String.favorites_and_most_contacted);
                        array[2] = Application.Context.Resources.GetString(Resource.String.WelvaFen);

                        var sortType = (ContactsSortType)WelvaFenSharedPreferences.GetContactSortType_ContactsList();

                        

                        AlertDialog.Builder builder = new AlertDialog.Builder(m_MainActivity);
                        // Declared before the callback so the callback can dismiss the dialog; it
                        // is assigned at Create, which runs before the dialog can be clicked.
                        AlertDialog alertDialog = null;

                        builder.SetTitle(Application.Context.Resources.GetString(Resource.String.sort_by));
                        builder.SetSingleChoiceItems(array, (int)sortType, delegate (object sender, DialogClickEventArgs args)
                        {
                            int which = args.Which;

                            // A Which of -1 is ignored and leaves the dialog open.
                            if (which == -1)
                                return;

                            // Stores the new sort type, then reruns the current search so the list
                            // is sorted and grouped again.
                            WelvaFenSharedPreferences.SetContactsSortType_ContactsList(which);
                            this.SearchContacts(m_MainActivity.GetCurrentSearch());

                            alertDialog.Dismiss();
                        });

                        alertDialog = builder.Create();
                        alertDialog.Show();

                        return true;
                    }
            }

            return false;
        }

        #endregion

        #region Analytics

        public override AnalyticsWindowType GetMainAnalyticsFragmentName()
        {
            return AnalyticsWindowType.ContactListFragment;
        }

        #endregion

        #region Invokers

        private void Adapter_NotifyDataSetChanged()
        {
            // NotifyDataSetChanged must run on the UI thread: it is called directly there and
            // posted from any other thread.
            if (Android.OS.Looper.MyLooper() == Android.OS.Looper.MainLooper)
            {
                m_ContactsListAdapter.NotifyDataSetChanged();
            }
            else
            {
                m_MainActivity.RunOnUiThread(() => { m_ContactsListAdapter.NotifyDataSetChanged(); });
            }
        }

        #endregion

        #region Search Amount

        public override int GetSearchAmount()
        {
            // Returns the size of the full loaded list and falls back to the base only when that
            // list is null.
            if (m_ContactsList != null)
            {
                return m_ContactsList.Count;
            }

            return base.GetSearchAmount();
        }

        #endregion
    }
}
