/*
 * Holds references to the child views of one contact row, so that a recycled row can be bound
 * again without looking each view up. The class holds only auto-properties and no logic.
 * ContactsListAdapter.GetView gets an instance from GetContactViewHolder and passes it to the
 * shared row binder with the contact, its position and the opened position. It then reuses the
 * instance's DisplayNameTextView to highlight the current search text.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace WelvaFen
{
    /// <summary>
    /// Deriving from Java.Lang.Object lets an instance be handed to Android APIs that take a Java
    /// object, such as a view's tag, not only kept on the managed side. Each property starts out
    /// null until it is assigned, and nothing here checks that the views belong to the same
    /// inflated row.
    /// </summary>
    public class ContactViewHolder : Java.Lang.Object 
    {
        public TextView UpdateTimeTextView { get; set; }
        public TextView DisplayNameTextView { get; set; }
        public TextView TimesContactedTextView { get; set; }
        public LinearLayout WrittenStateLinearLayout { get; set; }
        public TextView WrittenStateTextView { get; set; }

        /// <summary>
        /// This is a drawable, not a view, so it is not a child of the row; the binder must attach
        /// it to one of the image views before it can show anything.
        /// </summary>
        public AnimationDrawable AnimationDrawable { get; set; }
        public LinearLayout ContactAutomaticIconsLinearLayout { get; set; }
        /// <summary>
        /// Members with and without the "2" suffix are separate references of the same type, so
        /// setting or hiding one never touches its twin.
        /// </summary>
        public LinearLayout ContactAutomaticIconsLinearLayout2 { get; set; }
        public LinearLayout ContactAutomaticIconsInternalLinearLayout { get; set; }
        public LinearLayout ContactAutomaticIconsInternalLinearLayout2 { get; set; }
        public ImageView ContactPhotoCrunchedByMeImageView { get; set; }
        public ImageView StarFavouriteImage { get; set; }
        
        public ImageView RecentCallsDataImageView { get; set; }
        public LinearLayout RecentCallsDataLinearLayout { get; set; }
        public ImageView MoreImageView { get; set; }
        public ImageView ColorStateImageView { get; set; }
        public ImageView AppleIcon { get; set; }
        public ImageView AppleIcon2 { get; set; }
        public ImageView ContactPhotoImageView { get; set; }
        public ImageView ContactImageBackgroundImageView { get; set; }
        public ImageView IconChargingOrBatteryLowImageView { get; set; }
        public ImageView IconChargingOrBatteryLowImageView2 { get; set; }
        public ImageView IconMuteOrVibrateImageView { get; set; }
        public ImageView IconMuteOrVibrateImageView2 { get; set; }
        public ImageView IconAirplaneOrNoConnectivityImageView { get; set; }
        public ImageView SuggestedActionImageView { get; set; }
        public LinearLayout SuggestedActionLayout { get; set; }
        public ImageView IconCallTypeImageView { get; set; }
        public TextView LastUpdateTimeTextView { get; set; }
        public TextView CallTimeTextView { get; set; }
        public TextView CallAmountTextView { get; set; }
        public LinearLayout ToolbarLinearLayout { get; set; }
        
        public View HighLightBottomSms { get; set; }
        public View HighLightBottomCall { get; set; }
        public View HighLightBottomWhatsapp { get; set; }
        public LinearLayout ContactRowSmallLinearLayout { get; set; }
        public RelativeLayout DisplayContactDetailsRelativeLayout { get; set; }
        public RelativeLayout ActionWhatsappRelativeLayout { get; set; }
        public RelativeLayout ActionEmailRelativeLayout { get; set; }
        public RelativeLayout ActionSmsRelativeLayout { get; set; }
        public RelativeLayout ActionCallRelativeLayout { get; set; }
        public RelativeLayout ActionCrunchRelativeLayout { get; set; }
        public RelativeLayout SendInviteRelativeLayout { get; set; }
        public TextView BtnInviteTextView { get; set; }

        public TextView ViewsNumberTextView { get; set; }
        public ImageView InCallAnimationImageView { get; set; }
        public ImageView InCallAnimationCorner { get; set; }
        public ImageView InCallAnimationCornerWrittenState { get; set; }

        /// <summary>
        /// Unlike its neighbours, this name starts with a lowercase letter, and code that reads or
        /// sets it must spell it exactly this way.
        /// </summary>
        public View inCallAnimationBackgroundView { get; set; }

        
        public LinearLayout ViewContainerLinearLayout { get; set; }
        public View ContactRowBottomSeparatorView { get; set; }
        public View ContactRowWithHubTopSeparatorView { get; set; }
        public View ContactRowWithHubBottomSeparatorView { get; set; }
        /// <summary>
        /// Despite "RelativeLayout" in both names, these two are typed LinearLayout, so only a
        /// LinearLayout can be assigned to them.
        /// </summary>
        public LinearLayout ContactTimeZoneRelativeLayout { get; set; }
        public LinearLayout ContactTimeZoneRelativeLayout2 { get; set; }
        public TextView ContactTimeZoneTextView { get; set; }
        public TextView ContactTimeZoneTextView2 { get; set; }
        public TextView ContactNoConnectionTextView { get; set; }
        public TextView ContactNoConnectionTextView2 { get; set; }
        public TextView ContactFirstLetterTextView { get; set; }

        public LinearLayout ContactHubLinearLayout { get; set; }

        public LinearLayout ContactNameAndAutomaticIconsLinearLayout { get; set; }
        public RelativeLayout ContactRowInCallRelativeLayout { get; set; }
        public LinearLayout ContactRowBigLinearLayout { get; set; }
    }
}
