/*
 * Callback contract that hands an implementer a selected path string along with an Android
 * context.
 */
using Android.Content;

namespace WelvaFen.Fragments
{
    public interface IFileFolderPathSelected
    {
        void PathWasSelected(Context context, string selectedPath);
    }
}
