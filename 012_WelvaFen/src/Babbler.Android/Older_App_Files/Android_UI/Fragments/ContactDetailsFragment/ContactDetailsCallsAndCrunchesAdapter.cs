/*
 * Feeds a contact-details list view with one flat sequence of rows. The sequence is the contact's
 * main number row with action buttons, then one row per extra detail (phone or email), then a
 * "recent calls" title, then date headers mixed with call or crunch entries. The constructor
 * flattens a date-keyed dictionary into a single list, where a null slot marks each header and a
 * position-to-date map holds the header text. Count, GetItemViewType, GetItem and GetView each
 * subtract the same offsets in the same order (main row, details, recent-calls title) to map a
 * list position onto that flat list, so they must stay in step. Click handlers read the target
 * from the clicked view's Tag or from the contact, call the matching action helper and log
 * analytics.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Helpers.Lollipop;
using WelvaFen.Logics;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.Notifications;
using WelvaFen.Logics.PhoneStates;
using WelvaFen.Resources;
using WelvaFen.UI;
using System.Linq;

namespace WelvaFen
{
    partial class ContactDetailsCallsAndCrunchesAdapter : BaseAdapter
    {
        LayoutInflater inflater;
        MainActivity m_Activity;
        Contact m_Contact;
        /// <summary>
        /// Holds the WhatsApp button of the most recently inflated phone row, because
        /// LoadContactPhonNumberRow overwrites it on every call; GetView's main-row branch reads it
        /// right after that call, so there it refers to the main row's button.
        /// </summary>
        RelativeLayout rlActionWhatsapp;
        /// <summary>
        /// Flattened calls and crunches, where each null entry is a placeholder for a date header;
        /// an index into this list is the same number used as a key in headers.
        /// </summary>
        public List<CommunicationWithContact_Call> m_CallsAndCrunchesWithContactList = new List<CommunicationWithContact_Call>();
        List<DetailOfContact> m_DetailsOfContactList = new List<DetailOfContact>();
        /// <summary>
        /// Maps an index of a null placeholder in the flattened calls list to the date text shown
        /// for that header.
        /// </summary>
        Dictionary<int, string> headers = new Dictionary<int, string>();
        ContactDetailsFragment m_ContactDetailsFragment;

        public ContactDetailsCallsAndCrunchesAdapter(MainActivity currentActivity, LayoutInflater layoutInflater, Contact contact, Dictionary<string,List<CommunicationWithContact_Call>> callsAndCrunchesWithContactDictionary, List<DetailOfContact> detailsOfContact, ContactDetailsFragment contactDetailsFragment)
        {
            this.inflater = layoutInflater;
            this.m_Activity = currentActivity;
            this.m_Contact = contact;
            ParseCallsAndCrunchesDictionary(callsAndCrunchesWithContactDictionary);
            this.m_DetailsOfContactList = detailsOfContact;
            this.m_ContactDetailsFragment = contactDetailsFragment;
        }

        void ParseCallsAndCrunchesDictionary(Dictionary<string,List<CommunicationWithContact_Call>> callsAndCrunchesWithContactDictionary)
        {
            // Starting from the current count keeps header keys equal to list indexes. For
            // example, {"Today":[a,b], "Yesterday":[c]} gives the list [null,a,b,null,c] and
            // headers {0:"Today", 3:"Yesterday"}.
            int position = m_CallsAndCrunchesWithContactList.Count;
            foreach (KeyValuePair<string,List<CommunicationWithContact_Call>> date in callsAndCrunchesWithContactDictionary)
            {
                // A header and its null slot are added only when there is no header yet or this
                // date differs from the last stored header text; otherwise the calls are appended
                // under the previous header.
                if (!headers.Any() || headers.Values.Last() != date.Key)
                {
                    headers.Add(position, date.Key);
                    m_CallsAndCrunchesWithContactList.Add(null);
                    position++;
                }
                foreach (CommunicationWithContact_Call call in date.Value)
                {
                    m_CallsAndCrunchesWithContactList.Add(call);
                    position++;
                }
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get
            {
                // With 2 details and a flattened list of 5, the total is 1 + 2 + 5 + 1 = 9; the
                // extra recent-calls title row is counted only when the calls list is non-empty.
                int count = 1; //One for "contact details"
                count += m_DetailsOfContactList.Count + m_CallsAndCrunchesWithContactList.Count;
                if (m_CallsAndCrunchesWithContactList.Count > 0)
                    count += 1;
                return count;
            }
        }

        public override int GetItemViewType(int position)
        {
            if (position == 0) //First item inside list view- contact details
                return (int)viewType.MainPhoneNumber;
            // From here position counts from the row after the main number row.
            position--;

            if (m_DetailsOfContactList.Count != 0)
            {
                //Second - Contact details(mobile/office/home)
                if (position < m_DetailsOfContactList.Count)
                {
                    return (int)viewType.ContactDetail;
                }
                else
                    position -= m_DetailsOfContactList.Count;
            }


            //Look before if this is recent calls header
            if (position == 0)
                return (int) viewType.RecentCallsHeader;
            // After skipping the recent-calls title, position is an index into the flattened calls
            // list. With 2 details, list position 5 becomes index 0, a header key, and position 6
            // becomes index 1, a call.
            position--;

            if (headers.ContainsKey(position))
                return (int) viewType.Header;

            //If we reached here it must be Call or Crunch
            return (int)viewType.Call;
        }

        public override int ViewTypeCount
        {
            // Returns a fixed number of view types; Android requires every value returned by
            // GetItemViewType to lie between zero and this count minus one.
            get { return 10; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns null for the main row, the recent-calls title and date headers; only detail
            // rows and call entries return data.
            if (position == 0) //Contact details
                return null;
            position--;

            if (m_DetailsOfContactList.Count != 0 && position < m_DetailsOfContactList.Count)
                return m_DetailsOfContactList[position];
            // Subtracting unconditionally is harmless when the details list is empty, since
            // nothing is removed.
            position -= m_DetailsOfContactList.Count;

            if (position == 0) //Recent calls header
                return null;
            position--;

            if (headers.ContainsKey(position))
                return null;

            return m_CallsAndCrunchesWithContactList[position];
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            int viewType = GetItemViewType(position);

            //First item inside list view- contact details
            if (viewType == (int)ContactDetailsCallsAndCrunchesAdapter.viewType.MainPhoneNumber)
            { 
                // Every branch of GetView inflates a fresh view rather than reusing convertView,
                // so handlers subscribed below are attached once per new view.
                convertView = LoadContactPhonNumberRow(convertView, parent, m_Contact.PhoneNumber);
                // Overrides the Gone state that LoadContactPhonNumberRow just set, so WhatsApp can
                // appear only on the main number row.
                rlActionWhatsapp.Visibility = AndroidHelpers.HasWhatsapp(m_Contact, m_Activity) ? ViewStates.Visible : ViewStates.Gone;
                rlActionWhatsapp.Click += rlActionWhatsapp_Click;
                convertView.FindViewById<View>(Resource.Id.contact_details_top_view).Visibility = ViewStates.Visible;
                ImageView ivOptionSuggestedSms = convertView.FindViewById<ImageView>(Resource.Id.ivActionSms);
                ImageView ivOptionSuggestedCall = convertView.FindViewById<ImageView>(Resource.Id.ivActionCall);
                ImageView ivOptionSuggestedWhatsapp = convertView.FindViewById<ImageView>(Resource.Id.ivActionWhatsapp);
                Icons.SetContactSuggestedInHub(m_Activity, m_Contact, ivOptionSuggestedSms, ivOptionSuggestedCall, ivOptionSuggestedWhatsapp);
                // The row is hidden when the contact has no main number, but it still occupies
                // position 0 so the offsets in the other methods stay valid.
                if (m_Contact.PhoneNumber == null)
                    convertView.Visibility = ViewStates.Gone;
                else
                    convertView.Visibility = ViewStates.Visible;
                return convertView;
            }
            // After this decrement, position indexes the details list for ContactDetail rows.
            position--;
            #region ContactDetailsList
            //Second - Contact details(mobile/office/home)
            if (viewType == (int)ContactDetailsCallsAndCrunchesAdapter.viewType.ContactDetail)
            {
                DetailOfContactTypes type = m_DetailsOfContactList[position].detailType;
                switch (type)
                {
                    case DetailOfContactTypes.phone:
                        // Extra phone numbers reuse the main row layout and its action buttons,
                        // with the separator line shown.
                        convertView = LoadContactPhonNumberRow(convertView, parent, m_DetailsOfContactList[position].detailName);
                        convertView.FindViewById<View>(Resource.Id.contact_details_row_separator).Visibility = ViewStates.Visible;
                        break;


                    case DetailOfContactTypes.email:
                        convertView = inflater.Inflate(Resource.Layout.contact_details_list_item_additional_phone, parent, false);
                        TextView detailName = convertView.FindViewById<TextView>(Resource.Id.detailName);
                        ImageView detailImage = convertView.FindViewById<ImageView>(Resource.Id.detailImage);
                        View detailActionRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.detailActionRelativeLayout);
                        detailName.Text = m_DetailsOfContactList[position].detailName;
                        // The Tag carries the email address that sendEmail reads when the action
                        // is clicked.
                        detailActionRelativeLayout.Tag = detailName.Text;
                        detailImage.SetImageResource(ResourcesUtils.resolveAttribute(m_Activity, Resource.Attribute.contact_row_operation_email_not_suggested));
                        detailActionRelativeLayout.Click += sendEmail;
                        break;


                    default:
                        convertView = inflater.Inflate(Resource.Layout.contact_details_list_item_additional_phone, parent, false);
                        convertView.FindViewById<ImageView>(Resource.Id.detailImage).SetImageResource((int)Color.Transparent);
                        break;
                }
            }
            #endregion
            else
            {
                // Position now counts from the recent-calls title, mirroring the subtraction in
                // GetItemViewType.
                position -= m_DetailsOfContactList.Count;

                #region Recent Calls and crunches
                //Add "Recent calls with you" 
                if (viewType == (int)ContactDetailsCallsAndCrunchesAdapter.viewType.RecentCallsHeader)
                {
                    convertView = inflater.Inflate(Resource.Layout.contact_details_list_item_title_recent_calls_with_you, null);
                    return convertView;
                }
                // Position is now an index into the flattened calls list, the same number used as
                // a key in headers.
                position--;

                if (viewType == (int)ContactDetailsCallsAndCrunchesAdapter.viewType.Header)
                {
                    convertView = inflater.Inflate(Resource.Layout.contact_details_list_item_title_date, null);
                    // The header text is looked up by the same index at which
                    // ParseCallsAndCrunchesDictionary stored the null placeholder.
                    convertView.FindViewById<TextView>(Resource.Id.lastCallsDateTextView).Text = headers[position];
                }
                //Calls and crunches
                else if (viewType == (int)ContactDetailsCallsAndCrunchesAdapter.viewType.Call)
                {
                    convertView = inflater.Inflate(Resource.Layout.contact_details_list_item_call_or_crunch, parent, false);
                    convertView.FindViewById<LinearLayout>(Resource.Id.recent_calls_linear_layout).Visibility = ViewStates.Visible;

                    TextView callTimeTextView = convertView.FindViewById<TextView>(Resource.Id.callTimeInCircle);
                    ImageView callTypeInCircle = convertView.FindViewById<ImageView>(Resource.Id.iconCallTypeInCircle);
                    convertView.FindViewById<TextView>(Resource.Id.callAmountInCircleTextView).Visibility = ViewStates.Gone;

                    //Calls content is: Outgoing/incoming-???
                    //Crunches content is: CrunchOnYou/CrunchOnMe
                    TextView tvCallDuration = convertView.FindViewById<TextView>(Resource.Id.tvCallDuration);
                    TextView tvCallNumber = convertView.FindViewById<TextView>(Resource.Id.tvCallNumber);
                    TextView tvCrunchText = convertView.FindViewById<TextView>(Resource.Id.tvCrunchText);

                    //Since we first add dates to the list, make sure not crash on null reference
                    if(m_CallsAndCrunchesWithContactList[position] != null)
                    {
                        callTimeTextView.Text = DateUtilsHelpers.GetTimeString(m_Activity, m_CallsAndCrunchesWithContactList[position].CallDateTime);
                        string callType = m_CallsAndCrunchesWithContactList[position].CallType;
                        Icons.SetCallTypeIcon(m_Activity, callType, callTypeInCircle);
                        //Here we must check if the call was crunch or sim slot switch
                        if (m_CallsAndCrunchesWithContactList[position].CallType.ToLower().Contains("crunch"))
                        {
                            tvCallDuration.Visibility = ViewStates.Gone;
                            tvCallNumber.Visibility = ViewStates.Gone;
                            //If incoming call is crunch then paste "Crunched Me" else paste "Crunched Them"
                            tvCrunchText.Text = m_CallsAndCrunchesWithContactList[position].CallType == "incomingCrunch" ? Application.Context.Resources.GetString(Resource.String.CrunchedMeText) : Application.Context.Resources.GetString(Resource.String.CrunchedThemText);
                            tvCrunchText.Visibility = ViewStates.Visible;
                        }
                        else if (m_CallsAndCrunchesWithContactList[position].PhoneNum == "-1" || m_CallsAndCrunchesWithContactList[position].PhoneNum == "-2")
                        {
                            tvCallDuration.Visibility = ViewStates.Gone;
                            tvCallNumber.Visibility = ViewStates.Gone;
                            tvCrunchText.Text = m_CallsAndCrunchesWithContactList[position].CallDuration;
                            tvCrunchText.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            // For ordinary calls, the duration and number views are shown and the
                            // crunch text is hidden, so all three views are set in every branch.
                            tvCallDuration.Text = m_CallsAndCrunchesWithContactList[position].CallDuration;
                            tvCallNumber.Text = m_CallsAndCrunchesWithContactList[position].PhoneNum;
                            tvCallDuration.Visibility = ViewStates.Visible;
                            tvCallNumber.Visibility = ViewStates.Visible;
                            tvCrunchText.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        tvCallDuration.Text = string.Empty;
                        callTimeTextView.Text = string.Empty;
                        tvCrunchText.Text = string.Empty;
                        callTypeInCircle.SetImageResource(Android.Resource.Color.Transparent);
                    }
                }
                #endregion
            }
            return convertView;
        }

        View LoadContactPhonNumberRow(View convertView, ViewGroup parent, string phonNumber)
        {
            // Always inflates a new hub toolbar row; the passed convertView is replaced and never
            // reused.
            convertView = inflater.Inflate(Resource.Layout.contact_details_row_hub_toolbar, parent, false);

            TextView contactPhoneNumberTextView = convertView.FindViewById<TextView>(Resource.Id.contactPhoneNumberTextView);
            contactPhoneNumberTextView.SetTextIsSelectable(true);
            contactPhoneNumberTextView.Visibility = ViewStates.Visible;
            // The value "-1" is shown as the blocked-number string instead of the raw number.
            contactPhoneNumberTextView.Text = phonNumber != "-1" ? phonNumber : Application.Context.Resources.GetString(Resource.String.blockedNumber);
            View rlActionSms = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionSms);
            View rlActionCatch = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCatch);
            rlActionWhatsapp = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionWhatsapp);
            convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionEmail).Visibility = ViewStates.Gone;

            
                // The mobile check runs on the displayed text, so for "-1" it tests the
                // blocked-number string rather than the raw value.
                if (PhoneNumbersLogics.GetIsMobile(contactPhoneNumberTextView.Text))
                {
                    // Tags keep the raw phonNumber, including "-1", for the SMS, catch and call
                    // click handlers.
                    rlActionSms.Tag = phonNumber;
                    rlActionSms.Click += rlActionSms_Click;

                    rlActionCatch.Tag = phonNumber;
                    rlActionCatch.Click += rlActionCatch_Click;
                }
                else
                {
                    rlActionSms.Visibility = ViewStates.Gone;
                    rlActionCatch.Visibility = ViewStates.Gone;
                }
                // WhatsApp is hidden on every phone row here; only GetView's main-row branch turns
                // it back on.
                rlActionWhatsapp.Visibility = ViewStates.Gone;

                convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCrunch).Visibility = ViewStates.Gone;
                convertView.FindViewById<RelativeLayout>(Resource.Id.rlDisplayContactDetails).Visibility = ViewStates.Gone;

                View rlActionCall = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCall);
                // The call button always gets the number and handler, whether or not the number is
                // mobile.
                rlActionCall.Tag = phonNumber;
                rlActionCall.Click += rlActionCall_Click;


            // In the Passover version, the catch action icon is swapped for a different drawable.
            if (ApplicationLogics.IsPassoverVersion())
            {
                convertView.FindViewById<ImageView>(Resource.Id.ivActionCatch).SetImageResource(Resource.Drawable.contact_row_operation_catch_passover);
            }
            
            return convertView;
        }

        void sendEmail(object sender, EventArgs e)
        {
            // Despite the variable name below, the Tag holds the email address set in GetView's
            // email branch.
            View clickView = (View)sender;
            if (clickView != null && clickView.Tag != null)
            {
                string phonNumber = (String)clickView.Tag;
                MoreActions.ActionSpecificEmail(m_Activity, phonNumber);
                Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.Contact_Details,
                        AnalyticsActionType.Email);
                AppsFlyerAnalytics.CommunicatedContact(m_Activity);
            }
        }

        void rlActionCatch_Click(object sender, EventArgs e)
        {
            // Closes the details fragment before showing the catch screen for the whole contact;
            // the Tag on the clicked view is not used.
            m_ContactDetailsFragment.CloseThisFragment();
            m_Activity.DisplayCatchFragment(m_Contact);
        }

        void rlActionCall_Click(object sender, EventArgs e)
        {
            // Calls the number stored in the Tag, so each phone row dials its own number, then
            // logs the call action.
            View clickView = (View)sender;
            if (clickView != null && clickView.Tag != null)
            {
                string phonNumber = (string)clickView.Tag;
                MoreActions.ActionCall(m_Activity, phonNumber);
                Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.Contact_Details,
                        AnalyticsActionType.Call);
                AppsFlyerAnalytics.CommunicatedContact(m_Activity);
            }
        }

        void rlActionEmail_Click(object sender, EventArgs e)
        {
            // Uses the contact's default email through MoreActions rather than an address taken
            // from a view Tag.
            MoreActions.ActionDefaultEmail(m_Activity, m_Contact);
            Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.Contact_Details,
                   AnalyticsActionType.Email);
            AppsFlyerAnalytics.CommunicatedContact(m_Activity);
        }

        void rlActionWhatsapp_Click(object sender, EventArgs e)
        {
            //This function uses NormalizedPhone num to work fast
            if (String.IsNullOrEmpty(m_Contact.NormalizedPhoneNum))
            {
                AndroidContacts.GetContactsPhoneNumberByLookupKey(m_Activity, m_Contact);
            }

            MoreActions.ActionWhatsApp(m_Activity, m_Contact);
            Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.Contact_Details,
                   AnalyticsActionType.Whatsapp);
            AppsFlyerAnalytics.CommunicatedContact(m_Activity);
        }

        void rlActionSms_Click(object sender, EventArgs e)
        {
            View clickView = (View)sender;
            if (clickView != null && clickView.Tag != null)
            {
                string phonNumber = (string)clickView.Tag;
                // Logs one analytics event before the SMS action and a second after it, and passes
                // an empty message body.
                Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.Contact_Details,
                       AnalyticsActionType.MessageFromList);
                MoreActions.ActionSMS(m_Activity, phonNumber, "");
                Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.Contact_Details,
                       AnalyticsActionType.Message_PostMessageSent);
                AppsFlyerAnalytics.CommunicatedContact(m_Activity);
            }

        }
    }
}
