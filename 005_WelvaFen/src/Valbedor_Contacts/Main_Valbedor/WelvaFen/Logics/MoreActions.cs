/*
 * Runs per-contact actions for the UI. One group sends or cancels a "crunch" through the server
 * access layer and mirrors a successful result in the local crunch table. The other group launches
 * Android intents to view, add or star a contact, or to email, WhatsApp, SMS or call them. Each
 * crunch method plays the crunch sound and vibrates first. It then runs the blocking server call
 * on a thread-pool task and writes to the database only when the status is OK. Most communication
 * methods log an analytics event before starting the intent and report the contact to AppsFlyer
 * after it.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using Android.Text;
using Android.Views;
using Android.Widget;
using Mindscape.Raygun4Net;
using WelvaFen.Analytics;
using WelvaFen.Communication;
using WelvaFen.Logics.Contacts;
using WelvaFen.DAL.Models;
using WelvaFen.DB;
using Uri = Android.Net.Uri;

namespace WelvaFen
{
    public static class MoreActions
    {
        /// <summary>
        /// Read once, when the class is first initialized, so every action below shares the server
        /// access layer that Global held at that moment.
        /// </summary>
        static ServerAccessLayer sal = Global.ServerAccessLayer;

        public static async System.Threading.Tasks.Task<SharedCommuncationObjects.BaseResponse.ResponseStatus> ActionCrunch(Contact contact, Context context, Activity activity)
        {
            // The feedback comes before the server replies, so the user hears it even when the
            // request later fails.
            SoundPlayer.Instance.PlayAndVibrate(Sounds.CrunchPlayer, User.Availability);
            // A contact without a normalized number is first run through the device-contacts
            // lookup by key. This happens before the server call below reads
            // contact.NormalizedPhoneNum.
            if (String.IsNullOrEmpty(contact.NormalizedPhoneNum))
            {
                AndroidContacts.GetContactsPhoneNumberByLookupKey(context, contact);
            }
            
            // Task.Run keeps the blocking AddCrunch off the calling (UI) thread. The lambda reads
            // the number only when it runs, which is after the lookup above.
            SharedCommuncationObjects.BaseResponse response = await System.Threading.Tasks.Task.Run(() => sal.Crunch.AddCrunch(context, contact.NormalizedPhoneNum));
            if (response.Status == SharedCommuncationObjects.BaseResponse.ResponseStatus.OK)
            {
                // The first-crunch tutorial popup appears only when all three conditions hold: an
                // activity exists, the tutorial flag is still set, and the contact's state is
                // Have. Every other successful crunch gets the short "started" toast instead.
                if (activity != null && WelvaFen.Logics.ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetIsFirstCrunchClick() == true && contact.CrunchedState == (ContactCrunchStatus.Have) )
                {
                    LinearLayout m_Tutorial_first_crunch_popup_layout = activity.FindViewById<LinearLayout>(Resource.Id.tutorial_first_crunch_popup_linear_layout);
                    // Tapping the popup calls the handler below, which hides the popup again.
                    m_Tutorial_first_crunch_popup_layout.Click += m_Tutorial_first_crunch_popup_Click;
                    m_Tutorial_first_crunch_popup_layout.Visibility = ViewStates.Visible;
                    // Clearing the flag right away means later crunches fall through to the toast.
                    WelvaFen.Logics.ApplicationTutorial.ApplicationTutorialLogics.GetInstance().SetIsFirstCrunchClick(false);
                }
                else
                {
                    Toast.MakeText(context, context.Resources.GetString(Resource.String.CrunchStarted), ToastLength.Short).Show();    
                }
               
                //save the crunch in local db
                WelvaFen.DAL.Models.Crunch crunch = new WelvaFen.DAL.Models.Crunch(contact.NormalizedPhoneNum, DateTime.Now, CrunchType.Given, false, false);
                // The local row is written only after the server accepts the crunch. It is stamped
                // with the local time and marked as Given.
                await WelvaFen.DAL.WelvaFenDB_Crunches.InsertCrunchToDbAsync(crunch);
            }
            else
            {
                // On any non-OK status nothing is stored locally. The status is returned so the
                // caller can react.
                Toast.MakeText(context, context.Resources.GetString(Resource.String.CrunchWillBeSentSoon), ToastLength.Short).Show();
            }

            return response.Status;
        }

        /// <summary>
        /// The sender is the tutorial layout the handler was attached to, so the cast always
        /// matches here.
        /// </summary>
        private static void m_Tutorial_first_crunch_popup_Click(object sender, EventArgs e)
        {
            ((LinearLayout)sender).Visibility = ViewStates.Gone;
            return;
        }

        /// <summary>
        /// Variant for callers with no UI context: it passes a null Context to AddCrunch, skips the
        /// number lookup, and shows no toast or popup. The contact must already carry its
        /// normalized number.
        /// </summary>
        public static async System.Threading.Tasks.Task<SharedCommuncationObjects.BaseResponse.ResponseStatus> ActionCrunch(Contact contact)
        {
            SoundPlayer.Instance.PlayAndVibrate(Sounds.CrunchPlayer, User.Availability);
            SharedCommuncationObjects.BaseResponse response = await System.Threading.Tasks.Task.Run(() => sal.Crunch.AddCrunch(null, contact.NormalizedPhoneNum));
            if (response.Status == SharedCommuncationObjects.BaseResponse.ResponseStatus.OK)
            {
                //save the crunch in local db
                WelvaFen.DAL.Models.Crunch crunch = new WelvaFen.DAL.Models.Crunch(contact.NormalizedPhoneNum, DateTime.Now, CrunchType.Given, false, false);
                await WelvaFen.DAL.WelvaFenDB_Crunches.InsertCrunchToDbAsync(crunch);
            }

            return response.Status;
        }

        /// <summary>
        /// Mirrors ActionCrunch for cancelling. It uses the same number lookup, background server
        /// call and OK-only database update, plus a toast on failure.
        /// </summary>
        public static async System.Threading.Tasks.Task<SharedCommuncationObjects.BaseResponse.ResponseStatus> DeleteCrunch(Contact contact, Context context)
        {
            SoundPlayer.Instance.PlayAndVibrate(Sounds.CrunchPlayer, User.Availability);
            if (String.IsNullOrEmpty(contact.NormalizedPhoneNum))
            {
                AndroidContacts.GetContactsPhoneNumberByLookupKey(context, contact);
            }
            SharedCommuncationObjects.BaseResponse response = await System.Threading.Tasks.Task.Run(() => sal.Crunch.DeleteCrunch(context, contact.NormalizedPhoneNum));
            if (response.Status == SharedCommuncationObjects.BaseResponse.ResponseStatus.OK)
            {
                //mark the crunch as cancelled in local db
                WelvaFen.DAL.Models.Crunch crunch = await WelvaFen.DAL.WelvaFenDB_Crunches.GetCrunchAsync(contact.NormalizedPhoneNum);
                crunch.IsCancelled = true;
                crunch.DateFinished = DateTime.Now;
                await WelvaFen.DAL.WelvaFenDB_Crunches.UpdateCrunchAsync(crunch);
            }
            else
            {
                Toast.MakeText(context, context.Resources.GetString(Resource.String.CrunchWillBeRemoved), ToastLength.Short).Show();
            }

            return response.Status;
        }

        /// <summary>
        /// Context-free variant: it passes a null Context to the server and shows no lookup and no
        /// toast, so the normalized number must already be set.
        /// </summary>
        public static async System.Threading.Tasks.Task<SharedCommuncationObjects.BaseResponse.ResponseStatus> DeleteCrunch(Contact contact)
        {
            SoundPlayer.Instance.PlayAndVibrate(Sounds.CrunchPlayer, User.Availability);
            SharedCommuncationObjects.BaseResponse response = await System.Threading.Tasks.Task.Run(() => sal.Crunch.DeleteCrunch(null, contact.NormalizedPhoneNum));
            if (response.Status == SharedCommuncationObjects.BaseResponse.ResponseStatus.OK)
            {
                //mark the crunch as cancelled in local db
                WelvaFen.DAL.Models.Crunch crunch = await WelvaFen.DAL.WelvaFenDB_Crunches.GetCrunchAsync(contact.NormalizedPhoneNum);
                crunch.IsCancelled = true;
                crunch.DateFinished = DateTime.Now;
                await WelvaFen.DAL.WelvaFenDB_Crunches.UpdateCrunchAsync(crunch);
            }

            return response.Status;
        }

        public static void ActionViewContact(Contact contact, Activity activity, AnalyticsWindowType senderFragment)
        {
            // Ids below 1 take the add-contact path with the contact's phone number. Otherwise the
            // edit screen opens on the contacts URI with the id appended, for example id 42 gives
            // .../contacts/42.
            if (contact.Id < 1)
            {
                ActionAddNewContact(contact, activity, senderFragment);
            }
            else
            {
                Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.VIEW,
                    extra: null, analyticsWindowType: senderFragment);
                Intent viewIntent = new Intent(Intent.ActionEdit);
                Uri viewUri = ContentUris.WithAppendedId(ContactsContract.Contacts.ContentUri, contact.Id);
                viewIntent.SetData(viewUri);
                activity.StartActivity(viewIntent);
            }
         }

        /// <summary>
        /// Writes isContactStarred as given into the Starred column of the row whose Id equals
        /// contactId. In the contacts provider, 1 stars a contact and 0 unstars it.
        /// </summary>
        public static void AddContactToFavorites(Activity activity, string contactId, int isContactStarred)
        {
            ContentValues args = new ContentValues();
            args.Put(ContactsContract.Contacts.InterfaceConsts.Starred, isContactStarred);
            activity.ContentResolver.Update(ContactsContract.Contacts.ContentUri, args, ContactsContract.Contacts.InterfaceConsts.Id + "= ?", new string[] { contactId });
        }

        private static void ActionAddNewContact(Contact contact, Activity activity, AnalyticsWindowType senderFragment)
        {
            ActionAddNewContact(contact.PhoneNumber, activity, senderFragment);
        }

        public static void ActionAddNewContact(string phoneNumber, Activity activity, AnalyticsWindowType senderFragment)
        {
            Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.ADD, phoneNumber,
                senderFragment);
            Intent addContactIntent = new Intent(Intent.ActionInsert, ContactsContract.Contacts.ContentUri);
            // The phone extra is added only for a non-empty number, so a null or empty value opens
            // a blank new-contact form.
            if (!String.IsNullOrEmpty(phoneNumber))
            {
                addContactIntent.PutExtra(ContactsContract.Intents.Insert.Phone, phoneNumber);
            }
            activity.StartActivity(addContactIntent);
        }

        public static void ActionDefaultEmail(Contact contact, Activity activity, AnalyticsWindowType fragment)
        {
            Analytics_Fragments_WithContacts.ActionTaken(fragment, AnalyticsActionType.EMAIL);
            string emailAddress = "";
            // Queries the email data rows belonging to this contact id. Only the first row is
            // read, and its data1 column holds the email address.
            ICursor cursor = activity.ContentResolver.Query(Android.Provider.ContactsContract.CommonDataKinds.Email.ContentUri, null, "contact_id = ?", new string[] { contact.Id.ToString() }, null);
            try
            {
                // Query email addressses by id.
                if (cursor != null && cursor.MoveToFirst())
                {
                    emailAddress = cursor.GetString(cursor.GetColumnIndex("data1"));
                }
            }
            catch (Exception ex)
            {
                // A query failure is sent to Raygun when a client exists and is otherwise
                // swallowed. The email intent below still starts, with an empty address.
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Helpers.Raygun.DefaultRayGunArguments);
                }
            }
            finally
            {
                // The cursor is closed in finally so it is released even after an exception.
                if (cursor != null)
                    cursor.Close();
            }

            Intent emailIntent = new Intent(Intent.ActionSend);
            emailIntent.PutExtra(Intent.ExtraEmail, new[] { emailAddress });
            emailIntent.PutExtra(Intent.ExtraSubject, "");
            emailIntent.PutExtra(Intent.ExtraText, "");
            // The message/rfc822 type makes Android offer apps that handle email messages.
            emailIntent.SetType("message/rfc822");
            activity.StartActivity(emailIntent);
            AppsFlyerAnalytics.CommunicatedContact(activity);
        }
        
        /// <summary>
        /// Builds the same email intent as ActionDefaultEmail but with a caller-supplied address
        /// and no contact query.
        /// </summary>
        public static void ActionSpecificEmail(string emailAddress, Activity activity, AnalyticsWindowType fragment)
        {
            Intent emailIntent = new Intent(Intent.ActionSend);
            emailIntent.PutExtra(Intent.ExtraEmail, new[] { emailAddress });
            emailIntent.PutExtra(Intent.ExtraSubject, "");
            emailIntent.PutExtra(Intent.ExtraText, "");
            emailIntent.SetType("message/rfc822");
            activity.StartActivity(emailIntent);
            AppsFlyerAnalytics.CommunicatedContact(activity);

        }

        public static void ActionWhatsapp(Contact contact, Activity activity, AnalyticsWindowType fragment)
        {
            // The WhatsApp-specific number wins. The normalized number is used only when
            // WhatsAppNumber is null, so an empty string is kept as is.
            string phoneNum = contact.WhatsAppNumber ?? contact.NormalizedPhoneNum;
            ActionWhatsapp(phoneNum, activity, fragment);
        }

        public static void ActionWhatsapp(string normalizedPhoneNum, Activity activity, AnalyticsWindowType fragment)
        {
            Analytics_Fragments_WithContacts.ActionTaken(fragment, AnalyticsActionType.WHATSAPP);
            // An smsto: URI combined with the WhatsApp package opens a chat with that number
            // inside WhatsApp instead of letting the SMS app handle it.
            Uri uri = Uri.Parse("smsto:" + normalizedPhoneNum);
            Intent whatsappIntent = new Intent(Intent.ActionSendto, uri);
            whatsappIntent.SetPackage("com.whatsapp");
            activity.StartActivity(whatsappIntent);

            AppsFlyerAnalytics.CommunicatedContact(activity);

        }

        /// <summary>
        /// Builds an intent for a notification rather than starting it. The WhatsApp branch uses
        /// the normalized number, while the SMS branch uses the raw PhoneNumber with an empty body.
        /// </summary>
        public static PendingIntent ActionWhatsAppOrSmsFromNotification(Contact contact, Context context)
        {
            if(String.IsNullOrEmpty(contact.NormalizedPhoneNum))
                AndroidContacts.GetContactsPhoneNumberByLookupKey(context, contact);
            
            Intent dialogIntent;
            if (AndroidHelpers.HasWhatsapp(contact, context))
            {
                Uri uri = Uri.Parse("smsto:" + contact.NormalizedPhoneNum);
                dialogIntent = new Intent(Intent.ActionSendto, uri);
                dialogIntent.SetPackage("com.whatsapp");       
            }
            else
            {
                Uri uri = Uri.Parse("smsto:" + contact.PhoneNumber);
                dialogIntent = new Intent(Intent.ActionSendto, uri);
                dialogIntent.PutExtra("sms_body", "");
            }
            // Request code 1 and flags 0 are fixed. Android reuses an existing PendingIntent when
            // the request code and the intent's action, data and package match, regardless of
            // extras.
            return PendingIntent.GetActivity(context, 1, dialogIntent, 0);
        }

        /// <summary>
        /// content defaults to an empty body. The SMS app receives it through the sms_body extra.
        /// </summary>
        public static void ActionSms(string phoneNumber, Context context, AnalyticsWindowType fragment, string content = "")
        {
            Analytics_Fragments_WithContacts.ActionTaken(fragment, AnalyticsActionType.SMS);
            Uri uri = Uri.Parse("smsto:" + phoneNumber);
            Intent smsIntent = new Intent(Intent.ActionSendto, uri);
            smsIntent.PutExtra("sms_body", content);
            context.StartActivity(smsIntent);
            AppsFlyerAnalytics.CommunicatedContact(context);
        }

        

        public static void ActionCall(string phoneNumber, Activity activity, AnalyticsWindowType fragment)
        {
            Analytics_Fragments_WithContacts.ActionTaken(fragment, AnalyticsActionType.CALL);
            
            Uri telUri = Uri.Parse("tel:" + phoneNumber);
            // ActionCall places the call directly rather than opening the dialer, which requires
            // the CALL_PHONE permission.
            Intent callIntent = new Intent(Intent.ActionCall, telUri);
            activity.StartActivity(callIntent);
            AppsFlyerAnalytics.CommunicatedContact(activity);
        }


        

    }
}
