/*
 * Lets the user pick a folder on external storage in which to save the app's backup file, starting
 * from the external storage root. OnCreateView wires the views and calls DisplayDirectoryContent,
 * which records the current directory and passes its entries to DisplayFiles. DisplayFiles
 * rebuilds the shared m_FoldersBrowserListItemsArrayList and binds a new adapter to it, so row
 * positions in click handlers index that same list. Clicking rows navigates up, into folders, or
 * opens a new-folder dialog. The save button checks that the folder is writable, asks before
 * overwriting an existing backup, hands the chosen path to IFileFolderPathSelected and removes the
 * fragment.
 */
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.App;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Text.Format;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Java.IO;
using Mindscape.Raygun4Net;
using WelvaFen.Helpers;

namespace WelvaFen.Fragments
{
    /// <summary>
    /// Orders list entries with directories before files, then by lowercase full path, then by
    /// lowercase name. For example, a folder "/a/Zed" sorts before the file "/a/b.txt", and
    /// "/a/a.txt" sorts before "/a/B.txt". If both paths are non-null and differ only in case, the
    /// comparison falls through to names.
    /// </summary>
    public class FilesFoldersBrowserListItemComparer : IComparer<FileBrowserListItem>
    {
        int IComparer<FileBrowserListItem>.Compare(FileBrowserListItem f1, FileBrowserListItem f2)
        {
            if ((f1.GetIsDirectory() == true) && (f2.GetIsDirectory() == false))
            {
                return -1;
            }
            
            if ((f1.GetIsDirectory() == false) && (f2.GetIsDirectory() == true))
            {
                return 1;
            }

            // If either path is null, the path step is skipped entirely; if either name is also
            // null, the items compare as equal.
            if ((f1.GetFilePath() != null) && (f2.GetFilePath() != null))
            {
                int intComparison = f1.GetFilePath().ToLower().CompareTo(f2.GetFilePath().ToLower());
                if (intComparison != 0)
                {
                    return intComparison;
                }
            }

            if ((f1.GetFileName() != null) && (f2.GetFileName() != null))
            {
                return f1.GetFileName().ToLower().CompareTo(f2.GetFileName().ToLower());
            }

            return 0;
        }
    }

    /// <summary>
    /// A row model for the browser list. It covers real files and folders as well as the synthetic
    /// rows that DisplayFiles adds: section headers, the new-folder row and the ".." row.
    /// </summary>
    public class FileBrowserListItem : Java.Lang.Object
    {
        /// <summary>
        /// Name and path stay null for synthetic rows that never receive them, while the properties
        /// text defaults to an empty string.
        /// </summary>
        private string m_FileName      = null;
        private string m_FilePath      = null;
        private string m_FileProperties = "";
        private bool m_IsDirectory = false;
        private bool m_IsDirectoryUp = false;
        private bool m_IsSpecialNonClickableItem = false;
        private bool m_IsCreateFolderItem = false;
        private bool m_IsApplicationBackupFile = false;
        /// <summary>
        /// Rows start enabled; DisplayFiles turns this off for plain files other than the app's
        /// backup file.
        /// </summary>
        private bool m_IsEnabledItem = true;

        public string GetFileName()
        {
            return m_FileName;
        }

        public void SetFileName(string fileName)
        {
            m_FileName = fileName;
        }

        public string GetFilePath()
        {
            return m_FilePath;
        }

        public void SetFilePath(string filePath)
        {
            m_FilePath = filePath;
        }

        public string GetFileProperties()
        {
            return m_FileProperties;
        }

        public void SetFileProperties(string fileProperties)
        {
            m_FileProperties = fileProperties;
        }

        public bool GetIsDirectory()
        {
            return m_IsDirectory;
        }

        public void SetIsDirectory(bool isDir)
        {
            m_IsDirectory = isDir;
        }

        public bool GetIsDirectoryUp()
        {
            return m_IsDirectoryUp;
        }

        public void SetIsDirectoryUp(bool isDirUp)
        {
            m_IsDirectoryUp = isDirUp;
        }

        public bool GetIsCreateFolder()
        {
            return m_IsCreateFolderItem;
        }

        public void SetIsCreateFolder(bool isCreateFolder)
        {
            m_IsCreateFolderItem = isCreateFolder;
        }

        public bool GetIsApplicationBackupFile()
        {
            return m_IsApplicationBackupFile;
        }

        public void SetIsApplicationBackupFile(bool isApplicationBackupFile)
        {
            m_IsApplicationBackupFile = isApplicationBackupFile;
        }

        public bool GetIsSpecialNonClickableItem()
        {
            return m_IsSpecialNonClickableItem;
        }

        public void SetIsSpecialNonClicableItem(bool isSpecialNonClickableItem)
        {
            m_IsSpecialNonClickableItem = isSpecialNonClickableItem;
        }
        
        public bool GetIsEnabledItem()
        {
            return m_IsEnabledItem;
        }

        public void SetIsEnabledItem(bool isEnabledItem)
        {
            m_IsEnabledItem = isEnabledItem;
        }
    }

    /// <summary>
    /// A fragment that browses directories and returns the selected backup file path through
    /// IFileFolderPathSelected.
    /// </summary>
    public class FoldersBrowserFragment : Android.App.Fragment
    {
        public static String KEY_FULL_PATH   = "key_full_path";
        public static String KEY_FILENAME    = "key_filename";
        public static String KEY_FILESIZE    = "key_filesize";
        public static String KEY_MIMETYPE    = "key_mimetype";
        public static String KEY_CURR_DIR    = "key_curr_dir";
        public static String KEY_INITIAL_DIR = "key_initial_dir";

        private const string TAG = "FoldersBrowserFragment";
        private MainActivity m_MainActivity = null;
        private ImageView m_BackImageView   = null;
        private ListView m_FoldersBrowserListView = null;
        /// <summary>
        /// The directory whose contents are listed. The up, new-folder and save actions all build
        /// their paths from it.
        /// </summary>
        private Java.IO.File m_CurrentDirectory    = null;
        private TextView m_CurrentDirectoryNameTextView = null;
        private TextView m_CurrentDirectoryNameTextView2 = null;
        /// <summary>
        /// Kept from OnCreateView because DisplayFiles needs it for the adapter and the new-folder
        /// dialog needs it to inflate its layout. Nothing can be listed before OnCreateView has
        /// run.
        /// </summary>
        private LayoutInflater m_Inflater = null;
        private IFileFolderPathSelected m_FileFolderPathSelected = null;        
        private List<FileBrowserListItem> m_FoldersBrowserListItemsArrayList = new List<FileBrowserListItem>();
        /// <summary>
        /// Captured when the fragment is constructed and used as the starting directory each time
        /// the view is created.
        /// </summary>
        private Java.IO.File mExternalStorageDirectory = Android.OS.Environment.ExternalStorageDirectory;
        /// <summary>
        /// When true, the ".." row stays available at "/storage" and "/mnt". It is initialised to
        /// true and not changed in this class.
        /// </summary>
        private bool m_AllowBackupTpNonUserFolders = true;

        /// <summary>
        /// The parameterless constructor takes the activity from Global.s_GlobalContext and leaves
        /// the selection callback null. Saving then only closes the fragment without reporting a
        /// path.
        /// </summary>
        public FoldersBrowserFragment()
        {
            Logger.i(TAG, "C\'tor 1 Started");

            m_MainActivity = (MainActivity) Global.s_GlobalContext;

            Logger.i(TAG, "C\'tor 1 Finished");
        }

        public FoldersBrowserFragment(MainActivity mainActivity, IFileFolderPathSelected fileFolderPathSelected)
        {
            Logger.i(TAG, "C\'tor 2 Started");

            m_MainActivity = mainActivity;
            m_FileFolderPathSelected = fileFolderPathSelected;

            Logger.i(TAG, "C\'tor 2 Finished");
        }

        /// <summary>
        /// Hides the action bar shadow, wires the back icon, the page and the list, and then lists
        /// the starting directory. The text views and list view must be found before
        /// DisplayDirectoryContent runs, because it writes to them.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            m_Inflater = inflater;

            View view = inflater.Inflate(Resource.Layout.browse_files_folders_list, container, false);

            view.FindViewById<View>(Resource.Id.action_bar_shadow_linear_layout).Visibility = ViewStates.Gone;

            m_BackImageView  = view.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            
            if (m_BackImageView != null)
            {
                m_BackImageView.Click += back_Click;
            }
            
            
            TextView titleTextView = view.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);

            titleTextView.Text = Resources.GetString(Resource.String.backup);
            titleTextView.Visibility = ViewStates.Visible;

            LinearLayout rlWholePage = view.FindViewById<LinearLayout>( Resource.Id.rlWholePage );
            
            // Subscribing to Click makes the layout clickable, so taps on the page's empty areas
            // are handled here and the handler does nothing.
            rlWholePage.Click += rlWholePage_Click;

            m_CurrentDirectoryNameTextView = view.FindViewById<TextView>(Resource.Id.leftBrowsePartTextView);
            m_CurrentDirectoryNameTextView2 = view.FindViewById<TextView>(Resource.Id.leftBrowsePartTextView2);            

            // Every new view starts at the external storage root, not at the last folder visited.
            m_CurrentDirectory = mExternalStorageDirectory;
            
            m_FoldersBrowserListView = view.FindViewById<ListView>(Android.Resource.Id.List);
            m_FoldersBrowserListView.ItemClick += foldersBrowserListView_ItemClick;            

            Button saveButton = view.FindViewById<Button>(Resource.Id.directory_save);
            saveButton.Visibility = ViewStates.Visible;
            saveButton.Click += saveButton_Click;

            DisplayDirectoryContent(m_CurrentDirectory);

            return view;
        }

        public override void OnPause()
        {
            base.OnPause();

            // Pops the back stack down to and including the entry named after this fragment's Java
            // class, so leaving the screen also removes it from the stack.
            m_MainActivity.FragmentManager.PopBackStack(Class.Name, PopBackStackFlags.Inclusive);
        }

        private void rlWholePage_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Spins the back icon through a half turn, from 180 to 360 degrees, over 180 ms at linear
        /// speed. The fragment is closed from the animation's end callback rather than straight
        /// away.
        /// </summary>
        protected void back_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "back_Click Started");

            ITimeInterpolator animationInterpolator = new LinearInterpolator();
            AnimatorSet animationSet = new AnimatorSet();
            List<Animator> itemAnimators = new List<Animator>();

            itemAnimators.Add(ObjectAnimator.OfFloat(m_BackImageView, "rotation", 180f, 360f));

            animationSet.PlayTogether(itemAnimators);

            animationSet.SetDuration(180);
            animationSet.SetInterpolator(animationInterpolator);

            animationSet.AddListener(new AnimatorListener(this));                 

            animationSet.Start();

            FragmentManager.GetBackStackEntryAt(0);

            Logger.i(TAG, "back_Click Finished");
        }

        /// <summary>
        /// Removes this fragment with a transaction on the activity's FragmentManager. Any
        /// exception thrown while committing is reported to Raygun in the background when a client
        /// is configured, and is otherwise ignored.
        /// </summary>
        protected void CloseThisFragment()
        {
            try
            {
                FragmentTransaction fragmentTransaction = m_MainActivity.FragmentManager.BeginTransaction();
                fragmentTransaction.Remove(this);
                fragmentTransaction.Commit();
            }
            catch (Exception exc)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(exc, Global.Resources.DefaultRayGunArguments);
                }
            }
        }
        
        /// <summary>
        /// Decides whether the ".." row is shown. It is hidden when there is no current directory
        /// or the directory has no parent, as at "/". At "/storage" or "/mnt" it is also hidden if
        /// m_AllowBackupTpNonUserFolders is false.
        /// </summary>
        private bool isDirectoryUpEnabled()
        {
            if (m_CurrentDirectory == null)
            {
                return false;
            }

            if (m_CurrentDirectory.Parent == null)
            {
                return false;
            }

            if ((m_CurrentDirectory.AbsolutePath.Equals("/storage"))
                || (m_CurrentDirectory.AbsolutePath.Equals("/mnt")))
            {
                if (!m_AllowBackupTpNonUserFolders)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Paths that are not directories are ignored and leave the current directory and list
        /// unchanged, so clicking a file row does nothing.
        /// </summary>
        private void DisplayDirectoryContent(Java.IO.File newDirectory)
        {
            
            if (!newDirectory.IsDirectory)
            {
                return;
            }
            else
            {
                m_CurrentDirectory = newDirectory;
            }

            if (!m_CurrentDirectory.Exists())
            {
                m_CurrentDirectory = new Java.IO.File("");
            }

            // The first header line ends up showing the parent path and the second shows the
            // folder's own name. For example, "/storage/emulated/0" shows "/storage/emulated" and
            // "0". At the root, whose parent is null, the first line stays empty.
            m_CurrentDirectoryNameTextView.Text = m_CurrentDirectory.AbsolutePath;
            m_CurrentDirectoryNameTextView.Text = "";
            if (m_CurrentDirectory.Parent != null)
            {
                m_CurrentDirectoryNameTextView.Text = m_CurrentDirectory.Parent;
            }

            m_CurrentDirectoryNameTextView2.Text = m_CurrentDirectory.Name;

            DisplayFiles(newDirectory.ListFiles());
        }

        /// <summary>
        /// Rebuilds the shared list from scratch on every navigation and replaces the adapter. The
        /// list is filled in several passes whose order matters: real entries are collected and
        /// sorted first, then the synthetic rows are inserted at fixed indices.
        /// </summary>
        private void DisplayFiles(Java.IO.File[] filesArray)
        {
            m_FoldersBrowserListItemsArrayList.Clear();

            // The backup file name is the app_name string plus ".backup". The save button builds
            // the same name, so the file it would write stays selectable here.
            String applicationBackupFileName = m_MainActivity.GetString(Resource.String.app_name) + ".backup";

            for ( int i = 0; i < filesArray.Length; i++ )
            {
                // Null entries and entries the app cannot read are left out of the list
                // altogether.
                if ((filesArray[i] != null) && (filesArray[i].CanRead()))
                {
                    FileBrowserListItem aFileBrowserListItem = new FileBrowserListItem();

                    Java.IO.File aFilesFoldersBrowserListItem = filesArray[i];

                    aFileBrowserListItem.SetFileName(aFilesFoldersBrowserListItem.Name);
                    aFileBrowserListItem.SetFilePath(aFilesFoldersBrowserListItem.Path);
                    aFileBrowserListItem.SetIsDirectory(aFilesFoldersBrowserListItem.IsDirectory);

                    if (!aFilesFoldersBrowserListItem.IsDirectory)
                    {
                        // Only files get a properties text: their size formatted by Android's
                        // short file-size formatter. Folders keep the empty default.
                        var fileProperties = Formatter.FormatShortFileSize(m_MainActivity, aFilesFoldersBrowserListItem.Length());
                        aFileBrowserListItem.SetFileProperties(fileProperties);

                        if (aFilesFoldersBrowserListItem.Name.Equals(applicationBackupFileName))
                        {
                            aFileBrowserListItem.SetIsApplicationBackupFile(true);
                        }
                    }

                    m_FoldersBrowserListItemsArrayList.Add(aFileBrowserListItem);
                }
            }
            
            FilesFoldersBrowserListItemComparer itemComparer =  new FilesFoldersBrowserListItemComparer();
            
            // Sorting must come before the synthetic rows are inserted, because those rows have
            // null paths and must stay at the top.
            m_FoldersBrowserListItemsArrayList.Sort(itemComparer);

            // Index 0 is a non-clickable "folders" header row.
            FileBrowserListItem aDirUpBrowserListItem = new FileBrowserListItem();
            aDirUpBrowserListItem.SetIsSpecialNonClicableItem(true);
            aDirUpBrowserListItem.SetFileName(m_MainActivity.GetString(Resource.String.folders));

            m_FoldersBrowserListItemsArrayList.Insert(0, aDirUpBrowserListItem);

            FileBrowserListItem aCreateFolderBrowserListItem = new FileBrowserListItem();
            aCreateFolderBrowserListItem.SetIsDirectoryUp(false);
            aCreateFolderBrowserListItem.SetIsSpecialNonClicableItem(false);
            aCreateFolderBrowserListItem.SetIsEnabledItem(true);
            aCreateFolderBrowserListItem.SetIsCreateFolder(true);
            aCreateFolderBrowserListItem.SetFileName(m_MainActivity.GetString(Resource.String.new_folder));

            // Index 1 is always the new-folder row, ahead of any real entries.
            m_FoldersBrowserListItemsArrayList.Insert(1, aCreateFolderBrowserListItem);

            FileBrowserListItem aDirUpBrowserListItem2;

            if (isDirectoryUpEnabled())
            {
                aDirUpBrowserListItem2 = new FileBrowserListItem();
                aDirUpBrowserListItem2.SetIsDirectoryUp(true);
                aDirUpBrowserListItem2.SetIsSpecialNonClicableItem(false);
                aDirUpBrowserListItem2.SetIsEnabledItem(isDirectoryUpEnabled());
                aDirUpBrowserListItem2.SetFileName("..");
                
                // When going up is allowed, ".." takes index 2 and real entries start at index 3;
                // otherwise they start at index 2.
                m_FoldersBrowserListItemsArrayList.Insert(2, aDirUpBrowserListItem2);
            }

            // Inserts a non-clickable "files" header before the first plain file. Because the
            // comparer puts directories first, that is the boundary between folders and files. The
            // loop breaks right after inserting, so the shifting indices are never revisited, and
            // a folder with no files gets no header. Example: Music, notes.txt and Foo.backup
            // (with app_name Foo) give Folders, New folder, .., Music, Files, Foo.backup,
            // notes.txt.
            for (int i = 0; i < m_FoldersBrowserListItemsArrayList.Count; i++)
            {
                FileBrowserListItem aFileBrowserListItem = m_FoldersBrowserListItemsArrayList[i];

                if ((!aFileBrowserListItem.GetIsDirectory())
                   && (!aFileBrowserListItem.GetIsDirectoryUp())
                   && (!aFileBrowserListItem.GetIsCreateFolder())
                    && (!aFileBrowserListItem.GetIsSpecialNonClickableItem()))
                {
                    FileBrowserListItem aFiles = new FileBrowserListItem();
                    aFiles.SetIsSpecialNonClicableItem(true);
                    aFiles.SetFileName(m_MainActivity.GetString(Resource.String.files));

                    m_FoldersBrowserListItemsArrayList.Insert(i, aFiles);
                    break;
                }
            }

            // Plain files are disabled, except the app's backup file. In the example above
            // notes.txt is disabled and Foo.backup stays enabled.
            for (int i = 0; i < m_FoldersBrowserListItemsArrayList.Count; i++)
            {
                FileBrowserListItem aFileBrowserListItem = m_FoldersBrowserListItemsArrayList[i];

                if ((!aFileBrowserListItem.GetIsDirectory())
                   && (!aFileBrowserListItem.GetIsDirectoryUp())
                   && (!aFileBrowserListItem.GetIsCreateFolder())
                   && (!aFileBrowserListItem.GetIsSpecialNonClickableItem())
                   && (!aFileBrowserListItem.GetIsApplicationBackupFile()))
                {
                    aFileBrowserListItem.SetIsEnabledItem(false);
                }
            }

            FilesFoldersBrowserListAdapter filesFoldersBrowserListAdapter = new FilesFoldersBrowserListAdapter(m_MainActivity, m_Inflater, m_FoldersBrowserListItemsArrayList, false);
            m_FoldersBrowserListView.Adapter = filesFoldersBrowserListAdapter;

        }

        /// <summary>
        /// ev.Position indexes m_FoldersBrowserListItemsArrayList directly. This only holds because
        /// the adapter was built from this same list in DisplayFiles.
        /// </summary>
        private void foldersBrowserListView_ItemClick(object sender, AdapterView.ItemClickEventArgs ev)
        {
            FileBrowserListItem aFileBrowserListItem = m_FoldersBrowserListItemsArrayList[ev.Position];

            // Back button
            if (aFileBrowserListItem.GetIsDirectoryUp())
            {
                // Moves to the parent directory. The ".." row only exists when
                // isDirectoryUpEnabled returned true, so ParentFile has a value here.
                DisplayDirectoryContent(m_CurrentDirectory.ParentFile);
                return;
            }

            if (aFileBrowserListItem.GetIsCreateFolder())
            {
                m_NewDirectoryButton_Click(sender, new EventArgs());
                return;
            }

            // Others
            try
            {
                // Any other row is opened by its stored path. DisplayDirectoryContent ignores it
                // unless it is a directory, and Java exceptions raised on the way show a short
                // "can't read" toast.
                Java.IO.File aFile = new Java.IO.File(aFileBrowserListItem.GetFilePath());
                if (aFile != null)
                {
                    DisplayDirectoryContent(aFile);
                }
            }
            catch (Java.Lang.Exception e)
            {
                Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.filebrowser_error_read_file), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Checks that the current folder is writable by creating and closing an empty "test.tst"
        /// there, then deleting it in the finally block whether or not the write succeeded. Only
        /// after that check does it pick the backup path.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            string newFolderPath = m_CurrentDirectory.AbsolutePath + Java.IO.File.Separator + "test.tst";
            Java.IO.File aTestFile = new Java.IO.File(newFolderPath);
            bool aTestSuccess = true;
            try
            {
                Java.IO.FileOutputStream aTestFileOutputStream = new Java.IO.FileOutputStream(aTestFile);

                try
                {
                    // A failure while closing the probe stream is ignored; only the failure to
                    // open it counts as "can't save here".
                    aTestFileOutputStream.Close();
                }
                catch (Java.Lang.Throwable)
                {
                }
            }
            catch (Java.Lang.Throwable exc)
            {
                Logger.e(TAG, "Save Button Click Failed", exc);
                aTestSuccess = false;
            }
            finally
            {
                if (aTestFile.Exists())
                {
                    aTestFile.Delete();
                }
            }


            if (!aTestSuccess)
            {
                Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.can_not_save_here), ToastLength.Short).Show();
                return;
            }


            String applicationBackupFileName = m_MainActivity.GetString(Resource.String.app_name) + ".backup";

            // The target is always the current folder plus the fixed backup file name. The user
            // chooses the folder, never the file name.
            String newFileName = m_CurrentDirectory.AbsolutePath + Java.IO.File.Separator + applicationBackupFileName;

            if (!(Android.Text.TextUtils.IsEmpty(newFileName)))
            {
                Java.IO.File aTestFile2 = new Java.IO.File(newFileName);

                // If a backup already exists, the dialog decides what happens and this method
                // returns without reporting the path. Choosing index 0 (overwrite) reports the
                // path and closes the fragment; choosing cancel dismisses the list dialog and
                // leaves the fragment open.
                if (aTestFile2.Exists())
                {

                    String[] arrItems = new String[] { m_MainActivity.GetString(Resource.String.overwrite), m_MainActivity.GetString(Resource.String.cancel) };
                    Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(m_MainActivity);
                    builder.SetTitle(Resource.String.backup_exists);

                    builder.SetItems(arrItems,
                                delegate(object s, DialogClickEventArgs args)
                                {
                                    int which = args.Which;
                                    if (which == 0)
                                    {
                                        if (m_FileFolderPathSelected != null)
                                        {
                                            m_FileFolderPathSelected.PathWasSelected(m_MainActivity, newFileName);
                                        }

                                        CloseThisFragment();
                                    }

                                });
                    
                    builder.Show();

                    return;
                }
            }

            // No backup exists yet, so the path is reported and the fragment closes straight away.
            if (m_FileFolderPathSelected != null)
            {
                m_FileFolderPathSelected.PathWasSelected(m_MainActivity, newFileName);
            }

            CloseThisFragment();
        }

        /// <summary>
        /// Shows a dialog asking for a folder name and wires its add and cancel buttons. The dialog
        /// is shown before the buttons are looked up, but both are looked up in the inflated view,
        /// so the order does not matter.
        /// </summary>
        private void m_NewDirectoryButton_Click(object sender, EventArgs e)
        {
            View newFolderDlg = m_Inflater.Inflate(Resource.Layout.browse_files_folders_new_folder, null);

            AlertDialog.Builder builder = new AlertDialog.Builder(m_MainActivity);

            builder.SetView(newFolderDlg);
            AlertDialog alertDialog = builder.Create();
            alertDialog.Show();

            EditText newDirectoryNameEditText = newFolderDlg.FindViewById<EditText>(Resource.Id.dialog_txt_name);

            var addButton = newFolderDlg.FindViewById<Button>(Resource.Id.add_button);
            addButton.Click += delegate
            {
                // The typed text is appended to the current path as one segment. Mkdir creates
                // only that final folder and returns false if it already exists or cannot be
                // created.
                var newFolderPath = m_CurrentDirectory.AbsolutePath + Java.IO.File.Separator + newDirectoryNameEditText.Text;
                var newFolder = new Java.IO.File(newFolderPath);
                var aSuccess = newFolder.Mkdir();
                if (aSuccess)
                {
                    // On success the browser moves into the new, empty folder. On failure it stays
                    // put and shows a toast. Either way the dialog closes.
                    DisplayDirectoryContent(newFolder);
                }
                else
                {
                    Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.can_not_create), ToastLength.Short).Show();
                }
                alertDialog.Dismiss();
            };

            var cancelButton = newFolderDlg.FindViewById<Button>(Resource.Id.cancel_button);
            cancelButton.Click += delegate { alertDialog.Dismiss(); };
        }

        
        /// <summary>
        /// Bridges the Java animator callbacks to the fragment. Only the end of the back-icon
        /// animation closes the fragment; a cancelled animation leaves it open.
        /// </summary>
        private class AnimatorListener : Java.Lang.Object, Android.Animation.Animator.IAnimatorListener
        {
            private FoldersBrowserFragment m_FoldersBrowserFragment;

            public AnimatorListener(FoldersBrowserFragment foldersBrowserFragment)
            {
                m_FoldersBrowserFragment = foldersBrowserFragment;
            }

            public void OnAnimationStart(Animator animation)
            {
                
            }

            public void OnAnimationRepeat(Animator animation)
            {
                
            }

            public void OnAnimationEnd(Animator animation)
            {
                m_FoldersBrowserFragment.CloseThisFragment();
            }

            public void OnAnimationCancel(Animator animation)
            {
                
            }
        }
    }
}
