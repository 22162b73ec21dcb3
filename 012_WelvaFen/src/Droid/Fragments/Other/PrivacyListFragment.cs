/*
 * Shows a list of the user's contacts who are on WelvaFen, under a who-can-see title.
 * StartFragment creates the fragment with the main activity, and that constructor filters the
 * contacts. It then adds the fragment over the activity's content under a back-stack name equal to
 * its Java class name. OnCreate and OnCreateView rebuild the list only when it is null, then give
 * it to PrivacyListAdapter. The fragment leaves the screen in two ways: when paused, by popping
 * that back-stack entry, or when the back arrow's rotation ends, by removing itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views.Animations;
using Android.Views;
using Android.Widget;
using Android.Content;
using WelvaFen.Adapters.Other;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.MyProfile;
using WelvaFen.UI;

namespace WelvaFen.Fragments.Other
{
    class PrivacyListFragment :  Android.App.Fragment
    {
        private const string TAG = "PrivacyListFragment";
        private ListView m_Privacy_listView;
        private LayoutInflater m_LayoutInflater;
        private ImageView m_BackImageView;
        private MainActivity m_MainActivity;
        /// <summary>
        /// Starts as an empty list. The rebuilding in OnCreate and OnCreateView runs only when it
        /// is null, so an empty list is kept and shown as empty.
        /// </summary>
        public List<Contact> m_ContactsList = new List<Contact>();
        /// <summary>
        /// Leaves m_MainActivity null and the contact list empty.
        /// </summary>
        public PrivacyListFragment()
        {            
        }
        public PrivacyListFragment(MainActivity mainActivity)
        {
            m_MainActivity = (MainActivity)mainActivity;
            List<Contact> contacts = ContactsLogics.GetInstance().GetAllContacts(mainActivity);
            // Keeps only contacts flagged as on WelvaFen, then one contact per normalized phone
            // number, so a person saved twice shows once. Example: three entries for one number
            // plus one non-WelvaFen entry give a single row.
            m_ContactsList = contacts.Where(s => s.IsInWelvaFen).DistinctBy(s => s.NormalizedPhoneNum).ToList();
            string myNormalizedPhoneNum = MyProfileLogics.GetMyProfileProperties().MyPhoneNumber;
            // Removes each entry that matches the user's own number from the profile, so the user
            // is not listed among their own contacts.
            var myContact = m_ContactsList.FindWelvaFenContactByNormalizedPhone(myNormalizedPhoneNum);
            foreach (Contact item in myContact)
                m_ContactsList.Remove(item);
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Same filtering as the constructor, using m_MainActivity as the context. A null or
            // empty contact set leaves the list null.
            if (m_ContactsList == null)
            {
                List<Contact> contacts = ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);
                if (!contacts.IsNullOrEmpty())
                {
                    m_ContactsList = contacts.Where(s => s.IsInWelvaFen).DistinctBy(s => s.NormalizedPhoneNum).ToList();
                    string myNormalizedPhoneNum = MyProfileLogics.GetMyProfileProperties().MyPhoneNumber;
                    var myContact = m_ContactsList.FindWelvaFenContactByNormalizedPhone(myNormalizedPhoneNum);
                    foreach (Contact item in myContact)
                        m_ContactsList.Remove(item);
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            m_LayoutInflater = inflater;
            View view = inflater.Inflate(Resource.Layout.fragment_privacy_list, container, false);
            // ***** Setup Left Bar *****
            m_BackImageView = view.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            if (m_BackImageView != null)
                m_BackImageView.Click += back_Click;

            var contactsTitleTextView = view.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
            contactsTitleTextView.Text = Resources.GetString(Resource.String.who_can_see_welvafen);
            contactsTitleTextView.Visibility = ViewStates.Visible;
            // ****************************
            view.FindViewById<LinearLayout>(Resource.Id.rlWholePage).Click += this.rlWholePage_Click;
            // The list is looked up by the platform list id, not an app id.
            m_Privacy_listView = view.FindViewById<ListView>(Android.Resource.Id.List);

            if (m_ContactsList == null)
            {
                List<Contact> contacts = ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);
                if (!contacts.IsNullOrEmpty())
                {
                    m_ContactsList = contacts.Where(s => s.IsInWelvaFen).DistinctBy(s => s.NormalizedPhoneNum).ToList();
                    string myNormalizedPhoneNum = MyProfileLogics.GetMyProfileProperties().MyPhoneNumber;
                    var myContact = m_ContactsList.FindWelvaFenContactByNormalizedPhone(myNormalizedPhoneNum);
                    foreach (Contact item in myContact)
                        m_ContactsList.Remove(item);
                }
            }

            // The adapter receives the fragment itself along with the activity and the inflater
            // kept from this call.
            PrivacyListAdapter privacyListAdapter = new PrivacyListAdapter(m_MainActivity, this, m_LayoutInflater, m_ContactsList);
            m_Privacy_listView.Adapter = privacyListAdapter;

            Analytics.Analytics_Fragments_Base.Track_Page(Analytics.AnalyticsWindowType.WHO_CAN_SEE_WELVAFEN);

            return view;
        }
        public override void OnPause()
        {
            base.OnPause();

            // *** Stop this fragment ****            
            m_MainActivity.FragmentManager.PopBackStack(this.Class.Name, PopBackStackFlags.Inclusive);
            // ***************************
        }
        /// <summary>
        /// Records the navigation under SETTINGS, then adds the fragment on top of the activity's
        /// content view. Add keeps the previous screen underneath. The back-stack name is the class
        /// name, which is what OnPause pops. A failed commit is reported to Raygun instead of being
        /// thrown.
        /// </summary>
        public static void StartFragment(MainActivity mainActivity)
        {
            Analytics.Analytics_Fragments_Navigation.Navigation(Analytics.AnalyticsWindowType.SETTINGS);
            var privacyListFragment = new PrivacyListFragment(mainActivity);
            try
            {
                Android.App.FragmentTransaction transaction = mainActivity.FragmentManager.BeginTransaction();
                transaction.Add(Android.Resource.Id.Content, privacyListFragment).AddToBackStack(privacyListFragment.Class.Name);
                transaction.Commit();
            }
            catch (Exception exc)
            {
            	Raygun.SendHandledException(exc);
            }
        }

        private void rlWholePage_Click(object sender, EventArgs e)
        {
        }

        protected void back_Click(object sender, EventArgs e)
        {
             // ***** Back button animation *****
            Logger.i(TAG, "back_Click Started");

            // Turns the back arrow from 180 to 360 degrees in 180 ms at constant speed. The
            // listener closes the fragment when the animation ends, so the rotation is seen first.
            ITimeInterpolator it = new LinearInterpolator();
            AnimatorSet animation = new AnimatorSet();
            animation.PlayTogether(
                ObjectAnimator.OfFloat(m_BackImageView, "rotation", 180f, 360f)
                );
            animation.SetDuration(180);
            animation.SetInterpolator(it);
            animation.AddListener(new AnimatorListener(this));
            animation.Start();
            // **********************************

            Logger.i(TAG, "back_Click Finished");
        }
        /// <summary>
        /// Removes only this fragment, without popping its back-stack entry; errors are sent to
        /// Raygun.
        /// </summary>
        public void CloseThisFragment()
        {
            try
            {
                FragmentTransaction ft = m_MainActivity.FragmentManager.BeginTransaction();
                ft.Remove(this);
                ft.Commit();
            }
            catch (Exception exc)
            {
            	Raygun.SendHandledException(exc);
            }
        }

        /// <summary>
        /// Bridges the Java animator callbacks to CloseThisFragment; it derives from
        /// Java.Lang.Object so Android can call it.
        /// </summary>
        private class AnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
        {
            private PrivacyListFragment m_PrivacyListFragment;
            public AnimatorListener(PrivacyListFragment privacyListFragment)
            {
                m_PrivacyListFragment = privacyListFragment;
            }
            public void OnAnimationStart(Animator animation)
            {
            }
            public void OnAnimationRepeat(Animator animation)
            {
            }
            public void OnAnimationEnd(Animator animation)
            {
                // ***** Close the fragment *****
                m_PrivacyListFragment.CloseThisFragment();
                // ******************************
            }
            public void OnAnimationCancel(Animator animation)
            {
            }
        }
    }
}
