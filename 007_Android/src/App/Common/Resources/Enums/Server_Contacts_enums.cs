/*
 * Enums for a contact's crunch state, kinds of contact detail, and actions suggested for a
 * contact, plus alias names.
 */
using Android.Graphics;

using WelvaFen.Helpers;

namespace WelvaFen.Logics.Contacts
{
    public enum ContactCrunchStatus
    {
        Normal,
        Crunched,

        // the names the older callers use
        IsNotCrunched = Normal,
        NotCrunched = Normal,
        Uncrunched = Normal,
        NotCrunchedByOther = Normal,
        /// <summary>
        /// Aliases share their target's value, so IsCrunched equals Crunched and a switch cannot
        /// list both.
        /// </summary>
        IsCrunched = Crunched,
        On = Crunched,
        Have = Crunched,
        CrunchedByOtherCurrently = Crunched,
    }
    
    
    
    public enum DetailOfContactTypes{
        PhoneNum,
        Email
    }

    public enum ContactSuggestedAction{
        Call,
        WhatsApp,
        SMS,
        Crunch,
        ActiveCrunch,
        DontRespond,
        DontBother,

        // the names the older callers use
        Sms = SMS,
        Whatsapp = WhatsApp,
    }
}
