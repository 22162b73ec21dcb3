using Android.Graphics;

using WelvaFen.Helpers;
using WelvaFen.Resources;

namespace WelvaFen.Logics.Contacts
{
    public enum ContactCrunchStatus
    {
        Normal,
        Crunched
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
        ActiveCrunch
    }
}
