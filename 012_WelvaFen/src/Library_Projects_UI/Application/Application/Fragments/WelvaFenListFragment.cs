/*
 * Shows the user's contacts that are in WelvaFen in an Android ListView, with invite-friends
 * header and footer rows, an empty-list view and, when tutorial logic allows, a capped number of
 * non-WelvaFen contacts. Contacts arrive through SetNewContactsList, which can run before or after
 * the views exist; the flags m_IsFragmentAlreadyCreated and m_IsContactsListAlreadyRead let
 * whichever side finishes second build the adapter. A search filters the WelvaFen list on a worker
 * thread, sorts it and hands it to the adapter on the UI thread, dropping results whose search
 * text no longer matches the search box. When scrolling stops or the list is refreshed, the
 * visible range is sent to the main activity to request contact states, and ParseStatesResponse
 * and ContactStateUpdated write the returned states back into the adapter's contacts. It also
 * supplies the title-bar icons, the top menu and the sort dialog for this tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;

using DataObjects.DataBaseObjects;

using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.InviteFriends;
using WelvaFen.Logics.PhoneStates;
using WelvaFen.UI;

using SharedCommuncationObjects;
using SharedCommuncationObjects.ExternalClassInterfaces;

using Color = Android.Graphics.Color;
using Application = Android.App.Application;

namespace WelvaFen.Fragments
{
    public class WelvaFenListFragment : BaseFragment

    {
        private const string TAG = "WelvaFenListFragment";
        ListView m_ListView;
        View m_RootView;
        LayoutInflater m_LayoutInflater;
        ViewGroup m_ListEmptyViewGroup;
        WelvaFenListAdapter m_WelvaFenListAdapter;
        /// <summary>
        /// Filled by ContactsLogics in SetNewContactsList, then replaced by SetNonWelvaFenContacts
        /// with a trimmed list, or cleared when no non-WelvaFen contacts are to be shown.
        /// </summary>
        List<Contact> m_NonWelvaFenContactsList;
        List<Contact> m_WelvaFenContactList;
        View m_ListView_HeaderView;
        /// <summary>
        /// Set once the views are wired up in OnActivityCreated; together with
        /// m_IsContactsListAlreadyRead it decides whether the adapter can be built yet.
        /// </summary>
        bool m_IsFragmentAlreadyCreated;
        bool m_IsContactsListAlreadyRead;
        ViewGroup m_InviteFriendsTopViewGroup;

        /// <summary>
        /// Passed by ref to ContactsListHelper.GetContactsAroundMyScrollingLocation, which can
        /// update it between requests; (-1, -1) is the value UpdateCurrentContactsInThread restores
        /// when a resend is forced.
        /// </summary>
        ContactsListHelper.ListPostion m_PreviousListPosition = new ContactsListHelper.ListPostion(-1, -1);

        /// <summary>
        /// Android re-creates fragments through a public parameterless constructor, so here the
        /// main activity is taken from the global context; the cast throws if that context is not a
        /// MainActivity.
        /// </summary>
        public WelvaFenListFragment()

		{
            Logger.i(TAG, "C'tor 1 Started");
            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }
            
        /// <summary>
        /// OnActivityCreated still falls back to the hosting Activity if m_MainActivity is null
        /// after this constructor.
        /// </summary>
        public WelvaFenListFragment(MainActivity mainActivity)
		: base (mainActivity)
		{
            Logger.i(TAG, "C'tor 2 Called");
        }

        /// <summary>
        /// The inflater is kept because OnActivityCreated inflates the header, footer and empty
        /// views with it; attachToRoot is false so the fragment manager attaches the root view
        /// itself.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            Logger.i(TAG, "OnCreateView Started");
            m_LayoutInflater = inflater;
            m_RootView = inflater.Inflate(Resource.Layout.fragment_list, container, false);

            m_ListView_HeaderView = inflater.Inflate(Resource.Layout.main_activity_listview_top_padding, container, false);
            Logger.i(TAG, "OnCreateView Finished");
            return m_RootView;
        }

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
            Logger.i(TAG, "OnActivityCreated Started");
			base.OnActivityCreated (savedInstanceState);
			if (m_MainActivity == null)
			{
				m_MainActivity = Activity as MainActivity;
			}
            // Reset so that the first SetContactsListToAdapter after the views are recreated tells
            // the main activity again that loading finished.
            m_IsFragmentContentAlreadyDisplayed = false;
            // Resolves a theme attribute to a packed ARGB int, which the Color constructor turns
            // back into a color.
            int fragment_background = ResourcesUtils.resolveData(m_MainActivity, Resource.Attribute.welvafen_fragment_background_color);
            m_RootView.SetBackgroundColor(new Color(fragment_background));
            m_ListView = m_RootView.FindViewById<ListView>(Android.Resource.Id.List);
            m_ListView.FastScrollEnabled = true;

            // The list is passed as parent only so layout params are resolved; the view is not
            // attached here but added as a header below.
            m_InviteFriendsTopViewGroup = (ViewGroup)m_LayoutInflater.Inflate(Resource.Layout.fragment_welvafen_invite_friends_top, m_ListView, attachToRoot: false);
            ViewGroup invite_friends_bottom_view_group = (ViewGroup)m_LayoutInflater.Inflate(Resource.Layout.fragment_welvafen_invite_friends_bottom, m_ListView, attachToRoot: false);
            // Header and footer are added before any adapter is assigned; on older Android
            // versions ListView rejects AddHeaderView once an adapter is set.
            m_ListView.AddHeaderView(m_InviteFriendsTopViewGroup);
            m_ListView.AddFooterView(invite_friends_bottom_view_group);

            // If SetNewContactsList ran before the views existed, its call returned early because
            // m_ListView was null, so the non-WelvaFen trimming and header placement are applied
            // here.
            SetNonWelvaFenContacts();
            m_ListView.ScrollStateChanged += listView_ScrollStateChanged;

            // empty list
            m_ListEmptyViewGroup = (ViewGroup)m_LayoutInflater.Inflate(Resource.Layout.fragment_welvafen_list_empty, m_ListView, attachToRoot: false);
            m_ListEmptyViewGroup.Visibility = ViewStates.Gone;
            // ListView shows this view instead of itself whenever its adapter is empty, so it must
            // sit in the same parent; it starts as Gone and ListView toggles its visibility.
            m_ListView.EmptyView = m_ListEmptyViewGroup;
            ((ViewGroup)m_ListView.Parent).AddView(m_ListEmptyViewGroup);
            m_ListEmptyViewGroup.FindViewById<ImageView>(Resource.Id.empty_list_imageview).Visibility = ViewStates.Visible;
            m_ListEmptyViewGroup.FindViewById<TextView>(Resource.Id.empty_list_textview).Visibility = ViewStates.Gone;

            // The bottom footer and the empty view each have a search-in-all-contacts button, and
            // both hand the search to the contacts tab.
            invite_friends_bottom_view_group.FindViewById<LinearLayout>(Resource.Id.btnSearchInAllContacts).Click += searchInAllContactsButton_Click;
            m_ListEmptyViewGroup.FindViewById<LinearLayout>(Resource.Id.btnSearchInAllContacts2).Click += searchInAllContactsButton_Click;

            RelativeLayout InviteFriendsButtonFooter = m_InviteFriendsTopViewGroup.FindViewById<RelativeLayout>(Resource.Id.btn_invite_friends_linear_layout);
            InviteFriendsButtonFooter.Tag = "WelvaFenTab";
            // Each of the three invite buttons has its own handler only so that the analytics
            // label records where the invite started.
            InviteFriendsButtonFooter.Click += btnInvite_Click;

            LinearLayout InviteFriendsButtonHeader = invite_friends_bottom_view_group.FindViewById<LinearLayout>(Resource.Id.btn_invite_friends_linear_layout);
            InviteFriendsButtonFooter.Tag = "WelvaFenSearch";
            InviteFriendsButtonHeader.Click += btnInvite2_Click;

            LinearLayout InviteFriendsButtonOnEmpty = m_ListEmptyViewGroup.FindViewById<LinearLayout>(Resource.Id.btn2_invite_friends_linear_layout2);
            InviteFriendsButtonFooter.Tag = "WelvaFenSearch";
            InviteFriendsButtonOnEmpty.Click += btnInvite22_Click;

            m_IsFragmentAlreadyCreated = true;

            // Contacts were read before the views existed, so the adapter is built now with an
            // empty search.
            if (m_IsContactsListAlreadyRead)
            {
                CreateAdapterAndSearchContacts("");
            }

            Logger.i(TAG, "OnActivityCreated Finished");
        }

        /// <summary>
        /// Marks scrolling as off before the idle scroll state is simulated, so the deferred
        /// refresh, visible-position capture and state request all run on return to the fragment.
        /// </summary>
        public override void OnResume()
        {
            Logger.i(TAG, "OnResume Started");
            m_IsFragmentAlreadyCreated = true;
            m_MainActivity.IsScrolling = false;
            base.OnResume();
            // 0 is the idle scroll state; see listView_ScrollStateChanged.
            listView_ScrollStateChanged(null, 0);
            Logger.i(TAG, "OnResume Finished");
        }

        /// <summary>
        /// Row animations come from a shared GlobalUI resource, so they are stopped whenever the
        /// fragment leaves the screen.
        /// </summary>
        public override void OnPause()
        {
            Logger.i(TAG, "OnResume Started");

            // stop animation of the WelvaFen rows
            GlobalUI.Resources.s_WelvaFenListRow.StopAnimations();

            base.OnPause ();
            Logger.i(TAG, "OnResume Finished");
        }

        /// <summary>
        /// Rebuilds both contact lists from ContactsLogics, applies the non-WelvaFen trimming, and
        /// builds the adapter with the current search only when the views already exist; otherwise
        /// OnActivityCreated does it later.
        /// </summary>
        public override void SetNewContactsList()
        {
            Logger.i(TAG, "SetNewContactsList Started");
            m_WelvaFenContactList = new List<Contact>();
            m_NonWelvaFenContactsList = new List<Contact>();
            ContactsLogics.FillWelvaFenAndNonWelvafenContactsLists(m_MainActivity, m_WelvaFenContactList, m_NonWelvaFenContactsList);
            SetNonWelvaFenContacts();

            // Set even when the fragment is not created yet, so OnActivityCreated knows to build
            // the adapter.
            m_IsContactsListAlreadyRead = true;
            if (!m_IsFragmentAlreadyCreated)
            {
                Logger.i(TAG, "SetNewContactsList Finished - fragment is not created yet");
                return;
            }

            CreateAdapterAndSearchContacts(m_MainActivity.GetCurrentSearch());
            Logger.i(TAG, "SetNewContactsList Finished");
        }

        /// <summary>
        /// Decides whether non-WelvaFen contacts appear in this tab and where the invite-friends
        /// header goes; it does nothing until the list view and both lists exist, which is why it
        /// is called from both OnActivityCreated and SetNewContactsList.
        /// </summary>
        public void SetNonWelvaFenContacts()
        {
             Logger.i(TAG, "SetNonWelvaFenContacts Started");
            if (m_ListView == null)
            {
                Logger.i(TAG, "SetNonWelvaFenContacts Finished - fragment not ready yet");
                return;
            }

            if (m_WelvaFenContactList == null)
            {
                Logger.i(TAG, "SetNonWelvaFenContacts Finished - fragment not ready yet");
                return;
            }

            if (m_NonWelvaFenContactsList == null)
            {
                Logger.i(TAG, "SetNonWelvaFenContacts Finished - fragment not ready yet");
                return;
            }

            // The number of non-WelvaFen contacts to show depends on how many WelvaFen contacts
            // the user has; 0 means none are shown.
            int numberOfNonWelvaFenContactsToDisplay = WelvaFen.Logics.ApplicationTutorial.ApplicationTutorialLogics.GetInstance(m_MainActivity)
                .GetNumberOfNonWelvaFenContactsToDisplayInWelvaFenTab(m_WelvaFenContactList.Count);
            // When non-WelvaFen contacts are shown, the top invite header is removed and the list
            // is reloaded from InviteFriendsLogics, then cut to its first N entries; for example N
            // = 3 with 10 numbers keeps the first 3, and N = 5 with 2 numbers keeps both.
            if (numberOfNonWelvaFenContactsToDisplay != 0)
            {
                m_MainActivity.RunOnUiThread(
                    delegate {
                        // invite friends should be in result lists only
                        m_ListView.RemoveHeaderView(m_InviteFriendsTopViewGroup);
                    }
                );
                m_NonWelvaFenContactsList = WelvaFen.Logics.InviteFriends.InviteFriendsLogics.GetMobileNonWelvafenPhoneNumbers(m_MainActivity);

                // remove unnecessary previous contacts from list
                List<WelvaFen.Logics.Contacts.Contact> fixedList = new List<WelvaFen.Logics.Contacts.Contact>();
                for (int index = 0; index < numberOfNonWelvaFenContactsToDisplay && index < m_NonWelvaFenContactsList.Count; index++)
                {
                    fixedList.Add(m_NonWelvaFenContactsList[index]);
                }
                m_NonWelvaFenContactsList = fixedList;

            }
            else
            {
                // With nothing to show, the header is removed and then added again, so it ends up
                // in the list once whether or not it was already there.
                m_NonWelvaFenContactsList.Clear();
                m_MainActivity.RunOnUiThread(
                    delegate {
                        // invite friends yet not active
                        m_ListView.RemoveHeaderView(m_InviteFriendsTopViewGroup);
                        m_ListView.AddHeaderView(m_InviteFriendsTopViewGroup);
                    }
                );
            }
            Logger.i(TAG, "SetNonWelvaFenContacts Finished");
        }

        void btnInvite_Click(object sender, EventArgs e)
        {
            BtnInvite_Click("WelvaFenTab");
        }

        void btnInvite2_Click(object sender, EventArgs e)
        {
            BtnInvite_Click("WelvaFenSearchBottom");
        }

        void btnInvite22_Click(object sender, EventArgs e)
        {
            BtnInvite_Click("WelvaFenSearchAfterSearch");
        }

        /// <summary>
        /// Closes the search keyboard before opening the invite screen, then logs the invite with
        /// the label of the button that started it.
        /// </summary>
        public void BtnInvite_Click(string label)
        {
            Logger.i(TAG, "m_BtnInvite_Click Started");
            m_MainActivity.HideSearchKeyboard();
            InviteToAppManager.ShowInviteToAppFragment(m_MainActivity);
            Analytics_Fragments_WithContacts.InviteActionWithLabel(AnalyticsActionType.eSendInvite, label);
            Logger.i(TAG, "m_BtnInvite_Click Finished");
        }

        /// <summary>
        /// Rows are redrawn after a connectivity change so the adapter can show the new state;
        /// nothing happens before an adapter exists.
        /// </summary>
        public override void SetInternet(bool isConnected)
        {
            base.SetInternet(isConnected);
            if (m_WelvaFenListAdapter != null)
            {
                Adapter_NotifyDataSetChanged();
            }

        }

        void searchInAllContactsButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "searchInAllContactsButton_Click Started");
            m_MainActivity.SearchFromTabWelvaFenToTabContacts();
            Logger.i(TAG, "searchInAllContactsButton_Click Finished");
        }

        /// <summary>
        /// Picks the adapter type, assigns it to the list on the UI thread and runs the search off
        /// the main thread; m_WelvaFenContactList must already be filled, which holds for both
        /// callers because they run only after SetNewContactsList.
        /// </summary>
        public void CreateAdapterAndSearchContacts(string searchText)
        {
            Logger.i(TAG, "CreateAdapterAndSearchContacts Started");
            if (m_MainActivity == null)
            {
                Logger.i(TAG, "SearchContact Finished - no main activity");
                return;
            }

            // Below the tutorial minimum a different adapter is used; for example with a minimum
            // of 3 and 2 WelvaFen contacts, WelvaFenListAdapterFewOrNoneContacts is chosen.
            if (m_WelvaFenContactList.Count < WelvaFen.Logics.ApplicationTutorial.ApplicationTutorialLogics.GetInstance(m_MainActivity).GetMinimumNumberOfWelvafenContacts())
            {
                // show empty list - for the PR
                m_WelvaFenListAdapter = new WelvaFenListAdapterFewOrNoneContacts(m_MainActivity, m_LayoutInflater, this);
            }
            else
            {
                m_WelvaFenListAdapter = new WelvaFenListAdapter(m_MainActivity, m_LayoutInflater, this);
            }
            m_MainActivity.RunOnUiThread(
                delegate
                {
                    m_ListView.Adapter = m_WelvaFenListAdapter;
                }
            );
            // Filtering and sorting run on a pool thread when called from the main looper; a
            // caller already on a worker thread runs them inline.
            if (Looper.MyLooper() == Looper.MainLooper)
                ThreadPool.QueueUserWorkItem(o => SearchContactsInThread(searchText));
            else
                SearchContactsInThread(searchText);
            Logger.i(TAG, "CreateAdapterAndSearchContacts Finished");
        }

        /// <summary>
        /// Searches are ignored until CreateAdapterAndSearchContacts has built an adapter, because
        /// the results have nowhere to go.
        /// </summary>
        public override void SearchContacts(string searchText)
        {
            Logger.i(TAG, "SearchContact Started");
            if (m_MainActivity == null)
            {
                Logger.i(TAG, "SearchContact Finished - no main activity");
                return;
            }
            if (m_WelvaFenListAdapter == null)
            {
                Logger.i(TAG, "SearchContact Finished - adapter yet not ready");
                return;
            }

            Logger.i(TAG, "SearchContact Started");
            if (Looper.MyLooper() == Looper.MainLooper)
                ThreadPool.QueueUserWorkItem(o => SearchContactsInThread(searchText));
            else
                SearchContactsInThread(searchText);
            Logger.i(TAG, "SearchContact Finished");
        }

        /// <summary>
        /// Filters the WelvaFen contacts for searchText and passes the result on for sorting and
        /// display; searchText must be non-null, as its Length is read.
        /// </summary>
        private void SearchContactsInThread(string searchText)
        {
            Logger.i(TAG, "SearchContactsInThread Started");

            // empty contacts list - cant do any search
            if (m_WelvaFenContactList == null || m_WelvaFenContactList.Count == 0)
            {
                Logger.i(TAG, "SearchContactsInThread Finished - no contacts");
                SortAndSetContactsListToAdapter(null, m_NonWelvaFenContactsList, m_MainActivity.searchText);
                return;
            }

            // A non-empty search is stored on the main activity and leaves the non-WelvaFen
            // contacts out of the results; an empty search stores an empty string and shows both
            // full lists.
            if (searchText.Length > 0)
            {
                Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.eWelvaFen, AnalyticsActionType.eSearchBegan);

                m_MainActivity.searchText = searchText;
                List<Contact> searchedContacts = m_WelvaFenContactList.FindAll(s => FindContact(s, searchText));

                SortAndSetContactsListToAdapter(searchedContacts, null, searchText);
            }
            else
            {
                m_MainActivity.searchText = string.Empty;
                SortAndSetContactsListToAdapter(m_WelvaFenContactList, m_NonWelvaFenContactsList, searchText);
            }
            Logger.i(TAG, "SearchContactsInThread Finished");
        }

        public override int GetContactListCountForThisFragment()
        {
            return m_WelvaFenContactList.Count;
        }

        /// <summary>
        /// Shows the result count, sorts the WelvaFen contacts by the saved sort type and pushes
        /// both lists to the adapter, then scrolls to the first row below the headers.
        /// </summary>
        private void SortAndSetContactsListToAdapter(List<Contact> welvaFenContactsListToSetToAdapter, List<Contact> nonWelvaFenContactsListToSetToAdapter, string search_text)
        {
            Logger.i(TAG, "SortAndSetContactsListToAdapter Started");
            m_MainActivity.RunOnUiThread(
                delegate
                {
                    // The count is posted before sorting, so the search bar can show it while the
                    // list is still being prepared; a null or empty list counts as 0.
                    m_MainActivity.SetSearchAmountText( welvaFenContactsListToSetToAdapter.IsNullOrEmpty() ? 0 : welvaFenContactsListToSetToAdapter.Count);
                }
            );

            // Null or empty results skip the sort and the scroll reset, and the adapter receives
            // an empty list in place of null.
            if (welvaFenContactsListToSetToAdapter.IsNullOrEmpty())
            {
                SetContactsListToAdapter(new List<Contact>(), nonWelvaFenContactsListToSetToAdapter, search_text);
                Logger.i(TAG, "SortAndSetContactsListToAdapter Finished - no contacts to display");
                return;
            }

            ContactsSortType sortType = (ContactsSortType)WelvaFenSharedPreferences.GetContactSortType_WelvaFenList();
            welvaFenContactsListToSetToAdapter = SortContactsLogics.SortContactsByType(m_MainActivity, sortType, welvaFenContactsListToSetToAdapter, 20);
            SetContactsListToAdapter(welvaFenContactsListToSetToAdapter, nonWelvaFenContactsListToSetToAdapter, search_text);

            m_MainActivity.RunOnUiThread(
                delegate
                {
                    m_ListView.SetSelectionAfterHeaderView();

                }
                );
            Logger.i(TAG, "SortAndSetContactsListToAdapter Finished");
        }

        /// <summary>
        /// Pushes lists into the adapter on the UI thread, unless the search they were computed for
        /// is no longer the text in the search box.
        /// </summary>
        private void SetContactsListToAdapter(List<Contact> welvaFenContactsList, List<Contact> nonWelvaFenContactsList, string searchText)
        {
            Logger.i(TAG, "SetContactsListToAdapter Started");
            if (m_WelvaFenListAdapter == null)
            {
                Logger.i(TAG, "SetContactsListToAdapter Finished - no adapter");
                return;
            }

            // Drops stale results: if the user typed "an" and then "ann", results for "an" that
            // arrive after the box shows "ann" are discarded.
            if (((TextView)m_MainActivity.m_SearchEditText).Text != searchText)
            {
                Logger.i(TAG, "SetContactsListToAdapter Finished - it is already another search");
                return;
            }

            m_MainActivity.RunOnUiThread(
                delegate
                {
                    m_WelvaFenListAdapter.SetContactsList(welvaFenContactsList, nonWelvaFenContactsList);
                    // While the list is scrolling the data is stored but not redrawn; the idle
                    // case in listView_ScrollStateChanged redraws it and requests states later.
                    if ( ! m_MainActivity.IsScrolling)
                    {
                        Adapter_NotifyDataSetChanged();
                        UpdateCurrentContacts(true);
                    }
                });

            // set loading off on the splash screen
            if (!m_IsFragmentContentAlreadyDisplayed)
            {
                m_IsFragmentContentAlreadyDisplayed = true;
                m_MainActivity.FragmentFinishedLoadingContacts(this);
            }

            Logger.i(TAG, "SetContactsListToAdapter Finished");
        }

        /// <summary>
        /// Case-insensitive substring match against display name, title, company and phonetic name,
        /// in that order; the first matching field returns true, so "jo" matches a contact whose
        /// DisplayName is "John", and empty fields are skipped.
        /// </summary>
        private bool FindContact(Contact contact, string searchString)
        {
            if (!string.IsNullOrEmpty(contact.DisplayName) && contact.DisplayName.ToUpper().Contains(searchString.ToUpper()))
            {
                return true;
            }

            if (!string.IsNullOrEmpty(contact.Title) && contact.Title.ToUpper().Contains(searchString.ToUpper()))
            {
                return true;
            }

            if (!string.IsNullOrEmpty(contact.Company) && contact.Company.ToUpper().Contains(searchString.ToUpper()))
            {
                return true;
            }

            if (!string.IsNullOrEmpty(contact.PhoneticName) && contact.PhoneticName.ToUpper().Contains(searchString.ToUpper()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// For each returned state, every adapter contact with that normalized phone number that is
        /// in WelvaFen gets the state copied in and is recorded in m_OutdatedContactsInfo; one
        /// number can match several contacts.
        /// </summary>
        public async override Task ParseStatesResponse(List<DataObjects.DataBaseObjects.State> result)
        {
            Logger.i(TAG, "ParseStatesResponse Started");
            // Cleared first so only contacts from this response are tracked.
            m_OutdatedContactsInfo.Clear();
           foreach (DataObjects.DataBaseObjects.State state in result)
            {
                List<Contact> foundContacts = m_WelvaFenListAdapter.GetContactsList().FindWelvaFenContactByNormalizedPhone(state.PhoneNumber);
                foreach (WelvaFen.Logics.Contacts.Contact foundContact in foundContacts)
                {
                    if (foundContact != null && foundContact.IsInWelvaFen)
                    {
                        ContactsListHelper.UpdateStateLikeObjectFromState(state, foundContact);
                        m_OutdatedContactsInfo.Add(foundContact, state);
                        // update insnatce of welvafen contacts - stop animation
                        await ContactsLogics.GetInstance().UpdateWelvafenContactFromContactAsync(foundContact);
                    }
                }
            }
            // The list is redrawn once after all states are applied, and again after
            // m_OutdatedContactsInfo finishes its wait-and-update.
            Adapter_NotifyDataSetChanged();

            await m_OutdatedContactsInfo.WaitAndUpdate();
            Adapter_NotifyDataSetChanged();

            Logger.i(TAG, "ParseStatesResponse Finished");
        }

        /// <summary>
        /// Applies a single pushed state to every adapter contact whose normalized number equals
        /// the state's phone number, marks each as in WelvaFen and in normal internet mode, and
        /// redraws after each one; without an adapter or contact list it only logs.
        /// </summary>
        public async override void ContactStateUpdated(DataObjects.DataBaseObjects.State state)
        {
            Logger.i(TAG, "ContactStateUpdated Started");
            if (state != null && m_WelvaFenListAdapter != null && m_WelvaFenListAdapter.GetContactsList() != null)
            {
                var foundContacts = m_WelvaFenListAdapter.GetContactsList().Where(x => x != null).Where(s => s.NormalizedPhoneNum == state.PhoneNumber).ToList();
                foreach (WelvaFen.Logics.Contacts.Contact foundContact in foundContacts)
                {
                    if ( foundContact != null)
                    {
                        state.SaveToExternalObject(foundContact);
                        foundContact.IsInWelvaFen = true;
                        foundContact.InternetMode = InternetMode.eNormalMode;
                        // Removed so this contact is no longer tracked as outdated in
                        // m_OutdatedContactsInfo.
                        m_OutdatedContactsInfo.Remove(foundContact);
                        // update instnace of welvafen contacts - stop animation
                        await ContactsLogics.GetInstance().UpdateWelvafenContactFromContactAsync(foundContact);
                        AndroidHelpers.SetContactSuggestedAction(foundContact, m_MainActivity);
                        Adapter_NotifyDataSetChanged();

                    }
                }
            }
            Logger.i(TAG, "ContactStateUpdated Finished");
        }

        /// <summary>
        /// Only a change of WelvaFen membership edits the list: a joining contact gets its WelvaFen
        /// properties filled and is added once, a leaving one is removed, and the list is sorted
        /// again.
        /// </summary>
        public override void UpdateContactDetails(Contact contact, ContactUpdatedDetails_Base updatedContact, bool activeFragment)
        {
            Logger.i(TAG, "UpdateContactDetails Started");
            if (updatedContact is ContactUpdatedDetails_IsInWelvaFen && m_WelvaFenContactList != null)
            {
                if (contact.IsInWelvaFen)
                {
                    // is not containing this contact - add it
                    ContactsLogics.FillContactWithWelvaFenProperties(contact);
                    m_WelvaFenContactList.AddIfNotExist(contact);
                }
                else
                {
                    m_WelvaFenContactList.Remove(contact);
                }

                ContactsSortType sortType = (ContactsSortType)WelvaFenSharedPreferences.GetContactSortType_WelvaFenList();
                m_WelvaFenContactList = SortContactsLogics.SortContactsByType(m_MainActivity, sortType, m_WelvaFenContactList, 20);
            }

            if (m_WelvaFenListAdapter != null)
            {
                // fix sort
                SetContactsListToAdapter(m_WelvaFenContactList, m_NonWelvaFenContactsList, m_MainActivity.searchText);
            }
            Logger.i(TAG, "UpdateContactDetails Finished");
        }

        /// <summary>
        /// Converts the ScrollState enum to its int value so OnResume can reuse the same handler
        /// with a plain 0.
        /// </summary>
        public void listView_ScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            listView_ScrollStateChanged(sender, (int)e.ScrollState);
        }

        /// <summary>
        /// Android scroll states are 0 for idle, 1 for touch scrolling and 2 for fling; each
        /// non-idle state marks the activity as scrolling, which makes SetContactsListToAdapter
        /// defer redraws.
        /// </summary>
        public void listView_ScrollStateChanged(object sender, int scrollState)
        {
            Logger.i(TAG, "listView_ScrollStateChanged Started");
            switch (scrollState)
            {
                //Looking for an event when we've stoped scrolling
                case 0:
                    // On idle, the visible range is saved for the state request, deferred adapter
                    // changes are redrawn and states are requested without forcing a resend.
                    m_MainActivity.IsScrolling = false;
                    m_FirstVisiblePosition = m_ListView.FirstVisiblePosition;
                    m_LastVisiblePosition = m_ListView.LastVisiblePosition;

                    Adapter_NotifyDataSetChanged();
                    UpdateCurrentContacts(false);
                    break;
                // touch scrolling
                case 1:
                    m_MainActivity.IsScrolling = true;
                    m_MainActivity.HideSearchKeyboard();
                    m_MainActivity.ShowUpdateBar(true, false);
                    break;
                default:
                     m_MainActivity.IsScrolling = true;
                     break;
            }
            Logger.i(TAG, "listView_ScrollStateChanged Finished");
        }

        /// <summary>
        /// State requests are prepared off the main thread; a caller already on a worker thread
        /// runs them inline.
        /// </summary>
        public override void UpdateCurrentContacts(bool forceResend = false)
        {
            Logger.i(TAG, "UpdateCurrentContacts Started");
            if (Looper.MyLooper() == Looper.MainLooper)
                ThreadPool.QueueUserWorkItem(o => UpdateCurrentContactsInThread(forceResend));
            else
                UpdateCurrentContactsInThread(forceResend);
            Logger.i(TAG, "UpdateCurrentContacts Finsihed");
        }

        /// <summary>
        /// Asks the main activity for the states of the contacts around the visible range; nothing
        /// happens before an adapter exists.
        /// </summary>
        private void UpdateCurrentContactsInThread(bool forceResend = false)
        {
            Logger.i(TAG, "UpdateCurrentContactsInThread Started");
            if (m_WelvaFenListAdapter == null)
            {
                Logger.i(TAG, "UpdateCurrentContactsInThread Finished - no contacts");
                return;
            }
            // A forced resend restores the initial (-1, -1) position so the helper does not
            // compare against the previous range.
            if (forceResend)
                m_PreviousListPosition = new ContactsListHelper.ListPostion(-1, -1);

            RequestContactsStates contactStatesRequest = ContactsListHelper.GetContactsAroundMyScrollingLocation(ref m_PreviousListPosition, m_WelvaFenListAdapter.GetContactsList(), m_FirstVisiblePosition, m_LastVisiblePosition);

            // The request is sent only when the helper returned one that has data to update.
            if (contactStatesRequest != null && contactStatesRequest.IsContainsDataForUpdate)
            {
                m_MainActivity.GetContactsFullState(contactStatesRequest, this);
            }

            Logger.i(TAG, "UpdateCurrentContactsInThread Finished");
        }

        /// <summary>
        /// Requests states for the visible rows when the tab is shown, but only after both the
        /// views and the contact lists are ready.
        /// </summary>
        public override void FragmentToBeDisplayed_InThread()
        {
            Logger.i(TAG, "FragmentToBeDisplayed_InThread Started");
            if (!m_IsFragmentAlreadyCreated)
            {
                Logger.i(TAG, "FragmentToBeDisplayed_InThread Finished - not yet ready");
                return;
            }

            if (!m_IsContactsListAlreadyRead)
            {
                Logger.i(TAG, "FragmentToBeDisplayed_InThread Finished - not yet ready");
                return;
            }

            UpdateCurrentContacts(true);
            Logger.i(TAG, "FragmentToBeDisplayed_InThread Finished");
        }

        public override void ScrollToPosition(int pos)
        {
            Logger.i(TAG, "ScrollToPosition Started");
            // Smooth-scrolls so the row at pos sits at the top of the list, with no offset.
            m_ListView.SmoothScrollToPositionFromTop(pos, 0);
            Logger.i(TAG, "ScrollToPosition Finished");
        }

        public override bool GetShowUserUpdateBottomRow()
        {
            Logger.i(TAG, "GetShowUserUpdateBottomRow Called");
            return true;
        }

        public override string GetLeftTitleText()
        {
            Logger.i(TAG, "GetLeftTitleText Called");
            return m_MainActivity.Resources.GetString(Resource.String.WelvaFen);
        }

        /// <summary>
        /// Title-bar slot 3 shows the empty icon but still gets the search click listener; slot 4
        /// shows the search icon with the same listener type.
        /// </summary>
        public override Drawable GetRightTitleOperation3Image()
        {
            Logger.i(TAG, "GetRightTitleOperation3Image Called");
            return ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconEmpty);
        }

        public override View.IOnClickListener GetRightTitleOperation3ClickListener()
        {
            Logger.i(TAG, "GetRightTitleOperation3ClickListener Called");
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

        /// <summary>
        /// Adds one item whose id is the string resource sort_contacts and whose title is
        /// sort_welvafen_contacts; HandlerTopMenuOptions matches items by those string resource
        /// ids.
        /// </summary>
        public override bool GetTopMenuOptions(IMenu menu)
        {
            int menu_welvafen_contacts_id = Resource.String.sort_welvafen_contacts;
            menu.Add(0, Resource.String.sort_contacts, 0, menu_welvafen_contacts_id).SetOnMenuItemClickListener(m_MainActivity);
            return true;
        }

        public override bool HandlerTopMenuOptions(IMenuItem item)
        {
            if (item.ItemId == Resource.String.addContact)
            {
                WelvaFen.Logics.MoreActions.ActionAddNewContact(m_MainActivity, null);
                Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.eNull, "", AnalyticsWindowType.eWelvaFen);
                return true;
            }

            if (item.ItemId == Resource.String.sort_contacts)
            {
                // The order of these two choices must match the numeric values of
                // ContactsSortType, because the saved sort type is used as the checked index and
                // the chosen index is saved directly.
                String[] itemArray_WelvaFen = {Application.Context.Resources.GetString(Resource.String.name), Application.Context.Resources.GetString(Resource.String.favorites_and_most_contacted)};

                ContactsSortType sortType = (ContactsSortType)WelvaFenSharedPreferences.GetContactSortType_WelvaFenList();
                // custom dialog
                AlertDialog.Builder builder1 = new AlertDialog.Builder(m_MainActivity);
                // Declared before the lambda so the click handler can dismiss the dialog; it is
                // assigned by Create before the dialog is shown, so before any click.
                AlertDialog alertDialog = null;
                builder1.SetTitle(Application.Context.Resources.GetString(Resource.String.sort_by));
                builder1.SetSingleChoiceItems(itemArray_WelvaFen, (int)sortType, (object sender, DialogClickEventArgs args) =>
                {
                    int item_index = args.Which;
                    // An index of -1 means no list item was chosen, so nothing is saved.
                    if (item_index == -1)
                    {
                        return;
                    }

                    WelvaFenSharedPreferences.SetContactsSortType_WelvaFenList(item_index);
                    // display sorted list now
                    SearchContacts(m_MainActivity.GetCurrentSearch());
                    alertDialog.Dismiss();
                });
                alertDialog = builder1.Create();
                alertDialog.Show();

                return true;
            }
            return false;
        }

        public override AnalyticsWindowType GetMainAnalyticsFragmentName()
        {
            return AnalyticsWindowType.eWelvaFen;
        }
        /// <summary>
        /// NotifyDataSetChanged must run on the UI thread, so it is called directly from the main
        /// looper and posted otherwise; nothing happens before an adapter exists.
        /// </summary>
        private void Adapter_NotifyDataSetChanged()
        {

            if (m_WelvaFenListAdapter != null)
            {
                if (Looper.MyLooper() == Looper.MainLooper)
                    m_WelvaFenListAdapter.NotifyDataSetChanged();
                else
                {
                    m_MainActivity.RunOnUiThread(
                        delegate
                        {
                            m_WelvaFenListAdapter.NotifyDataSetChanged();
                        }
                        );

                }
            }
        }

        /// <summary>
        /// Reports the number of WelvaFen contacts, falling back to the base value before the list
        /// is read.
        /// </summary>
        public override int GetSearchAmount()
        {
            if (m_WelvaFenContactList != null)
            {
                return m_WelvaFenContactList.Count;
            }
            return  base.GetSearchAmount();
        }
    }
}
