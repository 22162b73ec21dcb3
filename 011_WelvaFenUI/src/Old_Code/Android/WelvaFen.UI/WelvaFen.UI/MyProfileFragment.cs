/*
 * Shows the user's own profile: name, avatar, battery, ringer and availability icons, text status,
 * and the list of crunches with contacts. OnCreateView looks up and wires the views, sets
 * isFinishedCreate, queues LoadCrunchesAsync on the thread pool and then calls LoadDetails.
 * LoadCrunchesAsync builds the adapter off the UI thread and attaches it through RunOnUiThread.
 * While the fragment is resumed, a ReceiverPhoneStateLocal writes phone-state changes into user
 * and calls LoadDetails again; OnPause unregisters it and pops the fragment off the back stack.
 * The backup/restore dialog reloads the crunch list once a restore path is chosen.
 */
using System;
using System.Threading;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using DataObjects.DataBaseObjects;
using WelvaFen.Analytics;
using WelvaFen.Communication;
using WelvaFen.Fragments;
using WelvaFen.Helpers;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.Contacts;
using WelvaFen.PhoneState;
using Shared;
using SharedCommuncationObjects;
using WelvaFen.UI;
using WelvaFen.UI.ObservableScrollView;
using NineOldAndroids.View;
using Android.App;
using Mindscape.Raygun4Net;
using WelvaFen.Resource;

namespace WelvaFen
{
    internal class MyProfileFragment : BaseContactDetailsFragment
    {
        private const string TAG = "MyProfileFragment";

		/// <summary>
		/// This is the largest extra scale for the name text, so the name is drawn at up to 1.3
		/// times its size while the list is near the top.
		/// </summary>
		private static float MAX_TEXT_SCALE_DELTA = 0.3f;

		/// <summary>
		/// Set only at the end of the view lookups in OnCreateView. LoadDetails returns early until
		/// then because it touches the views found there.
		/// </summary>
		bool isFinishedCreate;
		private LinearLayout m_ContactRowBigLinearLayout;
        private ImageView m_ContactColorStateImageView;
        private ImageView m_ChargingOrBatteryLowImageView;
        private ImageView m_MuteOrVibrateImageView;
        private ImageView m_AirplaneOrNoConnectivyImageView;
        private View m_InCallAnimationBackgroundView;
        private RelativeLayout m_ContactRowInCallRelativeLayout;
        private TextView m_MyTextStatusTextView;
		private TextView m_FirstLetterTextView;
        private TextView m_MyTextStatusUpdateTimeTextView, m_MyTextStatusLengthTextView;

        private TextView m_ICrunchedThemTextView, m_ICrunchedThemNumberTextView;

		private ImageView ivContactImage, contactImageBG;

        private ObservableListView m_ICrunchedThemListView;

        private LayoutInflater m_LayoutInflater;

        private InputMethodManager keyboard;

        /// <summary>
        /// ReceiverPhoneStateLocal writes the ringer, call, battery and charging fields straight
        /// into this object and then calls LoadDetails to redraw from it.
        /// </summary>
        internal User user;

        private ServerAccessLayer _accessLayer;
        /// <summary>
        /// OnResume clears this flag, and OnPause calls UpdateWelvaFenUI only when it is true.
        /// </summary>
        private bool isChangeInState;		

		private TextView m_DisplayNameTextView;
		/// <summary>
		/// Built once in the constructor, registered in OnResume and unregistered in OnPause. Being
		/// readonly, the same instance is used for both calls.
		/// </summary>
		private readonly ReceiverPhoneStateLocal _statesReceiver;

        private MyProfileCrunchesAdapter m_CrunchedThemListAdapter;

		View m_View;
		public void onScrollChanged(int scrollY, bool firstScroll, bool dragging)
		{
			// Worked values with a range of 20: at scrollY 0 the ratio is 1, clamped to 0.3,
			// giving 1.3. At scrollY 17 the ratio is 0.15, giving 1.15. At scrollY 20 or more the
			// ratio is 0 or below, clamped to 0, giving 1.0.
			float flexibleRange = 20;
			// Translate name text
			float scaleDelta = 1 + ScrollUtils.getFloat((float)(flexibleRange - scrollY) / flexibleRange, 0, MAX_TEXT_SCALE_DELTA);
			setPivotXToTitle();
			ViewHelper.SetPivotY(m_DisplayNameTextView, 0);
			ViewHelper.SetScaleX(m_DisplayNameTextView, scaleDelta);
			ViewHelper.SetScaleY(m_DisplayNameTextView, scaleDelta);

			// The value is 70 scaled by scaleDelta, minus the scroll offset, and it is passed to
			// SetTranslationY despite the variable's name. For example, at scrollY 17,
			// (int)(70*1.15)=80 and 80-17=63.
			int titleTranslationY = (int)(70 * scaleDelta);
			int titleTranslationX = titleTranslationY - scrollY;
			ViewHelper.SetTranslationY(m_DisplayNameTextView, titleTranslationX);
		}

		public void onDownMotionEvent()
		{
		}

		public void onUpOrCancelMotionEvent(ScrollState scrollState)
		{

		}
		private void setPivotXToTitle()
		{
			// When getLayoutDirection returns 0, the pivot is the content view's width, so the
			// name scales from its right edge; otherwise it scales from the left edge.
			if (ResourcesUtils.getLayoutDirection() == 0)
			{
				ViewHelper.SetPivotX(m_DisplayNameTextView, m_View.FindViewById<View>(Android.Resource.Id.Content).Width);
			}
			else
			{
				ViewHelper.SetPivotX(m_DisplayNameTextView, 0);
			}
		}
        public MyProfileFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor Started");
			// The receiver only stores this reference; it reads user through the fragment when
			// each broadcast arrives.
			_statesReceiver = new ReceiverPhoneStateLocal(this);
            m_MainActivity = mainActivity;
            Logger.i(TAG, "C'tor Finished");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);

			var layoutId = Resource.Layout.fragment_my_profile_material;
			m_View = inflater.Inflate(layoutId, container, false);

            Analytics_Fragments_Base.TrackScreen(AnalyticsWindowType.MyProfile);
            _accessLayer = WelvaFen.Global.Resources.ServerAccessLayer;
            m_LayoutInflater = inflater;

            user = UserUtils.User;

            InitActionBar();

            ViewGroup m_rlWholePage = m_View.FindViewById<ViewGroup>(Resource.Id.whole_screen_linear_layout);
            m_rlWholePage.Click += rlWholePage_Click;

            keyboard = (InputMethodManager)this.Activity.GetSystemService(Context.InputMethodService);

            m_ContactRowBigLinearLayout = m_View.FindViewById<LinearLayout>(Resource.Id.contactRowBigLinearLayout);
			m_DisplayNameTextView = m_View.FindViewById<TextView>(Resource.Id.contactDisplayName);
			m_DisplayNameTextView.Click += ViewProfile;
            m_DisplayNameTextView.Text = this.m_MainActivity.GetString(Resource.String.Me);

            ivContactImage = m_View.FindViewById<ImageView>(Resource.Id.contactImage);
			// The cast requires the contactImage view in the layout to be a CircleImageView; any
			// other view type throws InvalidCastException here.
			CircleImageView circleImageViewContact = (CircleImageView)ivContactImage;
			circleImageViewContact.SetBorderColor(ResourcesUtils.resolveData(m_MainActivity, Resource.Attribute.theme_primary_color_600));

			m_FirstLetterTextView = m_View.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
			// Fills the letter view with the whole display name in upper case. LoadDetails passes
			// this same view to SetMyAvatar afterwards.
			m_FirstLetterTextView.Text = m_DisplayNameTextView.Text.ToUpper();

            ivContactImage.Click += ivImage_Click;

            contactImageBG = m_View.FindViewById<ImageView>(Resource.Id.contactImageBG);
			contactImageBG.Click += ivImage_Click;
			var attIdBG = Resource.Attribute.contact_row_small_avatar_mask_no_crunch;
			var layoutIdBG = ResourcesUtils.resolveAttribute(m_MainActivity, attIdBG);
			contactImageBG.SetBackgroundResource(layoutIdBG);
			
            m_ContactColorStateImageView = m_View.FindViewById<ImageView>(Resource.Id.contactColorState);
            ImageView m_InCallAnimationImageView = m_View.FindViewById<ImageView>(Resource.Id.inCallAnimation);
            m_InCallAnimationImageView.Visibility = ViewStates.Gone;
            m_InCallAnimationBackgroundView = m_View.FindViewById<View>(Resource.Id.inCallAnimationBG);
			m_InCallAnimationBackgroundView.Visibility = ViewStates.Visible;
			m_ContactRowInCallRelativeLayout = m_View.FindViewById<RelativeLayout>(Resource.Id.contactRowInCallRelativeLayout);
            m_ContactRowInCallRelativeLayout.Visibility = ViewStates.Gone;
			TextView contactNoConnectionTextView = m_View.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView);
            contactNoConnectionTextView.Visibility = ViewStates.Gone;
            m_ChargingOrBatteryLowImageView = m_View.FindViewById<ImageView>(Resource.Id.iconChargingOrBatteryLow);
            m_MuteOrVibrateImageView = m_View.FindViewById<ImageView>(Resource.Id.iconMuteOrVibrate);
            m_AirplaneOrNoConnectivyImageView = m_View.FindViewById<ImageView>(Resource.Id.iconAirplaneOrNoConnectivy);
			m_AirplaneOrNoConnectivyImageView.Visibility = ViewStates.Gone;
            LinearLayout m_ContactWrittenStateLinearLayout = m_View.FindViewById<LinearLayout>(Resource.Id.contactWrittenStateLinearLayout);
            m_ContactWrittenStateLinearLayout.Visibility = ViewStates.Visible;
            m_MyTextStatusLengthTextView = m_View.FindViewById<TextView>(Resource.Id.userTextLength);

            RelativeLayout rlOutgoingRequestStatus = m_View.FindViewById<RelativeLayout>(Resource.Id.rlSendInvite);
            rlOutgoingRequestStatus.Visibility = ViewStates.Gone;

            m_MyTextStatusUpdateTimeTextView = m_View.FindViewById<TextView>(Resource.Id.contactUpdateTimeTextView);
            m_MyTextStatusTextView = m_View.FindViewById<TextView>(Resource.Id.contactWrittenStateTextView);

            m_ICrunchedThemTextView = m_View.FindViewById<TextView>(Resource.Id.tvICrunchedThem);
            m_ICrunchedThemNumberTextView = m_View.FindViewById<TextView>(Resource.Id.tvICrunchedThemNum);
            m_ICrunchedThemListView = m_View.FindViewById<ObservableListView>(Resource.Id.crunchedThemListView);

			// This must be set before LoadDetails is called at the end of this method; otherwise
			// that call returns without drawing anything.
			isFinishedCreate = true;
			// The crunch list loads on a worker thread while the view is returned. The list view
			// and the count are filled in later on the UI thread.
			ThreadPool.QueueUserWorkItem(o => LoadCrunchesAsync());

            LoadDetails();

            Logger.i(TAG, "OnCreateView Finished");

            return m_View;
        }

		public override void OnResume()
		{
			Logger.i(TAG, "OnResume Started");

			base.OnResume ();

			// The receiver stays registered only between OnResume and OnPause, so phone-state
			// updates reach the fragment only while it is resumed.
			this.Activity.RegisterReceiver(_statesReceiver, ReceiverPhoneStateLocal.GetIntentFilter());
			isChangeInState = false;

			Logger.i(TAG, "OnResume Finished");
        }

		public override void OnPause()
        {
            Logger.i(TAG, "OnPause Started");

            try
            {
				// This runs inside the try, so a failure here skips the back-stack pop and the UI
				// refresh. Animations are still stopped and base.OnPause still runs.
				this.Activity.UnregisterReceiver(_statesReceiver);

				// Pops the entry named by this class inclusively, matching the name StartFragment
				// used in AddToBackStack, so leaving the screen removes it from the back stack.
				m_MainActivity.FragmentManager.PopBackStack(this.Class.Name, PopBackStackFlags.Inclusive);

				if (isChangeInState)
				{
					m_MainActivity.UpdateWelvaFenUI();
				}
			}
            catch (System.Exception exc)
            {
                if (RaygunClient.Current != null) RaygunClient.Current.SendInBackground(exc, Global.Resources.DefaultRayGunArguments);
            }

			// Placed after the catch so the row animations stop even when the steps above threw.
			GlobalUI.Resources.s_MyProfileCrunchesRow.StopAnimations();

			base.OnPause ();

            Logger.i(TAG, "OnPause Finished");
        }

        private void InitActionBar()
        {
            Logger.i(TAG, "InitActionBar Started");

            m_BackImageView = m_View.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            // Each lookup is null-checked, so a layout without that view is tolerated and the view
            // is simply not set up.
            if (m_BackImageView != null)
            {
                m_BackImageView.Click += back_Click;
            }

            TextView txtView_LeftTitle = m_View.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
            if (txtView_LeftTitle != null)
            {
                txtView_LeftTitle.Text = this.m_MainActivity.GetString(Resource.String.myProfile_capital_letters);
                txtView_LeftTitle.Visibility = ViewStates.Visible;
            }

            TextView txtView_RightTitle = m_View.FindViewById<TextView>(Resource.Id.rightTitlePartTextView);
            if (txtView_RightTitle != null)
            {
                txtView_RightTitle.Visibility = ViewStates.Gone;
            }

            ImageView iv_rightTitleOperation5ImageView = m_View.FindViewById<ImageView>(Resource.Id.rightTitleOperation5ImageView);
            if (iv_rightTitleOperation5ImageView != null)
            {
                iv_rightTitleOperation5ImageView.SetImageDrawable(ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconBackupRestore));
                iv_rightTitleOperation5ImageView.Click += ivBackupRestore_Click;
                iv_rightTitleOperation5ImageView.Visibility = ViewStates.Visible;
            }

            LinearLayout linearLayoutActionBarShadow = m_View.FindViewById<LinearLayout>(Resource.Id.action_bar_shadow_linear_layout);
            if (linearLayoutActionBarShadow != null)
            {
                linearLayoutActionBarShadow.Visibility = ViewStates.Visible;
            }

            Logger.i(TAG, "InitActionBar Finished");
        }

        /// <summary>
        /// Runs on a thread-pool thread. It reads all contacts, gets their crunches and builds a
        /// new adapter on every call. It then switches to the UI thread to attach the adapter,
        /// which is why a reload after a restore shows fresh data.
        /// </summary>
        private void LoadCrunchesAsync()
        {
            // Get all contacts
            var allContacts = ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);

			// Get crunches
			var allCrunches = CommuncationsWithContactsLogics_Crunches.GetCrunchWithContact(allContacts);
            m_CrunchedThemListAdapter = new MyProfileCrunchesAdapter(m_MainActivity, m_LayoutInflater);
            m_CrunchedThemListAdapter.SetCrunchesWithContactsList(allCrunches);

            this.m_MainActivity.RunOnUiThread(() =>
            {
                m_ICrunchedThemListView.Adapter = m_CrunchedThemListAdapter;
				m_CrunchedThemListAdapter.NotifyDataSetChanged();
				// The count shown is the number of crunch entries returned, not the number of
				// distinct contacts.
				m_ICrunchedThemNumberTextView.Text = allCrunches.Count.ToString();
            });
        }

        /// <summary>
        /// Called from OnCreateView and by the receiver after each broadcast. The battery and
        /// ringer icons come from the user field, while the status text and availability are read
        /// through User.
        /// </summary>
        public override void LoadDetails()
		{
			if (isFinishedCreate == false)
			{
				return;
			}			

			m_DisplayNameTextView.Visibility = ViewStates.Visible;
			AndroidHelpers.SetMyAvatar(m_MainActivity, ivContactImage, m_FirstLetterTextView);

			Icons.SetContactBatteryState(m_MainActivity, user.BatteryMode, user.ChargingMode, m_ChargingOrBatteryLowImageView);
			Icons.SetContactMuteOrVibrate(m_MainActivity, user.PhoneRingerMode, m_MuteOrVibrateImageView);

			m_MyTextStatusUpdateTimeTextView.Text = HelperMethods.GetLastUpdate(m_MainActivity, User.ManualAvailabilityDate);
			m_MyTextStatusTextView.Text = User.UserText;

			m_ContactColorStateImageView.Visibility = ViewStates.Visible;
			Icons.SetAvailabilityImage(m_MainActivity, true, User.Availability, m_ContactColorStateImageView);
        }
        
        private void ViewProfile(object sender, EventArgs e)
        {
			// Opens the device owner's profile from the contacts provider with a view intent. The
			// name tap uses this without checking that a profile exists.
			Intent viewContactIntent = new Intent(Intent.ActionView, ContactsContract.Profile.ContentUri);
			StartActivity(viewContactIntent);
        }

        /// <summary>
        /// Returns true when the profile query gives at least one row. A null cursor or an empty
        /// result returns false.
        /// </summary>
        private bool DoesProfileExist()
        {
            Android.Net.Uri uri = ContactsContract.Profile.ContentUri;
            string[] projection = new[] { ContactsContract.Profile.InterfaceConsts.IsUserProfile };

            ICursor profile = m_MainActivity.ContentResolver.Query(uri, projection, null, null, null);
            if (profile != null && profile.MoveToFirst())
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// Image taps check that a profile exists first, and show a short toast instead of opening
		/// the profile when there is none.
		/// </summary>
		private void ivImage_Click(object sender, System.EventArgs e)
		{
			if (DoesProfileExist())
			{
				ViewProfile(sender, e);
			}
			else
			{
				Toast.MakeText(m_MainActivity, this.m_MainActivity.GetString(Resource.String.no_profile), ToastLength.Short).Show();
			}
		}

		/// <summary>
		/// Passed to BackupRestoreHelper.Restore as its callback. Once a path is selected it
		/// ignores the context and path and just reloads the crunch list.
		/// </summary>
		public class FileFolderPathSelected_Restore : IFileFolderPathSelected
		{
			MyProfileFragment m_MyProfileFragment;


			public FileFolderPathSelected_Restore(MyProfileFragment myProfileFragment)
			{
				m_MyProfileFragment = myProfileFragment;
			}

			#region IFileFolderPathSelected implementation
			public void PathWasSelected(Context context, string selectedPath)
			{				
				m_MyProfileFragment.ReloadCrunches();
			}
			#endregion
		}

		private void ivBackupRestore_Click(object sender, System.EventArgs e)
		{
			string[] backupRestoreItems = new string[]{
				this.m_MainActivity.GetString(Resource.String.backup), 
				this.m_MainActivity.GetString(Resource.String.restore)};

			AlertDialog.Builder builder = new AlertDialog.Builder(this.m_MainActivity);
			builder.SetTitle(Resource.String.crunch_history);
			builder.SetItems(backupRestoreItems, (s, args) =>
				{
					// The index follows the order of backupRestoreItems: 0 runs a backup and 1
					// runs a restore. Any other index does nothing.
					int position = args.Which;
					if (position == 0)
					{
						BackupRestoreHelper.Backup(m_MainActivity);
					}
					else if (position == 1)
					{
						FileFolderPathSelected_Restore fileFolderPathSelected_Restore = new FileFolderPathSelected_Restore(this);
						BackupRestoreHelper.Restore(m_MainActivity, fileFolderPathSelected_Restore);
					}
				});
			builder.Show();
		}

		private void ReloadCrunches()
		{
			ThreadPool.QueueUserWorkItem(o => LoadCrunchesAsync());
		}

		private void rlWholePage_Click(object sender, System.EventArgs e)
		{
		}
        
		/// <summary>
		/// Creates a new fragment, adds it over the Android content container and pushes it on the
		/// back stack under its class name, which OnPause uses to pop it. Transaction failures are
		/// reported to Raygun rather than thrown.
		/// </summary>
		public static void StartFragment(MainActivity mainActivity)
        {
            // Navigation is logged before the transaction, so it is recorded even if the commit
            // fails.
            Analytics_Fragments_Navigation.Navigation(AnalyticsWindowType.MyProfile);

            MyProfileFragment fragment = new MyProfileFragment(mainActivity);
            try
            {
                FragmentTransaction transaction = mainActivity.FragmentManager.BeginTransaction();
                transaction = transaction.Add(Android.Resource.Id.Content, fragment);
				transaction.AddToBackStack(fragment.Class.Name);
                transaction.Commit();
            }
            catch (System.Exception exc)
            {
                if (RaygunClient.Current != null) RaygunClient.Current.SendInBackground(exc, Global.Resources.DefaultRayGunArguments);
            }
        }
    }
}
