/*
 * Binds one contact onto a recycled list-row view holder and picks one display state for it: we
 * are offline, not an app user, Apple device, contact offline, in a call, phone off, or regular.
 * BindRow is the entry point. It first hides everything any state can show, then hands off to the
 * Show* helpers, and then fills the suggested action, separators, expanded "hub" details and
 * avatar ring. A row counts as expanded when myPosition equals openedPosition, and this picks
 * which view of each pair (the names ending in 2) is shown. In-call animations started during
 * binding go into two lists kept by the instance, so StopAnimations can stop all of them at once.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Message = Android.OS.Message;

using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.Notifications;
using WelvaFen.UI;
using WelvaFen.UI.UIComponents;
using SharedCommuncationObjects;

namespace WelvaFen.ContactRow
{
    public class BaseContactRow
    {
        /// <summary>
        /// Every AnimationDrawable started by ShowContactBusy across all rows bound by this
        /// instance. An entry leaves the list when its row is rebound to the regular state, or when
        /// StopAnimations clears the whole list.
        /// </summary>
        List<AnimationDrawable> runningAnimations = new List<AnimationDrawable>();
        /// <summary>
        /// Image views hosting the recorded animations, kept alongside runningAnimations. They are
        /// added and removed together, and StopAnimations clears both lists together.
        /// </summary>
        List<ImageView> runningAnimationsHolders = new List<ImageView>();
        /// <summary>
        /// Read once when the instance is created, so this instance never sees a later change.
        /// ShowHideHubDetails requires it, together with the contact having an email, before it
        /// shows the email action.
        /// </summary>
        bool userHasEmail = AndroidHelpers.UserHasEmail ();

        /// <summary>
        /// Holders are reused for different contacts, so every view this method or its helpers may
        /// show must be set again on each call. openedPosition is the position of the expanded row;
        /// a value matching no position leaves every row collapsed. Order matters: the resets come
        /// first, then the state branch, then the suggested action, separators, hub content and
        /// avatar.
        /// </summary>
        public virtual void BindRow(MainActivity activity, Contact contact, CommunicationWithContact connection, ContactViewHolder contactViewHolder, int myPosition, int openedPosition, bool doIHaveInternet, bool isHubAlwaysOpen, bool showTimesContactedNumbers, double myTimeZone)
        {
            // Some layouts have no star view, hence the null check; starred contacts show it and
            // all others hide it.
            if (contactViewHolder.StarFavouriteImage != null)
                contactViewHolder.StarFavouriteImage.Visibility = contact.Starred ? ViewStates.Visible : ViewStates.Gone;

            // Tags store the row position on the container views. A recycled holder would
            // otherwise keep the position of the contact it showed before.
            SetTags (contactViewHolder, myPosition);

            contactViewHolder.DisplayNameTextView.Text = contact.DisplayName;
            contactViewHolder.TimesContactedTextView.Visibility = ViewStates.Gone;

            // For example, TimesContacted 3 gives "(3)". A count of zero or less keeps the view
            // hidden by the reset on the line above.
            if (showTimesContactedNumbers && contact.TimesContacted > 0) {

                contactViewHolder.TimesContactedTextView.Text = "(" + contact.TimesContacted + ")";
                contactViewHolder.TimesContactedTextView.Visibility = ViewStates.Visible;
            }

            contactViewHolder.DisplayNameTextView.Tag = myPosition;

            // From here to the two optional layouts, everything a state branch can turn on is
            // reset. Without this, a holder last used for a busy or Apple contact would keep its
            // corner icons, background or Apple badge.
            contactViewHolder.ContactNoConnectionTextView.Visibility = ViewStates.Gone;

            contactViewHolder.ContactNoConnectionTextView2.Visibility = ViewStates.Gone;

            // Resource id 0 removes any critical background left by the busy, phone-off or
            // not-available looks.
            contactViewHolder.inCallAnimationBackgroundView.SetBackgroundResource (0);
            contactViewHolder.InCallAnimationImageView.Visibility = ViewStates.Gone;
            contactViewHolder.InCallAnimationCorner.Visibility = ViewStates.Gone;
            contactViewHolder.InCallAnimationCornerWrittenState.Visibility = ViewStates.Gone;
            contactViewHolder.AppleIcon.Visibility = ViewStates.Gone;
            contactViewHolder.AppleIcon2.Visibility = ViewStates.Gone;

            if (contactViewHolder.ContactRowInCallRelativeLayout != null)
                contactViewHolder.ContactRowInCallRelativeLayout.Visibility = ViewStates.Gone;

            if (contactViewHolder.WrittenStateLinearLayout != null)
                contactViewHolder.WrittenStateLinearLayout.Visibility = ViewStates.Gone;

            // Branch priority: our own missing connection overrides everything, then app users get
            // their detailed states, and anyone else gets the plain not-in-app look.
            if (!doIHaveInternet)
            {
                ShowUserNoConnection (contactViewHolder, activity);
            }
            else if (contact.IsInWelvaFen)
            {
                // The written text state is only visible in the expanded row.
                if (contactViewHolder.WrittenStateLinearLayout != null &&
                    myPosition == openedPosition) {

                    contactViewHolder.WrittenStateLinearLayout.Visibility = ViewStates.Visible;
                }

                // Each row has two icon sets: the first is used collapsed and the second expanded.
                // The chosen Show* helper may change these again.
                if (openedPosition == myPosition)
                {
                    contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
                    contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Visible;
                }
                else
                {
                    contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Visible;
                    contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Gone;
                }

                if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout != null)
                    contactViewHolder.ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Visible;

                if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout2 != null)
                    contactViewHolder.ContactAutomaticIconsInternalLinearLayout2.Visibility = ViewStates.Visible;

                // The Apple check runs before any other state. It uses an exact, case-sensitive
                // match on "Apple" and applies only while the preference for showing Apple
                // devices' automatic states is off. A null DeviceType skips it.
                if (contact.DeviceType!= null && contact.DeviceType.Equals("Apple")
                    && !WelvaFenSharedPreferences.GetIsShowAppleDevicesAutomaticStatesEnabled())
                {
                    ShowDeviceIsApple(contactViewHolder, activity);

                }
                else if (contact.InternetMode == InternetMode.NoConnection
                    && contact.ShutPhone == ShutDownMode.PhoneOn)
                {
                    ShowContactNoConnection(contactViewHolder, activity);
                }
                else
                {
                    // The local-time badge is only set up in the detailed states. The offline and
                    // Apple looks leave it as it was.
                    SetTimeZone(activity, contact, contactViewHolder, myTimeZone);

                    // Being in a call takes precedence over the phone being off, so a contact with
                    // both shows the busy look.
                    if (contact.ConversationMode == ConversationMode.InCall)
                    {
                        ShowContactBusy(activity, contact, contactViewHolder, myPosition, openedPosition, isHubAlwaysOpen);
                    }
                    else if (contact.ShutPhone == ShutDownMode.PhoneOff)
                    {
                        ShowContactShutPhone(contact, contactViewHolder, myPosition, openedPosition, isHubAlwaysOpen);
                    }
                    else
                    {
                        ShowContactInWelvaFenRegular(contactViewHolder, activity, openedPosition, myPosition);
                    }

                    // The ringer and battery icons are applied to both icon sets, because which
                    // set is visible depends on whether the row is expanded.
                    Icons.SetContactMuteOrVibrate(activity, contact.PhoneRingerMode, contactViewHolder.IconMuteOrVibrateImageView);
                    Icons.SetContactMuteOrVibrate(activity, contact.PhoneRingerMode, contactViewHolder.IconMuteOrVibrateImageView2);

                    Icons.SetContactBatteryState(activity, contact.BatteryMode, contact.ChargingMode, contactViewHolder.IconChargingOrBatteryLowImageView);
                    Icons.SetContactBatteryState(activity, contact.BatteryMode, contact.ChargingMode, contactViewHolder.IconChargingOrBatteryLowImageView2);

                    //Workaround for margin and wrap_content
                    if (contactViewHolder.IconMuteOrVibrateImageView2.Visibility == ViewStates.Gone &&
                        contactViewHolder.IconChargingOrBatteryLowImageView2.Visibility == ViewStates.Gone)
                    {
                        // Only the expanded set's inner container is collapsed here. The collapsed
                        // set's container keeps the visibility set earlier.
                        contactViewHolder.ContactAutomaticIconsInternalLinearLayout2.Visibility = ViewStates.Gone;
                    }
                }
            }
            else
            {
                ShowContactNotWelvaFen(contactViewHolder, activity);
            }

            // This runs before SuggestedAction is read below, so the value read is the one current
            // after this call.
            AndroidHelpers.SetContactSuggestedAction(contact, activity);

            // All is the fallback for offline users and for non-app contacts. Only an online app
            // contact gets its own suggested action.
            ContactSuggestedAction action = ContactSuggestedAction.All;

            if (contact.IsInWelvaFen && doIHaveInternet)
            {
                action = contact.SuggestedAction;
            }

            Icons.SetSuggestedActionIcon(activity, action, contactViewHolder.SuggestedActionImageView, contact);

            // The suggested-action shortcut is hidden on the expanded row and shown on every other
            // row.
            if (contactViewHolder.SuggestedActionLayout != null)
            {
                contactViewHolder.SuggestedActionLayout.Tag = myPosition;
                contactViewHolder.SuggestedActionLayout.Visibility = (myPosition == openedPosition) ? ViewStates.Gone : ViewStates.Visible;
            }

            // Theme attributes resolve to drawable ids for the closed and opened arrow, so the
            // arrow follows the active theme.
            int resClosed = ResourcesUtils.resolveAttribute(activity, Resource.Attribute.contact_row_hub_closed);
            int resOpened = ResourcesUtils.resolveAttribute(activity, Resource.Attribute.contact_row_hub_opened);

            if (contactViewHolder.MoreImageView != null)
            {
                contactViewHolder.MoreImageView.SetImageResource(myPosition == openedPosition ? resOpened : resClosed);
                contactViewHolder.MoreImageView.Tag = myPosition;
            }

            if (contactViewHolder.ContactHubLinearLayout != null)
            {
                contactViewHolder.ContactHubLinearLayout.Visibility = myPosition == openedPosition ? ViewStates.Visible : ViewStates.Gone;
            }

            if (contactViewHolder.ContactRowWithHubTopSeparatorView != null)
                contactViewHolder.ContactRowWithHubTopSeparatorView.Visibility = ViewStates.Gone;

            // For example, with openedPosition 5, rows 4 and 5 show the hub bottom separator and
            // hide the plain one; every other row does the reverse.
            if (contactViewHolder.ContactRowWithHubBottomSeparatorView != null)
                contactViewHolder.ContactRowWithHubBottomSeparatorView.Visibility =
                    myPosition == openedPosition || myPosition == openedPosition - 1 ? ViewStates.Visible : ViewStates.Gone;

            if (contactViewHolder.ContactRowBottomSeparatorView != null)
                contactViewHolder.ContactRowBottomSeparatorView.Visibility =
                    myPosition == openedPosition || myPosition == openedPosition - 1 ? ViewStates.Gone : ViewStates.Visible;

            // This matches the row directly above the expanded one, e.g. row 4 when openedPosition
            // is 5.
            if (myPosition + 1 == openedPosition)
            {
                //this is last row, but has open details - we don't want bottom separator
                contactViewHolder.ContactRowBottomSeparatorView.Visibility = ViewStates.Gone;
            }

            if (contactViewHolder.ContactPhonNumberTextView != null)
            {
                contactViewHolder.ContactPhonNumberTextView.Text = contact.PhoneNumber;

                // The mobile-number icon is set only when the number is classified as mobile.
                if (PhoneNumbersLogics.GetIsMobile(contact.PhoneNumber))
                    contactViewHolder.ContactPhoneNumberImageView.SetBackgroundResource(Resource.Drawable.contact_row_hub_mobile_number);
            }

            if (contactViewHolder.ContactPhoneNumberAndContactDetailsRow != null)
                contactViewHolder.ContactPhoneNumberAndContactDetailsRow.Tag = myPosition;

            // The last-update time and text state are filled only for the expanded row.
            // DateUtilsHelpers receives the localized "Yesterday" string for its output.
            if (myPosition == openedPosition)
            {
                contactViewHolder.LastUpdateTimeTextView.Text = DateUtilsHelpers.GetLastUpdate(activity, contact.TextStateUpdateDate, activity.GetString(Resource.String.Yesterday));

                contactViewHolder.WrittenStateTextView.SetText(contact.TextState, null);
            }

            contactViewHolder.ToolbarLinearLayout.Visibility = myPosition == openedPosition ? ViewStates.Visible : ViewStates.Gone;
            contactViewHolder.ToolbarLinearLayout.Tag = myPosition;

                // Hide the email button
            contactViewHolder.ActionEmailRelativeLayout.Visibility = ViewStates.Gone;

            if (myPosition == openedPosition) {
                // The hub icons for SMS, call and WhatsApp are set only when all three views exist
                // in this layout.
                if (contactViewHolder.SmsImageView != null &&
                    contactViewHolder.CallImageView != null &&
                    contactViewHolder.WhatsAppImageView != null) {
                    Icons.SetContactSuggestedInHub (activity, contact, contactViewHolder.SmsImageView, contactViewHolder.CallImageView, contactViewHolder.WhatsAppImageView);
                }
            }

            if (contactViewHolder.SendInviteRelativeLayout != null)
            {
                contactViewHolder.SendInviteRelativeLayout.Visibility = ViewStates.Gone;

                // The invite action appears only on the expanded row, and only for a contact
                // outside the app whose phone number is non-null and classified as mobile.
                if (openedPosition == myPosition && contact.PhoneNumber != null && !contact.IsInWelvaFen &&
                    PhoneNumbersLogics.GetIsMobile(contact.PhoneNumber))
                {
                    contactViewHolder.SendInviteRelativeLayout.Visibility = ViewStates.Visible;
                }
            }

            // This does nothing for collapsed rows; it returns right away when the positions
            // differ.
            ShowHideHubDetails(contact, contactViewHolder, myPosition, openedPosition, activity, doIHaveInternet);

            // The avatar ring and photo tags come last, after all state fields of the contact have
            // been read.
            SetAvatarAndColorState (activity, contact, contactViewHolder, myPosition);
        }

        /// <summary>
        /// Invisible, unlike Gone, keeps the inner icon containers' space in the layout while
        /// hiding them. The Apple badge is shown in both icon sets.
        /// </summary>
        void ShowDeviceIsApple(ContactViewHolder contactViewHolder, MainActivity activity)
        {
            NameRegular (contactViewHolder, activity);

            if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout != null)
                contactViewHolder.ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Invisible;

            if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout2 != null)
                contactViewHolder.ContactAutomaticIconsInternalLinearLayout2.Visibility = ViewStates.Invisible;

            contactViewHolder.AppleIcon.Visibility = ViewStates.Visible;
            contactViewHolder.AppleIcon2.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// A non-app contact has no automatic states to show, so both icon sets are hidden and the
        /// name keeps the theme's normal color.
        /// </summary>
        static void ShowContactNotWelvaFen(ContactViewHolder contactViewHolder, Activity activity)
        {
            NameRegular (contactViewHolder, activity);

            if (contactViewHolder.WrittenStateLinearLayout != null)
                contactViewHolder.WrittenStateLinearLayout.Visibility = ViewStates.Gone;

            contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
            contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The badge shows only when the two offsets sum to less than 50 in magnitude and differ by
        /// more than 0.0001. For example, contact 3 and mine 2 give sum 5 and difference 1, so it
        /// is shown; contact 2 and mine 2 differ by 0, so it is hidden; contact 40 and mine 10 sum
        /// to 50, so it is hidden. The shown time is UtcNow plus the contact's offset in hours, so
        /// 5.5 means 5 h 30 min ahead of UTC.
        /// </summary>
        static void SetTimeZone(Activity contextActivity, Contact contact, ContactViewHolder contactViewHolder, double myTimeZone)
        {
            if (System.Math.Abs(contact.TimeZone + myTimeZone) < 50 && System.Math.Abs(contact.TimeZone - myTimeZone) > 0.0001)
            {
                contactViewHolder.ContactTimeZoneRelativeLayout.Visibility = ViewStates.Visible;
                contactViewHolder.ContactTimeZoneRelativeLayout2.Visibility = ViewStates.Visible;
                DateTime contactDate = DateTime.UtcNow.AddHours(contact.TimeZone);
                contactViewHolder.ContactTimeZoneTextView.Text = DateUtilsHelpers.GetTimeString(contextActivity, contactDate);
                contactViewHolder.ContactTimeZoneTextView2.Text = DateUtilsHelpers.GetTimeString(contextActivity, contactDate);
            }
            else
            {
                contactViewHolder.ContactTimeZoneRelativeLayout.Visibility = ViewStates.Gone;
                contactViewHolder.ContactTimeZoneRelativeLayout2.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// If this holder last showed a busy contact, its animation is still running. It is stopped
        /// and dropped from both lists, so StopAnimations will not touch it later. The alphas are
        /// reset to 1 because the busy, phone-off and no-connection looks dim them.
        /// </summary>
        void ShowContactInWelvaFenRegular(ContactViewHolder contactViewHolder, Activity activity, int openedPosition, int myPosition)
        {
            NameRegular(contactViewHolder, activity);

            if (contactViewHolder.AnimationDrawable != null && contactViewHolder.AnimationDrawable.IsRunning)
            {
                contactViewHolder.AnimationDrawable.Stop();
                runningAnimations.Remove(contactViewHolder.AnimationDrawable);
                contactViewHolder.InCallAnimationImageView.SetImageDrawable(null);
                contactViewHolder.InCallAnimationImageView.ClearAnimation();
                runningAnimationsHolders.Remove(contactViewHolder.InCallAnimationImageView);
            }

            if (contactViewHolder.ContactRowInCallRelativeLayout != null)
                contactViewHolder.ContactRowInCallRelativeLayout.Visibility = ViewStates.Gone;

            contactViewHolder.ContactAutomaticIconsLinearLayout.Alpha = 1f;
            contactViewHolder.ContactAutomaticIconsLinearLayout2.Alpha = 1f;

            if (openedPosition == myPosition)
            {
                contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
                contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Visible;
            }
            else
            {
                contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Visible;
                contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Gone;
            }

            contactViewHolder.WrittenStateTextView.Alpha = 1f;
        }


        /// <summary>
        /// Phone-off look: a white name on a critical background, with the not-available variant
        /// replacing the background and icon when the contact is marked not available. The corner
        /// that goes with the written state is made invisible so that it keeps its space.
        /// </summary>
        void ShowContactShutPhone(Contact contact, ContactViewHolder contactViewHolder, int myPosition, int openedPosition, bool isHubAlwaysOpen)
        {
            contactViewHolder.DisplayNameTextView.SetTextColor(Color.White);

            if (contact.IsNotAvailable)
            {
                ShowNotAvailable(contactViewHolder.inCallAnimationBackgroundView, contactViewHolder.InCallAnimationImageView, contactViewHolder.DisplayNameTextView, contactViewHolder.InCallAnimationCorner);
            }
            else
            {
                contactViewHolder.DisplayNameTextView.SetBackgroundResource(Resource.Drawable.critical_name_background_phone_off);
                contactViewHolder.inCallAnimationBackgroundView.SetBackgroundResource(Resource.Drawable.critical_name_background_phone_off);

                contactViewHolder.InCallAnimationImageView.SetImageResource(Resource.Drawable.critical_icon_is_shutdown);
                contactViewHolder.InCallAnimationCorner.SetImageResource(Resource.Drawable.critical_icon_corner_off);
            }

            contactViewHolder.InCallAnimationImageView.Visibility = ViewStates.Visible;
            contactViewHolder.inCallAnimationBackgroundView.Visibility = ViewStates.Visible;
            contactViewHolder.InCallAnimationCorner.Visibility = ViewStates.Visible;
            contactViewHolder.InCallAnimationCornerWrittenState.Visibility = ViewStates.Invisible;
                    
            if (contactViewHolder.ContactRowInCallRelativeLayout != null)
                contactViewHolder.ContactRowInCallRelativeLayout.Visibility = ViewStates.Visible;
                    
                    
            ShowAutomaticStatesOnlyWhenHubOpen (contactViewHolder, myPosition, openedPosition, isHubAlwaysOpen);

            // Whatever the helper above chose, both icon sets end up hidden in the phone-off
            // state.
            contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
            contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Gone;
                    
            // The written state is dimmed to 40% to mark the contact as unreachable.
            contactViewHolder.WrittenStateTextView.Alpha = .4f;

        }

        /// <summary>
        /// Busy look for a contact in a call. The frame animation starts only while the list is not
        /// scrolling; during a scroll a single static frame is shown. A started drawable is
        /// recorded in both lists so that StopAnimations can halt it.
        /// </summary>
        void ShowContactBusy(MainActivity activity,
            Contact contact,
            ContactViewHolder contactViewHolder,
            int myPosition, int openedPosition, bool isHubAlwaysOpen)
        {
            ShowAutomaticStatesOnlyWhenHubOpen (contactViewHolder, myPosition, openedPosition, isHubAlwaysOpen);
                    
            contactViewHolder.DisplayNameTextView.SetTextColor(Color.White);

            if (contact.IsNotAvailable) {
                ShowNotAvailable(contactViewHolder.inCallAnimationBackgroundView, contactViewHolder.InCallAnimationImageView, contactViewHolder.DisplayNameTextView, contactViewHolder.InCallAnimationCorner);
            }
            else {
                contactViewHolder.DisplayNameTextView.SetBackgroundResource(Resource.Drawable.critical_name_background);
                contactViewHolder.inCallAnimationBackgroundView.SetBackgroundResource(Resource.Drawable.critical_name_background);

                contactViewHolder.InCallAnimationCorner.SetImageResource(Resource.Drawable.critical_icon_corner_call);

                if (!activity.IsScrolling) {
                    contactViewHolder.InCallAnimationImageView.SetImageResource(Resource.Drawable.in_call_animation);
                    // The in_call_animation resource is cast to AnimationDrawable right after it
                    // is set. The holder keeps the drawable so a later regular-state bind can stop
                    // it.
                    contactViewHolder.AnimationDrawable = (AnimationDrawable)contactViewHolder.InCallAnimationImageView.Drawable;
                    contactViewHolder.AnimationDrawable.Start();
                    runningAnimations.Add(contactViewHolder.AnimationDrawable);
                    runningAnimationsHolders.Add(contactViewHolder.InCallAnimationImageView);
                }
                else {
                    contactViewHolder.InCallAnimationImageView.SetImageResource(Resource.Drawable.in_a_call0023);
                }
            }

            contactViewHolder.InCallAnimationImageView.Visibility = ViewStates.Visible;
            contactViewHolder.InCallAnimationCorner.Visibility = ViewStates.Visible;
            contactViewHolder.InCallAnimationCornerWrittenState.Visibility = ViewStates.Invisible;
            contactViewHolder.inCallAnimationBackgroundView.Visibility = ViewStates.Visible;

            if (contactViewHolder.ContactRowInCallRelativeLayout != null)
                contactViewHolder.ContactRowInCallRelativeLayout.Visibility = ViewStates.Visible;

            // On collapsed rows the inner icon containers are made invisible, so the busy icon
            // takes their place without the layout shifting.
            if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout != null && myPosition != openedPosition)
                contactViewHolder.ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Invisible;

            if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout2 != null && myPosition != openedPosition)
                contactViewHolder.ContactAutomaticIconsInternalLinearLayout2.Visibility = ViewStates.Invisible;
                    
            contactViewHolder.WrittenStateTextView.Alpha = .4f;
        }

        /// <summary>
        /// Automatic states are shown dimmed to 40%, but only on the expanded row and only when the
        /// hub is not set to always open. Otherwise both icon sets are hidden.
        /// </summary>
        static void ShowAutomaticStatesOnlyWhenHubOpen (ContactViewHolder contactViewHolder, int myPosition, int openedPosition, bool isHubAlreaysOpen)
        {
            //this is to show autoamtic states only in the opened row
            if (myPosition == openedPosition && !isHubAlreaysOpen)
            {
                contactViewHolder.ContactAutomaticIconsLinearLayout.Alpha = .4f;
                contactViewHolder.ContactAutomaticIconsLinearLayout2.Alpha = .4f;
                            
                // Inside this branch the two positions are equal, so the expanded icon set is the
                // one made visible.
                if (openedPosition == myPosition)
                {
                    contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
                    contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Visible;
                }
                else
                {
                    contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Visible;
                    contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
                contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The contact's own device has no internet while its phone is on. The offline label is
        /// shown in both icon sets, the inner icons keep their space as invisible, and the text
        /// state is dimmed.
        /// </summary>
        static void ShowContactNoConnection(ContactViewHolder contactViewHolder, Activity activity)
        {
            NameRegular (contactViewHolder, activity);

            if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout != null)
                contactViewHolder.ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Invisible;

            if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout2 != null)
                contactViewHolder.ContactAutomaticIconsInternalLinearLayout2.Visibility = ViewStates.Invisible;

            contactViewHolder.ContactNoConnectionTextView.Visibility = ViewStates.Visible;
            contactViewHolder.ContactNoConnectionTextView2.Visibility = ViewStates.Visible;

            contactViewHolder.WrittenStateTextView.Alpha = .4f;

        }


        /// <summary>
        /// Each container is optional in the layout, so only the ones present receive the position
        /// tag.
        /// </summary>
        static void SetTags (ContactViewHolder contactViewHolder, int myPosition)
        {
            if (contactViewHolder.ContactNameAndAutomaticIconsLinearLayout != null)
                contactViewHolder.ContactNameAndAutomaticIconsLinearLayout.Tag = myPosition;

            if (contactViewHolder.ContactRowSmallLinearLayout != null)
                contactViewHolder.ContactRowSmallLinearLayout.Tag = myPosition;

            if (contactViewHolder.ViewContainerLinearLayout != null)
                contactViewHolder.ViewContainerLinearLayout.Tag = myPosition;

        }

        /// <summary>
        /// The avatar ring shows only when the contact is crunched and also in a call or with the
        /// phone off. The same condition selects the crunch mask instead of the no-crunch one.
        /// </summary>
        static void SetAvatarAndColorState (MainActivity activity, Contact contact, ContactViewHolder contactViewHolder, int myPosition)
        {
            if (contactViewHolder.ContactImageBackgroundImageView != null)
            {
                int resAvatarMaskNoCrunch = ResourcesUtils.resolveAttribute(activity, Resource.Attribute.contact_row_small_avatar_mask_no_crunch);
                int resAvatarMaskCrunch = ResourcesUtils.resolveAttribute(activity, Resource.Attribute.contact_row_small_avatar_mask_crunch);

                //ring
                contactViewHolder.ContactImageBackgroundImageView.Visibility =
                    (contact.ConversationMode == ConversationMode.InCall || contact.ShutPhone == ShutDownMode.PhoneOff) && contact.CrunchedState == ContactCrunchStatus.Crunched
                        ? ViewStates.Visible : ViewStates.Gone;

                contactViewHolder.ContactImageBackgroundImageView.SetImageResource((contact.ConversationMode == ConversationMode.InCall || contact.ShutPhone == ShutDownMode.PhoneOff) && contact.CrunchedState == ContactCrunchStatus.Crunched
                    ? resAvatarMaskCrunch
                    : resAvatarMaskNoCrunch);
            }

            contactViewHolder.ContactPhotoImageView.Tag = myPosition;

            contactViewHolder.ColorStateImageView.Tag = myPosition;
        }

        /// <summary>
        /// resolveData yields the theme's color value, not a resource id, so it is wrapped directly
        /// in a Color. Background 0 clears any critical background from an earlier bind.
        /// </summary>
        static void NameRegular (ContactViewHolder contactViewHolder, Activity activity)
        {
            int nameCommonTextColor = ResourcesUtils.resolveData(activity, Resource.Attribute.contact_row_common_name_text_color);
            contactViewHolder.DisplayNameTextView.SetTextColor(new Color(nameCommonTextColor));
            contactViewHolder.DisplayNameTextView.SetBackgroundResource(0);
        }

        /// <summary>
        /// This is the case where we, not the contact, have no connection. Both icon sets are
        /// hidden, since the contact's states cannot be trusted as current.
        /// </summary>
        void ShowUserNoConnection(ContactViewHolder contactViewHolder, MainActivity activity)
        {
            NameRegular (contactViewHolder, activity);
            contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
            contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Not-available look shared by the busy and phone-off states. It replaces the critical
        /// backgrounds with the not-available background and shows the no-status icon.
        /// </summary>
        void ShowNotAvailable(View background, ImageView animationView, TextView contactName, ImageView inCallAnimationCorner)
        {
            background.SetBackgroundResource(Resource.Drawable.critical_name_background_not_available);
            animationView.SetImageResource(Resource.Drawable.critical_icon_is_no_status_white);
            contactName.SetBackgroundResource(Resource.Drawable.critical_name_background_not_available);
        }

        /// <summary>
        /// Only the expanded row is handled. The crunch action's image and visibility, plus the
        /// WhatsApp and email actions, are set only there.
        /// </summary>
        void ShowHideHubDetails(Contact contact, ContactViewHolder contactViewHolder, int myPosition, int openedPosition, MainActivity mainActivity, bool userHasInternet)
        {
            if (myPosition != openedPosition)
                return;

            int resCrunchNotCrunched = ResourcesUtils.resolveAttribute(mainActivity, Resource.Attribute.contact_row_operation_not_crunched);
            int resCrunchCrunched = ResourcesUtils.resolveAttribute(mainActivity, Resource.Attribute.contact_row_operation_crunched);

            ImageView imageView = contactViewHolder.ActionCrunchRelativeLayout.FindViewById<ImageView>(Resource.Id.ivActionCrunch);

            // If the suggested action is CrunchNotCrunched, the crunched image is set only when
            // the contact is crunched and the view is not currently holding an AnimationDrawable,
            // so an animation in progress is not replaced. When the contact is not crunched, the
            // image is left as it is.
            if (contact.SuggestedAction == ContactSuggestedAction.CrunchNotCrunched)
            {
                if ((contact.CrunchedState == ContactCrunchStatus.Crunched) && (!(imageView.Drawable is AnimationDrawable)))
                {
                    imageView.SetImageResource(resCrunchCrunched);
                }
            }
            else
            {
                imageView.SetImageResource(resCrunchNotCrunched);
            }

            // Hidden by default. It becomes visible only for an online app contact who is in a
            // call or has the phone off, and it stays hidden when the contact is offline with the
            // phone on.
            contactViewHolder.ActionCrunchRelativeLayout.Visibility = ViewStates.Gone;

            if (!userHasInternet)
            {
                contactViewHolder.ActionCrunchRelativeLayout.Visibility = ViewStates.Gone;
            }
            else if (contact.IsInWelvaFen)
            {
                if (contact.InternetMode == InternetMode.NoConnection
                    && contact.ShutPhone == ShutDownMode.PhoneOn)
                {
                    contactViewHolder.ActionCrunchRelativeLayout.Visibility = ViewStates.Gone;
                }
                                
                else if (contact.ConversationMode == ConversationMode.InCall)
                {
                               
                    contactViewHolder.ActionCrunchRelativeLayout.Visibility = ViewStates.Visible;
                }

                else if (contact.ShutPhone == ShutDownMode.PhoneOff)
                {
                    contactViewHolder.ActionCrunchRelativeLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    contactViewHolder.ActionCrunchRelativeLayout.Visibility = ViewStates.Gone;
                }
            }

            // The WhatsApp action follows AndroidHelpers.HasWhatsapp for this contact.
            contactViewHolder.ActionWhatsappRelativeLayout.Visibility =
                AndroidHelpers.HasWhatsapp (contact, mainActivity)
                    ? ViewStates.Visible : ViewStates.Gone;

            // Email needs both conditions: the user has email (read once at construction) and the
            // contact has an email address.
            if (userHasEmail && AndroidHelpers.HasEmail (contact, mainActivity)) {
                contactViewHolder.ActionEmailRelativeLayout.Visibility = ViewStates.Visible;
            } else {
                contactViewHolder.ActionEmailRelativeLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Stops every animation recorded since the last call and detaches each hosting view's
        /// image. Then both lists are emptied, so the next round of binding starts with nothing
        /// recorded. A drawable is stopped even if its holder has since been rebound to another
        /// contact.
        /// </summary>
        public virtual void StopAnimations()
        {
            foreach (AnimationDrawable drawable in runningAnimations)
            {
                drawable.Stop();
            }

            foreach (ImageView animationView in runningAnimationsHolders)
            {
                animationView.SetImageDrawable(null);
                animationView.ClearAnimation();
            }

            runningAnimations.Clear();
            runningAnimationsHolders.Clear();
        }
    }
}
