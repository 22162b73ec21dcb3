/*
 * Shows the phone's contacts as a checkable list, split into recommended and other contacts, and
 * sends an editable SMS invitation to the checked ones. OnActivityCreated wires the views, shows a
 * progress dialog and starts an asynchronous contact load; the loaded lists arrive through a
 * callback, which fills the adapter on the UI thread and hides the dialog. Typing in the search
 * box filters both lists on a pool thread and marshals the adapter refresh and result count back
 * to the UI thread. Sending saves the message text, shows a popup and sends SMS through a callback
 * that closes this screen and its parent when the send succeeds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using WelvaFen.Analytics;
using WelvaFen.Dialogs;
using WelvaFen.DialogsObsolete;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.InviteFriends;
using WelvaFen.Resource;
using WelvaFen.UI;
using WelvaFen.Utils;
using Color = Android.Graphics.Color;
using Object = Java.Lang.Object;

namespace WelvaFen.Fragments.Share
{
    class InviteContactsListToAppFragment : Fragment
    {
        /// <summary>
        /// Log tag passed to every Logger call in this class.
        /// </summary>
        private const String TAG = "InviteContactsListToAppFragment";
        private const int chunksize = 200;
        /// <summary>
        /// Host activity used for resources, system services, the fragment manager and posting work
        /// to the UI thread.
        /// </summary>
        private MainActivity m_MainActivity;
        private ImageView m_BackImageView;
        /// <summary>
        /// Full loaded lists, kept so that clearing or closing the search can restore the
        /// unfiltered view; both are null until the load callback runs.
        /// </summary>
        private List<Contact> m_RecommendedContactsList;
        private List<Contact> m_NonRecommendedContacts;
        private InviteContactsListToAppAdapter m_InviteContactsListToAppAdapter;
        public TextView text_contact_amount;
        /// <summary>
        /// Last value passed to Change_text_contact_amount.
        /// </summary>
        private int invtationsCount;
        private EditText text_invitation;
        private LinearLayout editing_section;
        private ImageView share_check_mark_count_row;
        private Button sendButton;
        private TextView countCheckedRows;
        private ProgressDialog m_ProgressDialog;
        /// <summary>
        /// Parent invitation screen, set only by the two-argument constructor; the parameterless
        /// one leaves it null. It is closed after a successful send and passed on when this screen
        /// is reopened.
        /// </summary>
        private InviteToAppFragment m_InviteToAppFragment;
        private View m_RootView;

        private LayoutInflater m_Inflater;

        private LinearLayout m_Tutorial_first_crunch_popup;
        RelativeLayout TextAreaLayout;
        LinearLayout m_ContactsCountLinearLayout;
        private LinearLayout m_SearchLinearLayout;
        private ImageView m_CloseSearchImageView;
        public EditText m_SearchEditText;
        private TextView m_SearchResultAmount;
        private ImageView m_ClearSearchImageView;
        private LinearLayout m_ActionBarLinearLayout;

        // right icons
        private ImageView m_searchIcon;
        private LinearLayout rightTitlePartLinearLayout;

        /// <summary>
        /// Match counts of the current filter in each list; their sum is the number shown as the
        /// search result count.
        /// </summary>
        int searchAmount_non_recommended, searchAmount_recommended;
        /// <summary>
        /// Counts taps on the select-all control; a sixth tap triggers the extra action in
        /// share_check_box_and_mark_Click and resets it.
        /// </summary>
        int shareCheckBox_ClicksCount;



        /// <summary>
        /// Parameterless constructor that takes the activity from the global static context and
        /// leaves the parent fragment unset.
        /// </summary>
        public InviteContactsListToAppFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");
            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }

        public InviteContactsListToAppFragment(MainActivity mainActivity, InviteToAppFragment inviteToAppFragment)
        {
            Logger.i(TAG, "C'tor 2 Started");
            m_MainActivity = mainActivity;
            m_InviteToAppFragment = inviteToAppFragment;
            Logger.i(TAG, "C'tor 2 Finished");
        }

        /// <summary>
        /// Only inflates and keeps the root view and inflater; every view lookup and handler
        /// happens later in OnActivityCreated, which relies on m_RootView being set here.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            m_RootView = inflater.Inflate(Resource.Layout.invite_to_app_contacts_list, container, false);
            m_Inflater = inflater;

            return m_RootView;
        }

        /// <summary>
        /// Finds each view under m_RootView and attaches its handlers, prefills the invitation
        /// text, creates the adapter with this fragment and starts the contact load. The progress
        /// dialog shown near the end stays up until GetContactsListForInvitationFinished hides it.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            m_BackImageView = (ImageView)m_RootView.FindViewById(Resource.Id.leftTitleOperationImageView);
            if (m_BackImageView != null)
            {
                m_BackImageView.Click += new System.EventHandler(back_Click);
            }

            TextView titleText = (TextView)m_RootView.FindViewById(Resource.Id.leftTitlePartTextView);
            titleText.Text = m_MainActivity.Resources.GetString(Resource.String.inviteToWelvafen);
            titleText.Visibility = ViewStates.Visible;

            RelativeLayout outest_RelativeLayout = (RelativeLayout)m_RootView.FindViewById(Resource.Id.rlWholePage);
            outest_RelativeLayout.Click += new EventHandler(rlWholePage_Click);

            TextAreaLayout = (RelativeLayout)m_RootView.FindViewById(Resource.Id.invite_to_app_contacts_list_text_rl);

            LinearLayout actionBarLinearLayout = (LinearLayout)m_RootView.FindViewById(Resource.Id.screensTitleActionBarLinearView);

            LinearLayout m_ActionBarShadowLinearLayout;
            m_ActionBarShadowLinearLayout = (LinearLayout)m_RootView.FindViewById(Resource.Id.action_bar_shadow_linear_layout);
            // The shared title bar's shadow is hidden on this screen.
            m_ActionBarShadowLinearLayout.Visibility = ViewStates.Gone;

            ListView listView = m_RootView.FindViewById<ListView>(Resource.Id.invite_contact_listView);
            // Scrolling the list by touch hides the search keyboard.
            listView.ScrollStateChanged += listView_ScrollStateChanged;

            m_SearchLinearLayout = (LinearLayout)m_RootView.FindViewById(Resource.Id.searchLinearLayout);
            m_SearchLinearLayout.Visibility = ViewStates.Visible;
            m_CloseSearchImageView = m_RootView.FindViewById<ImageView>(Resource.Id.closeSearchImageView);
            m_CloseSearchImageView.Click += new EventHandler(closeSearch_Click);
            m_SearchEditText = m_RootView.FindViewById<EditText>(Resource.Id.queryEditText);
            m_SearchEditText.KeyPress += new EventHandler<View.KeyEventArgs>(m_SearchEditText_KeyPress);
            m_SearchEditText.TextChanged += new EventHandler<Android.Text.TextChangedEventArgs>(searchEditText_TextChanged);
            m_SearchEditText.FocusChange += new EventHandler<Android.Views.View.FocusChangeEventArgs>(m_SearchEditText_FocusChange);

            m_SearchResultAmount = m_RootView.FindViewById<TextView>(Resource.Id.searchResultAmount);
            m_SearchResultAmount.Visibility = ViewStates.Visible;
            m_ClearSearchImageView = m_RootView.FindViewById<ImageView>(Resource.Id.search_edittext_clear_imageview);
            // The clear icon starts hidden and disabled; searchEditText_TextChanged shows it on
            // the first edit.
            m_ClearSearchImageView.Visibility = ViewStates.Gone;
            m_ClearSearchImageView.Enabled = false;
            m_ClearSearchImageView.Click += new EventHandler(clearSearch_Click);

            /* now the sliding bar action bar*/
            m_ActionBarLinearLayout = (LinearLayout)m_RootView.FindViewById(Resource.Id.screensTitleActionBarLinearViewExternal);

            rightTitlePartLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.rightTitlePartLinearLayout);
            m_searchIcon = m_RootView.FindViewById<ImageView>(Resource.Id.rightTitleOperation5ImageView);

            Drawable iconFilterDrawable = ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconSearch);
            m_searchIcon.SetImageDrawable(iconFilterDrawable);
            m_searchIcon.Visibility = ViewStates.Visible;
            m_searchIcon.Click += new System.EventHandler(m_searchIcon_Click);

            sendButton = m_RootView.FindViewById<Button>(Resource.Id.sendButton);
            sendButton.Click += new EventHandler(sendButton_Click);

            countCheckedRows = m_RootView.FindViewById<TextView>(Resource.Id.count_checked_rows);

            text_invitation = m_RootView.FindViewById<EditText>(Resource.Id.text_invitation);
            text_invitation.Click += new EventHandler(text_invitation_Click);
            // Get invitation string and insert it to the text_invitation

            string invitationString = SharedPrefsManager.GetPrefs("invitationString");
            // The last sent message is stored under the "invitationString" key; with none saved,
            // the default invitation resource text is used.
            text_invitation.Text = !string.IsNullOrEmpty(invitationString) ? invitationString : m_MainActivity.Resources.GetString(Resource.String.invitation_in_communal_sms);

            share_check_mark_count_row = m_RootView.FindViewById<ImageView>(Resource.Id.share_check_mark_count_row);
            RelativeLayout share_check_box_and_mark = m_RootView.FindViewById<RelativeLayout>(Resource.Id.share_check_box_and_mark);
            share_check_box_and_mark.Click += new EventHandler(share_check_box_and_mark_Click);

            text_contact_amount = m_RootView.FindViewById<TextView>(Resource.Id.text_contact_amount);

            m_ContactsCountLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.contactCount);

            // The adapter gets this fragment as well as the activity and inflater.
            m_InviteContactsListToAppAdapter = new InviteContactsListToAppAdapter(m_MainActivity, this, m_Inflater);
            listView.Adapter = m_InviteContactsListToAppAdapter;

            AppsFlyerAnalytics.OpenedWindowInviteAllContactsToApp(m_MainActivity);
            Analytics_Fragments_Base.Track_Page(AnalyticsWindowType.INVITE_ALL_CONTACT_TO_APP_WINDOW);
            Analytics_Fragments_Navigation.InsideNavigation(AnalyticsWindowType.INVITE_ALL_CONTACT_TO_APP_WINDOW);

            m_ProgressDialog = new ProgressDialog(m_MainActivity);
            m_ProgressDialog.SetMessage(m_MainActivity.GetString(Resource.String.invitation_page_loading)); 
            m_ProgressDialog.Show();

            // Asynchronous load; the result comes back through the nested callback class into
            // GetContactsListForInvitationFinished.
            InviteFriendsLogics.GetContactsListForInvitation(m_MainActivity, new ContactsListForInvitationOperationsImpl(this));
        }

        /// <summary>
        /// Only TouchScroll hides the keyboard; idle and fling states leave it alone.
        /// </summary>
        public void listView_ScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            if (e.ScrollState == ScrollState.TouchScroll)
            {
                HideSearchKeyboard();
            }
        }

        /// <summary>
        /// Adapter from the contact-loading interface back to the fragment: it keeps the fragment
        /// reference and forwards the two lists unchanged to its public method.
        /// </summary>
        private class ContactsListForInvitationOperationsImpl : IContactsListForInvitationOperations
        {
            private InviteContactsListToAppFragment m_InviteContactsListToAppFragment;

            public ContactsListForInvitationOperationsImpl(InviteContactsListToAppFragment inviteContactsListToAppFragment)
            {
                m_InviteContactsListToAppFragment = inviteContactsListToAppFragment;
            }

            #region Implementation of IContactsListForInvitationOperations

            public void GetContactsListForInvitationFinished(List<Contact> recommendedContactsToInvite, List<Contact> nonRecommendedContactsToInvite)
            {
                m_InviteContactsListToAppFragment.GetContactsListForInvitationFinished(recommendedContactsToInvite, nonRecommendedContactsToInvite);
            }

            #endregion
        }

        /// <summary>
        /// Stores both lists, then on the UI thread gives them to the adapter, shows the check-mark
        /// row only when the adapter already has checked contacts, and hides the progress dialog.
        /// The search counts are not set here; they stay at their previous values, zero at first,
        /// until a search, clear or close sets them.
        /// </summary>
        public void GetContactsListForInvitationFinished(List<Contact> recommendedContactsToInvite, List<Contact> nonRecommendedContactsToInvite)
        {
            m_RecommendedContactsList = recommendedContactsToInvite;
            m_NonRecommendedContacts = nonRecommendedContactsToInvite;
            m_MainActivity.RunOnUiThread(() => { m_InviteContactsListToAppAdapter.SetContactsLists(recommendedContactsToInvite, m_NonRecommendedContacts); share_check_mark_count_row.Visibility = (m_InviteContactsListToAppAdapter.Get_checkMarked_Contacts_amount() > 0) ? ViewStates.Visible : ViewStates.Gone; m_ProgressDialog.Hide(); });
        }

        /// <summary>
        /// Only an Enter key-down is consumed, so Enter adds nothing to the query; every other key,
        /// including the Enter key-up, goes through normal handling.
        /// </summary>
        void m_SearchEditText_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
            {
                // Just ignore the [Enter] key
                e.Handled = true;
            }
            else
            {
                // Handle all other keys in the default way
                e.Handled = false;
            }
        }

        /// <summary>
        /// Switches the header into search mode: hides the invitation text area, the contact count
        /// and the action bar, shows the search row, focuses the query box and opens the keyboard.
        /// </summary>
        void m_searchIcon_Click(object sender, EventArgs e)
        {
            TextAreaLayout.Visibility = ViewStates.Gone;
            m_SearchLinearLayout.Visibility = ViewStates.Visible;
            m_ActionBarLinearLayout.Visibility = ViewStates.Gone;
            m_SearchEditText.RequestFocus();

            m_ContactsCountLinearLayout.Visibility = ViewStates.Gone;
            ShowSoftKeyboard();
        }

        /// <summary>
        /// Leaves search mode. The back arrow turns from 180 to 360 degrees over 180 ms with a
        /// listener built with false, so the fragment stays open, and the list is restored after a
        /// matching 180 ms delay.
        /// </summary>
        private void closeSearch_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "closeSearch_Click Started");
            Analytics_Fragments_WithContacts.CloseSearchAction_ThroughCloseSearchButton();

            TextAreaLayout.Visibility = ViewStates.Visible;
            m_ContactsCountLinearLayout.Visibility = ViewStates.Visible;
            ITimeInterpolator interpolator = new Android.Views.Animations.LinearInterpolator();

            AnimatorSet animation = new AnimatorSet();
            animation.PlayTogether(ObjectAnimator.OfFloat(m_BackImageView, "rotation", 180, 360));
            animation.SetDuration(180).SetInterpolator(interpolator);
            animation.AddListener(new AnimatorListener(this, false));

            animation.Start();

            // Clearing the text raises TextChanged, which makes the clear icon visible again;
            // hiding the icon after the text is cleared keeps it hidden.
            m_SearchEditText.PostDelayed(new System.Action(() =>
            {
                m_InviteContactsListToAppAdapter.SetContactsToAdapter(m_RecommendedContactsList, m_NonRecommendedContacts);
                Adapter_NotifyDataSetChanged();

                searchAmount_recommended = m_RecommendedContactsList.Count;
                searchAmount_non_recommended = m_NonRecommendedContacts.Count;
                m_SearchEditText.Text = "";
                HideSearchKeyboard();
                m_ClearSearchImageView.Visibility = ViewStates.Gone;
                m_ActionBarLinearLayout.Visibility = ViewStates.Visible;

            }), 180);

            Logger.i(TAG, "closeSearch_Click Finished");
        }



        /// <summary>
        /// -1 or an empty query blanks the label; otherwise it shows the Results resource text and
        /// the count. For example, a query matching 3 recommended and 4 other contacts shows the
        /// Results text followed by 7.
        /// </summary>
        public void SetSearchAmountText(int searchAmount)
        {
            if ((searchAmount == -1) || (m_SearchEditText.Text == ""))
            {
                m_SearchResultAmount.Text = string.Empty;
            }
            else
            {
                m_SearchResultAmount.Text = m_MainActivity.Resources.GetString(Resource.String.Results) + " " + searchAmount.ToString();
            }
        }

        /// <summary>
        /// Empties the query, blanks the result label on the UI thread, and restores both full
        /// lists with their counts.
        /// </summary>
        private void clearSearch_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "clearSearch_Click Started");
            m_SearchEditText.Text = "";

            // Clear the result count
            if (m_InviteContactsListToAppAdapter != null)
            {
                if (Looper.MyLooper() == Looper.MainLooper)
                {
                    SetSearchAmountText(-1);
                }
                else
                {
                    m_MainActivity.RunOnUiThread(() => SetSearchAmountText(-1));
                }
            }
            m_InviteContactsListToAppAdapter.SetContactsToAdapter(m_RecommendedContactsList, m_NonRecommendedContacts);
            Adapter_NotifyDataSetChanged();

            searchAmount_recommended = m_RecommendedContactsList.Count;
            searchAmount_non_recommended = m_NonRecommendedContacts.Count;

            Logger.i(TAG, "clearSearch_Click Finished");
        }

        /// <summary>
        /// Runs on every edit, including the clearing done by the clear and close handlers. The
        /// clear icon is always made visible; an empty query only disables it and does not
        /// re-filter, so the unfiltered list comes back through clear, close or ResetSearch.
        /// </summary>
        private void searchEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            Logger.i(TAG, "searchEditText_TextChanged Started");
            m_ClearSearchImageView.Visibility = ViewStates.Visible;

            // Is the search string empty/null? If so, don't search.
            if (TextUtils.IsEmpty(m_SearchEditText.Text))
            {
                // Disable the clear text button
                m_ClearSearchImageView.Enabled = false;
            }
            else
            {
                // Show the clear text button
                m_ClearSearchImageView.Enabled = true;
                SearchContacts(m_SearchEditText.Text);

            }
            Logger.i(TAG, "searchEditText_TextChanged Finished");
        }

        /// <summary>
        /// Returns at once with no activity. Calls from the UI thread are queued to the thread pool
        /// so filtering never blocks the UI; calls from any other thread filter in place.
        /// </summary>
        public void SearchContacts(String searchText)
        {
            Logger.i(TAG, "SearchContact Started " + this.GetHashCode());
            if (m_MainActivity == null)
            {
                Logger.i(TAG, "SearchContacts Finished - no main activity");
                return;
            }

            if (Looper.MyLooper() == Looper.MainLooper)
            {
                ThreadPool.QueueUserWorkItem(o => SearchContactsInThread(searchText));
            }
            else
            {
                SearchContactsInThread(searchText);
            }

            Logger.i(TAG, "SearchContact Finished");
        }

        /// <summary>
        /// Returns early, leaving the adapter unchanged, when the recommended list is empty.
        /// Otherwise it filters each list with FindContact, records both match counts and hands the
        /// filtered lists to the adapter; Adapter_NotifyDataSetChanged then moves the refresh to
        /// the UI thread.
        /// </summary>
        private void SearchContactsInThread(String searchText)
        {
            Logger.i(TAG, "SearchContactsInThread Started" + searchText);
            if (m_RecommendedContactsList.Count == 0)
            {
                Logger.i(TAG, "SearchContactsInThread Finished - no contacts" + searchText);
                return;
            }

            if (searchText.Length > 0)
            {
                Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.INVITE_ALL_CONTACT_TO_APP_WINDOW, AnalyticsActionType.SEARCH);

                // FindAll returns new lists, so the full lists stay intact for a later restore.
                var queryResult = m_RecommendedContactsList.FindAll(s => FindContact(s, searchText));
                searchAmount_recommended = queryResult.Count;

                var queryResult2 = m_NonRecommendedContacts.FindAll(s => FindContact(s, searchText));
                searchAmount_non_recommended = queryResult2.Count;

                m_InviteContactsListToAppAdapter.SetContactsToAdapter(queryResult, queryResult2);
                Adapter_NotifyDataSetChanged();
            }
            else
            {
                m_InviteContactsListToAppAdapter.SetContactsToAdapter(m_RecommendedContactsList, m_NonRecommendedContacts);
                Adapter_NotifyDataSetChanged();

                searchAmount_recommended = m_RecommendedContactsList.Count;
                searchAmount_non_recommended = m_NonRecommendedContacts.Count;
            }
            Logger.i(TAG, "SearchContactsInThread Finished" + searchText);
        }

        /// <summary>
        /// On the UI thread the adapter is refreshed and the count label updated at once. From
        /// another thread both steps are posted to the UI thread, the count label first and the
        /// refresh second.
        /// </summary>
        private void Adapter_NotifyDataSetChanged()
        {
            if (m_InviteContactsListToAppAdapter != null)
            {
                if (Looper.MyLooper() == Looper.MainLooper)
                {
                    m_InviteContactsListToAppAdapter.NotifyDataSetChanged();
                    SetSearchAmountText(GetContactListCount());
                }
                else
                {
                    m_MainActivity.RunOnUiThread(() => SetSearchAmountText(GetContactListCount()));
                    m_MainActivity.RunOnUiThread(() => m_InviteContactsListToAppAdapter.NotifyDataSetChanged());
                }
            }
        }

        public void ShowSoftKeyboard()
        {
            Logger.i(TAG, "ShowSoftKeyboard Started");
            // Flag 0 requests the keyboard with no extra show options.
            InputMethodManager imm = (InputMethodManager)m_MainActivity.GetSystemService(Context.InputMethodService);
            imm.ShowSoftInput(m_SearchEditText, 0);
            Logger.i(TAG, "ShowSoftKeyboard Finished");
        }

        /// <summary>
        /// Any exception from the keyboard call is swallowed, so scrolling or closing the search
        /// never fails because of it.
        /// </summary>
        public void HideSearchKeyboard()
        {
            Logger.i(TAG, "HideSoftKeyboard Started");
            try
            {
                InputMethodManager imm = (InputMethodManager)m_MainActivity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(m_SearchEditText.WindowToken, 0);
            }
            catch (Exception)
            {
            }
            Logger.i(TAG, "HideSoftKeyboard Finished");
        }

        /// <summary>
        /// When the query box gains focus, it shows the count of the current filter and hides the
        /// contact count and the text area; losing focus changes nothing.
        /// </summary>
        private void m_SearchEditText_FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            if (m_SearchEditText.HasFocus)
            {
                int searchAmount = GetContactListCount();
                SetSearchAmountText(searchAmount);
                m_ContactsCountLinearLayout.Visibility = ViewStates.Gone;
                TextAreaLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Sum of both match counts, for example 2 recommended plus 5 others gives 7.
        /// </summary>
        private int GetContactListCount()
        {
            return searchAmount_recommended + searchAmount_non_recommended;
        }

        /// <summary>
        /// Leaving the screen pops the back stack down to and including the entry named with this
        /// fragment's Java class name.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            m_MainActivity.FragmentManager.PopBackStack(Class.Name, PopBackStackFlags.Inclusive);
        }

        /// <summary>
        /// Each tap toggles selection: with any contacts checked it unchecks all and hides the
        /// check-mark row, otherwise the adapter's CheckFirstContacts checks contacts and the row
        /// is shown. On the sixth tap it also sets the SetShowTimesContactedNumbers preference,
        /// shows this list screen again through InviteToAppManager and resets the counter, so taps
        /// 1 to 5 only toggle.
        /// </summary>
        void share_check_box_and_mark_Click(object sender, EventArgs e)
        {
            shareCheckBox_ClicksCount++;
            if (shareCheckBox_ClicksCount == 6)
            {
                WelvaFenSharedPreferences.SetShowTimesContactedNumbers(true);
                InviteToAppManager.ShowInviteContactsListToAppFragment(m_MainActivity, m_InviteToAppFragment);
                shareCheckBox_ClicksCount = 0;
            }
            if (m_InviteContactsListToAppAdapter.Get_checkMarked_Contacts_amount() > 0)
            {
                m_InviteContactsListToAppAdapter.UnCheckAllContacts();
                share_check_mark_count_row.Visibility = ViewStates.Gone;
            }

            else
            {
                m_InviteContactsListToAppAdapter.CheckFirstContacts();
                share_check_mark_count_row.Visibility = ViewStates.Visible;
            }
        }

        void text_invitation_Click(object sender, EventArgs e)
        {
            text_invitation.RequestFocus();
        }

        /// <summary>
        /// Case-insensitive substring match by upper-casing both sides, tried on DisplayName, then
        /// Title, Company and PhoneticName; the last three are skipped when empty. DisplayName is
        /// read without a null check, so each contact needs one. For example, "ab" matches a
        /// Company of "Fab Ltd", since "FAB LTD" contains "AB".
        /// </summary>
        private bool FindContact(Contact contact, string searchString)
        {
            if (!(contact.DisplayName.ToUpper().Contains(searchString.ToUpper()) ||
                (!string.IsNullOrEmpty(contact.Title) && contact.Title.ToUpper().Contains(searchString.ToUpper())) ||
                (!string.IsNullOrEmpty(contact.Company) && contact.Company.ToUpper().Contains(searchString.ToUpper())) ||
                (!string.IsNullOrEmpty(contact.PhoneticName) && (contact.PhoneticName.ToUpper().Contains(searchString.ToUpper())))))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing once the fragment is detached. It copies the adapter's checked keys into a
        /// list, hides the message keyboard, and with no contacts checked shows a toast and stops
        /// before saving or sending.
        /// </summary>
        private void sendButton_Click(object sender, EventArgs e)
        {
            if (!IsAdded)
            {
                return;
            }

            HashSet<string> checkMarkedContacts = m_InviteContactsListToAppAdapter.Get_checkMarked_Contacts();

            List<string> contacts = new List<string>();

            foreach (string contactKey in checkMarkedContacts)
            {
                contacts.Add(contactKey);
            }
            HideSMSTextKeyboard();
            if (contacts.IsNullOrEmpty())
            {
                Toast toast = Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.no_contacts_selected), ToastLength.Short);
                toast.Show();
                return;
            }

            string invitationMessege = text_invitation.Text;
            // Saving the message makes OnActivityCreated prefill the same text next time.
            SharedPrefsManager.SavePrefs("invitationString", invitationMessege);

            // The popup appears before the send finishes; InviteFriendsFinished later closes the
            // screens or reports failure.
            ShowConfettiPopUp();
            InviteFriendsLogics.SendSmsInvitations(m_MainActivity, contacts, invitationMessege, new InviteFriendsCallbackImpl(this));

            // The label is the number of contacts sent to, for example "3".
            Analytics_Fragments_WithContacts.InviteActionWithLabel(AnalyticsActionType.SHARE_AND_EARN_INVITE_SINGLE_CONTACTS, contacts.Count.ToString());
        }

        // confetti PopUp
        private void ShowConfettiPopUp()
        {
            // The popup is looked up in the activity's view tree, not this fragment's.
            m_Tutorial_first_crunch_popup = m_MainActivity.FindViewById<LinearLayout>(Resource.Id.tutorial_first_crunch_popup_linear_layout);

            TextView confettiTitle1 = (TextView)m_Tutorial_first_crunch_popup.FindViewById(Resource.Id.confetti_title1);
            confettiTitle1.Visibility = ViewStates.Gone;

            TextView confettiTitle2 = (TextView)m_Tutorial_first_crunch_popup.FindViewById(Resource.Id.confetti_title2);
            confettiTitle2.Text = Resources.GetString(Resource.String.awesome);

            TextView confettiText = (TextView)m_Tutorial_first_crunch_popup.FindViewById(Resource.Id.confetti_text);
            confettiText.Visibility = ViewStates.Gone;

            Button doneButton = (Button)m_Tutorial_first_crunch_popup.FindViewById(Resource.Id.doneButton);
            doneButton.Visibility = ViewStates.Visible;
            doneButton.Text = Resources.GetString(Resource.String.i_am_done);
            doneButton.Click += new EventHandler(doneButton_Click);

            Button moreButton = (Button)m_Tutorial_first_crunch_popup.FindViewById(Resource.Id.moreButton);
            moreButton.Visibility = ViewStates.Visible;
            moreButton.Text = Resources.GetString(Resource.String.load_more);
            moreButton.Click += new EventHandler(moreButton_Click);

            // Tapping anywhere on the popup outside its buttons only hides it.
            m_Tutorial_first_crunch_popup.Click += delegate (object o, EventArgs e) { m_Tutorial_first_crunch_popup.Visibility = ViewStates.Gone; };

            m_Tutorial_first_crunch_popup.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Hides the popup and closes only this fragment; the parent invitation screen stays open.
        /// </summary>
        private void doneButton_Click(object sender, EventArgs e)
        {
            Toast toast = Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.friends_are_coming), ToastLength.Short);
            toast.Show();
            m_Tutorial_first_crunch_popup.Visibility = ViewStates.Gone;
            CloseThisFragment();
        }

        /// <summary>
        /// Hides the popup and shows this list screen again through InviteToAppManager, passing the
        /// same parent fragment.
        /// </summary>
        private void moreButton_Click(object sender, EventArgs e)
        {
            m_Tutorial_first_crunch_popup.Visibility = ViewStates.Gone;
            InviteToAppManager.ShowInviteContactsListToAppFragment(m_MainActivity, m_InviteToAppFragment);
        }


        /// <summary>
        /// FindFocus returns the focused view inside the message box's hierarchy, or the box
        /// itself; with nothing focused, no keyboard call is made.
        /// </summary>
        private void HideSMSTextKeyboard()
        {
            View focusView = text_invitation.FindFocus();
            if (focusView != null)
            {
                InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(focusView.WindowToken, 0);
                text_invitation.ClearFocus();
            }
        }

        /// <summary>
        /// Adapter from the SMS-sending interface back to the fragment, forwarding the numbers and
        /// the success flag unchanged.
        /// </summary>
        private class InviteFriendsCallbackImpl : IInviteFriendsOperations
        {
            private InviteContactsListToAppFragment m_InviteContactsListToAppFragment;

            public InviteFriendsCallbackImpl(InviteContactsListToAppFragment inviteContactsListToAppFragment)
            {
                m_InviteContactsListToAppFragment = inviteContactsListToAppFragment;
            }

            #region Implementation of IInviteFriendsOperations

            public void InviteFriendsFinished(List<String> phoneNumbers, bool succeeded)
            {
                m_InviteContactsListToAppFragment.InviteFriendsFinished(phoneNumbers, succeeded);

            }

            #endregion
        }


        /// <summary>
        /// Runs on the UI thread. On failure it shows a long toast and leaves both screens open; on
        /// success it closes the parent invitation fragment first and then this one.
        /// </summary>
        public void InviteFriendsFinished(List<String> phoneNumbers, bool succeeded)
        {
            m_MainActivity.RunOnUiThread(() =>
                {
                    if (!succeeded)
                    {
                        Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.failure_sending_sms), ToastLength.Long).Show();
                        return;
                    }

                    m_InviteToAppFragment.CloseThisFragment();
                    this.CloseThisFragment();
                });
        }

        /// <summary>
        /// Hides the message keyboard and turns the back arrow 180 to 360 degrees over 180 ms; the
        /// listener is built with true, so the fragment is removed when the animation ends.
        /// </summary>
        protected void back_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "back_Click Started");
            ITimeInterpolator interpolator = new Android.Views.Animations.LinearInterpolator();
            HideSMSTextKeyboard();
            AnimatorSet animation = new AnimatorSet();
            animation.PlayTogether(ObjectAnimator.OfFloat(m_BackImageView, "rotation", 180, 360));
            animation.SetDuration(180).SetInterpolator(interpolator);
            animation.AddListener(new AnimatorListener(this, true));

            animation.Start();
            Logger.i(TAG, "back_Click Finished");
        }

        /// <summary>
        /// Removes this fragment in its own transaction. Any exception is reported to Raygun as
        /// handled and goes no further, so the callers that close this screen keep running.
        /// </summary>
        protected void CloseThisFragment()
        {
            try
            {
                FragmentTransaction transaction = m_MainActivity.FragmentManager.BeginTransaction();
                transaction.Remove(this);
                transaction.Commit();
            }
            catch (Exception e)
            {
                Raygun.SendHandledException(e);
                return;
            }
        }

        void rlWholePage_Click(object sender, EventArgs e)
        {
            //we alow to take this event but don't do the real functionality
        }

        /// <summary>
        /// Shows the count of checked contacts in two places and the check-mark row only when it is
        /// above zero. For example, 5 gives the count text "5" followed by the Contacts resource
        /// text, and the button label with the "to" resource text followed by 5.
        /// </summary>
        internal void Change_text_contact_amount(int contact_amount)
        {
            invtationsCount = contact_amount;
            text_contact_amount.Text = contact_amount.ToString() + " " + m_MainActivity.Resources.GetString(Resource.String.Contacts);

            countCheckedRows.Text = m_MainActivity.Resources.GetString(Resource.String.to) + " " + contact_amount.ToString();
            share_check_mark_count_row.Visibility = contact_amount > 0 ? ViewStates.Visible : ViewStates.Gone;
        }



        /// <summary>
        /// Derives from Java.Lang.Object so it can implement the Java listener interface; only
        /// OnAnimationEnd does anything, and it closes the fragment only when built with true.
        /// </summary>
        class AnimatorListener : Object, Animator.IAnimatorListener
        {
            private InviteContactsListToAppFragment m_InviteContactsListToAppFragment;
            private bool m_CloseFragment;

            public AnimatorListener(InviteContactsListToAppFragment inviteContactsListToAppFragment, bool closeFragment)
            {
                m_InviteContactsListToAppFragment = inviteContactsListToAppFragment;
                m_CloseFragment = closeFragment;
            }

            #region Implementation of IAnimatorListener

            public void OnAnimationStart(Animator animation)
            {
            }

            public void OnAnimationRepeat(Animator animation)
            {
            }

            public void OnAnimationEnd(Animator animation)
            {
                if (m_CloseFragment)
                {
                    m_InviteContactsListToAppFragment.CloseThisFragment();
                }
            }

            public void OnAnimationCancel(Animator animation)
            {
            }

            #endregion
        }
        /// <summary>
        /// Same restore as the delayed part of closeSearch_Click, without the animation or the
        /// delay.
        /// </summary>
        void ResetSearch()
        {
            m_InviteContactsListToAppAdapter.SetContactsToAdapter(m_RecommendedContactsList, m_NonRecommendedContacts);
            Adapter_NotifyDataSetChanged();

            searchAmount_recommended = m_RecommendedContactsList.Count;
            searchAmount_non_recommended = m_NonRecommendedContacts.Count;
            // The text is cleared before the clear icon is hidden because TextChanged shows the
            // icon again.
            m_SearchEditText.Text = "";
            HideSearchKeyboard();
            m_ClearSearchImageView.Visibility = ViewStates.Gone;
            m_ActionBarLinearLayout.Visibility = ViewStates.Visible;
        }
    }
}
