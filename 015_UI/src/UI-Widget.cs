/*
 * Builds the widget notification's contact-details screen for one contact and sends it through the
 * supplied update callback. DisplayNotification reads a contact ID and row index from the incoming
 * intent, looks the contact up and passes it to LoadWidgetContactDetails. LoadWidgetContactDetails
 * resolves view ids from an inflated copy of the widget layout, sets visibility, text, images and
 * click intents on the remote view, and calls UpdateWidgetNotification once at the end. The row
 * index is kept in a static field that DisplayNotification writes and LoadWidgetContactDetails
 * reads, so the second relies on the first having run. An optional full-state model for the
 * contact (in call, phone off, ringer mode, battery, time zone) decides which overlays and icons
 * appear.
 */
using System;

using Android.App;
using Android.Content;

using DataObjects;
using WelvaFen.Logics.Contacts;
using Android.Widget;
using Android.Provider;
using Android.Net;
using Android.Text;
using WelvaFen.Logics;
using WelvaFen.Helpers;
using WelvaFen.Logics.MyProfile;

namespace WelvaFen.UI.Widget
{
    /// <summary>
    /// Every member is static, so one row index is shared by all callers in the process.
    /// </summary>
    public class WidgetNotification_ContactDetails
    {
        private const string TAG = "WidgetNotification_ContactDetails";

        /// <summary>
        /// Row index of the contact in the favorites list, taken from the "contactIndex" extra and
        /// 0 before any DisplayNotification call. It chooses where a tap on the avatar goes back to
        /// and which colour the avatar gets, and it is passed to the crunch toggle intent as the
        /// contact tag.
        /// </summary>
        static int m_ContactIndex;

        public static void DisplayNotification(Android.Content.Context context, Intent intent, WidgetNotificationService.UpdateWidgetNotificationImpl updateWidgetNotificationImpl)
        {
            Logger.i(TAG, "DisplayNotification_ContactDetails Started");

            // The analytics event is recorded before the lookup, so it counts even when the
            // contact is not found.
            Analytics.Analytics_Widget.OpenedContactDetails();
             
            // Stored before the lookup so that LoadWidgetContactDetails can read it. A missing
            // extra gives 0, which sends the avatar tap back to the favorites list.
            m_ContactIndex = intent.GetIntExtra("contactIndex", 0);

            // A missing "contactID" extra falls back to 0. A null result ends the method early.
            ContactModel contactModel = WidgetNotificationLogics.GetContactModelByID(intent.GetIntExtra("contactID", 0));
            if (contactModel == null)
            {
                // When the lookup fails, the interested number is reset to an empty string and the
                // widget is left as it was, because UpdateWidgetNotification is not called on this
                // path.
                WidgetNotificationLogics.SetCurrentlyInterestedPhoneNumber("");

                Logger.i(TAG, "DisplayNotification_ContactDetails Finished - no contact");
                return;
            }

            LoadWidgetContactDetails(context, contactModel, updateWidgetNotificationImpl);

            // The interested number is set only after the widget has been built and sent, and it
            // uses the normalized form of the number.
            WidgetNotificationLogics.SetCurrentlyInterestedPhoneNumber(contactModel.NormalizedPhoneNumber);

            Logger.i(TAG, "DisplayNotification_ContactDetails Finished");
        }

        /// <summary>
        /// Takes the contact from the caller but the row index from m_ContactIndex, so a direct
        /// call without an earlier DisplayNotification uses the last stored index, or 0 at first.
        /// The callback is called exactly once, as the last step.
        /// </summary>
        public static void LoadWidgetContactDetails(Android.Content.Context  context, ContactModel contactModel, WidgetNotificationService.UpdateWidgetNotificationImpl widgetServiceImp)
        {
            Logger.i(TAG, "LoadWidgetContactDetails Started");

            // Only the remote view carries changes to the widget. The inflated layout below is
            // used only to look up view ids and tags and is never displayed.
            var remoteView = WidgetNotificationService.GetRemoteView();

            var inflatedView = (Android.Views.View)Android.Views.LayoutInflater.From(context).Inflate(Resource.Layout.widget_notification, null);

            //Set weather to show the other views
            var moreContacts = inflatedView.FindViewById<LinearLayout>(Resource.Id.moreContacts);
            int moreContactsID = moreContacts.Id;
            // The moreContacts, listViewContacts and contactDetails panels live in the same
            // layout, so changing screens is done by visibility alone: two are hidden and
            // contactDetails is shown.
            remoteView.SetViewVisibility(moreContactsID, Android.Views.ViewStates.Gone);

            var favoriteContacts = inflatedView.FindViewById<LinearLayout>(Resource.Id.listViewContacts);
            int favoriteContactsID = favoriteContacts.Id;
            remoteView.SetViewVisibility(favoriteContactsID, Android.Views.ViewStates.Gone);

            var contactDetails = inflatedView.FindViewById<LinearLayout>(Resource.Id.contactDetails);
            int contactDetailsID = contactDetails.Id;
            remoteView.SetViewVisibility(contactDetailsID, Android.Views.ViewStates.Visible);

            var contactDisplayName = inflatedView.FindViewById<TextView>(Resource.Id.contactDisplayName);
            // The plain display name is shown by default. The in-call and phone-off branches below
            // hide it and show their own name view instead.
            remoteView.SetTextViewText(contactDisplayName.Id, contactModel.DisplayName);
            remoteView.SetViewVisibility(contactDisplayName.Id, Android.Views.ViewStates.Visible);
            Logger.i(TAG, "LoadWidgetContactDetails 1");

            var openContactDetailsLinearLayout = inflatedView.FindViewById<LinearLayout>(Resource.Id.widgetContactDetailsAvatar);
            Logger.i(TAG, "LoadWidgetContactDetails 2");
            // Sets the back target of the avatar area. Indices 0 to 4 return to the favorites list
            // and 5 and above open the more-contacts view. For example, a contact opened from row
            // 6 gets the DisplayMoreContacts intent.
            if (m_ContactIndex > 4)
            {
                PendingIntent pendingIntent_DisplayMoreContacts = WidgetPendingIntent_DisplayMoreContacts.GetPendingIntent(context);
                remoteView.SetOnClickPendingIntent(openContactDetailsLinearLayout.Id, pendingIntent_DisplayMoreContacts);
            }
            else
            {
                PendingIntent pendingIntent_LoadFavoriteContactsList = WidgetPendingIntent_LoadFavoriteContactsList.GetPendingIntent(context);
                remoteView.SetOnClickPendingIntent(openContactDetailsLinearLayout.Id, pendingIntent_LoadFavoriteContactsList);
            }
            Logger.i(TAG, "LoadWidgetContactDetails 3");

            var contactFirstLetterTextView = inflatedView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
            var contactDetailsNameImage = (ImageView)inflatedView.FindViewWithTag("contactDetailsImage");
            // The colour drawable comes from the same row index that the list row used, so the
            // details avatar keeps that row's colour.
            int imageResourceID = ImageResourcesColors.GetNameColorResourceIDByIndex(m_ContactIndex);
            remoteView.SetImageViewResource(contactDetailsNameImage.Id, imageResourceID);

            {
                // The initial letter is cleared first so that a letter left from an earlier
                // contact does not show over a photo.
                remoteView.SetTextViewText(contactFirstLetterTextView.Id, "");
                // A non-zero PhotoID selects the photo. Its URI is the Contacts content URI with
                // the contact ID appended and then the photo sub-directory. Otherwise the first
                // character of the display name is shown over the colour image.
                if (contactModel.PhotoID != 0)
                {

                    Android.Net.Uri photoUri = (Android.Net.Uri.WithAppendedPath(
                        ContentUris.WithAppendedId(Android.Provider.ContactsContract.Contacts.ContentUri, contactModel.ID),
                        Android.Provider.ContactsContract.Contacts.Photos.ContentDirectory));

                    remoteView.SetImageViewUri(contactDetailsNameImage.Id, photoUri);
                }
                else
                {
                    remoteView.SetTextViewText(contactFirstLetterTextView.Id, contactModel.DisplayName.Substring(0, 1));
                }
            }
            Logger.i(TAG, "LoadWidgetContactDetails 4");
            //State Icons
            var iconMutedOrVibrate = inflatedView.FindViewById<ImageView>(Resource.Id.iconMuteOrVibrate);
            // Every state icon, overlay and the crunch button are first set to a hidden default,
            // so the branches below only switch on what applies. With no state model these
            // defaults stay, and contactImageBG is the only visible background.
            remoteView.SetViewVisibility(iconMutedOrVibrate.Id, Android.Views.ViewStates.Gone);

            var iconChargingOrBatteryLow = inflatedView.FindViewById<ImageView>(Resource.Id.iconChargingOrBatteryLow);
            remoteView.SetViewVisibility(iconChargingOrBatteryLow.Id, Android.Views.ViewStates.Gone);

            var contactColorState = inflatedView.FindViewById<ImageView>(Resource.Id.contactColorState);
            remoteView.SetViewVisibility(contactColorState.Id, Android.Views.ViewStates.Gone);

            //Crunch
            var ivCrunchOption = inflatedView.FindViewById<ImageView>(Resource.Id.ivCrunchOption);
            // The crunch drawable is cleared to 0 as well as hidden, so no drawable from an
            // earlier state remains.
            remoteView.SetImageViewResource(ivCrunchOption.Id, 0);
            remoteView.SetViewVisibility(ivCrunchOption.Id, Android.Views.ViewStates.Gone);

            var contactImageBG = inflatedView.FindViewById<ImageView>(Resource.Id.contactImageBG);
            remoteView.SetViewVisibility(contactImageBG.Id, Android.Views.ViewStates.Visible);

            var inCallBackground = inflatedView.FindViewById<LinearLayout>(Resource.Id.inCallBackground);
            remoteView.SetViewVisibility(inCallBackground.Id, Android.Views.ViewStates.Gone);
            var contactImageInCallBG = inflatedView.FindViewById<ImageView>(Resource.Id.contactImageInCallBG);
            remoteView.SetViewVisibility(contactImageInCallBG.Id, Android.Views.ViewStates.Gone);
            var contactDisplayNameInCall = inflatedView.FindViewById<TextView>(Resource.Id.contactDisplayNameInCall);
            remoteView.SetViewVisibility(contactDisplayNameInCall.Id, Android.Views.ViewStates.Gone);

            var offBackground = inflatedView.FindViewById<LinearLayout>(Resource.Id.offBackground);
            remoteView.SetViewVisibility(offBackground.Id, Android.Views.ViewStates.Gone);
            var contactImageOffBG = inflatedView.FindViewById<ImageView>(Resource.Id.contactImageOffBG);
            remoteView.SetViewVisibility(contactImageOffBG.Id, Android.Views.ViewStates.Gone);
            var contactDisplayNameOff = inflatedView.FindViewById<TextView>(Resource.Id.contactDisplayNameOff);
            remoteView.SetViewVisibility(contactDisplayNameOff.Id, Android.Views.ViewStates.Gone);

            var AutomaticIconsLL = inflatedView.FindViewById<LinearLayout>(Resource.Id.AutomaticIconsLL);
            remoteView.SetViewVisibility(AutomaticIconsLL.Id, Android.Views.ViewStates.Gone);

            var contactTimeZoneExternalLinearLayout = inflatedView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout);
            remoteView.SetViewVisibility(contactTimeZoneExternalLinearLayout.Id, Android.Views.ViewStates.Gone);

            Logger.i(TAG, "LoadWidgetContactDetails 5");
            // A null result means no state is known for the normalized number. All state views
            // then keep their hidden defaults and only the action icons are set below.
            ContactFullStateModel contactFullStateModel = WidgetNotificationLogics.GetContactFullStateModel_IfExists(contactModel.NormalizedPhoneNumber);

            Logger.i(TAG, "LoadWidgetContactDetails 6");

            if (contactFullStateModel != null)
            {
                Logger.i(TAG, "LoadWidgetContactDetails 3");
                // The three branches exclude each other and are checked in order. In-call comes
                // before phone-off, and the ringer, battery and time-zone icons appear only when
                // neither applies.
                if (contactFullStateModel.IsInConversation)
                {
                    remoteView.SetTextViewText(contactDisplayNameInCall.Id, contactModel.DisplayName);
                    remoteView.SetViewVisibility(contactDisplayNameInCall.Id, Android.Views.ViewStates.Visible);
                    remoteView.SetViewVisibility(inCallBackground.Id, Android.Views.ViewStates.Visible);
                    remoteView.SetViewVisibility(contactImageInCallBG.Id, Android.Views.ViewStates.Visible);
                    remoteView.SetViewVisibility(contactDisplayName.Id, Android.Views.ViewStates.Gone);

                    // The current crunch state is shown as the icon and is also put into the
                    // toggle intent together with the row index, so the receiver gets the state
                    // the user saw when tapping.
                    bool isCrunchedByMe;
                    if (contactFullStateModel.IsCrunchedByMe)
                    {
                        Logger.i(TAG, "LoadWidgetContactDetails 3a");
                        isCrunchedByMe = true;
                        remoteView.SetImageViewResource(ivCrunchOption.Id, Resource.Drawable.widget_crunched);
                    }
                    else
                    {
                        Logger.i(TAG, "LoadWidgetContactDetails 3b");
                        isCrunchedByMe = false;
                        remoteView.SetImageViewResource(ivCrunchOption.Id, Resource.Drawable.contact_row_operation_not_crunched2);
                    }

                    remoteView.SetViewVisibility(ivCrunchOption.Id, Android.Views.ViewStates.Visible);

                    PendingIntent pendingIntent_ContactOperation_ToggleCrunch = WidgetPendingIntent_ContactOperation_ToggleCrunch.GetPendingIntent(context, contactModel.NormalizedPhoneNumber, isCrunchedByMe, m_ContactIndex);
                    remoteView.SetOnClickPendingIntent(ivCrunchOption.Id, pendingIntent_ContactOperation_ToggleCrunch);
                }
                else if (contactFullStateModel.IsPhoneOff)
                {
                    // Mirrors the in-call branch but also hides contactImageBG, which the in-call
                    // branch leaves visible.
                    remoteView.SetTextViewText(contactDisplayNameOff.Id, contactModel.DisplayName);
                    remoteView.SetViewVisibility(contactDisplayNameOff.Id, Android.Views.ViewStates.Visible);
                    remoteView.SetViewVisibility(offBackground.Id, Android.Views.ViewStates.Visible);
                    remoteView.SetViewVisibility(contactImageOffBG.Id, Android.Views.ViewStates.Visible);
                    remoteView.SetViewVisibility(contactImageBG.Id, Android.Views.ViewStates.Gone);
                    remoteView.SetViewVisibility(contactDisplayName.Id, Android.Views.ViewStates.Gone);

                    bool isCrunchedByMe;
                    if (contactFullStateModel.IsCrunchedByMe)
                    {
                        Logger.i(TAG, "LoadWidgetContactDetails 3c");
                        isCrunchedByMe = true;
                        remoteView.SetImageViewResource(ivCrunchOption.Id, Resource.Drawable.widget_crunched);
                    }
                    else
                    {
                        Logger.i(TAG, "LoadWidgetContactDetails 3d");
                        isCrunchedByMe = false;
                        remoteView.SetImageViewResource(ivCrunchOption.Id, Resource.Drawable.contact_row_operation_not_crunched2);
                    }

                    remoteView.SetViewVisibility(ivCrunchOption.Id, Android.Views.ViewStates.Visible);

                    PendingIntent pendingIntent_ContactOperation_ToggleCrunch = WidgetPendingIntent_ContactOperation_ToggleCrunch.GetPendingIntent(context, contactModel.NormalizedPhoneNumber, isCrunchedByMe, m_ContactIndex);
                    remoteView.SetOnClickPendingIntent(ivCrunchOption.Id, pendingIntent_ContactOperation_ToggleCrunch);
                }
                else
                {
                    //State Icons
                    if (contactFullStateModel.PhoneRingerMode == ContactFullStateModel.PhoneRingerModeEnum.Silent)
                    {
                        remoteView.SetViewVisibility(iconMutedOrVibrate.Id, Android.Views.ViewStates.Visible);
                        remoteView.SetImageViewResource(iconMutedOrVibrate.Id, Resource.Drawable.widget_silent_icon);

                        remoteView.SetViewVisibility(AutomaticIconsLL.Id, Android.Views.ViewStates.Visible);
                    }
                    else if (contactFullStateModel.PhoneRingerMode == ContactFullStateModel.PhoneRingerModeEnum.Vibrate)
                    {
                        remoteView.SetViewVisibility(iconMutedOrVibrate.Id, Android.Views.ViewStates.Visible);
                        remoteView.SetImageViewResource(iconMutedOrVibrate.Id, Resource.Drawable.widget_vibrate_icon);

                        remoteView.SetViewVisibility(AutomaticIconsLL.Id, Android.Views.ViewStates.Visible);
                    }

                    // Charging is checked before low battery in the shared slot, so a phone that
                    // is both charging and low shows only the charging icon.
                    if (contactFullStateModel.IsCharging)
                    {
                        remoteView.SetViewVisibility(iconChargingOrBatteryLow.Id, Android.Views.ViewStates.Visible);
                        remoteView.SetImageViewResource(iconChargingOrBatteryLow.Id, Resource.Drawable.widget_charging_icon);

                        remoteView.SetViewVisibility(AutomaticIconsLL.Id, Android.Views.ViewStates.Visible);
                    }
                    else if (contactFullStateModel.IsBatteryLow)
                    {
                        remoteView.SetViewVisibility(iconChargingOrBatteryLow.Id, Android.Views.ViewStates.Visible);
                        remoteView.SetImageViewResource(iconChargingOrBatteryLow.Id, Resource.Drawable.widget_low_battry_icon);

                        remoteView.SetViewVisibility(AutomaticIconsLL.Id, Android.Views.ViewStates.Visible);
                    }

                    // The contact's local time is shown only when the absolute sum of the two
                    // time-zone values is under 50 and the values differ by more than 0.0001. For
                    // example, a contact value of 5.5 and an own value of 2 give a sum of 7.5 and
                    // a difference of 3.5, so the time is shown. Equal values give a difference of
                    // 0 and hide it.
                    if (Java.Lang.Math.Abs(contactFullStateModel.TimeZone + UserUtils.GetMyTimeZone(false)) < 50
                        && Java.Lang.Math.Abs(contactFullStateModel.TimeZone - UserUtils.GetMyTimeZone(false)) > 0.0001)
                    {
                        var timeZoneTextView = inflatedView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView);
                        remoteView.SetViewVisibility(contactTimeZoneExternalLinearLayout.Id, Android.Views.ViewStates.Visible);
                        remoteView.SetViewVisibility(AutomaticIconsLL.Id, Android.Views.ViewStates.Visible);

                        // The contact's time is the current UTC time shifted by their value in
                        // hours. For example, 10:00 UTC with 5.5 gives 15:30, which GetTimeString
                        // then formats.
                        DateTime currentTimeNoDate = (DateTime.UtcNow.AddHours(contactFullStateModel.TimeZone));
                        string dateAsString = DateUtilsHelpers.GetTimeString(context, currentTimeNoDate);

                        remoteView.SetTextViewText(timeZoneTextView.Id, dateAsString);
                    }
                }

                // The availability colour is set and shown in every branch whenever a state model
                // exists.
                int resourceID = WidgetNotificationLogics.GetWidgetContactAvailabilityImageId(contactFullStateModel, true);
                remoteView.SetImageViewResource(contactColorState.Id, resourceID);
                remoteView.SetViewVisibility(contactColorState.Id, Android.Views.ViewStates.Visible);
            }

            Logger.i(TAG, "LoadWidgetContactDetails 8");
            //Icons
            {
                // Call is the one action this method always offers. Message, WhatsApp and mail
                // start hidden and are shown only by the checks below.
                remoteView.SetViewVisibility(contactDetailsNameImage.Id, Android.Views.ViewStates.Visible);

                var ivCallOption = inflatedView.FindViewById<ImageView>(Resource.Id.ivCallOption);
                PendingIntent pendingIntent_ContactOperation_Call = WidgetPendingIntent_ContactOperation_Call.GetPendingIntent(context, contactModel.PhoneNumber);
                remoteView.SetOnClickPendingIntent(ivCallOption.Id, pendingIntent_ContactOperation_Call);
                remoteView.SetViewVisibility(ivCallOption.Id, Android.Views.ViewStates.Visible);

                var ivMessageOption = inflatedView.FindViewById<ImageView>(Resource.Id.ivMessageOption);
                remoteView.SetViewVisibility(ivMessageOption.Id, Android.Views.ViewStates.Gone);

                var ivWhatsAppOption = inflatedView.FindViewById<ImageView>(Resource.Id.ivWhatsAppOption);
                remoteView.SetViewVisibility(ivWhatsAppOption.Id, Android.Views.ViewStates.Gone);

                var ivMailOption = inflatedView.FindViewById<ImageView>(Resource.Id.ivMailOption);
                remoteView.SetViewVisibility(ivMailOption.Id, Android.Views.ViewStates.Gone);
            }
            Logger.i(TAG, "LoadWidgetContactDetails 9");
            if (false == TextUtils.IsEmpty(contactModel.EmailAddress))
            {
                //No need for crunch states - can send email for crunched contacts
                if (contactFullStateModel == null || !contactFullStateModel.IsInConversation)
                {
                    Logger.i(TAG, "LoadWidgetContactDetails 9a");
                    var ivMailOption = inflatedView.FindViewById<ImageView>(Resource.Id.ivMailOption);
                    PendingIntent pendingIntent_ContactOperation_SendEmail = WidgetPendingIntent_ContactOperation_SendEmail.GetPendingIntent(context, contactModel.EmailAddress);
                    remoteView.SetOnClickPendingIntent(ivMailOption.Id, pendingIntent_ContactOperation_SendEmail);
                    remoteView.SetViewVisibility(ivMailOption.Id, Android.Views.ViewStates.Visible);
                }
            }
            Logger.i(TAG, "LoadWidgetContactDetails 10");
            // SMS needs either the normalized or the raw number to count as mobile, and the SMS
            // intent uses the raw number. The WhatsApp check sits inside this one, so a WhatsApp
            // number alone does not show its icon.
            if (PhoneNumbersLogics.GetIsMobile(contactModel.NormalizedPhoneNumber) ||
                PhoneNumbersLogics.GetIsMobile(contactModel.PhoneNumber))
            {
                var ivMessageOption = inflatedView.FindViewById<ImageView>(Resource.Id.ivMessageOption);
                PendingIntent pendingIntent_ContactOperation_SendSMS = WidgetPendingIntent_ContactOperation_SendSMS.GetPendingIntent(context, contactModel.PhoneNumber);
                remoteView.SetOnClickPendingIntent(ivMessageOption.Id, pendingIntent_ContactOperation_SendSMS);
                remoteView.SetViewVisibility(ivMessageOption.Id, Android.Views.ViewStates.Visible);

                if (!string.IsNullOrEmpty(contactModel.WhatsAppPhoneNumber))
                {
                    Logger.i(TAG, "LoadWidgetContactDetails 11");
                    var ivWhatsAppOption = inflatedView.FindViewById<ImageView>(Resource.Id.ivWhatsAppOption);
                    PendingIntent pendingIntent_ContactOperation_SendWhatApp = WidgetPendingIntent_ContactOperation_SendWhatApp.GetPendingIntent(context, contactModel.WhatsAppPhoneNumber);
                    remoteView.SetOnClickPendingIntent(ivWhatsAppOption.Id, pendingIntent_ContactOperation_SendWhatApp);
                    remoteView.SetViewVisibility(ivWhatsAppOption.Id, Android.Views.ViewStates.Visible);
                }
            }
            Logger.i(TAG, "LoadWidgetContactDetails 12");
            // The single send to the widget. Every change above affects only the remote view until
            // this call.
            widgetServiceImp.UpdateWidgetNotification(remoteView);

            Logger.i(TAG, "LoadWidgetContactDetails Finished");
        }

    }
}
