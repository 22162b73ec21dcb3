/*
 * Runs a phone dial pad that edits a number field and keeps one contact row showing the best
 * contact found for the digits typed so far. Keypad taps go through AddText, DeleteOneCharachter,
 * DeleteText or SetText, and each of these edits reaches GetBestMatchedContact. That method
 * searches contacts by partial number on a background task, then on the UI thread stores the first
 * hit in m_BestMatchedContact and asks the main activity for that number's state. State replies
 * and pushed updates come back through ParseStatesResponse, ContactStateUpdated and
 * UpdateContactDetails, and all of them redraw the row with ShowBestMatchedContact. OnCreateView
 * must inflate m_RootView before OnActivityCreated calls InitViews, because every view field is
 * found inside that root. The call button sets a flag so that PausingApplication wipes the dialed
 * number, and showing or leaving the fragment clears that flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Runtime;
using WelvaFen.Logics.Crunches;
using WelvaFen.Logics.InviteFriends;
using WelvaFen.Logics.ConnectionsWithContacts;
using SharedCommuncationObjects;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using Android.Content;
using ActionBarSherlockBinding.App;
using DataObjects.DataBaseObjects;
using WelvaFen.Logics;
using WelvaFen.UI;
using WelvaFen.Logics.MyProfile;
using Debug = System.Diagnostics.Debug;


namespace WelvaFen.Fragments
{
    /// <summary>
    /// Screen fragment that owns the dial pad and a single best-match contact row. It also receives
    /// callbacks from the invite flow and the "crunch" operations through the two nested adapter
    /// classes at the end.
    /// </summary>
    public class DialerFragment : BaseFragment
    {
        /// <summary>
        /// Shortest input that triggers a contact search: "12" returns early in
        /// GetBestMatchedContact, "123" starts a lookup.
        /// </summary>
        private readonly int MIN_NUMBER_OF_CHARS_FOR_SEARCH_CONTACT = 3;
        private ImageView m_ActionCrunchImageView;
        private ImageView m_IconMuteOrVibrate;
        private ImageView m_IconChargingOrBatteryLow;
        private LinearLayout m_DialerContactRow;
        /// <summary>
        /// Drawable IDs for the avatar mask, resolved from theme attributes in OnActivityCreated;
        /// they stay 0 until then. ShowBestMatchedContact picks one of them from the contact's
        /// CrunchedState.
        /// </summary>
        private int m_contactCircleNotCrunchedResourceID = 0;
        private int m_contactCircleCrunchedResourceID = 0;
        private EditText m_NumberDialingEditText;
        private LinearLayout m_ContactAutomaticIconsLinearLayout;
        private LinearLayout m_ContactAutomaticIconsInternalLinearLayout;
        private TextView m_BestMatchNumberTextView;
        private TextView m_ContactName;
        private TextView m_ContactNoConnectionTextView;
        private TextView m_ContactTimeZoneTextView;
        private LinearLayout m_ContactTimeZoneRelativeLayout;
        private RelativeLayout m_ContactImageRelativeLayout;
        private ImageView m_ContactPotoImageView;
        private ImageView m_ContactPictureBackgroundImageView;
        private TextView m_ContactFirstLetterTextView;
        private ImageView m_ContactFavoritesStarImageView;
        private ImageView m_ContactColorStateImageView;
        private ImageView m_AppleIcon;
        private RelativeLayout m_ContactRowInCallRelativeLayout;
        private ImageView m_InCallAnimationImageView;
        private ImageView m_InCallAnimationCorner;
        private ImageView m_InCallAnimationCornerWrittenState;
        private View m_InCallAnimationBackgroundView;
        private AnimationDrawable m_animationDrawable;
        /// <summary>
        /// Contact currently shown in the row. It is null after the field is cleared or when a
        /// lookup finds nothing, and most handlers below read it.
        /// </summary>
        private Contact m_BestMatchedContact;
        /// <summary>
        /// First State from the most recent ParseStatesResponse result.
        /// </summary>
        private State m_CurrentState;
        /// <summary>
        /// Text form of the contact's availability, built in ParseStatesResponse and reset to null
        /// whenever the number is cleared.
        /// </summary>
        private string m_Availability;
        private LinearLayout m_ContactRowLinearLayout;
        /// <summary>
        /// Set true in OnActivityCreated and again in OnResume. SetInternet and
        /// FragmentToBeDisplayed_InThread check it before touching views that InitViews has not yet
        /// looked up.
        /// </summary>
        private bool m_IsFragmentAlreadyCreated = false;
        /// <summary>
        /// Root of the inflated layout, assigned in OnCreateView. InitViews finds every child view
        /// through it, so it must be set first.
        /// </summary>
        private View m_RootView = null;
        /// <summary>
        /// True after a call is placed from the dial pad, which makes PausingApplication clear the
        /// field. FragmentToBeDisplayed_InThread and LeavingFragment reset it to false.
        /// </summary>
        private bool m_DeleteDialedPhoneOnPause = false;
        const string TAG = "DialerFragment";


        /// <summary>
        /// Parameterless constructor, the one Android uses when it recreates a fragment itself. It
        /// takes the main activity from the global static context, and the cast throws if that
        /// context is not a MainActivity.
        /// </summary>
        public DialerFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");
            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }

        /// <summary>
        /// Constructor for code that already holds the activity; it hands that activity to the base
        /// constructor.
        /// </summary>
        public DialerFragment(MainActivity mainActivity)
            : base(mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Called");
        }

		/// <summary>
		/// Inflates the dial pad layout and keeps the root in m_RootView for InitViews.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            Logger.i(TAG, "OnCreateView Started");

			base.OnCreateView(inflater, container, savedInstanceState);

            // attachToRoot is false because the fragment manager adds the returned view to the
            // container; passing true would attach it twice.
            m_RootView = inflater.Inflate(Resource.Layout.fragment_dialer, container, false);

            Logger.i(TAG, "OnCreateView Finished");
			return m_RootView;
		}

        /// <summary>
        /// Finishes setup once the activity exists. It falls back to Activity when no constructor
        /// supplied one, resolves the two mask drawables, wires all views, marks the fragment as
        /// created and reports it to the main activity.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");
            base.OnActivityCreated(savedInstanceState);

            if (m_MainActivity == null)
			{
                m_MainActivity = (MainActivity)Activity;
            }

			// Both IDs must be resolved before the first ShowBestMatchedContact, which passes them
			// to SetImageResource.
			m_contactCircleNotCrunchedResourceID = ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_small_avatar_mask_no_crunch);
			m_contactCircleCrunchedResourceID = ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_small_avatar_mask_crunch);

            InitViews();
			
            // Keeps the system soft keyboard hidden, so digits come only from the on-screen
            // keypad. InitViews makes the field selectable so the cursor can still be placed.
            Activity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

            m_IsFragmentAlreadyCreated = true;
            m_IsFragmentContentAlreadyDisplayed = true;

            // Passes this fragment to the main activity once views and flags are ready.
            m_MainActivity.FragmentFinishedLoadingContacts(this);
            Logger.i(TAG, "OnActivityCreated Finished");
        }
		
        /// <summary>
        /// Redraws the row from whatever contact is already stored, so a resumed dialer shows the
        /// same match without a new search.
        /// </summary>
        public override void OnResume()
        {
            Logger.i(TAG, "OnResume Started");
            m_IsFragmentAlreadyCreated = true;

            ShowBestMatchedContact();

            base.OnResume();
            Logger.i(TAG, "OnResume Finished");
        }

    	/// <summary>
    	/// Finds every view under m_RootView, attaches the keypad and row handlers, and sets the
    	/// starting visibility of the row and its indicators.
    	/// </summary>
    	private void InitViews()
        {
            Logger.i(TAG, "InitViews Started");
            m_NumberDialingEditText = m_RootView.FindViewById<EditText>(Resource.Id.phone_text);
            m_NumberDialingEditText.SetTextIsSelectable(true);

            // Each digit key inserts its character at the cursor through AddText, and AddText
            // starts a new lookup.
            m_RootView.FindViewById<LinearLayout>(Resource.Id.n1_Bt).Click += delegate { AddText("1"); };
            m_RootView.FindViewById<LinearLayout>(Resource.Id.n2_Bt).Click += delegate { AddText("2"); };
            m_RootView.FindViewById<LinearLayout>(Resource.Id.n3_Bt).Click += delegate { AddText("3"); };
            m_RootView.FindViewById<LinearLayout>(Resource.Id.n4_Bt).Click += delegate { AddText("4"); };
            m_RootView.FindViewById<LinearLayout>(Resource.Id.n5_Bt).Click += delegate { AddText("5"); };
            m_RootView.FindViewById<LinearLayout>(Resource.Id.n6_Bt).Click += delegate { AddText("6"); };
            m_RootView.FindViewById<LinearLayout>(Resource.Id.n7_Bt).Click += delegate { AddText("7"); };
            m_RootView.FindViewById<LinearLayout>(Resource.Id.n8_Bt).Click += delegate { AddText("8"); };
            m_RootView.FindViewById<LinearLayout>(Resource.Id.n9_Bt).Click += delegate { AddText("9"); };
            var n0_Bt = m_RootView.FindViewById<LinearLayout>(Resource.Id.n0_Bt);
            n0_Bt.Click += delegate { AddText("0"); };
            // A long press on the 0 key inserts "+" instead of "0".
            n0_Bt.LongClickable = true;
            n0_Bt.LongClick += delegate { AddText("+"); };
            m_RootView.FindViewById<LinearLayout>(Resource.Id.asterisk_Bt).Click += delegate { AddText("*"); };
            m_RootView.FindViewById<LinearLayout>(Resource.Id.sulamit_Bt).Click += delegate { AddText("#"); };

            m_RootView.FindViewById<LinearLayout>(Resource.Id.add_contact_Bt).Click += addContactButton_Click;

            LinearLayout calllinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.call_Bt);
            calllinearLayout.Click += callButton_Click;

            LinearLayout deletelinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.delete_Bt);
            // A tap deletes the character before the cursor. A long press clears the whole field
            // and the matched contact.
            deletelinearLayout.Click += delegate { DeleteOneCharachter(); };
            deletelinearLayout.LongClick += delegate { DeleteText(); };

            m_DialerContactRow = m_RootView.FindViewById<LinearLayout>(Resource.Id.dialerContactRow);
            // The contact row starts invisible and becomes visible only when
            // ShowBestMatchedContact has a contact with a normalized number.
            m_DialerContactRow.Visibility = ViewStates.Invisible;
            m_ContactRowLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.contact_row_small_linear_layout);

            m_ContactImageRelativeLayout = m_RootView.FindViewById<RelativeLayout>(Resource.Id.contactImageRelativeLayout);
            // Tapping the avatar opens details for the contact in m_BestMatchedContact at the
            // moment of the tap, with null as the third argument.
            m_ContactImageRelativeLayout.Click += delegate { ContactDetailsManager.ShowContactDetails(m_BestMatchedContact, m_MainActivity, null); };

            m_ContactPotoImageView = m_RootView.FindViewById<ImageView>(Resource.Id.contactImage);

			// Resolves the same attribute as m_contactCircleNotCrunchedResourceID, so the avatar
			// background starts with the not-crunched mask.
			int circleNotCrunchResource = ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_small_avatar_mask_no_crunch);

            m_ContactPictureBackgroundImageView = m_RootView.FindViewById<ImageView>(Resource.Id.contactImageBG);
            m_ContactPictureBackgroundImageView.SetImageResource(circleNotCrunchResource);

            m_ContactFirstLetterTextView = m_RootView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
            m_ContactFavoritesStarImageView = m_RootView.FindViewById<ImageView>(Resource.Id.starOnContact);

            m_ContactColorStateImageView = m_RootView.FindViewById<ImageView>(Resource.Id.contactColorState);

			LinearLayout contact_row_name_and_automatic_states_linear_layout = m_RootView.FindViewById<LinearLayout>(Resource.Id.contact_row_name_and_automatic_states_linear_layout);

            // Tapping the name area replaces the typed digits with the matched contact's full
            // PhoneNumber, and SetText then runs a new lookup on it. Analytics receives the length
            // typed before the replacement; for example, typing "054" reports 3.
            contact_row_name_and_automatic_states_linear_layout.Click += (sender, args) =>
                {
                    Analytics_Fragments_Dialer.DialerAutoComplete(m_NumberDialingEditText.Text.Length);
                    SetText(m_BestMatchedContact.PhoneNumber);
                };

            m_ContactName = m_RootView.FindViewById<TextView>(Resource.Id.contactDisplayName);
            // Starts transparent. ShowBestMatchedContact later sets it to 0 or to one of the
            // critical backgrounds, depending on the contact's state.
            m_ContactName.SetBackgroundResource(Android.Resource.Color.Transparent);

            m_AppleIcon = m_RootView.FindViewById<ImageView>(Resource.Id.iconApple);
            m_AppleIcon.Visibility = ViewStates.Gone;

            m_InCallAnimationImageView = m_RootView.FindViewById<ImageView>(Resource.Id.inCallAnimation);
            m_InCallAnimationImageView.Visibility = ViewStates.Gone;
            m_InCallAnimationCorner = m_RootView.FindViewById<ImageView>(Resource.Id.inCallAnimationCorner);
            m_InCallAnimationCornerWrittenState = m_RootView.FindViewById<ImageView>(Resource.Id.inCallAnimationCornerWrittenStateDialer);
            m_InCallAnimationBackgroundView = m_RootView.FindViewById<View>(Resource.Id.inCallAnimationBG);
            m_ContactRowInCallRelativeLayout = m_RootView.FindViewById<RelativeLayout>(Resource.Id.contactRowInCallRelativeLayout);

            m_BestMatchNumberTextView = m_RootView.FindViewById<TextView>(Resource.Id.bestMatchNumber);
			
			m_ContactAutomaticIconsLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIcons);
			m_ContactAutomaticIconsInternalLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIconsInternal);

            m_ContactNoConnectionTextView = m_RootView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView);

            m_ContactTimeZoneTextView = m_RootView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView);
            m_ContactTimeZoneRelativeLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneLinearLayout);
			
			m_IconChargingOrBatteryLow = m_RootView.FindViewById<ImageView>(Resource.Id.iconChargingOrBatteryLow);
			m_IconMuteOrVibrate = m_RootView.FindViewById<ImageView>(Resource.Id.iconMuteOrVibrate);

			// The action image starts hidden. ShowBestMatchedContact shows it only in the
			// in-conversation and phone-shut branches, and its click toggles the crunch state.
			m_ActionCrunchImageView = m_RootView.FindViewById<ImageView>(Resource.Id.contactSuggestedAction);
			m_ActionCrunchImageView.Visibility = ViewStates.Gone;
			m_ActionCrunchImageView.Click += m_ActionCrunchImageView_Click;

            m_RootView.FindViewById<ImageView>(Resource.Id.moreActionOptions).Visibility = ViewStates.Gone;
            Logger.i(TAG, "InitViews Finished");
        }

        /// <summary>
        /// After the base class records connectivity, the row is redrawn only once views exist.
        /// Before InitViews the view fields are null and ShowBestMatchedContact would dereference
        /// them.
        /// </summary>
        public override void SetInternet(bool isConnected)
        {
            Logger.i(TAG, "SetInternet Started");
            base.SetInternet(isConnected);

            if (m_IsFragmentAlreadyCreated)
            {
                ShowBestMatchedContact();
            }
            Logger.i(TAG, "SetInternet Finished");
        }

		/// <summary>
		/// Chooses between adding a new phone contact prefilled with the typed text and inviting
		/// the matched contact by SMS. Adding is chosen when the contact's name equals the shown
		/// number or when it has no normalized number; inviting is chosen otherwise.
		/// m_BestMatchedContact must not be null here.
		/// </summary>
		private void addContactImageView_Click(object sender, EventArgs e)
		{
            Logger.i(TAG, "addContactImageView_Click Started");
            if (m_BestMatchedContact.DisplayName == m_BestMatchNumberTextView.Text)
            {
                // Add contact on phone.
                MoreActions.ActionAddNewContact(m_MainActivity, m_NumberDialingEditText.Text);
                Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.AddedToContactsFromDialer, m_NumberDialingEditText.Text, AnalyticsWindowType.Dialer);
            }
            else if (String.IsNullOrEmpty(m_BestMatchedContact.NormalizedPhoneNum))
            {
                // Add contact on phone.
                MoreActions.ActionAddNewContact(m_MainActivity, m_NumberDialingEditText.Text);
                Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.AddedToContactsFromDialer, m_NumberDialingEditText.Text, AnalyticsWindowType.Dialer);
            }
            else
            {
                // Invite contact to WelvaFen.
                InviteFriendsLogics.InviteThroughSMSApplication(m_MainActivity, m_BestMatchedContact.PhoneNumber, new InviteFriendsCallbackImpl(this));
                Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.InvitedThroughDialer, null, AnalyticsWindowType.Dialer);
                AppsFlyerAnalytics.InvitedSingleContactToApp(m_MainActivity);
            }
            Logger.i(TAG, "addContactImageView_Click Finished");
        }

        /// <summary>
        /// The invite result may arrive off the UI thread, so the toast is posted with
        /// RunOnUiThread. Only a failure is reported to the user.
        /// </summary>
        public void InviteFriendsFinished(List<string> phoneNumbers, bool succeeded)
        {
            m_MainActivity.RunOnUiThread(() => 
                { 
                    if (!succeeded)
                    {
                        Toast.MakeText(m_MainActivity, Resource.String.InviteFailure, ToastLength.Long).Show();
                    }
                });
        }

		/// <summary>
		/// Opens the add-contact flow with whatever is in the field, including an empty string.
		/// </summary>
		private void addContactButton_Click(object sender, EventArgs e)
		{
            Logger.i(TAG, "addContactButton_Click Started");
            // Add contact on phone.
            MoreActions.ActionAddNewContact(m_MainActivity, m_NumberDialingEditText.Text);
            Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.AddedToContactsFromDialer, m_NumberDialingEditText.Text, AnalyticsWindowType.Dialer);
            Logger.i(TAG, "addContactButton_Click Finished");
        }

        /// <summary>
        /// With an empty field this does not dial: it loads the most recent call into the field and
        /// runs a lookup on it. With text present it dials that text and logs the action.
        /// </summary>
        private void callButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "callButton_Click Started");
            if (string.IsNullOrEmpty(m_NumberDialingEditText.Text))
            {
                string latestPhoneCall = CommuncationsWithContactsLogics_Calls.GetLatestPhoneCall(m_MainActivity);
                m_NumberDialingEditText.Text = latestPhoneCall;
                GetBestMatchedContact();
                Logger.i(TAG, "callButton_Click Finished - displaying last called number");
            }
            else
            {
                // The flag is set before the call starts, so it is already true when the app
                // pauses and PausingApplication runs DeleteText.
                m_DeleteDialedPhoneOnPause = true;

                MoreActions.ActionCall(m_MainActivity, m_NumberDialingEditText.Text);
                Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.Dialer, AnalyticsActionType.CallClickedInDialer);
                AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);
                Logger.i(TAG, "callButton_Click Finished");
            }
        }

        /// <summary>
        /// Clears the field, the matched contact and the availability text, then redraws; with no
        /// contact, ShowBestMatchedContact hides the row.
        /// </summary>
        private void DeleteText()
        {
            Logger.i(TAG, "DeleteText Started");
            m_NumberDialingEditText.Text = string.Empty;
            m_BestMatchedContact = null;
            m_Availability = null;
            ShowBestMatchedContact();
            Logger.i(TAG, "DeleteText Finished");
        }

        /// <summary>
        /// Removes the character just before the cursor and moves the cursor back by one. For
        /// example, "12345" with the cursor at 3 removes index 2, giving "1245" with the cursor at
        /// 2. A cursor at 0 changes nothing.
        /// </summary>
        private void DeleteOneCharachter()
        {
            Logger.i(TAG, "DeleteOneCharachter Started");
            int selectionstart = m_NumberDialingEditText.SelectionStart;
            if (selectionstart < 1)
            {
                Logger.i(TAG, "DeleteOneCharachter Finished - no selection");
                return;
            }

            // Assigning Text moves the cursor, so the saved position is restored with SetSelection
            // afterwards.
            if (m_NumberDialingEditText.Text.Length > 0)
            {
                m_NumberDialingEditText.Text = m_NumberDialingEditText.Text.Remove(selectionstart - 1, 1);
            }
            if (selectionstart > 0)
                selectionstart--;

            m_NumberDialingEditText.SetSelection(selectionstart);

            // An empty field drops the contact and hides the in-call views. With 1 or 2 characters
            // left, GetBestMatchedContact returns early, so the previous match and row stay as
            // they were.
            if (m_NumberDialingEditText.Text.Length == 0)
            {
                m_BestMatchedContact = null;
                m_Availability = null;
                ShowBestMatchedContact();
                m_InCallAnimationImageView.Visibility = ViewStates.Gone;
                m_InCallAnimationBackgroundView.Visibility = ViewStates.Gone;
                m_ContactName.SetBackgroundResource(Android.Resource.Color.Transparent);
            }
            else
            {
                GetBestMatchedContact();
            }
            Logger.i(TAG, "DeleteOneCharachter Finished");
        }

        /// <summary>
        /// Inserts p at the cursor and moves the cursor one place right. For example, "0541" with
        /// the cursor at 2 plus "9" gives "05941" with the cursor at 3. The +1 matches the
        /// single-character strings every keypad handler passes.
        /// </summary>
        private void AddText(string p)
        {
            Logger.i(TAG, "AddText Started. Text = " + p);
            int selectionstart = m_NumberDialingEditText.SelectionStart;
            string temptext = m_NumberDialingEditText.Text;
            temptext = temptext.Insert(selectionstart, p);

            // Setting Text resets the cursor, so the position is restored from the saved index.
            m_NumberDialingEditText.Text = temptext;
            m_NumberDialingEditText.SetSelection(selectionstart + 1);
            GetBestMatchedContact();
            Logger.i(TAG, "AddText Finished");
        }

        /// <summary>
        /// Replaces the whole field and starts a lookup without setting the cursor.
        /// </summary>
        private void SetText(string value)
        {
            Logger.i(TAG, "SetText Started");
            m_NumberDialingEditText.Text = value;
            GetBestMatchedContact();
            Logger.i(TAG, "SetText Finished");
        }

        /// <summary>
        /// Looks up contacts for the current text on a background task, then applies the first hit
        /// on the UI thread. After that it subscribes to the new number's state, or unsubscribes
        /// the old one, only when the match has changed.
        /// </summary>
        private void GetBestMatchedContact()
        {
            Logger.i(TAG, "GetBestMatchedContact Started");
            if (m_NumberDialingEditText.Text.Length < MIN_NUMBER_OF_CHARS_FOR_SEARCH_CONTACT)
            {
                Logger.i(TAG, "GetBestMatchedContact Finished - Num of chars - less then minimum");
                return;
            }

            // Snapshot of the text at the moment of the request. The UI-thread part compares the
            // live field against this copy to discard stale results.
            string checkedNumber = m_NumberDialingEditText.Text;

            Task.Factory.StartNew(() =>
            {
                Logger.i(TAG, "GetBestMatchedContact Task Factory Started");
                // Logs one analytics event for every lookup that reaches the background task.
                Analytics_Fragments_Dialer.DialerDialing();

                // The first element of this list is treated as the best match; an empty or null
                // list means there is no match.
                List<Contact> bestMatchedContactsList = ContactsLogics.GetInstance().GetContactsListByPartialPhoneNumber(m_MainActivity, checkedNumber);

                m_MainActivity.RunOnUiThread(() =>
                    {
                        // Discards the result if the user kept typing. For example, a search for
                        // "123" that finishes after "1234" was typed is dropped, and the later
                        // lookup will handle the new text.
                        if (!checkedNumber.Equals(m_NumberDialingEditText.Text))
                        {
                            Logger.i(TAG, "GetBestMatchedContact Task Factory Finished - already changed to another number");
                            return;
                        }

                        // Starts as "" so that the Equals below works even when there was no
                        // previous contact.
                        string oldNormalisedPhoneNumber = "";
                        if (m_BestMatchedContact != null)
                        {
                            oldNormalisedPhoneNumber = m_BestMatchedContact.NormalizedPhoneNum;
                        }

                        bool isContactIsuptodate = false;
                        // Cleared before the new result is applied, so a lookup with no hits
                        // leaves null and the row gets hidden.
                        m_BestMatchedContact = null;

                        if (bestMatchedContactsList.IsNullOrEmpty() == false)
                        {
                            m_BestMatchedContact = bestMatchedContactsList[0];
                            // The same normalized number as before means the state subscription is
                            // already in place, so no new request is sent.
                            if (oldNormalisedPhoneNumber.Equals(m_BestMatchedContact.NormalizedPhoneNum))
                                isContactIsuptodate = true;
                        }

                        if (isContactIsuptodate == false)
                        {
                            // The request either adds the new contact's number with an empty
                            // removal list, or removes the old number when nothing matched. If
                            // there is no match and no previous number, only
                            // UpdateInterestredNumbers is set.
                            RequestContactsStates requestContactsStates = new RequestContactsStates();
                            requestContactsStates.UpdateInterestredNumbers = true;

                            if (m_BestMatchedContact != null)
                            {
                                requestContactsStates.PhoneNumbers = new List<string>() { m_BestMatchedContact.NormalizedPhoneNum };
                                requestContactsStates.PhoneNumbersToRemove = new List<string>();
                            }
                            else if (!TextUtils.IsEmpty(oldNormalisedPhoneNumber))
                            {
                                requestContactsStates.PhoneNumbers = new List<string>();
                                requestContactsStates.PhoneNumbersToRemove = new List<string>() { oldNormalisedPhoneNumber };
                            }

                            // Sends the request to the main activity together with this fragment.
                            m_MainActivity.GetContactsFullState(requestContactsStates, this);
                        }

                        // Redraws right away with the contact's cached fields rather than waiting
                        // for the state reply.
                        ShowBestMatchedContact();
                        Logger.i(TAG, "GetBestMatchedContact Task Factory Finished");
                    });
            });
            Logger.i(TAG, "GetBestMatchedContact Finished");
        }

        /// <summary>
        /// Applies a state reply. The inherited outdated-info map is emptied on every call. Only
        /// the first State is used: it is copied into m_BestMatchedContact, turned into
        /// availability text, recorded in the map, and the row is redrawn. An empty result only
        /// empties the map.
        /// </summary>
        public async override Task ParseStatesResponse(List<State> result)
		{
            Logger.i(TAG, "ParseStatesResponse Started");
            m_OutdatedContactsInfo.Clear();

			if (result.Any())
			{
				m_CurrentState = result.First();

                ContactsListHelper.UpdateStateLikeObjectFromState(m_CurrentState, m_BestMatchedContact);

				// For example, IsInConversation true gives "In conversation"; otherwise a
				// ManualAvailabilityState value X gives "In X state".
				m_Availability = m_CurrentState.IsInConversation ? "In conversation" : string.Format("In {0} state", m_CurrentState.ManualAvailabilityState);
				m_OutdatedContactsInfo.Add(m_BestMatchedContact, m_CurrentState);

                // The redraw is posted to the UI thread because it changes views.
                m_MainActivity.RunOnUiThread(() =>
					{
                        ShowBestMatchedContact();
					});
			}
            Logger.i(TAG, "ParseStatesResponse Finished");
        }

        /// <summary>
        /// Redraws the row from the stored contact; UpdateContactDetails calls it before asking for
        /// fresh state.
        /// </summary>
        private void ParseStateResponse()
        {
            Logger.i(TAG, "ParseStateResponse Started");
            ShowBestMatchedContact();
            Logger.i(TAG, "ParseStateResponse Finished");
        }

        /// <summary>
        /// Renders m_BestMatchedContact into the shared row views. It first resets every indicator,
        /// then picks one state branch for contacts in the app or a plain layout for others, and
        /// finally sets the ringer, battery, time zone and suggested action.
        /// </summary>
        private void ShowBestMatchedContact()
        {
            Logger.i(TAG, "ShowBestMatchedContact Started");
            // Without a contact or a normalized number the row is hidden and nothing else is
            // touched.
            if (m_BestMatchedContact == null || String.IsNullOrEmpty(m_BestMatchedContact.NormalizedPhoneNum))
			{
                m_DialerContactRow.Visibility = ViewStates.Invisible;
                m_ContactRowLinearLayout.Visibility = ViewStates.Invisible;
                Logger.i(TAG, "ShowBestMatchedContact Finished - no best matched contact, or it has no normalized number");
                return;
            }
            m_DialerContactRow.Visibility = ViewStates.Visible;
            m_ContactRowLinearLayout.Visibility = ViewStates.Visible;
            
            // The same views are reused for every match, so backgrounds, colors, alpha and the
            // in-call indicators are reset here before a state branch sets them again.
            m_InCallAnimationBackgroundView.Visibility = ViewStates.Visible;

            // IsScrolling from the main activity is passed through to the avatar helper.
            Icons.SetContactAvatar(m_MainActivity, m_ContactPotoImageView, m_ContactFirstLetterTextView, m_BestMatchedContact, m_MainActivity.IsScrolling);
            Icons.GetAlphaForContactColorState(m_BestMatchedContact);

            // The avatar mask is shown only for CrunchAdded, and it uses the crunched or
            // not-crunched drawable to match.
            if (m_ContactPictureBackgroundImageView != null)
            {
                m_ContactPictureBackgroundImageView.Visibility = m_BestMatchedContact.CrunchedState == ContactCrunchStatus.CrunchAdded ? ViewStates.Visible : ViewStates.Gone;
                m_ContactPictureBackgroundImageView.SetImageResource(m_BestMatchedContact.CrunchedState == ContactCrunchStatus.CrunchAdded ? m_contactCircleCrunchedResourceID : m_contactCircleNotCrunchedResourceID);
            }

            if (m_ContactFavoritesStarImageView != null)
            {
                m_ContactFavoritesStarImageView.Visibility = m_BestMatchedContact.Starred ? ViewStates.Visible : ViewStates.Gone;
            }

            m_BestMatchNumberTextView.Text = m_BestMatchedContact.PhoneNumber;
            m_BestMatchNumberTextView.Visibility = ViewStates.Visible;
            m_ContactName.Text = m_BestMatchedContact.DisplayName;

            m_ContactName.Visibility = ViewStates.Visible;
            int primaryTextColor = ResourcesUtils.resolveData(m_MainActivity, Resource.Attribute.contact_row_common_name_text_color);
            m_ContactName.SetTextColor(new Color(primaryTextColor));
            m_ContactName.Alpha = 1;

            // Resource 0 removes any background left by an earlier critical state.
            m_ContactName.SetBackgroundResource(0);
            m_InCallAnimationBackgroundView.SetBackgroundResource(0);

            m_InCallAnimationImageView.Visibility = ViewStates.Gone;
            if (m_ContactRowInCallRelativeLayout != null)
            {
                m_ContactRowInCallRelativeLayout.Visibility = ViewStates.Gone;
            }
            m_InCallAnimationCorner.Visibility = ViewStates.Gone;
            m_InCallAnimationCornerWrittenState.Visibility = ViewStates.Gone;
            m_ActionCrunchImageView.Visibility = ViewStates.Gone;
            m_AppleIcon.Visibility = ViewStates.Gone;
            m_ContactNoConnectionTextView.Visibility = ViewStates.Gone;

            // The else-if order decides which state wins: device-type check, then offline, then in
            // conversation, then phone shut. For example, a contact that is both offline (with
            // ShutPhone Off) and in conversation shows only the no-connection text.
            if (m_BestMatchedContact.IsInWelvaFen)
            {
                m_ContactColorStateImageView.Visibility = ViewStates.Visible;
                m_ContactColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(m_MainActivity, m_BestMatchedContact, true, true));

                // Applies when the device type string is "Apple" and the preference for showing
                // that device's automatic states is off. The automatic icons are then hidden and
                // only the device icon is shown. The null check runs before Equals.
                if (m_BestMatchedContact.DeviceType != null && m_BestMatchedContact.DeviceType.Equals("Apple") && !WelvaFenSharedPreferences.GetIsShowAppleDevicesAutomaticStatesEnabled())
                {
                    if (m_ContactAutomaticIconsInternalLinearLayout != null)
                    {
                        m_ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Gone;
                    }
                    m_AppleIcon.Visibility = ViewStates.Visible;
                }
                else if (m_BestMatchedContact.InternetMode == InternetMode.Offline && m_BestMatchedContact.ShutPhone == ShutDownMode.Off)
                {
                    if (m_ContactAutomaticIconsInternalLinearLayout != null)
                    {
                        m_ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Gone;
                    }
                    m_ContactNoConnectionTextView.Visibility = ViewStates.Visible;
                    m_InCallAnimationImageView.Visibility = ViewStates.Gone;
                    m_InCallAnimationCorner.Visibility = ViewStates.Gone;
                    m_InCallAnimationCornerWrittenState.Visibility = ViewStates.Gone;
                    if (m_ContactRowInCallRelativeLayout != null)
                    {
                        m_ContactRowInCallRelativeLayout.Visibility = ViewStates.Gone;
                    }
                }
                else if (m_BestMatchedContact.ConversationMode == ConversationMode.InConversation)
                {
                    m_ContactName.Alpha = 1;

                    if (m_ContactAutomaticIconsInternalLinearLayout != null)
                    {
                        m_ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Gone;
                    }
                    m_ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
                    m_ContactAutomaticIconsLinearLayout.Alpha = (float)0.4;
                    m_ContactName.SetTextColor(Color.White);
                    m_ContactName.SetBackgroundResource(Resource.Drawable.critical_name_background);

                    if (m_BestMatchedContact.IsNotAvailable)
                    {
                        ShowNotAvailable(m_InCallAnimationBackgroundView, m_InCallAnimationImageView);
                    }
                    else
                    {
                        m_InCallAnimationBackgroundView.SetBackgroundResource(Resource.Drawable.critical_name_background);
                        m_ActionCrunchImageView.Visibility = ViewStates.Visible;
                        m_ActionCrunchImageView.SetImageResource(GetCrunchIcon());
                        m_InCallAnimationImageView.SetImageResource(Resource.Drawable.in_call_animation);
                        // Keeps the AnimationDrawable in a field so that later redraws can stop
                        // it. The cast throws if the drawable resource is not an animation list.
                        m_animationDrawable = (AnimationDrawable)m_InCallAnimationImageView.Drawable;
                        m_animationDrawable.Start();
                    }
                    m_InCallAnimationImageView.Visibility = ViewStates.Visible;
                    m_InCallAnimationCorner.Visibility = ViewStates.Visible;

                    m_InCallAnimationCorner.SetImageResource(Resource.Drawable.critical_icon_corner_call);
                    m_InCallAnimationCornerWrittenState.Visibility = ViewStates.Invisible;
                    if (m_ContactRowInCallRelativeLayout != null)
                    {
                        m_ContactRowInCallRelativeLayout.Visibility = ViewStates.Visible;
                    }
                }
                else if (m_BestMatchedContact.ShutPhone == ShutDownMode.On)
                {
                    m_ContactName.Alpha = (float)0.4;
                    m_ContactName.SetBackgroundResource(Resource.Drawable.critical_name_background_phone_off);
                    m_ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
                    if (m_ContactAutomaticIconsInternalLinearLayout != null)
                    {
                        m_ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Gone;
                    }
                    
                    if (m_BestMatchedContact.IsNotAvailable)
                    {
                        ShowNotAvailable(m_InCallAnimationBackgroundView, m_InCallAnimationImageView);
                    }
                    else
                    {
                        m_ActionCrunchImageView.Visibility = ViewStates.Visible;
                        m_ActionCrunchImageView.SetImageResource(GetCrunchIcon());
                        m_InCallAnimationBackgroundView.SetBackgroundResource(Resource.Drawable.critical_name_background_phone_off);
                        m_InCallAnimationImageView.SetImageResource(Resource.Drawable.critical_icon_is_shutdown);
                        m_InCallAnimationCorner.Visibility = ViewStates.Visible;
                        m_InCallAnimationCorner.SetImageResource(Resource.Drawable.critical_icon_corner_off);
                        m_InCallAnimationCorner.Visibility = ViewStates.Invisible;
                        m_InCallAnimationCorner.SetImageResource(Resource.Drawable.critical_icon_corner_off);
                    }

                    // m_animationDrawable persists across redraws, so an animation started for an
                    // earlier in-conversation state is stopped here.
                    if (m_animationDrawable != null && m_animationDrawable.IsRunning)
                    {
                        m_animationDrawable.Stop();
                        m_InCallAnimationImageView.ClearAnimation();
                    }
                    m_InCallAnimationImageView.Visibility = ViewStates.Visible;
                    if (m_ContactRowInCallRelativeLayout != null)
                    {
                        m_ContactRowInCallRelativeLayout.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    if (m_ContactAutomaticIconsInternalLinearLayout != null)
                    {
                        m_ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Visible;
                    }
                    m_ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Visible;
                    m_ContactAutomaticIconsLinearLayout.Alpha = 1;
                    m_BestMatchedContact.CrunchedState = ContactCrunchStatus.CrunchNotAdded;
                    if (m_ContactPictureBackgroundImageView != null)
                    {
                        m_ContactPictureBackgroundImageView.Visibility = m_BestMatchedContact.CrunchedState == ContactCrunchStatus.CrunchAdded ? ViewStates.Visible : ViewStates.Gone;
                        m_ContactPictureBackgroundImageView.SetImageResource(m_BestMatchedContact.CrunchedState == ContactCrunchStatus.CrunchAdded ? m_contactCircleCrunchedResourceID : m_contactCircleNotCrunchedResourceID);
                    }
                }
            }
            else
            {
                m_ContactColorStateImageView.Visibility = ViewStates.Gone;
                m_ContactName.Alpha = 1;

                if (m_animationDrawable != null && m_animationDrawable.IsRunning)
                {
                    m_animationDrawable.Stop();
                    m_InCallAnimationImageView.SetImageDrawable(null);
                    m_InCallAnimationImageView.ClearAnimation();
                }

                m_InCallAnimationImageView.Visibility = ViewStates.Gone;
                m_InCallAnimationBackgroundView.Visibility = ViewStates.Visible;
                m_InCallAnimationCorner.Visibility = ViewStates.Gone;
                if (m_ContactRowInCallRelativeLayout != null)
                {
                    m_ContactRowInCallRelativeLayout.Visibility = ViewStates.Gone;
                }
                if (m_ContactAutomaticIconsInternalLinearLayout != null)
                {
                    m_ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Gone;
                }
                m_ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Visible;
            }

			// Ringer and battery icons are set for every shown contact, whether or not it is in
			// the app.
			Icons.SetContactMuteOrVibrate(m_MainActivity, m_BestMatchedContact.PhoneRingerMode, m_IconMuteOrVibrate);
			Icons.SetContactBatteryState(m_MainActivity, m_BestMatchedContact.BatteryMode, m_BestMatchedContact.ChargingMode, m_IconChargingOrBatteryLow);

			if (m_BestMatchedContact.IsInWelvaFen)
			{
                // Shown only when the absolute value of the sum of the two offsets is below 50 and
                // the offsets differ. For example, a contact at +3 with a local +2 gives a sum of
                // 5 and a difference of 1, so UTC plus 3 hours is shown. Equal offsets hide the
                // layout. For contacts outside the app this block is skipped and the layout keeps
                // its previous visibility.
                if ((Math.Abs(m_BestMatchedContact.TimeZone + UserUtils.GetMyTimeZone(false)) < 50) && (Math.Abs(m_BestMatchedContact.TimeZone - UserUtils.GetMyTimeZone(false)) > 0.0001))
				{
                    m_ContactTimeZoneRelativeLayout.Visibility = ViewStates.Visible;
					DateTime m_ContactTimeInContact = (DateTime.UtcNow).AddHours(m_BestMatchedContact.TimeZone);
					m_ContactTimeZoneTextView.Text = DateUtilsHelpers.GetTimeString(m_MainActivity, m_ContactTimeInContact);
				}
				else{
                    m_ContactTimeZoneRelativeLayout.Visibility = ViewStates.Gone;
				}
			}

            // Runs on every redraw of a shown contact, after all indicators are set.
            AndroidHelpers.SetContactSuggestedAction(m_BestMatchedContact, m_MainActivity);
            Logger.i(TAG, "ShowBestMatchedContact Finished");
        }

        /// <summary>
        /// Returns the crunched drawable for CrunchAdded and the not-crunched one for every other
        /// CrunchedState. Both are resolved from theme attributes on each call.
        /// </summary>
        private int GetCrunchIcon()
        {
            Logger.i(TAG, "GetCrunchIcon Started");
            var notCrunchedResource = ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_operation_not_crunched);
            var crunchedResource = ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_operation_crunched);
            var removeCrunchResource = ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_operation_crunched);
            var actionButtonimageResource = m_BestMatchedContact.CrunchedState == ContactCrunchStatus.CrunchAdded ? crunchedResource : notCrunchedResource;
            Logger.i(TAG, "GetCrunchIcon Finished");
            return actionButtonimageResource;
        }

        /// <summary>
        /// Shows the not-available look: the action icon, the not-available background on view, the
        /// no-status icon in imageView, and the off corner. The callers then make imageView
        /// visible.
        /// </summary>
        private void ShowNotAvailable(View view, ImageView imageView)
        {
            Logger.i(TAG, "ShowNotAvailable Started");
            m_ActionCrunchImageView.Visibility = ViewStates.Visible;
            m_ActionCrunchImageView.SetImageResource(GetCrunchIcon());
            view.SetBackgroundResource(Resource.Drawable.critical_name_background_not_available);
            imageView.SetImageResource(Resource.Drawable.critical_icon_is_no_status_white);
            m_InCallAnimationCorner.Visibility = ViewStates.Visible;
            m_InCallAnimationCorner.SetImageResource(Resource.Drawable.critical_icon_corner_off);
            m_InCallAnimationCornerWrittenState.Visibility = ViewStates.Invisible;
            Logger.i(TAG, "ShowNotAvailable Finished");
        }

        /// <summary>
        /// Flips the crunch state locally before the server answers: CrunchNotAdded becomes
        /// CrunchAdded with isAdding true, and any other state becomes CrunchNotAdded. It then
        /// refreshes the icon and mask and sends the operation.
        /// </summary>
        private async void m_ActionCrunchImageView_Click(object sender, EventArgs e)
		{
            Logger.i(TAG, "m_ActionCrunchImageView_Click Started");
            bool isAdding = m_BestMatchedContact.CrunchedState == ContactCrunchStatus.CrunchNotAdded;
            m_BestMatchedContact.CrunchedState = isAdding ? ContactCrunchStatus.CrunchAdded : ContactCrunchStatus.CrunchNotAdded;
            Icons.SetCrunchIcon(m_MainActivity, m_BestMatchedContact, m_ActionCrunchImageView);
            m_ContactPictureBackgroundImageView.Visibility = m_BestMatchedContact.CrunchedState == ContactCrunchStatus.CrunchAdded ? ViewStates.Visible : ViewStates.Gone;
            // The mask drawable is changed only when the mask is visible; a hidden mask keeps its
            // previous image.
            if (m_ContactPictureBackgroundImageView.Visibility == ViewStates.Visible)
            {
                m_ContactPictureBackgroundImageView.SetImageResource(m_BestMatchedContact.CrunchedState == ContactCrunchStatus.CrunchAdded ? m_contactCircleCrunchedResourceID : m_contactCircleNotCrunchedResourceID);
            }

            // The result returns through CrunchOperationsCallbackImpl to AddCrunchFinished or
            // RemoveCrunchFinished.
            CrunchesLogics.ExecuteCrunch(m_MainActivity, m_BestMatchedContact.NormalizedPhoneNum, new CrunchOperationsCallbackImpl(this), isAdding);

            // Reads the state after the flip, so a click that adds logs CrunchClicked and a click
            // that removes logs RemoveCrunchClicked.
            Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.Dialer, m_BestMatchedContact.CrunchedState == ContactCrunchStatus.CrunchAdded ? AnalyticsActionType.CrunchClicked : AnalyticsActionType.RemoveCrunchClicked);
            Logger.i(TAG, "m_ActionCrunchImageView_Click Finished");
        }

        /// <summary>
        /// Posted to the UI thread. Success refreshes the icon and shows the success message;
        /// failure shows a toast. Either way, the CrunchedState set by the click is left as it is.
        /// </summary>
        public void AddCrunchFinished(string phoneNumber, bool succeeded)
        {
            m_MainActivity.RunOnUiThread(() =>
            {
                if (succeeded)
                {
                    Icons.SetCrunchIcon(m_MainActivity, m_BestMatchedContact, m_ActionCrunchImageView);
                    m_MainActivity.ShowCrunchSuccededMessage();
                }
                else
                {
                    Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.CrunchWillBeSentSoon), ToastLength.Short).Show();
                }
            });
        }

        /// <summary>
        /// Same handling for removal: success refreshes the icon, and failure shows a toast while
        /// the local state stays as the click set it.
        /// </summary>
        public void RemoveCrunchFinished(string phoneNumber, bool succeeded)
        {
            m_MainActivity.RunOnUiThread(() =>
                {
                    if (succeeded)
                    {
                        Icons.SetCrunchIcon(m_MainActivity, m_BestMatchedContact, m_ActionCrunchImageView);
                    }
                    else
                    {
                        Toast.MakeText(m_MainActivity, m_MainActivity.Resources.GetString(Resource.String.CrunchWillBeRemoved), ToastLength.Short).Show();
                    }
                });
        }
		
		/// <summary>
		/// Applies a pushed state only when it is for the shown contact: the contact must be in the
		/// app, have the same normalized number and have a non-empty PhoneNumber. The state is
		/// copied into the contact, the contact is dropped from the outdated map and saved, and the
		/// row is redrawn.
		/// </summary>
		public override async void ContactStateUpdated(State state)
		{
            Logger.i(TAG, "ContactStateUpdated Started");
            if (m_BestMatchedContact != null && m_BestMatchedContact.IsInWelvaFen && m_BestMatchedContact.NormalizedPhoneNum == state.PhoneNumber && !String.IsNullOrEmpty(m_BestMatchedContact.PhoneNumber))
			{
                state.SaveToExternalObject(m_BestMatchedContact);

				// NotSet differs from Offline, so after a pushed update the no-connection branch
				// in ShowBestMatchedContact cannot match.
				m_BestMatchedContact.InternetMode = InternetMode.NotSet;

				m_OutdatedContactsInfo.Remove(m_BestMatchedContact);
                await ContactsLogics.GetInstance().UpdateWelvafenContactFromContactAsync(m_BestMatchedContact);

				AndroidHelpers.SetContactSuggestedAction(m_BestMatchedContact, m_MainActivity);

				ShowBestMatchedContact();
			}
            Logger.i(TAG, "ContactStateUpdated Finished");
        }

		/// <summary>
		/// Ignores updates for any number other than the shown contact's. For a match it redraws
		/// and then requests fresh state for that number.
		/// </summary>
		public override void UpdateContactDetails(Contact contact, ContactUpdatedDetails_Base updatedContact, bool activeFragment)
		{
            Logger.i(TAG, "UpdateContactDetails Started");
            if (m_BestMatchedContact == null || m_BestMatchedContact.NormalizedPhoneNum != updatedContact.PhoneNumber)
            {
                Logger.i(TAG, "UpdateContactDetails Finished - no best matched contact");
                return;
            }

            ParseStateResponse();

            UpdateCurrentContacts(true);
            Logger.i(TAG, "UpdateContactDetails Finished");
        }

        /// <summary>
        /// Asks the main activity for the state of the shown contact's number only; nothing is sent
        /// when there is no contact.
        /// </summary>
        public override void UpdateCurrentContacts(bool forceResend)
        {
            Logger.i(TAG, "UpdateCurrentContacts Started");
            if (m_BestMatchedContact == null)
            {
                Logger.i(TAG, "UpdateCurrentContacts Finished - no contacts");
                return;
            }

			var updateStatrRequest = new RequestContactsStates() { PhoneNumbers = new List<string>() { m_BestMatchedContact.NormalizedPhoneNum }, UpdateInterestredNumbers = true };
            m_MainActivity.GetContactsFullState(updateStatrRequest, this);
            Logger.i(TAG, "UpdateCurrentContacts Finished");
        }

        public override string GetLeftTitleText()
        {
            Logger.i(TAG, "GetLeftTitleText Called");
            return m_MainActivity.Resources.GetString(Resource.String.Dialer);
        }

		/// <summary>
		/// Does nothing until OnActivityCreated has run. Once the dialer is shown it refreshes the
		/// contact's state and clears the delete-on-pause flag, so a later pause no longer wipes
		/// the number.
		/// </summary>
		public override void FragmentToBeDisplayed_InThread()
        {
            Logger.i(TAG, "FragmentToBeDisplayed_InThread Started");
            if (m_IsFragmentAlreadyCreated == false)
            {
                Logger.i(TAG, "FragmentToBeDisplayed_InThread Finished - Fragement not ready yet");
                return;
            }

			UpdateCurrentContacts(true);
			m_DeleteDialedPhoneOnPause = false;
            Logger.i(TAG, "FragmentToBeDisplayed_InThread Finished");
		}

        /// <summary>
        /// Clears the flag so that pausing after leaving the dialer keeps the typed number.
        /// </summary>
        public override void LeavingFragment()
        {
            Logger.i(TAG, "LeavingFragment Started");
            m_DeleteDialedPhoneOnPause = false;
            Logger.i(TAG, "LeavingFragment Finished");
        }

        /// <summary>
        /// After a call placed from the dial pad, the pause clears the number and hides the row.
        /// For example, calling a typed number and switching away leaves an empty field on return.
        /// </summary>
        public override void PausingApplication()
        {
            Logger.i(TAG, "PausingApplication Started");
            if (m_DeleteDialedPhoneOnPause)
            {
                DeleteText();
            }
            Logger.i(TAG, "PausingApplication Finished");
        }

		/// <summary>
		/// Reports this screen as the dialer window to analytics.
		/// </summary>
		public override AnalyticsWindowType GetMainAnalyticsFragmentName()
		{
			return AnalyticsWindowType.Dialer;
		}

        /// <summary>
        /// Adapter that passes the invite result to the fragment's public InviteFriendsFinished; it
        /// holds a reference to the fragment.
        /// </summary>
        private class InviteFriendsCallbackImpl : IInviteFriendsOperations
        {
            DialerFragment m_DialerFragment;
            public InviteFriendsCallbackImpl(DialerFragment dialerFragment)
            {
                m_DialerFragment = dialerFragment;
            }

            public void InviteFriendsFinished(List<string> phoneNumbers, bool succeeded)
            {
                m_DialerFragment.InviteFriendsFinished(phoneNumbers, succeeded);
            }
        }

        /// <summary>
        /// Adapter that routes add and remove crunch results to the fragment's matching public
        /// handlers.
        /// </summary>
        private class CrunchOperationsCallbackImpl : ICrunchOperations
        {
            DialerFragment m_DialerFragment;
            public CrunchOperationsCallbackImpl(DialerFragment dialerFragment)
            {
                m_DialerFragment = dialerFragment;
            }
            public void AddCrunchFinished(string phoneNumber, bool succeeded)
            {
                m_DialerFragment.AddCrunchFinished(phoneNumber, succeeded);
            }

            public void RemoveCrunchFinished(string phoneNumber, bool succeeded)
            {
                m_DialerFragment.RemoveCrunchFinished(phoneNumber, succeeded);
            }
        }

        /// <summary>
        /// Has no body, so a new contacts list reaching this fragment changes nothing until the
        /// next lookup.
        /// </summary>
        public override void SetNewContactsList()
        {
        }
    }

}
