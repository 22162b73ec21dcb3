/*
 * Binds FileBrowserListItem rows to list views. GetView picks the icon, border colour, text size,
 * text colour and layout (normal row or header) from each item's flags. IsEnabled makes header
 * rows and disabled items unclickable, so the fragment's click handler only sees real entries. The
 * list is held by reference, and both positions and ids are plain list indices. m_HighlightFiles
 * flips whether files or folders get the larger text.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Util;
using WelvaFen.Logics;
using WelvaFen.UI;
using System.Collections.Generic;
using Java.IO;

namespace WelvaFen.Fragments
{
	public class FilesFoldersBrowserListAdapter : BaseAdapter
	{
		/// <summary>
		/// This is the same list object the fragment built, so a later Clear in the fragment
		/// changes what this adapter holds.
		/// </summary>
		public List<FileBrowserListItem> m_ItemsList;

		private LayoutInflater mInflater;
		private Context m_Context;
		private bool m_HighlightFiles;

		HashMap/*<String, Integer>*/ m_FilesExtentionsResources = new HashMap();

		public FilesFoldersBrowserListAdapter(Context context, LayoutInflater inflater, List<FileBrowserListItem> itemsList, bool highlightFiles)
		{
			m_Context = context;
			mInflater = inflater;
			m_ItemsList = itemsList;
			m_HighlightFiles = highlightFiles;
		}

		/// <summary>
		/// Returning false for headers and disabled items keeps ListView from delivering ItemClick
		/// for those positions.
		/// </summary>
		public override bool IsEnabled(int position)
		{
			if (m_ItemsList[position].GetIsSpecialNonClickableItem()) return false;
			if (!m_ItemsList[position].GetIsEnabledItem()) return false;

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

		/// <summary>
		/// The id is simply the position, so ids change whenever rows are inserted.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// A fresh row is inflated on every call, and the passed convertView is not reused.
			convertView = mInflater.Inflate(Resource.Layout.browse_files_folders_item, null);

			FileBrowserListItem fileBrowserListItem = m_ItemsList[position];

			Resources resources = m_Context.Resources;

			//Image
			ImageView imageView = convertView.FindViewById<ImageView>(Resource.Id.fileBrowserListItemImage);
			imageView.Visibility = ViewStates.Visible;
			if (fileBrowserListItem.GetIsCreateFolder())
			{
				// Checks run in order: create-folder, then "..", then folder. Everything else gets
				// the file icon, and that includes header rows, whose normal row is hidden further
				// down.
				imageView.SetImageDrawable(resources.GetDrawable(ResourcesUtils.resolveAttribute(m_Context, Resource.Attribute.browse_files_folder_new_folder)));
			}
			else if (fileBrowserListItem.GetIsDirectoryUp())
			{
				imageView.SetImageDrawable(resources.GetDrawable(ResourcesUtils.resolveAttribute(m_Context, Resource.Attribute.browse_files_folder_up)));
			}
			else if (fileBrowserListItem.GetIsDirectory())
			{
				imageView.SetImageDrawable(resources.GetDrawable(ResourcesUtils.resolveAttribute(m_Context, Resource.Attribute.browse_files_folder_folder)));
			}
			else
			{
				imageView.SetImageDrawable(resources.GetDrawable(ResourcesUtils.resolveAttribute(m_Context, Resource.Attribute.browse_files_folder_file)));
			}

			// Only a CircleImageView gets a border. Files take a colour derived from their name
			// through ImageColors, and all other rows get gray.
			if(imageView is CircleImageView)
			{
				CircleImageView circleImageView = (CircleImageView)imageView;
				circleImageView.DrawBorderWhenImageExists = true;
				if (!fileBrowserListItem.GetIsDirectory() && !fileBrowserListItem.GetIsDirectoryUp() && !fileBrowserListItem.GetIsCreateFolder())
				{
					Color color = Color.ParseColor(ImageColors.GetNameColor(fileBrowserListItem.GetFileName()));
					circleImageView.SetBorderColor((int)color);
				}
				else
				{
					circleImageView.SetBorderColor((int)(Color.Gray));
				}
			}

			//Text
			TextView textView = convertView.FindViewById<TextView>(Resource.Id.fileBrowserListItemText);
			textView.Text = fileBrowserListItem.GetFileName();
			// Text starts at the huge size. With highlighting on, which is how the fragment builds
			// this adapter, folders, ".." and create-folder shrink to the big size, so files stand
			// out. With highlighting off, files shrink instead.
			textView.SetTextSize(Android.Util.ComplexUnitType.Px, resources.GetDimension(Resource.Dimension.textSizeHuge));
			if (!m_HighlightFiles)
			{
				if (!fileBrowserListItem.GetIsDirectory() && !fileBrowserListItem.GetIsDirectoryUp() && !fileBrowserListItem.GetIsCreateFolder())
				{
					textView.SetTextSize(Android.Util.ComplexUnitType.Px, resources.GetDimension(Resource.Dimension.textSizeBig));
				}
			}
			else
			{
				if (fileBrowserListItem.GetIsDirectory() || fileBrowserListItem.GetIsDirectoryUp() || fileBrowserListItem.GetIsCreateFolder())
				{
					textView.SetTextSize(Android.Util.ComplexUnitType.Px, resources.GetDimension(Resource.Dimension.textSizeBig));
				}
			}


			// The folder colour is the default. The file colour is applied only to plain files
			// when highlighting is off.
			int tcolorRID = ResourcesUtils.resolveData(m_Context, Resource.Attribute.browse_files_text_color_folder);
			textView.SetTextColor(new Android.Graphics.Color(tcolorRID));
			if (!m_HighlightFiles)
			{
				if (!fileBrowserListItem.GetIsDirectory() && !fileBrowserListItem.GetIsDirectoryUp() && !fileBrowserListItem.GetIsCreateFolder())
				{
					tcolorRID = ResourcesUtils.resolveData(m_Context, Resource.Attribute.browse_files_text_color_file);
					textView.SetTextColor(new Android.Graphics.Color(tcolorRID));
				}
			}
			else
			{
				if (fileBrowserListItem.GetIsDirectory() || fileBrowserListItem.GetIsDirectoryUp() || fileBrowserListItem.GetIsCreateFolder())
				{
					tcolorRID = ResourcesUtils.resolveData(m_Context, Resource.Attribute.browse_files_text_color_file);
				}
			}

			//Text2
			TextView textView2 = convertView.FindViewById<TextView>(Resource.Id.fileBrowserListItemText2);
			if (textView2 != null) //all phones but Galaxy Tab 8.9
			{
				// Shows the size string and collapses the line when it is empty, so folders and
				// headers take a single line.
				textView2.Text = fileBrowserListItem.GetFileProperties();
				bool isEmpty = TextUtils.IsEmpty(fileBrowserListItem.GetFileProperties());
				if (isEmpty)
				{
					textView2.Visibility = ViewStates.Gone;
				}
				else
				{
					textView2.Visibility = ViewStates.Visible;
				}
			}

			//Arrow
			ImageView nextImageView = convertView.FindViewById<ImageView>(Resource.Id.nextImageView);
			if (fileBrowserListItem.GetIsDirectory())
			{
				nextImageView.Visibility = ViewStates.Visible;
			}
			else
			{
				nextImageView.Visibility = ViewStates.Invisible;
			}
			nextImageView.Visibility = ViewStates.Gone;

			//Show/Hide special items - test
			LinearLayout specialItemSeparatorLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.specialItemSeparatorLinearLayout);
			if (specialItemSeparatorLinearLayout != null)
			{
				specialItemSeparatorLinearLayout.Visibility = ViewStates.Gone;
				// Separators are shown only on header rows below the top. The "Files" header gets
				// one, while "Folders" at position 0 does not.
				if (fileBrowserListItem.GetIsSpecialNonClickableItem())
				{
					if (position == 0) //Do not show separator for the first item
					{
						specialItemSeparatorLinearLayout.Visibility = ViewStates.Gone;
					}
					else
					{
						specialItemSeparatorLinearLayout.Visibility = ViewStates.Visible;
					}
				}
			}

			//Show/Hide different rows alignments
			LinearLayout fileBrowserListItemRowLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.fileBrowserListItemRowLinearLayout);
			LinearLayout fileBrowserListItemRowLinearLayout_Special = convertView.FindViewById<LinearLayout>(Resource.Id.fileBrowserListItemRowLinearLayout_Special);
			if (fileBrowserListItemRowLinearLayout != null && fileBrowserListItemRowLinearLayout_Special != null)
			{
				// Header rows swap to the special layout, and only then is
				// fileBrowserListItemText_Special filled with the header title.
				if (fileBrowserListItem.GetIsSpecialNonClickableItem())
				{
					fileBrowserListItemRowLinearLayout.Visibility = ViewStates.Gone;
					fileBrowserListItemRowLinearLayout_Special.Visibility = ViewStates.Visible;
				}
				else
				{
					fileBrowserListItemRowLinearLayout.Visibility = ViewStates.Visible;
					fileBrowserListItemRowLinearLayout_Special.Visibility = ViewStates.Gone;
				}
			}

			//Text
			if (fileBrowserListItem.GetIsSpecialNonClickableItem())
			{
				TextView textView_Special = convertView.FindViewById<TextView>(Resource.Id.fileBrowserListItemText_Special);
				textView_Special.Text = fileBrowserListItem.GetFileName();
			}

			return convertView;
		}

		/// <summary>
		/// Returns the text after the last dot. For example, "a.tar.gz" gives "gz", "app.log.1"
		/// gives "log" through the ".log." rule, and "README" gives "".
		/// </summary>
		string getFileExtention(Java.Lang.String name)
		{
			if (name == null || name.Equals(""))
			{
				return "";
			}

			if (name.Contains(".log."))
			{
				return "log";
			}

			string ext = "";
			int i = name.LastIndexOf(".");

			if (i != -1)
			{
				ext = name.Substring(i + 1);
			}

			return ext;
		}
	}
}
