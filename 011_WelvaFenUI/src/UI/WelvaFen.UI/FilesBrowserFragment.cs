/*
 * Shows a full-screen file browser. It starts at the external storage root and lets the user open
 * folders, go up through a ".." row, and either pick a readable file or press the select button to
 * pick a backup file in the current folder. OnCreateView wires the widgets and loads the first
 * listing. DisplayDirectoryContent decides whether a target is navigated into or selected, and
 * DisplayFiles rebuilds the shared item list and gives it to a new adapter. Both ways of selecting
 * pass an absolute path to the IFileFolderPathSelected callback, when there is one, and then
 * remove the fragment. The adapter turns each entry into a row and draws header rows apart from
 * file and folder rows.
 */
using System;
using System.Collections.Generic;
using Java.Text;
using Java.IO;
using System.Text;
using Android.Annotation;
using Mindscape.Raygun4Net;
using Android.App;
using Android.Util;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.OS;
using Android.Support.V4.Content;
using Logics;
using Android.Animation;
using Android.Views.Animations;

namespace WelvaFen.Fragments
{
    /// <summary>
    /// Keeps the current directory and the displayed items in fields, so the click handlers index
    /// into the same list the adapter draws.
    /// </summary>
    public class FilesBrowserFragment : Android.App.Fragment
    {
        private const String TAG = "FilesBrowserFragment";

        /// <summary>
        /// Serves as the context for strings, toasts, the adapter and fragment transactions; both
        /// constructors assign it.
        /// </summary>
        private MainActivity m_MainActivity;

        public static String KEY_FULL_PATH = "key_full_path";

        public static String KEY_FILENAME = "key_filename";

        public static String KEY_FILESIZE = "key_filesize";

        public static String KEY_MIMETYPE = "key_mimetype";

        public static String KEY_CURR_DIR = "key_curr_dir";

        public static String KEY_INITIAL_DIR = "key_initial_dir";

        private ImageView m_BackImageView;
        private ListView m_FilesBrowserListView;
        /// <summary>
        /// The directory being listed; up navigation and the select button both read it, and only
        /// directories are ever stored here.
        /// </summary>
        private Java.IO.File m_CurrentDirectory;
        /// <summary>
        /// Shows the parent path of the current directory, while the second text view shows only
        /// its last name segment.
        /// </summary>
        private TextView m_CurrentDirectoryNameTextView;
        private TextView m_CurrentDirectoryNameTextView2;
        /*
         * Tracks the inflater that was used to create the UI, so we can pass the inflater to the list Adapter.
         */
        private LayoutInflater m_Inflater;

        /// <summary>
        /// Stays null when the parameterless constructor is used; a selection then only closes the
        /// fragment.
        /// </summary>
        private IFileFolderPathSelected m_FileFolderPathSelected;

        /// <summary>
        /// The same list instance is handed to every adapter, so a ListView position is also an
        /// index here, header and ".." rows included.
        /// </summary>
        private List<FileBrowserListItem> m_FileBrowserListItemsArrayList = new List<FileBrowserListItem>();

        /// <summary>
        /// Read once when the fragment is constructed and used as the starting directory each time
        /// the view is created.
        /// </summary>
        private Java.IO.File mExternalStorageDirectory = Android.OS.Environment.ExternalStorageDirectory;

        /// <summary>
        /// When false, up navigation stops at /storage or /mnt; with the value true, the user can
        /// climb to the filesystem root.
        /// </summary>
        bool m_AllowRestoreFromNonUserFolders = true;

        /// <summary>
        /// Parameterless form needed by the platform for fragment recreation; the activity comes
        /// from a cast of Global.s_GlobalContext and no callback is set.
        /// </summary>
        public FilesBrowserFragment()
        {
            WelvaFen.Helpers.Logger.i(TAG, "C'tor 1 Started");
            m_MainActivity = (MainActivity)Global.s_GlobalContext;
            WelvaFen.Helpers.Logger.i(TAG, "C'tor 1 Finished");
        }

        /// <summary>
        /// Constructor used by FilesFoldersBrowserManager; the callback given here receives the
        /// selected path.
        /// </summary>
        public FilesBrowserFragment(MainActivity mainActivity, IFileFolderPathSelected fileFolderPathSelected)
        {
            WelvaFen.Helpers.Logger.i(TAG, "C'tor 2 Started");
            m_MainActivity = mainActivity;
            m_FileFolderPathSelected = fileFolderPathSelected;
            WelvaFen.Helpers.Logger.i(TAG, "C'tor 2 Finished");
        }
        /// <summary>
        /// Inflates the layout, hides the action bar shadow, sets the title to the restore string
        /// and wires the back, page, select and list handlers before loading the first listing.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            /*
             * Store this, if we need to recreate the view
             */
            m_Inflater = inflater;

            View result = inflater.Inflate(Resource.Layout.browse_files_folders_list, container, false);

            View actionBarShadow = result.FindViewById<View>(Resource.Id.action_bar_shadow_linear_layout);
            actionBarShadow.Visibility = ViewStates.Gone;

            /*
              * Gets references to all the widgets.
              */
            m_BackImageView = (ImageView)result.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            // Only the back image is null-checked; the other widgets are looked up on the
            // assumption that the layout contains them.
            if (m_BackImageView != null)
            {
                m_BackImageView.Click += back_Click;
            }

            TextView leftTitlePartTextView = (TextView)result.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
            leftTitlePartTextView.Text = Resources.GetString(Resource.String.restore);
            leftTitlePartTextView.Visibility = ViewStates.Visible;

            LinearLayout rlWholePage = (LinearLayout)result.FindViewById<LinearLayout>(Resource.Id.rlWholePage);
            // Subscribing the empty handler makes the root layout clickable, so taps on blank
            // areas are consumed here instead of reaching views of the content underneath, since
            // the fragment is added on top of it.
            rlWholePage.Click += rlWholePage_Click;

            m_CurrentDirectoryNameTextView = (TextView)result.FindViewById<TextView>(Resource.Id.leftBrowsePartTextView);
            m_CurrentDirectoryNameTextView2 = (TextView)result.FindViewById<TextView>(Resource.Id.leftBrowsePartTextView2);

            Button selectButton = (Button)result.FindViewById<Button>(Resource.Id.directory_save);
            selectButton.Visibility = ViewStates.Visible;
            selectButton.Text = m_MainActivity.GetString(Resource.String.select);
            selectButton.Click += selectButton_Click;

            // Resets to the storage root on every view creation, so the browser always reopens at
            // the top.
            m_CurrentDirectory = mExternalStorageDirectory;
            m_FilesBrowserListView = (ListView)result.FindViewById<ListView>(Android.Resource.Id.List);
            m_FilesBrowserListView.ItemClick += filesBrowserListView_ItemClick;


            /*
             * Load the initial directory.
             */
            DisplayDirectoryContent(m_CurrentDirectory);

            return result;
        }

        /// <summary>
        /// Leaving the screen discards the browser instead of keeping it to return to.
        /// </summary>
        public override void OnPause()
        {

            base.OnPause();

            // The name matches the one passed to AddToBackStack in FilesFoldersBrowserManager;
            // Inclusive pops that entry and any entries above it.
            m_MainActivity.FragmentManager.PopBackStack(this.Class.Name, PopBackStackFlags.Inclusive);
        }

        void rlWholePage_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Spins the back arrow from 180 to 360 degrees over 180 ms at a constant rate; the
        /// fragment is closed by AnimatorListener when the animation ends, not here.
        /// </summary>
        protected void back_Click(object sender, EventArgs e)
        {
            WelvaFen.Helpers.Logger.i(TAG, "back_Click Started");

            ITimeInterpolator interpolator = new LinearInterpolator();
            AnimatorSet lAnimationSet = new AnimatorSet();

            List<Android.Animation.Animator> animators = new List<Android.Animation.Animator>();

            animators.Add(ObjectAnimator.OfFloat(m_BackImageView, "rotation", 180.0f, 360.0f));

            lAnimationSet.PlayTogether(animators);
            lAnimationSet.SetDuration(180);
            lAnimationSet.SetInterpolator(interpolator);
            lAnimationSet.AddListener(new AnimatorListener(this));
            lAnimationSet.Start();

            FragmentManager.GetBackStackEntryAt(0);

            WelvaFen.Helpers.Logger.i(TAG, "back_Click Finished");
        }

        /// <summary>
        /// Removes this fragment in its own transaction. Any exception is sent to Raygun if a
        /// client exists and is otherwise dropped, so callers never see it.
        /// </summary>
        protected void CloseThisFragment()
        {
            try
            {
                FragmentTransaction transactionShowHistory = m_MainActivity.FragmentManager.BeginTransaction();

                transactionShowHistory.Remove(this);
                transactionShowHistory.Commit();
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }
        }

        /// <summary>
        /// Decides whether the ".." row appears. It is false with no current directory or at the
        /// filesystem root, where Parent is null; for example "/" gives false.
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

            // At /storage or /mnt the answer depends on the flag: true lets "/storage" go up to
            // "/", false stops there.
            if (m_CurrentDirectory.AbsolutePath.Equals("/storage") || m_CurrentDirectory.AbsolutePath.Equals("/mnt"))
            {
                if (m_AllowRestoreFromNonUserFolders == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A directory becomes the current one and is listed. A file is ignored if hidden, rejected
        /// with a toast if unreadable, and otherwise reported and the fragment closed. A path that
        /// is neither does nothing.
        /// </summary>
        private void DisplayDirectoryContent(Java.IO.File newDirectory)
        {
            if (newDirectory.IsDirectory)
            {
                m_CurrentDirectory = newDirectory;
                m_CurrentDirectoryNameTextView.Text = m_CurrentDirectory.AbsolutePath;
                m_CurrentDirectoryNameTextView.Text = "";
                // At the root Parent is null and the first line stays empty; for
                // /storage/emulated/0 the lines read /storage/emulated and 0.
                if (m_CurrentDirectory.Parent != null)
                {
                    m_CurrentDirectoryNameTextView.Text = m_CurrentDirectory.Parent;
                }
                m_CurrentDirectoryNameTextView2.Text = m_CurrentDirectory.Name;

                /*
                * Call the DisplayFiles function, we get all the files from the current Directory.
                */
                DisplayFiles(newDirectory.ListFiles());
            }
            else if (newDirectory.IsFile)
            {
                // Hidden files are skipped silently, with no message to the user.
                if (newDirectory.IsHidden)
                {
                    return;
                }

                if (!newDirectory.CanRead())
                {
                    //Should not, really, since list of files only shows the one that we can read, anyway.
                    Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.filebrowser_error_read_file), ToastLength.Short).Show();
                    return;
                }

                String name = newDirectory.Name;
                long size = newDirectory.Length();

                // The fragment closes after a valid file pick whether or not a callback is set.
                if (m_FileFolderPathSelected != null)
                {
                    m_FileFolderPathSelected.PathWasSelected(m_MainActivity, newDirectory.AbsolutePath);

                }

                CloseThisFragment();
            }
        }

        /// <summary>
        /// This function takes an array of Java.IO.File objects and places them into the ListView. It also places a
        /// "door/up" icon for the user to select in case they want to go up one level in the directory.
        /// </summary>
        /// <param name="filesArray">Java.IO.File objects that represent the directories and files to be displayed.</param>
        private void DisplayFiles(Java.IO.File[] filesArray)
        {
            /*
             * Clear the currently displayed content
             */
            m_FileBrowserListItemsArrayList.Clear();

            /*
             * Loop through each item and create a list item for it. Once the list is sorted, insert the headers and,
             * at the top of the list, a "door" icon that signifies a way to go up one directory.
             */
            if (filesArray != null)
            {
                // Null entries are skipped. Each item records name, path and directory flag, and
                // plain files also get a short size string such as "1.2 MB".
                for (int i = 0; i < filesArray.Length; i++)
                {
                    if (filesArray[i] != null)
                    {
                        FileBrowserListItem item2 = new FileBrowserListItem();
                        Java.IO.File currentFile = filesArray[i];

                        item2.SetFileName(currentFile.Name);
                        item2.SetFilePath(currentFile.Path);
                        item2.SetIsDirectory(currentFile.IsDirectory);

                        if (!currentFile.IsDirectory)
                        {
                            String fileSize = Android.Text.Format.Formatter.FormatShortFileSize(m_MainActivity, currentFile.Length());

                            item2.SetFileProperties(fileSize);
                        }

                        m_FileBrowserListItemsArrayList.Add(item2);
                    }
                }
            }

            FilesFoldersBrowserListItemComparer comparer = new FilesFoldersBrowserListItemComparer();

            // Sorting happens before any header or ".." row is inserted, so only real entries are
            // ordered by the comparer.
            m_FileBrowserListItemsArrayList.Sort(comparer);

            FileBrowserListItem header = new FileBrowserListItem();
            header.SetIsSpecialNonClicableItem(true);
            header.SetFileName(m_MainActivity.GetString(Resource.String.folders));
            // The Folders header always sits at index 0, even for an empty directory; the adapter
            // hides the separator at position 0.
            m_FileBrowserListItemsArrayList.Insert(0, header);

            FileBrowserListItem item;

            /*
             * If we are not at the top level of the directory tree, add the directory up.
             */
            if (isDirectoryUpEnabled())
            {
                item = new FileBrowserListItem();
                item.SetIsDirectoryUp(true);
                item.SetIsSpecialNonClicableItem(false);
                item.SetIsEnabledItem(isDirectoryUpEnabled());
                item.SetFileName("..");

                m_FileBrowserListItemsArrayList.Insert(1, item);
            }

            // Puts a Files header before the first plain file in sorted order. For [Folders, ..,
            // DCIM, Music, a.txt] it inserts at 4, giving [Folders, .., DCIM, Music, Files,
            // a.txt]. The loop breaks because the insert shifts later indexes and one header is
            // enough; with no plain files no Files header is added.
            for (int i = 0; i < m_FileBrowserListItemsArrayList.Count; i++)
            {
                FileBrowserListItem pItem = m_FileBrowserListItemsArrayList[i];
                if (pItem.GetIsDirectory() == false && pItem.GetIsDirectoryUp() == false && pItem.GetIsSpecialNonClickableItem() == false)
                {
                    header = new FileBrowserListItem();
                    header.SetIsSpecialNonClicableItem(true);
                    header.SetFileName(m_MainActivity.GetString(Resource.String.files));
                    m_FileBrowserListItemsArrayList.Insert(i, header);
                    break;
                }
            }

            // A new adapter is built over the same list on each listing; highlightFiles true
            // selects the styling where folder rows get the smaller text and files keep the
            // larger.
            FilesFoldersBrowserListAdapter pAdapter = new FilesFoldersBrowserListAdapter(m_MainActivity, m_Inflater, m_FileBrowserListItemsArrayList, true);

            m_FilesBrowserListView.Adapter = pAdapter;
        }

        /// <summary>
        /// This function handles when an item in the ListView has been clicked, and what do accordingly. If the item is a
        /// directory, this function creates an array of Java.IO.Files, and passes it the DisplayFiles to populate. If it is
        /// a file, it passes the selected file path to the selection listener.
        /// </summary>
        /// <param name="sender">Object that represents the ListView that was clicked.</param>
        /// <param name="ev">Information about the position that was clicked.</param>
        private void filesBrowserListView_ItemClick(object sender, AdapterView.ItemClickEventArgs ev)
        {
            /*
             * Read in the item that was clicked, and check the type of selection.
             */
            FileBrowserListItem item = m_FileBrowserListItemsArrayList[ev.Position];
            // ev.Position indexes the shared list directly; header rows are disabled by the
            // adapter's IsEnabled, so the ListView does not deliver clicks on them.
            if (item.GetIsDirectoryUp())
            {
                // The up row only exists when isDirectoryUpEnabled found a parent, so ParentFile
                // is available here.
                DisplayDirectoryContent(m_CurrentDirectory.ParentFile);
            }
            else
            {
                try
                {
                    // Rebuilds a File from the stored path and lets DisplayDirectoryContent choose
                    // between navigating and selecting; any exception becomes a read-error toast.
                    Java.IO.File selectedFileDirectory = new Java.IO.File(item.GetFilePath());

                    if (selectedFileDirectory != null)
                    {
                        /*
                         * Call our function to display content based on the selected file.
                         */
                        DisplayDirectoryContent(selectedFileDirectory);
                    }
                }
                catch (Exception)
                {
                    Toast.MakeText(m_MainActivity, m_MainActivity.GetString(Resource.String.filebrowser_error_read_file), ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Selects "&lt;current folder&gt;/&lt;app_name&gt;.backup", for example
        /// /storage/emulated/0/&lt;app_name&gt;.backup. Only existence is checked; a missing backup
        /// shows a toast and keeps the browser open.
        /// </summary>
        private void selectButton_Click(object sender, EventArgs e)
        {
            String filePath = m_CurrentDirectory.AbsolutePath + Java.IO.File.Separator + m_MainActivity.GetString(Resource.String.app_name) + ".backup";
            Java.IO.File newFolder = new Java.IO.File(filePath);

            if (newFolder.Exists() == false)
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

        /// <summary>
        /// Extends Java.Lang.Object so the Java animation framework can call it; only the end
        /// callback acts, closing the owning fragment.
        /// </summary>
        private class AnimatorListener : Java.Lang.Object, Android.Animation.Animator.IAnimatorListener
        {
            private FilesBrowserFragment m_FilesBrowserFragment;

            public AnimatorListener(FilesBrowserFragment filesBrowserFragment)
            {
                m_FilesBrowserFragment = filesBrowserFragment;
            }

            public void OnAnimationStart(Android.Animation.Animator animation)
            {
            }

            public void OnAnimationRepeat(Android.Animation.Animator animation)
            {
            }

            public void OnAnimationEnd(Android.Animation.Animator animation)
            {
                m_FilesBrowserFragment.CloseThisFragment();
            }

            public void OnAnimationCancel(Android.Animation.Animator animation)
            {
            }
        }
    }

    /// <summary>
    /// Builds rows from the shared item list; row ids are positions, and header rows and items
    /// flagged as not enabled cannot be clicked.
    /// </summary>
    public class FilesFoldersBrowserListAdapter : BaseAdapter
    {
        public List<FileBrowserListItem> m_ItemsList;

        private LayoutInflater mInflater;

        private Context m_Context;

        /// <summary>
        /// True gives folder, up and create-folder rows the smaller text size; false gives plain
        /// files the smaller size and file text color.
        /// </summary>
        private bool m_HighlightFiles;

        private Java.Util.HashMap m_FilesExtentionsResources = new Java.Util.HashMap();

        public FilesFoldersBrowserListAdapter(Context context, LayoutInflater inflater, List<FileBrowserListItem> itemsList, bool highlightFiles)
        {
            m_Context = context;
            mInflater = inflater;
            m_ItemsList = itemsList;
            m_HighlightFiles = highlightFiles;
        }

        /// <summary>
        /// A row is clickable only if it is not a header and is flagged enabled.
        /// </summary>
        public override bool IsEnabled(int position)
        {
            if (m_ItemsList[position].GetIsSpecialNonClickableItem())
            {
                return false;
            }
            else
            {
                if (!m_ItemsList[position].GetIsEnabledItem())
                {
                    return false;
                }
            }

            return true;
        }

        public override int Count
        {
            get
            {
                return m_ItemsList.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return m_ItemsList[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Each call inflates a new row from the layout; the passed convertView is replaced, not
        /// reused.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            convertView = mInflater.Inflate(Resource.Layout.browse_files_folders_item, null);

            FileBrowserListItem pItem = m_ItemsList[position];

            Android.Content.Res.Resources t = m_Context.Resources; // Do it one time

            ImageView lPicture = (ImageView)convertView.FindViewById<ImageView>(Resource.Id.fileBrowserListItemImage);
            lPicture.Visibility = ViewStates.Visible;


            // The icon comes from the first matching flag in the order create-folder, up,
            // directory, then file; header rows get the file icon, but their normal row is hidden
            // further down.
            if (pItem.GetIsCreateFolder())
            {
                lPicture.SetImageDrawable(t.GetDrawable(ResourcesUtils.resolveAttribute(m_Context, Resource.Attribute.browse_files_folder_new_folder)));
            }
            else if (pItem.GetIsDirectoryUp())
            {
                lPicture.SetImageDrawable(t.GetDrawable(ResourcesUtils.resolveAttribute(m_Context, Resource.Attribute.browse_files_folder_up)));
            }
            else if (pItem.GetIsDirectory())
            {
                lPicture.SetImageDrawable(t.GetDrawable(ResourcesUtils.resolveAttribute(m_Context, Resource.Attribute.browse_files_folder_folder)));
            }
            else
            {
                lPicture.SetImageDrawable(t.GetDrawable(ResourcesUtils.resolveAttribute(m_Context, Resource.Attribute.browse_files_folder_file)));
            }

            // Circle images get a border: plain files use the color ImageColors.GetNameColor
            // returns for the file name, and all other rows use gray.
            if (lPicture is WelvaFen.UI.CircleImageView)
            {
                WelvaFen.UI.CircleImageView lCircleImage = (WelvaFen.UI.CircleImageView)lPicture;
                lCircleImage.DrawBorderWhenImageExists = true;

                if (pItem.GetIsDirectory() == false && pItem.GetIsDirectoryUp() == false && pItem.GetIsCreateFolder() == false)
                {
                    String colorAsString = ImageColors.GetNameColor(pItem.GetFileName());
                    Android.Graphics.Color pColor = Android.Graphics.Color.ParseColor(colorAsString);

                    lCircleImage.SetBorderColor(pColor.ToArgb());
                }
                else
                {
                    lCircleImage.SetBorderColor(Android.Graphics.Color.Gray.ToArgb());
                }
            }

            TextView label = (TextView)convertView.FindViewById<TextView>(Resource.Id.fileBrowserListItemText);
            label.Text = pItem.GetFileName();

            // Text starts at the huge size and is shrunk per m_HighlightFiles; with highlighting
            // on, "DCIM" gets textSizeBig while "a.txt" stays textSizeHuge.
            label.SetTextSize(Android.Util.ComplexUnitType.Px, t.GetDimension(Resource.Dimension.textSizeHuge));

            if (m_HighlightFiles == false)
            {
                if (pItem.GetIsDirectory() == false && pItem.GetIsDirectoryUp() == false && pItem.GetIsCreateFolder() == false)
                {
                    label.SetTextSize(Android.Util.ComplexUnitType.Px, t.GetDimension(Resource.Dimension.textSizeBig));
                }
            }
            else
            {
                if (pItem.GetIsDirectory() == true || pItem.GetIsDirectoryUp() == true || pItem.GetIsCreateFolder() == true)
                {
                    label.SetTextSize(Android.Util.ComplexUnitType.Px, t.GetDimension(Resource.Dimension.textSizeBig));
                }
            }

            // Every row first gets the folder text color; with highlighting off, plain files
            // switch to the file color below.
            int pColorint = ResourcesUtils.resolveData(m_Context, Resource.Attribute.browse_files_text_color_folder);

            label.SetTextColor(new Android.Graphics.Color(pColorint));

            if (m_HighlightFiles == false)
            {
                if (pItem.GetIsDirectory() == false && pItem.GetIsDirectoryUp() == false && pItem.GetIsCreateFolder() == false)
                {
                    pColorint = ResourcesUtils.resolveData(m_Context, Resource.Attribute.browse_files_text_color_file);

                    label.SetTextColor(new Android.Graphics.Color(pColorint));

                }
            }
            else
            {
                if (pItem.GetIsDirectory() == true || pItem.GetIsDirectoryUp() == true || pItem.GetIsCreateFolder() == true)
                {
                    pColorint = ResourcesUtils.resolveData(m_Context, Resource.Attribute.browse_files_text_color_file);
                }
            }

            // The second line holds the size string and is hidden when empty, so folders, ".." and
            // headers show one line.
            TextView additionalString = (TextView)convertView.FindViewById<TextView>(Resource.Id.fileBrowserListItemText2);
            if (additionalString != null)
            {
                additionalString.Text = pItem.GetFileProperties();
                if (Android.Text.TextUtils.IsEmpty(pItem.GetFileProperties()))
                {
                    additionalString.Visibility = ViewStates.Gone;
                }
                else
                {
                    additionalString.Visibility = ViewStates.Visible;
                }
            }

            ImageView carrotImage = (ImageView)convertView.FindViewById<ImageView>(Resource.Id.nextImageView);
            if (pItem.GetIsDirectory())
            {
                carrotImage.Visibility = ViewStates.Visible;
            }
            else
            {
                carrotImage.Visibility = ViewStates.Invisible;
            }
            carrotImage.Visibility = ViewStates.Gone;

            // Header rows get a separator above them except at position 0, so the Files header is
            // divided from the folders while the top Folders header is not.
            LinearLayout specialItemSeparatorLinearLayout = (LinearLayout)convertView.FindViewById<LinearLayout>(Resource.Id.specialItemSeparatorLinearLayout);
            if (specialItemSeparatorLinearLayout != null)
            {
                specialItemSeparatorLinearLayout.Visibility = ViewStates.Gone;
                if (pItem.GetIsSpecialNonClickableItem())
                {
                    if (position == 0)
                    {
                        specialItemSeparatorLinearLayout.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        specialItemSeparatorLinearLayout.Visibility = ViewStates.Visible;
                    }
                }
            }

            LinearLayout rowLinearLayout = (LinearLayout)convertView.FindViewById<LinearLayout>(Resource.Id.fileBrowserListItemRowLinearLayout);
            LinearLayout rowLinearLayoutSpecial = (LinearLayout)convertView.FindViewById<LinearLayout>(Resource.Id.fileBrowserListItemRowLinearLayout_Special);
            // Header rows swap the normal row for the special row, whose own label receives the
            // header text below.
            if (rowLinearLayout != null && rowLinearLayoutSpecial != null)
            {
                if (pItem.GetIsSpecialNonClickableItem())
                {
                    rowLinearLayout.Visibility = ViewStates.Gone;
                    rowLinearLayoutSpecial.Visibility = ViewStates.Visible;
                }
                else
                {
                    rowLinearLayout.Visibility = ViewStates.Visible;
                    rowLinearLayoutSpecial.Visibility = ViewStates.Gone;
                }
            }

            if (pItem.GetIsSpecialNonClickableItem())
            {
                TextView specialLabel = (TextView)convertView.FindViewById<TextView>(Resource.Id.fileBrowserListItemText_Special);
                specialLabel.Text = pItem.GetFileName();
            }

            return convertView;
        }

        /// <summary>
        /// Returns "" for null or empty names. Any name containing ".log." gives "log", so
        /// "app.log.1" gives "log"; otherwise the text after the last dot is returned, "a.tar.gz"
        /// gives "gz", and a name without a dot gives "".
        /// </summary>
        private String getFileExtention(Java.Lang.String name)
        {
            if (name == null || name.Equals((Java.Lang.Object)""))
            {
                return "";
            }

            if (name.Contains(".log."))
            {
                return "log";
            }

            String retVal = "";
            int ndx = name.LastIndexOf(".");
            if (ndx != -1)
            {
                retVal = name.Substring(ndx + 1);
            }

            return retVal;
        }        
    }

}
