/*
 * Records a contact-details navigation event, builds a details fragment for the given contact and
 * registers it with the activity as the current details fragment. It then adds that fragment over
 * the activity's content view in a back-stacked transaction. An exception from the transaction is
 * sent to Raygun in the background when a client exists, and is otherwise dropped.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using WelvaFen.Analytics;
using Mindscape.Raygun4Net;

namespace WelvaFen
{
    public static class ContactDetailsManager
    {
        public static void ShowContactDetails(Contact contact, MainActivity activity, BaseAdapter adapter)
        {
            WelvaFen.Analytics.Analytics_Fragments_Navigation.Navigation(AnalyticsWindowType.CONTACT_DETAILS);
            ContactDetailsFragment contactFragment = new ContactDetailsFragment(activity, contact, adapter);
            // Registration happens before the transaction, so the activity keeps this fragment as
            // its current details fragment even if the commit below throws.
            activity.SetCurrentDetailsFragment(contactFragment);
            try
            {
                FragmentTransaction transaction = activity.FragmentManager.BeginTransaction();
                // added to the backstack to make the backbutton get to the last fragment
                transaction.Add(Android.Resource.Id.Content, contactFragment).AddToBackStack(contactFragment.Class.Name);
                transaction.Commit();
            }
            catch (System.Exception exc)
            {
                // With no Raygun client configured, a failed transaction ends silently.
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(exc, Global.Resources.DefaultRayGunArguments);
                }
            }
        }
    }
}
