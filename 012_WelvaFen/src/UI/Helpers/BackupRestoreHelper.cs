/*
 * Backs up and restores the crunch history file in a folder named after the app on external
 * storage, handing the file work to BackupRestoreLogics. Backup and Restore build the same fixed
 * path, check the folder and the file, and report problems with a short toast instead of throwing.
 * Backup asks before overwriting an existing file, and Restore passes the restored path on to an
 * optional callback. The two nested IFileFolderPathSelected classes do the same work for a path
 * chosen elsewhere.
 */
using System;
using Android.Content;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Java.IO;
using Android.Content.Res;
using WelvaFen.Fragments;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.PhoneState;
using WelvaFen.UI;

namespace WelvaFen.Helpers
{
    public class BackupRestoreHelper
    {
        public static void Backup(MainActivity mainActivity)
        {
            // The folder is ExternalStorageDirectory plus the app_name string, so both methods
            // must build it the same way or Restore will not find what Backup wrote.
            string baseFolderPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + Java.IO.File.Separator +
                                mainActivity.GetString(Resource.String.app_name);

            Java.IO.File baseFolderFile = new Java.IO.File(baseFolderPath);
            if (!baseFolderFile.Exists())
            {
                // Mkdir creates only this last folder level; if it fails, the backup is abandoned
                // with a toast.
                if (!baseFolderFile.Mkdir())
                {
                    Toast.MakeText(mainActivity, mainActivity.GetString(Resource.String.failed_to_backup_crunch_history),
                        ToastLength.Short).Show();
                    return;
                }
            }

            string crunchHistoryBackupFilePath = baseFolderPath +
                Java.IO.File.Separator + "crunch_history.backup";
            Java.IO.File crunchHistoryBackupFile = new Java.IO.File(crunchHistoryBackupFilePath);
            if (crunchHistoryBackupFile.Exists())
            {
                string[] actions = { mainActivity.GetString(Resource.String.overwrite), mainActivity.GetString(Resource.String.cancel) };
                AlertDialog.Builder builder = new AlertDialog.Builder(mainActivity);
                builder.SetTitle(Resource.String.backup_exists);
                // Item 0 is Overwrite; choosing Cancel (item 1) closes the dialog without writing.
                // The dialog is shown without blocking, so Backup returns before the user answers.
                builder.SetItems(actions, (s, args) =>
                {
                    if (args.Which == 0)
                    {
                        BackupRestoreLogics.Backup(mainActivity, crunchHistoryBackupFilePath);
                    }
                });
                builder.Show();
            }
            else
            {
                BackupRestoreLogics.Backup(mainActivity, crunchHistoryBackupFilePath);
            }
        }

        public static void Restore(MainActivity mainActivity,
            IFileFolderPathSelected fileFolderPathSelected_RestoreExternal)
        {
            string baseFolderPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + Java.IO.File.Separator +
                                mainActivity.GetString(Resource.String.app_name);

            Java.IO.File baseFolderFile = new Java.IO.File(baseFolderPath);
            // A missing folder and a missing file both give the same "not found" toast and stop
            // the restore.
            if (!baseFolderFile.Exists())
            {
                Toast.MakeText(mainActivity, mainActivity.GetString(Resource.String.crunch_history_backup_not_found),
                    ToastLength.Short).Show();
                return;
            }

            string restoreFilePath = baseFolderPath + Java.IO.File.Separator + 
                "crunch_history.backup";
            Java.IO.File restoreFile = new Java.IO.File(restoreFilePath);
            if (!restoreFile.Exists())
            {
                Toast.MakeText(mainActivity, mainActivity.GetString(Resource.String.crunch_history_backup_not_found),
                    ToastLength.Short).Show();
                return;
            }


            BackupRestoreLogics.Restore(mainActivity, restoreFilePath);

            // The callback runs only after BackupRestoreLogics.Restore returns, and it receives
            // the fixed backup path.
            if (fileFolderPathSelected_RestoreExternal != null)
            {
                fileFolderPathSelected_RestoreExternal.PathWasSelected(
                    mainActivity, restoreFilePath);
            }
        }

        /// <summary>
        /// Wraps another selection callback: it restores from the chosen path, then forwards the
        /// same context and path to the wrapped callback if one was given.
        /// </summary>
        public class FileFolderPathSelected_Restore : IFileFolderPathSelected
        {
            IFileFolderPathSelected m_FileFolderPathSelected_RestoreExternal;
            public FileFolderPathSelected_Restore(IFileFolderPathSelected fileFolderPathSelected_RestoreExternal)
            {
                m_FileFolderPathSelected_RestoreExternal = fileFolderPathSelected_RestoreExternal;
            }
            public void PathWasSelected(Context context, string selectedPath)
            {
                BackupRestoreLogics.Restore(context, selectedPath);

                if (m_FileFolderPathSelected_RestoreExternal != null)
                {
                    m_FileFolderPathSelected_RestoreExternal.PathWasSelected(
                        context, selectedPath);
                }
            }
        }

        public class FileFolderPathSelected_Backup : IFileFolderPathSelected
        {
            /// <summary>
            /// Writes the backup straight to the chosen path, with no existence check or overwrite
            /// prompt.
            /// </summary>
            public void PathWasSelected(Context context, string selectedPath)
            {
                BackupRestoreLogics.Backup(context, selectedPath);
            }
        }
    }
}
