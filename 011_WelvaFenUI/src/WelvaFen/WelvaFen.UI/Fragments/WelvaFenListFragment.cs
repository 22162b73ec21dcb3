/*
 * Shows the device contacts that are in WelvaFen, plus a short list of contacts that are not, with
 * invite and search-in-all-contacts buttons around the list. SetNewContactsList splits the
 * contacts into the two lists and SetNonWelvaFenContacts trims the non-member list. Whichever of
 * OnActivityCreated and SetNewContactsList runs second builds the adapter, using the
 * m_IsFragmentAlreadyCreated and m_IsContactsListAlreadyRead flags. Searches run off the UI
 * thread, then filter and sort the lists and hand them to the adapter on the UI thread. When
 * scrolling stops or the fragment resumes, the states of the contacts near the visible rows are
 * requested through the main activity, and ParseStatesResponse and ContactStateUpdated write the
 * replies back into the contacts and the database.
 */
namespace WelvaFen.Fragments
{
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
	using Android.Support.V4.View;
	using Android.Views;
	using Android.Views.Animations;
	using Android.Widget;
	using WelvaFen.Analytics;
	using WelvaFen.Helpers;
	using WelvaFen.Logics.ApplicationTutorial;
	using WelvaFen.Logics.Contacts;
	using WelvaFen.UI.ObservableScrollView;
	using SharedCommuncationObjects;
	using DataObjects.DataBaseObjects;
	using WelvaFen.UI;
	using WelvaFen.Logics;

	public class WelvaFenListFragment : BaseFragment
	{
		// ******************************	CONSTS	****************************** //
		private const string TAG = "WelvaFenListFragment";
		// ******************************	PRIVATE MEMBERS	****************************** //
		private ObservableListView m_ListView;
		/// <summary>
		/// Inflated in OnCreateView; OnActivityCreated then finds the list view and the empty
		/// layout's parent through it, so OnCreateView must run first.
		/// </summary>
		private View m_RootView;
		private LayoutInflater m_LayoutInflater;

		/// <summary>
		/// Set as the list view's EmptyView, so the list view shows it whenever the adapter has no
		/// rows.
		/// </summary>
		private ViewGroup listEmptyLayout;
		private WelvaFenListAdapter m_WelvaFenListAdapter;

		/// <summary>
		/// Holds every contact not in WelvaFen until SetNonWelvaFenContacts cuts it down to the
		/// number the tutorial logic allows, or clears it.
		/// </summary>
		private List<Contact> m_NonWelvaFenContactsList;
		private List<Contact> m_WelvaFenContactList;
		/// <summary>
		/// Passed by ref to ContactsListHelper so each request can be compared with the last one;
		/// UpdateCurrentContactsInThread resets it to this same value when a resend is forced.
		/// </summary>
		private ContactsListHelper.ListPostion m_PreviousListPosition = new ContactsListHelper.ListPostion(-1, -1);
		private ViewGroup m_MainActivityFullLinearLayout;
		private View m_ListView_HeaderView;
		/// <summary>
		/// Set in OnActivityCreated and OnResume; together with m_IsContactsListAlreadyRead it
		/// decides which of the two entry points builds the adapter.
		/// </summary>
		private bool m_IsFragmentAlreadyCreated;
		private bool m_IsContactsListAlreadyRead;
		private ViewGroup m_InviteFriendsTopViewGroup;
		
		// ******************************	C'TOR	****************************** //

		public WelvaFenListFragment()
		{
			// The parameterless constructor takes the main activity from the global context and
			// leaves m_MainActivityFullLinearLayout null.
			Logger.i(TAG, "C'tor 1 Started");
			this.m_MainActivity = (MainActivity)Global.s_GlobalContext;
			Logger.i(TAG, "C'tor 1 Finished");
		}

		public WelvaFenListFragment(MainActivity mainActivity, ViewGroup mainActivityFullLinearLayout)
			: base(mainActivity)
		{
			Logger.i(TAG, "C'tor 2 Started");
			// Kept for OnActivityCreated, which hands it to the list view as the touch
			// interception group.
			this.m_MainActivityFullLinearLayout = mainActivityFullLinearLayout;
			Logger.i(TAG, "C'tor 2 Finished");
		}

		// ******************************	CREATE METHODS	****************************** //

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			Logger.i(TAG, "OnCreateView Started");
			this.m_LayoutInflater = inflater;
			WelvaFen.Analytics.Analytics_Fragments_Base.TrackScreen(WelvaFen.Analytics.AnalyticsWindowType.WelvaFen);
			// attachToRoot is false because the returned view is attached by the fragment's host,
			// not by this call.
			this.m_RootView = inflater.Inflate(Resource.Layout.fragment_list, container, false);
			this.m_ListView_HeaderView = inflater.Inflate(Resource.Layout.main_activity_listview_top_padding, container, false);

			Logger.i(TAG, "OnCreateView Finished");
			return m_RootView;
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			Logger.i(TAG, "OnActivityCreated Started");
			base.OnActivityCreated(savedInstanceState);
			// m_MainActivity can be null here only when the base constructor did not set it, so
			// the hosting activity is used instead.
			if (m_MainActivity == null)
			{
				m_MainActivity = (MainActivity)base.Activity;
			}

			// Reset so that the first SetContactsListToAdapter after this call reports to the main
			// activity again through FragmentFinishedLoadingContacts.
			this.m_IsFragmentContentAlreadyDisplayed = false;
			int color = ResourcesUtils.resolveData(m_MainActivity, Resource.Attribute.welvafen_fragment_background_color);
			this.m_RootView.SetBackgroundColor(new Android.Graphics.Color(color));

			// Fetch ListView from layout.
			this.m_ListView = this.m_RootView.FindViewById<ObservableListView>(Android.Resource.Id.List);
			this.m_ListView.FastScrollEnabled = true;

			// Create invite friends header/footer
			this.m_InviteFriendsTopViewGroup = (ViewGroup)this.m_LayoutInflater.Inflate(Resource.Layout.fragment_welvafen_invite_friends_top, this.m_ListView, false);
			// The top view is kept in a field because SetNonWelvaFenContacts removes it later; the
			// bottom view is only needed here to wire its buttons.
			ViewGroup InviteFriendsBottomViewGroup = (ViewGroup)this.m_LayoutInflater.Inflate(Resource.Layout.fragment_welvafen_invite_friends_bottom, this.m_ListView, false);
			// Both views are added as non-selectable, so taps on them only reach their own
			// buttons.
			this.m_ListView.AddHeaderView(this.m_InviteFriendsTopViewGroup, null, false);
			this.m_ListView.AddFooterView(InviteFriendsBottomViewGroup, null, false);

			// If SetNewContactsList ran before the list view existed, its call returned early at
			// the list-view check, so the trimming of the non-member list happens here instead.
			this.SetNonWelvaFenContacts();

			this.m_ListView.ScrollStateChanged += this.listView_ScrollStateChanged;

			// The empty layout starts Gone and is added to the list view's parent, because an
			// empty view has to be in the layout for the list view to show it.
			this.listEmptyLayout = (ViewGroup)this.m_LayoutInflater.Inflate(Resource.Layout.fragment_welvafen_list_empty, this.m_ListView, false);
			this.listEmptyLayout.Visibility = ViewStates.Gone;
			this.m_ListView.EmptyView = this.listEmptyLayout;
			((ViewGroup)this.m_ListView.Parent).AddView(this.listEmptyLayout);
			ImageView empty_list_imageview = listEmptyLayout.FindViewById<ImageView>(Resource.Id.empty_list_imageview);
			empty_list_imageview.Visibility = ViewStates.Visible;
			TextView empty_list_textview = listEmptyLayout.FindViewById<TextView>(Resource.Id.empty_list_textview);
			empty_list_textview.Visibility = ViewStates.Gone;
			LinearLayout btnSearchInAllContacts = InviteFriendsBottomViewGroup.FindViewById<LinearLayout>(Resource.Id.btnSearchInAllContacts);
			btnSearchInAllContacts.Click += this.searchInAllContactsButton_Click;
			LinearLayout btnSearchInAllContacts2 = listEmptyLayout.FindViewById<LinearLayout>(Resource.Id.btnSearchInAllContacts2);
			btnSearchInAllContacts2.Click += this.searchInAllContactsButton_Click;

			RelativeLayout btnInvite = this.m_InviteFriendsTopViewGroup.FindViewById<RelativeLayout>(Resource.Id.btn_invite_friends_linear_layout);
			btnInvite.Tag = "WelvaFenTab";
			btnInvite.Click += this.btnInvite_Click;
			LinearLayout btn2Invite = InviteFriendsBottomViewGroup.FindViewById<LinearLayout>(Resource.Id.btn_invite_friends_linear_layout);
			btnInvite.Tag = "WelvaFenSearch";
			btn2Invite.Click += this.btnInvite2_Click;
			LinearLayout btn2Invite2 = listEmptyLayout.FindViewById<LinearLayout>(Resource.Id.btn2_invite_friends_linear_layout2);
			btnInvite.Tag = "WelvaFenSearch";
			btn2Invite2.Click += this.btnInvite2_Click;
			// The list view is wired to the observable-scroll callbacks only when the main
			// activity implements them.
			if (m_MainActivity is ObservableScrollViewCallbacks)
			{
				int topPaddingToTake = 0;
				ScrollUtils.addOnGlobalLayoutListener(this.m_ListView, new ObservableScrollRunnable(this.m_ListView, topPaddingToTake));

				this.m_ListView.setTouchInterceptionViewGroup((ViewGroup)m_MainActivityFullLinearLayout);
				this.m_ListView.setScrollViewCallbacks((ObservableScrollViewCallbacks)m_MainActivity);
			}

			// If the contacts were read before the view existed, the adapter is built now with an
			// empty search; otherwise SetNewContactsList builds it when it runs.
			this.m_IsFragmentAlreadyCreated = true;
			if (this.m_IsContactsListAlreadyRead)
			{
				this.CreateAdapterAndSearchContacts(string.Empty);
			}

			Logger.i(TAG, "OnActivityCreated Finished");
		}

		public void SetNewContactsList()
		{
			Logger.i(TAG, "SetNewContactsList Started");

			// Every contact goes into exactly one of the two new lists, by IsInWelvaFen; a null or
			// empty result leaves both lists empty but not null.
			List<Contact> allContacts = WelvaFen.Logics.Contacts.ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);

			this.m_WelvaFenContactList = new List<Contact>();
			this.m_NonWelvaFenContactsList = new List<Contact>();

			if (allContacts.IsNullOrEmpty() == false)
			{
				for (int i = 0; i < allContacts.Count; i++)
				{
					if (allContacts[i].IsInWelvaFen == true)
					{
						this.m_WelvaFenContactList.Add(allContacts[i]);
						continue;
					}
					this.m_NonWelvaFenContactsList.Add(allContacts[i]);
				}
			}

			// Returns early if the list view does not exist yet; OnActivityCreated repeats the
			// call once it does.
			SetNonWelvaFenContacts();

			this.m_IsContactsListAlreadyRead = true;
			// The flag is set before this check, so OnActivityCreated can see that the list is
			// ready and build the adapter itself.
			if (this.m_IsFragmentAlreadyCreated == false)
			{
				Logger.i(TAG, "SetNewContactsList Finished - fragment is not created yet");
				return;
			}

			// Uses the search text currently shown, so a reload keeps the user's filter.
			this.CreateAdapterAndSearchContacts(this.m_MainActivity.GetCurrentSearch());

			Logger.i(TAG, "SetNewContactsList Finished");
		}

		public void SetNonWelvaFenContacts()
		{
			Logger.i(TAG, "SetNonWelvaFenContacts Started");

			// All three checks must pass, since the limit depends on the WelvaFen count and the
			// trimming needs the non-member list.
			if (this.m_ListView == null)
			{
				Logger.i(TAG, "SetNonWelvaFenContacts Finished - fragment not ready yet");
				return;
			}

			if (this.m_WelvaFenContactList == null)
			{
				Logger.i(TAG, "SetNonWelvaFenContacts Finished - fragment not ready yet");
				return;
			}

			if (this.m_NonWelvaFenContactsList == null)
			{
				Logger.i(TAG, "SetNonWelvaFenContacts Finished - fragment not ready yet");
				return;
			}

			// The limit is worked out from the number of WelvaFen contacts; zero means no
			// non-members are shown at all.
			int maximumNumberOfContactsToDisplay = ApplicationTutorialLogics.GetInstance().GetNumberOfNonWelvaFenContactsToDisplayInWelvaFenTab(this.m_WelvaFenContactList.Count);
			if (maximumNumberOfContactsToDisplay != 0)
			{
				// The top invite header is removed once non-members are shown, and the removal is
				// posted because this method can run off the UI thread.
				this.m_MainActivity.RunOnUiThread(() => this.m_ListView.RemoveHeaderView(this.m_InviteFriendsTopViewGroup));
				this.m_NonWelvaFenContactsList = SortContactsLogics.SortContactsByType(ContactsSortType.MostContacted, this.m_NonWelvaFenContactsList, 20);

				List<Contact> resultList = new List<Contact>();
				// Takes the first contacts of the most-contacted order up to the limit: with a
				// limit of 5, a list of 12 keeps 5 and a list of 3 keeps all 3.
				for (int i = 0; i < maximumNumberOfContactsToDisplay && i < this.m_NonWelvaFenContactsList.Count; i++)
				{
					resultList.Add(this.m_NonWelvaFenContactsList[i]);
				}

				// The trimmed list replaces the full one, so a later call can only shorten it
				// further; only SetNewContactsList rebuilds the full list.
				this.m_NonWelvaFenContactsList = resultList;
			}
			else
			{
				this.m_NonWelvaFenContactsList.Clear();
			}

			Logger.i(TAG, "SetNonWelvaFenContacts Finished");
		}

		private void btnInvite2_Click(object sender, EventArgs e)
		{
			this.BtnInvite_Click("WelvaFenSearch");
		}

		private void btnInvite_Click(object sender, EventArgs e)
		{
			this.BtnInvite_Click("WelvaFenTab");
		}

		/// <summary>
		/// The label is sent with the analytics event so invites from the tab header can be told
		/// apart from those from the bottom or empty views.
		/// </summary>
		public void BtnInvite_Click(String lable)
		{
			Logger.i(TAG, "m_BtnInvite_Click Started");

			InviteToAppManager.ShowInviteToAppFragment((MainActivity)base.Activity);
			WelvaFen.Analytics.Analytics_Fragments_WithContacts.InviteActionWithLable(WelvaFen.Analytics.AnalyticsActionType.Invite_EmptyPageInvite, lable);

			Logger.i(TAG, "m_BtnInvite_Click Finished");
		}

		// ******************************	OVERRIDED METHODS	****************************** //
		public override void OnResume()
		{
			Logger.i(TAG, "OnResume Started");
			// Clearing IsScrolling lets SetContactsListToAdapter redraw straight away instead of
			// waiting for the list to stop scrolling.
			this.m_IsFragmentAlreadyCreated = true;
			this.m_MainActivity.IsScrolling = false;

			base.OnResume();
			// Feeding state 0 (idle) records the visible range, redraws and requests states as if
			// a scroll had just ended.
			this.listView_ScrollStateChanged(null, 0);
			Logger.i(TAG, "OnResume Finished");
		}

		public override void OnPause()
		{
			Logger.i(TAG, "OnResume Started");
			// Row animations are stopped through the shared row resource while the fragment is not
			// visible.
			GlobalUI.Resources.s_WelvaFenListRow.StopAnimations();
			base.OnPause();
			Logger.i(TAG, "OnResume Finished");

		}

		/// <summary>
		/// The connection flag is not used; the rows are only redrawn, and only once an adapter
		/// exists.
		/// </summary>
		public override void SetInternet(bool isConnected)
		{
			if (this.m_WelvaFenListAdapter != null)
			{
				this.Adapter_NotifyDataSetChanged();
			}
		}

		private void searchInAllContactsButton_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "searchInAllContactsButton_Click Started");
			m_MainActivity.SearchFromTabWelvaFenToTabContacts();
			Logger.i(TAG, "searchInAllContactsButton_Click Finished");
		}

		public void CreateAdapterAndSearchContacts(string searchText)
		{
			Logger.i(TAG, "CreateAdapterAndSearchContacts Started");
			if (this.m_MainActivity == null)
			{
				Logger.i(TAG, "SearchContact Finished - no main activity");
				return;
			}

			// Assumes the contact list has been built. For example, with a minimum of 3 and 2
			// WelvaFen contacts the few-or-none adapter is used, and with 3 or more the normal
			// one.
			if (this.m_WelvaFenContactList.Count < ApplicationTutorialLogics.GetInstance().GetMinimumNumberOfWelvafenContacts())
			{
				this.m_WelvaFenListAdapter = new WelvaFenListAdapterFewOrNoneContacts(this.m_MainActivity, this.m_LayoutInflater, this);
			}
			else
			{
				this.m_WelvaFenListAdapter = new WelvaFenListAdapter(this.m_MainActivity, this.m_LayoutInflater, this);
			}

			// The adapter is set on the UI thread, but the search below may start before that post
			// has run.
			this.m_MainActivity.RunOnUiThread(() => this.m_ListView.Adapter = this.m_WelvaFenListAdapter);

			// On the main looper the search is moved to the thread pool so filtering and sorting
			// do not block the UI; on any other thread it runs inline.
			if (Looper.MyLooper() == Android.OS.Looper.MainLooper)
			{
				System.Threading.ThreadPool.QueueUserWorkItem(o => this.SearchContactsInThread(searchText));
			}
			else
			{
				this.SearchContactsInThread(searchText);
			}

			Logger.i(TAG, "CreateAdapterAndSearchContacts Finished");
		}

		// ******************************	MEMBER METHODS	****************************** //

		public override void SearchContacts(string searchText)
		{
			Logger.i(TAG, "SearchContact Started");
			if (this.m_MainActivity == null)
			{
				Logger.i(TAG, "SearchContact Finished - no main activity");
				return;
			}

			// Before CreateAdapterAndSearchContacts has run there is nothing to show results in,
			// so the search is dropped.
			if (this.m_WelvaFenListAdapter == null)
			{
				Logger.i(TAG, "SearchContact Finished - adapter yet not ready");
				return;
			}

			Logger.i(TAG, "SearchContact Started");

			if (Looper.MyLooper() == Android.OS.Looper.MainLooper)
			{
				System.Threading.ThreadPool.QueueUserWorkItem(o => this.SearchContactsInThread(searchText));
			}
			else
			{
				this.SearchContactsInThread(searchText);
			}

			Logger.i(TAG, "SearchContact Finished");
		}

		private void SearchContactsInThread(string searchText)
		{
			Logger.i(TAG, "SearchContactsInThread Started");
			// With no WelvaFen contacts only the non-members are passed, together with the search
			// text last stored on the main activity.
			if ((this.m_WelvaFenContactList == null) || (this.m_WelvaFenContactList.Count == 0))
			{
				Logger.i(TAG, "SearchContactsInThread Finished - no contacts");
				this.SortAndSetContactsListToAdapter(null, this.m_NonWelvaFenContactsList, this.m_MainActivity.searchText);
				return;
			}

			// A non-empty search filters only WelvaFen contacts and passes null for non-members,
			// so they are not shown while searching.
			if (searchText.Length > 0)
			{
				WelvaFen.Analytics.Analytics_Fragments_WithContacts.ActionTaken(GetMainAnalyticsFragmentName(), AnalyticsActionType.TopMenu_Search);
				this.m_MainActivity.searchText = searchText;
				List<Contact> searchedList = this.m_WelvaFenContactList.FindAll(s => FindContact(s, searchText));
				this.SortAndSetContactsListToAdapter(searchedList, null, searchText);
			}
			else
			{
				// An empty search clears the stored text and shows both full lists.
				this.m_MainActivity.searchText = string.Empty;
				this.SortAndSetContactsListToAdapter(this.m_WelvaFenContactList, this.m_NonWelvaFenContactsList, searchText);
			}

			Logger.i(TAG, "SearchContactsInThread Finished");
		}

		public override int GetContactListCountForThisFragment()
		{
			return this.m_WelvaFenContactList.Count;
		}

		private void SortAndSetContactsListToAdapter(List<Contact> welvaFenContactsListToSetToAdapter, List<Contact> nonWelvaFenContactsListToSetToAdapter, string search_text)
		{
			Logger.i(TAG, "SortAndSetContactsListToAdapter Started");

			// The count shown is 0 when the WelvaFen list is null or empty.
			this.m_MainActivity.RunOnUiThread(() => this.m_MainActivity.SetSearchAmountText(welvaFenContactsListToSetToAdapter.IsNullOrEmpty() == false ? welvaFenContactsListToSetToAdapter.Count : 0));

			// An empty or null list skips sorting and is replaced by a new empty list, so the
			// adapter never gets null for WelvaFen contacts.
			if (welvaFenContactsListToSetToAdapter.IsNullOrEmpty())
			{
				this.SetContactsListToAdapter(new List<Contact>(), nonWelvaFenContactsListToSetToAdapter, search_text);
				Logger.i(TAG, "SortAndSetContactsListToAdapter Finished - no contacts to display");
				return;
			}

			// The saved preference is read as an int and cast to ContactsSortType, the same value
			// the sort dialog in HandlerTopMenuOptions stores.
			ContactsSortType contactsSortType = (ContactsSortType)WelvaFenSharedPreferences.GetContactSortType_WelvaFenList();
			welvaFenContactsListToSetToAdapter = SortContactsLogics.SortContactsByType(contactsSortType, welvaFenContactsListToSetToAdapter, 20);
			this.SetContactsListToAdapter(welvaFenContactsListToSetToAdapter, nonWelvaFenContactsListToSetToAdapter, search_text);

			// Moves the list to the first row after the header, so new results start at the top.
			this.m_MainActivity.RunOnUiThread(() => this.m_ListView.SetSelectionAfterHeaderView());

			Logger.i(TAG, "SortAndSetContactsListToAdapter Finished");
		}

		private void SetContactsListToAdapter(List<Contact> welvaFenContactsList, List<Contact> nonWelvaFenContactsList, string searchText)
		{
			Logger.i(TAG, "SetContactsListToAdapter Started");
			if (this.m_WelvaFenListAdapter == null)
			{
				Logger.i(TAG, "SetContactsListToAdapter Finished - no adapter");
				return;
			}

			// Results made for an older search are dropped. For example, a search for "a" that
			// finishes after the user has typed "ab" is not shown.
			if (this.m_MainActivity.m_SearchEditText.Text != searchText)
			{
				return;
			}

			this.m_MainActivity.RunOnUiThread(() =>
				{
					this.m_WelvaFenListAdapter.SetContactsList(welvaFenContactsList, nonWelvaFenContactsList);
					// During a scroll the adapter gets the new lists but is not told to redraw;
					// the idle branch of listView_ScrollStateChanged does that when the scroll
					// ends.
					if (this.m_MainActivity.IsScrolling == false)
					{
						this.Adapter_NotifyDataSetChanged();
						this.UpdateCurrentContacts(true);
					}
				});
			
			// Only the first result list after OnActivityCreated is reported to the main activity.
			if (this.m_IsFragmentContentAlreadyDisplayed == false)
			{
				this.m_IsFragmentContentAlreadyDisplayed = true;
				this.m_MainActivity.FragmentFinishedLoadingContacts(this);
			}

			Logger.i(TAG, "SetContactsListToAdapter Finished");
		}

		private bool FindContact(Contact contact, string searchString)
		{
			// Matching is a case-insensitive substring test on four fields, with empty fields
			// skipped. For example, the search "ann" matches the name "Joanne", because "JOANNE"
			// contains "ANN".
			if ((string.IsNullOrEmpty(contact.DisplayName) == false && contact.DisplayName.ToUpper().Contains(searchString.ToUpper()))
				|| (string.IsNullOrEmpty(contact.Title) == false && contact.Title.ToUpper().Contains(searchString.ToUpper()))
				|| (string.IsNullOrEmpty(contact.Company) == false && contact.Company.ToUpper().Contains(searchString.ToUpper()))
				|| (string.IsNullOrEmpty(contact.PhoneticName) == false && contact.PhoneticName.ToUpper().Contains(searchString.ToUpper())))
			{
				return true;
			}

			return false;
		}

		public async override Task ParseStatesResponse(BaseResponse<List<State>> result)
		{
			Logger.i(TAG, "ParseStatesResponse Started");
			// Cleared first so it holds only the contacts from this response.
			this.m_OutdatedContactsInfo.Clear();
			// Expects the adapter to exist; states whose phone matches no contact, or one that is
			// not in WelvaFen, are skipped.
			foreach (State state in result.Content)
			{
				Contact contact = this.m_WelvaFenListAdapter.GetContactsList().FindWelvaFenContactByNormalizedPhone(state.PhoneNumber);
				if (contact == null || contact.IsInWelvaFen == false)
				{
					continue;
				}

				HelperMethods.UpdateStateLikeObject(state, contact);

				// Each updated contact is recorded with its state before it is saved to the
				// database.
				this.m_OutdatedContactsInfo[contact] = state;
				await DAL.UpdateWelvafenContactByContactAsync(contact);
			}

			// Redraws once with the new states and again after the outdated entries have been
			// waited on and updated.
			this.Adapter_NotifyDataSetChanged();
			await this.m_OutdatedContactsInfo.WaitAndUpdate();
			this.Adapter_NotifyDataSetChanged();
			
			Logger.i(TAG, "ParseStatesResponse Finished");
		}

		public async override void ContactStateUpdated(State state)
		{
			Logger.i(TAG, "ContactStateUpdated Started");
			if (state != null && this.m_WelvaFenListAdapter != null && this.m_WelvaFenListAdapter.GetContactsList() != null)
			{
				// Null entries are skipped, and the first contact whose normalized phone equals
				// the state's phone is used.
				Contact contact = this.m_WelvaFenListAdapter.GetContactsList().Where(x => x != null).FirstOrDefault(s => s.NormalizedPhoneNum == state.PhoneNumber);
				if (contact != null)
				{
					state.SaveToExternalObject(contact);
					// A contact that sends a state is marked as being in WelvaFen and online.
					contact.IsInWelvaFen = true;
					contact.InternetMode = InternetMode.OnlineWelvaFen;
					// Removed from the outdated map because it now has a current state.
					this.m_OutdatedContactsInfo.Remove(contact);

					await DAL.UpdateWelvafenContactByContactAsync(contact);
					AndroidHelpers.SetContactSuggestedAction(contact, this.m_MainActivity);
					this.Adapter_NotifyDataSetChanged();
				}
			}

			Logger.i(TAG, "ContactStateUpdated Finished");
		}

		public override void UpdateContactDetails(Contact contact, ContactUpdatedDetails_Base updatedContact, bool activeFragment)
		{
			Logger.i(TAG, "UpdateContactDetails Started");
			// Only an IsInWelvaFen change moves a contact between lists; other kinds of change
			// only re-apply the current lists below.
			if (updatedContact is WelvaFen.Logics.Contacts.ContactUpdatedDetails_IsInWelvaFen && this.m_WelvaFenContactList != null)
			{
				if (contact.IsInWelvaFen)
				{
					// Loads the stored WelvaFen details into the contact by lookup key, then adds
					// it only if it is not already in the list, so repeated updates do not
					// duplicate it.
					DAL.GetWelvaFenContactByLookup(contact.LookupKey).ToContact(contact);
					m_WelvaFenContactList.AddIfNotExist(contact);
					WelvaFenSharedPreferences.GetContactSortType_WelvaFenList();
					SortContactsLogics.SortContactsByType(ContactsSortType.Name, this.m_WelvaFenContactList, 20);
				}
				else
				{
					m_WelvaFenContactList.Remove(contact);
				}
			}

			if (this.m_WelvaFenListAdapter != null)
			{
				// Uses the stored search text, so SetContactsListToAdapter drops the update if the
				// search box holds different text.
				this.SetContactsListToAdapter(this.m_WelvaFenContactList, this.m_NonWelvaFenContactsList, this.m_MainActivity.searchText);
			}
			Logger.i(TAG, "UpdateContactDetails Finished");
		}

		public void listView_ScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
		{
			this.listView_ScrollStateChanged(sender, (int)e.ScrollState);
		}

		public void listView_ScrollStateChanged(object sender, int scrollState)
		{
			Logger.i(TAG, "listView_ScrollStateChanged Started");
			// The values are Android's list scroll states: 0 is idle, 1 is a touch scroll and
			// anything else, such as a fling, is treated as scrolling.
			if (scrollState == 0)
			{
				this.m_MainActivity.IsScrolling = false;
				// The visible range is recorded only when the list is at rest, and
				// UpdateCurrentContactsInThread builds its request from it.
				this.m_FirstVisiblePosition = m_ListView.FirstVisiblePosition;
				this.m_LastVisiblePosition = m_ListView.LastVisiblePosition;
				this.Adapter_NotifyDataSetChanged();
				this.UpdateCurrentContacts(false);
			}
			else if (scrollState == 1)
			{
				this.m_MainActivity.IsScrolling = true;
				// A touch scroll also hides the search keyboard and calls ShowUpdateBar.
				this.m_MainActivity.HideSearchKeyboard();
				this.m_MainActivity.ShowUpdateBar(true, false);
			}
			else
			{
				this.m_MainActivity.IsScrolling = true;
			}
			Logger.i(TAG, "listView_ScrollStateChanged Finished");
		}

		public override void UpdateCurrentContacts(bool forceResend = false)
		{
			Logger.i(TAG, "UpdateCurrentContacts Started");
			// The state request is moved off the main looper in the same way as searches.
			if (Looper.MyLooper() == Android.OS.Looper.MainLooper)
			{
				ThreadPool.QueueUserWorkItem(o => this.UpdateCurrentContactsInThread(forceResend));
			}
			else
			{
				this.UpdateCurrentContactsInThread(forceResend);
			}

			Logger.i(TAG, "UpdateCurrentContacts Finsihed");
		}
		
		private void UpdateCurrentContactsInThread(bool forceResend = false)
		{
			Logger.i(TAG, "UpdateCurrentContactsInThread Started");
			if (this.m_WelvaFenListAdapter == null)
			{
				Logger.i(TAG, "UpdateCurrentContactsInThread Finished - no contacts");
				return;
			}

			if (forceResend)
			{
				// Resetting the previous position makes the helper compare against the reset value
				// instead of the last range sent.
				m_PreviousListPosition = new ContactsListHelper.ListPostion(-1, -1);
			}

			RequestContactsStates contactsNumbersToSend = ContactsListHelper.GetContactsAroundMyScrollingLocation(ref m_PreviousListPosition, this.m_WelvaFenListAdapter.GetContactsList(), this.m_FirstVisiblePosition, this.m_LastVisiblePosition);
			// A request is sent only when the helper returns one that holds data for update.
			if ((contactsNumbersToSend != null) && (contactsNumbersToSend.IsContainsDataForUpdate == true))
			{
				this.m_MainActivity.GetContactsFullState(contactsNumbersToSend, this);
			}

			Logger.i(TAG, "UpdateCurrentContactsInThread Finished");
		}

		public override void FragmentToBeDisplayed()
		{
			Logger.i(TAG, "FragmentToBeDisplayed Started");

			// Both the view and the contacts are needed before states can be requested, so either
			// missing flag makes this a no-op.
			if (this.m_IsFragmentAlreadyCreated == false)
			{
				Logger.i(TAG, "FragmentToBeDisplayed Finished - not yet ready");
				return;
			}

			if (this.m_IsContactsListAlreadyRead == false)
			{
				Logger.i(TAG, "FragmentToBeDisplayed Finished - not yet ready");
				return;
			}

			this.UpdateCurrentContacts(true);
			Logger.i(TAG, "FragmentToBeDisplayed Finished");
		}

		public override void ScrollToPosition(int pos)
		{
			Logger.i(TAG, "ScrollToPosition Started");
			this.m_ListView.SmoothScrollToPositionFromTop(pos, 0);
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
			// Falls back to the global context while the main activity is not set.
			Context context = (this.m_MainActivity != null) ? this.m_MainActivity : Global.s_GlobalContext;
			return context.Resources.GetString(Resource.String.WelvaFen);
		}

		public override Drawable GetRightTitleOperation3Image()
		{
			Logger.i(TAG, "GetRightTitleOperation3Image Called");
			Context context = (this.m_MainActivity != null) ? this.m_MainActivity : Global.s_GlobalContext;
			return ResourcesUtils.resolveDrawable(context, Resource.Attribute.actionBarIconEmpty);
		}

		public override View.IOnClickListener GetRightTitleOperation3ClickListener()
		{
			Logger.i(TAG, "GetRightTitleOperation3ClickListener Called");
			// Operations 3 and 4 both open search; operation 3 shows the empty action-bar icon.
			return new RightTitleOperationClickListener_Search(this.m_MainActivity);
		}

		public override Drawable GetRightTitleOperation4Image()
		{
			Context context = (this.m_MainActivity != null) ? this.m_MainActivity : Global.s_GlobalContext;
			return ResourcesUtils.resolveDrawable(context, Resource.Attribute.actionBarIconSearch);
		}

		public override View.IOnClickListener GetRightTitleOperation4ClickListener()
		{
			return new RightTitleOperationClickListener_Search(this.m_MainActivity);
		}

		public override bool GetTopMenuOptions(IMenu menu)
		{
			IMenuItem item;
			int sortContactsResource = Resource.String.sort_welvafen_contacts;
			// String resource ids are used as menu item ids, and HandlerTopMenuOptions matches on
			// those same ids.
			item = menu.Add(0,
						Resource.String.sort_contacts,
						0,
						sortContactsResource);
			item.SetOnMenuItemClickListener(this.m_MainActivity);
			int addContactResource = Resource.String.addContact;
			item = menu.Add(0,
							Resource.String.addContact,
							0,
							addContactResource);
			item.SetOnMenuItemClickListener(this.m_MainActivity);

			return true;
		}

		public override bool HandlerTopMenuOptions(IMenuItem item)
		{
			if (item.ItemId == Resource.String.addContact)
			{
				MoreActions.ActionAddNewContact(null, this.m_MainActivity, AnalyticsWindowType.WelvaFen);
				return true;
			}

			if (item.ItemId == Resource.String.sort_contacts)
			{
				// The index chosen here is stored as the sort type and later read back as a
				// ContactsSortType, so the order of these items must match that enum's values.
				string[] items = new string[] {
					Application.Context.Resources.GetString(Resource.String.name),
					Application.Context.Resources.GetString(Resource.String.favorites_and_most_contacted)
				};
				ContactsSortType currentSortType = (ContactsSortType)WelvaFenSharedPreferences.GetContactSortType_WelvaFenList();
				AlertDialog.Builder builder = new AlertDialog.Builder(this.m_MainActivity);
				// Declared before the delegate so the click handler can dismiss the dialog; it is
				// assigned by Create before any click can happen.
				AlertDialog alertDialog = null;
				builder.SetTitle(Application.Context.Resources.GetString(Resource.String.sort_by));
				builder.SetSingleChoiceItems(items, (int)currentSortType, delegate(object sender, DialogClickEventArgs args) {
					int which = args.Which;
					// An index of -1 is ignored; any other choice saves the sort type and reruns
					// the current search, which sorts again.
					if (which != -1) {
						WelvaFenSharedPreferences.SetContactsSortType_WelvaFenList(which);
						this.SearchContacts(this.m_MainActivity.GetCurrentSearch());
						alertDialog.Dismiss();
					}
				});
				alertDialog = builder.Create();
				alertDialog.Show();

				return true;
			}

			return false;
		}

		public override AnalyticsWindowType GetMainAnalyticsFragmentName()
		{
			return AnalyticsWindowType.WelvaFen;
		}

		private void Adapter_NotifyDataSetChanged()
		{
			if (this.m_WelvaFenListAdapter != null)
			{
				// On the main looper the adapter is notified directly; from any other thread the
				// call is posted, since list adapters must be notified on the UI thread.
				if (Looper.MyLooper() == Android.OS.Looper.MainLooper)
				{
					this.m_WelvaFenListAdapter.NotifyDataSetChanged();
				}
				else
				{
					this.m_MainActivity.RunOnUiThread(() => this.m_WelvaFenListAdapter.NotifyDataSetChanged());
				}
			}
		}

		public override int GetSearchAmount()
		{
			// Returns the WelvaFen count once the list is built, and the base value before that.
			if (this.m_WelvaFenContactList != null)
			{
				return this.m_WelvaFenContactList.Count;
			}

			return base.GetSearchAmount();
		}
	}
}
