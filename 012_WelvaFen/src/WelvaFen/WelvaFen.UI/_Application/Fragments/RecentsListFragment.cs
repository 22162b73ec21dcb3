/*
 * Shows the recent-calls tab as a list that merges call-log entries with crunch records, grouped
 * by type and newest first. The view is wired in OnCreateView and OnActivityCreated;
 * SetNewContactsList then loads the device contacts, and a reload happens only once both the view
 * and the contacts list are ready. A reload reads the call log on a worker thread under
 * lock(this), copies details from matching contacts onto each call entry, adds the crunches, sorts
 * and groups them, and posts the result to the adapter on the UI thread. After each reload or idle
 * scroll, the contacts around the visible rows are sent for a state request. ParseStatesResponse
 * and ContactStateUpdated then write the returned states onto the adapter's rows.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Database;
using Android.Provider;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.PostingEvents;
using WelvaFen.UI;
using WelvaFen.Logics.ApplicationTutorial;
using WelvaFen.Fragments.ApplictionTutorial;
using SharedCommuncationObjects;
using WelvaFen.Resource;
using DataObjects.DataBaseObjects;


namespace WelvaFen.Fragments
{
    /// <summary>
    /// Fragment for the recents tab; reloads go through DisplayRecentCalls, which moves the work
    /// off the main thread before it reads the call log.
    /// </summary>
    public class RecentsListFragment : BaseFragment
    {
        private const string TAG = "RecentsListFragment";

        /// <summary>
        /// Static, so it holds the list view of whichever instance last ran OnActivityCreated;
        /// ScrollToPosition scrolls that view.
        /// </summary>
        private static ListView m_ListView;

        private View m_RootView;
        private LayoutInflater m_LayoutInflater;
        private RecentsListAdapter m_RecentsListAdapter;
        private List<Contact> m_ContactsList;

        /// <summary>
        /// Call-log entries shown so far: a full reload replaces this list and the load-more footer
        /// appends to it.
        /// </summary>
        private List<Contact> m_RecentContactsList = new List<Contact>();
        /// <summary>
        /// Passed by ref to GetLatestPhoneCalls_Contacts on every load, which may update it; the
        /// value is kept across calls, so a load-more follows on from the previous load.
        /// </summary>
        private long _recentCallsLastRecordDate;

        private View m_ListView_HeaderView;

        /// <summary>
        /// Rebuilt from m_ContactsList on every reload, so crunches are never paged like calls.
        /// </summary>
        private List<CommunicationWithContact_Crunch> m_RegularAndBusinessCrunches = new List<CommunicationWithContact_Crunch>();

        /// <summary>
        /// Set once the list view is wired; reloads requested before that are skipped.
        /// </summary>
        private bool m_IsFragmentAlreadyCreated;
        /// <summary>
        /// Set by SetNewContactsList; until then OnResume and FragmentToBeDisplayed_InThread skip
        /// the reload because there is no contacts list to match calls against.
        /// </summary>
        private bool m_IsContactsListAlreadyRead;

        /// <summary>
        /// Previous scroll window passed by ref to GetContactsAroundMyScrollingLocation; (-1, -1)
        /// is the value a forced resend puts back.
        /// </summary>
        ContactsListHelper.ListPostion m_PreviousListPosition = new ContactsListHelper.ListPostion(-1, -1);

        /// <summary>
        /// Cache from raw phone string to device contact id, filled only by GetUserId and read
        /// under lock(this) when adding; no entry is ever removed.
        /// </summary>
        private Dictionary<string, int> _phoneNumberContactIdsDictionary = new Dictionary<string, int>();
        
        public RecentsListFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");
            // Takes the activity from a global static, because this constructor receives no
            // activity.
            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }

        public RecentsListFragment(MainActivity mainActivity) : base(mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Called");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");
            base.OnCreateView(inflater, container, savedInstanceState);

            // The inflater is kept so OnActivityCreated can inflate the empty view and the footer.
            m_LayoutInflater = inflater;
            m_RootView = inflater.Inflate(Resource.Layout.fragment_list, container, false);
            m_ListView_HeaderView = inflater.Inflate(Resource.Layout.main_activity_listview_top_padding, container, false);

            Logger.i(TAG, "OnCreateView Finished");
            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");
            base.OnActivityCreated(savedInstanceState);

            // Falls back to the hosting activity when neither constructor supplied one.
            if (m_MainActivity == null)
            {
                m_MainActivity = (MainActivity)Activity;
            }

            // Cleared so that the next SetContactsListToAdapter reports
            // FragmentFinishedLoadingContacts once more for this new view.
            m_IsFragmentContentAlreadyDisplayed = false;
            

            {
                // Must run after OnCreateView, since it uses m_LayoutInflater and m_RootView set
                // there.
                m_RecentsListAdapter = new RecentsListAdapter(m_MainActivity, this, m_LayoutInflater); ;
                // The list inside fragment_list uses the platform list id.
                m_ListView = m_RootView.FindViewById<ListView>(Android.Resource.Id.List);
                m_ListView.FastScrollEnabled = true;
                m_ListView.Adapter = m_RecentsListAdapter;
                m_ListView.ScrollStateChanged += listView_ScrollStateChanged;

                // Inflated with the list as parent only to get layout params; it is attached to
                // the list's parent below, because ListView only switches visibility of an empty
                // view that is already in the view hierarchy.
                var emptyView = (ViewGroup)m_LayoutInflater.Inflate(Resource.Layout.fragment_list_empty, m_ListView, false);

                // initially, it's invisible
                emptyView.Visibility = ViewStates.Gone;
                // From here on ListView itself shows this view when the adapter is empty and hides
                // it otherwise.
                m_ListView.EmptyView = emptyView;

                ((ViewGroup)m_ListView.Parent).AddView(emptyView);

                // initially we only want to show a textview, no imageview
                var emptyTV_ImageView = (ImageView)emptyView.FindViewById<ImageView>(Resource.Id.empty_list_imageview);
                emptyTV_ImageView.Visibility = ViewStates.Gone;

                var emptyTV_TextView = (TextView)emptyView.FindViewById<TextView>(Resource.Id.empty_list_textview);
                emptyTV_TextView.Visibility = ViewStates.Visible;
                emptyTV_TextView.Text = m_MainActivity.GetString(Resource.String.no_recent_calls_yet);
                
                // Footer row that loads the next page of calls.
                var loadMoreBottomViewGroup = (ViewGroup)m_LayoutInflater.Inflate(Resource.Layout.fragment_recents_list_row_load_more, m_ListView, false);
                // Not selectable, so it is not highlighted as a list item; the Click handler
                // attached next still fires.
                m_ListView.AddFooterView(loadMoreBottomViewGroup, null, false);
                loadMoreBottomViewGroup.Click += loadMoreBottomViewGroup_Click;


            }
            
            m_IsFragmentAlreadyCreated = true;

            Logger.i(TAG, "OnActivityCreated Finished");
        }

        /// <summary>
        /// Rebuilds the list from the start on every resume once contacts are known, so calls made
        /// while paused appear.
        /// </summary>
        public override void OnResume()
        {
            Logger.i(TAG, "OnResume Started");
            m_IsFragmentAlreadyCreated = true;
            if (m_IsContactsListAlreadyRead)
            {
                DisplayRecentCalls(true);
            }
            Adapter_NotifyDataSetChanged();

            // Clears the scrolling flag so rows are not treated as mid-scroll after the fragment
            // returns.
            m_MainActivity.IsScrolling = false;

            base.OnResume();
            Logger.i(TAG, "OnResume Finished");
        }

        public override void OnPause()
        {
            Logger.i(TAG, "OnPause Started");
            // Row animations are stopped while the fragment is not visible.
            GlobalUI.Resources.s_RecentsListRow.StopAnimations();
            base.OnPause();
            Logger.i(TAG, "OnPause Finished");
        }

        public override void SetInternet(bool isConnected)
        {
            Logger.i(TAG, "SetInternet Started");
            base.SetInternet(isConnected);
            // May be called before OnActivityCreated, when the adapter does not exist yet.
            if (m_RecentsListAdapter != null)
            {
                Adapter_NotifyDataSetChanged();
            }
            Logger.i(TAG, "SetInternet Finished");
        }

        /// <summary>
        /// Called off the UI thread; the tutorial check runs first, even if the fragment or
        /// contacts are not ready.
        /// </summary>
        public override void FragmentToBeDisplayed_InThread()
        {
            Logger.i(TAG, "FragmentToBeDisplayed_InThread Started");

            DisplayFirstTimeTutorial_IfNeeeded_InThread();
            
            
            if (!m_IsFragmentAlreadyCreated)
            {
                Logger.i(TAG, "FragmentToBeDisplayed_InThread Finished - not created yet");
                return;
            }

            if (!m_IsContactsListAlreadyRead)
            {
                Logger.i(TAG, "FragmentToBeDisplayed_InThread Finished - contacts list is not yet read");
                return;
            }

            // Blocks this worker thread for one second before the reload starts.
            Thread.Sleep(1000);
            DisplayRecentCalls(true);
            Logger.i(TAG, "FragmentToBeDisplayed_InThread Finished");
        }

        /// <summary>
        /// Runs once per install: the flag is cleared right after the tutorial fragment is posted
        /// to the UI thread, so that fragment is created later, after this method has returned.
        /// </summary>
        private void DisplayFirstTimeTutorial_IfNeeeded_InThread()
        {
            Logger.i(TAG, "DisplayFirstTimeTutorial_IfNeeeded_InThread Started");
            if (ApplicationTutorialLogics.GetInstance(m_MainActivity).GetIsFirstTimeInRecentTab())
            {
                Logger.i(TAG, "DisplayFirstTimeTutorial_IfNeeeded_InThread 1");
                if (m_MainActivity == null)
                {
                    Logger.i(TAG, "DisplayFirstTimeTutorial_IfNeeeded_InThread Finished - no main activity");
                    return;
                }
                Logger.i(TAG, "DisplayFirstTimeTutorial_IfNeeeded_InThread 2");
                m_MainActivity.RunOnUiThread(() =>
                {
                    FirstTimeInRecentsTabFragment firstTimeInRecentsView = new FirstTimeInRecentsTabFragment(m_MainActivity);

                    m_MainActivity.DisplayFirstTimeDisplayFragment(firstTimeInRecentsView);
                });

                ApplicationTutorialLogics.GetInstance(m_MainActivity).SetIsFirstTimeInRecentTab(false);
            }
            Logger.i(TAG, "DisplayFirstTimeTutorial_IfNeeeded Finished");
        }

        /// <summary>
        /// Reads every contact on the calling thread; if the view is not wired yet, the reload is
        /// left to OnResume or FragmentToBeDisplayed_InThread, which check
        /// m_IsContactsListAlreadyRead.
        /// </summary>
        public override void SetNewContactsList()
        {
            Logger.i(TAG, "SetNewContactsList Started");
            m_ContactsList = ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);
            m_IsContactsListAlreadyRead = true;
            if (!m_IsFragmentAlreadyCreated)
            {
                Logger.i(TAG, "SetNewContactsList Finished - fragment is not created yet");
                return;
            }
            DisplayRecentCalls(true);
            Logger.i(TAG, "SetNewContactsList Finished");
        }

        /// <summary>
        /// If getListFromTheBegining, then the recent calls are zeroed, then the recent calls are added in order of last record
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

            // On the main thread the reload is queued to the thread pool so the call-log query
            // does not block the UI; from a worker thread it runs in place. For example, OnResume
            // queues it, and FragmentToBeDisplayed_InThread runs it directly.
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                ThreadPool.QueueUserWorkItem(o => DisplayRecentCallsInThread(getListFromTheBegining));
            }
            else
            {
                DisplayRecentCallsInThread(getListFromTheBegining);
            }
            Logger.i(TAG, "DisplayRecentCalls Finished");

        }
        // If getStartedFromBegining, then the recent calls are zeroed,then the recent calls are added in order of last record
        private void DisplayRecentCallsInThread(bool getListFromTheBegining)
        {
            
            // Builds the rows for the adapter; true starts a fresh first page, false appends the
            // next page of calls.
            Logger.i(TAG, "DisplayRecentCallsInThread Started");
            
            
            List<CommunicationWithContact> callsAndCrunchesWithContactList = new List<CommunicationWithContact>();
            // The whole rebuild is serialized, so a resume reload and a load-more click cannot
            // interleave appends or updates of _recentCallsLastRecordDate. GetUserId locks the
            // same object again on this thread, which is allowed because Monitor locks are
            // reentrant.
            lock (this)
            {
                var listOfPhoneEventsFromCallLog = CommuncationsWithContactsLogics_Calls.GetLatestPhoneCalls_Contacts(m_MainActivity, getListFromTheBegining, ref _recentCallsLastRecordDate);

                if (getListFromTheBegining)
                {
                    // A fresh read replaces the old entries, dropping all previously loaded pages.
                    m_RecentContactsList = listOfPhoneEventsFromCallLog;
                }
                else
                {
                    m_RecentContactsList.AddRange(listOfPhoneEventsFromCallLog);
                }
                // Runs over all loaded entries, earlier pages included, not only the page just
                // read.
                ConnectRecentCallsToContacts();

                foreach (var contact in m_RecentContactsList)
                {
                    // Each call-log entry becomes one Call row timed at its call date.
                    var communicationWithContact = new CommunicationWithContact
                    {
                        contact = contact,
                        connectionType = CommunicationWithContactTypes.Call.ToString(),
                        timeOfConnection = contact.CallDateTime
                    };
                    callsAndCrunchesWithContactList.Add(communicationWithContact);
                }

                m_RegularAndBusinessCrunches = CommuncationsWithContactsLogics_Crunches.GetCrunchWithContact(m_ContactsList);

                foreach (var crunch in m_RegularAndBusinessCrunches)
                {
                    // Overwrites the crunch contact's CallDateTime with the crunch start, so any
                    // code reading CallDateTime sees the crunch time.
                    crunch.Contact.CallDateTime = crunch.Crunch.DateStarted;
                    string communcationType = "";
                    // CrunchType 0 maps to Crunch, 1 to Regular and 2 to Business; any other value
                    // leaves the type as an empty string.
                    switch (crunch.Crunch.CrunchType)
                    {
                        case 0:
                            {
                                communcationType = CommunicationWithContactTypes.Crunch.ToString();
                                break;
                            }
                        case 1:
                            {
                                communcationType = CommunicationWithContactTypes.Regular.ToString();
                                break;
                            }
                        case 2:
                            {
                                communcationType = CommunicationWithContactTypes.Business.ToString();
                                break;
                            }
                    }
                    var communicationWithContact = new CommunicationWithContact
                    {
                        contact = crunch.Contact,
                        connectionType = communcationType,
                        timeOfConnection = crunch.Crunch.DateStarted
                    };
                    callsAndCrunchesWithContactList.Add(communicationWithContact);
                }

                // Newest first across calls and crunches: a call at 10:05 and a crunch started at
                // 10:10 give the crunch first. OrderByDescending is stable, so equal times keep
                // their insertion order, calls before crunches.
                callsAndCrunchesWithContactList = callsAndCrunchesWithContactList.OrderByDescending(s => s.timeOfConnection).ToList();

                // Only the merged list in Item1 of the returned tuple is used.
                callsAndCrunchesWithContactList = CommuncationsWithContactsLogics_Calls.UniteSameContactsByCallType(callsAndCrunchesWithContactList).Item1;

                var contactsDictionary = SplitContactsIntoGroups.SplitContactsAndCrunchesIntoGroupsByType(m_MainActivity, callsAndCrunchesWithContactList);

                // Called while the lock is still held, but the adapter is only updated later, on
                // the UI thread.
                SetContactsListToAdapter(contactsDictionary);
            }
            Logger.i(TAG, "DisplayRecentCallsInThread Finished");
        }

        /// <summary>
        /// Can run on a worker thread; the adapter is only touched inside the UI-thread callback.
        /// </summary>
        private void SetContactsListToAdapter(Dictionary<string,List<CommunicationWithContact>> contactsDictionary)
        {
            Logger.i(TAG, "SetContactsListToAdapter Started");
            if (m_RecentsListAdapter == null)
            {
                Logger.i(TAG, "SetContactsListToAdapter Finished - no adapter");
                return;
            }
            m_MainActivity.RunOnUiThread(() =>
            {
                m_RecentsListAdapter.SetContactsListDictionary(contactsDictionary);

                Adapter_NotifyDataSetChanged();

                // forceResend is true because the rows changed, so states are requested again for
                // the new list.
                UpdateCurrentContacts(true);
            });


            // Reports loading as finished on the calling thread, possibly before the posted
            // adapter update has run; this happens once per OnActivityCreated.
            if (!m_IsFragmentContentAlreadyDisplayed)
            {
                m_IsFragmentContentAlreadyDisplayed = true;
                m_MainActivity.FragmentFinishedLoadingContacts(this);
            }
            Logger.i(TAG, "SetContactsListToAdapter Finished");
        }

       
        private void loadMoreBottomViewGroup_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "loadMoreBottomViewGroup_Click Started");
            // false appends the next page to the calls already shown.
            DisplayRecentCalls(false);
            Logger.i(TAG, "loadMoreBottomViewGroup_Click Finished");
        }

        /// <summary>
        /// Goes over all recent calls and retrieves corresponding contact object
        /// </summary>
        public void ConnectRecentCallsToContacts()
        {
            Logger.i(TAG, "ConnectRecentCallsToContacts Started");
            // Each call entry gets its contact id from its phone number and is matched by Id in
            // m_ContactsList; when GetUserId returns -1 or the id is not in the list, the entry
            // keeps only its call-log data.
            for (int j = 0; j < m_RecentContactsList.Count; j++)
            {
                var recentContact = m_RecentContactsList[j];
                if (recentContact != null)
                {
                    // Overwrites the call-log Id with the device contact id, or -1.
                    recentContact.Id = GetUserId(recentContact.PhoneNumber);
                    // find the contact in contacts list
                    var contactFromContacts = m_ContactsList.Find(s => s.Id == recentContact.Id);

                    // if the contact is there, copy its details to the call log entry
                    if (contactFromContacts != null)
                    {
                        if (recentContact.NormalizedPhoneNum == null ||
                            recentContact.NormalizedPhoneNum.Equals(""))
                        {
                            if (contactFromContacts.NormalizedPhoneNum != null &&
                                !contactFromContacts.NormalizedPhoneNum.Equals(""))
                            {
                                recentContact.NormalizedPhoneNum = contactFromContacts.NormalizedPhoneNum;
                            }
                        }
                        recentContact.Availability = contactFromContacts.Availability;
                        recentContact.BatteryMode = contactFromContacts.BatteryMode;
                        recentContact.BlueToothMode = contactFromContacts.BlueToothMode;
                        recentContact.ChargingMode = contactFromContacts.ChargingMode;
                        recentContact.ConversationMode = contactFromContacts.ConversationMode;
                        // The call log's own name is kept when present; the contact's name fills
                        // it only when it is empty.
                        if (recentContact.DisplayName == null || recentContact.DisplayName.Equals(""))
                        {
                            if (contactFromContacts.DisplayName != null &&
                                !contactFromContacts.DisplayName.Equals(""))
                            {
                                recentContact.DisplayName = contactFromContacts.DisplayName;
                            }
                        }

                        // Status fields and their update dates are copied from the contact in
                        // every case, so the row shows the contact's latest known state.
                        recentContact.InternetMode = contactFromContacts.InternetMode;

                        recentContact.IsInWelvaFen = contactFromContacts.IsInWelvaFen;
                        recentContact.AvailabilityUpdateDate = contactFromContacts.AvailabilityUpdateDate;
                        recentContact.BatteryModeUpdateDate = contactFromContacts.BatteryModeUpdateDate;
                        recentContact.BlueToothModeUpdateDate = contactFromContacts.BlueToothModeUpdateDate;
                        recentContact.ChargingModeUpdateDate = contactFromContacts.ChargingModeUpdateDate;
                        recentContact.ConversationModeUpdateDate = contactFromContacts.ConversationModeUpdateDate;
                        recentContact.InternetModeUpdateDate = contactFromContacts.InternetModeUpdateDate;
                        recentContact.PhoneRingerModeUpdateDate = contactFromContacts.PhoneRingerModeUpdateDate;
                        recentContact.NormalizedPhoneNum = contactFromContacts.NormalizedPhoneNum;
                        recentContact.ViewCountUpdateDate = contactFromContacts.ViewCountUpdateDate;
                        recentContact.LastUpdate = contactFromContacts.LastUpdate;
                        recentContact.DeviceType = contactFromContacts.DeviceType;

                        // As with the name, the call log's number is kept and the contact's is
                        // used only when it is missing.
                        if (recentContact.PhoneNumber == null || recentContact.PhoneNumber.Equals(""))
                        {
                            if (contactFromContacts.PhoneNumber != null &&
                                !contactFromContacts.PhoneNumber.Equals(""))
                            {
                                recentContact.PhoneNumber = contactFromContacts.PhoneNumber;
                            }
                        }
                        recentContact.SimplePhoneNum = contactFromContacts.SimplePhoneNum;
                        recentContact.PhoneRingerMode = contactFromContacts.PhoneRingerMode;
                        recentContact.PhotoId = contactFromContacts.PhotoId;
                        recentContact.ShutPhone = contactFromContacts.ShutPhone;
                        recentContact.SuggestedAction = contactFromContacts.SuggestedAction;
                        recentContact.TextState = contactFromContacts.TextState;
                        recentContact.TextStateUpdateDate = contactFromContacts.TextStateUpdateDate;
                        recentContact.CrunchedState = contactFromContacts.CrunchedState;
                        recentContact.LookupKey = contactFromContacts.LookupKey;
                        recentContact.WhatsAppNumber = contactFromContacts.WhatsAppNumber;
                        recentContact.EmailAddress = contactFromContacts.EmailAddress;
                        recentContact.WelvaFenContactID = contactFromContacts.WelvaFenContactID;
                    }
                }
            }
            Logger.i(TAG, "ConnectRecentCallsToContacts Finished");
        }

        /// <summary>
        /// Returns the device contact id for a phone number, or -1 when no contact matches or the
        /// lookup fails; results are cached per exact phone string.
        /// </summary>
        private int GetUserId(string phone)
        {
            Logger.i(TAG, "GetUserId Started");
            if (_phoneNumberContactIdsDictionary.ContainsKey(phone))
            {
                Logger.i(TAG, "GetUserId Finished - returning id from dictionary");
                return _phoneNumberContactIdsDictionary[phone];
            }

            // Uri.Encode turns characters such as '+' or '#' in the number into escapes, so they
            // stay part of the lookup path segment.
            var contactLookupUri = Android.Net.Uri.WithAppendedPath(ContactsContract.PhoneLookup.ContentFilterUri, Android.Net.Uri.Encode(phone));
            ICursor contactLookupCursor = m_MainActivity.ContentResolver.Query(contactLookupUri, new String[] { "_id" }, null, null, null);
            try
            {
                if (contactLookupCursor != null)
                {
                    // Returns on the first row, so only the first matching contact's id is used
                    // and cached.
                    while (contactLookupCursor.MoveToNext())
                    {
                        int id = contactLookupCursor.GetInt(contactLookupCursor.GetColumnIndex("_id"));
                        lock(this)
                        {
                            // Checked again under the lock because another thread may have cached
                            // the same number since the first check; Dictionary.Add would throw on
                            // a duplicate key.
                            if (_phoneNumberContactIdsDictionary.ContainsKey(phone))
                            {
                                return _phoneNumberContactIdsDictionary[phone];
                            }
                            _phoneNumberContactIdsDictionary.Add(phone, id);
                        }

                        Logger.i(TAG, "GetUserId Finished - returning id");
                        return id;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.i(TAG, "GetUserId Failed " + ex.Message);
                // The failure is reported and the method falls through to return -1.
                Raygun.SendHandledException(ex);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the loop, so the cursor
                // is always closed.
                if (contactLookupCursor != null)
                    contactLookupCursor.Close();
            }
            
            Logger.i(TAG, "GetUserId Finished - phone number is not of contact");
            return -1;
        }

        /// <summary>
        /// Applies a batch of states to the adapter rows. A state matches every row whose contact
        /// is already in WelvaFen and whose normalized number equals the state's phone, so a
        /// contact with both a call and a crunch row is updated twice.
        /// </summary>
        public override async Task ParseStatesResponse(List<State> result)
        {
            Logger.i(TAG, "ParseStatesResponse Started");
            // Cleared first, so it holds only the contacts from this response.
            m_OutdatedContactsInfo.Clear();

            using (var iter = result.GetEnumerator())
            {
                while (iter.MoveNext())
                {
                    State state = iter.Current;
                    var contactsFromState = m_RecentsListAdapter.m_CallsAndCrunchesWithContactList.FindAll(s => s != null && s.contact.IsInWelvaFen && s.contact.NormalizedPhoneNum == state.PhoneNumber);

                    foreach (CommunicationWithContact contactFromState in contactsFromState)
                    {
                        ContactsListHelper.UpdateStateLikeObjectFromState(state, contactFromState.contact);

                        contactFromState.contact.IsInWelvaFen = true;
                        m_OutdatedContactsInfo.Add(contactFromState.contact,state);

                        // A row without a WelvaFen id borrows it from the contact with the same
                        // device Id; only rows with a non-zero id are saved, one awaited save
                        // after another.
                        if (contactFromState.contact.WelvaFenContactID == 0)
                        {
                            var contactFromList = m_ContactsList.Find(x => x.Id == contactFromState.contact.Id);
                            if (contactFromList != null)
                                contactFromState.contact.WelvaFenContactID = contactFromList.WelvaFenContactID;
                        }

                        if (contactFromState.contact.WelvaFenContactID != 0)
                        {
                            await ContactsLogics.GetInstance().UpdateWelvafenContactFromContactAsync(contactFromState.contact);
                        }

                    }
                }
            }

            // Rows are refreshed once after the states are applied, and again after the outdated
            // contacts have been processed.
            Adapter_NotifyDataSetChanged();

            await m_OutdatedContactsInfo.WaitAndUpdate();

            Adapter_NotifyDataSetChanged();

            Logger.i(TAG, "ParseStatesResponse Finished");
        }

        /// <summary>
        /// async void, so the caller cannot await it or catch its exceptions; the code up to the
        /// first await runs on the calling thread.
        /// </summary>
        public override async void ContactStateUpdated(State state)
        {
            Logger.i(TAG, "ContactStateUpdated Started");
            var contactsFromState = m_RecentsListAdapter.m_CallsAndCrunchesWithContactList.FindAll(s => s != null && s.contact.IsInWelvaFen && s.contact.NormalizedPhoneNum == state.PhoneNumber);

            if (contactsFromState.Any())
            {
                contactsFromState.ForEach(x => {
                    state.SaveToExternalObject(x.contact);
                    x.contact.IsInWelvaFen = true;
                    // A pushed state marks each matching row as connected and removes it from the
                    // outdated set filled by ParseStatesResponse.
                    x.contact.InternetMode = InternetMode.ConnectedByConnectionGround;
                    m_OutdatedContactsInfo.Remove(x.contact);

                });

                // Only the first matching row's contact is saved and gets a suggested action; the
                // other rows are updated in memory only.
                if (contactsFromState.First().contact.WelvaFenContactID != 0)
                {
                    await ContactsLogics.GetInstance().UpdateWelvafenContactFromContactAsync(contactsFromState.First().contact);
                    AndroidHelpers.SetContactSuggestedAction(contactsFromState.First().contact, m_MainActivity);
                }

                Adapter_NotifyDataSetChanged();
                
            }
            Logger.i(TAG, "ContactStateUpdated Finished");
        }

        public override void UpdateContactDetails(Contact contact, ContactUpdatedDetails_Base updatedContact, bool activeFragment)
        {
            Logger.i(TAG, "UpdateContactDetails Started");
            // Only changes of the WelvaFen flag are handled; other update types are ignored here.
            if (updatedContact is ContactUpdatedDetails_IsInWelvaFen)
            {
                if (m_RecentsListAdapter == null || m_RecentsListAdapter.m_CallsAndCrunchesWithContactList == null)
                    return;

                // Copies the flag to every row with the same normalized number whose flag still
                // differs, so rows that already agree are left alone.
                m_RecentsListAdapter.m_CallsAndCrunchesWithContactList.FindAll(x => x != null && x.contact.IsInWelvaFen != contact.IsInWelvaFen && x.contact.NormalizedPhoneNum == contact.NormalizedPhoneNum).ForEach(x =>
                {
                    x.contact.IsInWelvaFen = contact.IsInWelvaFen;
                });
                Adapter_NotifyDataSetChanged();
            }
            Logger.i(TAG, "UpdateContactDetails Finished");
        }
        
        public override void UpdateCurrentContacts(bool forceResend = false)
        {
            Logger.i(TAG, "UpdateCurrentContacts Started");
            // Same dispatch as DisplayRecentCalls: queued to the thread pool from the main thread,
            // run directly otherwise.
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                ThreadPool.QueueUserWorkItem(o => UpdateCurrentContactsInThread(forceResend));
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

            // A forced resend drops the remembered scroll window, so the helper treats the whole
            // current window as new.
            if (forceResend)
            {
                m_PreviousListPosition = new ContactsListHelper.ListPostion(-1, -1);

            }

            var callsAndCrunchesWithContactList = m_RecentsListAdapter.m_CallsAndCrunchesWithContactList;

            List<Contact> contactsFromList = new List<Contact>();
            // Null rows are skipped, so positions in contactsFromList can differ from adapter
            // positions when nulls are present.
            foreach (var info in callsAndCrunchesWithContactList)
            {
                if (info != null)
                {
                    contactsFromList.Add(info.contact);
                }
            }




            RequestContactsStates contactsRequestList;
            // This will do all the scrolling job - it goes over the visible contacts and the rest that are invisible
            contactsRequestList = ContactsListHelper.GetContactsAroundMyScrollingLocation(ref m_PreviousListPosition, contactsFromList,
                                                                                        m_FirstVisiblePosition,
                                                                                        m_LastVisiblePosition);
            // A state request is sent only when the helper reports there is something to update.
            if (contactsRequestList != null && contactsRequestList.IsContainsDataForUpdate)
            {
                m_MainActivity.GetContactsFullState(contactsRequestList, (BaseFragment)this);
            }

            Logger.i(TAG, "UpdateCurrentContactsInThread Finished");
        }
        /// <summary>
        /// Converts the event's ScrollState to int and hands it to the overload below.
        /// </summary>
        public void listView_ScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            listView_ScrollStateChanged(sender, (int)e.ScrollState);
        }
        public void listView_ScrollStateChanged(object sender, int scrollState)
        {
            // Only when scrolling stops does it save the visible range, refresh the rows and
            // request states for the new window; any other state just marks the activity as
            // scrolling.
            if (scrollState == (int)ScrollState.Idle)
            {
                m_MainActivity.IsScrolling = false;
                m_FirstVisiblePosition = m_ListView.FirstVisiblePosition;
                m_LastVisiblePosition = m_ListView.LastVisiblePosition;

                Adapter_NotifyDataSetChanged();
                // Not forced, so the helper compares the new window with the previous one.
                UpdateCurrentContacts(false);
            }
            else
            {
                m_MainActivity.IsScrolling = true;
            }
        }

        /// <summary>
        /// Acts on the static list view, which belongs to the most recently created instance.
        /// </summary>
        public static void ScrollToPosition(int pos)
        {
            m_ListView.SmoothScrollToPosition(pos);
        }

        public override bool GetShowUserUpdateBottomRow()
        {
            // This tab always shows the user-update bottom row.
            return true; 
        }

        public override String GetLeftTitleText()
        {
            return m_MainActivity.Resources.GetString(Resource.String.Recents);
        }

        public override AnalyticsWindowType GetMainAnalyticsFragmentName()
        {
            return AnalyticsWindowType.RecentCalls;
        }

        private void Adapter_NotifyDataSetChanged()
        {
            // Looper.MyLooper() is null on a plain pool thread, so the comparison fails there and
            // the refresh is posted to the UI thread; on the main thread it runs at once.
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
