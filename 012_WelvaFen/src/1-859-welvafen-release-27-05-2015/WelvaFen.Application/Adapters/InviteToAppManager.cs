/*
 * Opens the two invite screens and prepares contact data for the next step.
 * ShowInviteToAppFragment queues a background job that filters and sorts the contacts and fills in
 * missing phone numbers, while it pushes the invite fragment at once. The job's list is dropped
 * when the job ends, so only the effects of the calls it makes remain.
 * ShowInviteContactsListToAppFragment pushes the contacts-list invite screen on top of the invite
 * fragment it is given.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;

using WelvaFen.Analytics;
using WelvaFen.Fragments.Share;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.InviteFriends;
using WelvaFen.UI;

namespace WelvaFen
{
    public static class InviteToAppManager
    {
        public static void ShowInviteToAppFragment(MainActivity mainActivity)
        {
            Analytics_Fragments_Navigation.Navigation(AnalyticsWindowType.InviteToApp);

            // The contact work runs on a thread-pool thread, so the fragment is shown without
            // waiting for it.
            ThreadPool.QueueUserWorkItem(o =>
            {
                LoadFirstContactsForNextStage(mainActivity);
            });

            InviteToAppFragment inviteToAppFragment = new InviteToAppFragment(mainActivity);
            try
            {
                var transaction = mainActivity.FragmentManager.BeginTransaction();
                transaction.Add(Android.Resource.Id.Content, inviteToAppFragment).AddToBackStack(inviteToAppFragment.Class.Name);
                transaction.Commit();
            }
            catch (System.Exception e)
            {
                Raygun.SendHandledException(e);
            }
        }

        private static void LoadFirstContactsForNextStage(Context çontext)
        {
            // Only contacts whose IsInWelvaFen flag is false are kept.
            List<Contact> contatctsList = ContactsLogics.GetInstance().GetAllContacts(çontext).Where(s => s.IsInWelvaFen == false).ToList();

            ContactsSortType sortType = ContactsSortType.byScore;
            contatctsList = SortContactsLogics.SortContactsByType(çontext, sortType, contatctsList, 20);

            // IsNullOrEmpty also covers a null result from the sort.
            if (contatctsList.IsNullOrEmpty())
            {
                return;
            }

            // Walks at most the first 30 sorted contacts, and fewer if the list is shorter. For
            // example, 12 contacts give 12 passes.
            for (int i = 0; i < 30 && i < contatctsList.Count; i++)
            {
                // A number is fetched only when the contact has no normalized number yet, using
                // the contact's lookup key.
                if (string.IsNullOrEmpty(contatctsList[i].NormalizedPhoneNum))
                {
                    AndroidContacts.GetContactsPhoneNumberByLookupKey(çontext, contatctsList[i]);
                }
            }
        }


        public static void ShowInviteContactsListToAppFragment(MainActivity mainActivity, InviteToAppFragment inviteToAppFragment)
        {
            Analytics_Fragments_Navigation.Navigation(AnalyticsWindowType.InviteToApp);

            InviteContactsListToAppFragment inviteContactsListToAppFragment = new InviteContactsListToAppFragment(mainActivity, inviteToAppFragment);
            try
            {
                var transaction = mainActivity.FragmentManager.BeginTransaction();
                transaction.Add(Android.Resource.Id.Content, inviteContactsListToAppFragment).AddToBackStack(inviteContactsListToAppFragment.Class.Name);
                transaction.Commit();
            }
            catch (System.Exception e)
            {
                Raygun.SendHandledException(e);
            }
        }
    }
}
