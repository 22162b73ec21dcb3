using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;

namespace WelvaFen.Logics.Contacts
{
    [Service]
    public class ChangesInContacts_Observer_Service : Service
    {
        ChangesInContacts_Observer observer;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            observer = new ChangesInContacts_Observer();
            ContentResolver.RegisterContentObserver(ContactsContract.Contacts.ContentUri, true, observer);
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            ContentResolver.UnregisterContentObserver(observer);
        }

        public override IBinder OnBind(Intent intent)
        {
            return null;

        }
    }
}
