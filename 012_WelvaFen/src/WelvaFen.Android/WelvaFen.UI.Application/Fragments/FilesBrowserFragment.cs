/*
 * Shows a browser over external storage where the user walks through folders and picks a backup
 * file. The chosen path goes out through IFileFolderPathSelected, and then the fragment removes
 * itself. OnCreateView wires the views and starts at the external storage root.
 * DisplayDirectoryContent either lists a folder through DisplayFiles or reports a readable file.
 * DisplayFiles rebuilds m_FileBrowserListItemsArrayList, and the adapter and the click handler
 * share that same list, so a click position indexes straight into the rows being drawn. The Select
 * button looks for a fixed backup file name in the current folder.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Format;
using Android.Views;
using Android.Widget;
using Java.IO;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.UI;
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Views.Animations;
using Java.Lang;
using Exception = System.Exception;

namespace WelvaFen.Fragments
{
	public class FilesBrowserFragment : Fragment
	{
		private const string TAG = "FilesBrowserFragment";
		public static string KEY_FULL_PATH = "key_full_path";
		public static string KEY_FILENAME = "key_filename";
		public static string KEY_FILESIZE = "key_filesize";
		public static string KEY_MIMETYPE = "key_mimetype";
		public static string KEY_CURR_DIR = "key_curr_dir";
		public static string KEY_INITIAL_DIR = "key_initial_dir";

		private MainActivity m_MainActivity;
		private ImageView m_BackImageView;
		private ListView m_FilesBrowserListView;
		private File m_CurrentDirectory;
		private TextView m_CurrentDirectoryNameTextView;
		private TextView m_CurrentDirectoryNameTextView2;
		private LayoutInflater m_Inflater;

		List<FileBrowserListItem> m_FileBrowserListItemsArrayList = new List<FileBrowserListItem>();

		private IFileFolderPathSelected m_FileFolderPathSelected;

		private File mExternalStorageDirectory = Android.OS.Environment.ExternalStorageDirectory;
		private bool m_AllowRestoreFromNonUserFolders = true;

		/// <summary>
		/// This constructor takes the activity from GlobalLogics and leaves
		/// m_FileFolderPathSelected null. A selection made through it therefore only closes the
		/// fragment and reports nothing.
		/// </summary>
		public FilesBrowserFragment()
		{
			Logger.i(TAG, "C'tor 1 Started");
			m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;
			Logger.i(TAG, "C'tor 1 Finished");
		}

		public FilesBrowserFragment(MainActivity mainActivity, IFileFolderPathSelected fileFolderPathSelected)
		{
			Logger.i(TAG, "C'tor 2 Started");
			m_MainActivity = mainActivity;
			m_FileFolderPathSelected = fileFolderPathSelected;
			Logger.i(TAG, "C'tor 2 Finished");
		}

		/// <summary>
		/// Removes the fragment when the back arrow's rotation finishes, so the spin is seen before
		/// the view disappears.
		/// </summary>
		private class AnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
		{
			private FilesBrowserFragment m_FilesBrowserFragment;

			public AnimatorListener(FilesBrowserFragment filesBrowserFragment)
			{
				m_FilesBrowserFragment = filesBrowserFragment;
			}

			public void OnAnimationStart(Animator animation)
			{
			}

			public void OnAnimationRepeat(Animator animation)
			{
			}

			public void OnAnimationEnd(Animator animation)
			{
				m_FilesBrowserFragment.CloseThisFragment();
			}

			public void OnAnimationCancel(Animator animation)
			{
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			m_Inflater = inflater;
			View fragmentView = inflater.Inflate(Resource.Layout.browse_files_folders_list, container, false);

			fragmentView.FindViewById(Resource.Id.action_bar_shadow_linear_layout).Visibility = ViewStates.Gone; //no title

			m_BackImageView = fragmentView.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
			if (m_BackImageView != null)
			{
				m_BackImageView.Click += back_Click;
			}

			TextView leftTitlePartTextView = fragmentView.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
			leftTitlePartTextView.Text = Resources.GetString(Resource.String.restore);
			leftTitlePartTextView.Visibility = ViewStates.Visible;

			LinearLayout linearLayout = fragmentView.FindViewById<LinearLayout>(Resource.Id.rlWholePage);
			linearLayout.Click += rlWholePage_Click;

			m_CurrentDirectoryNameTextView = fragmentView.FindViewById<TextView>(Resource.Id.leftBrowsePartTextView);
			m_CurrentDirectoryNameTextView2 = fragmentView.FindViewById<TextView>(Resource.Id.leftBrowsePartTextView2);
			Button selectButton = fragmentView.FindViewById<Button>(Resource.Id.directory_save);
			selectButton.Visibility = ViewStates.Visible;
			selectButton.Text = m_MainActivity.GetString(Resource.String.select);
			selectButton.Click += selectButton_Click;

			m_CurrentDirectory = mExternalStorageDirectory;

			m_FilesBrowserListView = fragmentView.FindViewById<ListView>(Android.Resource.Id.List);
			m_FilesBrowserListView.ItemClick += filesBrowserListView_ItemClick;

			// Must run after m_Inflater, both title text views and m_FilesBrowserListView are
			// assigned, because DisplayFiles and DisplayDirectoryContent use all of them.
			DisplayDirectoryContent(m_CurrentDirectory);

			return fragmentView;
		}

		public override void OnPause()
		{
			base.OnPause();

			// Pops the back stack entry added under this fragment's Java class name, together with
			// everything above it, whenever the fragment pauses.
			m_MainActivity.FragmentManager.PopBackStack(Class.Name, PopBackStackFlags.Inclusive);
		}

		private void rlWholePage_Click(object sender, EventArgs e)
		{

		}

		protected void back_Click(object sender, EventArgs e)
		{
			Logger.i(TAG, "back_Click Started");

			//animate
			{
				ITimeInterpolator ti = new LinearInterpolator();
				AnimatorSet animatorSet = new AnimatorSet();
				// Spins the back arrow from 180 to 360 degrees, linearly over 180 ms. The removal
				// waits for AnimatorListener.OnAnimationEnd.
				animatorSet.PlayTogether(ObjectAnimator.OfFloat(m_BackImageView, "rotation", 180f, 360f));
				animatorSet.SetDuration(180);
				animatorSet.SetInterpolator(ti);
				animatorSet.AddListener(new AnimatorListener(this));
				animatorSet.Start();
			}

			FragmentManager.GetBackStackEntryAt(0);

			Logger.i(TAG, "back_Click Finished");
		}

		protected void CloseThisFragment()
		{
			try
			{
				FragmentTransaction transaction = m_MainActivity.FragmentManager.BeginTransaction();
				transaction.Remove(this);
				transaction.Commit();
			}
			catch (Exception ex)
			{
				// Any exception from the transaction is reported to Raygun and swallowed, so
				// closing never throws into the click or animation handlers.
				Raygun.SendHandledException(ex);
			}
		}

		//Check if back toggle should be enabled
		private bool isDirectoryUpEnabled()
		{
			// At the file system root Parent is null, so no ".." row is offered there. "/storage"
			// and "/mnt" block going up only when m_AllowRestoreFromNonUserFolders is false.
			if (m_CurrentDirectory == null) return false;
			if (m_CurrentDirectory.Parent == null) return false;

			if (m_CurrentDirectory.AbsolutePath.Equals("/storage"))//Android 6 sd card
			{
				if (!m_AllowRestoreFromNonUserFolders) return false;
			}
			else if (m_CurrentDirectory.AbsolutePath.Equals("/mnt"))//Android SD card
			{
				if (!m_AllowRestoreFromNonUserFolders) return false;
			}

			return true;
		}

		/// <summary>
		/// A folder is listed. A hidden file is ignored silently, and an unreadable file shows a
		/// toast. Any other file is reported and the fragment closes. A path that is neither a
		/// folder nor a file falls through both branches and changes nothing.
		/// </summary>
		private void DisplayDirectoryContent(File newDirectory)
		{
			if (newDirectory.IsDirectory)
			{
				m_CurrentDirectory = newDirectory;
				m_CurrentDirectoryNameTextView.Text = m_CurrentDirectory.AbsolutePath;
				m_CurrentDirectoryNameTextView.Text = "";
				if (m_CurrentDirectory.Parent != null)
				{
					// The top line shows the parent path and the second line the folder name. For
					// example, "/storage/emulated/0" shows "/storage/emulated" above "0".
					m_CurrentDirectoryNameTextView.Text = m_CurrentDirectory.Parent; //absolute path
				}
				m_CurrentDirectoryNameTextView2.Text = m_CurrentDirectory.Name;

				// ListFiles returns null when the folder cannot be listed. DisplayFiles treats
				// null as an empty folder and still adds the header rows.
				DisplayFiles(newDirectory.ListFiles());
			}
			else if (newDirectory.IsFile)
			{
				if (newDirectory.IsHidden)
				{
					//hide file
					return;
				}

				//check if file can be read/wirte 
				if(!newDirectory.CanRead())
				{
					Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.filebrowser_error_read_file), ToastLength.Short).Show();
					return;
				}

				string filename = newDirectory.Name;
				long filesize = newDirectory.Length();

				if (m_FileFolderPathSelected != null)
				{
					m_FileFolderPathSelected.PathWasSelected(m_MainActivity, newDirectory.AbsolutePath);
				}

				CloseThisFragment();
			}
		}

		//Display directory content - sub folders and files
		private void DisplayFiles(File[] filesArray)
		{
			// Clearing first matters because the adapter and the click handler both index this
			// list. Only files get a size string, built by FormatShortFileSize.
			m_FileBrowserListItemsArrayList.Clear();

			if (filesArray != null)
			{
				for (int i = 0; i < filesArray.Length; i++)
				{
					if (filesArray[i] != null)
					{
						FileBrowserListItem fileBrowserItem = new FileBrowserListItem();

						File file = filesArray[i];
						fileBrowserItem.SetFileName(file.Name);
						fileBrowserItem.SetFilePath(file.Path);
						fileBrowserItem.SetIsDirectory(file.IsDirectory);
						if (!file.IsDirectory)
						{
							string fileSize = Formatter.FormatShortFileSize(m_MainActivity, file.Length());
							fileBrowserItem.SetFileProperties(fileSize);
						}

						m_FileBrowserListItemsArrayList.Add(fileBrowserItem);
					}
				}
			}

			//Sort
			FilesFoldersBrowserListItemComparer filesFoldersBrowserListItemComparer = new FilesFoldersBrowserListItemComparer();
			// The comparer puts folders before files. That ordering is what lets the "Files"
			// header loop further down stop at the first plain file.
			m_FileBrowserListItemsArrayList.Sort(filesFoldersBrowserListItemComparer);

			//Insert (optional) special items
			{
				FileBrowserListItem specialItem = new FileBrowserListItem();
				specialItem.SetIsSpecialNonClicableItem(true);
				specialItem.SetFileName(m_MainActivity.GetString(Resource.String.folders));
				// The "Folders" header always sits at index 0, even when the folder has no
				// subfolders.
				m_FileBrowserListItemsArrayList.Insert(0, specialItem);
			}

			if (isDirectoryUpEnabled())
			{
				FileBrowserListItem specialItem = new FileBrowserListItem();
				specialItem.SetIsDirectoryUp(true);
				specialItem.SetIsSpecialNonClicableItem(false);
				specialItem.SetIsEnabledItem(isDirectoryUpEnabled());
				specialItem.SetFileName("..");
				// The ".." row goes at index 1, right under the first header. SetIsEnabledItem
				// receives true here, because the same check has just passed.
				m_FileBrowserListItemsArrayList.Insert(1, specialItem);
			}

			// Inserts the "Files" header in front of the first plain file. For example, with
			// [Folders, .., A, b.txt] the header lands at index 3. A folder without files gets no
			// "Files" header.
			for (int i = 0; i < m_FileBrowserListItemsArrayList.Count; i++)
			{
				FileBrowserListItem item = m_FileBrowserListItemsArrayList[i];

				if (!item.GetIsDirectory() && !item.GetIsDirectoryUp() && !item.GetIsSpecialNonClickableItem())
				{
					FileBrowserListItem specialItem = new FileBrowserListItem();
					specialItem.SetIsSpecialNonClicableItem(true);
					specialItem.SetFileName(m_MainActivity.GetString(Resource.String.files));
					m_FileBrowserListItemsArrayList.Insert(i, specialItem);
					break;
				}
			}

			//Show list
			FilesFoldersBrowserListAdapter filesFoldersBrowserListAdapter = new FilesFoldersBrowserListAdapter(m_MainActivity, m_Inflater, m_FileBrowserListItemsArrayList, true);
			m_FilesBrowserListView.Adapter = filesFoldersBrowserListAdapter;
		}

		private void filesBrowserListView_ItemClick(object sender, AdapterView.ItemClickEventArgs ev)
		{
			// No header row reaches this handler, because the adapter reports headers as disabled.
			// Every row that does reach it is a folder, a file or "..".
			FileBrowserListItem fileBrowserListItem = m_FileBrowserListItemsArrayList[ev.Position];

			if (fileBrowserListItem.GetIsDirectoryUp())
			{
				// ParentFile is non-null here, since the ".." row exists only when Parent was
				// non-null.
				DisplayDirectoryContent(m_CurrentDirectory.ParentFile);
			}
			else
			{
				try
				{
					File file = new File(fileBrowserListItem.GetFilePath());
					if (file != null)
					{
						DisplayDirectoryContent(file);
					}
				}
				catch (System.Exception e)
				{
					// Any failure while building or opening the clicked path ends in the same
					// read-error toast, and the current listing stays as it was.
					Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.filebrowser_error_read_file), ToastLength.Short).Show();
					return;
				}
			}
		}

		private void selectButton_Click(object sender, EventArgs e)
		{
			// Builds "<current folder>/<app_name string>.backup". Only that exact file name in the
			// folder being shown can be selected with this button.
			string filePath = m_CurrentDirectory.AbsolutePath + File.Separator + m_MainActivity.GetString(Resource.String.app_name) + ".backup";

			File file = new File(filePath);
			if (!file.Exists())
			{
				Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.crunch_history_backup_not_found), ToastLength.Short).Show();
				return;
			}

			if (m_FileFolderPathSelected != null)
			{
				m_FileFolderPathSelected.PathWasSelected(m_MainActivity, filePath);
			}

			CloseThisFragment();
		}
	}
}
