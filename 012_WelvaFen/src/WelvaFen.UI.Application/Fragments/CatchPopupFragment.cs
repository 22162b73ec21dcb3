/*
 * Presents a popup for one chosen contact that sends a single SMS, either one of three preset
 * messages or a private message the user writes and that is kept in shared preferences.
 * OnActivityCreated looks up the views, wires their click handlers, may swap in holiday texts and
 * images for the presets, marks the fragment as created and then calls LoadCatchFragment.
 * LoadCatchFragment shows the contact's name and either a prompt to write a private message or the
 * saved one, and it does nothing until both the views exist and SetCatchedContact has supplied a
 * contact. Every send path goes through SendCatchSMS, which sends silently, shows a toast, closes
 * the keyboard and asks MainActivity to hide the popup.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Resource;
using WelvaFen.UI;

using Java.Lang;
using Android.Telephony;

namespace WelvaFen.Fragments
{
    public class CatchPopupFragment : Fragment
    {
        #region Members

        private const string TAG = "CatchPopupFragment";

        private const int MAX_MY_WRITTEN_STATE_LENGTH = 30;

        /// <summary>
        /// Holds the contact the popup targets. It stays null until SetCatchedContact runs, and
        /// while it is null LoadCatchFragment leaves the views untouched.
        /// </summary>
        private Contact m_Contact = null;
        private string smsMessageText = "";

        private ImageView m_EditMessageImageView;
        private EditText m_MyWrittenStateEditText;
        private TextView m_MyWrittenStateLengthTextView;
        private TextView m_SaveTextView;

        private TextView m_PermantentMessageText;
        private TextView m_WrittenMessageText;
        private TextView m_CatchPopupTitleTextView;

        private LinearLayout m_MessageOptionsLinearLayout;
        private LinearLayout m_MessageOptions_1;
        private LinearLayout m_MessageOptions_2;
        private LinearLayout m_MessageOptions_3;
        private LinearLayout m_WritePermantentMessageLinearLayout;
        private LinearLayout m_PermantentMessageLinearLayout;
        private LinearLayout m_WrittenMessageLinearLayout;
        private LinearLayout m_EditMessage;

        private View m_RootView;
        private MainActivity m_MainActivity;

        /// <summary>
        /// Set only at the end of OnActivityCreated. LoadCatchFragment checks it because every view
        /// field is still null before that point.
        /// </summary>
        private bool m_IsAlreadyCreated = false;
        #endregion

        #region C'tors

        /// <summary>
        /// The framework uses the parameterless form when recreating the fragment. The activity
        /// comes from the global static context here, and OnActivityCreated falls back to
        /// this.Activity if that gives null.
        /// </summary>
        public CatchPopupFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");
            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }
        public CatchPopupFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");
            m_MainActivity = mainActivity;
            Logger.i(TAG, "C'tor 2 Finished");
        }
        #endregion

        #region Fragment LifeCycle

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");
            base.OnCreateView(inflater, container, savedInstanceState);

            int res = Resource.Layout.catch_popup;
            m_RootView = inflater.Inflate(res, container, false);
            // The empty handler makes the dimmed background clickable, so taps on it are consumed
            // rather than passed to views underneath.
            m_RootView.Click += (sender, e) =>
            {
                //Click black background
            };
            
            Logger.i(TAG, "OnCreateView Finished");

            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");
            base.OnActivityCreated(savedInstanceState);

            if (m_MainActivity == null)
            {
                m_MainActivity = (MainActivity)this.Activity;
            }

            LinearLayout popupLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.popupLinearLayout);
            if (popupLinearLayout != null)
            {
                // This handler consumes taps inside the popup box itself, so they are not treated
                // as taps on the surrounding background.
                popupLinearLayout.Click += (sender, e) =>
                {
                    //Click inside popup - don't do anything
                };
            }

            m_CatchPopupTitleTextView = m_RootView.FindViewById<TextView>(Resource.Id.catchPopupTitleContactName);
			// Keeps the title's current typeface family and only adds the bold style.
			m_CatchPopupTitleTextView.SetTypeface(m_CatchPopupTitleTextView.Typeface, TypefaceStyle.Bold);
			
            TextView dismissPopupTextView = m_RootView.FindViewById<TextView>(Resource.Id.popupButtonOK);

            m_MessageOptionsLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.messageOptionsLinearLayout);

            m_MessageOptions_1 = m_RootView.FindViewById<LinearLayout>(Resource.Id.m_MessageOptionsLL_1);
            m_MessageOptions_1.Click += new EventHandler(m_MessageOptions_1_Click);

            m_MessageOptions_2 = m_RootView.FindViewById<LinearLayout>(Resource.Id.m_MessageOptionsLL_2);
            m_MessageOptions_2.Click += new EventHandler(m_MessageOptions_2_Click);

            m_MessageOptions_3 = m_RootView.FindViewById<LinearLayout>(Resource.Id.m_MessageOptionsLL_3);
            m_MessageOptions_3.Click += new EventHandler(m_MessageOptions_3_Click);

            //Private message click
            m_WritePermantentMessageLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.WritePermantentMessageLinearLayout);
            // Tapping the write prompt opens the editor empty, without copying any saved text into
            // it.
            m_WritePermantentMessageLinearLayout.Click += new EventHandler(m_MessageLinearLayout_Click);

            m_PermantentMessageLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.PermantentMessageLinearLayout);

            //Edit message
            m_EditMessage = m_RootView.FindViewById<LinearLayout>(Resource.Id.editMessageLinearLayout);
            // Tapping edit opens the same editor, but pre-filled with the currently shown saved
            // message.
            m_EditMessage.Click += new EventHandler(m_EditMessage_Click);

            m_WrittenMessageLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.WrittenMessageLinearLayout);
            //Save
            m_SaveTextView = m_RootView.FindViewById<TextView>(Resource.Id.saveTextMessage);
            // Save commits the editor text as the private message and collapses the editor.
            m_SaveTextView.Click += new EventHandler(m_SaveTextView_Click);

            //Set message
            LinearLayout sendMessageLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.messageToSendLinearLayout);
            // Tapping the saved message area sends the text currently shown in
            // m_PermantentMessageText.
            sendMessageLinearLayout.Click += new EventHandler(m_PermantentMessageLinearLayout_Click);

            m_PermantentMessageText = m_RootView.FindViewById<TextView>(Resource.Id.PermantentMessageText);
            m_WrittenMessageText = m_RootView.FindViewById<TextView>(Resource.Id.writtenMessageText);
            m_EditMessageImageView = m_RootView.FindViewById<ImageView>(Resource.Id.updateWrittenStateEditImageView);
            m_MyWrittenStateLengthTextView = m_RootView.FindViewById<TextView>(Resource.Id.userTextLength);
            m_MyWrittenStateEditText = m_RootView.FindViewById<EditText>(Resource.Id.myWrittenStateEditText);

            // The holiday variant overwrites the title and the image and text of each of the three
            // preset options. The option click handlers read their text back from these TextViews
            // at click time, so they send the replaced wording.
            if (ApplicationLogics.IsPassoverVersion())
            {
                m_RootView.FindViewById<TextView>(Resource.Id.popupMiddleMiddleTitle).Text = "שלח איחול \"חג שמח\" מהיר ל";

                //Passover
                m_RootView.FindViewById<ImageView>(Resource.Id.m_MessageOptionsImageView_3).SetImageResource(Resource.Drawable.catch_option_passover3);
                m_RootView.FindViewById<TextView>(Resource.Id.m_MessageOptionsTextView_3).Text = ("חג שמח לך ולכל המשפחה");

                m_RootView.FindViewById<ImageView>(Resource.Id.m_MessageOptionsImageView_2).SetImageResource(Resource.Drawable.catch_option_passover2);
                m_RootView.FindViewById<TextView>(Resource.Id.m_MessageOptionsTextView_2).Text = ("רציתי לאחל לך אחלה חג שבעולם!");

                m_RootView.FindViewById<ImageView>(Resource.Id.m_MessageOptionsImageView_1).SetImageResource(Resource.Drawable.catch_option_passover1);
                m_RootView.FindViewById<TextView>(Resource.Id.m_MessageOptionsTextView_1).Text = ("חג פסח שמח!");
            }

            // Must be set before the call below, otherwise LoadCatchFragment returns at once
            // without filling anything in.
            m_IsAlreadyCreated = true;

            LoadCatchFragment();
            
            Logger.i(TAG, "OnActivityCreated Finished");
        }
        #endregion

        #region Control Functions

        /// <summary>
        /// Only stores the contact. If it is called before OnActivityCreated, that callback loads
        /// the contact. If it is called after the popup is created, the caller must also call
        /// LoadCatchFragment to refresh the title and message area.
        /// </summary>
        public void SetCatchedContact(Contact contact)
        {
            Logger.i(TAG, "SetCatchedContact Started");
            m_Contact = contact;
            Logger.i(TAG, "SetCatchedContact Finished");
        }

        /// <summary>
        /// Passing isInternalReload as true skips the Catch_Opened analytics event, so the reload
        /// done after saving is not counted as another opening of the popup.
        /// </summary>
        public void LoadCatchFragment(bool isInternalReload = false)
        {
            Logger.i(TAG, "LoadCatchFragment Started");

            if (!m_IsAlreadyCreated)
            {
                Logger.i(TAG, "LoadCatchFragment Finished - not creacted yet");
                return;
            }

            if (m_Contact == null)
            {
                Logger.i(TAG, "LoadCatchFragment Finished - no contact");
                return;
            }

            m_CatchPopupTitleTextView.Text = m_Contact.DisplayName;
            // Every load collapses the editor, including the reload right after saving.
            m_WrittenMessageLinearLayout.Visibility = ViewStates.Gone;

            // The saved private message is read from shared preferences on each load. When nothing
            // is saved, the write prompt is shown and the saved area is hidden; when, say, "Hi" is
            // saved, the prompt is hidden and the saved area shows "Hi".
            if (WelvaFenSharedPreferences.GetCatchMessage().IsNullOrEmpty())
            {
                m_WritePermantentMessageLinearLayout.Visibility = ViewStates.Visible;
                m_PermantentMessageLinearLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                m_WritePermantentMessageLinearLayout.Visibility = ViewStates.Gone;
                m_PermantentMessageLinearLayout.Visibility = ViewStates.Visible;
                m_PermantentMessageText.Text = WelvaFenSharedPreferences.GetCatchMessage().ToString();
            }

            if (!isInternalReload)
            {
                Analytics_Fragments_WithContacts_Catch.Catch_Opened();
            }

            Logger.i(TAG, "LoadCatchFragment Finished");
        }

        void m_MessageOptions_3_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "m_MessageOptions_3_Click Started");

            LinearLayout messageSenderLinearLayout = (LinearLayout)sender;
            // The text is read from the option's TextView when the tap happens, so it is whatever
            // the layout or the holiday branch in OnActivityCreated put there. Each of the three
            // option handlers logs its own analytics event after sending.
            TextView messageBody = m_RootView.FindViewById<TextView>(Resource.Id.m_MessageOptionsTextView_3);
            smsMessageText = messageBody.Text;
            SendCatchSMS(messageBody.Text);

            Analytics_Fragments_WithContacts_Catch.Catch_Sent_Urgent();
            
            Logger.i(TAG, "m_MessageOptions_3_Click Finished");
        }

        void m_MessageOptions_2_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "m_MessageOptions_2_Click Started");

            LinearLayout messageSenderLinearLayout = (LinearLayout)sender;
            TextView messageBody = m_RootView.FindViewById<TextView>(Resource.Id.m_MessageOptionsTextView_2);
            smsMessageText = messageBody.Text;
            SendCatchSMS(messageBody.Text);

            Analytics_Fragments_WithContacts_Catch.Catch_Sent_Friendly();

            Logger.i(TAG, "m_MessageOptions_2_Click Finished");
        }

        void m_MessageOptions_1_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "m_MessageOptions_1_Click Started");

            LinearLayout messageSenderLinearLayout = (LinearLayout)sender;
            TextView messageBody = m_RootView.FindViewById<TextView>(Resource.Id.m_MessageOptionsTextView_1);
            smsMessageText = messageBody.Text;
            SendCatchSMS(messageBody.Text);

            Analytics_Fragments_WithContacts_Catch.Catch_Sent_Official();
            
            Logger.i(TAG, "m_MessageOptions_1_Click Finished");
        }
        #region PARANTIM

        /// <summary>
        /// Switches from the saved message to the editor and pre-fills the editor with the saved
        /// text. It then focuses the editor and asks the input method manager to show the soft
        /// keyboard with no flags.
        /// </summary>
        void m_EditMessage_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "m_EditMessage_Click Started");

            //Hide
            m_PermantentMessageLinearLayout.Visibility = ViewStates.Gone;
            m_EditMessageImageView.Visibility = ViewStates.Gone;
            //Show
            m_WrittenMessageLinearLayout.Visibility = ViewStates.Visible;

            //Set state text
            m_MyWrittenStateEditText.Text = m_PermantentMessageText.Text;
            //focus on edit text
            m_MyWrittenStateEditText.RequestFocus();
            var inputMethodManager = (InputMethodManager)m_MainActivity.GetSystemService(Context.InputMethodService);
            inputMethodManager.ShowSoftInput(m_MyWrittenStateEditText, 0);


            Analytics_Fragments_WithContacts_Catch.Catch_Edited_Private_Message();

            Logger.i(TAG, "m_EditMessage_Click Finished");
        }

        /// <summary>
        /// Copies the edited text into the saved view, closes the keyboard, persists the text and
        /// then reloads internally. The reload recomputes visibility from preferences, so saving an
        /// empty text brings the write prompt back instead of showing an empty saved message.
        /// </summary>
        void m_SaveTextView_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "m_SaveTextView_Click Started");

            //Hide
            m_WrittenMessageLinearLayout.Visibility = ViewStates.Gone;
            //Show
            m_PermantentMessageLinearLayout.Visibility = ViewStates.Visible;

            //Set state text
            m_PermantentMessageText.Text = m_MyWrittenStateEditText.Text;

            var inputMethodManager = (InputMethodManager)m_MainActivity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(m_MyWrittenStateEditText.WindowToken, 0);

            WelvaFenSharedPreferences.SetCatchMessage(m_MyWrittenStateEditText.Text);
            LoadCatchFragment(true);
            Analytics_Fragments_WithContacts_Catch.Catch_Saved_Private_Message();

            Logger.i(TAG, "m_SaveTextView_Click Finished");
        }

        /// <summary>
        /// Opens the editor from the write prompt with no pre-filled text. Unlike the edit handler,
        /// it logs no analytics event.
        /// </summary>
        void m_MessageLinearLayout_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "m_MessageLinearLayout_Click Started");

            //Hide Star
            m_WritePermantentMessageLinearLayout.Visibility = ViewStates.Gone;
            m_EditMessageImageView.Visibility = ViewStates.Gone;
            //Show Edit Text
            m_WrittenMessageLinearLayout.Visibility = ViewStates.Visible;
            //focus on edit text
            m_MyWrittenStateEditText.RequestFocus();
            var inputMethodManager = (InputMethodManager)m_MainActivity.GetSystemService(Context.InputMethodService);
            inputMethodManager.ShowSoftInput(m_MyWrittenStateEditText, 0);
        
            Logger.i(TAG, "m_MessageLinearLayout_Click Finished");
        }

        /// <summary>
        /// Sends whatever text the saved message view currently shows.
        /// </summary>
        void m_PermantentMessageLinearLayout_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "m_PermantentMessageLinearLayout_Click Started");

            smsMessageText = m_PermantentMessageText.Text;
            SendCatchSMS(m_PermantentMessageText.Text);

            Analytics_Fragments_WithContacts_Catch.Catch_Sent_Private_Message();

            Logger.i(TAG, "m_PermantentMessageLinearLayout_Click Finished");
        }

        /// <summary>
        /// Requires m_Contact to be set with a non-null NormalizedPhoneNum, because the number is
        /// read without a check. After the SMS is sent, FragmentToBeHidden(true) logs Catch_Closed
        /// and closes the keyboard before MainActivity.HideCatchFragment hides the popup.
        /// </summary>
        private void SendCatchSMS(string messageText)
        {
            Logger.i(TAG, "SendCatchSMS Started");

            string toNumberString = m_Contact.NormalizedPhoneNum;
            // Ensures the number starts with a plus sign: "123" becomes "+123", while "+123" is
            // left as it is.
            if (!toNumberString.StartsWith("+"))
            {
                toNumberString = "+" + toNumberString;
            }
            // StringBuilder resolves to Java.Lang.StringBuilder because System.Text is not
            // imported. Appending the empty string first leaves the result equal to
            // toNumberString.
            var toNumber = new StringBuilder()
                                    .Append("")
                                    .Append(toNumberString);

            MoreActions.ActionSMSSilently(m_MainActivity, toNumber.ToString(),
                messageText);

            string toastSend = GetString(Resource.String.Catch_popup_send_message);
            // The toast reads as the quoted message, then the localized send text, then the
            // contact's display name, for example "\"Hi\" <send text> <name>".
            Toast.MakeText(m_MainActivity, "\"" + messageText + "\" " + toastSend + " " + m_Contact.DisplayName, ToastLength.Short).Show();

            FragmentToBeHidden(true);
            m_MainActivity.HideCatchFragment();

            Logger.i(TAG, "SendCatchSMS Finished");
        }

        /// <summary>
        /// Public so that code closing the popup by other routes can also close the keyboard.
        /// Catch_Closed is logged only when didSendMessage is true, so a call with the default
        /// argument logs no analytics event.
        /// </summary>
        public void FragmentToBeHidden(bool didSendMessage = false)
        {
            Logger.i(TAG, "FragmentToBeHidden Started");

            if (didSendMessage)
            {
                Analytics_Fragments_WithContacts_Catch.Catch_Closed();
            }

            // Any exception while closing the keyboard is swallowed, so hiding the popup goes on
            // regardless.
            try
            {
                if (m_MyWrittenStateEditText != null)
                {
                    // FindFocus on the edit text returns non-null only while the edit text holds
                    // focus, and the keyboard is then hidden through that view's window token.
                    if (m_MyWrittenStateEditText.FindFocus() != null)
                    {
                        InputMethodManager imm = (InputMethodManager)m_MainActivity.GetSystemService(Context.InputMethodService);
                        imm.HideSoftInputFromWindow(m_MyWrittenStateEditText.FindFocus().WindowToken, 0);
                    }
                }
            }
            catch (System.Exception)
            {
                //No editing was happening at all
            }
            Logger.i(TAG, "FragmentToBeHidden Finished");
        }
        #endregion parantim
        #endregion

    }
}
