/*
 * Shows the phone's contacts that are not already in the app's own contact store, lets the user
 * search and check them, edit and save an SMS invitation text, and send invitations through the
 * server. Either constructor builds the list: contacts keyed by normalized phone number, minus
 * those returned by DAL.GetWelvaFenContacts, sorted by first name. OnCreateView must run before
 * OnActivityCreated, because it stores the root view and inflater that OnActivityCreated uses to
 * wire the views and give the list to the adapter. Search filters that list into the adapter, and
 * the adapter's checked numbers are what sendButton_Click sends. The invitation text is kept in
 * shared preferences under "invitationString", with a resource string as the fallback.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.OS;
using Android.App;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Graphics;
using Android.Provider;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Content.Res;
using Android.Views.Animations;
using Android.Support.V4.Content;
using Android.Animation;

using Mindscape.Raygun4Net;

using SharedCommuncationObjects;

using WelvaFen.Shared.Models;
using WelvaFen.Communication;
using WelvaFen.Databases;
using WelvaFen.Fragments.Login;
using WelvaFen.Databases.SMS;
using WelvaFen.HomeScreen;
using WelvaFen.Helpers;
using WelvaFen.Interfaces;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.UI;
using WelvaFen.Analytics;
using WelvaFen.Resource;

namespace WelvaFen.Fragments.Share
{
    /// <summary>
    /// Fragment for the invite-contacts screen; the fields hold its views, the full contact list
    /// and the adapter that all handlers share.
    /// </summary>
    class InviteContactsListToAppFragment : Fragment
    {
        const string TAG = "InviteContactsListToAppFragment";

        private const int chunksize = 200;

        MainActivity m_MainActivity;

        User m_user;
        ImageView m_BackImageView;

        /// <summary>
        /// Full filtered and sorted list; searches derive subsets from it, and an empty search
        /// hands it back to the adapter unchanged.
        /// </summary>
        List<Contact> m_ContactsList;
        EditText m_searchEditText;
        InviteContactsListToAppAdapter m_InviteContactsListToAppAdapter;

        public TextView text_contact_amount;
        /// <summary>
        /// Last count passed to Change_text_contact_amount, sent as the analytics label when Send
        /// is tapped.
        /// </summary>
        private int invtationsCount = 0;

        public string searchString;

        private Button save_text_invitation;
        private EditText text_invitation;

        private LinearLayout editing_section;

        private ImageView share_check_mark_count_row;

        private Button sendButton;

        string contacts_count;

        ProgressDialog m_ProgressDialog;

        LinearLayout text_and_avatar_top_part;

        /// <summary>
        /// Only the second constructor sets this; it is closed after a successful send.
        /// </summary>
        InviteToAppFragment m_InviteToAppFragment;

        View m_RootView;

        LayoutInflater m_Inflater;

        /// <summary>
        /// Takes the activity from Global.s_GlobalContext and sets neither the progress dialog nor
        /// the parent invite fragment.
        /// </summary>
        public InviteContactsListToAppFragment():base()
        {
            Logger.i(TAG, "C'tor 1 Started");

            m_MainActivity = (MainActivity)Global.s_GlobalContext;
            m_user = UserUtils.User;

            if (m_ContactsList == null)
            {
                GetContactsList();
            }

            Logger.i(TAG, "C'tor 1 Finished");
        }

        /// <summary>
        /// Keeps the caller's activity, progress dialog and parent fragment, then loads the contact
        /// list the same way as the other constructor.
        /// </summary>
        public InviteContactsListToAppFragment(MainActivity mainActivity, ProgressDialog progress_Dialog, InviteToAppFragment inviteToAppFragment)
        {
            Logger.i(TAG, "C'tor 2 Started");

            m_MainActivity = mainActivity;
            m_ProgressDialog = progress_Dialog;

            m_InviteToAppFragment = inviteToAppFragment;

            m_user = UserUtils.User;

            if (m_ContactsList == null)
            {
                GetContactsList();
            }

            Logger.i(TAG, "C'tor 2 Finished");
        }

        private void GetContactsList()
        {
            // Both dictionaries are keyed by normalized number, so removal matches on that key;
            // for example, phone numbers A, B and C with B already stored leave A and C, and a
            // stored number absent from the phone is simply not found.
            Dictionary<String, Contact> contactsByNormalizedPhoneNumber = AndroidContacts.GetContactsByNormalizedPhoneNumbers(m_MainActivity);
            Dictionary<string, WelvaFenContact> displayedDict = DAL.GetWelvaFenContacts();
            foreach (var item in displayedDict)
            {
                contactsByNormalizedPhoneNumber.Remove(item.Value.NormalizedNumber);
            }
            m_ContactsList = contactsByNormalizedPhoneNumber.Values.ToList();

            ContactsSortType sortType = ContactsSortType.ByFirstName;
            // Sorts the remaining contacts by first name, passing 50 to the sorter as given.
            m_ContactsList = SortContactsLogics.SortContactsByType(sortType, m_ContactsList, 50);
        }

        /// <summary>
        /// Inflates the layout without attaching it, and keeps the root view and inflater for
        /// OnActivityCreated.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            m_RootView = inflater.Inflate(Resource.Layout.invite_to_app_contacts_list, container, false);
            m_Inflater = inflater;

            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The same view is looked up again below to set the back icon.
            m_BackImageView = m_RootView.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            if (m_BackImageView != null)
            {
                m_BackImageView.Click += back_Click;
            }

            TextView middleTitle = m_RootView.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
            middleTitle.Text = Resources.GetString(Resource.String.inviteToWelvafen);
            middleTitle.SetTextColor(Resources.GetColor(Resource.Color.textColorInvite));
            middleTitle.Visibility = ViewStates.Visible;

            // Attaching the empty rlWholePage_Click handler makes this layout clickable, so taps
            // on blank parts of the page are taken here.
            LinearLayout row = m_RootView.FindViewById<LinearLayout>(Resource.Id.rlWholePage);
            row.Click += rlWholePage_Click;

            LinearLayout mainLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.screensTitleActionBarLinearView);
            mainLayout.SetBackgroundColor(global::Android.Graphics.Color.White);

            LinearLayout actionBarShadow = m_RootView.FindViewById<LinearLayout>(Resource.Id.action_bar_shadow_linear_layout);
            actionBarShadow.Visibility = ViewStates.Gone;

            ImageView actionBarBackButton = m_RootView.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            actionBarBackButton.SetImageResource(Resource.Drawable.action_bar_operation_back_material_share);

            ListView inviteContactListView = m_RootView.FindViewById<ListView>(Resource.Id.invite_contact_listView);

            sendButton = m_RootView.FindViewById<Button>(Resource.Id.sendButton);
            sendButton.Click += sendButton_Click;

            m_searchEditText = m_RootView.FindViewById<EditText>(Resource.Id.queryEditText);
            m_searchEditText.TextChanged += searchEditText_TextChanged;
            m_searchEditText.FocusChange += m_searchEditText_FocusChange;
            // The search box's FocusChange handler hides the top section and Send only on gaining
            // focus, so clearing focus here leaves both shown.
            m_searchEditText.ClearFocus();

            ImageView contactImage = m_RootView.FindViewById<ImageView>(Resource.Id.contactImage);
            // The layout's contactImage must be a CircleImageView, or this cast throws.
            CircleImageView myImage = (CircleImageView)contactImage;
            myImage.SetBorderColor(ResourcesUtils.resolveData(m_MainActivity, Resource.Attribute.theme_primary_color_600));

            TextView contactFirstLetterTextView = m_RootView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
            // The upper-cased "Me" string is set on the letter view before both views go to
            // SetMyAvatar.
            contactFirstLetterTextView.Text = m_MainActivity.GetString(Resource.String.Me).ToUpper();

            AndroidHelpers.SetMyAvatar(m_MainActivity, contactImage, contactFirstLetterTextView);

            save_text_invitation = m_RootView.FindViewById<Button>(Resource.Id.save_text_invitation);
            // The Save button stays hidden until the invitation box is clicked or focused.
            save_text_invitation.Visibility = ViewStates.Gone;

            save_text_invitation.Click += save_text_invitation_Click;

            editing_section = m_RootView.FindViewById<LinearLayout>(Resource.Id.editing_section);

            editing_section.Click += editing_section_Click;

            text_and_avatar_top_part = m_RootView.FindViewById<LinearLayout>(Resource.Id.text_and_avatar);

            text_invitation = m_RootView.FindViewById<EditText>(Resource.Id.text_invitation);

            text_invitation.Click += text_invitation_Click;

            text_invitation.FocusChange += text_invitation_FocusChange;

            // Loads the saved invitation and falls back to the default resource text when nothing,
            // or an empty string, is stored; text_invitation_FocusChange repeats this fallback.
            text_invitation.Text = SharedPrefsManager.GetPrefs("invitationString");

            if (String.IsNullOrEmpty(text_invitation.Text))
            {
                text_invitation.Text = Resources.GetString(Resource.String.invitation_in_communal_sms);
            }

            share_check_mark_count_row = m_RootView.FindViewById<ImageView>(Resource.Id.share_check_mark_count_row);

            RelativeLayout share_check_box_and_mark = m_RootView.FindViewById<RelativeLayout>(Resource.Id.share_check_box_and_mark);

            share_check_box_and_mark.Click += share_check_box_and_mark_Click;

            text_contact_amount = m_RootView.FindViewById<TextView>(Resource.Id.text_contact_amount);       

            // The adapter gets the activity, this fragment, the inflater kept in OnCreateView and
            // the full sorted list.
            m_InviteContactsListToAppAdapter = new InviteContactsListToAppAdapter(m_MainActivity, this, m_Inflater, m_ContactsList);
            inviteContactListView.Adapter = m_InviteContactsListToAppAdapter;

            // Hides the progress dialog the caller passed in, once the list is bound.
            m_ProgressDialog.Hide();
            // The checked-count row is shown only when the adapter reports at least one checked
            // contact.
            share_check_mark_count_row.Visibility = m_InviteContactsListToAppAdapter.Get_checkMarked_Contacts_amount() > 0 ? ViewStates.Visible : ViewStates.Gone;

            AppsFlyerAnalytics.OpenedWindowInviteAllContactsToApp(m_MainActivity);
            Analytics_Fragments_Base.TrackScreen(AnalyticsWindowType.InviteContactsToAppFragment);
            Analytics_Fragments_Navigation.InsideNavigation(AnalyticsWindowType.InviteContactsToAppFragment);
        }

        public override void OnPause()
        {
            base.OnPause();

            // Pops back-stack entries down to and including the one named by this class's Java
            // name, so the fragment does not stay on the back stack after it pauses.
            m_MainActivity.FragmentManager.PopBackStack(this.Class.Name, PopBackStackFlags.Inclusive);
        }


        /// <summary>
        /// Tapping anywhere in the editing section focuses the invitation box and opens the soft
        /// keyboard for it.
        /// </summary>
        void editing_section_Click(object sender, EventArgs e)
        {
            text_invitation.RequestFocus();
            InputMethodManager inputMethodManager = (InputMethodManager)m_MainActivity.GetSystemService(Context.InputMethodService);
            inputMethodManager.ShowSoftInput(text_invitation, 0);
        }

        /// <summary>
        /// While searching, Send and the top section are hidden. On losing focus the query is
        /// cleared, which fires searchEditText_TextChanged with empty text and restores the full
        /// list. The top section returns at once, and Send returns after a one-second delay.
        /// </summary>
        private async void m_searchEditText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                sendButton.Visibility = ViewStates.Gone;
                text_and_avatar_top_part.Visibility = ViewStates.Gone;
            }
            else
            {
                m_searchEditText.Text = "";

                text_and_avatar_top_part.Visibility = ViewStates.Visible;
                await Task.Delay(1000);
                sendButton.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Acts as a toggle: if any contact is checked, all are unchecked and the count row hidden;
        /// otherwise the adapter's CheckFirstContacts runs and the row is shown.
        /// </summary>
        void share_check_box_and_mark_Click(object sender, EventArgs e)
        {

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

        /// <summary>
        /// Gaining focus swaps Send for Save. Losing focus reloads the saved text, so unsaved edits
        /// are dropped: typing "Hi" and tapping away without Save brings back the previous
        /// invitation. Send reappears after one second.
        /// </summary>
        private async void text_invitation_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                sendButton.Visibility = ViewStates.Gone;
                save_text_invitation.Visibility = ViewStates.Visible;
            }
            else
            {
                save_text_invitation.Visibility = ViewStates.Gone;
                text_invitation.Text = SharedPrefsManager.GetPrefs("invitationString");

                if (String.IsNullOrEmpty(text_invitation.Text))
                {
                    text_invitation.Text = Resources.GetString(Resource.String.invitation_in_communal_sms);
                }

                await Task.Delay(1000);

                sendButton.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// The box's text is read before focus is cleared, because clearing focus runs
        /// text_invitation_FocusChange, which reloads the old saved text. Setting the text again
        /// after saving puts the new value back. Empty text is not saved, and the box then shows
        /// the earlier value.
        /// </summary>
        private void save_text_invitation_Click(object sender, EventArgs e)
        {
            String invitation_text = text_invitation.Text;

            // FindFocus is non-null here only while the invitation box itself has focus.
            if (text_invitation.FindFocus() != null)
            {
                InputMethodManager inputMethodManager = (InputMethodManager)((Activity)Activity).GetSystemService(Context.InputMethodService);

                inputMethodManager.HideSoftInputFromWindow(text_invitation.FindFocus().WindowToken, 0);
                text_invitation.ClearFocus();
            }

            if (!String.IsNullOrEmpty(invitation_text))
            {
                SharedPrefsManager.SavePrefs("invitationString", invitation_text);

                Toast.MakeText(m_MainActivity, Resources.GetString(Resource.String.invitation_text_saved), ToastLength.Short).Show();

                text_invitation.Text = invitation_text;
            }
            else
            {
                Toast.MakeText(m_MainActivity, Resources.GetString(Resource.String.invitation_text_not_saved), ToastLength.Short).Show();
            }
        }

        private void text_invitation_Click(object sender, EventArgs e)
        {
            save_text_invitation.Visibility = ViewStates.Visible;
            text_invitation.RequestFocus();
        }


        /// <summary>
        /// Every change filters the full list anew, so deleting characters widens the results
        /// again; "ann" would keep a contact whose name is "Joanna" or whose company is "Annex".
        /// </summary>
        private void searchEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchString = m_searchEditText.Text;

            // An analytics search action is logged on every non-empty change, not once per search.
            if (searchString.Length > 0)
            {
                Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.InviteToAppFragment, AnalyticsActionType.SearchingForContact);

                List<Contact> resultList = m_ContactsList.FindAll(s => FindContact(s,searchString));

                m_InviteContactsListToAppAdapter.SetSearchResults(resultList);
            }
            else
            {
                m_InviteContactsListToAppAdapter.SetSearchResults(m_ContactsList);
            }
        }
        /// <summary>
        /// Case-insensitive substring match, using upper-casing, on display name, title, company or
        /// phonetic name; the last three are skipped when null or empty.
        /// </summary>
        private bool FindContact(Contact contact,string searchString)
        {
            return contact.DisplayName.ToUpper().Contains(searchString.ToUpper()) ||
                (!String.IsNullOrEmpty(contact.Title) && contact.Title.ToUpper().Contains(searchString.ToUpper())) ||
                (!String.IsNullOrEmpty(contact.Company) && contact.Company.ToUpper().Contains(searchString.ToUpper())) ||
                (!String.IsNullOrEmpty(contact.PhoneticName) && contact.PhoneticName.ToUpper().Contains(searchString.ToUpper()));
        }

        /// <summary>
        /// SendSmsInvitationsToContacts is async void, so the analytics call runs once sending has
        /// started, not after the server replies.
        /// </summary>
        private void sendButton_Click(object sender, EventArgs e)
        {
            SendSmsInvitationsToContacts();
            Analytics_Fragments_WithContacts.InviteActionWithLable(AnalyticsActionType.SendingInvitationsFromAllContactsFragment, invtationsCount.ToString());
        }

        /// <summary>
        /// Does nothing if the fragment is no longer attached to its activity.
        /// </summary>
        private async void SendSmsInvitationsToContacts()
        {
            if (IsAdded)
            {
                // Checked entries are read as normalized number strings and copied into a new list
                // for the request.
                var checkMarked_Contacts_List = m_InviteContactsListToAppAdapter.Get_checkMarked_Contacts();

                List<String> selectedNormalizedNumbersList = new List<String>();

                foreach (String normalizedNumber in checkMarked_Contacts_List)
                {
                    selectedNormalizedNumbersList.Add(normalizedNumber);
                }

                if (selectedNormalizedNumbersList.Count > 0)
                {
                    string custom_invitation_text = text_invitation.Text;
                    if (m_MainActivity == null)
                    {
                        m_MainActivity = (MainActivity)Global.s_GlobalContext;
                    }
                    // Sends the user's region, the checked numbers and whatever the invitation box
                    // shows now, whether or not it was saved.
                    BaseResponse response = await sal.Action.SendInvitationsToContacts(m_MainActivity, m_user.Region, selectedNormalizedNumbersList, custom_invitation_text);

                    BaseResponse response_result = (BaseResponse)response;

                    // Only on Success is each number stored as an InvitedContact, the parent
                    // invite fragment closed and then this one; any other status shows a failure
                    // toast and stores nothing.
                    if (response_result.Status == BaseResponse.ResponseStatus.Success)
                    {
                        List<InvitedContact> invitedContactsList = new List<InvitedContact>();

                        foreach (String normalized_phoneNumber in selectedNormalizedNumbersList)
                        {
                            InvitedContact invitationToSave = new InvitedContact() { NormalizedNumber = normalized_phoneNumber };
                            invitedContactsList.Add(invitationToSave);
                        }

                        DAL.SaveInvitedPhoneNumbers(invitedContactsList);

                        Toast.MakeText(m_MainActivity, Resources.GetString(Resource.String.friends_are_coming), ToastLength.Short).Show();

                        m_InviteToAppFragment.CloseThisFragment();

                        this.CloseThisFragment();
                    }
                    else
                    {
                        Toast.MakeText(m_MainActivity, Resources.GetString(Resource.String.failure_sending_sms), ToastLength.Short).Show();
                    }

                }
                else
                {
                    // With no contacts checked, no request is made.
                    Toast.MakeText(m_MainActivity, Resources.GetString(Resource.String.no_contacts_selected), ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Hides the keyboard for whichever field has focus, then spins the back icon from 180 to
        /// 360 degrees over 180 ms at a constant rate; the fragment is removed in
        /// AnimatorListener.OnAnimationEnd, not here.
        /// </summary>
        protected void back_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "back_Click Started");

            var ip = new LinearInterpolator();

            if (text_invitation.FindFocus() != null)
            {
                InputMethodManager inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);

                inputMethodManager.HideSoftInputFromWindow(text_invitation.FindFocus().WindowToken, 0);
                text_invitation.ClearFocus();
            }

            if (m_searchEditText.FindFocus() != null)
            {
                InputMethodManager inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);

                inputMethodManager.HideSoftInputFromWindow(m_searchEditText.FindFocus().WindowToken, 0);
                m_searchEditText.ClearFocus();
            }

            //Animate Back This Window

            AnimatorSet mAnimatorSet = new AnimatorSet();

            List<Animator> mAnimators = new List<Animator>();

            mAnimators.Add(ObjectAnimator.OfFloat(m_BackImageView, "rotation", new float[] { 180, 360 }));
            mAnimatorSet.PlayTogether(mAnimators);

            mAnimatorSet.SetDuration(180);

            mAnimatorSet.SetInterpolator(ip);
            mAnimatorSet.AddListener(new InviteContactsListToAppFragment.AnimatorListener(this));
            mAnimatorSet.Start();

            Logger.i(TAG, "back_Click Finished");

        }

        /// <summary>
        /// Removes this fragment with its own transaction; any exception is sent to Raygun when a
        /// client exists and is otherwise dropped.
        /// </summary>
        protected void CloseThisFragment()
        {
            try
            {
                FragmentTransaction ft = m_MainActivity.FragmentManager.BeginTransaction();
                ft.Remove(this);
                ft.Commit();
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }
        }

        //Click Wholpage
        private void rlWholePage_Click(object sender, EventArgs e)
        {
            // Do nothing. Empty click on white area of page.
        }

        //sets text of contact amount
        internal void Change_text_contact_amount(int contact_amount)
        {
            // Keeps the count for the analytics label, shows it with the localized word for
            // contacts (for example "3" followed by that word), and hides the count row at zero.
            invtationsCount = contact_amount;

            text_contact_amount.Text = contact_amount.ToString() + " " + Resources.GetString(Resource.String.Contacts);

            share_check_mark_count_row.Visibility = contact_amount > 0 ? ViewStates.Visible : ViewStates.Gone;

        }

        //for WS actions
        static ServerAccessLayer sal = Global.Resources.ServerAccessLayer;

        /// <summary>
        /// Derives from Java.Lang.Object so it can implement the Java animator interface; it holds
        /// the fragment so the back animation can close it.
        /// </summary>
        private class AnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
        {
            private InviteContactsListToAppFragment m_InviteContactsListToAppFragment;

            public AnimatorListener(InviteContactsListToAppFragment inviteContactsListToAppFragment)
            {
                m_InviteContactsListToAppFragment = inviteContactsListToAppFragment;
            }

            public void OnAnimationStart(Animator animation)
            {

            }

            public void OnAnimationRepeat(Animator animation)
            {

            }

            /// <summary>
            /// Closing happens only when the back animation finishes; start, repeat and cancel do
            /// nothing here.
            /// </summary>
            public void OnAnimationEnd(Animator animation)
            {
                m_InviteContactsListToAppFragment.CloseThisFragment();
            }

            public void OnAnimationCancel(Animator animation)
            {

            }

        }
    }
}
