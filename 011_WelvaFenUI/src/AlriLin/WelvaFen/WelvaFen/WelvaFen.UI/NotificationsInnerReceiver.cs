/*
 * Receives in-app broadcasts about contact changes and applies them to the loaded contact list and
 * the open fragments. An "updated" action carries one of two things. A phone number builds a
 * change from the intent and saves each matching contact through DAL. A list of lookup keys
 * applies a fixed change in memory only. An "allUpdated" action reloads every contact on a worker
 * thread, then calls the whole-list callback on the UI thread.
 */
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Provider;
using Android.Util;
using DataObjects;
using Android.Support.V4.App;

using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;

namespace WelvaFen
{
    public class NotificationsInnerReceiver : BroadcastReceiver
    {
        private readonly MainActivity m_MainActivity;
        /// <summary>
        /// Called once per changed contact; the constructor sets a handler that does nothing and
        /// returns true, so it can be invoked before the activity assigns one.
        /// </summary>
        public Func<Contact, ContactUpdatedDetails_Base, bool> UpdateFragmentsWithContact { get; set; }
        public Func<bool> UpdateFragmentsWithAllContact { get; set; }

        BaseContactDetailsFragment DetailsFragment { get; set; }
        public Fragments.BaseFragment FragmentWelvaFen { get; set; }

        public NotificationsInnerReceiver(MainActivity mainActivity)
        {
            m_MainActivity = mainActivity;
            UpdateFragmentsWithContact = (x, y) => true;
        }

        /// <summary>
        /// async void, so the broadcast caller does not wait; failures after the await still land
        /// in this method's catch, because the continuation resumes inside the try.
        /// </summary>
        public override async void OnReceive(Context context, Intent intent)
        {
            try
            {
                var action = intent.GetStringExtra("action");

                switch (action)
                {
                    case "updated":
                        var phoneNumber = intent.GetStringExtra("phonenumber");

                        ContactUpdatedDetails_Base updatedContact;

                        // With no phone number, contacts are picked by lookup key instead, and the
                        // change is applied in memory only; this branch always breaks or returns
                        // before reaching the phone-number path.
                        if (string.IsNullOrEmpty(phoneNumber))
                        {
                            var lookupkeys = intent.GetStringArrayListExtra("lookupkeys");
                            if (lookupkeys.IsNullOrEmpty()) break;

                            var allContacts2 = ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);
                            if (allContacts2.IsNullOrEmpty()) break;

                            var contacts = allContacts2.FindAll(x => x != null && lookupkeys.Contains(x.LookupKey));

                            switch (intent.GetStringExtra("passedObjectType"))
                            {
                                case "IsAvailable": updatedContact = new ContactUpdatedDetails_IsAvailable() { Value = false }; break;
                                case "IsInWelvaFen": updatedContact = new ContactUpdatedDetails_IsInWelvaFen() { Value = new UserAddedUpdate() { IsInWelvaFen = true, DeviceType = intent.GetStringExtra("additionalInfo") } }; break;
                                // Any other object type ends the handler without touching any
                                // contact.
                                default: return;
                            }

                            if (contacts.IsNullOrEmpty()) break;

                            foreach (var contact in contacts)
                            {
                                updatedContact.SaveToContactObject(contact);
                                UpdateFragmentsWithContact(contact, updatedContact);
                            }
                            break;
                        }


                        updatedContact = ContactUpdatedDetails_Base.Create(intent, intent.GetStringExtra("passedObjectType"), "passedObject");
                        updatedContact.PhoneNumber = phoneNumber;

                        var allContacts = ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);
                        if (allContacts.IsNullOrEmpty()) break;

                        // Only contacts already marked IsInWelvaFen match, and the extra is
                        // compared exactly with NormalizedPhoneNum, so a number sent in another
                        // format matches nothing.
                        var listOfContact = allContacts.FindAll(x => x != null && x.IsInWelvaFen && x.NormalizedPhoneNum == updatedContact.PhoneNumber);
                        if (listOfContact.IsNullOrEmpty()) break;

                        foreach (var singleContact in listOfContact)
                        {
                            updatedContact.SaveToContactObject(singleContact);

                            // Each contact is persisted, one at a time, before the fragments are
                            // told about it.
                            await DAL.UpdateWelvafenContactByContactAsync(singleContact);

                            UpdateFragmentsWithContact(singleContact, updatedContact);
                        }
                        break;

                    case "allUpdated":
                        // Reloading runs on the thread pool, off the UI thread; the callback is
                        // sent back with RunOnUiThread because it updates views.
                        ThreadPool.QueueUserWorkItem(o =>
                        {
                            ContactsLogics.GetInstance().ReloadAllContacts(context);
                            m_MainActivity.RunOnUiThread(() => UpdateFragmentsWithAllContact());
                        });

                        break;

                    default: break;
                }
            }
            catch (Exception ex)
            {
                // Errors are only reported, never rethrown; when no Raygun client exists they are
                // dropped, and contacts already updated stay updated.
                if (Mindscape.Raygun4Net.RaygunClient.Current != null) Mindscape.Raygun4Net.RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
            }
        }
    }
}
