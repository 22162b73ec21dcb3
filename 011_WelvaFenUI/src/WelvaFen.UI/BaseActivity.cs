/*
 * Base activity that logs its lifecycle and builds a popup options menu on demand. A click or
 * long-click listener, created once per activity, calls back into the activity, which fills a
 * PopupMenu through the overridable PrepareOptionsMenu and shows it after a short delay. If
 * anything in that path throws, the standard options menu opens instead. Both SetContentView
 * overloads are wrapped: the View overload keeps the root as m_ContentView, and the layout-ID
 * overload relaunches the app if inflation fails.
 */
using System;
using WelvaFen.Helpers;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace WelvaFen
{
    public abstract class BaseActivity : Activity, PopupMenu.IOnMenuItemClickListener, IMenuItemOnMenuItemClickListener
    {
        const string TAG = "BaseActivity";
        /// <summary>
        /// Both listeners are created lazily by their getters and then reused, so every view wired
        /// through the getters shares one listener instance.
        /// </summary>
        View.IOnClickListener mOptionsMenuClickListener;
        View.IOnLongClickListener mOptionsMenuLongClickListener;
        protected ViewGroup m_ContentView;

        protected override void OnCreate(Bundle bundle)
        {
            Logger.i(TAG, "onCreate Was Called");
            base.OnCreate(bundle);
        }

        protected override void OnResume()
        {
            Logger.i(TAG, "onResume Was Called");
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Dropping the root reference after destroy keeps the field from holding the old view
            // tree.
            m_ContentView = null;
        }

        /// <summary>
        /// Returns the same cached listener on every call, so it can be assigned to many views
        /// without creating new objects.
        /// </summary>
        protected View.IOnClickListener getOptionsMenuClickListener()
        {
            if (mOptionsMenuClickListener == null)
            {
                mOptionsMenuClickListener = new MyOptionsMenuClickListener(this);
            }

            return mOptionsMenuClickListener;
        }

        /// <summary>
        /// Subclasses add their items here; if nothing is added the menu stays empty and no popup
        /// is shown.
        /// </summary>
        protected virtual void PrepareOptionsMenu(IMenu menu)
        {

        }

        protected View.IOnLongClickListener getOptionsMenuLongClickListener()
        {
            if (mOptionsMenuLongClickListener == null)
            {
                mOptionsMenuLongClickListener = new MyOptionsMenuLongClickListener(this);
            }

            return mOptionsMenuLongClickListener;
        }

        /// <summary>
        /// Entry point for the click listener, which can only reach this protected method; the
        /// long-click listener calls the private internal method directly.
        /// </summary>
        protected void OptionsMenuClickListener(View v)
        {
            OptionsMenuClickListenerInternal(v);
        }

        private void OptionsMenuClickListenerInternal(View v)
        {
            try
            {
                // When the current layout contains the small options icon, the popup is anchored
                // to that icon rather than to the view that was actually tapped.
                View smallIconOptionsMenuView = FindViewById(Resource.Id.optionsMenuOperationImageView_Small);
                if (smallIconOptionsMenuView != null)
                {
                    v = smallIconOptionsMenuView;
                }

                PopupMenu popup = new PopupMenu(this, v);
                IMenu menu = popup.Menu;

                PrepareOptionsMenu(menu);

                if (menu.Size() > 0)
                {
                    //delayed to avoid expanding while scrolling through the list
                    v.PostDelayed(() => { popup.Show(); }, 100);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or showing the popup falls back to the activity's own
                // options menu.
                OpenOptionsMenu();
            }
        }

        /// <summary>
        /// Menu item clicks are routed into OnOptionsItemSelected, so popup items share the
        /// options-menu handling.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            return OnOptionsItemSelected(item);
        }

        public override void SetContentView(View view)
        {
            base.SetContentView(view);

            // The cast requires the root view to be a ViewGroup; any other view type throws
            // InvalidCastException after the base call has already set it.
            m_ContentView = (ViewGroup)view;
        }

        /// <summary>
        /// Declared with new rather than override, so this wrapper only runs when the call is made
        /// through a BaseActivity-typed reference.
        /// </summary>
        public new void SetContentView(int layoutResID)
        {
            try
            {
                base.SetContentView(layoutResID);
            }
            catch (Exception ex)
            {
                // On inflation failure the app's launch intent is started with ClearTop and the
                // process then exits, which restarts the app from its entry activity.
                Intent i = PackageManager.GetLaunchIntentForPackage(BaseContext.PackageName);
                i.AddFlags(ActivityFlags.ClearTop);
                StartActivity(i);

                System.Environment.Exit(0);
            }
        }

        class MyOptionsMenuClickListener : Java.Lang.Object, View.IOnClickListener
        {
            BaseActivity m_BaseActivity;

            public MyOptionsMenuClickListener(BaseActivity baseActivity)
            {
                m_BaseActivity = baseActivity;
            }

            public void OnClick(View v)
            {
                m_BaseActivity.OptionsMenuClickListener(v);
            }
        }

        class MyOptionsMenuLongClickListener : Java.Lang.Object, View.IOnLongClickListener
        {
            BaseActivity m_BaseActivity;

            public MyOptionsMenuLongClickListener(BaseActivity baseActivity)
            {
                m_BaseActivity = baseActivity;
            }

            public bool OnLongClick(View v)
            {
                // Returning true marks the long click as consumed.
                m_BaseActivity.OptionsMenuClickListenerInternal(v);
                return true;
            }
        }
    }
}
