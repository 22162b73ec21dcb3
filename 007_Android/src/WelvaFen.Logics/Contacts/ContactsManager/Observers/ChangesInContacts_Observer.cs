using Android.Database;
using Android.Net;
using Android.OS;

namespace WelvaFen.Logics.Contacts
{
    class ChangesInContacts_Observer : ContentObserver
    {
        public ChangesInContacts_Observer()
            : base(null)
        {

        }

        public override void OnChange(bool selfChange)
        {
            OnChange(selfChange, null);
        }

        public override void OnChange(bool selfChange, Uri uri)
        {
            SharedPrefsManager.SaveBooleanPrefs("ischanges", true);
        }
    }
}
