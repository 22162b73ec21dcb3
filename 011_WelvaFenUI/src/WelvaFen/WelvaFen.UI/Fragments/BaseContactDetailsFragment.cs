/*
 * Base class for Android fragments that show contact details: subclasses supply LoadDetails, and
 * the shared back handler spins the back image, then removes the fragment. back_Click starts an
 * AnimatorSet whose AnimatorListener calls CloseThisFragment when the animation ends, so removal
 * waits for the rotation to finish. CloseThisFragment commits a remove transaction through
 * m_MainActivity's FragmentManager and reports any failure to Raygun.
 */
using System;

using System.Collections.Generic;

using Android.OS;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Locations;
using Android.Content;
using Android.Gms.Plus;
using Android.Animation;

using Android.Gms.Common;
using Android.Gms.Common.Apis;

using Mindscape.Raygun4Net;


using WelvaFen.Analytics;
using WelvaFen.Logics;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using WelvaFen.Resource;

using Android.Widget;



namespace WelvaFen
{
    public abstract class BaseContactDetailsFragment : Android.App.Fragment
    {
        private const string TAG = "BaseContactDetailsFragment";

        protected MainActivity m_MainActivity;

        /// <summary>
        /// Target of the back animation, passed straight to ObjectAnimator.OfFloat in back_Click.
        /// </summary>
        protected ImageView m_BackImageView;

        public abstract void LoadDetails();

        protected void back_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "back_Click Started");
            // Setup animator for the back image
            LinearInterpolator interpolator = new Android.Views.Animations.LinearInterpolator();

            AnimatorSet animSetXY = new AnimatorSet();
            List<Animator> animationList = new List<Animator>();

            // ANIMATE
            ObjectAnimator animBack = ObjectAnimator.OfFloat(m_BackImageView, "rotation", 180.0f, 360.0f);
            // The rotation runs from 180 to 360 degrees, a half turn.
            animationList.Add(animBack);

            animSetXY.PlayTogether(animationList);
            // The whole half turn takes 180 milliseconds.
            animSetXY.SetDuration(180);
            animSetXY.SetInterpolator(interpolator);
            // Start returns at once, so the fragment is closed from the listener's end callback
            // rather than after Start.
            animSetXY.AddListener(new AnimatorListener(this));
            animSetXY.Start();

            FragmentManager.GetBackStackEntryAt(0);

            Logger.i(TAG, "back_Click Finished");
        }

        protected void CloseThisFragment()
        {
            try
            {
                // Any exception here, including a null m_MainActivity, is caught below rather than
                // thrown to the caller.
                FragmentTransaction transaction = m_MainActivity.FragmentManager.BeginTransaction();
                transaction.Remove(this);
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // With no current Raygun client, the exception is dropped silently.
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }
        }

        #region REGION Listeners

        /// <summary>
        /// Only OnAnimationEnd acts. The other callbacks are empty but required by the interface.
        /// </summary>
        class AnimatorListener : Java.Lang.Object, Android.Animation.Animator.IAnimatorListener
        {
            BaseContactDetailsFragment m_BaseContactDetailsFragment;

            public AnimatorListener(BaseContactDetailsFragment baseContactDetailsFragment)
            {
                m_BaseContactDetailsFragment = baseContactDetailsFragment;
            }

            public void OnAnimationStart(Animator animation)
            {
            }

            public void OnAnimationRepeat(Animator animation)
            {
            }

            public void OnAnimationEnd(Animator animation)
            {
                m_BaseContactDetailsFragment.CloseThisFragment();
            }

            public void OnAnimationCancel(Animator animation)
            {
            }

        }

        #endregion
    }
}
