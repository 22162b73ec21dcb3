/*
 * Builds the widget's favorites-list and more-contacts screens on a remote view and sends them
 * through the supplied update callback. WidgetNotification_FavoriteContacts fills up to nine
 * contact rows, each with a name, a colour, a photo or initial, and a click intent that opens that
 * contact's details with its row index. WidgetNotification_MoreContacts reuses this work: it runs
 * the favorites build without sending, switches the visible panel to moreContacts and then sends
 * the same remote view. Both share the inflated layout and the remote view through protected
 * static fields, so the base build must run before the subclass changes them.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Provider;
using Android.Views;
using Android.Widget;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using System;
using System.Linq;

namespace WelvaFen.UI.Widget
{
    public class WidgetNotification_FavoriteContacts
    {
        private const string TAG = "WidgetNotification_FavoriteContacts";

        /// <summary>
        /// Inflated copy of the widget layout, used only to find view ids and tags and never
        /// displayed.
        /// </summary>
        protected static View m_InflatedView;
        /// <summary>
        /// Remote view being built. DisplayNotification assigns it, and DisplayNotification2 then
        /// changes and sends it, so it holds whatever the last favorites build produced.
        /// </summary>
        protected static RemoteViews m_RemoveView;

        /// <summary>
        /// Passing false for refreshUI builds the full favorites state without sending it, so a
        /// caller can change it further and send it once.
        /// </summary>
        public static void DisplayNotification(Context context, WidgetNotificationService.UpdateWidgetNotificationImpl updateWidgetNotificationImpl, bool refreshUI = true)
        {
            Logger.i(TAG, "DisplayNotification Started");

            // The favorites screen clears the interested number to null, while the details screen
            // uses an empty string when its contact is missing.
            WidgetNotificationLogics.SetCurrentlyInterestedPhoneNumber(null);

            m_InflatedView = (View)LayoutInflater.From(context).Inflate(Resource.Layout.widget_notification, null);
            m_RemoveView = WidgetNotificationService.GetRemoteView();

            //Set weather to show the other views
            var contactDetails = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.contactDetails);
            int widgetContactDetailsID = contactDetails.Id;
            // Only listViewContacts is shown, because contactDetails and moreContacts share the
            // same layout and must be hidden.
            m_RemoveView.SetViewVisibility(widgetContactDetailsID, Android.Views.ViewStates.Gone);

            var favoriteContacts = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.listViewContacts);
            int moreContactsID = favoriteContacts.Id;
            m_RemoveView.SetViewVisibility(moreContactsID, Android.Views.ViewStates.Visible);

            //Set default state for more contacts
            var moreContacts = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.moreContacts);
            int favoriteContactsID = moreContacts.Id;
            m_RemoveView.SetViewVisibility(favoriteContactsID, Android.Views.ViewStates.Gone);
            
            //Perform custom graphics for each row (custom dynamic service requirement)
            {
                var openMoreContactsLL = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.openMoreContactLinearLayout);
                PendingIntent pendingIntent_DisplayMoreContacts = WidgetPendingIntent_DisplayMoreContacts.GetPendingIntent(context);
                m_RemoveView.SetOnClickPendingIntent(openMoreContactsLL.Id, pendingIntent_DisplayMoreContacts);
            }
            var listContacts = WidgetNotificationLogics.GetWidgetContacts(context);
            //favourite contacts
            for (int i = 0; i < Math.Min(9, listContacts.Count); ++i)
            {
                ContactModel contactModel = listContacts[i];

                //Perform GRAPHIC custom logic for the specific existing member and set to visible
                if (true)
                {
                    var widgetContactRow = (LinearLayout)m_InflatedView.FindViewWithTag("WidgetContact" + (i));
                    m_RemoveView.SetViewVisibility(widgetContactRow.Id, Android.Views.ViewStates.Visible);

                    var contactRowDisplayName = (TextView)m_InflatedView.FindViewWithTag("contactName" + (i));
                    m_RemoveView.SetTextViewText(contactRowDisplayName.Id, contactModel.DisplayName);

                    var contactRowImage = (ImageView)m_InflatedView.FindViewWithTag("contactImage" + (i));

                    // Colour comes from the row index i, the same index the details screen later
                    // uses, so a contact keeps its colour when opened.
                    int imageResourceID = ImageResourcesColors.GetNameColorResourceIDByIndex(i);
                    m_RemoveView.SetImageViewResource(contactRowImage.Id, imageResourceID);

                    var contactStatus = (ImageView)m_InflatedView.FindViewWithTag("contactColorState" + i);
                    // The status colour is always hidden in the list. The initial letter stays
                    // hidden until the no-photo case below shows it.
                    m_RemoveView.SetViewVisibility(contactStatus.Id, Android.Views.ViewStates.Gone);

                    var contactFirstLetterTextView = (TextView)m_InflatedView.FindViewWithTag("contactFirstLetterTextView" + i);
                    m_RemoveView.SetViewVisibility(contactFirstLetterTextView.Id, Android.Views.ViewStates.Gone);

                    if (contactModel.PhotoID != 0)
                    {
                        Android.Net.Uri photoUri = (Android.Net.Uri.WithAppendedPath(
                            ContentUris.WithAppendedId(Android.Provider.ContactsContract.Contacts.ContentUri, contactModel.ID),
                            Android.Provider.ContactsContract.Contacts.Photos.ContentDirectory));

                        m_RemoveView.SetImageViewUri(contactRowImage.Id, photoUri);
                    }
                    else
                    {
                        m_RemoveView.SetTextViewText(contactFirstLetterTextView.Id, contactModel.DisplayName.Substring(0, 1));
                        m_RemoveView.SetViewVisibility(contactFirstLetterTextView.Id, Android.Views.ViewStates.Visible);
                    }

                    // The row index passed here becomes contactIndex on the details screen. Rows 5
                    // to 8 make that screen's back tap open the more-contacts view instead of this
                    // list.
                    PendingIntent pendingIntent_LoadContactDetails = WidgetPendingIntent_LoadContactDetails.GetPendingIntent(context, contactModel.ID, i);
                    m_RemoveView.SetOnClickPendingIntent(widgetContactRow.Id, pendingIntent_LoadContactDetails);
                }
            }

            //Set the remaining views
            for (int i = Math.Min(9, listContacts.Count); i < 9; ++i)
            {
                var widgetContactRow = (LinearLayout)m_InflatedView.FindViewWithTag("WidgetContact" + (i));
                m_RemoveView.SetViewVisibility(widgetContactRow.Id, Android.Views.ViewStates.Invisible);
            }

            //Settings Icon
            var openSettingsLinearLayout = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.settingsLinearLayout);
            // Settings opens through an activity PendingIntent rather than a broadcast.
            PendingIntent pendingIntent_DisplayWidgetSettings = WidgetPendingIntent_DisplayWidgetSettings.GetPendingIntent(context);
            m_RemoveView.SetOnClickPendingIntent(openSettingsLinearLayout.Id, pendingIntent_DisplayWidgetSettings);

            if (refreshUI)
            {
                updateWidgetNotificationImpl.UpdateWidgetNotification(m_RemoveView);
            }

            Logger.i(TAG, "DisplayNotification Finished");
        }
    }

    public class WidgetNotification_MoreContacts : WidgetNotification_FavoriteContacts
    {
        private const string TAG = "WidgetNotification_MoreContacts";

        /// <summary>
        /// Runs the favorites build first so that m_RemoveView holds the filled rows, then sets the
        /// more-contacts panel state on top and sends once.
        /// </summary>
        public static void DisplayNotification2(Context context, WidgetNotificationService.UpdateWidgetNotificationImpl updateWidgetNotificationImpl)
        {
            Logger.i(TAG, "DisplayNotification2 Started");

            WidgetNotification_FavoriteContacts.DisplayNotification(context, updateWidgetNotificationImpl, false);

            // Inflated again only for id lookups. The remote view from the base call is kept.
            m_InflatedView = (View)LayoutInflater.From(context).Inflate(Resource.Layout.widget_notification, null);

            WidgetNotificationLogics.SetCurrentlyInterestedPhoneNumber(null);

            Analytics.Analytics_Widget.OpenedMoreContacts();

            //Set weather to show the other views
            var contactDetails = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.contactDetails);
            int widgetContactDetailsID = contactDetails.Id;
            m_RemoveView.SetViewVisibility(widgetContactDetailsID, Android.Views.ViewStates.Gone);

            var favoriteContacts = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.listViewContacts);
            int moreContactsID = favoriteContacts.Id;
            // Hides the list panel that the base call just made visible, then shows moreContacts.
            m_RemoveView.SetViewVisibility(moreContactsID, Android.Views.ViewStates.Gone);

            //Set default state for more contacts
            var moreContacts = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.moreContacts);
            int favoriteContactsID = moreContacts.Id;
            m_RemoveView.SetViewVisibility(favoriteContactsID, Android.Views.ViewStates.Visible);

            //Perform graphics for each row (custom dynamic service requirement)
            {
                // The hide link returns to the favorites list through the LoadFavoriteContactsList
                // broadcast.
                var hideMoreContactsLL = m_InflatedView.FindViewById<LinearLayout>(Resource.Id.hideMoreContactsLinearLayout);
                PendingIntent pendingIntent_LoadFavoriteContactsList = WidgetPendingIntent_LoadFavoriteContactsList.GetPendingIntent(context);
                m_RemoveView.SetOnClickPendingIntent(hideMoreContactsLL.Id, pendingIntent_LoadFavoriteContactsList);
            }

            updateWidgetNotificationImpl.UpdateWidgetNotification(m_RemoveView);

            Logger.i(TAG, "DisplayNotification2 Finished");
        }
    }
}
