/*
 * Represents a single contact-field update that arrives either as JSON or as Android Intent
 * extras, with the concrete kind chosen by a name string. Deserialize and Create both map the
 * names IsAvailable and IsInWelvaFen to their subclasses and return null for any other name.
 * Create also fills Value from the intent through LoadFromIntent. SaveToContactObject then copies
 * the update onto a Contact. The base version first fills NormalizedPhoneNum from PhoneNumber, but
 * only when the contact has none yet.
 */
using Android.Content;
using WelvaFen.Helpers;
using System;
using System.Linq;


namespace WelvaFen.Logics.Contacts
{
    public abstract class ContactUpdatedDetails_Base
    {
        public const string IsAvailable = "IsAvailable";
        public const string IsInWelvaFen = "IsInWelvaFen";

        public string PhoneNumber { get; set; }

        public virtual void SaveToContactObject(Contact contact)
        {
            if (contact.NormalizedPhoneNum == null)
            {
                contact.NormalizedPhoneNum = PhoneNumber;
            }
        }

        /// <summary>
        /// parsedObject is read as the JSON of the subclass that objectName selects.
        /// </summary>
        public static ContactUpdatedDetails_Base Deserialize(string parsedObject, string objectName)
        { 
            switch (objectName)
            {
                case IsAvailable:
                    return JsonConverter.DeserializeObject<ContactUpdatedDetails_IsAvailable>(parsedObject);
                case IsInWelvaFen:
                    return JsonConverter.DeserializeObject<ContactUpdatedDetails_IsInWelvaFen>(parsedObject);
                default:
                    return null;
            }
        }

        public abstract void LoadFromIntent(Intent intent, params string[] fieldName);

        /// <summary>
        /// intentFields are the extra names that LoadFromIntent reads, and each subclass decides
        /// how many it uses.
        /// </summary>
        public static ContactUpdatedDetails_Base Create(Intent intent, string objectName, params string[] intentFields)
        {
            ContactUpdatedDetails_Base result;
            switch (objectName)
            {
                case IsAvailable:
                    result = new ContactUpdatedDetails_IsAvailable() { Value = false };
                    break;
                case IsInWelvaFen:
                    result = new ContactUpdatedDetails_IsInWelvaFen();
                    break;
                default:
                    return null;
            }

            result.LoadFromIntent(intent, intentFields);
            return result;
        }
    }

    /// <summary>
    /// Adds the typed payload that each concrete update carries.
    /// </summary>
    public abstract class ContactUpdatedDetails_Base<T> : ContactUpdatedDetails_Base
    {
        public T Value { get; set; }
    }

    public class ContactUpdatedDetails_IsAvailable : ContactUpdatedDetails_Base<bool>
    {
        public override void SaveToContactObject(Contact contact)
        {
            base.SaveToContactObject(contact);
            // true maps to CrunchedByOtherCurrently and false maps to NotCrunchedByOther.
            contact.CrunchedState = Value ? ContactCrunchStatus.CrunchedByOtherCurrently : ContactCrunchStatus.NotCrunchedByOther;
        }

        public override void LoadFromIntent(Intent intent, params string[] fieldNames)
        {
            // Only the first field name is used, and a missing extra reads as false.
            Value = intent.GetBooleanExtra(fieldNames.FirstOrDefault(), false);
        }
    }

    public class ContactUpdatedDetails_IsInWelvaFen : ContactUpdatedDetails_Base<UserAddedUpdate>
    {
        public override void SaveToContactObject(Contact contact)
        {
            base.SaveToContactObject(contact);
            // Value must already be set. LoadFromIntent leaves it null when it receives no field
            // names.
            contact.IsInWelvaFen = Value.IsInWelvaFen;
            // A null device type leaves the contact's existing DeviceType unchanged.
            if (Value.DeviceType != null)
            {
                contact.DeviceType = Value.DeviceType;
            }
        }

        public override void LoadFromIntent(Intent intent, params string[] fieldNames)
        {
            if (fieldNames.IsNullOrEmpty())
            { 
                return;
            }

            // The first field name holds the membership flag, which defaults to false. The
            // optional second name holds the device type string.
            Value = new UserAddedUpdate() { IsInWelvaFen = intent.GetBooleanExtra(fieldNames.First(), false) };
            if (fieldNames.Count() > 1)
            {
                Value.DeviceType = intent.GetStringExtra(fieldNames[1]);
            }
        }
    }
}
