/*
 * Pager adapter that serves fragments from a list filled from outside the class. It takes page
 * titles from BaseFragment's left title, upper-cased, and disables saved state so fragments are
 * rebuilt.
 */
using Android.Support.V13.App;
using Android.Support.V4.View;
using Android.App;
using Android.OS;
using System.Collections.Generic;
using WelvaFen.Fragments;

namespace WelvaFen
{
    class MainActivityViewPagerAdapter : FragmentStatePagerAdapter, ITitleProvider
    {
        /// <summary>
        /// Public and filled by callers; GetItem and Count read it directly, so the list must be
        /// populated before the pager asks for pages.
        /// </summary>
        public List<Fragment> m_FragmentsList = new List<Fragment>();
        private bool m_RTLNow;

        public MainActivityViewPagerAdapter(MainActivity mainActivity, FragmentManager fm)
            : base(fm)
        {
            m_RTLNow = false;
            ResourcesUtils.getLayoutDirection();

        }

        public override Fragment GetItem(int position)
        {
            // Positions index the list directly; a position past its end throws.
            return m_FragmentsList[position];
        }

        public override int Count
        {
            get { return m_FragmentsList.Count; }
        }

        public string GetTitle(int position)
        {
            Fragment currentFragment = GetItem(position);
            if (currentFragment is BaseFragment)
            {
                BaseFragment baseFragment = currentFragment as BaseFragment;
                // Fragments that are not a BaseFragment get an empty title.
                return baseFragment.GetLeftTitleText().ToUpper();
            }
            else
            {
                return "";
            }
        }

        public override IParcelable SaveState()
        {
            // null => not saving. in this way the viewpager will call onActivityCreated on every creation of one of its
            // fragments.
            return null;
        }
    }
}
