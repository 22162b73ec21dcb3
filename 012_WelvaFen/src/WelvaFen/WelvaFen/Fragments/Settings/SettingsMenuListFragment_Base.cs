/*
 * A shared base for settings menu screens that builds the page from the settings_menu_list layout,
 * hooks a SettingsMenuListAdapter to its ListView and fills it from the subclass's
 * CreateMenuItems. Subclasses call RefreshSettingsMenuItems whenever an item's state changes, and
 * that rebuilds the whole list. Tapping the back image plays a half-turn rotation, and the
 * fragment is removed in a transaction only when the nested listener sees the animation end. On
 * pause the fragment pops its back-stack entry, which is found by its class name.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using Android.Views.Animations;
using Android.Animation;
using WelvaFen.UI;

namespace WelvaFen.Fragments.Settings
{
	/// <summary>
	/// Subclasses supply only CreateMenuItems and may extend OnCreateView to adjust the title area
	/// after calling the base.
	/// </summary>
	public abstract class SettingsMenuListFragment_Base : Fragment
	{
		/* ----- Fields ----- */

		private const String TAG = "SettingsMenuListFragment_Base";

		/// <summary>
		/// Set by either constructor; it supplies the fragment manager and is the context passed to
		/// the adapter.
		/// </summary>
		protected MainActivity m_MainActivity;
		
		private ImageView m_BackImageView;
		
		private ListView m_SettingsMenuListView;
		protected SettingsMenuListAdapter m_SettingsMenuListAdapter;

		
		/* ----- Constructors ----- */
		
		public SettingsMenuListFragment_Base() // containing activity must implement iInterface
		{
			Logger.i(TAG, "C'tor 1 Started");
			
			// The parameterless constructor takes the activity from a static global and casts it,
			// so it throws if that global holds a different activity type.
			m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;
			
			Logger.i(TAG, "C'tor 1 Finished");
		}
		
		public SettingsMenuListFragment_Base(MainActivity mainActivity) // containing activity must implement iInterface
		{
			Logger.i(TAG, "C'tor 2 Started");
			
			m_MainActivity = mainActivity;
			
			Logger.i(TAG, "C'tor 2 Finished");
		}



		/* ----- Fragment overrides ----- */
		
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			
			View view = inflater.Inflate(Resource.Layout.settings_menu_list, container, false);
			
			m_BackImageView = view.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
			if(m_BackImageView != null)
			{
				// The back image is optional in the layout, and without it no back handler is
				// attached.
				m_BackImageView.Click += new EventHandler(back_Click);
			}

			m_SettingsMenuListView = view.FindViewById<ListView>(Android.Resource.Id.List);
			m_SettingsMenuListAdapter = new SettingsMenuListAdapter(m_MainActivity, inflater);
			// The adapter must exist before RefreshSettingsMenuItems runs, because that call
			// writes the items into it.
			m_SettingsMenuListView.Adapter = m_SettingsMenuListAdapter;
			
			RefreshSettingsMenuItems();

			LinearLayout wholePage = view.FindViewById<LinearLayout>(Resource.Id.rlWholePage);
			// Swallows clicks on empty parts of the page; see rlWholePage_Click.
			wholePage.Click += new EventHandler(rlWholePage_Click);

			return view;
		}

		public override void OnPause()
		{
			base.OnPause();

			// With Inclusive, the entry named by this class name is popped together with every
			// entry above it.
			m_MainActivity.FragmentManager.PopBackStack(this.Class.Name, PopBackStackFlags.Inclusive);
		}
		
		
		
		/* ----- methods ----- */

		protected void RefreshSettingsMenuItems()
		{
			// CreateMenuItems runs again on each refresh, so labels and the state captured by
			// click handlers are rebuilt from current values.
			List<SettingsMenuListItem> settingsMenuListItems = CreateMenuItems();

			m_SettingsMenuListAdapter.SetMenuItems(settingsMenuListItems);
			// NotifyDataSetChanged is what makes the ListView call GetView again for the new list.
			m_SettingsMenuListAdapter.NotifyDataSetChanged();
		}
		
		/// <summary>
		/// Called through RefreshSettingsMenuItems from inside OnCreateView, before the view is
		/// returned, so overrides cannot rely on anything a subclass sets up after the base
		/// OnCreateView.
		/// </summary>
		protected abstract List<SettingsMenuListItem> CreateMenuItems();



		/* ----- Event Handlers ----- */
		
		private void rlWholePage_Click(object sender, EventArgs e)
		{
			// do nothing, it is here to make clicking on an empty place on the page
			// to not do anything, if I don't do this when the user clicks on an empty
			// place in this page, because the page is invisible it will close current
			// page
		}

		protected void back_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "back_Click Started");

			var interpolator = new LinearInterpolator();
			AnimatorSet set = new AnimatorSet();
			// Rotates the back image from 180 to 360 degrees over 180 ms at constant speed; the
			// close happens in the listener, so the page stays visible for the whole turn.
			set.PlayTogether(
				ObjectAnimator.OfFloat(m_BackImageView, "rotation", 180.0f, 360.0f)
				);
			set.SetDuration((long)(180));
			set.SetInterpolator(interpolator);
			set.AddListener(new AnimatorListener(this));
			set.Start();

			m_MainActivity.FragmentManager.GetBackStackEntryAt(0);

			Logger.i(TAG, "back_Click Finished");
		}
		
		private class AnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
		{
			private SettingsMenuListFragment_Base m_SettingsMenuListFragment_Base;

			public AnimatorListener(SettingsMenuListFragment_Base settingsMenuListFragment_Base)
			{
				m_SettingsMenuListFragment_Base = settingsMenuListFragment_Base;
			}
			
			public void OnAnimationStart(Animator animation)
			{
				// We don't need this method
			}

			public void OnAnimationRepeat(Animator animation)
			{
				// We don't need this method
			}

			public void OnAnimationEnd(Animator animation)
			{
				// Runs once the rotation ends; on Android an Animator also calls this after a
				// cancel, so a cancelled rotation still closes the page.
				m_SettingsMenuListFragment_Base.CloseThisFragment();
			}

			public void OnAnimationCancel(Animator animation)
			{
				// We don't need this method
			}
		}
		
		protected void CloseThisFragment()
		{
			try
			{
				// Uses a fresh transaction that removes only this fragment; any exception from
				// building or committing it is caught here instead of escaping the animation
				// callback.
				FragmentTransaction ft = m_MainActivity.FragmentManager.BeginTransaction ();
				ft.Remove (this);
				ft.Commit ();
			}
			catch(Exception exc)
			{
				// The exception goes to the error-reporting service and the fragment stays in
				// place.
				Raygun.SendHandledException(exc);
			}
		}
	}
}
