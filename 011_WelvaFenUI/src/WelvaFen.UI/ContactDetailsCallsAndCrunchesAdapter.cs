/*
 * Adapter for a contact's detail screen that flattens several kinds of rows into one list.
 * Position 0 is the action hub, followed by one row per extra detail (phone or email), then a
 * "recent calls" title and the calls, with a date header before each group.
 * ParseCallsAndCrunchesDictionary builds the calls list with a null placeholder at each header
 * slot and records header text by its index. GetItemViewType, GetItem and GetView all walk the
 * same offsets from a position, so any change to the row layout must be made in all three.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.Contacts;

namespace WelvaFen
{
    class ContactDetailsCallsAndCrunchesAdapter : BaseAdapter
    {
        LayoutInflater inflater;
        /// <summary>
        /// Calls in display order, with null at each date-header slot; its indices are the keys of
        /// headers.
        /// </summary>
        public List<CommunicationWithContact_Call> m_CallsAndCrunchesWithContactList = new List<CommunicationWithContact_Call>();
        List<DetailOfContact> m_DetailsOfContactList = new List<DetailOfContact>();
        /// <summary>
        /// Maps an index in the calls list to the header text shown at that index.
        /// </summary>
        Dictionary<int, string> headers = new Dictionary<int, string>();
        Activity m_Activity;
        Contact m_Contact;

        public ContactDetailsCallsAndCrunchesAdapter(Activity currentActivity, LayoutInflater layoutInflater, Contact contact, Dictionary<string, List<CommunicationWithContact_Call>> callsAndCrunchesWithContactDictionary, List<DetailOfContact> detailsOfContact)
        {
            inflater = layoutInflater;
            m_Activity = currentActivity;
            m_Contact = contact;
            ParseCallsAndCrunchesDictionary(callsAndCrunchesWithContactDictionary);
            m_DetailsOfContactList = detailsOfContact;
        }

        /// <summary>
        /// Example: {"Today":[a,b], "Yesterday":[c]} gives the list [null,a,b,null,c] and headers
        /// {0:"Today", 3:"Yesterday"}. index starts at the list's current count, so the keys always
        /// line up with list positions.
        /// </summary>
        void ParseCallsAndCrunchesDictionary(Dictionary<string, List<CommunicationWithContact_Call>> callsAndCrunchesWithContactDictionary)
        {
            int index = m_CallsAndCrunchesWithContactList.Count;

            foreach (var values in callsAndCrunchesWithContactDictionary)
            {
                // A group gets a header slot only when the map is empty or its key differs from
                // the last header's text.
                if (!headers.Any() || headers.Values.Last() != values.Key)
                {
                    headers.Add(index, values.Key);
                    m_CallsAndCrunchesWithContactList.Add(null);
                    index++;
                }
                foreach (var call in values.Value)
                {
                    m_CallsAndCrunchesWithContactList.Add(call);
                    index++;
                }
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// One hub row plus the detail rows plus the calls list, plus one title row only when there
        /// are calls. For 2 details and the five-entry list above, this gives 1+2+5+1 = 9.
        /// </summary>
        public override int Count
        {
            get
            {
                int count = 1;
                count += m_DetailsOfContactList.Count + m_CallsAndCrunchesWithContactList.Count;
                if (m_CallsAndCrunchesWithContactList.Count > 0)
                {
                    count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Types are 0 hub, 1 detail, 2 recent-calls title, 3 date header and 4 call. Example with
        /// 2 details and headers {0,3}: position 4 becomes 3, then 1 after subtracting the details,
        /// then 0 after the title, which is a header key, so the type is 3. Position 5 ends at 1,
        /// so the type is 4.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
                return 0; //big hub
            position--;
            if (m_DetailsOfContactList.Count != 0 && position < m_DetailsOfContactList.Count) //We need to restart the position variable as soon as possible thus if statement
                return 1;

            position = position - m_DetailsOfContactList.Count;
            if (position == 0)
            {
                return 2; //Recent calls with you
            }
            position = position - 1;

            if (headers.ContainsKey(position))
                return 3;//Date header

            return 4;//Item call
        }

        /// <summary>
        /// The returned types only span 0 to 4, which stays within the ten declared here.
        /// </summary>
        public override int ViewTypeCount
        {
            get
            {
                return 10;
            }
        }


        /// <summary>
        /// Returns null for the hub, title and header rows. Otherwise it returns the
        /// DetailOfContact or call at the same offset that GetItemViewType computes.
        /// </summary>
        public override Object GetItem(int position)
        {
            if (position == 0)
                return null; //big hub

            position--;
            if (m_DetailsOfContactList.Count != 0 && position < m_DetailsOfContactList.Count) //We need to restart the position variable as soon as possible thus if statement
                return m_DetailsOfContactList[position];

            position = position - m_DetailsOfContactList.Count;

            if (position == 0)
                return null; //Recent calls with you

            position = position - 1;

            if (headers.ContainsKey(position))
                return null;//Date header


            return m_CallsAndCrunchesWithContactList[position];
        }

        /// <summary>
        /// Every call inflates a new view instead of reusing convertView, so the Click handlers
        /// added below are never attached twice to the same view.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            int type = GetItemViewType(position);
            if (type == 0)
            {
                convertView = inflater.Inflate(Resource.Layout.contact_details_row_hub_toolbar, parent, false);

                TextView phoneNumberTextView =
                    convertView.FindViewById<TextView>(Resource.Id.contactPhoneNumberTextView);
                phoneNumberTextView.SetTextIsSelectable(true);
                phoneNumberTextView.Visibility = ViewStates.Visible;
                // A phone number of "-1" is shown as the blocked-number string.
                phoneNumberTextView.Text = m_Contact.PhoneNumber != "-1"
                    ? m_Contact.PhoneNumber
                    : Application.Context.Resources.GetString(Resource.String.blockedNumber);

                RelativeLayout emailButton = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionEmail);
                // The email handler is attached, but the button is hidden straight away.
                emailButton.Click += rlActionEmail_Click;
                emailButton.Visibility = ViewStates.Gone;

                RelativeLayout smsButton = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionSms);
                smsButton.Click += rlActionSms_Click;

                RelativeLayout callbutton = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCall);
                callbutton.Click += rlActionCall_Click;

                RelativeLayout whatsappbutton = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionWhatsapp);
                whatsappbutton.Click += rlActionWhatsapp_Click;
                // The WhatsApp button appears only when AndroidHelpers reports WhatsApp for this
                // contact.
                whatsappbutton.Visibility = AndroidHelpers.HasWhatsapp(m_Contact, m_Activity) ? ViewStates.Visible : ViewStates.Gone;

                View smsHighlightBar = convertView.FindViewById<View>(Resource.Id.highLight_bottomSms);
                View callHighlightBar = convertView.FindViewById<View>(Resource.Id.highLight_bottomCall);
                View whatsappHighlightBar = convertView.FindViewById<View>(Resource.Id.highLight_bottomWhatsapp);

                AndroidHelpers.SetContactSuggestedHighLight(m_Contact, m_Activity, smsHighlightBar, callHighlightBar,
                    whatsappHighlightBar);

                //Make the start crunch and crunch message localized status invisible.
                RelativeLayout actionCrunchParent =
                    convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCrunch);
                actionCrunchParent.Visibility = ViewStates.Gone;

                RelativeLayout crunchRelativeLayout =
                    convertView.FindViewById<RelativeLayout>(Resource.Id.rlDisplayContactDetails);
                crunchRelativeLayout.Visibility = ViewStates.Gone;

                // A contact with no phone number keeps the hub row but hides it.
                if (m_Contact.PhoneNumber == null)
                {
                    convertView.Visibility = ViewStates.Gone;
                }
                else
                {
                    convertView.Visibility = ViewStates.Visible;
                }

                return convertView;
            }

            // Past the hub, positions are relative to the first detail row.
            position--;

            if (type == 1)
            {
                convertView = inflater.Inflate(Resource.Layout.contact_details_list_item_additional_phone, parent, false);
                TextView detailName = convertView.FindViewById<TextView>(Resource.Id.detailName);
                ImageView detailImage = convertView.FindViewById<ImageView>(Resource.Id.detailImage);
                RelativeLayout detailActionRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.detailActionRelativeLayout);

                detailName.Text = m_DetailsOfContactList[position].detailName;
                // The detail text is stored in Tag, and the click handlers read it back as the
                // number or address to act on.
                detailActionRelativeLayout.Tag = detailName.Text;

                switch (m_DetailsOfContactList[position].detailType)
                {
                    case DetailOfContactTypes.call:
                        detailImage.SetImageResource(ResourcesUtils.resolveAttribute(m_Activity, Resource.Attribute.contact_row_operation_call_not_suggested));
                        detailActionRelativeLayout.Click += rlActionCall_Click2;
                        break;

                    case DetailOfContactTypes.email:
                        detailImage.SetImageResource(ResourcesUtils.resolveAttribute(m_Activity, Resource.Attribute.contact_row_operation_email_not_suggested));
                        detailActionRelativeLayout.Click += sendEmail;
                        break;

                    default:
                        detailImage.SetImageResource((int)Color.Transparent);
                        break;
                }


                return convertView;
            }


            // After this subtraction, 0 is the recent-calls title and higher values point into the
            // calls list once the title is removed.
            position = position - m_DetailsOfContactList.Count; //Second stack //We need to restart the position variable as soon as possible thus if statement


            if (type == 2)
            {
                convertView = inflater.Inflate(Resource.Layout.contact_details_list_item_title_recent_calls_with_you, null);
                return convertView;
            }

            position = position - 1;

            if (type == 3)
            {
                convertView = inflater.Inflate(Resource.Layout.contact_details_list_item_title_date, null);
                TextView callsDateHeaderTextView = convertView.FindViewById<TextView>(Resource.Id.lastCallsDateTextView);

                // At this point position is an index into the calls list, and GetItemViewType has
                // already confirmed it is a header key.
                callsDateHeaderTextView.Text = headers[position];
                return convertView;
            }

            if (type == 4)
            {
                convertView = inflater.Inflate(Resource.Layout.contact_details_list_item_call_or_crunch, parent, false);

                LinearLayout callsDataLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.recent_calls_linear_layout);
                callsDataLinearLayout.Visibility = ViewStates.Visible;

                TextView callTimeInCircleTextView = convertView.FindViewById<TextView>(Resource.Id.callTimeInCircle);
                ImageView iconCallTypeInCircle = convertView.FindViewById<ImageView>(Resource.Id.iconCallTypeInCircle);
                TextView callAmountInCircleTextView = convertView.FindViewById<TextView>(Resource.Id.callAmountInCircleTextView);
                callAmountInCircleTextView.Visibility = ViewStates.Gone; //If it should be displayed in the future it can be removed

                TextView callDurationTextView = convertView.FindViewById<TextView>(Resource.Id.tvCallDuration);
                TextView callPhoneNumber = convertView.FindViewById<TextView>(Resource.Id.tvCallNumber);
                TextView crunchTextView = convertView.FindViewById<TextView>(Resource.Id.tvCrunchText);

                if (m_CallsAndCrunchesWithContactList[position] != null)
                {
                    callTimeInCircleTextView.Text = HelperMethods.GetTimeString(m_Activity, m_CallsAndCrunchesWithContactList[position].CallDateTime);

                    string callType = m_CallsAndCrunchesWithContactList[position].CallType;
                    Icons.SetCallTypeIcon(m_Activity, callType, iconCallTypeInCircle);

                    // Any call type containing "crunch", in any case, is drawn as a crunch. Only
                    // the exact value "incomingCrunch" uses the CrunchedMe text; every other
                    // crunch type uses CrunchedThem.
                    if (m_CallsAndCrunchesWithContactList[position].CallType.ToLower().Contains("crunch"))
                    {
                        //In case of a crunch we want to display differently.
                        callDurationTextView.Visibility = ViewStates.Gone;
                        callPhoneNumber.Visibility = ViewStates.Gone;
                        crunchTextView.Text = m_CallsAndCrunchesWithContactList[position].CallType == "incomingCrunch"
                                ? Application.Context.Resources.GetString(Resource.String.CrunchedMeText)
                                : Application.Context.Resources.GetString(Resource.String.CrunchedThemText);
                        crunchTextView.Visibility = ViewStates.Visible;
                    }
                    else if (m_CallsAndCrunchesWithContactList[position].PhoneNum == "-1" || m_CallsAndCrunchesWithContactList[position].PhoneNum == "-2")
                    {
                        callDurationTextView.Visibility = ViewStates.Gone;
                        callPhoneNumber.Visibility = ViewStates.Gone;
                        crunchTextView.Text = m_CallsAndCrunchesWithContactList[position].CallDuration;
                        crunchTextView.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        callDurationTextView.Text = m_CallsAndCrunchesWithContactList[position].CallDuration;
                        callPhoneNumber.Text = m_CallsAndCrunchesWithContactList[position].PhoneNum;
                        callDurationTextView.Visibility = ViewStates.Visible;
                        callPhoneNumber.Visibility = ViewStates.Visible;
                        crunchTextView.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    // A null entry leaves the row blank, and its icon is set to a transparent
                    // color resource.
                    callDurationTextView.Text = string.Empty;
                    callTimeInCircleTextView.Text = string.Empty;
                    crunchTextView.Text = string.Empty;
                    iconCallTypeInCircle.SetImageResource(Android.Resource.Color.Transparent);
                }
            }
            return convertView;
        }


        /// <summary>
        /// Calls the number stored in the tapped detail row's Tag; a missing Tag does nothing.
        /// </summary>
        private void rlActionCall_Click2(object sender, System.EventArgs e)
        {
            var v = (View)sender;
            if (v != null && v.Tag != null)
            {
                var number = (string)v.Tag;
                MoreActions.ActionCall(number, m_Activity, AnalyticsWindowType.ContactDetailPhone);
            }
        }

        /// <summary>
        /// Sends mail to the address stored in the tapped detail row's Tag.
        /// </summary>
        private void sendEmail(object sender, System.EventArgs e)
        {
            var v = (View)sender;
            if (v != null && v.Tag != null)
            {
                var email = (string)v.Tag;
                MoreActions.ActionSpecificEmail(email, m_Activity, AnalyticsWindowType.ContactDetailPhone);
            }
        }

        private void rlActionCall_Click(object sender, System.EventArgs e)
        {

            MoreActions.ActionCall(m_Contact.PhoneNumber, m_Activity, AnalyticsWindowType.ContactDetailPhone);
        }

        private void rlActionEmail_Click(object sender, System.EventArgs e)
        {
            MoreActions.ActionDefaultEmail(m_Contact, m_Activity, AnalyticsWindowType.ContactDetailPhone);
        }

        private void rlActionWhatsapp_Click(object sender, System.EventArgs e)
        {
            // When the normalized number is empty, a lookup by the contact's lookup key runs
            // first, before the WhatsApp action is started.
            if (string.IsNullOrEmpty(m_Contact.NormalizedPhoneNum))
            {
                WelvaFen.Logics.Contacts.AndroidContacts.GetContactsPhoneNumberByLookupKey(m_Activity, m_Contact);
            }
            MoreActions.ActionWhatsapp(m_Contact, m_Activity, AnalyticsWindowType.ContactDetailPhone);
        }

        private void rlActionSms_Click(object sender, System.EventArgs e)
        {
            // The SMS action is logged to analytics before the message is opened, and it starts
            // with empty text.
            WelvaFen.Analytics.Analytics_Fragments_WithContacts.ActionTaken(WelvaFen.Analytics.AnalyticsWindowType.ContactDetailPhone, WelvaFen.Analytics.AnalyticsActionType.SendSms);
            MoreActions.ActionSms(m_Contact.PhoneNumber, m_Activity, AnalyticsWindowType.ContactDetailPhone, "");
        }
    }
}
