/*
 * Opens the file or the folder browser on top of the activity's content view. Each browser is put
 * on the back stack under its class name, so FilesBrowserFragment.OnPause can pop it by that name.
 * Failed transactions are sent to Raygun when a client exists.
 */
using System;
using Mindscape.Raygun4Net;
using WelvaFen.Fragments;
using Android.App;

namespace WelvaFen
{
    public static class FilesFoldersBrowserManager
    {
        /// <summary>
        /// The fragment is built before the try, so only transaction failures are caught; the
        /// callback later receives the chosen path.
        /// </summary>
        public static void StartFragment_FilesBrowser(MainActivity mainActivity, WelvaFen.Fragments.IFileFolderPathSelected fileFolderPathSelected)
        {
            FilesBrowserFragment browseStepFragment = new FilesBrowserFragment(mainActivity, fileFolderPathSelected);

            try
            {
                FragmentTransaction transactionShowHistory = mainActivity.FragmentManager.BeginTransaction();
                // Add keeps the current content underneath instead of replacing it; the back stack
                // name is what OnPause pops.
                transactionShowHistory.Add(Android.Resource.Id.Content, browseStepFragment).AddToBackStack(browseStepFragment.Class.Name);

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
        /// Follows the same transaction steps, but with FoldersBrowserFragment.
        /// </summary>
        public static void StartFragment_FoldersBrowser(MainActivity mainActivity, WelvaFen.Fragments.IFileFolderPathSelected fileFolderPathSelected)
        {
            FoldersBrowserFragment browseStepFragment = new FoldersBrowserFragment(mainActivity, fileFolderPathSelected);

            try
            {
                FragmentTransaction transactionShowHistory = mainActivity.FragmentManager.BeginTransaction();
                transactionShowHistory.Add(Android.Resource.Id.Content, browseStepFragment).AddToBackStack(browseStepFragment.Class.Name);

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
    }

}
