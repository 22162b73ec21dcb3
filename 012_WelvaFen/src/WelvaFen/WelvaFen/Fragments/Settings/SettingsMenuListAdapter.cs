/*
 * Binds a list of settings menu entries to a ListView and turns each entry into one inflated row.
 * The row's look depends on imageResourceID: -1 gives a text-only row, 0 gives a section header
 * coloured from the theme, and any other value shows that drawable as an icon beside the text.
 * SetMenuItems swaps in the whole list, and the caller must then call NotifyDataSetChanged for the
 * ListView to redraw. Each row also subscribes the entry's clickFunction to its own Click event.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using WelvaFen.UI;

namespace WelvaFen.Fragments.Settings
{
	public class SettingsMenuListAdapter : BaseAdapter<SettingsMenuListItem>
	{
		/* ----- Fields ----- */
		
		private LayoutInflater		m_LayoutInflater;
		private MainActivity		m_MainActivity;
		/// <summary>
		/// Starts empty, so Count returns 0 and nothing is drawn until SetMenuItems is called.
		/// </summary>
		private List<SettingsMenuListItem> m_SettingsMenuItemsList = new List<SettingsMenuListItem>();

		
		/* ----- Constructors ----- */
		
		public SettingsMenuListAdapter(MainActivity mainActivity, LayoutInflater layoutInflater)
		{
			m_MainActivity		= mainActivity;
			m_LayoutInflater	= layoutInflater;
		}
		
		
		
		/* ----- Methods ----- */
		
		public void SetMenuItems(List<SettingsMenuListItem> settingsMenuItemsList)
		{
			// Keeps the caller's list reference rather than a copy; passing null would make Count
			// throw on the next redraw.
			m_SettingsMenuItemsList = settingsMenuItemsList;
		}
		
		
		/* ----- BaseAdapter overrides ----- */
		
		public override int Count
		{
			get { return m_SettingsMenuItemsList.Count; }
		}

		public override long GetItemId(int position)
		{
			// The position doubles as the id, so an id refers to an item only while the list is
			// not replaced or reordered.
			return position;
		}

		public override SettingsMenuListItem this[int position]
		{
			get { return m_SettingsMenuItemsList[position]; }
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			SettingsMenuListItem settingsMenuItemsList = m_SettingsMenuItemsList[position];
			
			// A new row is inflated for every call, so the Click subscription below lands on a
			// fresh view each time; attachToRoot false leaves adding the row to the ListView.
			convertView = m_LayoutInflater.Inflate(Resource.Layout.settings_menu_item, parent, false);
			ImageView itemImageView = convertView.FindViewById<ImageView>(Resource.Id.itemImageView);
			itemImageView.SetImageResource(settingsMenuItemsList.imageResourceID);
			itemImageView.Visibility = ViewStates.Visible;
			
			LinearLayout itemImageLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.itemImageLinearLayout);
			
			TextView itemTextView = convertView.FindViewById<TextView>(Resource.Id.itemTextView);
			itemTextView.Visibility = ViewStates.Visible;
			
			Android.Views.View separatorImageView = convertView.FindViewById<Android.Views.View>(Resource.Id.separatorImageView);
			// Defaults for an ordinary row are separator and header hidden, icon and text shown;
			// the branches below change only what differs.
			separatorImageView.Visibility = ViewStates.Gone;
			
			LinearLayout headerLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.headerLinearLayout);
			headerLinearLayout.Visibility = ViewStates.Gone;
			
			// Example: an entry with imageResourceID -1 keeps its text but hides the icon
			// container; 0 turns the row into a header showing only headerTextView; any other id
			// keeps the icon container visible.
			if(settingsMenuItemsList.imageResourceID == -1)
			{
				itemImageLinearLayout.Visibility = ViewStates.Gone;
			}
			else if(settingsMenuItemsList.imageResourceID == 0) // this is a header
			{
				TextView headerTextView = convertView.FindViewById<TextView>(Resource.Id.headerTextView);
				headerTextView.Text = settingsMenuItemsList.text;

				// The header colour is resolved from a theme attribute against the activity, so it
				// follows whichever theme is active.
				headerTextView.SetTextColor(new Color(ResourcesUtils.resolveColor(m_MainActivity, WelvaFen.Resource.Attribute.theme_primary_color_600)));
				headerTextView.Visibility = ViewStates.Visible;
				separatorImageView.Visibility = ViewStates.Gone;
				headerLinearLayout.Visibility = ViewStates.Visible;
				itemTextView.Visibility = ViewStates.Gone;
				itemImageLinearLayout.Visibility = ViewStates.Gone;
			}
			else
			{
				itemImageLinearLayout.Visibility = ViewStates.Visible;
			}
			
			// For header rows the text is still written to itemTextView, which stays hidden; only
			// headerTextView is seen.
			itemTextView.Text = settingsMenuItemsList.text;
			// Adding a null clickFunction is a no-op in C#, which leaves the row with no click
			// handler.
			convertView.Click += settingsMenuItemsList.clickFunction;
			
			return convertView;
		}
	}
}
