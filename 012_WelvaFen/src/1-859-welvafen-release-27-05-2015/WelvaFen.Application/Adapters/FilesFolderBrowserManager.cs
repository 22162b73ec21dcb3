/*
 * Pushes either a file browser or a folder browser fragment on top of the activity's content,
 * handing it the callback that receives the chosen path. Both methods follow the same steps: build
 * the fragment, add it over Android.Resource.Id.Content, record a back-stack entry named after its
 * Java class, and commit. Any exception from the transaction is reported to Raygun and swallowed.
 */
using System;
using WelvaFen.Fragments;
using WelvaFen.Helpers;
using WelvaFen.UI;

namespace WelvaFen
{
    public static class FilesFoldersBrowserManager
    {
        public static void StartFragment_FilesBrowser(MainActivity mainActivity, IFileFolderPathSelected fileFolderPathSelected)
        {
            FilesBrowserFragment filesBrowserFragment = new FilesBrowserFragment(mainActivity, fileFolderPathSelected);
            try
            {
                var transaction = mainActivity.FragmentManager.BeginTransaction();
                // Add leaves the current screen in place underneath, and the back-stack entry lets
                // Back pop the browser and return to that screen.
                transaction.Add(Android.Resource.Id.Content, filesBrowserFragment).AddToBackStack(filesBrowserFragment.Class.Name);
                transaction.Commit();
            }
            catch (Exception e)
            {
                Raygun.SendHandledException(e);
            }
        }

        public static void StartFragment_FoldersBrowser(MainActivity mainActivity, IFileFolderPathSelected fileFolderPathSelected)
        {
            FoldersBrowserFragment foldersBrowserFragment = new FoldersBrowserFragment(mainActivity, fileFolderPathSelected);
            try
            {
                var transaction = mainActivity.FragmentManager.BeginTransaction();
                transaction.Add(Android.Resource.Id.Content, foldersBrowserFragment).AddToBackStack(foldersBrowserFragment.Class.Name);
                transaction.Commit();
            }
            catch (Exception e)
            {
                Raygun.SendHandledException(e);
            }
        }
    }
}
