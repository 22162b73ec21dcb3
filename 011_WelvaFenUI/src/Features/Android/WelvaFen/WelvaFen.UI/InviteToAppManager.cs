/*
 * Opens the two invite screens on top of the main activity's content, each with a back-stack
 * entry. ShowInviteToAppFragment records analytics, starts a background pass that resolves phone
 * numbers for contacts not in WelvaFen, and adds the first fragment.
 * ShowInviteContactsListToAppFragment shows a loading dialog kept in a static field, then builds
 * the list fragment off the UI thread when called from it; that fragment receives the dialog.
 * Exceptions from a fragment transaction are sent to Raygun only when a client exists, and are
 * otherwise dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Provider;
using WelvaFen.Helpers;
using Android.Graphics;

using System.Threading;
using WelvaFen.Analytics;
using WelvaFen.Fragments.Share;
using Mindscape.Raygun4Net;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics;
namespace WelvaFen
{
    public static class InviteToAppManager
    {
        /// <summary>
        /// Shared across calls; each ShowInviteContactsListToAppFragment call replaces it with a
        /// new dialog.
        /// </summary>
        public static ProgressDialog m_ProgressDialog;

        public static void ShowInviteToAppFragment(MainActivity mainActivity)
        {
            Analytics_Fragments_Navigation.Navigation(AnalyticsWindowType.Invite_To_App);

            // The warm-up is not awaited and runs alongside the fragment transaction below.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                LoadFirstContactsForNextStage(mainActivity);
            });

            InviteToAppFragment InviteToApp_fragment = new InviteToAppFragment(mainActivity);

            try
            {
                FragmentTransaction transaction = mainActivity.FragmentManager.BeginTransaction();
                // Add rather than Replace puts the fragment over the activity's root content view.
                // The back-stack entry lets Back remove it.
                transaction.Add(Android.Resource.Id.Content, InviteToApp_fragment)
                    .AddToBackStack(InviteToApp_fragment.Class.Name);
                transaction.Commit();
            }
            catch (Exception e)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(e, Global.Resources.DefaultRayGunArguments);
                }
            }
        }

        /// <summary>
        /// Keeps only contacts not in WelvaFen and sorts them by name, passing 20 as the third
        /// argument. It then asks AndroidContacts to resolve, by lookup key, the phone numbers that
        /// the first 30 are missing.
        /// </summary>
        static void LoadFirstContactsForNextStage(Context çontext)
        {
            List<Contact> AllContactsList = ContactsLogics.GetInstance().GetAllContacts(çontext);
            List<Contact> notWelvaFenContacts = AllContactsList.Where(s => s.IsInWelvaFen == false).ToList();
            ContactsSortType sortByName = ContactsSortType.SortByName;
            notWelvaFenContacts = SortContactsLogics.SortContactsByType(sortByName, notWelvaFenContacts, 20);
            if (notWelvaFenContacts.IsNullOrEmpty())
            {
                return;
            }

            for (int i = 0; i < 30 && i < notWelvaFenContacts.Count; i++)
            {
                if (String.IsNullOrEmpty(notWelvaFenContacts[i].NormalizedPhoneNum))
                {
                    AndroidContacts.GetContactsPhoneNumberByLookupKey(çontext, notWelvaFenContacts[i]);
                }
            }
        }

        public static void ShowInviteContactsListToAppFragment(MainActivity mainActivity, InviteToAppFragment inviteToAppFragment)
        {
            Analytics_Fragments_Navigation.Navigation(AnalyticsWindowType.Invite_To_App);

            m_ProgressDialog = new ProgressDialog(mainActivity);
            m_ProgressDialog.SetMessage(mainActivity.GetString(Resource.String.invitation_page_loading));
            m_ProgressDialog.Show();

            // When called on the UI thread, the fragment is built and committed on a pool thread
            // so the dialog can appear first. From any other thread it runs inline.
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    StartInviteContactsListToAppFragment(mainActivity, m_ProgressDialog, inviteToAppFragment);
                });
            }
            else
            {
                StartInviteContactsListToAppFragment(mainActivity, m_ProgressDialog, inviteToAppFragment);
            }
        }

        static void StartInviteContactsListToAppFragment(MainActivity mainActivity, ProgressDialog progress_Dialog, InviteToAppFragment inviteToAppFragment)
        {

            // The fragment is given the static m_ProgressDialog, the one shown by the caller.
            InviteContactsListToAppFragment fragment = new InviteContactsListToAppFragment(mainActivity, m_ProgressDialog, inviteToAppFragment);

            try
            {
                FragmentTransaction transaction = mainActivity.FragmentManager.BeginTransaction();
                transaction.Add(Android.Resource.Id.Content, fragment)
                    .AddToBackStack(fragment.Class.Name);
                transaction.Commit();
            }
            catch (Exception e)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(e, Global.Resources.DefaultRayGunArguments);
                }
            }
        }

    }
}
