/*
 * Defines a settings menu entry (text, an optional image resource and a click handler) and a list
 * adapter that turns a list of such entries into rows. The adapter reads all its data from one
 * list, which starts empty and is replaced by SetMenuItems. Count, the indexer and GetView all
 * read that same list. GetView inflates a fresh row each time, hides the image area when an entry
 * has no image, and attaches the entry's handler to the row's Click event.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Content;
using Android.Views;
using WelvaFen.Helpers;

namespace WelvaFen.Fragments.Settings
{
    public class SettingsMenuListItem
    {
        public string text = "";
        /// <summary>
        /// -1 means the entry has no image; GetView checks for this exact value and hides the image
        /// layout.
        /// </summary>
        public int imageResourceID = -1;//optional
        /// <summary>
        /// GetView subscribes this to the whole row's Click, so a tap anywhere on the row runs it.
        /// </summary>
        public EventHandler clickFunction;
        public SettingsMenuListItem()
        {
        }
    }
    public class SettingsMenuListAdapter : BaseAdapter<SettingsMenuListItem>
    {
        private LayoutInflater m_LayoutInflater;
        /// <summary>
        /// Starts as an empty list, so Count is 0 and no rows are drawn until SetMenuItems is
        /// called.
        /// </summary>
        private List<SettingsMenuListItem> m_SettingsMenuItemsList = new List<SettingsMenuListItem>();
        private MainActivity m_MainActivity;

        public SettingsMenuListAdapter(MainActivity mainActivity, LayoutInflater layoutInflater)
        {
            m_MainActivity = mainActivity;
            m_LayoutInflater = layoutInflater;
        }
        /// <summary>
        /// Stores the caller's list reference itself, so later changes to that list are seen by
        /// Count and GetView.
        /// </summary>
        public void SetMenuItems(List<SettingsMenuListItem> settingsMenuItemsList)
        {
            m_SettingsMenuItemsList = settingsMenuItemsList;
        }
        public override int Count
        {
            get { return m_SettingsMenuItemsList.Count; }
        }

        public override long GetItemId(int position)
        {
            // The row ID is the row's position in the list.
            return position;
        }

        public override SettingsMenuListItem this[int position]
        {
            get { return m_SettingsMenuItemsList[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            SettingsMenuListItem settingsMenuListItem = m_SettingsMenuItemsList[position];
            // Passing the parent with attachToRoot false gives the row layout parameters from the
            // list without adding it to the list; GetView returns it instead.
            convertView = m_LayoutInflater.Inflate(Resource.Layout.settings_menu_item, parent, false);
            ImageView itemImageView = convertView.FindViewById<ImageView>(Resource.Id.itemImageView);
            itemImageView.SetImageResource(settingsMenuListItem.imageResourceID);
            itemImageView.Visibility = ViewStates.Visible;

            LinearLayout itemImageLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.itemImageLinearLayout);
            // For example, an entry with imageResourceID -1 gets its image layout set to Gone, so
            // the row shows only the text; any other value keeps the image visible.
            if (settingsMenuListItem.imageResourceID == -1)
            {
                itemImageLinearLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                itemImageLinearLayout.Visibility = ViewStates.Visible;
            }

            TextView itemTextView = convertView.FindViewById<TextView>(Resource.Id.itemTextView);
            itemTextView.Text = settingsMenuListItem.text;
            convertView.Click += settingsMenuListItem.clickFunction;

            return convertView;
        }
    }
}
