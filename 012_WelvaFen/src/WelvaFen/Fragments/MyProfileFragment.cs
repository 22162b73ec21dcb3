/*
 * Shows the user's own profile screen: a profile row with avatar, name, availability, battery and
 * ringer icons and written status, plus a list of crunches loaded in the background. OnCreateView
 * inflates the layout, looks up and presets the views, and sets isFinishedCreate. It then starts
 * LoadCrunchesAsync on a thread-pool thread, fills the row through LoadDetails and registers a
 * profile-updated callback. OnPause unregisters that callback and pops this fragment off the back
 * stack. Profile updates reach LoadDetails through MyProfileUpdatedCallbackImpl and the UI thread,
 * and selecting a restore path from the backup/restore dialog reloads the crunch list.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using GlobalUI.Resources;
using WelvaFen.Analytics;
using WelvaFen.Fragments;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.MyProfile;
using WelvaFen.UI;

namespace WelvaFen
{
    class MyProfileFragment : BaseContactDetailsFragment
    {
        /// <summary>
        /// The same instance is registered in OnCreateView and removed in OnPause, so it is kept in
        /// a field.
        /// </summary>
        private MyProfileUpdatedCallbackImpl m_MyProfileUpdatedCallbackImpl;
        private const string TAG = "MyProfileFragment";
        /// <summary>
        /// Guards LoadDetails. The flag stays false until OnCreateView has looked up every view
        /// that LoadDetails writes to, so an earlier call returns without touching null fields.
        /// </summary>
        private bool isFinishedCreate = false;


        LinearLayout m_ContactRowBigLinearLayout = null;
        ImageView m_ContactColorStateImageView = null;

        ImageView m_ChargingOrBatteryLowImageView = null;
        ImageView m_MuteOrVibrateImageView = null;
        ImageView m_AirplaneOrNoConnectivyImageView = null;

        View m_InCallAnimationBackgroundView = null;
        RelativeLayout m_ContactRowInCallRelativeLayout = null;
        
        TextView m_MyTextStatusTextView = null;
        TextView m_FirstLetterTextView = null;

        TextView m_MyTextStatusUpdateTimeTextView = null;
        TextView m_MyTextStatusLengthTextView = null;
        
        TextView m_ICrunchedThemTextView = null;
        TextView m_ICrunchedThemNumberTextView = null;

        ImageView ivContactImage = null;
        ImageView contactImageBG = null;

        ListView m_ICrunchedThemListView = null;

        LayoutInflater m_LayoutInflater = null;
        private InputMethodManager keyboard;
        private TextView m_DisplayNameTextView;
        private MyProfileCrunchesAdapter m_CrunchedThemListAdapter;


        /// <summary>
        /// m_MainActivity is a base-class field. It has to be set here because OnCreateView, the
        /// click handlers and the background loader all read it.
        /// </summary>
        public MyProfileFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor Started");
            this.m_MainActivity = mainActivity;
            Logger.i(TAG, "C'tor Finished");
        }


        /// <summary>
        /// Holds the inflated root. InitActionBar and every lookup in OnCreateView search inside
        /// it, so it must be assigned before InitActionBar runs.
        /// </summary>
        private View m_View;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");
            base.OnCreateView(inflater, container, savedInstanceState);
            int rid = Resource.Layout.fragment_my_profile_material;
            m_View = inflater.Inflate(rid, container, false);
            Analytics_Fragments_Base.Track_Page(AnalyticsWindowType.MyProfile);
            this.m_LayoutInflater = inflater;

            InitActionBar();

            m_View.FindViewById<ViewGroup>(Resource.Id.whole_screen_linear_layout).Click += rlWholePage_Click;
            keyboard = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            m_ContactRowBigLinearLayout = m_View.FindViewById<LinearLayout>(Resource.Id.contactRowBigLinearLayout);

            m_DisplayNameTextView = m_View.FindViewById<TextView>(Resource.Id.contactDisplayName);
            m_DisplayNameTextView.Click += EditProfile;
            // The name always shows the localized "Me" string here. LoadDetails later changes only
            // its visibility, never its text.
            m_DisplayNameTextView.Text = this.m_MainActivity.GetString(Resource.String.Me);

            ivContactImage = m_View.FindViewById<ImageView>(Resource.Id.contactImage);
            ((CircleImageView)ivContactImage).SetBorderColor(ResourcesUtils.resolveData(m_MainActivity, Resource.Attribute.theme_primary_color_600));

            m_FirstLetterTextView = m_View.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
            // The whole display name is upper-cased into the first-letter view, not just its first
            // character. If the string were "Me", this view would show "ME".
            m_FirstLetterTextView.Text = m_DisplayNameTextView.Text.ToUpper();

            ivContactImage.Click += ivImage_Click;

            contactImageBG = m_View.FindViewById<ImageView>(Resource.Id.contactImageBG);
            contactImageBG.Click += ivImage_Click;

            // The mask is resolved through a theme attribute, so the drawable follows whichever
            // theme the activity is using.
            int resourceId = ResourcesUtils.resolveAttribute(m_MainActivity, Resource.Attribute.contact_row_small_avatar_mask_no_crunch);
            contactImageBG.SetBackgroundResource(resourceId);

            m_ContactColorStateImageView = m_View.FindViewById<ImageView>(Resource.Id.contactColorState);

            // The in-call widgets are hidden because the user's own row never shows a call in
            // progress. Only the animation background view is left visible.
            m_View.FindViewById<ImageView>(Resource.Id.inCallAnimation).Visibility = ViewStates.Gone;

            m_InCallAnimationBackgroundView = m_View.FindViewById<View>(Resource.Id.inCallAnimationBG);
            m_InCallAnimationBackgroundView.Visibility = ViewStates.Visible;

            m_ContactRowInCallRelativeLayout = m_View.FindViewById<RelativeLayout>(Resource.Id.contactRowInCallRelativeLayout);
            m_ContactRowInCallRelativeLayout.Visibility = ViewStates.Gone;

            m_View.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView).Visibility = ViewStates.Gone;

            m_ChargingOrBatteryLowImageView = m_View.FindViewById<ImageView>(Resource.Id.iconChargingOrBatteryLow);
            m_MuteOrVibrateImageView = m_View.FindViewById<ImageView>(Resource.Id.iconMuteOrVibrate);
            m_AirplaneOrNoConnectivyImageView = m_View.FindViewById<ImageView>(Resource.Id.iconAirplaneOrNoConnectivy);
            m_AirplaneOrNoConnectivyImageView.Visibility = ViewStates.Gone;

            m_View.FindViewById<LinearLayout>(Resource.Id.contactWrittenStateLinearLayout).Visibility = ViewStates.Visible;
            m_MyTextStatusLengthTextView = m_View.FindViewById<TextView>(Resource.Id.userTextLength);
            m_View.FindViewById<RelativeLayout>(Resource.Id.rlSendInvite).Visibility = ViewStates.Gone;
            m_MyTextStatusUpdateTimeTextView = m_View.FindViewById<TextView>(Resource.Id.contactUpdateTimeTextView);
            m_MyTextStatusTextView = m_View.FindViewById<TextView>(Resource.Id.contactWrittenStateTextView);

            m_ICrunchedThemTextView = m_View.FindViewById<TextView>(Resource.Id.tvICrunchedThem);
            m_ICrunchedThemNumberTextView = m_View.FindViewById<TextView>(Resource.Id.tvICrunchedThemNum);

            m_ICrunchedThemListView = m_View.FindViewById<ListView>(Resource.Id.crunchedThemListView);

            // Set before LoadDetails is called below, so that call gets past the isFinishedCreate
            // guard.
            isFinishedCreate = true;
            
            // The crunch query runs off the UI thread and may still be running while LoadDetails
            // and the callback registration below proceed. Its results are posted back to the UI
            // thread.
            ThreadPool.QueueUserWorkItem( o => LoadCrunchesAsync());

            LoadDetails();

            m_MyProfileUpdatedCallbackImpl = new MyProfileUpdatedCallbackImpl(this);
            // Registration happens after the first LoadDetails. From then on, profile changes
            // rerun LoadDetails through MyProfileWasUpdated.
            MyProfileCallbacksUpdater.AddMyProfileUpdatedCallback(m_MyProfileUpdatedCallbackImpl);

            Logger.i(TAG, "OnCreateView Finished");
            return m_View;
        }

        /// <summary>
        /// Pausing also pops the back stack inclusively by Class.Name. That is the entry name
        /// MyProfileManager uses, so pausing removes this fragment and every entry above it.
        /// </summary>
        public override void OnPause()
        {
            Logger.i(TAG, "OnPause Started");
            try
            {
                MyProfileCallbacksUpdater.RemoveMyProfileUpdatedCallback(m_MyProfileUpdatedCallbackImpl);
                this.m_MainActivity.FragmentManager.PopBackStack(Class.Name, PopBackStackFlags.Inclusive);
            }
            catch(Exception e)
            {
                Logger.e(TAG, "OnPause Failed", e);
                // Failures while unregistering or popping are logged and reported as handled
                // exceptions, and the pause continues.
                Raygun.SendHandledException(e);
            }
            // These calls sit outside the try block, so crunch-row animations stop and
            // base.OnPause runs even when the steps above throw.
            s_MyProfileCrunchesRow.StopAnimations();
            base.OnPause();
            Logger.i(TAG, "OnPause Finished");
        }

        /// <summary>
        /// Each action-bar view is null-checked, so a layout without any one of them is tolerated.
        /// Only the left title and the fifth right-hand slot, used here for backup/restore, are
        /// shown.
        /// </summary>
        private void InitActionBar()
        {
            Logger.i(TAG, "InitActionBar Started");
            
            m_BackImageView = m_View.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            if (m_BackImageView != null)
            {
                m_BackImageView.Click += back_Click;
            }

            TextView leftTextView = m_View.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
            if (leftTextView != null)
            {
                leftTextView.Text = this.m_MainActivity.GetString(Resource.String.myProfile_capital_letters);
                leftTextView.Visibility = ViewStates.Visible;
            }

            TextView rightTextView = m_View.FindViewById<TextView>(Resource.Id.rightTitlePartTextView);
            if (rightTextView != null)
            {
                rightTextView.Visibility = ViewStates.Gone;
            }

            ImageView ivBackupRestore = m_View.FindViewById<ImageView>(Resource.Id.rightTitleOperation5ImageView);
            if (ivBackupRestore != null)
            {
                ivBackupRestore.SetImageDrawable(ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconBackupRestore));
                ivBackupRestore.Click += ivBackupRestore_Click;
                ivBackupRestore.Visibility = ViewStates.Visible;
            }
            LinearLayout actionBarShadowOrLine = m_View.FindViewById<LinearLayout>(Resource.Id.action_bar_shadow_linear_layout);
            if (actionBarShadowOrLine != null)
            {
                actionBarShadowOrLine.Visibility = ViewStates.Visible;
            }

            Logger.i(TAG, "InitActionBar Finished");
        }
        
        /// <summary>
        /// Runs on a thread-pool thread. It reads all contacts, gets their crunches and builds a
        /// new adapter off the UI thread; only the view updates are posted to the UI thread.
        /// </summary>
        private void LoadCrunchesAsync()
        {
            Logger.i(TAG, "LoadCrunchesAsync Started");
            System.Collections.Generic.List<Contact> conatcts_li = ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);
            System.Collections.Generic.List<CommunicationWithContact_Crunch> allCrunches = CommuncationsWithContactsLogics_Crunches.GetCrunchWithContact(conatcts_li);

            // A new adapter is built on each call, so a reload replaces the list shown rather than
            // adding to it.
            m_CrunchedThemListAdapter = new MyProfileCrunchesAdapter(m_MainActivity, m_LayoutInflater);
            m_CrunchedThemListAdapter.SetCrunchesWithContactsList(allCrunches);
            
            // Android views may only be touched on the UI thread, so attaching the adapter and
            // setting the count are posted there.
            m_MainActivity.RunOnUiThread(() =>
            {
                m_ICrunchedThemListView.Adapter = m_CrunchedThemListAdapter;
                m_CrunchedThemListAdapter.NotifyDataSetChanged();

                // The count is shown as a plain number string; for example, 3 crunches display as
                // "3".
                m_ICrunchedThemNumberTextView.Text = allCrunches.Count + "";
            });
            Logger.i(TAG, "LoadCrunchesAsync Finished");
        }
        
        
        #region implementation of abstract methods

        public override void ReloadDetails_IfRelevant(System.Collections.Generic.List<ContactFullStateModel> fullStatesList)
        {
            //not relevant anymore
        }
        /// <summary>
        /// Called from OnCreateView and, through MyProfileWasUpdated, on the UI thread whenever the
        /// profile changes. It reads a fresh MyProfileModel each time.
        /// </summary>
        public override void LoadDetails()
        {
            Logger.i(TAG, "LoadDetails Started");
            
            if(!isFinishedCreate)
            {
                Logger.i(TAG, "LoadDetails Finished - Fragment not ready yet");
                return;
            }
            MyProfileModel model = MyProfileLogics.GetMyProfileProperties();

            // visibility is always Visible here, so both conditional assignments below set their
            // views to Visible.
            ViewStates visibility = ViewStates.Visible;
            
            m_DisplayNameTextView.Visibility = (visibility == ViewStates.Visible) ? ViewStates.Visible : ViewStates.Gone;

            // The avatar comes from Icons.SetMyAvatar, which is also given the first-letter view.
            Icons.SetMyAvatar(m_MainActivity, ivContactImage, m_FirstLetterTextView);
            
            Icons.SetContactBatteryState(m_MainActivity, model.BatteryMode, model.ChargingMode, m_ChargingOrBatteryLowImageView);
            Icons.SetContactMuteOrVibrate(m_MainActivity, model.PhoneRingerMode, m_MuteOrVibrateImageView);

            // The localized "Yesterday" string is passed along with the model's
            // ManualAvailabilityDate when the update-time label is formatted.
            m_MyTextStatusUpdateTimeTextView.Text = DateUtilsHelpers.GetLastUpdate(m_MainActivity, model.ManualAvailabilityDate, this.m_MainActivity.GetString(Resource.String.Yesterday));
            m_MyTextStatusTextView.Text = model.UserText;

            m_ContactColorStateImageView.Visibility = visibility == ViewStates.Visible ? ViewStates.Visible : ViewStates.Gone;
            Icons.SetAvailabilityImage(m_MainActivity, true, model.Availability, m_ContactColorStateImageView);
            Logger.i(TAG, "LoadDetails Finished");
        }
        #endregion

        /// <summary>
        /// Sends ACTION_EDIT for the ContactsContract profile URI, which asks the system to open an
        /// editor for the device owner's own contact card. The name view opens this editor
        /// directly, with no check that the profile exists.
        /// </summary>
        private void EditProfile(object sender, EventArgs e)
        {
            Logger.i(TAG, "EditProfile Started");
            Intent profile = new Intent(Intent.ActionEdit, ContactsContract.Profile.ContentUri);
            this.StartActivity(profile);
            Logger.i(TAG, "EditProfile Finished");
        }
        
        /// <summary>
        /// The profile counts as existing only when the query returns a non-null cursor with at
        /// least one row on the IsUserProfile column.
        /// </summary>
        private bool DoesProfileExist()
        {
            Logger.i(TAG, "DoesProfileExist Started");
            var profileUri = ContactsContract.Profile.ContentUri;
            var projection = new[] { ContactsContract.Profile.InterfaceConsts.IsUserProfile };
            var cursor = m_MainActivity.ContentResolver.Query(profileUri, projection, null, null, null);
            if (cursor != null && cursor.MoveToFirst())
            {
                Logger.i(TAG, "DoesProfileExist Finished - Exists");
                return true;
            }
            Logger.i(TAG, "DoesProfileExist Finished - Doesnt Exist");
            return false;
        }

        /// <summary>
        /// Clicks on the avatar or its background open the profile editor only if a profile row
        /// exists. Otherwise a short toast with the no_profile string is shown.
        /// </summary>
        private void ivImage_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "ivImage_Click Started");
            if(this.DoesProfileExist())
            {
                EditProfile(sender, e);
            }
            else
            {
                Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.no_profile), ToastLength.Short).Show();
            }
            Logger.i(TAG, "ivImage_Click Finished");
        }
        

        /// <summary>
        /// The item order in options matters: index 0 runs a backup and index 1 a restore.
        /// Reordering the array requires the switch below to change with it.
        /// </summary>
        private void ivBackupRestore_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "ivBackupRestore_Click Started");

            string[] options = new string[] { this.m_MainActivity.GetString(Resource.String.backup), this.m_MainActivity.GetString(Resource.String.restore)};
            AlertDialog.Builder optionsDialog = new AlertDialog.Builder(m_MainActivity);
            optionsDialog.SetTitle(Resource.String.crunch_history);
            optionsDialog.SetItems(options, (s, args) =>
            {
                int index = args.Which;
                switch(index)
                {
                    case 0 :
                        BackupRestoreHelper.Backup(m_MainActivity);
                        break;
                    case 1:
                        // Restore is given a callback that holds this fragment, so a selected
                        // restore path can reload the crunch list.
                        var fileFolderPathSelected_Restore = new FileFolderPathSelected_Restore(this);
                        BackupRestoreHelper.Restore(m_MainActivity, fileFolderPathSelected_Restore);
                        break;
                }
            });
            optionsDialog.Show();

            Logger.i(TAG, "ivBackupRestore_Click Finished");
        }

        /// <summary>
        /// When a path is selected, the callback only reloads the fragment's crunch list; neither
        /// the context nor the selected path is read here.
        /// </summary>
        public class FileFolderPathSelected_Restore : IFileFolderPathSelected
	    {
		    private MyProfileFragment m_MyProfileFragment;	

		    public FileFolderPathSelected_Restore(MyProfileFragment myProfileFragment)
		    {
			    this.m_MyProfileFragment = myProfileFragment;
		    }
		    public void PathWasSelected(Context context, string selectedPath)
		    {
				this.m_MyProfileFragment.ReloadCrunches();
		    }
	    }

        /// <summary>
        /// Uses the same thread-pool path as OnCreateView. A new adapter then replaces the current
        /// one on the UI thread.
        /// </summary>
        private void ReloadCrunches()
        {
            Logger.i(TAG, "ReloadCrunches Started");
            ThreadPool.QueueUserWorkItem(o => LoadCrunchesAsync());
            Logger.i(TAG, "ReloadCrunches Finished");
        }
        

        private void rlWholePage_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// May be invoked from any thread through the callback. LoadDetails is always posted to the
        /// UI thread because it writes to views.
        /// </summary>
        public void MyProfileWasUpdated()
        {
            this.m_MainActivity.RunOnUiThread(() =>
            {
                LoadDetails();
            });
        }

        /// <summary>
        /// Adapts the IMyProfileUpdated interface to this fragment by forwarding each notification
        /// to MyProfileWasUpdated.
        /// </summary>
        private class MyProfileUpdatedCallbackImpl : IMyProfileUpdated
        {
            private MyProfileFragment m_MyProfileFragment;

            public MyProfileUpdatedCallbackImpl(MyProfileFragment myProfileFragment)
            {
                this.m_MyProfileFragment = myProfileFragment;
            }

            public void MyProfileWasUpdated()
            {
                m_MyProfileFragment.MyProfileWasUpdated();
            }
        }

    }
}
