/*
 * Abstract base for contact-detail fragments: subclasses load and conditionally reload details,
 * and must set m_MainActivity and m_BackImageView before back_Click runs. back_Click closes the
 * fragment at once when accessibility is enabled; otherwise it spins the back icon and closes when
 * the nested listener sees the animation end. CloseThisFragment resets the activity's back-press
 * state, then removes the fragment in a transaction.
 */
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using WelvaFen.UI;
using WelvaFen.Logics.UserAccount;
using WelvaFen.UI.UIComponents;


namespace WelvaFen {
	
public abstract class BaseContactDetailsFragment : Fragment
{
	private const string TAG = "BaseContactDetailsFragment";

	protected MainActivity m_MainActivity;
	protected ImageView m_BackImageView;

	public abstract void LoadDetails();
	public abstract void ReloadDetails_IfRelevant(List<ContactFullStateModel> fullStatesList);

	protected void back_Click(object sender, EventArgs e)
	{
		Logger.i(TAG, "back_Click Started");

		IAccessibilityManager accessibilityManager = AccessibilityManagerProvider.GetInstance();
		
		// With accessibility on, the animation is skipped so the fragment closes immediately.
		if (accessibilityManager.IsEnabled(Application.Context) == true)
		{
			CloseThisFragment();
		}
		else
		{
			IInterpolator interpolator = new Android.Views.Animations.LinearInterpolator();
			AnimatorSet animation = new AnimatorSet();
			// A linear half turn from 180 to 360 degrees over 180 ms.
			animation.PlayTogether(ObjectAnimator.OfFloat(m_BackImageView, "rotation", 180, 360));
			animation.SetDuration(180);
			animation.SetInterpolator(interpolator);
			animation.AddListener(new AnimatorListener(this));
			animation.Start();

			FragmentManager.GetBackStackEntryAt(0);
		}

		Logger.i(TAG, "back_Click Finished");
	}

	class AnimatorListener : Java.Lang.Object, Android.Animation.Animator.IAnimatorListener
	{
		private BaseContactDetailsFragment m_BaseContactDetailsFragment;

		public AnimatorListener(BaseContactDetailsFragment baseContactDetailsFragment)
		{
			m_BaseContactDetailsFragment = baseContactDetailsFragment;
		}

		public void OnAnimationCancel(Animator animation)
		{
		}

		public void OnAnimationEnd(Animator animation)
		{
			// The fragment is removed only here, once the spin has ended.
			m_BaseContactDetailsFragment.CloseThisFragment();
		}

		public void OnAnimationRepeat(Animator animation)
		{
		}

		public void OnAnimationStart(Animator animation)
		{
		}
	}

	public void CloseThisFragment()
	{
		Logger.i(TAG, "CloseThisFragment Started");

		try
		{
			m_MainActivity.ResetPressDeviceBackCloseTheActivity();
			FragmentTransaction transaction = m_MainActivity.FragmentManager.BeginTransaction();
			transaction.Remove(this);
			transaction.Commit();
		}
		catch (System.Exception ex)
		{
			// Failures are logged and reported but not rethrown, so the fragment can remain on
			// screen.
			Logger.i(TAG, "CloseThisFragment Failed ");
			Raygun.SendHandledException(ex);
		}

		Logger.i(TAG, "CloseThisFragment Finished");
	}
}
}
