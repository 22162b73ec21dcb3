/*
 * Base activity that shows the options menu as a popup anchored to a view, on both click and long
 * click. Subclasses get the lazily created listeners, attach them to their menu button and fill
 * the menu by overriding PrepareOptionsMenu. Chosen items are routed into the standard
 * OnOptionsItemSelected. The activity also keeps the view passed to SetContentView(View), clears
 * it on destroy, and relaunches the app if inflating a layout by resource ID throws.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelvaFen.Helpers;

namespace WelvaFen.UI
{
    /// <summary>
    /// This activity implements the Options-menu initializations.
    /// The content-view of this activity is supposed to contains
    /// an ImageView whose ID is "optionsMenuOperationImageView".
    /// This imageView handles clicks and long clicks by showing the
    /// options-menu stored in "Menu".     
    /// </summary>
    public abstract class BaseActivity : Android.App.Activity, PopupMenu.IOnMenuItemClickListener, IMenuItemOnMenuItemClickListener
    {
        #region Members

        private static string TAG = "BaseActivity";
        private View.IOnClickListener mOptionsMenuClickListener;
        private View.IOnLongClickListener mOptionsMenuLongClickListener;
        /// <summary>
        /// Set only by the SetContentView(View) overload; the resource-ID overload leaves it
        /// unchanged, so it stays null for subclasses that inflate by ID.
        /// </summary>
        protected ViewGroup m_ContentView;

        #endregion Members

        #region Init & Life-Cycle-Methods & Destroy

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
            // Drops the reference so the destroyed activity's view tree is no longer held here.
            m_ContentView = null;
        }

        #endregion

        //post android-5 compatible
        #region optionsMenu long and short click 

        protected View.IOnClickListener getOptionsMenuClickListener()
        {
            // Created on first request and reused, so every call returns the same listener
            // instance.
            if (this.mOptionsMenuClickListener == null)
            {
                this.mOptionsMenuClickListener = new MyOptionsMenuClickListener(this);
            }
            return this.mOptionsMenuClickListener;
        }

        /// <summary>
        /// Hook for subclasses to add menu items; if nothing is added, no popup is shown.
        /// </summary>
        protected virtual void PrepareOptionsMenu(IMenu menu) { }

        protected View.IOnLongClickListener getOptionsMenuLongClickListener()
        {
            if (this.mOptionsMenuLongClickListener == null)
            {
                this.mOptionsMenuLongClickListener = new MyOptionsMenuLongClickListener(this);
            }
            return this.mOptionsMenuLongClickListener;
        }
        #endregion

        /// <summary>
        /// Derives from Java.Lang.Object so it can be handed to Android as a listener; it only
        /// forwards the click to the activity.
        /// </summary>
        private class MyOptionsMenuClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private BaseActivity m_BaseActivity;

            public MyOptionsMenuClickListener(BaseActivity baseActivity)
            {
                this.m_BaseActivity = baseActivity;
            }

            public void OnClick(View v)
            {
                m_BaseActivity.OptionsMenuClickListener(v);
            }
        }

        private class MyOptionsMenuLongClickListener : Java.Lang.Object, View.IOnLongClickListener
        {
            private BaseActivity m_BaseActivity;

            public MyOptionsMenuLongClickListener(BaseActivity baseActivity)
            {
                this.m_BaseActivity = baseActivity;
            }

            public bool OnLongClick(View v)
            {
                // Returning true marks the long click as consumed, so Android does not also
                // deliver a normal click afterwards.
                m_BaseActivity.OptionsMenuClickListenerInternal(v);
                return true;
            }
        }

        protected void OptionsMenuClickListener(View v)
        {
            OptionsMenuClickListenerInternal(v);
        }

        private void OptionsMenuClickListenerInternal(View v)
        {
            try
            {
                // When the layout has the small menu button, the popup is anchored to it whichever
                // view was actually clicked.
                var otherView = FindViewById<View>(WelvaFen.Resource.Id.optionsMenuOperationImageView_Small);
                if (otherView != null)
                {
                    v = otherView;
                }

                PopupMenu popup = new PopupMenu(this, v);
                var menu = popup.Menu;
                PrepareOptionsMenu(menu);
                // An empty menu shows nothing. Show is posted to the anchor view with a 100 ms
                // delay instead of being called directly.
                if (menu.Size() > 0)
                {
                    v.PostDelayed(() => { popup.Show(); }, 100);
                }
            }
            catch (System.Exception)
            {
                // Any failure while building or showing the popup falls back to the platform
                // options menu.
                OpenOptionsMenu();
            }
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            // Menu item clicks delivered to this listener are handled by OnOptionsItemSelected, so
            // subclasses handle them in one place.
            return OnOptionsItemSelected(item);
        }

        public override void SetContentView(View view)
        {
            base.SetContentView(view);
            // The cast throws if the view is not a ViewGroup, after the base call has already set
            // that view as the content.
            m_ContentView = (ViewGroup)view;
        }

        /// <summary>
        /// Declared without override, so calls made through an Activity-typed reference reach the
        /// base method and skip this recovery.
        /// </summary>
        public void SetContentView(int layoutResID)
        {
            try
            {
                base.SetContentView(layoutResID);
            }
            catch (System.Exception)
            {
                //sometimes when the app is closing, it throws an exception here: "Java class resolution failed for field"
                var context = BaseContext;
                // Recovery relaunches the app's launcher activity with ClearTop, then ends the
                // current process with Exit(0).
                Intent intent = PackageManager.GetLaunchIntentForPackage(context.PackageName);
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                global::System.Environment.Exit(0);
            }
        }
    }
}
