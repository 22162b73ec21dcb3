/*
 * Holds the data for one row of the file browser list. Each row has a display name, a path, an
 * optional properties string, and flags for a folder, the ".." up entry, a non-clickable section
 * header, a create-folder row, a backup file, or a disabled row. FilesBrowserFragment fills these
 * through the setters, and FilesFoldersBrowserListAdapter reads them back to choose icons, text
 * sizes and whether a row reacts to taps. Deriving from Java.Lang.Object lets the adapter return
 * an instance from GetItem.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using System;

namespace WelvaFen.Fragments
{
    public class FileBrowserListItem : Java.Lang.Object
    {
        private String m_FileName;
        private String m_FilePath;
        /// <summary>
        /// Starts empty so the adapter's TextUtils.IsEmpty check hides the second text line for
        /// folders and header rows, which never set it.
        /// </summary>
        private String m_FileProperties = "";
        private Boolean m_IsDirectory;
        private Boolean m_IsDirectoryUp;
        /// <summary>
        /// True for section headers. The adapter's IsEnabled returns false for these rows, and
        /// GetView draws them with the special header layout instead of the normal row.
        /// </summary>
        private Boolean m_IsSpecialNonClickableItem;
        private Boolean m_IsCreateFolderItem;
        private Boolean m_IsApplicationBackupFile;
        /// <summary>
        /// Starts true, and only the ".." row sets it explicitly. A false value makes the adapter
        /// report the row as disabled.
        /// </summary>
        private bool m_IsEnabledItem = true;

        public String GetFileName()
        {
            return m_FileName;
        }

        public void SetFileName(String fileName)
        {
            m_FileName = fileName;
        }

        public String GetFilePath()
        {
            return m_FilePath;
        }

        public void SetFilePath(String filePath)
        {
            m_FilePath = filePath;
        }

        public String GetFileProperties()
        {
            return m_FileProperties;
        }

        public void SetFileProperties(String fileProperties)
        {
            m_FileProperties = fileProperties;
        }

        public Boolean GetIsDirectory()
        {
            return m_IsDirectory;
        }

        public void SetIsDirectory(Boolean isDir)
        {
            m_IsDirectory = isDir;
        }

        public Boolean GetIsDirectoryUp()
        {
            return m_IsDirectoryUp;
        }

        public void SetIsDirectoryUp(Boolean isDirUp)
        {
            m_IsDirectoryUp = isDirUp;
        }

        public Boolean GetIsCreateFolder()
        {
            return m_IsCreateFolderItem;
        }

        public void SetIsCreateFolder(Boolean isCreateFolder)
        {
            m_IsCreateFolderItem = isCreateFolder;
        }

        public Boolean GetIsApplicationBackupFile()
        {
            return m_IsApplicationBackupFile;
        }

        public void SetIsApplicationBackupFile(Boolean isApplicationBackupFile)
        {
            m_IsApplicationBackupFile = isApplicationBackupFile;
        }

        public Boolean GetIsSpecialNonClickableItem()
        {
            return m_IsSpecialNonClickableItem;
        }

        public void SetIsSpecialNonClicableItem(Boolean isSpecialNonClickableItem)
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
}
