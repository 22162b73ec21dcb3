/*
 * Static helpers that turn a contact's state (crunch flag, ringer mode, battery and charging,
 * manual availability, recent-call type and photo) into icons, visibility, text and colours on
 * Android ImageView and TextView widgets. Many of them get a resource id by resolving a theme
 * attribute through ResourcesUtils.resolveAttribute, so the picture follows the active theme,
 * while a few use fixed drawable ids. The popup variants also write a caption into a TextView, and
 * its visibility follows the image in each branch. Many setters return early and touch nothing
 * when the context or the target view is null. The only state kept between calls is the avatar
 * bitmap cache reached through ContactsAvatarsLastRecentlyUserHolder.GetInstance().
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using WelvaFen.Helpers;
using WelvaFen.UI;
using SharedCommuncationObjects;
using System;

namespace WelvaFen
{
    /// <summary>
    /// Has no fields. Each method writes straight into the views it is given, so a recycled row
    /// view keeps whatever an earlier call left in any property that the current branch does not
    /// set.
    /// </summary>
    public static class Icons
    {
        /// <summary>
        /// Chooses between the crunched and not-crunched theme icons for a contact row. Any
        /// CrunchedState other than Crunched gets the not-crunched icon.
        /// </summary>
        public static void SetCrunchIcon(Context context, Contact contact, ImageView imageView)
        {
            if (context == null)
            {
                return;
            }
            if (imageView == null)
            {
                return;
            }

            int imgSrc;
            if (contact.CrunchedState == CrunchEnum.Crunched)
                imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_operation_crunched);
            else
                imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_operation_not_crunched);

            imageView.SetImageResource(imgSrc);
            // The resolved drawable may be a frame animation. An AnimationDrawable does not play
            // until Start is called, so without this step only its first frame would show.
            AnimationDrawable ad = imageView.Drawable as AnimationDrawable;
            if (ad != null)
                ad.Start();
        }

        /// <summary>
        /// Popup version of the crunch icon. It takes the state directly instead of a contact and
        /// uses the popup theme attributes, and it starts no animation.
        /// </summary>
        public static void SetCrunchIcon_Popup(Context context, CrunchEnum isCrunched, ImageView imageView)
        {
            if (context == null)
            {
                return;
            }
            if (imageView == null)
            {
                return;
            }
            int imgSrc;
            if (isCrunched  == CrunchEnum.Crunched)
                imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.popup_crunched);
            else
                imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.popup_crunch);
            imageView.SetImageResource(imgSrc);
        }

        /// <summary>
        /// Mute and Vibrate make the view visible and show the matching theme icon. NoState only
        /// hides the view. Any other value hides it and also clears the image.
        /// </summary>
        public static void SetContactMuteOrVibrate(Context context, PhoneRingerMode phoneRingerMode, ImageView imageView)
        {
            if (context == null)
            {
                return;
            }
            if (imageView == null)
            {
                return;
            }
            int imgSrc;
            switch (phoneRingerMode)
            {
                case PhoneRingerMode.Mute:
                    imageView.Visibility = Android.Views.ViewStates.Visible;
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_device_silent);
                    imageView.SetImageResource(imgSrc);
                    break;
                case PhoneRingerMode.Vibrate:
                    imageView.Visibility = Android.Views.ViewStates.Visible;
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_device_vibration);
                    imageView.SetImageResource(imgSrc);
                    break;
                // NoState keeps the last image in the view and only sets it to Gone, so showing
                // the view again without setting a new image brings back the old icon.
                case PhoneRingerMode.NoState:
                    imageView.Visibility = Android.Views.ViewStates.Gone;
                    break;
                default:
                    imageView.Visibility = Android.Views.ViewStates.Gone;
                    // Resource id 0 leaves the ImageView with no drawable, so a stale icon does
                    // not come back when the view is reused.
                    imageView.SetImageResource(0);
                    break;
            }
        }

        /// <summary>
        /// Same ringer-mode mapping as SetContactMuteOrVibrate, plus a caption. The text view is
        /// shown or hidden together with the icon, and its text comes from string resources. Only
        /// in the Mute and Vibrate branches is the caption rewritten.
        /// </summary>
        public static void PopupSetContactMuteOrVibrate(Context context, PhoneRingerMode phoneRingerMode, ImageView imageView, TextView textView)
        {
            if (context == null)
            {
                return;
            }
            if (imageView == null )
            {
                return;
            }
            int imgSrc;
            switch (phoneRingerMode)
            {
                case PhoneRingerMode.Mute:
                    imageView.Visibility = Android.Views.ViewStates.Visible;
                    textView.Visibility = Android.Views.ViewStates.Visible;
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_device_silent);
                    imageView.SetImageResource(imgSrc);
                    textView.Text = context.Resources.GetString(Resource.String.popup_icon_mute_title);
                    break;
                case PhoneRingerMode.Vibrate:
                    imageView.Visibility = Android.Views.ViewStates.Visible;
                    textView.Visibility = Android.Views.ViewStates.Visible;
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_device_vibration);
                    imageView.SetImageResource(imgSrc);
                    textView.Text = context.Resources.GetString(Resource.String.popup_icon_vibrate_title);
                    break;
                case PhoneRingerMode.NoState:
                    imageView.Visibility = Android.Views.ViewStates.Gone;
                    textView.Visibility = Android.Views.ViewStates.Gone;
                    break;
                default:
                    imageView.Visibility = Android.Views.ViewStates.Gone;
                    textView.Visibility = Android.Views.ViewStates.Gone;
                    imageView.SetImageResource(0);
                    break;
            }
        }

        /// <summary>
        /// BatteryMode.None shows the charging icon only while the contact is charging, and
        /// otherwise hides the view. LowBattery always shows the view. Any other mode hides the
        /// view and clears it. Example: LowBattery with a ChargingMode other than Charging ends
        /// with the battery_low icon.
        /// </summary>
        public static void SetContactBatteryState(Context context, BatteryMode batteryMode, ChargingMode chargingMode, ImageView imageView)
        {
            if (context == null)
            {
                return;
            }
            if (imageView == null)
            {
                return;
            }
            int imgSrc;
            switch (batteryMode)
            {
                case BatteryMode.None:
                    if (chargingMode == ChargingMode.Charging)
                    {
                        imageView.Visibility = Android.Views.ViewStates.Visible;
                        imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_battery_charging);
                        imageView.SetImageResource(imgSrc);
                    }
                    else
                    {
                        imageView.Visibility = Android.Views.ViewStates.Gone;
                    }
                    break;
                case BatteryMode.LowBattery:
                    imageView.Visibility = Android.Views.ViewStates.Visible;
                    // While charging, the charging icon takes priority over the low-battery icon.
                    if (chargingMode == ChargingMode.Charging)
                    {
                        imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_battery_charging);
                        imageView.SetImageResource(imgSrc);
                    }
                    else
                    {
                        imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_battery_low);
                        imageView.SetImageResource(imgSrc);
                    }
                    break;
                // Modes other than None and LowBattery hide the view and drop its image with id 0.
                default:
                    imageView.Visibility = Android.Views.ViewStates.Gone;
                    imageView.SetImageResource(0);
                    break;
            }
        }

        /// <summary>
        /// Popup version of SetContactBatteryState. Each visible branch also sets a caption: the
        /// charging title whenever the charging icon shows, and the battery title for a low battery
        /// that is not charging.
        /// </summary>
        public static void PopupSetContactBatteryState(Context context, BatteryMode batteryMode, ChargingMode chargingMode, ImageView imageView, TextView textView)
        {
            if (context == null)
            {
                return;
            }
            if (imageView == null)
            {
                return;
            }
            int imgSrc;
            switch (batteryMode)
            {
                case BatteryMode.None:
                    if (chargingMode == ChargingMode.Charging)
                    {
                        imageView.Visibility = Android.Views.ViewStates.Visible;
                        textView.Visibility = Android.Views.ViewStates.Visible;
                        imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_battery_charging);
                        imageView.SetImageResource(imgSrc);
                        textView.Text = context.Resources.GetString(Resource.String.popup_icon_chrging_title);
                    }
                    else
                    {
                        imageView.Visibility = Android.Views.ViewStates.Gone;
                        textView.Visibility = Android.Views.ViewStates.Gone;
                    }
                    break;
                case BatteryMode.LowBattery:
                    imageView.Visibility = Android.Views.ViewStates.Visible;
                    textView.Visibility = Android.Views.ViewStates.Visible;
                    if (chargingMode == ChargingMode.Charging)
                    {
                        imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_battery_charging);
                        imageView.SetImageResource(imgSrc);
                        textView.Text = context.Resources.GetString(Resource.String.popup_icon_chrging_title);
                    }
                    else
                    {
                        imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_battery_low);
                        imageView.SetImageResource(imgSrc);
                        textView.Text = context.Resources.GetString(Resource.String.popup_icon_battery_title);
                    }
                    break;
                default:
                    imageView.Visibility = Android.Views.ViewStates.Gone;
                    textView.Visibility = Android.Views.ViewStates.Gone;
                    imageView.SetImageResource(0);
                    break;
            }
        }

        /// <summary>
        /// A contact whose IsInWelvaFen is false gets the view hidden and returns before its
        /// battery state is read. For any other contact the contact's ChargingMode goes to the
        /// overload below.
        /// </summary>
        public static void GetChargingOrBatteryLowIcon(BatteryMode BatteryMode, Contact contact, ImageView iv)
        {
            if (!contact.IsInWelvaFen)//contact is not in welvafen
            {
                iv.Visibility = Android.Views.ViewStates.Gone;
                return;
            }
            GetChargingOrBatteryLowIcon(BatteryMode, contact.ChargingMode, iv);

        }
        /// <summary>
        /// Uses fixed drawable ids instead of theme attributes, so it needs no context and its
        /// icons do not follow the theme. Battery modes other than None and LowBattery match no
        /// case and leave both the visibility and the image as they were.
        /// </summary>
        public static void GetChargingOrBatteryLowIcon(BatteryMode BatteryMode, ChargingMode chargingMode, ImageView iv)
        {
            switch (BatteryMode)
            {
                case BatteryMode.None:
                    if (chargingMode == ChargingMode.Charging)
                    {
                        iv.Visibility = Android.Views.ViewStates.Visible;
                        iv.SetImageResource(Resource.Drawable.icon_battery_charging);
                    }
                    else
                    {
                        iv.Visibility = Android.Views.ViewStates.Gone;
                    }
                    break;
                case BatteryMode.LowBattery:
                    iv.Visibility = Android.Views.ViewStates.Visible;
                    if (chargingMode == ChargingMode.Charging)
                        iv.SetImageResource(Resource.Drawable.icon_battery_charging);
                    else
                        iv.SetImageResource(Resource.Drawable.icon_battery_low);
                    break;
            }
        }

        /// <summary>
        /// Maps a suggested action to a row icon. Call, SMS and Whatsapp get their "not suggested"
        /// icons, and Uncrunch gets the not-crunched icon. Crunch shows the crunched icon only when
        /// the contact is already crunched.
        /// </summary>
        public static void SetSuggestedActionIcon(Context context, SuggestedActionsEnum suggested, ImageView imageView, Contact contact)
        {
            if (context == null)
            {
                return;
            }
            if (imageView == null)
            {
                return;
            }
            // This starting value of 0 is passed to SetImageResource whenever no branch assigns an
            // id. That happens for Crunch on a contact that is not crunched and for any action
            // value not listed, and it leaves the view with no image.
            int imgSrc = 0;
            switch (suggested)
            {
                case SuggestedActionsEnum.Crunch:
                    if (contact.CrunchedState == CrunchEnum.Crunched)
                    {
                        imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_operation_crunched);
                    }
                    break;
                case SuggestedActionsEnum.Call:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_operation_call_not_suggested);
                    break;
                case SuggestedActionsEnum.Uncrunch:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_operation_not_crunched);
                    break;
                case SuggestedActionsEnum.SMS:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_operation_sms_not_suggested);
                    break;
                case SuggestedActionsEnum.Whatsapp:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_operation_whatsapp_not_suggested);
                    break;
            }
            imageView.SetImageResource(imgSrc);
            // As in SetCrunchIcon, an animated icon has to be started by hand or it stays on its
            // first frame.
            AnimationDrawable ad = imageView.Drawable as AnimationDrawable;
            if (ad != null)
                ad.Start();
        }

        /// <summary>
        /// The popup availability dot uses fixed drawables. Off hides the image. The three coloured
        /// states set the image before making it visible, so the old picture never flashes. Values
        /// without a case leave the view untouched.
        /// </summary>
        public static void GetAvailabilityImage_Popup(ManualAvailabilityStateEnum availability, ImageView image)
        {
            switch (availability)
            {
                case ManualAvailabilityStateEnum.Off:
                    image.Visibility = Android.Views.ViewStates.Gone;
                    break;
                case ManualAvailabilityStateEnum.Available:
                    image.SetImageResource(Resource.Drawable.popup_green);
                    image.Visibility = Android.Views.ViewStates.Visible;
                    break;
                case ManualAvailabilityStateEnum.Busy:
                    image.SetImageResource(Resource.Drawable.popup_orange);
                    image.Visibility = Android.Views.ViewStates.Visible;
                    break;
                case ManualAvailabilityStateEnum.DoNotDisturb:
                    image.SetImageResource(Resource.Drawable.popup_red);
                    image.Visibility = Android.Views.ViewStates.Visible;
                    break;
            }
        }

        /// <summary>
        /// A non-WelvaFen contact gets its image cleared with id 0, but the visibility is left
        /// unchanged. For users, Available, Busy and DoNotDisturb map to the green, orange and red
        /// theme icons. Any other availability, such as Off, keeps imgSrc at 0 and so also clears
        /// the image.
        /// </summary>
        public static void SetAvailabilityImage(Context context, bool isWelvaFenUser, ManualAvailabilityStateEnum availability, ImageView imageView)
        {
            if (context == null)
            {
                return;
            }
            if (imageView == null)
            {
                return;
            }
            if (!isWelvaFenUser)//contact is not in welvafen
            {
                imageView.SetImageResource(0);
                return;
            }

            int imgSrc = 0;
            switch (availability)
            {
                case ManualAvailabilityStateEnum.Available:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.user_state_green);
                    break;
                case ManualAvailabilityStateEnum.Busy:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.user_state_orange);
                    break;
                case ManualAvailabilityStateEnum.DoNotDisturb:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.user_state_red);
                    break;
            }
            imageView.SetImageResource(imgSrc);
        }

        /// <summary>
        /// Same rules as SetAvailabilityImage, using the action-bar sized theme attributes.
        /// </summary>
        public static void SetAvailabilityImage_ActionBar(Context context, bool isWelvaFenUser, ManualAvailabilityStateEnum availability, ImageView imageView)
        {
            if (context == null)
            {
                return;
            }
            if (imageView == null)
            {
                return;
            }
            if (!isWelvaFenUser)//contact is not in welvafen
            {
                imageView.SetImageResource(0);
                return;
            }

            int imgSrc = 0;
            switch (availability)
            {
                case ManualAvailabilityStateEnum.Available:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.user_state_green_action_bar);
                    break;
                case ManualAvailabilityStateEnum.Busy:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.user_state_orange_action_bar);
                    break;
                case ManualAvailabilityStateEnum.DoNotDisturb:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.user_state_red_action_bar);
                    break;
            }
            imageView.SetImageResource(imgSrc);
        }

        /// <summary>
        /// Returns a resource id instead of setting a view, and 0 means "no icon". When
        /// showColorState is false, a shut-down or talking contact returns 0 first. Then
        /// userHasInternet false returns 0. Only after both checks does the availability pick a
        /// colour.
        /// </summary>
        public static int GetAvailabilityImageContactDetails(Context context, Contact contact, bool showColorState = true, bool userHasInternet = true)
        {
            int imgSrc = 0;
            //should not get in when we show contact state 
            if (!showColorState)
            {
                if (contact.ShutPhone == SharedCommuncationObjects.ShutDownMode.ShutDown || contact.ConversationMode == SharedCommuncationObjects.ConversationMode.Talking)
                {
                    return imgSrc;
                }
            }

            //contact should get in only when he has internet
            if (!userHasInternet)
            {
                return imgSrc;
            }

            // Example: with the default arguments, Busy with the contact's InternetMode at
            // NoWifiNo3G resolves user_state_orange_fade. The same contact with internet, the
            // phone on and not talking resolves user_state_orange. Off, or any value without a
            // case, returns 0.
            switch (contact.Availability)
            {
                case ManualAvailabilityStateEnum.Available:
                    // The faded variant is chosen when the contact has no Wi-Fi or mobile data,
                    // has a shut-down phone or is talking. The same three-part test is repeated in
                    // each colour branch.
                    imgSrc = (contact.InternetMode == SharedCommuncationObjects.InternetMode.NoWifiNo3G ||
                        contact.ShutPhone == SharedCommuncationObjects.ShutDownMode.ShutDown ||
                        contact.ConversationMode == SharedCommuncationObjects.ConversationMode.Talking) ?
                    ResourcesUtils.resolveAttribute(context, Resource.Attribute.user_state_green_fade) : ResourcesUtils.resolveAttribute(context, Resource.Attribute.user_state_green);
                    break;
                case ManualAvailabilityStateEnum.Busy:
                    imgSrc = (contact.InternetMode == SharedCommuncationObjects.InternetMode.NoWifiNo3G ||
                        contact.ShutPhone == SharedCommuncationObjects.ShutDownMode.ShutDown ||
                        contact.ConversationMode == SharedCommuncationObjects.ConversationMode.Talking) ?
                    ResourcesUtils.resolveAttribute(context, Resource.Attribute.user_state_orange_fade) : ResourcesUtils.resolveAttribute(context, Resource.Attribute.user_state_orange);
                    break;
                case ManualAvailabilityStateEnum.DoNotDisturb:
                    imgSrc = (contact.InternetMode == SharedCommuncationObjects.InternetMode.NoWifiNo3G ||
                        contact.ShutPhone == SharedCommuncationObjects.ShutDownMode.ShutDown ||
                        contact.ConversationMode == SharedCommuncationObjects.ConversationMode.Talking) ?
                    ResourcesUtils.resolveAttribute(context, Resource.Attribute.user_state_red_fade) : ResourcesUtils.resolveAttribute(context, Resource.Attribute.user_state_red);
                    break;
            }
            return imgSrc;
        }

        /// <summary>
        /// Contacts who are not in WelvaFen always get full opacity, 255, so their rows are never
        /// dimmed. Members go on to the overload below.
        /// </summary>
        internal static int GetAlphaForContactColorState(Contact contact)
        {
            if (!contact.IsInWelvaFen)
            {
                return 255;
            }
            return GetAlphaForContactColorState(contact.ShutPhone, contact.ConversationMode);
        }

        internal static int GetAlphaForContactColorState(ShutDownMode shutPhone, ConversationMode conversationMode)
        {
            // The alpha is on the 0 to 255 scale. A shut-down phone or an ongoing conversation
            // returns 100, which is about 39 percent opacity. Every other combination returns 255,
            // fully opaque.
            return (shutPhone == ShutDownMode.ShutDown || conversationMode == ConversationMode.Talking) ? 100 : 255;
        }

        /// <summary>
        /// Styles the badge that shows a call count. A null call type, "1" and "2" share the normal
        /// background with white text. Every other string, including "3", gets the white-background
        /// variant with red text.
        /// </summary>
        public static void SetCallAmountIconBackgroundAndTextColor(Context context, string callType, TextView textView)
        {
            if (context == null)
            {
                return;
            }
            if (textView == null)
            {
                return;
            }
            int imgSrc;
            // This initial value is overwritten by every branch of the switch below.
            int color = (int)Color.White;

            switch (callType)
            {
                case null:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_small_recent_calls_data_call_amount_text_background);
                    color = (int)Color.White;
                    break;
                case "1":// incoming
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_small_recent_calls_data_call_amount_text_background);
                    color = (int)Color.White;
                    break;
                case "2":// outgoing
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_small_recent_calls_data_call_amount_text_background);
                    color = (int)Color.White;
                    break;
                default:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_small_recent_calls_data_call_amount_text_background_white);
                    color = (int)Color.Red;
                    break;
            }
            // The packed ARGB int is turned back into a Color, because SetTextColor here takes a
            // Color.
            textView.SetTextColor(new Color(color));
            textView.SetBackgroundResource(imgSrc);
        }

        /// <summary>
        /// Chooses the recent-call icon from a string code. Besides the three numeric codes, it
        /// matches the exact, case-sensitive strings "incomingCrunch" and "outGoingCrunch". Any
        /// other value, null included, matches no case and gets the rejected-call icon.
        /// </summary>
        public static void SetCallTypeIcon(Context context, string callType, ImageView imageView)
        {
            if (context == null)
            {
                return;
            }
            if (imageView == null)
            {
                return;
            }
            int imgSrc=0;
            switch (callType)
            {
                case "1":// incoming
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_recent_call_incoming);
                    break;
                case "2":// outgoing
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_recent_call_outgoing);
                    break;
                case "3":// missed
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_recent_call_missed);
                    break;
                case "incomingCrunch":
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_recent_call_received_crunch);
                    break;
                case "outGoingCrunch":
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_recent_call_sent_crunch);
                    break;
                default:
                    imgSrc = ResourcesUtils.resolveAttribute(context, Resource.Attribute.contact_row_recent_call_rejected);
                    break;
            }
            imageView.SetImageResource(imgSrc);
        }

        /// <summary>
        /// Passes an empty colour string, so the default avatar uses the colour derived from the
        /// contact's number or name.
        /// </summary>
        public static void SetContactAvatar(Context context, ImageView imageView, TextView textView, Contact contact, bool getDefault = false)
        {
            SetContactAvatar(context, imageView, textView, contact, "", getDefault);
        }

        /// <summary>
        /// Shows the contact's photo when PhotoId is non-zero and one can be obtained. Otherwise it
        /// falls back to SetDefaultBitmap's coloured initial. When getDefault is true, only photos
        /// already in the memory cache are used, and nothing is read from the content provider.
        /// </summary>
        public static void SetContactAvatar(Context context, ImageView imageView, TextView textView, Contact contact, string defaultColorString, bool getDefault = false)
        {
            if (contact.PhotoId != 0)
            {
                // Builds the contact's photo URI from the Contacts content URI, the contact's Id
                // and the photo sub-directory. Its string form then serves as the key into the
                // bitmap cache.
                Android.Net.Uri uri_user = Android.Content.ContentUris.WithAppendedId(Android.Provider.ContactsContract.Contacts.ContentUri, contact.Id);
                Android.Net.Uri displayPhotoUri = Android.Net.Uri.WithAppendedPath(uri_user, Android.Provider.ContactsContract.Contacts.Photo.ContentDirectory);
                string imageId = displayPhotoUri.ToString();
                // The memory cache is checked first, so repeated binds of the same contact skip
                // reloading the photo.
                Bitmap bitmap = ContactsAvatarsLastRecentlyUserHolder.GetInstance().GetBitmapFromMemoryCache(imageId);
                if (bitmap == null)
                {
                    // On a cache miss, getDefault true goes straight to the default avatar without
                    // reading from the content provider.
                    if (!getDefault)
                    {
                        try
                        {
                            // Any exception while reading the photo is swallowed. The bitmap then
                            // stays null and the default avatar is shown.
                            bitmap = Android.Provider.MediaStore.Images.Media.GetBitmap(context.ContentResolver, displayPhotoUri);
                        }
                        catch (Exception)
                        {

                        }
                        if (bitmap != null)
                        {
                            // A loaded bitmap is cached under the URI string so later calls find
                            // it in memory.
                            ContactsAvatarsLastRecentlyUserHolder.GetInstance().AddBitmapToMemoryCache(imageId, bitmap);
                        }
                        else
                        {
                            SetDefaultBitmap(imageView, textView, contact, defaultColorString);
                            return;
                        }
                    }
                    else
                    {
                        SetDefaultBitmap(imageView, textView, contact, defaultColorString);
                        return;
                    }
                }
                // A transparent background, and border on CircleImageView, removes any colour a
                // previous default avatar left on this view. Hiding the text view removes the
                // initial letter that would otherwise sit over the photo.
                Color imageBorderColor = Color.Transparent;
                imageView.SetBackgroundColor(imageBorderColor);
                if ((imageView) is CircleImageView)
                {
                    ((CircleImageView)imageView).SetBorderColor((int)imageBorderColor);
                }
                if (textView != null)
                {
                    textView.Visibility = Android.Views.ViewStates.Gone;
                }
                imageView.SetImageBitmap(bitmap);
            }
            else
            {
                // A PhotoId of 0 means the contact has no photo, so the default avatar is drawn
                // directly.
                SetDefaultBitmap(imageView, textView, contact, defaultColorString);
            }
        }

        /// <summary>
        /// Draws the fallback avatar: a coloured circle or background with the contact's initial in
        /// the text view.
        /// </summary>
        private static void SetDefaultBitmap(ImageView imageView, TextView textView, Contact contact, string defaultColorString)
        {
            // The colour key is the normalized phone number when present, and the display name
            // otherwise.
            string color = ImageColors.GetNameColor(!string.IsNullOrEmpty(contact.NormalizedPhoneNum) ? contact.NormalizedPhoneNum : contact.DisplayName);
            Color imageColor = Color.ParseColor(color);
            // A non-empty defaultColorString replaces the derived colour, and it must be a string
            // that Color.ParseColor accepts.
            if (!string.IsNullOrEmpty(defaultColorString))
            {
                imageColor = Color.ParseColor(defaultColorString);
            }

            // A CircleImageView takes the colour on its border. Any other ImageView gets it as its
            // background colour.
            if ((imageView) is CircleImageView)
            {
                ((CircleImageView)imageView).SetBorderColor((int)imageColor);
            }
            else
            {
                imageView.SetBackgroundColor(imageColor);
            }
            // Clearing the resource, the drawable and the URI removes any photo this view showed
            // before, so the coloured fallback is not hidden behind it.
            imageView.SetImageResource(0);
            imageView.SetImageDrawable(null);
            imageView.SetImageURI(null);
            if (textView != null)
            {
                textView.Visibility = Android.Views.ViewStates.Visible;
                string text = "";
                if (!string.IsNullOrEmpty(contact.DisplayName))
                {
                    // Only the first character is used, upper-cased. For example, "anna" becomes
                    // "A". A null or empty display name leaves the text empty.
                    text = contact.DisplayName.Substring(0, 1).ToUpper();
                }
                textView.Text = text;
            }
        }
    }
}
