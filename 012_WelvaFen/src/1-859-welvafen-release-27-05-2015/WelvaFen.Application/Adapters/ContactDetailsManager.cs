/*
 * Opens a contact-details fragment on top of the activity's content and keeps a static reference
 * to the most recently created one. RealoadDetails_IfRelevant forwards contact state updates to
 * that fragment. Until ShowContactDetails has run once, the forwarding call does nothing.
 */
using System;
using System.Collections.Generic;

using Android.Widget;

using Java.Util;

using WelvaFen.Analytics;
using WelvaFen.Fragments;
using WelvaFen.Helpers;
using WelvaFen.Logics.Calendar;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.PhoneStates;
using WelvaFen.UI;

namespace WelvaFen
{
    public static class ContactDetailsManager
    {
        private const string TAG = "ContactDetailsManager";

        /// <summary>
        /// This field is replaced on every ShowContactDetails call and is not reset anywhere in
        /// this class.
        /// </summary>
        private static BaseContactDetailsFragment m_ContactDetailsFragment;

        public static void ShowContactDetails(Contact contact, MainActivity mainActivity, BaseAdapter adapter)
        {
            Logger.i(TAG, "ShowContactDetails Started");
            Analytics_Fragments_Navigation.Navigation(AnalyticsWindowType.ContactDetails);

            // The fragment is assigned before the try block, so the field still refers to it even
            // if the transaction below throws.
            m_ContactDetailsFragment = new ContactDetailsFragment(mainActivity, contact, adapter);
            try
            {
                var transaction = mainActivity.FragmentManager.BeginTransaction();
                // Add keeps the screen underneath in place. The back-stack entry, named after the
                // fragment's Java class, lets Back remove the fragment again.
                transaction.Add(Android.Resource.Id.Content, m_ContactDetailsFragment).AddToBackStack(m_ContactDetailsFragment.Class.Name);
                transaction.Commit();
            }
            catch (Exception e)
            {
                // Failures are logged and reported rather than rethrown, so the caller carries on
                // as if the screen had opened.
                Logger.e(TAG, "ShowContactDetails Failed", e);
                Raygun.SendHandledException(e);
            }
            Logger.i(TAG, "ShowContactDetails Finished");
        }

        public static void RealoadDetails_IfRelevant(List<ContactFullStateModel> fullStatesList)
        {
            Logger.i(TAG, "RealoadDetails_IfRelevant Started");
            // The field is null until the first ShowContactDetails call.
            if (m_ContactDetailsFragment != null)
            {
                m_ContactDetailsFragment.ReloadDetails_IfRelevant(fullStatesList);
            }
            Logger.i(TAG, "RealoadDetails_IfRelevant Finished");
        }
    }
}
