/*
 * Lets the user pick a folder on external storage in which to save the app's backup file.
 * DisplayDirectoryContent sets the current directory and header labels, then DisplayFiles rebuilds
 * the shared item list and gives the ListView a new adapter. The item-click handler reads that
 * same list by position to move up, create a folder or open a subfolder. Save checks that the
 * folder is writable, builds the full backup path, asks before overwriting an existing file,
 * passes the path to the callback and removes the fragment. The back button plays a short rotation
 * and removes the fragment once it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Java.IO;
using Android.Util;
using Android.Content;
using Android.Animation;
using Android.Text.Format;
using Android.Text;
using WelvaFen.UI;
using WelvaFen.Helpers;
using WelvaFen.Logics;

namespace WelvaFen.Fragments
{
	/**
 * This class is the view to browse the device storage, it can be refered as a 'folder browser' or files/folders browser
 */
	public class FoldersBrowserFragment : Fragment
	{
		public static String KEY_FULL_PATH = "key_full_path";
		public static String KEY_FILENAME = "key_filename";
		public static String KEY_FILESIZE = "key_filesize";
		public static String KEY_MIMETYPE = "key_mimetype";

		public static String KEY_CURR_DIR = "key_curr_dir";
		public static String KEY_INITIAL_DIR = "key_initial_dir";

		private const string TAG = "FoldersBrowserFragment";

		private MainActivity m_MainActivity;
		private ImageView m_BackImageView;
		private ListView m_FoldersBrowserListView;
		private Java.IO.File m_CurrentDirectory;
		private TextView m_CurrentDirectoryNameTextView, m_CurrentDirectoryNameTextView2;
		private LayoutInflater m_Inflater;

		/// <summary>
		/// Rows currently shown, in adapter order; foldersBrowserListView_ItemClick indexes this
		/// list with the clicked position, so it must match the adapter exactly.
		/// </summary>
		private List<FileBrowserListItem> m_FoldersBrowserListItemsArrayList = new List<FileBrowserListItem>();
		/// <summary>
		/// Starting directory for every view creation, and where browsing begins.
		/// </summary>
		private Java.IO.File mExternalStorageDirectory = Android.OS.Environment.ExternalStorageDirectory;
		/// <summary>
		/// When false, isDirectoryUpEnabled hides the ".." row while at /storage or /mnt; with the
		/// default true, those roots can be left upward too.
		/// </summary>
		private bool m_AllowBackupTpNonUserFolders = true;
		/// <summary>
		/// Receives the chosen full backup path; null when the parameterless constructor is used,
		/// in which case Save just closes the fragment.
		/// </summary>
		private IFileFolderPathSelected m_FileFolderPathSelected;

		/// <summary>
		/// Takes the activity from the static GlobalLogics context and leaves the path callback
		/// null.
		/// </summary>
		public FoldersBrowserFragment()
		{
			Logger.i(TAG, "C'tor 1 Started");
			m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;
			Logger.i(TAG, "C'tor 1 Finished");
		}

		public FoldersBrowserFragment(MainActivity mainActivity, IFileFolderPathSelected fileFolderPathSelected)
		{
			Logger.i(TAG, "C'tor 2 Started");
			m_MainActivity = mainActivity;
			m_FileFolderPathSelected = fileFolderPathSelected;
			Logger.i(TAG, "C'tor 2 Finished");
		}


		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			m_Inflater = inflater;

			View rootView = inflater.Inflate(Resource.Layout.browse_files_folders_list, container, false);

			rootView.FindViewById(Resource.Id.action_bar_shadow_linear_layout).Visibility = ViewStates.Gone;
			m_BackImageView = rootView.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
			if (m_BackImageView != null) {
				m_BackImageView.Click += new EventHandler(back_Click);
			}
			TextView titleText = rootView.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
			titleText.Text = Resources.GetString(Resource.String.backup);
			titleText.Visibility = ViewStates.Visible;
			rootView.FindViewById<LinearLayout>(Resource.Id.rlWholePage).Click += new EventHandler (rlWholePage_Click);

			m_CurrentDirectoryNameTextView = rootView.FindViewById<TextView>(Resource.Id.leftBrowsePartTextView);
			m_CurrentDirectoryNameTextView2 = rootView.FindViewById<TextView>(Resource.Id.leftBrowsePartTextView2);
			// Browsing restarts at external storage whenever the view is created again.
			m_CurrentDirectory = mExternalStorageDirectory;

			m_FoldersBrowserListView = rootView.FindViewById<ListView>(Android.Resource.Id.List);
			m_FoldersBrowserListView.ItemClick +=new EventHandler<AdapterView.ItemClickEventArgs>(foldersBrowserListView_ItemClick);

			var saveButton = rootView.FindViewById<Button>(Resource.Id.directory_save);
			saveButton.Visibility = ViewStates.Visible;
			saveButton.Click += new EventHandler(saveButton_Click);
			
			DisplayDirectoryContent(m_CurrentDirectory);    
			return rootView;
		}

		public override void OnPause()
		{
			base.OnPause ();
			// Pops the back stack inclusively down to the entry named after this class, so the
			// browser does not remain once the screen is left.
			m_MainActivity.FragmentManager.PopBackStack (this.Class.Name, PopBackStackFlags.Inclusive);
		}

		private void rlWholePage_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Spins the back icon from 180 to 360 degrees over 180 ms; the fragment is only removed in
		/// AnimatorListener.OnAnimationEnd, after the spin finishes.
		/// </summary>
		protected void back_Click(object sender, EventArgs e){
			Logger.i(TAG, "back_Click Started");
			ITimeInterpolator lInterpolator = new LinearInterpolator();
			AnimatorSet set = new AnimatorSet ();
			set.PlayTogether (
				ObjectAnimator.OfFloat(m_BackImageView, "rotation", new float[]{180f, 360f})
			);
			set.SetDuration(180);
			set.SetInterpolator(lInterpolator);
			set.AddListener(new AnimatorListener (this));
			set.Start();

			FragmentManager.GetBackStackEntryAt (0);

			Logger.i(TAG, "back_Click Finished");
		}

		/// <summary>
		/// Shared by Save, the overwrite dialog and the back animation; a failing transaction is
		/// reported to Raygun instead of being thrown.
		/// </summary>
		protected void CloseThisFragment() {
			try {
				FragmentTransaction ft = m_MainActivity.FragmentManager.BeginTransaction();
				ft.Remove(this);
				ft.Commit();
			} catch (Exception exception) {
				Raygun.SendHandledException (exception);
			}
		}

		/// <summary>
		/// False when there is no current directory or it has no parent (the filesystem root);
		/// /storage and /mnt block going up only when m_AllowBackupTpNonUserFolders is false.
		/// </summary>
		private bool isDirectoryUpEnabled() {
			if (m_CurrentDirectory == null)
				return false;
		
			if (m_CurrentDirectory.Parent == null)
				return false;

			if (m_CurrentDirectory.AbsolutePath.Equals("/storage") || m_CurrentDirectory.AbsolutePath.Equals("/mnt"))
				if (!m_AllowBackupTpNonUserFolders)
					return false;

			return true;
		}

		/**
	 * This method displayes the contents according to the current directory that we are having
	 * in our private member mCurrentDirectory
	 */
		private void DisplayDirectoryContent(Java.IO.File newDirectory) {
			// Non-directories are ignored, so clicking a file row leaves the listing unchanged.
			if (!newDirectory.IsDirectory)
				return;

			m_CurrentDirectory = newDirectory;
			if (!m_CurrentDirectory.Exists ())
				m_CurrentDirectory = new Java.IO.File("");

			m_CurrentDirectoryNameTextView.Text = m_CurrentDirectory.AbsolutePath;
			m_CurrentDirectoryNameTextView.Text = "";
			// Header splits the path: for /storage/emulated/0 the first label shows
			// "/storage/emulated" and the second "0".
			if (m_CurrentDirectory.Parent != null)
				m_CurrentDirectoryNameTextView.Text = m_CurrentDirectory.Parent;
			m_CurrentDirectoryNameTextView2.Text = m_CurrentDirectory.Name;

			DisplayFiles(newDirectory.ListFiles());
		}

		/**
	 * This method adds all of the current's folder files woth a custom item view and it displays them
	 * @param filesArray
	 */
		private void DisplayFiles(Java.IO.File[] filesArray) {
			// The list is rebuilt from scratch on every navigation.
			m_FoldersBrowserListItemsArrayList.Clear ();
			// Files with exactly this name are marked as the app's backup so they stay enabled
			// below.
			String backupFileName = m_MainActivity.GetString(Resource.String.app_name) + ".backup";

			for (int i = 0; i < filesArray.Length; i++) {
				if (filesArray[i] == null)
					continue;
				// Unreadable entries are left out of the listing.
				if (!filesArray[i].CanRead())
					continue;

				FileBrowserListItem fileBrowserListItem;
				fileBrowserListItem = new FileBrowserListItem ();
				Java.IO.File file = filesArray [i];
				fileBrowserListItem.SetFileName (file.Name);
				fileBrowserListItem.SetFilePath (file.Path);
				fileBrowserListItem.SetIsDirectory (file.IsDirectory);
				if (!file.IsDirectory) {
					// Only files get a size label, formatted short, e.g. 1536 bytes as about "1.5
					// kB".
					String fileSize = Formatter.FormatShortFileSize (m_MainActivity, file.Length());
					fileBrowserListItem.SetFileProperties (fileSize);
					if (file.Name.Equals(backupFileName))
						fileBrowserListItem.SetIsApplicationBackupFile (true);
				}
				m_FoldersBrowserListItemsArrayList.Add (fileBrowserListItem);
			}

			// Sorting happens before the fixed rows are inserted, so the comparer cannot move
			// them.
			var comparer = new FilesFoldersBrowserListItemComparer ();
			m_FoldersBrowserListItemsArrayList.Sort (comparer);

			// Fixed rows end up as: "Folders" label at 0, "New folder" at 1, then ".." at 2 when
			// going up is allowed, followed by the sorted entries.
			FileBrowserListItem foldersFileBrowserListItem = new FileBrowserListItem ();
			foldersFileBrowserListItem.SetIsSpecialNonClicableItem (true);
			foldersFileBrowserListItem.SetFileName (m_MainActivity.GetString(Resource.String.folders));
			m_FoldersBrowserListItemsArrayList.Insert (0, foldersFileBrowserListItem);

			FileBrowserListItem addFolderFileBrowserListItem = new FileBrowserListItem ();
			addFolderFileBrowserListItem.SetIsDirectoryUp (false);
			addFolderFileBrowserListItem.SetIsSpecialNonClicableItem (false);
			addFolderFileBrowserListItem.SetIsEnabledItem (true);
			addFolderFileBrowserListItem.SetIsCreateFolder (true);
			addFolderFileBrowserListItem.SetFileName (m_MainActivity.GetString(Resource.String.new_folder));
			m_FoldersBrowserListItemsArrayList.Insert (1, addFolderFileBrowserListItem);

			if (isDirectoryUpEnabled ()) {
				FileBrowserListItem upFileBrowserListItem = new FileBrowserListItem ();
				upFileBrowserListItem.SetIsDirectoryUp (true);
				upFileBrowserListItem.SetIsSpecialNonClicableItem (false);
				upFileBrowserListItem.SetIsEnabledItem (isDirectoryUpEnabled());
				upFileBrowserListItem.SetFileName ("..");
				m_FoldersBrowserListItemsArrayList.Insert (2, upFileBrowserListItem);
			}

			// find the first files and add the files title in order to display "Files" tag before it begins
			for (int i = 0; i < m_FoldersBrowserListItemsArrayList.Count; i++) {
				FileBrowserListItem fileBrowserListItem = m_FoldersBrowserListItemsArrayList [i];
				if (fileBrowserListItem.GetIsDirectory () == false && fileBrowserListItem.GetIsDirectoryUp () == false 
					&& fileBrowserListItem.GetIsCreateFolder () == false 
					&& fileBrowserListItem.GetIsSpecialNonClickableItem () == false)
				{
					FileBrowserListItem fileLabel = new FileBrowserListItem ();
					fileLabel.SetIsSpecialNonClicableItem (true);
					fileLabel.SetFileName (m_MainActivity.GetString(Resource.String.files));
					m_FoldersBrowserListItemsArrayList.Insert (i, fileLabel);
					break;
				}
			}
			// disable files up view
			for (int i = 0; i < m_FoldersBrowserListItemsArrayList.Count; i++) {
				FileBrowserListItem fileBrowserListItem = m_FoldersBrowserListItemsArrayList[i];
				if (fileBrowserListItem.GetIsDirectory() == false && fileBrowserListItem.GetIsDirectoryUp() == false 
					&& fileBrowserListItem.GetIsCreateFolder() == false 
					&& fileBrowserListItem.GetIsSpecialNonClickableItem() == false 		
					&& fileBrowserListItem.GetIsApplicationBackupFile() == false ){
					fileBrowserListItem.SetIsEnabledItem(false); // false - disbaled, true - enabled
				}
			}

			FilesFoldersBrowserListAdapter filesFoldersBrowserListAdapter = new FilesFoldersBrowserListAdapter(m_MainActivity, m_Inflater, m_FoldersBrowserListItemsArrayList, false);
			m_FoldersBrowserListView.Adapter = filesFoldersBrowserListAdapter;
		}

		private void foldersBrowserListView_ItemClick(object sender, AdapterView.ItemClickEventArgs ev)
		{
			// The click position indexes the list directly, which relies on the adapter showing
			// exactly these rows with no extra header views.
			FileBrowserListItem currentFileBrowserListItem = m_FoldersBrowserListItemsArrayList[ev.Position];
			if (currentFileBrowserListItem.GetIsDirectoryUp ()) {
				// Moves to the parent; DisplayDirectoryContent then rebuilds the rows, including
				// whether ".." is still shown.
				DisplayDirectoryContent (m_CurrentDirectory.ParentFile);
				return;
			}
			if (currentFileBrowserListItem.GetIsCreateFolder()) {
				m_NewDirectoryButton_Click(sender, new EventArgs());
				return;
			}
			try {
				// Any other row is opened as a path; DisplayDirectoryContent returns at once if it
				// is not a directory.
				Java.IO.File newDirectory = new Java.IO.File (currentFileBrowserListItem.GetFilePath());
				if (newDirectory != null)
					DisplayDirectoryContent (newDirectory);
			} catch (Java.Lang.Exception) {
				// A Java exception while opening the path only shows a short toast; the current
				// listing stays.
				Toast.MakeText (m_MainActivity, m_MainActivity.GetString(Resource.String.filebrowser_error_read_file), ToastLength.Short).Show ();
			}
		}

		/**
	 * The 'Save' button which affirms the chosen directory to save the backup file at
	 * @param v
	 */
		private void saveButton_Click(object sender, EventArgs e) {

			// First, check whether the directory ius Read & Write enabled
			Java.IO.File canWriteTestFile = new Java.IO.File(m_CurrentDirectory.AbsolutePath + Java.IO.File.Separator + "test.tst");
			bool readWriteSuccess = true;

			// Writability probe: opening test.tst for writing creates it, and the finally block
			// deletes it whatever the outcome.
			try {
				Java.IO.FileOutputStream test = new Java.IO.FileOutputStream(canWriteTestFile);
				try {
					// A failure while closing is ignored; only failing to open the stream marks
					// the folder as not writable.
					test.Close();
				} catch (Java.Lang.Throwable) {

				}
			} catch (Java.Lang.Throwable e1) {
				Logger.e(TAG, "Save Button Click Failed", e1);
				readWriteSuccess = false;
			} finally {
				if (canWriteTestFile.Exists()) {
					canWriteTestFile.Delete();
				}
			}

			// Unwritable folders keep the browser open with a toast so another folder can be
			// chosen.
			if (!readWriteSuccess) {
				
				Toast.MakeText (m_MainActivity, m_MainActivity.GetString(Resource.String.can_not_save_here), ToastLength.Short).Show ();
				return;
			}

			String newFileName = m_MainActivity.GetString(Resource.String.app_name) + ".backup";

			// Full target path, e.g. a folder /sdcard and an app_name of "App" give
			// "/sdcard/App.backup".
			newFileName = m_CurrentDirectory.AbsolutePath + Java.IO.File.Separator + newFileName;
			// An existing backup triggers a two-item dialog: index 0 is Overwrite, index 1 is
			// Cancel, which only dismisses the dialog and keeps the browser open.
			if (!TextUtils.IsEmpty(newFileName) && new Java.IO.File(newFileName).Exists()) {
				//Create alert dialog if the file already exists
				string[] items = new[] { m_MainActivity.GetString(Resource.String.overwrite), m_MainActivity.GetString(Resource.String.cancel) }; 
				AlertDialog.Builder builder = new AlertDialog.Builder (m_MainActivity);
				builder.SetTitle (Resource.String.backup_exists);
				builder.SetItems (items, delegate(object s, DialogClickEventArgs args) {
					if (args.Which == 0)
					{ 
						//The overwrite button
						if(m_FileFolderPathSelected != null){
							m_FileFolderPathSelected.PathWasSelected(m_MainActivity, newFileName);
						}

						// Now close the fragment
						CloseThisFragment();
					}
				});
				builder.Show ();
			} else {
				// No existing file: the path is reported at once and the browser closes.
				if(m_FileFolderPathSelected != null){
					m_FileFolderPathSelected.PathWasSelected(m_MainActivity, newFileName);
				}

				// Now close the fragment
				CloseThisFragment();
			} 
		}

		/**
	 * The 'Add new directory' button that creates a new directory
	 * @param v
	 */
		private void m_NewDirectoryButton_Click(object sender, EventArgs e) {
			// Dialog layout is inflated without a parent because AlertDialog hosts it.
			View inflate = m_Inflater.Inflate(Resource.Layout.browse_files_folders_new_folder, null);
			AlertDialog.Builder builder = new AlertDialog.Builder(m_MainActivity);
			builder.SetView(inflate);

			AlertDialog alertDialog = builder.Create();
			alertDialog.Show();

			EditText newDirectoryNameEditText = inflate.FindViewById<EditText>(Resource.Id.dialog_txt_name);
			// Creates a subfolder of the current directory named by the typed text; Mkdir returns
			// false if it already exists or cannot be created, which shows a toast instead.
			inflate.FindViewById<Button>(Resource.Id.add_button).Click += delegate(object s, EventArgs i) {
				// Create new file
				Java.IO.File newDirectory = new Java.IO.File(m_CurrentDirectory.AbsolutePath + Java.IO.File.Separator + newDirectoryNameEditText.Text);

				// If directory creation succeeds
				if (newDirectory.Mkdir()) {
					// On success the browser moves into the new folder.
					DisplayDirectoryContent(newDirectory);
				} else {
					Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.can_not_create), ToastLength.Short).Show();
				}
				// The dialog is dismissed whether creation succeeded or not.
				alertDialog.Dismiss();
			};
			inflate.FindViewById<Button>(Resource.Id.cancel_button).Click += delegate(object x, EventArgs i) {
				alertDialog.Dismiss();
			};
		}


		/// <summary>
		/// Holds the fragment so the end of the back-button animation can remove it; the start,
		/// repeat and cancel callbacks do nothing, so a cancelled animation leaves the fragment in
		/// place.
		/// </summary>
		private class AnimatorListener : Java.Lang.Object, Android.Animation.Animator.IAnimatorListener {
			FoldersBrowserFragment m_FoldersBrowserFragment;

			public AnimatorListener(FoldersBrowserFragment foldersBrowserFragment){
				m_FoldersBrowserFragment = foldersBrowserFragment;
			}

			public void OnAnimationStart(Animator animation) {
			}

			public void OnAnimationRepeat(Animator animation) {
				
			}

			public void OnAnimationEnd(Animator animation) {
				m_FoldersBrowserFragment.CloseThisFragment();
			}

			public void OnAnimationCancel(Animator animation) {
			}
		}
	}
}
