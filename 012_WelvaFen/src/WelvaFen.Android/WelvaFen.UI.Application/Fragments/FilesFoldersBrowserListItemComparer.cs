/*
 * Orders list rows with folders before files, then by lowercased path, then by lowercased name.
 * FilesBrowserFragment.DisplayFiles sorts with it before inserting its header rows.
 */
using System.Collections.Generic;

namespace WelvaFen.Fragments
{
	public class FilesFoldersBrowserListItemComparer : IComparer<FileBrowserListItem>
	{
		int IComparer<FileBrowserListItem>.Compare(FileBrowserListItem f1, FileBrowserListItem f2)
		{
			//Directories are before files
			if (f1.GetIsDirectory() && !f2.GetIsDirectory())
			{
				return -1;
			}
			else if (!f1.GetIsDirectory() && f2.GetIsDirectory())
			{
				return 1;
			}

			// Rows in one listing share the same parent path, so comparing paths effectively
			// orders by name, ignoring case. The name comparison runs only when the paths are
			// equal or missing.
			if (f1.GetFilePath() != null && f2.GetFilePath() != null)
			{
				int pathCompare = f1.GetFilePath().ToLower().CompareTo(f2.GetFilePath().ToLower());
				if (pathCompare != 0) return pathCompare;
			}

			if (f1.GetFileName() != null && f2.GetFileName() != null)
			{
				return f1.GetFileName().ToLower().CompareTo(f2.GetFileName().ToLower());
			}

			return 0;
		}
	}
}
