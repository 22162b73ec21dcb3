/*
 * Shows the device's recent calls merged with crunch entries in one list, newest first, and keeps
 * each row's contact state up to date. The list is filled only after two things have happened:
 * OnActivityCreated has built the list and adapter, and SetNewContactsList has read the device
 * contacts. Then DisplayRecentCalls moves the work off the UI thread. DisplayRecentCallsInThread
 * reads a page of calls, fills in details from matching contacts and merges in crunches. It groups
 * the entries and passes them to the adapter on the UI thread. When scrolling stops, the visible
 * rows' contacts are sent for a state request, and ParseStatesResponse and ContactStateUpdated
 * write the replies back into the adapter's entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using DataObjects.DataBaseObjects;
using WelvaFen.Analytics;
using WelvaFen.Fragments.ApplictionTutorial;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.ApplicationTutorial;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.Contacts;
using WelvaFen.UI.ObservableScrollView;
using Shared;
using SharedCommuncationObjects;
using SharedCommuncationObjects.ExternalClassInterfaces;
using Mindscape.Raygun4Net;
using Logger = WelvaFen.Helpers.Logger;

namespace WelvaFen.Fragments
{
    // ReSharper disable once InconsistentNaming
    public class RecentsListFragment : BaseFragment
    {
        // ReSharper disable once InconsistentNaming
        private const  string                          TAG = "RecentsListFragment";
        /// <summary>
        /// Static so that ScrollToPosition can reach the list without an instance; each
        /// OnActivityCreated overwrites it with that fragment's list.
        /// </summary>
        private static ObservableListView             m_ListView;
        private        View                           m_RootView;
        private        LayoutInflater                 m_LayoutInflater;
        private        RecentsListAdapter             m_RecentsListAdapter;
        /// <summary>
        /// Recent-call contacts gathered so far. A full reload replaces this list and the load-more
        /// footer appends the next page to it.
        /// </summary>
        private        List<Contact>                  m_RecentContactsList        = new List<Contact>();
        /// <summary>
        /// Device contacts from ContactsLogics. It stays null until SetNewContactsList runs, and
        /// ConnectRecentCallsToContacts, the crunch lookup and ParseStatesResponse all search it.
        /// </summary>
        private        List<Contact>                  m_ContactsList;
        /// <summary>
        /// Passed by reference to GetLatestPhoneCalls on every fetch, so whatever value that call
        /// leaves here carries over into the next fetch, whether it is a reload or a load-more.
        /// </summary>
        private        long                           _recentCallsLastRecordDate;
        private        ViewGroup                      m_MainActivityFullLinearLayout;
        private        View                           m_ListView_HeaderView;
        /// <summary>
        /// Set once the list and adapter exist. SetNewContactsList and FragmentToBeDisplayed skip
        /// displaying until this flag and m_IsContactsListAlreadyRead are both true.
        /// </summary>
        private        bool                           m_IsFragmentAlreadyCreated;
        private        bool                           m_IsContactsListAlreadyRead;
        private        List<CommunicationWithContact_Crunch> m_AllCrunches = new List<CommunicationWithContact_Crunch>();

        private FirstTimeInRecentsTabFragment          m_FirstTimeInRecentTabFragment;
        /// <summary>
        /// Last position handed to GetContactsAroundMyScrollingLocation; (-1, -1) means no previous
        /// position, and forceResend resets it to that.
        /// </summary>
        private ContactsListHelper.ListPostion         m_PreviousListPosition = new ContactsListHelper.ListPostion(-1, -1);

        /// <summary>
        /// Cache from raw phone number to device contact id, filled by GetUserId under lock(this).
        /// Lookups that find no contact return -1 and are not cached, so such numbers query the
        /// content resolver every time.
        /// </summary>
        private readonly Dictionary<string, int> _phoneNumberContactIdsDictionary = new Dictionary<string, int>();

        public RecentsListFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");

            // If Global.s_GlobalContext is some other kind of context this cast throws; if it is
            // null, m_MainActivity stays null until OnActivityCreated falls back to Activity. This
            // constructor leaves m_MainActivityFullLinearLayout null.
            m_MainActivity = (MainActivity) Global.s_GlobalContext;

            Logger.i(TAG, "C'tor 1 Finished");
        }

        public RecentsListFragment(MainActivity mainActivity, ViewGroup mainActivityFullLinearLayout) : base(mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");

            m_MainActivityFullLinearLayout = mainActivityFullLinearLayout;

            Logger.i(TAG, "C'tor 2 Finished");
        }

        #region Fragment events

        /// <summary>
        /// Inflates with attachToRoot false so the framework attaches the returned root itself. The
        /// list, adapter and empty view are wired in OnActivityCreated, because they need
        /// m_MainActivity and the adapter.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);

            Analytics_Fragments_Base.TrackScreen(AnalyticsWindowType.Recents);

            m_LayoutInflater = inflater;
            m_RootView       = inflater.Inflate(Resource.Layout.fragment_list, container, false);

            m_ListView_HeaderView = inflater.Inflate(Resource.Layout.main_activity_listview_top_padding, container, false);
            
            Logger.i(TAG, "OnCreateView Finished");

            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");

            base.OnActivityCreated(savedInstanceState);

            // Falls back to the hosting activity when no constructor supplied one.
            if (m_MainActivity == null)
            {
                m_MainActivity = (MainActivity) Activity;
            }

            // Cleared so that the next SetContactsListToAdapter calls
            // MainActivity.FragmentFinishedLoadingContacts again for this fragment.
            m_IsFragmentContentAlreadyDisplayed = false;

            m_RecentsListAdapter = new RecentsListAdapter(m_MainActivity, this, m_LayoutInflater);

            // The fragment_list layout must contain an ObservableListView with the framework list
            // id; otherwise FindViewById returns null and the next line throws.
            m_ListView = m_RootView.FindViewById<ObservableListView>(global::Android.Resource.Id.List);
            m_ListView.FastScrollEnabled = true;
            m_ListView.Adapter = m_RecentsListAdapter;
            // When scrolling stops, this handler records the visible range and asks for fresh
            // states of those rows.
            m_ListView.ScrollStateChanged += listView_ScrollStateChanged;

            // Inflated against the list only for its layout parameters and not attached. It is
            // then added to the list's parent, so the ListView can switch it on while the adapter
            // is empty.
            var emptyView = (ViewGroup) m_LayoutInflater.Inflate(Resource.Layout.fragment_list_empty, m_ListView, false);
            emptyView.Visibility = ViewStates.Gone;
            m_ListView.EmptyView = emptyView;

            ((ViewGroup) m_ListView.Parent).AddView(emptyView);

            var emptyView_ImageView = emptyView.FindViewById<ImageView>(Resource.Id.empty_list_imageview);
            emptyView_ImageView.Visibility = ViewStates.Gone;
            var emptyView_TextView = emptyView.FindViewById<TextView>(Resource.Id.empty_list_textview);
            emptyView_TextView.Visibility = ViewStates.Visible;
            emptyView_TextView.Text = m_MainActivity.GetString(Resource.String.no_recent_calls_yet);

            var loadMoreBottomViewGroup = (ViewGroup) m_LayoutInflater.Inflate(Resource.Layout.fragment_recents_list_row_load_more, m_ListView, false);
            // The footer is not selectable and carries no data. Clicking it fetches the next page
            // of calls without clearing the current list.
            m_ListView.AddFooterView(loadMoreBottomViewGroup, null, false);
            loadMoreBottomViewGroup.Click += loadMoreBottomViewGroup_Click;

            // Scroll callbacks and touch interception are set up only when the activity implements
            // the callbacks. The interception target is null when the parameterless constructor
            // was used.
            if (m_MainActivity is ObservableScrollViewCallbacks)
            {
                const int top = 0;
                ScrollUtils.addOnGlobalLayoutListener(m_ListView, new ObservableScrollRunnable(m_ListView, top));

                m_ListView.setTouchInterceptionViewGroup(m_MainActivityFullLinearLayout);
                m_ListView.setScrollViewCallbacks((ObservableScrollViewCallbacks) m_MainActivity);
            }

            // Marks the view side as ready. OnResume sets the flag again, and SetNewContactsList
            // and FragmentToBeDisplayed check it.
            m_IsFragmentAlreadyCreated = true;

            Logger.i(TAG, "OnActivityCreated Finished");
        }

        public override void OnResume()
        {
            Logger.i(TAG, "OnResume Started");

            m_IsFragmentAlreadyCreated = true;
            // A full reload happens only once contacts are loaded, because
            // ConnectRecentCallsToContacts searches m_ContactsList.
            if (m_IsContactsListAlreadyRead)
            {
                DisplayRecentCalls(getListFromTheBegining: true);
            }

            // Calls the adapter directly here, so this depends on OnActivityCreated having created
            // it.
            Adapter_NotifyDataSetChanged();

            // make sure that handler is off
            m_MainActivity.IsScrolling = false;

            StopWatchSnap.Instance.WriteToLog("Recents");

            base.OnResume();

            // Zero equals ScrollState.Idle, so this runs the idle branch as if a scroll had just
            // ended: it records the visible positions and queues a state request for them.
            listView_ScrollStateChanged(null, 0);

            Logger.i(TAG, "OnResume Finished");
        }

        public override void OnPause()
        {
            Logger.i(TAG, "OnPause Started");

            // Stops the animations of the shared recents row resource while the fragment is not in
            // the foreground.
            GlobalUI.Resources.s_RecentsListRow.StopAnimations();

            base.OnPause();

            Logger.i(TAG, "OnPause Finished");
        }

        #endregion

        /// <summary>
        /// isConnected is not used here; the method only redraws the rows, and only once the
        /// adapter exists.
        /// </summary>
        public override void SetInternet(bool isConnected)
        {
            Logger.i(TAG, "SetInternet Started");

            if (m_RecentsListAdapter != null)
            {
                Adapter_NotifyDataSetChanged();
            }

            Logger.i(TAG, "SetInternet Finished");
        }

        public override void FragmentToBeDisplayed()
        {
            Logger.i(TAG, "FragmentToBeDisplayed Started");

            // The tutorial check runs before the readiness checks, so it can show even while the
            // list is not ready.
            InitTutorialRecentFirstTime();

            if (!m_IsFragmentAlreadyCreated)
            {
                Logger.i(TAG, "FragmentToBeDisplayed Finished - not created yet");
                return;
            }

            if (!m_IsContactsListAlreadyRead)
            {
                Logger.i(TAG, "FragmentToBeDisplayed Finished - contacts list is not yet read");
                return;
            }

            // The delayed action runs on the UI thread, and DisplayRecentCalls then moves the
            // actual loading to the thread pool.
            m_ListView.PostDelayed(() =>
            {
                DisplayRecentCalls(getListFromTheBegining: true);
            }, delayInMilliseconds: 100);// adding small delay in case not everything is settled when it comes to the first time initialization

            Logger.i(TAG, "FragmentToBeDisplayed Finished");
        }
        
        /// <summary>
        /// On the first visit, shows the tutorial overlay and puts the tutorial fragment into its
        /// frame, reusing an existing instance. The first-time flag is cleared only after the
        /// commit. When FragmentManager is null the method returns before that, so the tutorial is
        /// tried again on the next call.
        /// </summary>
        private void InitTutorialRecentFirstTime()
        {
            Logger.i(TAG, "InitTutorialRecentFirstTime Started");

            if (ApplicationTutorialLogics.GetInstance().GetIsFirstTimeInRecentTab())
            {
                Logger.i(TAG, "InitTutorialRecentFirstTime 1");

                m_MainActivity.m_FragmentContactListOverlayFirstTime.Visibility = ViewStates.Visible;
                if (m_MainActivity == null)
                {
                    Logger.i(TAG, "InitTutorialRecentFirstTime 1a");
                }
                if (m_MainActivity.m_FragmentContactListOverlayFirstTime == null)
                {
                    Logger.i(TAG, "InitTutorialRecentFirstTime 1b");
                }

                Logger.i(TAG, "InitTutorialRecentFirstTime 2");

                if (FragmentManager == null)
                {
                    Logger.i(TAG, "InitTutorialRecentFirstTime Finished - not ready yet");
                    return;
                }

                FragmentTransaction fragmentTransaction = FragmentManager.BeginTransaction();

                Logger.i(TAG, "InitTutorialRecentFirstTime 3");

                m_FirstTimeInRecentTabFragment = m_FirstTimeInRecentTabFragment ?? new FirstTimeInRecentsTabFragment(m_MainActivity);

                Logger.i(TAG, "InitTutorialRecentFirstTime 4");

                fragmentTransaction.Replace(Resource.Id.fragment_tutorial_overlay_framelayout, m_FirstTimeInRecentTabFragment);

                Logger.i(TAG, "InitTutorialRecentFirstTime 5");

                fragmentTransaction.Commit();

                Logger.i(TAG, "InitTutorialRecentFirstTime 6");

                ApplicationTutorialLogics.GetInstance().SetIsFirstTimeInRecentTab(false);
            }

            Logger.i(TAG, "InitTutorialRecentFirstTime Finished");
        }

        /// <summary>
        /// Reads every contact on the calling thread and marks them as read, even when the view is
        /// not built yet. In that case OnResume or FragmentToBeDisplayed performs the first display
        /// later.
        /// </summary>
        public void SetNewContactsList()
        {
            Logger.i(TAG, "SetNewContactsList Started");

            m_ContactsList = ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);
            m_IsContactsListAlreadyRead = true;

            if (!m_IsFragmentAlreadyCreated)
            {
                Logger.i(TAG, "SetNewContactsList Finished - fragment is not created yet");
                return;
            }

            DisplayRecentCalls(getListFromTheBegining: true);

            Logger.i(TAG, "SetNewContactsList Finished");
        }

        /// <summary>
        /// Will be called from Async thread
        /// </summary>
        /// <param name="getListFromTheBegining"></param>
        private void DisplayRecentCalls(bool getListFromTheBegining)
        {
            Logger.i(TAG, "DisplayRecentCalls Started");

            if (m_MainActivity == null)
            {
                Logger.i(TAG, "DisplayRecentCalls Finished - no main activity");
                return;
            }

            if (m_RecentsListAdapter == null)
            {
                Logger.i(TAG, "DisplayRecentCalls Finished - adapter yet not ready");
                return;
            }

            // Called from the UI thread, the work is queued to the thread pool. Called from a pool
            // thread, Looper.MyLooper() is not the main looper, so the work runs inline.
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                WaitCallback execute = o => DisplayRecentCallsInThread(getListFromTheBegining);
                ThreadPool.QueueUserWorkItem(execute);
            }
            else
            {
                DisplayRecentCallsInThread(getListFromTheBegining);
            }

            Logger.i(TAG, "DisplayRecentCalls Finished");
        }

        private void DisplayRecentCallsInThread(bool getListFromTheBegining)
        {
            Logger.i(TAG, "DisplayRecentCallsInThread Started");

            // Concurrent callers wait here and then run one after another, so a reload and a
            // load-more never change m_RecentContactsList or _recentCallsLastRecordDate at the
            // same time.
            lock (this)
            {
                // we will avoid executing this function more than once - by lock

                var messagesWithContactList = new List<CommunicationWithContact>();

                var recentCalls = CommuncationsWithContactsLogics_Calls.GetLatestPhoneCalls(m_MainActivity, getListFromTheBegining, ref _recentCallsLastRecordDate);

                // True replaces the list with the first page; false appends the next page to the
                // pages already shown.
                if (getListFromTheBegining)
                {
                    m_RecentContactsList = recentCalls;
                }
                else
                {
                    m_RecentContactsList.AddRange(recentCalls);
                }

                // Enriched before the entries are built, so each entry refers to a contact that
                // already holds the copied contact details.
                ConnectRecentCallsToContacts();

                foreach (Contact contact in m_RecentContactsList)
                {
                    var callWithContact = new CommunicationWithContact
                                        {
                                            contact = contact,
                                            connectionType = CommunicationWithContactTypes.Call.ToString(),
                                            timeOfConnection = contact.CallDateTime
                                        };

                    messagesWithContactList.Add(callWithContact);
                }

                // Crunches are recomputed from the full contacts list on every run, whether or not
                // call paging moved on.
                m_AllCrunches = CommuncationsWithContactsLogics_Crunches.GetCrunchWithContact(m_ContactsList);

                foreach (CommunicationWithContact_Crunch crunchWithContact in m_AllCrunches)
                {
                    // Writes the crunch start time into the contact itself, so that contact
                    // object's CallDateTime no longer holds a call time.
                    crunchWithContact.Contact.CallDateTime = crunchWithContact.Crunch.DateStarted;

                    var newCrunchWithContact = new CommunicationWithContact
                    {
                        contact = crunchWithContact.Contact,
                        connectionType = crunchWithContact.Crunch.CrunchType == CrunchType.T2MS ? CommunicationWithContactTypes.CallToCrunch.ToString() : CommunicationWithContactTypes.CrunchToCall.ToString(),
                        timeOfConnection = crunchWithContact.Crunch.DateStarted,
                    };

                    messagesWithContactList.Add(newCrunchWithContact);
                }

                // Sorted newest first. LINQ's ordering is stable, so when times are equal the
                // calls, which were added first, stay ahead of the crunches.
                messagesWithContactList = messagesWithContactList.OrderByDescending(s => s.timeOfConnection).ToList();

                // can be done also for crunches, anyway - better not to delete crunches - they are more important
                var contactWithDifferentCallsTuple = CommuncationsWithContactsLogics_Calls.UniteSameContactsByCallType(messagesWithContactList);
                // Only the first item of the tuple, the merged list, is used here.
                messagesWithContactList = contactWithDifferentCallsTuple.Item1;

                var messagesWithContactsDictionary  = SortContactsLogics.SplitContactsAndCrunchesIntoGroupsByType(m_MainActivity, messagesWithContactList);

                // Runs on the worker thread; the method posts the adapter update to the UI thread.
                SetContactsListToAdapter(messagesWithContactsDictionary);
            }

            Logger.i(TAG, "DisplayRecentCallsInThread Finished");
        }

        /// <summary>
        /// Should be invoked on UI thread
        /// </summary>
        /// <param name="contactsDictionary"></param>
        private void SetContactsListToAdapter(Dictionary<string, List<CommunicationWithContact>> contactsDictionary)
        {
            Logger.i(TAG, "SetContactsListToAdapter Started");

            if (m_RecentsListAdapter == null)
            {
                Logger.i(TAG, "SetContactsListToAdapter Finished - no adapter");
                return;
            }

            // refresh adapter - this will itself check if any update needed - and will update only if needed.
            m_MainActivity.RunOnUiThread(() =>
            {
                m_RecentsListAdapter.SetContactsListDictionary(contactsDictionary);
                Adapter_NotifyDataSetChanged();
                // forceResend resets the stored list position, so the state request covers the
                // visible rows even if the scroll position has not changed.
                UpdateCurrentContacts(forceResend: true);
            });

            if (!m_IsFragmentContentAlreadyDisplayed)
            {
                m_IsFragmentContentAlreadyDisplayed = true;
                m_MainActivity.FragmentFinishedLoadingContacts(this);
            }

            Logger.i(TAG, "SetContactsListToAdapter Finished");
        }

        void loadMoreBottomViewGroup_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "loadMoreBottomViewGroup_Click Started");

            // false appends the next page instead of reloading from the start.
            DisplayRecentCalls(getListFromTheBegining: false);

            Logger.i(TAG, "loadMoreBottomViewGroup_Click Finished");
        }

        /// <summary>
        ///     Tries to map contacts that holds in recentCalls to real contacts (Real == having the phone number in contacts)
        /// </summary>
        public void ConnectRecentCallsToContacts()
        {
            Logger.i(TAG, "ConnectRecentCallsToContacts Started");

            for (int i = 0; i < m_RecentContactsList.Count; i++)
            {
                Contact recentContact = m_RecentContactsList[i];

                if (recentContact != null)
                {

                    // Overwrites whatever Id the call-log entry had, so the match below relies
                    // only on this phone lookup.
                    recentContact.Id = GetUserId(recentContact.PhoneNumber);

                    Contact contact = m_ContactsList.Find(s => s.Id == recentContact.Id);

                    if (contact != null)
                    {
                        if ((recentContact.NormalizedPhoneNum == null) || recentContact.NormalizedPhoneNum.Equals(""))
                        {
                            if ((contact.NormalizedPhoneNum != null) && !contact.NormalizedPhoneNum.Equals(""))
                            {
                                recentContact.NormalizedPhoneNum = contact.NormalizedPhoneNum;
                            }
                        }
                        recentContact.Availability = contact.Availability;
                        recentContact.BatteryMode = contact.BatteryMode;
                        recentContact.BlueToothMode = contact.BlueToothMode;
                        recentContact.ChargingMode = contact.ChargingMode;
                        recentContact.ConversationMode = contact.ConversationMode;

                        if ((recentContact.DisplayName == null) || recentContact.DisplayName.Equals(""))
                        {
                            if ((contact.DisplayName != null) && !contact.DisplayName.Equals(""))
                            {
                                recentContact.DisplayName = contact.DisplayName;
                            }
                        }

                        recentContact.InternetMode = contact.InternetMode;
                        recentContact.IsInWelvaFen = contact.IsInWelvaFen;
                        recentContact.AvailabilityUpdateDate = contact.AvailabilityUpdateDate;
                        recentContact.BatteryModeUpdateDate = contact.BatteryModeUpdateDate;
                        recentContact.BlueToothModeUpdateDate = contact.BlueToothModeUpdateDate;
                        recentContact.ChargingModeUpdateDate = contact.ChargingModeUpdateDate;
                        recentContact.ConversationModeUpdateDate = contact.ConversationModeUpdateDate;

                        recentContact.InternetModeUpdateDate = contact.InternetModeUpdateDate;
                        recentContact.PhoneRingerModeUpdateDate = contact.PhoneRingerModeUpdateDate;
                        recentContact.NormalizedPhoneNum = contact.NormalizedPhoneNum;
                        recentContact.ViewCountUpdateDate = contact.ViewCountUpdateDate;
                        recentContact.LastUpdate = contact.LastUpdate;
                        recentContact.DeviceType = contact.DeviceType;


                        if ((recentContact.PhoneNumber == null) || recentContact.PhoneNumber.Equals(""))
                        {
                            if ((contact.PhoneNumber != null) && !contact.PhoneNumber.Equals(""))
                            {
                                recentContact.PhoneNumber = contact.PhoneNumber;
                            }
                        }
             
                    
                        recentContact.SimplePhoneNum = contact.SimplePhoneNum;
                        recentContact.PhoneRingerMode = contact.PhoneRingerMode;
                        recentContact.PhotoId = contact.PhotoId;
                        recentContact.ShutPhone = contact.ShutPhone;
                        recentContact.SuggestedAction = contact.SuggestedAction;
                        recentContact.TextState = contact.TextState;
                        recentContact.TextStateUpdateDate = contact.TextStateUpdateDate;
                        recentContact.CrunchedState = contact.CrunchedState;

                        recentContact.LookupKey = contact.LookupKey;
                        recentContact.WhatsAppNumber = contact.WhatsAppNumber;
                        recentContact.EmailAddress = contact.EmailAddress;
                        recentContact.WelvaFenContactID = contact.WelvaFenContactID;
                    }
                }
            }
            Logger.i(TAG, "ConnectRecentCallsToContacts Finished");
        }

        /// <summary>
        /// Serves cached ids first. Otherwise it queries the contacts PhoneLookup filter URI with
        /// the URI-encoded number, asks only for the _ID column and returns the first row's id,
        /// storing it in the cache. No row or an exception gives -1, which is not cached;
        /// exceptions are reported to Raygun when a client exists. The finally block closes the
        /// cursor on every path, including the early returns.
        /// </summary>
        private int GetUserId(string phone)
        {
            Logger.i(TAG, "GetUserId Started");

            if (_phoneNumberContactIdsDictionary.ContainsKey(phone))
            {
                Logger.i(TAG, "GetUserId Finished - returning id from dictionary");
                return _phoneNumberContactIdsDictionary[phone];
            }

            ContentResolver contentResolver = m_MainActivity.ContentResolver;
            var              uri             = global::Android.Net.Uri.WithAppendedPath(ContactsContract.PhoneLookup.ContentFilterUri, global::Android.Net.Uri.Encode(phone));
            var              cursor = contentResolver.Query(uri, new[] { ContactsContract.PhoneLookup.InterfaceConsts.Id }, null, null, null);

            try
            {
                if (cursor != null)
                {
                    while (cursor.MoveToNext())
                    {
                        int idToReturn = cursor.GetInt(cursor.GetColumnIndex(ContactsContract.PhoneLookup.InterfaceConsts.Id));

                        // Re-checks under the lock because another thread may have stored the same
                        // number in the meantime; Dictionary.Add would throw on the duplicate key.
                        lock (this)
                        {
                            // if already set by other thread
                            if (_phoneNumberContactIdsDictionary.ContainsKey(phone))
                            {
                                return _phoneNumberContactIdsDictionary[phone];
                            }

                            _phoneNumberContactIdsDictionary.Add(phone, idToReturn);
                        }


                        Logger.i(TAG, "GetUserId Finished - returning id");
                        return idToReturn;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.i(TAG, "GetUserId Failed " + ex.Message);

                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }
            finally
            {
                cursor?.Close();
            }

            Logger.i(TAG, "GetUserId Finished - phone number is not of contact");
            return -1;
        }

        /// <summary>
        /// Applies each returned state to every adapter entry whose contact is flagged IsInWelvaFen
        /// and whose normalized number equals the state's phone number. Each such contact is
        /// recorded in m_OutdatedContactsInfo and saved to the database when it has a WelvaFen id.
        /// The list is redrawn once before WaitAndUpdate and once after it.
        /// </summary>
        public override async Task ParseStatesResponse(BaseResponse<List<State>> result)
        {
            Logger.i(TAG, "ParseStatesResponse Started");

            // Cleared first so the dictionary holds only contacts from this response.
            m_OutdatedContactsInfo.Clear();

            foreach (State state in result.Content)
            {
                System.Predicate<CommunicationWithContact> func = s => (s != null) && s.contact.IsInWelvaFen && s.contact.NormalizedPhoneNum == state.PhoneNumber;

                List<CommunicationWithContact> callsOrCrunches = m_RecentsListAdapter.m_CallsAndCrunchesWithContactList.FindAll(func);
                foreach (CommunicationWithContact callOrCrunch in callsOrCrunches)
                {
                    // update welvafen part
                    HelperMethods.UpdateStateLikeObject(state, callOrCrunch.contact);
                    callOrCrunch.contact.IsInWelvaFen = true;

                    // add to dictionary for latest data
                    m_OutdatedContactsInfo.Add(callOrCrunch.contact, state);

                    // the contact does not have WelvaFen ID - need to fill it.
                    if (callOrCrunch.contact.WelvaFenContactID == 0)
                    {
                        // Takes the WelvaFen id from the first device contact with the same Id;
                        // the break stops after that one.
                        foreach (Contact contact in m_ContactsList.Where(contact => contact.Id == callOrCrunch.contact.Id))
                        {
                            callOrCrunch.contact.WelvaFenContactID = contact.WelvaFenContactID;
                            break;
                        }
                    }

                    // contact has ID
                    if (callOrCrunch.contact.WelvaFenContactID != 0)
                    {
                        await DAL.UpdateWelvafenContactByContactAsync(callOrCrunch.contact);
                    }
                }
            }

            Adapter_NotifyDataSetChanged();

            await m_OutdatedContactsInfo.WaitAndUpdate();

            Adapter_NotifyDataSetChanged();

            Logger.i(TAG, "ParseStatesResponse Finished");
        }

        /// <summary>
        /// Applies the pushed state to every matching entry, resets InternetMode to Unknown and
        /// drops the contact from m_OutdatedContactsInfo. Only the first match is saved to the
        /// database and passed to SetContactSuggestedAction, and only when it has a WelvaFen id.
        /// Being async void, its exceptions do not reach the caller.
        /// </summary>
        public override async void ContactStateUpdated(State state)
        {
            Logger.i(TAG, "ContactStateUpdated Started");

            List<CommunicationWithContact> callsAndCrunchesWithContact = m_RecentsListAdapter.m_CallsAndCrunchesWithContactList.FindAll(delegate(CommunicationWithContact x)
            {
                return (x != null) && x.contact.IsInWelvaFen && x.contact.NormalizedPhoneNum == state.PhoneNumber;
            });

            if (callsAndCrunchesWithContact.Any())
            {
                callsAndCrunchesWithContact.ForEach(delegate(CommunicationWithContact x)
                {
                    state.SaveToExternalObject(x.contact);

                    x.contact.IsInWelvaFen = true;
                    x.contact.InternetMode = InternetMode.Unknown;

                    m_OutdatedContactsInfo.Remove(x.contact);
                });

                // update db only for specific contact
                if (callsAndCrunchesWithContact.First().contact.WelvaFenContactID != 0)
                {
                    await DAL.UpdateWelvafenContactByContactAsync(callsAndCrunchesWithContact.First().contact);

                    // in case BATTERY_MODE_USE_OFTEN_NOT_RECOMMENDED
                    AndroidHelpers.SetContactSuggestedAction(callsAndCrunchesWithContact.First().contact, m_MainActivity);
                }

                Adapter_NotifyDataSetChanged();
            }

            Logger.i(TAG, "ContactStateUpdated Finished");
        }

        /// <summary>
        /// Reacts only to IsInWelvaFen changes. It copies the new flag onto entries with the same
        /// normalized number whose flag differs, and returns early while the adapter or its list is
        /// missing.
        /// </summary>
        public override void UpdateContactDetails(Contact contact, ContactUpdatedDetails_Base updatedContact, bool activeFragment)
        {
            Logger.i(TAG, "UpdateContactDetails Started");

            if (updatedContact is ContactUpdatedDetails_IsInWelvaFen)
            {
                if (m_RecentsListAdapter == null || m_RecentsListAdapter.m_CallsAndCrunchesWithContactList == null)
                {
                    return;
                }

                var foundContacts = m_RecentsListAdapter.m_CallsAndCrunchesWithContactList.FindAll(delegate(CommunicationWithContact x)
                {
                    return (x != null) && x.contact.IsInWelvaFen != contact.IsInWelvaFen && x.contact.NormalizedPhoneNum == contact.NormalizedPhoneNum;
                });

                foundContacts.ForEach(delegate(CommunicationWithContact x)
                {
                    x.contact.IsInWelvaFen = contact.IsInWelvaFen;
                });

                Adapter_NotifyDataSetChanged();
            }

            Logger.i(TAG, "UpdateContactDetails Finished");
        }

        /// <summary>
        /// Same threading rule as DisplayRecentCalls: from the UI thread the work is queued to the
        /// pool, otherwise it runs inline.
        /// </summary>
        public override void UpdateCurrentContacts(bool forceResend = false)
        {
            Logger.i(TAG, "UpdateCurrentContacts Started");

            if (Looper.MyLooper() == Looper.MainLooper)
            {
                WaitCallback execute = o => UpdateCurrentContactsInThread(forceResend);
                ThreadPool.QueueUserWorkItem(execute);
            }
            else
            {
                UpdateCurrentContactsInThread(forceResend);
            }

            Logger.i(TAG, "UpdateCurrentContacts Finished");
        }

        /// <summary>
        ///  it is the same implemenation for all fragments
        /// </summary>
        /// <param name="forceResend"></param>
        void UpdateCurrentContactsInThread(bool forceResend = false)
        {
            Logger.i(TAG, "UpdateCurrentContactsInThread Started");

            if (m_RecentContactsList == null)
            {
                Logger.i(TAG, "UpdateCurrentContactsInThread Finished - no contacts");
                return;
            }

            if (m_RecentsListAdapter == null)
            {
                Logger.i(TAG, "UpdateCurrentContactsInThread Finished - adapter yet not ready");
                return;
            }

            if (forceResend)
            {
                m_PreviousListPosition = new ContactsListHelper.ListPostion(-1, -1);
            }

            // Null entries are skipped, so callingContactsList can be shorter than the adapter's
            // list.
            List<CommunicationWithContact> callOrCrunch = m_RecentsListAdapter.m_CallsAndCrunchesWithContactList;
            var callingContactsList = new List<Contact>();
            foreach (CommunicationWithContact callOrCrunch_specific in callOrCrunch)
            {
                if (callOrCrunch_specific != null)
                {
                    callingContactsList.Add(callOrCrunch_specific.contact);
                }
            }

            // Uses the visible range captured by the last idle scroll. A request goes to
            // MainActivity only when the helper returns one marked as containing data to update.
            RequestContactsStates contactsAroundMyScrollingLocation = ContactsListHelper.GetContactsAroundMyScrollingLocation(ref m_PreviousListPosition, callingContactsList, m_FirstVisiblePosition, m_LastVisiblePosition);

            if ((contactsAroundMyScrollingLocation != null) && contactsAroundMyScrollingLocation.IsContainsDataForUpdate)
            {
                m_MainActivity.GetContactsFullState(contactsAroundMyScrollingLocation, this);
            }

            Logger.i(TAG, "UpdateCurrentContactsInThread Finished");
        }

        public void listView_ScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            listView_ScrollStateChanged(sender, (int) e.ScrollState);
        }

        /// <summary>
        /// The idle value (0) clears IsScrolling, records the first and last visible positions,
        /// redraws and requests states; any other state only sets IsScrolling.
        /// </summary>
        public void listView_ScrollStateChanged(object sender, int scrollState)
        {
            if (scrollState == (int) ScrollState.Idle)
            {
                // turn off handler
                m_MainActivity.IsScrolling = false;

                m_FirstVisiblePosition = m_ListView.FirstVisiblePosition;
                m_LastVisiblePosition = m_ListView.LastVisiblePosition;

                Adapter_NotifyDataSetChanged();
                UpdateCurrentContacts();
            }
            else
            {
                m_MainActivity.IsScrolling = true;
            }
        }

        /// <summary>
        /// Uses the list of whichever fragment last ran OnActivityCreated, and throws if none has
        /// run yet.
        /// </summary>
        public static void ScrollToPosition(int pos)
        {
            m_ListView.SmoothScrollToPosition(pos);
        }

        public override bool GetShowUserUpdateBottomRow()
        {
            return true;
        }

        public override string GetLeftTitleText()
        {
            // Falls back to the global context when no activity is attached yet.
            Context context = m_MainActivity != null ? m_MainActivity : Global.s_GlobalContext;
            return context.Resources.GetString(Resource.String.Recents);
        }

        public override AnalyticsWindowType GetMainAnalyticsFragmentName()
        {
            return AnalyticsWindowType.Recents;
        }

        /// <summary>
        /// NotifyDataSetChanged must run on the UI thread, so calls from other threads are posted
        /// through RunOnUiThread. Callers must make sure the adapter has been created.
        /// </summary>
        void Adapter_NotifyDataSetChanged()
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                m_RecentsListAdapter.NotifyDataSetChanged();
            }
            else
            {
                m_MainActivity.RunOnUiThread(() =>
                {
                    m_RecentsListAdapter.NotifyDataSetChanged();
                });
            }
        }
    }
}
