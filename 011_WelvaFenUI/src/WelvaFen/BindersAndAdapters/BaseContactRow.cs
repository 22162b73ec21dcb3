/*
 * Binds one contact to a recycled contact-list row holder and chooses how that row looks. BindRow
 * first resets every status indicator the holder may still show from an earlier contact. It then
 * picks a single presentation: no internet on this device, Apple device, contact offline, busy,
 * phone off, regular WelvaFen contact, or not in WelvaFen. After that it lays out the expanded hub
 * parts for the row whose position equals openedPosition. ShowContactBusy starts frame animations
 * and records them in two lists shared with ShowContactInWelvaFenRegular and StopAnimations, which
 * stop those animations and remove them from the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V13.App;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using WelvaFen.Analytics;
using WelvaFen.Logics;
using WelvaFen.Logics.Phone;
using WelvaFen.Logics.SendInvite;
using WelvaFen.Resource;
using WelvaFen.ShutDown;
using NineOldAndroids.Animation;
using SharedCommuncationObjects;
using UserUtils = WelvaFen.Helpers.UserUtils;

namespace WelvaFen.ContactRow
{
    /// <summary>
    /// BindRow and StopAnimations are virtual; the other helpers are private, and the static ones
    /// work only on the holder, contact and resources passed to them.
    /// </summary>
    public class BaseContactRow
    {
        /// <summary>
        /// Frame animations started by ShowContactBusy. One entry is added each time a busy row
        /// starts its animation. An entry leaves only when the same holder is rebound as a regular
        /// contact while the animation is running, or when StopAnimations clears the list.
        /// </summary>
        List<AnimationDrawable> runningAnimations = new List<AnimationDrawable>();
        /// <summary>
        /// Image views that host the animations in runningAnimations, added and removed at the same
        /// points so StopAnimations can blank each view's drawable.
        /// </summary>
        List<ImageView> runningAnimationsHolders = new List<ImageView>();
        /// <summary>
        /// Read once when the instance is created, so a later change is not seen by this instance.
        /// ShowHideHubDetails uses it to decide whether the email action can show.
        /// </summary>
        bool userHasEmail = AndroidHelpers.UserHasEmail();

        /// <summary>
        /// myPosition is this row's position and openedPosition is the position whose hub is
        /// expanded; most layout choices compare the two. For example, with openedPosition 5, row 5
        /// shows the toolbar, hub and written state, while row 4 only switches to the hub-style
        /// bottom separator. The step order matters: resets come before the state branch, and the
        /// avatar step runs last.
        /// </summary>
        public virtual void BindRow(MainActivity activity, Contact contact,WelvaFen.Logics.ConnectionsWithContacts.CommunicationWithContact connection, ContactViewHolder contactViewHolder, int myPosition, int openedPosition, bool doIHaveInternet, bool isHubAlwaysOpen, bool showTimesContactedNumbers)
        {
            // Optional views in the holder are null-checked throughout, because some row layouts
            // may not contain them.
            if (contactViewHolder.StarFavouriteImage != null)
            {
                contactViewHolder.StarFavouriteImage.Visibility = contact.Starred ? ViewStates.Visible : ViewStates.Gone;
            } 

            // Tags are rewritten on every bind because the holder is reused for other positions,
            // so a stale tag would point at the wrong contact.
            SetTags(contactViewHolder, myPosition);

            contactViewHolder.DisplayNameTextView.Text = contact.DisplayName;

            // Hidden first so a recycled row never keeps an old count. For example, TimesContacted
            // 3 shows "(3)", while 0 leaves the view hidden even when counts are enabled.
            contactViewHolder.TimesContactedTextView.Visibility = ViewStates.Gone;
            if (showTimesContactedNumbers && contact.TimesContacted > 0)
            {
                contactViewHolder.TimesContactedTextView.Text = "(" + contact.TimesContacted + ")";
                contactViewHolder.TimesContactedTextView.Visibility = ViewStates.Visible;
            }
            contactViewHolder.DisplayNameTextView.Tag = myPosition;


            //In Call
            contactViewHolder.ContactNoConnectionTextView.Visibility = ViewStates.Gone;
            // Reset block: each busy, offline, Apple and in-call indicator is cleared here, so
            // only the branch below decides what this contact shows.
            contactViewHolder.ContactNoConnectionTextView2.Visibility = ViewStates.Gone;

            // Resource 0 removes any critical background a busy or phone-off bind left on this
            // holder.
            contactViewHolder.inCallAnimationBackgroundView.SetBackgroundResource(0);
            contactViewHolder.InCallAnimationImageView.Visibility = ViewStates.Gone;
            contactViewHolder.InCallAnimationCorner.Visibility = ViewStates.Gone;
            contactViewHolder.InCallAnimationCornerWrittenState.Visibility = ViewStates.Gone;
            contactViewHolder.AppleIcon.Visibility = ViewStates.Gone;
            contactViewHolder.AppleIcon2.Visibility = ViewStates.Gone;
            if (contactViewHolder.ContactRowInCallRelativeLayout != null)
            {
                contactViewHolder.ContactRowInCallRelativeLayout.Visibility = ViewStates.Gone;
            }
            if (contactViewHolder.WrittenStateLinearLayout != null)
            {
                contactViewHolder.WrittenStateLinearLayout.Visibility = ViewStates.Gone;
            }

            // Branch order decides precedence. Missing internet on this device overrides
            // everything, then an Apple device, then an offline contact. The offline case applies
            // only when ShutPhone is Regular, so an offline contact whose phone is Off reaches the
            // Off case. Busy is checked before phone Off.
            if (doIHaveInternet == false)
            {
                ShowUserNoConnection(contactViewHolder, activity);
            }
            else if (contact.IsInWelvaFen == true)
            {
                // The written-state line appears only on the opened row. Closed rows keep it Gone
                // from the reset above.
                if (contactViewHolder.WrittenStateLinearLayout != null)
                {
                    if (myPosition == openedPosition)
                    {
                        contactViewHolder.WrittenStateLinearLayout.Visibility = ViewStates.Visible;
                    } 
                }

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

                // Set back to Visible because the Apple, no-connection and busy paths make these
                // inner layouts Invisible, and a recycled holder would otherwise keep that state.
                if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout != null)
                {
                    contactViewHolder.ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Visible;
                }
                if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout2 != null)
                {
                    contactViewHolder.ContactAutomaticIconsInternalLinearLayout2.Visibility = ViewStates.Visible;
                }

                // The comparison is exact and case-sensitive. The null check stops Equals from
                // being called on a missing device type.
                if (contact.DeviceType != null && contact.DeviceType.Equals("Apple"))
                {
                    ShowDeviceIsApple(contactViewHolder, activity);
                }
                else if (contact.InternetMode == InternetMode.NoConnection &&contact.ShutPhone==  ShutDownMode.Regular)
                {
                    ShowContactNoConnection(contactViewHolder, activity);
                }
                else
                {
                    // The contact's local time is refreshed only in this branch, for contacts that
                    // are reachable or busy or have their phone off.
                    SetTimeZone(activity, contact, contactViewHolder);

                    if (contact.ConversationMode == ConversationMode.Busy)
                    {
                        ShowContactBusy(activity, contact, contactViewHolder, myPosition, openedPosition, isHubAlwaysOpen);
                    } 
                    else if (contact.ShutPhone ==  ShutDownMode.Off)
                    {
                        ShowContactShutPhone(contact, contactViewHolder, myPosition, openedPosition, isHubAlwaysOpen);
                    }
                    else
                    {
                        ShowContactInWelvaFenRegular(contactViewHolder, activity, openedPosition, myPosition);
                    }
                     
                   
                    // Ringer and battery icons are refreshed on both the closed and opened icon
                    // layouts. Only this branch updates them; the other branches hide or blank
                    // their containers instead.
                    Icons.SetContactMuteOrVibrate(activity, contact.PhoneRingerMode, contactViewHolder.IconMuteOrVibrateImageView);
                    Icons.SetContactMuteOrVibrate(activity, contact.PhoneRingerMode, contactViewHolder.IconMuteOrVibrateImageView2);
                    Icons.SetContactBatteryState(activity, contact.BatteryMode, contact.ChargingMode, contactViewHolder.IconChargingOrBatteryLowImageView);
                    Icons.SetContactBatteryState(activity, contact.BatteryMode, contact.ChargingMode, contactViewHolder.IconChargingOrBatteryLowImageView2);
                }
            }
            else
            {
                ShowContactNotWelvaFen(contactViewHolder, activity);
            }

            // Suggested Action
            AndroidHelpers.SetContactSuggestedAction(contact, activity);
            // contact.SuggestedAction is passed to the icon setter only for WelvaFen contacts
            // while this device has internet; every other case shows NONE.
            SuggestedActionsEnum suggestedAction = SuggestedActionsEnum.NONE;
            if (contact.IsInWelvaFen == true)
            {
                if (doIHaveInternet == true)
                {
                    suggestedAction = contact.SuggestedAction;
                }
            }
         
            Icons.SetSuggestedActionIcon(activity, suggestedAction, contactViewHolder.SuggestedActionImageView, contact);
                
            if (contactViewHolder.SuggestedActionLayout != null)
            {
                contactViewHolder.SuggestedActionLayout.Tag = myPosition;

                // On the opened row the suggested-action shortcut is hidden, because the hub
                // toolbar below is shown instead.
                contactViewHolder.SuggestedActionLayout.Visibility = myPosition == openedPosition ? ViewStates.Gone : ViewStates.Visible;
            }

            //Hub
            int hubIcon = ResourcesUtils.resolveAttribute(activity, Resource.Attribute.contact_row_hub_closed); 
            // Both drawable ids come from the current theme's attributes, so the closed and opened
            // hub icons follow the theme.
            int hubIconOpened = ResourcesUtils.resolveAttribute(activity, Resource.Attribute.contact_row_hub_opened);

            if (contactViewHolder.MoreImageView != null)
            {
                contactViewHolder.MoreImageView.SetImageResource(myPosition == openedPosition ?hubIconOpened :hubIcon);
                contactViewHolder.MoreImageView.Tag = myPosition;
            }

            if (contactViewHolder.ContactHubLinearLayout != null)
            {
                contactViewHolder.ContactHubLinearLayout.Visibility = myPosition == openedPosition ? ViewStates.Visible : ViewStates.Gone;
            }

            if (contactViewHolder.ContactRowWithHubTopSeparatorView != null)
            {
                contactViewHolder.ContactRowWithHubTopSeparatorView.Visibility = ViewStates.Gone;
            }
            if (contactViewHolder.ContactRowWithHubBottomSeparatorView != null)
            {
                // Both rows touching the open hub, the opened row and the one above it, swap the
                // regular bottom separator for the hub separator. If openedPosition matches no
                // row, every row keeps the regular separator.
                contactViewHolder.ContactRowWithHubBottomSeparatorView.Visibility = (myPosition == openedPosition || myPosition == openedPosition - 1) ? ViewStates.Visible : ViewStates.Gone;
            }
            if (contactViewHolder.ContactRowBottomSeparatorView != null)
            {
                contactViewHolder.ContactRowBottomSeparatorView.Visibility = (myPosition == openedPosition || myPosition == openedPosition - 1) ? ViewStates.Gone : ViewStates.Visible;
            }

            if (contactViewHolder.DisplayContactDetailsRelativeLayout != null)
            {
                contactViewHolder.DisplayContactDetailsRelativeLayout.Tag = myPosition;
            }

            //HubDetails
            if (myPosition == openedPosition)
            {

                // Last-update time and written text are filled in only for the opened row, the
                // only row where they are visible.
                contactViewHolder.LastUpdateTimeTextView.Text = HelperMethods.GetLastUpdate(activity, contact.TextStateUpdateDate);
                contactViewHolder.WrittenStateTextView.SetText(contact.TextState, null);
            }

            contactViewHolder.ToolbarLinearLayout.Visibility = myPosition == openedPosition ? ViewStates.Visible : ViewStates.Gone;
            contactViewHolder.ToolbarLinearLayout.Tag = myPosition;

            // Hidden for every row here; ShowHideHubDetails can show it again, but only on the
            // opened row.
            contactViewHolder.ActionEmailRelativeLayout.Visibility =  ViewStates.Gone;
            if (myPosition == openedPosition)
            {
                AndroidHelpers.SetContactSuggestedHighLight(contact, activity, contactViewHolder.HighLightBottomSms, contactViewHolder.HighLightBottomCall, contactViewHolder.HighLightBottomWhatsapp);
            }

            if (contactViewHolder.SendInviteRelativeLayout != null)
            {
                // The invite action appears only inside the opened hub of a contact who is not in
                // WelvaFen.
                bool showSendInvite = contact.IsInWelvaFen == false && openedPosition == myPosition;
                contactViewHolder.SendInviteRelativeLayout.Visibility = showSendInvite ? ViewStates.Visible : ViewStates.Gone;
            }

            // ShowHideHubDetails returns at once for closed rows, so only the opened row pays for
            // its resource lookups.
            ShowHideHubDetails(contact, contactViewHolder, myPosition, openedPosition, activity, doIHaveInternet); 
            SetAvatarAndColorState(activity, contact, contactViewHolder, myPosition);
        }

        /// <summary>
        /// Apple devices get the regular name style. The icon containers are made Invisible rather
        /// than Gone so the row keeps its spacing, and the Apple mark is shown on both icon
        /// layouts.
        /// </summary>
        void ShowDeviceIsApple(ContactViewHolder contactViewHolder, MainActivity activity)
        {
            NameRegular(contactViewHolder, activity);

            if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout != null)
            {
                contactViewHolder.ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Invisible;
            }
            if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout2 != null)
            {
                contactViewHolder.ContactAutomaticIconsInternalLinearLayout2.Visibility = ViewStates.Invisible;
            }

            contactViewHolder.AppleIcon.Visibility = ViewStates.Visible;
            contactViewHolder.AppleIcon2.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// For contacts outside WelvaFen, both automatic-icon layouts and the written state are
        /// removed entirely.
        /// </summary>
        static void ShowContactNotWelvaFen(ContactViewHolder contactViewHolder, Activity activity)
        {
            NameRegular(contactViewHolder, activity);

            if (contactViewHolder.WrittenStateLinearLayout != null)
            {
                contactViewHolder.WrittenStateLinearLayout.Visibility = ViewStates.Gone;
            }
           
            contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
            contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Gone;
        }

        /// <summary>
        ///Shows and sets the time of this contact's timezone or hides it
        /// from others.
        /// </summary>
        static void SetTimeZone(Activity contextActivity, Contact contact, ContactViewHolder contactViewHolder)
        {
            // Shown only when the sum of both offsets is below 50 in absolute value and the
            // offsets differ by more than 0.0001. For example, contact 2 and own 0 gives a sum of
            // 2 and a difference of 2, so the time is shown. Equal offsets such as 3 and 3 hide
            // it.
            if (System.Math.Abs(contact.TimeZone + UserUtils.GetMyTimeZone()) < 50 && System.Math.Abs(contact.TimeZone - UserUtils.GetMyTimeZone()) > 0.0001)
            {
                //Show
                contactViewHolder.ContactTimeZoneRelativeLayout.Visibility = ViewStates.Visible;
                contactViewHolder.ContactTimeZoneRelativeLayout2.Visibility = ViewStates.Visible;

                // AddHours accepts fractions, so an offset of 5.5 gives a time 5 h 30 min ahead of
                // UTC.
                DateTime dt = DateTime.UtcNow.AddHours(contact.TimeZone);

                contactViewHolder.ContactTimeZoneTextView.Text = HelperMethods.GetTimeString(contextActivity, dt);
                contactViewHolder.ContactTimeZoneTextView2.Text = HelperMethods.GetTimeString(contextActivity, dt);
            }
            else
            {
                //Hide
                contactViewHolder.ContactTimeZoneRelativeLayout.Visibility = ViewStates.Gone;
                contactViewHolder.ContactTimeZoneRelativeLayout2.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Restores the plain look after a busy, phone-off or no-connection bind of the same
        /// holder. It stops the in-call animation, undoes the 0.4 fade, and shows the icon layout
        /// that matches open or closed.
        /// </summary>
        void ShowContactInWelvaFenRegular(ContactViewHolder contactViewHolder, Activity activity, int openedPosition, int myPosition)
        {
            NameRegular(contactViewHolder, activity);

            // Only a running animation is stopped and removed from the tracking lists. After
            // StopAnimations has run, IsRunning is false and nothing here changes.
            if (contactViewHolder.AnimationDrawable != null && contactViewHolder.AnimationDrawable.IsRunning)
            {
                contactViewHolder.AnimationDrawable.Stop();
                runningAnimations.Remove(contactViewHolder.AnimationDrawable);
                contactViewHolder.InCallAnimationImageView.SetImageDrawable(null);
                contactViewHolder.InCallAnimationImageView.ClearAnimation();
                runningAnimationsHolders.Remove(contactViewHolder.InCallAnimationImageView);
            }

            if (contactViewHolder.ContactRowInCallRelativeLayout!=null)
            {
                contactViewHolder.ContactRowInCallRelativeLayout.Visibility = ViewStates.Gone;
            }
            contactViewHolder.ContactAutomaticIconsLinearLayout.Alpha = 1.0f;
            contactViewHolder.ContactAutomaticIconsLinearLayout2.Alpha = 1.0f;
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

            contactViewHolder.WrittenStateTextView.Alpha = 1.0f;
        }

        /// <summary>
        /// Phone-off look: a white name on a critical background, with an in-call strip. A contact
        /// marked not available gets the not-available drawables instead of the phone-off set.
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
                contactViewHolder.DisplayNameTextView.SetBackgroundResource( Resource.Drawable.critical_name_background_phone_off);
                contactViewHolder.inCallAnimationBackgroundView.SetBackgroundResource(Resource.Drawable.critical_name_background_phone_off);
                contactViewHolder.InCallAnimationImageView.SetImageResource(Resource.Drawable.critical_icon_is_shutdown);
                contactViewHolder.InCallAnimationCorner.SetImageResource(Resource.Drawable.critical_icon_corner_off);
            }

            contactViewHolder.InCallAnimationImageView.Visibility = ViewStates.Visible;
            contactViewHolder.inCallAnimationBackgroundView.Visibility = ViewStates.Visible;
            contactViewHolder.InCallAnimationCorner.Visibility = ViewStates.Visible;
            // Made Invisible rather than Gone, so it still takes up layout space.
            contactViewHolder.InCallAnimationCornerWrittenState.Visibility = ViewStates.Invisible; ;
            if (contactViewHolder.ContactRowInCallRelativeLayout != null)
            {
                contactViewHolder.ContactRowInCallRelativeLayout.Visibility = ViewStates.Visible;
            }

            // Sets the fade on the automatic icons. The lines after it then hide both icon layouts
            // whatever the helper chose, so on this path only the alpha it set remains.
            ShowAutomaticStatesOnlyWhenHubOpen(contactViewHolder, myPosition, openedPosition, isHubAlwaysOpen);

            contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
            contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Gone;
            contactViewHolder.WrittenStateTextView.Alpha = 0.4f;
        }

        /// <summary>
        /// Busy look. It mirrors the phone-off path but uses call drawables, and it runs the
        /// automatic-state helper first, so that helper's choice of visibility is kept here.
        /// </summary>
        void ShowContactBusy(MainActivity activity, Contact contact, ContactViewHolder contactViewHolder, int myPosition, int openedPosition, bool isHubAlwaysOpen)
        {
            ShowAutomaticStatesOnlyWhenHubOpen(contactViewHolder, myPosition, openedPosition, isHubAlwaysOpen);

            contactViewHolder.DisplayNameTextView.SetTextColor(Color.White);
            if (contact.IsNotAvailable)
            {
                ShowNotAvailable(contactViewHolder.inCallAnimationBackgroundView, contactViewHolder.InCallAnimationImageView, contactViewHolder.DisplayNameTextView, contactViewHolder.InCallAnimationCorner);
            }
            else
            {

                contactViewHolder.DisplayNameTextView.SetBackgroundResource(Resource.Drawable.critical_name_background);
                contactViewHolder.inCallAnimationBackgroundView.SetBackgroundResource(Resource.Drawable.critical_name_background);
                contactViewHolder.InCallAnimationCorner.SetImageResource(Resource.Drawable.critical_icon_corner_call);

                // The animation starts only while the list is not scrolling; during scrolling a
                // single static frame is shown instead. The cast throws if in_call_animation is
                // not a frame-animation drawable.
                if (activity.IsScrolling == false)
                {
                    contactViewHolder.InCallAnimationImageView.SetImageResource(Resource.Drawable.in_call_animation);
                    contactViewHolder.AnimationDrawable = (AnimationDrawable)contactViewHolder.InCallAnimationImageView.Drawable;
                    contactViewHolder.AnimationDrawable.Start();
                    // Recorded so StopAnimations, or a later regular bind of this holder, can stop
                    // it.
                    runningAnimations.Add(contactViewHolder.AnimationDrawable);
                    runningAnimationsHolders.Add(contactViewHolder.InCallAnimationImageView);
                }
                else
                {
                    contactViewHolder.InCallAnimationImageView.SetImageResource(Resource.Drawable.in_a_call0023);
                }
            }

            contactViewHolder.InCallAnimationImageView.Visibility = ViewStates.Visible;
            contactViewHolder.InCallAnimationCorner.Visibility = ViewStates.Visible;
            contactViewHolder.InCallAnimationCornerWrittenState.Visibility = ViewStates.Invisible; ;

            contactViewHolder.inCallAnimationBackgroundView.Visibility = ViewStates.Visible;

            if (contactViewHolder.ContactRowInCallRelativeLayout != null)
            {
                contactViewHolder.ContactRowInCallRelativeLayout.Visibility = ViewStates.Visible;
            }

            // Closed busy rows blank their inner icon containers. The opened row keeps the Visible
            // state set in BindRow.
            if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout != null)
            {
                if (myPosition != openedPosition)
                {
                    contactViewHolder.ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Invisible;
                }
            }
            if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout2 != null)
            {
                if (myPosition != openedPosition)
                {
                    contactViewHolder.ContactAutomaticIconsInternalLinearLayout2.Visibility = ViewStates.Invisible;
                }
            }
            contactViewHolder.WrittenStateTextView.Alpha = 0.4f;
        }

        /// <summary>
        /// On the opened row, when the hub is not always open, the icons are faded to 0.4 and the
        /// second layout is shown. In every other case both layouts are Gone. For example, when
        /// isHubAlreaysOpen is true, even the opened row hides both.
        /// </summary>
        static void ShowAutomaticStatesOnlyWhenHubOpen(ContactViewHolder contactViewHolder, int myPosition, int openedPosition, bool isHubAlreaysOpen)
        {
            if (myPosition == openedPosition && isHubAlreaysOpen == false)
            {
                contactViewHolder.ContactAutomaticIconsLinearLayout.Alpha = 0.4f;
                contactViewHolder.ContactAutomaticIconsLinearLayout2.Alpha = 0.4f;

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
        /// An offline contact keeps the regular name style. Its icon containers go Invisible, both
        /// no-connection labels appear, and the written state is faded.
        /// </summary>
        static void ShowContactNoConnection(ContactViewHolder contactViewHolder, Activity activity)
        {
            NameRegular(contactViewHolder, activity);

            if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout != null)
            {
                contactViewHolder.ContactAutomaticIconsInternalLinearLayout.Visibility = ViewStates.Invisible;
            }
            if (contactViewHolder.ContactAutomaticIconsInternalLinearLayout2 != null)
            {
                contactViewHolder.ContactAutomaticIconsInternalLinearLayout2.Visibility = ViewStates.Invisible;
            }
            contactViewHolder.ContactNoConnectionTextView.Visibility = ViewStates.Visible;
            contactViewHolder.ContactNoConnectionTextView2.Visibility = ViewStates.Visible;

            contactViewHolder.WrittenStateTextView.Alpha = 0.4f;
        }

        /// <summary>
        /// Each present container gets the row position as its Tag, so reading the Tag later gives
        /// the row currently bound.
        /// </summary>
        static void SetTags(ContactViewHolder contactViewHolder, int myPosition)
        {
            if (contactViewHolder.ContactNameAndAutomaticIconsLinearLayout != null)
            {
                contactViewHolder.ContactNameAndAutomaticIconsLinearLayout.Tag  = myPosition;
            }

            if (contactViewHolder.ContactRowSmallLinearLayout != null)
            {
                contactViewHolder.ContactRowSmallLinearLayout.Tag = myPosition;
            }

            if (contactViewHolder.ViewContainerLinearLayout != null)
            {
                contactViewHolder.ViewContainerLinearLayout.Tag = myPosition;
            }
        }

        /// <summary>
        /// The crunch mask shows only for a contact who is busy or has the phone off and is
        /// Crunched. For example, Busy and Crunched shows the crunch mask, while Busy and not
        /// crunched leaves it Gone.
        /// </summary>
        static void SetAvatarAndColorState(MainActivity activity, Contact contact, ContactViewHolder contactViewHolder, int myPosition)
        {
            if (contactViewHolder.ContactImageBackgroundImageView != null)
            {
                int drawableNoCrunch = ResourcesUtils.resolveAttribute(activity, Resource.Attribute.contact_row_small_avatar_mask_no_crunch);
                int drawableCrunch = ResourcesUtils.resolveAttribute(activity, Resource.Attribute.contact_row_small_avatar_mask_crunch);

                bool welvaFenCrunched = (contact.ConversationMode == ConversationMode.Busy || contact.ShutPhone == ShutDownMode.Off) && contact.CrunchedState == CrunchEnum.Crunched;
                contactViewHolder.ContactImageBackgroundImageView.Visibility = welvaFenCrunched? ViewStates.Visible: ViewStates.Gone;
                contactViewHolder.ContactImageBackgroundImageView.SetImageResource(welvaFenCrunched ? drawableCrunch : drawableNoCrunch);
            }

            contactViewHolder.ContactPhotoImageView.Tag = myPosition;
            contactViewHolder.ColorStateImageView.Tag = myPosition;
        }

        /// <summary>
        /// Resets the name to the theme's text color and removes any critical background left by
        /// the busy, phone-off or not-available paths.
        /// </summary>
        static void NameRegular(ContactViewHolder contactViewHolder, Activity activity)
        { 
            // resolveData gives the raw attribute value, which is then used as a color.
            var attr = ResourcesUtils.resolveData(activity,Resource.Attribute.contact_row_common_name_text_color);
            contactViewHolder.DisplayNameTextView.SetTextColor(new Color(attr));
            contactViewHolder.DisplayNameTextView.SetBackgroundResource(0);
        }

        /// <summary>
        /// When this device has no internet, both automatic-icon layouts are removed and the name
        /// uses the regular style.
        /// </summary>
        void ShowUserNoConnection(ContactViewHolder contactViewHolder, MainActivity activity)
        {
            NameRegular(contactViewHolder, activity);
            contactViewHolder.ContactAutomaticIconsLinearLayout.Visibility = ViewStates.Gone;
            contactViewHolder.ContactAutomaticIconsLinearLayout2.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Gives both the in-call strip and the name the not-available background and shows the
        /// white no-status icon.
        /// </summary>
        void ShowNotAvailable(View background, ImageView animationView,  TextView contactName, ImageView inCallAnimationCorner)
        {
            background.SetBackgroundResource(Resource.Drawable.critical_name_background_not_available);
            animationView.SetImageResource(Resource.Drawable.critical_icon_is_no_status_white);
            contactName.SetBackgroundResource(Resource.Drawable.critical_name_background_not_available);
        }

        /// <summary>
        /// Sets up the crunch, WhatsApp and email actions inside the opened hub. The crunch image
        /// changes only when the suggested action is Crunch and the contact is Crunched, or when
        /// the suggestion is something else. When the view already holds a frame animation, it is
        /// left alone so it keeps playing.
        /// </summary>
        void ShowHideHubDetails(Contact contact, ContactViewHolder contactViewHolder, int myPosition, int openedPosition, MainActivity mainActivity, bool userHasInternet)
        {
            if (myPosition != openedPosition)
            {
                return;
            }

            int attr = ResourcesUtils.resolveAttribute(mainActivity, Resource.Attribute.contact_row_operation_not_crunched); 
            int attrCrunched = ResourcesUtils.resolveAttribute(mainActivity, Resource.Attribute.contact_row_operation_crunched);

            ImageView iv = contactViewHolder.ActionCrunchRelativeLayout.FindViewById<ImageView>(Resource.Id.ivActionCrunch);
            if (contact.SuggestedAction == SuggestedActionsEnum.Crunch)
            {
                if (contact.CrunchedState == CrunchEnum.Crunched)
                {
                    var animDrawable = iv.Drawable as AnimationDrawable;
                    // empty sets default crunch animation
                    if (animDrawable == null)
                    {
                        iv.SetImageResource(attrCrunched);
                    }
                }
            }
            else
            {
                iv.SetImageResource(attr);
            }
 
            // Gone is the default, so contacts outside WelvaFen end with the crunch action hidden.
            // It becomes visible only with internet, a WelvaFen contact, and a busy or phone-off
            // state that is not the offline-with-regular-phone case.
            contactViewHolder.ActionCrunchRelativeLayout.Visibility = ViewStates.Gone;
            if (userHasInternet == false)
            {
                contactViewHolder.ActionCrunchRelativeLayout.Visibility = ViewStates.Gone;
            }
            else if (contact.IsInWelvaFen == true)
            {
                if (contact.InternetMode == InternetMode.NoConnection && contact.ShutPhone == ShutDownMode.Regular)
                {
                    contactViewHolder.ActionCrunchRelativeLayout.Visibility = ViewStates.Gone;
                }
                else if (contact.ConversationMode == ConversationMode.Busy)
                {
                    contactViewHolder.ActionCrunchRelativeLayout.Visibility = ViewStates.Visible;
                }
                else if (contact.ShutPhone == ShutDownMode.Off)
                {
                    contactViewHolder.ActionCrunchRelativeLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    contactViewHolder.ActionCrunchRelativeLayout.Visibility = ViewStates.Gone;
                }
            }

            // WhatsApp is offered whenever AndroidHelpers.HasWhatsapp reports it for this contact;
            // unlike the crunch action, it does not depend on internet.
            contactViewHolder.ActionWhatsappRelativeLayout.Visibility =  AndroidHelpers.HasWhatsapp(contact, mainActivity) ? ViewStates.Visible : ViewStates.Gone;
            // if user has email, check if contact has email to show icon
            if (userHasEmail && AndroidHelpers.HasEmail(contact, mainActivity))
            {
                contactViewHolder.ActionEmailRelativeLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                contactViewHolder.ActionEmailRelativeLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// This cleans up the animation.
        /// It should be called from the activity's onPause to prevent
        /// animation leaking.
        /// </summary>
        public virtual void StopAnimations()
        {
            // Stops every recorded animation, blanks its host view, then empties both lists. A
            // later regular bind of those holders will find nothing running.
            foreach (var animationDrawable in runningAnimations)
            {
                animationDrawable.Stop();
            }

            foreach (var imageView in runningAnimationsHolders)
            {
                imageView.SetImageDrawable(null);
                imageView.ClearAnimation();
            }

            runningAnimations.Clear();
            runningAnimationsHolders.Clear();
        }
    }
}
