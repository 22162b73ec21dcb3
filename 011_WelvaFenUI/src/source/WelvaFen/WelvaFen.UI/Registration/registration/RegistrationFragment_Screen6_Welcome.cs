/*
 * Ends registration by welcoming the user with friends who already use the app. OnCreate loads a
 * list of contact names from AndroidContacts before any view exists. OnCreateView then builds the
 * welcome sentence from that list according to how many names it holds. An empty list sends the
 * activity straight to the app. The lets-start button records analytics and also enters the app.
 */
using System;
using System.Collections.Generic;

using Android.Views;
using Android.Widget;

using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;

namespace WelvaFen.RegistrationFragments
{
    class RegistrationFragment_Screen6_Welcome : BaseRegistrationFragment
    {
        //----------
        // Constants
        //----------
        private const string TAG = "RegistrationFragment_Screen6_Welcome";

        //---------------------
        // Class Variables
        //---------------------
        List<string> friendsInWelvaFenNames;
        /// <summary>
        /// Kept from OnCreateView; ClearInternalObjects here does not use it.
        /// </summary>
        LayoutInflater _inflater;

        //----------
        // Lifecycle
        //----------
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Logger.i(TAG, "OnCreate Started");

            // Loaded in OnCreate so the list is ready before OnCreateView picks the welcome text
            // from its count.
            friendsInWelvaFenNames = AndroidContacts.GetUpToThreeWelvaFenContactNames(Activity);

            Logger.i(TAG, "OnCreate Finished");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);
            _inflater = inflater;
            Analytics_Registration.TrackScreenComplete();
            View rootView = inflater.Inflate(Resource.Layout.registration_activity_screen6_welcome, container, false);

            //
            // Set the buttons
            //
            Button takeMeToAppButton = rootView.FindViewById<Button>(Resource.Id.letsStartButton);
            takeMeToAppButton.Click += letsStartButton_Click;

            //
            // Set the welcome text
            //
            TextView joinedWelvaFenNames = rootView.FindViewById<TextView>(Resource.Id.joinedWelvaFen);
            // The count selects the wording. Example: ["Ann", "Bo"] gives "Ann, Bo" followed by
            // the two-or-three resource string, and a single name is followed by a space and the
            // one-name string.
            int size = friendsInWelvaFenNames.Count;
            switch (size)
            {
                // With no names there is no one to mention, so the activity is told to go to the
                // app. The view is still inflated and returned afterwards.
                case 0:
                    ((RegistrationActivity)this.Activity).GoToApp();
                    break;
                case 1:
                    joinedWelvaFenNames.Text = friendsInWelvaFenNames[0].ToString() + " " + this.Activity.Resources.GetString(Resource.String.joinedWelvaFen1);
                    break;
                case 2:
                    joinedWelvaFenNames.Text = friendsInWelvaFenNames[0].ToString() + ", " + friendsInWelvaFenNames[1].ToString() + this.Activity.Resources.GetString(Resource.String.joinedWelvaFen2or3);
                    break;
                case 3:
                    joinedWelvaFenNames.Text = friendsInWelvaFenNames[0].ToString() + ", " + friendsInWelvaFenNames[1].ToString() + ", " + friendsInWelvaFenNames[2].ToString() + " " + this.Activity.Resources.GetString(Resource.String.joinedWelvaFen2or3);
                    break;
                default:
                    // For more than three names only the first three are shown, followed by the
                    // "many" resource string.
                    joinedWelvaFenNames.Text = friendsInWelvaFenNames[0].ToString() + ", " + friendsInWelvaFenNames[1].ToString() + ", " + friendsInWelvaFenNames[2].ToString() + " " + this.Activity.Resources.GetString(Resource.String.joinedWelvaFenMany);
                    break;
            }

            Logger.i(TAG, "OnCreateView Finished");
            return rootView;
        }

        public override void ClearInternalObjects()
        {
            Logger.i(TAG, "ClearInternalObjects Started");

            Logger.i(TAG, "ClearInternalObjects Finished");
        }

        private void letsStartButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "letsStartButton_Click Started");

            // Analytics is recorded before the activity leaves registration for the app.
            Analytics_Registration.TakeMeIn();
            ((RegistrationActivity)this.Activity).GoToApp();

            Logger.i(TAG, "letsStartButton_Click Finished");
        }
    }
}
