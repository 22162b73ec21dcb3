/*
 * Receives contact-update broadcasts for the main activity and applies them to the in-memory
 * contacts and the visible fragments. An "updated" action names either contacts by lookup key,
 * with an update kind taken from passedObjectType, or one phone number whose update object is
 * built from the intent. Matching contacts are updated one at a time and passed to
 * UpdateFragmentsWithOneContact. An "allUpdated" action reloads all contacts on a thread-pool
 * thread, then calls UpdateFragmentsWithAllContact on the UI thread. The owner sets both
 * callbacks, and only the single-contact one has a default.
 */
using Android.App;
using Android.Content;
using WelvaFen.Fragments;
using WelvaFen.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WelvaFen.UI
{
	public class MainActivity_NotificationsBroadcastReceiver : BroadcastReceiver
	{
        #region Members and Constructor

        private readonly MainActivity m_MainActivity;

        public MainActivity_NotificationsBroadcastReceiver(MainActivity mainActivity)
        {
            this.m_MainActivity = mainActivity;
            // The default callback does nothing and returns true, so the receiver works before the
            // owner assigns a real callback.
            this.UpdateFragmentsWithOneContact = ((Logics.Contacts.Contact x, Logics.Contacts.ContactUpdatedDetails_Base y) => true);
        }

        public Func<Logics.Contacts.Contact, Logics.Contacts.ContactUpdatedDetails_Base, bool> UpdateFragmentsWithOneContact { get; set; }

        /// <summary>
        /// Must be assigned before an "allUpdated" broadcast arrives, because it is invoked on the
        /// UI thread without a null check.
        /// </summary>
        public Func<bool> UpdateFragmentsWithAllContact { get; set; }

        private BaseContactDetailsFragment DetailsFragment { get; set; }

        public BaseFragment FragmentWelvaFen { get; set; }

        #endregion

        /// <summary>
        /// Because the method is async void, control returns to Android at the first await, and the
        /// remaining phone-number matches are processed after OnReceive has returned.
        /// </summary>
        public override async void OnReceive(Context context, Intent intent)
        {
            try
            {
                string action = intent.GetStringExtra("action");

                if (action == "updated")
                {
                    string phoneNumber = intent.GetStringExtra("phonenumber");

                    if (string.IsNullOrEmpty(phoneNumber))
                    {
                        // With no phone number in the intent, the contacts are identified by their
                        // lookup keys instead.
                        IList<string> lookupkeys = intent.GetStringArrayListExtra("lookupkeys");

                        if (lookupkeys.IsNullOrEmpty())
                            return;

                        List<Logics.Contacts.Contact> contacts = Logics.Contacts.ContactsLogics.GetInstance().GetAllContacts(this.m_MainActivity);
                        if (contacts.IsNullOrEmpty())
                            return;

                        // Null entries are skipped; a contact matches when its LookupKey is one of
                        // the keys that were sent.
                        List<Logics.Contacts.Contact> relevantContacts = contacts.FindAll(x => x != null && lookupkeys.Contains(x.LookupKey));

                        string passedObjectType = intent.GetStringExtra("passedObjectType");
                        Logics.Contacts.ContactUpdatedDetails_Base updatedContact;
                        // Only two kinds are handled. "IsAvailable" always sets the value to
                        // false, and "IsInWelvaFen" marks contacts as joined, with the device type
                        // taken from additionalInfo. Any other kind ends processing with no
                        // changes.
                        switch (passedObjectType)
                        {
                            case "IsAvailable":
                                updatedContact = new Logics.Contacts.ContactUpdatedDetails_IsAvailable { Value = false };
                                break;

                            case "IsInWelvaFen":
                                updatedContact = new Logics.Contacts.ContactUpdatedDetails_IsInWelvaFen
                                {
                                    Value = new Logics.Contacts.UserAddedUpdate { IsInWelvaFen = true, DeviceType = intent.GetStringExtra("additionalInfo") }
                                };
                                break;

                            default:
                                return;
                        }

                        if (relevantContacts.IsNullOrEmpty())
                            return;
                        foreach (Logics.Contacts.Contact contact in relevantContacts)
                        {
                            // The same update object is written into each matching contact before
                            // the fragments are told about that contact.
                            updatedContact.SaveToContactObject(contact);
                            this.UpdateFragmentsWithOneContact(contact, updatedContact);
                        }
                    }
                    else
                    {
                        // The update object is built from the intent's "passedObject" extra
                        // according to passedObjectType, then given the phone number used for
                        // matching.
                        Logics.Contacts.ContactUpdatedDetails_Base updatedContact = Logics.Contacts.ContactUpdatedDetails_Base.Create(intent, intent.GetStringExtra("passedObjectType"), new string[]
                        {
                            "passedObject"
                        });

                        updatedContact.PhoneNumber = phoneNumber;

                        List<Logics.Contacts.Contact> contacts = Logics.Contacts.ContactsLogics.GetInstance().GetAllContacts(this.m_MainActivity);
                        if (contacts.IsNullOrEmpty())
                            return;

                        // Only contacts already marked IsInWelvaFen whose normalized number
                        // exactly equals the sent number are updated.
                        List<Logics.Contacts.Contact> relevantContacts = contacts.FindAll(x => x != null && x.IsInWelvaFen && x.NormalizedPhoneNum == updatedContact.PhoneNumber);

                        if (relevantContacts.IsNullOrEmpty())
                            return;


                        foreach (Logics.Contacts.Contact c in relevantContacts)
                        {
                            updatedContact.SaveToContactObject(c);
                            // Each save is awaited before the next contact starts, so contacts are
                            // saved and fragments notified one at a time in list order.
                            await Logics.Contacts.ContactsLogics.GetInstance().UpdateWelvafenContactFromContactAsync(c);
                            this.UpdateFragmentsWithOneContact(c, updatedContact);
                        }
                    }
                }
                else if (action == "allUpdated")
                {
                    // The reload runs off the UI thread, and the fragments are refreshed only
                    // after it finishes. Exceptions thrown inside the queued work are not caught
                    // by the surrounding try.
                    global::System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                    {
                        Logics.Contacts.ContactsLogics.GetInstance().ReloadAllContacts(context);
                        this.m_MainActivity.RunOnUiThread(() => { this.UpdateFragmentsWithAllContact(); });
                    });
                }
            }
            catch (System.Exception e)
            {
                Raygun.SendHandledException(e);
            }
        }
    }
}
