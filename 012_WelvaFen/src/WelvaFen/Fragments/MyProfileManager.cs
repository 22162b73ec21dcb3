/*
 * Opens the profile screen. It records a navigation event, creates a MyProfileFragment and adds it
 * over the activity's content view in a transaction recorded on the back stack. A failing
 * transaction is logged and reported as a handled exception rather than rethrown.
 */
using System;
using Android.App;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.UI;

namespace WelvaFen
{
    class MyProfileManager
    {
        private const string TAG = "MyProfileManager";

        public static void StartFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "StartFragment Started");
            Analytics_Fragments_Navigation.Navigation(AnalyticsWindowType.MyProfile);
            MyProfileFragment myProfileFragment = new MyProfileFragment(mainActivity);
            try
            {
                FragmentTransaction fragmentTransaction = mainActivity.FragmentManager.BeginTransaction();
                // Add, unlike Replace, leaves the current screen underneath. The back-stack entry
                // is named by Class.Name, the same name that MyProfileFragment.OnPause pops
                // inclusively.
                fragmentTransaction.Add(Android.Resource.Id.Content, myProfileFragment).AddToBackStack(myProfileFragment.Class.Name);
                fragmentTransaction.Commit();
            }
            catch (Exception e)
            {
                Logger.e(TAG, "StartFragment Failed", e);
                Raygun.SendHandledException(e);
            }

            Logger.i(TAG, "StartFragment Finished");
        }
    }
}
