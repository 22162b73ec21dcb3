/*
 * Runs a phone dialer screen. A keypad edits a number field, and once the field holds three or
 * more characters a background lookup finds contacts whose numbers partly match. The first of them
 * is kept as the one best match and shown in a contact row above the keypad. Typing, deleting,
 * autocomplete and state pushes from the main activity all change m_BestMatchedContact and then
 * call ShowBestMatchedContact, which redraws the row from that contact's flags. Views exist only
 * after OnCreateView and InitViews have run, so m_IsFragmentAlreadyCreated holds back callbacks
 * that arrive before then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using oblatra.WelvaFen.WelvaFenClass;
using DataObjects.DataBaseObjects;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using WelvaFen.Resource;
using SharedCommuncationObjects;

namespace WelvaFen.Fragments
{
    public class DialerFragment : BaseFragment
    {
        private const string TAG = "DialerFragment";

        /// <summary>
        /// Smallest length the number field must reach before GetBestMatchedContact starts a
        /// contact lookup. Shorter input skips the search.
        /// </summary>
        private int MIN_NUMBER_OF_CHARS_FOR_SEARCH_CONTACT = 3;

        private ImageView m_ActionCrunchImageView;
        private ImageView m_IconMuteOrVibrate, m_IconChargingOrBatteryLow;
        private LinearLayout m_DialerContactRow;
        /// <summary>
        /// Theme-resolved drawable IDs for the avatar mask, set in OnActivityCreated.
        /// ShowBestMatchedContact and the crunch click pick between them by the contact's
        /// CrunchedState.
        /// </summary>
        int m_contactCircleNotCrunchedResourceID;
        int m_contactCircleCrunchedResourceID;

        private EditText m_NumberDialingEditText;
        CrunchHelper m_CrunchHelper;
        LinearLayout m_ContactAutomaticIconsLinearLayout;
        LinearLayout m_ContactAutomaticIconsInternalLinearLayout;
        TextView m_BestMatchNumberTextView;
        TextView m_ContactName;
        TextView m_ContactNoConnectionTextView;
        TextView m_ContactTimeZoneTextView;
        LinearLayout m_ContactTimeZoneRelativeLayout;
        RelativeLayout m_ContactImageRelativeLayout;
        ImageView m_ContactPotoImageView;
        ImageView m_ContactPictureBackgroundImageView;
        TextView m_ContactFirstLetterTextView;
        ImageView m_ContactFavoritesStarImageView;
        ImageView m_ContactColorStateImageView;
        ImageView m_AppleIcon;
        private RelativeLayout m_ContactRowInCallRelativeLayout;
        ImageView m_InCallAnimationImageView;
        ImageView m_InCallAnimationCorner;
        ImageView m_InCallAnimationCornerWrittenState;
        View m_InCallAnimationBackgroundView;

        /// <summary>
        /// Kept as a field so that a later redraw for a phone-off or non-app contact can stop the
        /// in-call animation started by an earlier redraw.
        /// </summary>
        AnimationDrawable m_animationDrawable;

        /// <summary>
        /// The single contact the row shows. It is null until a lookup finds a match, and it is
        /// reset to null when the field is cleared. Every display, crunch and sync method reads it.
        /// </summary>
        Contact m_BestMatchedContact;
        private State m_CurrentState;
        String m_Availability;
        LinearLayout m_ContactRowLinearLayout;
        /// <summary>
        /// Set in OnActivityCreated and OnResume. SetInternet and FragmentToBeDisplayed check it,
        /// because they would otherwise touch views or request state before InitViews has run.
        /// </summary>
        bool m_IsFragmentAlreadyCreated;

        private View m_RootView;

        /// <summary>
        /// Android recreates fragments through the public parameterless constructor, so the
        /// activity is taken from the global context here. OnActivityCreated falls back to Activity
        /// if that is still null.
        /// </summary>
        public DialerFragment()
            : base()
        {
            Logger.i(TAG, "C'tor 1 Started");

            m_MainActivity = (MainActivity)Global.s_GlobalContext;

            Logger.i(TAG, "C'tor 1 Finished");
        }

        public DialerFragment(MainActivity mainActivity)
            : base(mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Called");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);

            // The inflated root is kept because InitViews looks up every view through it. It is
            // attached with attachToRoot false, since the fragment manager adds it to the
            // container itself.
            m_RootView = inflater.Inflate(Resource.Layout.fragment_dialer, container, false);

            Logger.i(TAG, "OnCreateView Finished");

            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");

            base.OnActivityCreated(savedInstanceState);

            // Covers the case where neither constructor supplied an activity. Every later step in
            // this method needs m_MainActivity.
            if (m_MainActivity == null)
            {
                m_MainActivity = (MainActivity)Activity;
            }

            Analytics_Fragments_Base.TrackScreen(AnalyticsWindowType.TelephoneDialer);

            // Both mask IDs are resolved from the current theme once, here, before any redraw can
            // need them.
            m_contactCircleNotCrunchedResourceID = ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_small_avatar_mask_no_crunch);
            m_contactCircleCrunchedResourceID = ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_small_avatar_mask_crunch);

            // InitViews must run after OnCreateView has set m_RootView and before anything calls
            // ShowBestMatchedContact, which uses the view fields it fills.
            InitViews();

            // The soft keyboard stays hidden because digits come only from the on-screen keypad
            // buttons.
            Activity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);


            // The crunch helper gets GetBestMatchedContact(object) as its callback, so it always
            // reads whichever contact is the current match at the moment it asks.
            m_CrunchHelper = new CrunchHelper(m_MainActivity, AnalyticsWindowType.TelephoneDialer, null, GetBestMatchedContact);


            m_IsFragmentAlreadyCreated = true;
            m_IsFragmentContentAlreadyDisplayed = true;

            // Tells the main activity this fragment is ready, after the views and the created
            // flags are in place.
            m_MainActivity.FragmentFinishedLoadingContacts(this);

            Logger.i(TAG, "OnActivityCreated Finished");
        }



        public override void OnResume()
        {
            Logger.i(TAG, "OnResume Started");

            m_IsFragmentAlreadyCreated = true;

            StopWatchSnap.Instance.WriteToLog("Dialer");

            // Redraws the row on every resume, so the view matches whatever m_BestMatchedContact
            // held while the fragment was away.
            ShowBestMatchedContact();

            base.OnResume();

            Logger.i(TAG, "OnResume Finished");
        }

        /// <summary>
        /// Callback overload handed to CrunchHelper. It returns the live field, which may be null
        /// when nothing is matched.
        /// </summary>
        private Contact GetBestMatchedContact(object sender)
        {
            Logger.i(TAG, "GetBestMatchedContact Called");

            return m_BestMatchedContact;
        }

        private void InitViews()
        {
            Logger.i(TAG, "InitViews Started");

            m_NumberDialingEditText = (EditText)m_RootView.FindViewById(Resource.Id.phone_text);
            // AddText and DeleteOneCharachter edit the text at SelectionStart, so the field's
            // cursor position decides where keypad input goes.
            m_NumberDialingEditText.SetTextIsSelectable(true);

            LinearLayout button1 = (LinearLayout)m_RootView.FindViewById(Resource.Id.n1_Bt);
            button1.Click += delegate
            {
                AddText("1");
            };

            LinearLayout button2 = (LinearLayout)m_RootView.FindViewById(Resource.Id.n2_Bt);
            button2.Click += delegate
            {
                AddText("2");
            };

            LinearLayout button3 = (LinearLayout)m_RootView.FindViewById(Resource.Id.n3_Bt);
            button3.Click += delegate
            {
                AddText("3");
            };

            LinearLayout button4 = (LinearLayout)m_RootView.FindViewById(Resource.Id.n4_Bt);
            button4.Click += delegate
            {
                AddText("4");
            };

            LinearLayout button5 = (LinearLayout)m_RootView.FindViewById(Resource.Id.n5_Bt);
            button5.Click += delegate
            {
                AddText("5");
            };

            LinearLayout button6 = (LinearLayout)m_RootView.FindViewById(Resource.Id.n6_Bt);
            button6.Click += delegate
            {
                AddText("6");
            };

            LinearLayout button7 = (LinearLayout)m_RootView.FindViewById(Resource.Id.n7_Bt);
            button7.Click += delegate
            {
                AddText("7");
            };

            LinearLayout button8 = (LinearLayout)m_RootView.FindViewById(Resource.Id.n8_Bt);
            button8.Click += delegate
            {
                AddText("8");
            };

            LinearLayout button9 = (LinearLayout)m_RootView.FindViewById(Resource.Id.n9_Bt);
            button9.Click += delegate
            {
                AddText("9");
            };

            LinearLayout button0 = (LinearLayout)m_RootView.FindViewById(Resource.Id.n0_Bt);
            button0.Click += delegate
            {
                AddText("0");
            };
            // A long press on 0 inserts "+" in place of a digit, for entering an international
            // prefix.
            button0.LongClickable = true;
            button0.LongClick += delegate
            {
                AddText("+");
            };

            LinearLayout buttonStar = (LinearLayout)m_RootView.FindViewById(Resource.Id.asterisk_Bt);
            buttonStar.Click += delegate
            {
                AddText("*");
            };

            LinearLayout buttonPound = (LinearLayout)m_RootView.FindViewById(Resource.Id.sulamit_Bt);
            buttonPound.Click += delegate
            {
                AddText("#");
            };

            LinearLayout addContactButton = (LinearLayout)m_RootView.FindViewById(Resource.Id.add_contact_Bt);
            addContactButton.Click += addContactButton_Click;

            LinearLayout callButton = (LinearLayout)m_RootView.FindViewById(Resource.Id.call_Bt);
            callButton.Click += callButton_Click;

            LinearLayout deleteButton = (LinearLayout)m_RootView.FindViewById(Resource.Id.delete_Bt);
            // A click removes the character before the cursor. A long press on the same button
            // clears the whole field and the match.
            deleteButton.Click += delegate
            {
                DeleteOneCharachter();
            };
            deleteButton.LongClick += delegate
            {
                DeleteText();
            };

            m_DialerContactRow = (LinearLayout)m_RootView.FindViewById(Resource.Id.dialerContactRow);
            // The contact row starts hidden and becomes visible only when ShowBestMatchedContact
            // has a match with a normalized number. Invisible keeps its layout space, so the
            // keypad does not shift.
            m_DialerContactRow.Visibility = ViewStates.Invisible;

            m_ContactRowLinearLayout = (LinearLayout)m_RootView.FindViewById(Resource.Id.contact_row_small_linear_layout);


            m_ContactImageRelativeLayout = (RelativeLayout)m_RootView.FindViewById(Resource.Id.contactImageRelativeLayout);
            // Tapping the avatar opens the details of the current match. The row is not visible
            // without a match, so the tap has a contact to show.
            m_ContactImageRelativeLayout.Click += (sender, arg) =>
            {
                ContactDetailsManager.ShowContactDetails(m_BestMatchedContact, m_MainActivity, null);
            };

            m_ContactPotoImageView = (ImageView)m_RootView.FindViewById(Resource.Id.contactImage);

            // Resolves the same no-crunch mask attribute as OnActivityCreated, so the avatar
            // background starts with the non-crunched mask.
            int resId = ResourcesUtils.resolveAttribute(m_MainActivity,
                Resource.Attribute.contact_row_small_avatar_mask_no_crunch);

            m_ContactPictureBackgroundImageView = (ImageView)m_RootView.FindViewById(Resource.Id.contactImageBG);
            m_ContactPictureBackgroundImageView.SetImageResource(resId);

            m_ContactFirstLetterTextView = (TextView)m_RootView.FindViewById(Resource.Id.contactFirstLetterTextView);
            m_ContactFavoritesStarImageView = (ImageView)m_RootView.FindViewById(Resource.Id.starOnContact);
            m_ContactColorStateImageView = (ImageView)m_RootView.FindViewById(Resource.Id.contactColorState);

            LinearLayout rowName = (LinearLayout)m_RootView.FindViewById(Resource.Id.contact_row_name_and_automatic_states_linear_layout);
            // Autocomplete: tapping the name area logs how many characters had been typed, then
            // replaces the field with the matched contact's full number. SetText then starts a
            // fresh lookup on that number.
            rowName.Click += (sender, args) =>
                {
                    Analytics_Fragments_Dialer.DialerAutoComplete(m_NumberDialingEditText.Text.Length);
                    SetText(m_BestMatchedContact.PhoneNumber);
                };


            m_ContactName = (TextView)m_RootView.FindViewById(Resource.Id.contactDisplayName);
            m_ContactName.SetBackgroundResource(Android.Resource.Color.Transparent);

            m_AppleIcon = (ImageView)m_RootView.FindViewById(Resource.Id.iconApple);
            m_AppleIcon.Visibility = ViewStates.Gone;

            m_InCallAnimationImageView = (ImageView)m_RootView.FindViewById(Resource.Id.inCallAnimation);
            m_InCallAnimationImageView.Visibility = ViewStates.Gone;
            m_InCallAnimationCorner = (ImageView)m_RootView.FindViewById(Resource.Id.inCallAnimationCorner);
            m_InCallAnimationCornerWrittenState = (ImageView)m_RootView.FindViewById(Resource.Id.inCallAnimationCornerWrittenStateDialer);
            m_InCallAnimationBackgroundView = (View)m_RootView.FindViewById(Resource.Id.inCallAnimationBG);

            m_ContactRowInCallRelativeLayout = (RelativeLayout)m_RootView.FindViewById(Resource.Id.contactRowInCallRelativeLayout);

            m_BestMatchNumberTextView = (TextView)m_RootView.FindViewById(Resource.Id.bestMatchNumber);
            m_ContactAutomaticIconsLinearLayout = (LinearLayout)m_RootView.FindViewById(Resource.Id.contactAutomaticIcons);
            m_ContactAutomaticIconsInternalLinearLayout = (LinearLayout)m_RootView.FindViewById(Resource.Id.contactAutomaticIconsInternal);
            m_ContactNoConnectionTextView = (TextView)m_RootView.FindViewById(Resource.Id.contactNoConnectionTextView);

            m_ContactTimeZoneTextView = (TextView)m_RootView.FindViewById(Resource.Id.contactTimeZoneTextView);
            m_ContactTimeZoneRelativeLayout = (LinearLayout)m_RootView.FindViewById(Resource.Id.contactTimeZoneLinearLayout);
            m_IconChargingOrBatteryLow = (ImageView)m_RootView.FindViewById(Resource.Id.iconChargingOrBatteryLow);
            m_IconMuteOrVibrate = (ImageView)m_RootView.FindViewById(Resource.Id.iconMuteOrVibrate);
            m_ActionCrunchImageView = (ImageView)m_RootView.FindViewById(Resource.Id.contactSuggestedAction);
            // The crunch action icon starts hidden. ShowBestMatchedContact turns it on only in the
            // in-conversation and phone-off branches and in ShowNotAvailable.
            m_ActionCrunchImageView.Visibility = ViewStates.Gone;
            m_ActionCrunchImageView.Click += m_ActionCrunchImageView_Click;


            ImageView moreActionOptions = (ImageView)m_RootView.FindViewById(Resource.Id.moreActionOptions);
            moreActionOptions.Visibility = ViewStates.Gone;


            Logger.i(TAG, "InitViews Finished");
        }

        #region BaseFragment methods

        /// <summary>
        /// A connectivity change only triggers a redraw from the contact data already held.
        /// isConnected itself is not read here.
        /// </summary>
        public override void SetInternet(bool isConnected)
        {
            Logger.i(TAG, "SetInternet Started");

            if (m_IsFragmentAlreadyCreated)
            {
                ShowBestMatchedContact();
            }

            Logger.i(TAG, "SetInternet Finished");
        }

        #endregion

        private async void addContactImageView_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "addContactImageView_Click Started");

            if (m_BestMatchedContact.DisplayName == m_BestMatchNumberTextView.Text)
            {
                MoreActions.ActionAddNewContact(m_NumberDialingEditText.Text, m_MainActivity, AnalyticsWindowType.TelephoneDialer);
            }
            else if (String.IsNullOrEmpty(m_BestMatchedContact.NormalizedPhoneNum))
            {
                MoreActions.ActionAddNewContact(m_NumberDialingEditText.Text, m_MainActivity, AnalyticsWindowType.TelephoneDialer);
            }
            else
            {
                await InviteHandler.InviteThroughSms(m_BestMatchedContact, m_MainActivity, AnalyticsWindowType.TelephoneDialer);
            }

            Logger.i(TAG, "addContactImageView_Click Finished");
        }

        private void addContactButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "addContactButton_Click Started");

            MoreActions.ActionAddNewContact(m_NumberDialingEditText.Text, m_MainActivity, AnalyticsWindowType.TelephoneDialer);

            Logger.i(TAG, "addContactButton_Click Finished");
        }

        /// <summary>
        /// The call analytics event is recorded before the empty-field check, so a press on an
        /// empty field is logged too.
        /// </summary>
        private async void callButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "callButton_Click Started");

            Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.TelephoneDialer, AnalyticsActionType.Call);

            if (String.IsNullOrEmpty(m_NumberDialingEditText.Text))
            {
                Logger.i(TAG, "callButton_Click Finished - no number");

                return;
            }

            // The raw field text goes into a tel: URI. ActionCall places the call directly instead
            // of opening the system dialer, which on Android needs the call-phone permission.
            var uri = Android.Net.Uri.Parse("tel:" + m_NumberDialingEditText.Text);
            Intent intent = new Intent(Intent.ActionCall, uri);
            StartActivity(intent);

            AppsFlyerAnalytics.CommunicatedContact(m_MainActivity);

            // The field is cleared one second after the call intent is started, not at once.
            await Task.Delay(1000);

            DeleteText();

            Logger.i(TAG, "callButton_Click Finished");
        }

        /// <summary>
        /// Clears the field, the match and the cached availability, then redraws, which hides the
        /// contact row because the match is now null.
        /// </summary>
        private void DeleteText()
        {
            Logger.i(TAG, "DeleteText Started");

            m_NumberDialingEditText.Text = String.Empty;

            m_BestMatchedContact = null;
            m_Availability = null;

            ShowBestMatchedContact();

            Logger.i(TAG, "DeleteText Finished");
        }

        private void DeleteOneCharachter()
        {
            Logger.i(TAG, "DeleteOneCharachter Started");

            // SelectionStart is the cursor position. At 0 there is nothing before the cursor to
            // delete, so the method returns.
            int index = m_NumberDialingEditText.SelectionStart;

            if (index < 1)
            {
                Logger.i(TAG, "DeleteOneCharachter Finished - no selection");

                return;

            }

            if (m_NumberDialingEditText.Text.Length > 0)
            {
                // Removes the character just before the cursor. Example: "12345" with the cursor
                // at 3 becomes "1245", and the cursor then moves back to 2, right after the "2".
                m_NumberDialingEditText.Text = m_NumberDialingEditText.Text.Remove(index - 1, 1);
            }

            if (index > 0)
            {
                index--;
            }

            m_NumberDialingEditText.SetSelection(index);

            // When the field becomes empty the match is dropped and the in-call overlay and name
            // background are reset. Otherwise a new lookup runs on the shorter number.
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
        /// Inserts p at the cursor and moves the cursor one place on, which is right because every
        /// keypad string is a single character. Example: "125" with the cursor at 2 plus "3" gives
        /// "1235" with the cursor at 3.
        /// </summary>
        private void AddText(String p)
        {
            Logger.i(TAG, "AddText Started. Text = " + p);

            int index = m_NumberDialingEditText.SelectionStart;

            string content = m_NumberDialingEditText.Text;
            content = content.Insert(index, p);

            m_NumberDialingEditText.Text = content;
            m_NumberDialingEditText.SetSelection(index + 1);

            GetBestMatchedContact();

            Logger.i(TAG, "AddText Finished");
        }

        private void SetText(string value)
        {
            Logger.i(TAG, "SetText Started");

            m_NumberDialingEditText.Text = value;

            GetBestMatchedContact();

            Logger.i(TAG, "SetText Finished");
        }

        /// <summary>
        /// Starts a partial-number contact search off the UI thread. With fewer than
        /// MIN_NUMBER_OF_CHARS_FOR_SEARCH_CONTACT characters it returns at once and leaves the
        /// current match and row as they are.
        /// </summary>
        private void GetBestMatchedContact()
        {
            Logger.i(TAG, "GetBestMatchedContact Started");

            if (m_NumberDialingEditText.Text.Length < MIN_NUMBER_OF_CHARS_FOR_SEARCH_CONTACT)
            {
                Logger.i(TAG, "GetBestMatchedContact Finished - Num of chars - less then minimum");

                return;
            }

            // The text is captured before the task starts, so the background search and the later
            // staleness check both use the number the user had typed at that moment.
            var number = m_NumberDialingEditText.Text;

            Task.Factory.StartNew(() =>
            {
                Logger.i(TAG, "GetBestMatchedContact Task Factory Started");

                Analytics_Fragments_Dialer.DialerDialing();

                var bestMatchedContactsList = Logics.Contacts.ContactsLogics.GetInstance().GetContactsListByPartialPhoneNumber(m_MainActivity, number);

                m_MainActivity.RunOnUiThread(() =>
                {
                    // Drops results for a number the user has since changed. Example: "054" is
                    // searched, the user types "0548" before it returns, so the "054" result is
                    // thrown away and the "0548" search decides the match.
                    if (number != m_NumberDialingEditText.Text)
                    {
                        Logger.i(TAG, "GetBestMatchedContact Task Factory Finished - already changed to another number");

                        return;
                    }

                    // The match is reset before the list is read, so an empty or null result
                    // clears any previous match. Otherwise the first contact in the list becomes
                    // the match.
                    m_BestMatchedContact = null;
                    if (!bestMatchedContactsList.IsNullOrEmpty())
                    {
                        m_BestMatchedContact = bestMatchedContactsList.First();
                    }

                    ShowBestMatchedContact();

                    Logger.i(TAG, "GetBestMatchedContact Task Factory Finished");
                });
            });

            Logger.i(TAG, "GetBestMatchedContact Finished");
        }

        /// <summary>
        /// Asks the main activity for the full state of the current match only, by its normalized
        /// number, passing this fragment as the receiver. Nothing is requested without a match.
        /// </summary>
        private void GetContactsStates()
        {
            Logger.i(TAG, "GetContactsStates Started");

            if (m_BestMatchedContact == null)
            {
                Logger.i(TAG, "GetContactsStates Finished - no contacts");

                return;
            }

            m_MainActivity.GetContactsFullState(new List<string>() { m_BestMatchedContact.NormalizedPhoneNum }, this);

            Logger.i(TAG, "GetContactsStates Finished");
        }

        #region sync methods

        /// <summary>
        /// Handles a state reply: on success with at least one state, the first state is copied
        /// onto the match, an availability text is built and the row is redrawn.
        /// </summary>
        public async override Task ParseStatesResponse(BaseResponse<List<State>> taskResult)
        {
            Logger.i(TAG, "ParseStatesResponse Started");

            // The outdated-info collection is cleared first, so after a successful reply it holds
            // only the pair for the current match.
            m_OutdatedContactsInfo.Clear();

            if (taskResult.Status == BaseResponse.ResponseStatus.Success && taskResult.Content.Any())
            {
                m_CurrentState = taskResult.Content.First();

                HelperMethods.UpdateStateLikeObject(m_CurrentState, m_BestMatchedContact);

                // Example: a state not in conversation whose ManualAvailabilityState prints as
                // "Busy" gives "In Busy state". A state in conversation always gives "In
                // conversation".
                m_Availability = m_CurrentState.IsInConversation ? "In conversation" : String.Format("In {0} state", m_CurrentState.ManualAvailabilityState);
                m_OutdatedContactsInfo.Add(m_BestMatchedContact, m_CurrentState);

                ShowBestMatchedContact();
            }

            Logger.i(TAG, "ParseStatesResponse Finished");
        }

        private void ParseStateResponse()
        {
            Logger.i(TAG, "ParseStateResponse Started");

            if (!m_CurrentState.Has(States.State_InConversation))
            {
                var availability = String.Format("In {0} state", m_CurrentState.ManualAvailabilityState);
            }

            ShowBestMatchedContact();

            Logger.i(TAG, "ParseStateResponse Finished");
        }

        /// <summary>
        /// Redraws the whole contact row from m_BestMatchedContact. All overlays are first set to a
        /// neutral state, and then one status branch turns on what it needs.
        /// </summary>
        private void ShowBestMatchedContact()
        {
            Logger.i(TAG, "ShowBestMatchedContact Started");

            // A contact without a normalized number cannot be tracked for state, so it is treated
            // like no match and the row is hidden.
            if (m_BestMatchedContact == null || String.IsNullOrEmpty(m_BestMatchedContact.NormalizedPhoneNum))
            {
                m_DialerContactRow.Visibility = ViewStates.Invisible;
                m_ContactRowLinearLayout.Visibility = ViewStates.Invisible;

                Logger.i(TAG, "ShowBestMatchedContact Finished - no best matched contact, or it has no normalized number");

                return;
            }

            m_DialerContactRow.Visibility = ViewStates.Visible;
            m_ContactRowLinearLayout.Visibility = ViewStates.Visible;

            Icons.SetContactAvatar(m_MainActivity, m_ContactPotoImageView, m_ContactFirstLetterTextView, m_BestMatchedContact, m_MainActivity.IsScrolling);

            Icons.GetAlphaForContactColorState(m_BestMatchedContact);

            if (m_ContactPictureBackgroundImageView != null)
            {
                // The crunched mask shows only for a crunched contact. The mask resource is chosen
                // to match, so the background and the state agree.
                m_ContactPictureBackgroundImageView.Visibility = m_BestMatchedContact.CrunchedState == CrunchEnum.CRUNCHED ? ViewStates.Visible : ViewStates.Gone;
                m_ContactPictureBackgroundImageView.SetImageResource(m_BestMatchedContact.CrunchedState == CrunchEnum.CRUNCHED ? m_contactCircleCrunchedResourceID : m_contactCircleNotCrunchedResourceID);
            }

            if (m_ContactFavoritesStarImageView != null)
            {
                m_ContactFavoritesStarImageView.Visibility = m_BestMatchedContact.Starred ? ViewStates.Visible : ViewStates.Gone;
            }

            m_BestMatchNumberTextView.Text = m_BestMatchedContact.PhoneNumber;
            m_BestMatchNumberTextView.Visibility = ViewStates.Visible;

            m_ContactName.Text = m_BestMatchedContact.DisplayName;
            m_ContactName.Visibility = ViewStates.Visible;

            // Reset block: name color, alpha and background go back to defaults and all in-call,
            // crunch, Apple and no-connection views are hidden. Each branch below only turns on
            // its own views, and anything a branch leaves alone keeps this reset value.
            int defaultColor = ResourcesUtils.resolveData(m_MainActivity, Resource.Attribute.contact_row_common_name_text_color);
            m_ContactName.SetTextColor(new Color(defaultColor));
            m_ContactName.Alpha = 1.0f;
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

            // Only contacts using the app carry live status. The checks run in a fixed order:
            // Apple device, then no internet while the phone is not shut, then in conversation,
            // then phone off, then normal. The first that holds wins, so an Apple contact in
            // conversation shows only the Apple icon.
            if (m_BestMatchedContact.IsInWelvaFen)
            {
                m_ContactColorStateImageView.Visibility = ViewStates.Visible;
                m_ContactColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(m_MainActivity, m_BestMatchedContact, true, true));

                if (m_BestMatchedContact.DeviceType != null && m_BestMatchedContact.DeviceType.Equals("Apple"))
                {
                    if (m_ContactAutomaticIconsInternalLinearLayout != null)
                    {
                        m_ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Gone;
                    }
                    m_AppleIcon.Visibility = ViewStates.Visible;
                }
                else if (m_BestMatchedContact.InternetMode == InternetMode.NOT_AVAILABLE && m_BestMatchedContact.ShutPhone == ShutDownMode.OFF)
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
                else if (m_BestMatchedContact.ConversationMode == ConversationMode.IN_CONVERSATION)
                {
                    m_ContactName.Alpha = 1.0f;
                    if (m_ContactAutomaticIconsInternalLinearLayout != null)
                    {
                        m_ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Gone;
                    }
                    m_ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
                    m_ContactAutomaticIconsLinearLayout.Alpha = 0.4f;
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
                        // The drawable set just above is kept in the field, so a later phone-off
                        // or non-app redraw can stop it.
                        m_animationDrawable = (AnimationDrawable)m_InCallAnimationImageView.Drawable;
                        m_animationDrawable.Start();
                    }
                    m_InCallAnimationImageView.Visibility = ViewStates.Visible;
                    m_InCallAnimationBackgroundView.Visibility = ViewStates.Visible;
                    m_InCallAnimationCorner.Visibility = ViewStates.Visible;
                    m_InCallAnimationCorner.SetImageResource(Resource.Drawable.critical_icon_corner_call);
                    m_InCallAnimationCornerWrittenState.Visibility = ViewStates.Invisible;
                    if (m_ContactRowInCallRelativeLayout != null)
                    {
                        m_ContactRowInCallRelativeLayout.Visibility = ViewStates.Visible;
                    }
                }
                else if (m_BestMatchedContact.ShutPhone == ShutDownMode.ON)
                {
                    m_ContactName.Alpha = 0.4f;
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
                    if (m_animationDrawable != null && m_animationDrawable.IsRunning)
                    {
                        m_animationDrawable.Stop();
                        m_InCallAnimationImageView.ClearAnimation();
                    }
                    m_InCallAnimationImageView.Visibility = ViewStates.Visible;
                    m_InCallAnimationBackgroundView.Visibility = ViewStates.Visible;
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
                    m_ContactAutomaticIconsLinearLayout.Alpha = 1.0f;
                    m_BestMatchedContact.CrunchedState = CrunchEnum.NON_CRUNCHED;

                    if (m_ContactPictureBackgroundImageView != null)
                    {
                        m_ContactPictureBackgroundImageView.Visibility = m_BestMatchedContact.CrunchedState == CrunchEnum.CRUNCHED ? ViewStates.Visible : ViewStates.Gone;
                        m_ContactPictureBackgroundImageView.SetImageResource(m_BestMatchedContact.CrunchedState == CrunchEnum.CRUNCHED ? m_contactCircleCrunchedResourceID : m_contactCircleNotCrunchedResourceID);
                    }
                }
            }
            else
            {
                m_ContactColorStateImageView.Visibility = ViewStates.Gone;
                m_ContactName.Alpha = 1.0f;
                if (m_animationDrawable != null && m_animationDrawable.IsRunning)
                {
                    m_animationDrawable.Stop();
                    m_InCallAnimationImageView.SetImageDrawable(null);
                    m_InCallAnimationImageView.ClearAnimation();
                }
                m_InCallAnimationImageView.Visibility = ViewStates.Gone;
                m_InCallAnimationBackgroundView.Visibility = ViewStates.Visible;
                m_InCallAnimationCorner.Visibility = ViewStates.Gone;
                m_InCallAnimationCornerWrittenState.Visibility = ViewStates.Gone;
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
            // Ringer and battery icons are set for every shown contact, whichever branch ran
            // above.
            Icons.SetContactMuteOrVibrate(m_MainActivity, m_BestMatchedContact.PhoneRingerMode, m_IconMuteOrVibrate);
            Icons.SetContactBatteryState(m_MainActivity, m_BestMatchedContact.BatteryMode, m_BestMatchedContact.ChargingMode, m_IconChargingOrBatteryLow);

            if (m_BestMatchedContact.IsInWelvaFen)
            {
                // The contact's local time is shown only when the sum of the two offsets has
                // magnitude under 50 and the offsets differ by more than 0.0001. Example: contact
                // +3 and user +2 give a sum of 5 and a difference of 1, so the time shown is
                // UtcNow plus 3 hours.
                if (Math.Abs(m_BestMatchedContact.TimeZone + UserUtils.GetMyTimeZone(false)) < 50 && Math.Abs(m_BestMatchedContact.TimeZone - UserUtils.GetMyTimeZone(false)) > 0.0001)
                {
                    m_ContactTimeZoneRelativeLayout.Visibility = ViewStates.Visible;
                    DateTime time = DateTime.UtcNow.AddHours(m_BestMatchedContact.TimeZone);
                    m_ContactTimeZoneTextView.Text = HelperMethods.GetTimeString(m_MainActivity, time);
                }
                else
                {
                    m_ContactTimeZoneRelativeLayout.Visibility = ViewStates.Gone;
                }
            }

            AndroidHelpers.SetContactSuggestedAction(m_BestMatchedContact, m_MainActivity);

            Logger.i(TAG, "ShowBestMatchedContact Finished");
        }

        /// <summary>
        /// Resolves both crunch action icons from the theme on each call and returns the one
        /// matching the current match's CrunchedState.
        /// </summary>
        private int GetCrunchIcon()
        {
            Logger.i(TAG, "GetCrunchIcon Started");

            int notCrunchedAttrResID = ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_operation_not_crunched);
            int crunchedAttrResID = ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_operation_crunched);

            int icon = m_BestMatchedContact.CrunchedState == CrunchEnum.CRUNCHED ? crunchedAttrResID : notCrunchedAttrResID;

            Logger.i(TAG, "GetCrunchIcon Finished");

            return icon;
        }

        /// <summary>
        /// Shared by the in-conversation and phone-off branches when the contact is marked not
        /// available. The caller passes the background view and the icon view it wants marked.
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
        /// The crunch state is flipped at once, and the icon and avatar mask are updated before the
        /// helper's async work runs. The icon is set again afterwards from whatever state the
        /// helper left. Example: NON_CRUNCHED becomes CRUNCHED, and the crunched mask appears right
        /// away.
        /// </summary>
        private async void m_ActionCrunchImageView_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "m_ActionCrunchImageView_Click Started");

            m_BestMatchedContact.CrunchedState = m_BestMatchedContact.CrunchedState == CrunchEnum.CRUNCHED ? CrunchEnum.NON_CRUNCHED : CrunchEnum.CRUNCHED;
            Icons.SetCrunchIcon(m_MainActivity, m_BestMatchedContact, m_ActionCrunchImageView);
            m_ContactPictureBackgroundImageView.Visibility = m_BestMatchedContact.CrunchedState == CrunchEnum.CRUNCHED ? ViewStates.Visible : ViewStates.Gone;
            if (m_ContactPictureBackgroundImageView.Visibility == ViewStates.Visible)
            {
                m_ContactPictureBackgroundImageView.SetImageResource(m_BestMatchedContact.CrunchedState == CrunchEnum.CRUNCHED ? m_contactCircleCrunchedResourceID : m_contactCircleNotCrunchedResourceID);
            }
            await m_CrunchHelper.ExecuteCrunchNew(m_MainActivity, m_BestMatchedContact, m_MainActivity);

            Icons.SetCrunchIcon(m_MainActivity, m_BestMatchedContact, m_ActionCrunchImageView);

            Logger.i(TAG, "m_ActionCrunchImageView_Click Finished");
        }

        public async override void ContactStateUpdated(State state)
        {
            Logger.i(TAG, "ContactStateUpdated Started");

            // Applies a pushed state only when it belongs to the current match: that contact uses
            // the app, its normalized number equals the state's number, and it has a phone number.
            if (
                m_BestMatchedContact != null && m_BestMatchedContact.IsInWelvaFen &&
                    (m_BestMatchedContact.NormalizedPhoneNum == state.PhoneNumber) &&
                    !String.IsNullOrEmpty(m_BestMatchedContact.PhoneNumber)
                )
            {
                state.SaveToExternalObject(m_BestMatchedContact);
                // A state arriving means the contact is reachable, so InternetMode is forced to
                // AVAILABLE after copying. This overrides whatever the copy set.
                m_BestMatchedContact.InternetMode = InternetMode.AVAILABLE;

                // The contact is removed from the outdated set and saved to the local store before
                // the suggested action and the row are refreshed.
                m_OutdatedContactsInfo.Remove(m_BestMatchedContact);

                await DAL.UpdateWelvafenContactByContactAsync(m_BestMatchedContact);

                AndroidHelpers.SetContactSuggestedAction(m_BestMatchedContact, m_MainActivity);

                ShowBestMatchedContact();
            }

            Logger.i(TAG, "ContactStateUpdated Finished");
        }

        public override void UpdateContactDetails(Contact contact, ContactUpdatedDetails_Base updatedContact, bool activeFragment)
        {
            Logger.i(TAG, "UpdateContactDetails Started");

            // Updates for any number other than the current match's normalized number are ignored.
            if (m_BestMatchedContact == null || m_BestMatchedContact.NormalizedPhoneNum != updatedContact.PhoneNumber)
            {
                Logger.i(TAG, "UpdateContactDetails Finished - no best matched contact");

                return;
            }

            // Redraws first, then asks for a fresh state of the match through
            // UpdateCurrentContacts.
            ParseStateResponse();

            UpdateCurrentContacts(true);

            Logger.i(TAG, "UpdateContactDetails Finished");
        }

        #endregion


        /// <summary>
        /// Delegates to GetContactsStates, which requests state only when there is a match.
        /// </summary>
        public override void UpdateCurrentContacts(bool forceResend)
        {
            Logger.i(TAG, "UpdateCurrentContacts Started");

            GetContactsStates();

            Logger.i(TAG, "UpdateCurrentContacts Finished");
        }

        public override string GetLeftTitleText()
        {
            // Uses the global context when the fragment has no activity yet, so the title can be
            // read before the fragment is attached.
            var context = m_MainActivity != null ? m_MainActivity : Global.s_GlobalContext;

            return context.Resources.GetString(Resource.String.Dialer);
        }


        /// <summary>
        /// Asking for state before creation would run without the views and the activity set up, so
        /// it waits for OnActivityCreated.
        /// </summary>
        public override void FragmentToBeDisplayed()
        {
            if (m_IsFragmentAlreadyCreated == false)
                return;

            UpdateCurrentContacts(true);
        }

        public override AnalyticsWindowType GetMainAnalyticsFragmentName()
        {
            return AnalyticsWindowType.TelephoneDialer;
        }
    }
}
