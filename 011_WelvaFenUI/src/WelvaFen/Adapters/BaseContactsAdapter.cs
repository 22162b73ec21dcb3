/*
 * Provides the shared base for list adapters that draw contact rows with an expandable action hub.
 * Subclasses supply GetContactByPosition, and the base inflates each row, caches its views in a
 * ContactViewHolder and attaches click handlers once per inflated row. A handler reads the row
 * position from a view Tag, looks up the contact and, where a phone number is needed but no
 * normalized one is stored, passes the contact to AndroidContacts first. It then hands off to
 * MoreActions, InviteHandler, ContactDetailsManager or CrunchHelper. m_OpenedPosition records the
 * single expanded hub, and NotifyDataSetChanged redraws the list after each state change.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;

using Java.Lang;

using WelvaFen.Helpers.Lollipop;
using WelvaFen.Analytics;
using WelvaFen.Logics.Contacts;

namespace WelvaFen
{
  internal abstract class BaseContactsAdapter : BaseAdapter
  {
    #region members

    /// <summary>
    /// Used only to inflate the row layout when no recycled view is available.
    /// </summary>
    protected LayoutInflater m_LayoutInflater;
    protected MainActivity m_MainActivity;    
    protected CrunchHelper m_CrunchHelper;
    /// <summary>
    /// Analytics window reported for suggested actions and given to CrunchHelper; hub open and
    /// close events use the fragment's own name instead.
    /// </summary>
    protected AnalyticsWindowType m_MainAnalyticsFragment;

    /// <summary>
    /// May be null; hub analytics and scrolling are skipped when it is.
    /// </summary>
    protected WelvaFen.Fragments.BaseFragment m_Fragment;
    /// <summary>
    /// Position of the one row whose hub is expanded, or -1 when none is; opening another row
    /// replaces the value, so at most one hub is open.
    /// </summary>
    protected int m_OpenedPosition = -1;

    #endregion

    #region methods

    /// <summary>
    /// ShowContactDetails and the suggested-action handler skip their work when this returns null;
    /// the other handlers use the result directly.
    /// </summary>
    public abstract Contact GetContactByPosition(int position);

    public BaseContactsAdapter(MainActivity mainActivity, LayoutInflater layoutInflater, AnalyticsWindowType mainAnalyticsFragment, WelvaFen.Fragments.BaseFragment fragment)
    {
      this.m_MainActivity = mainActivity;
      this.m_LayoutInflater = layoutInflater;
      this.m_MainAnalyticsFragment = mainAnalyticsFragment;

      this.m_Fragment = fragment;

      // The adapter's NotifyDataSetChanged and GetContact are passed as delegates, which gives the
      // helper a way to redraw the list and to map a clicked view to its contact.
      this.m_CrunchHelper = new CrunchHelper(mainActivity, mainAnalyticsFragment, this.NotifyDataSetChanged, this.GetContact);
    }

    /// <summary>
    /// Maps a clicked hub button to its contact through the position stored in the Tag of the
    /// button's parent. The parent is tried first as a RelativeLayout, and if that cast throws it
    /// is read as a LinearLayout. If both casts fail, the second exception reaches the caller.
    /// </summary>
    protected Contact GetContact(object sender)
    {
      int position = -1;

      try
      {
        // An invalid cast here, including a null Tag unboxed to int, is caught and triggers the
        // LinearLayout attempt.
        position = (int)((RelativeLayout)((RelativeLayout)sender).Parent).Tag;
      }
      catch
      {
        position = (int)((LinearLayout)((RelativeLayout)sender).Parent).Tag;
      }


      Contact contact = this.GetContactByPosition(position);

      return contact;
    }

    /// <summary>
    /// The id is just the position, so it identifies a row only until the data changes.
    /// </summary>
    public override long GetItemId(int position)
    {
      return position;
    }

    /// <summary>
    /// Unlike GetContact, this reads the position from the clicked view's own Tag rather than its
    /// parent's.
    /// </summary>
    protected void ShowContactDetails(object sender, EventArgs e)
    {
      int position = (int)(((View)sender).Tag);
      Contact contact = this.GetContactByPosition(position);

      if (contact != null)
      {
        // The search keyboard is hidden before the details view opens.
        this.m_MainActivity.HideSearchKeyboard();
        ContactDetailsManager.ShowContactDetails(contact, this.m_MainActivity, this);
      }
    }

    /// <summary>
    /// Virtual so subclasses can replace the invite behaviour; the base always reports the hub
    /// invite analytics window.
    /// </summary>
    protected virtual async void sendInviteRelativeLayout_Click(object sender, EventArgs e)
    {        
      Contact contact = this.GetContact(sender);
      await InviteHandler.InviteThroughSms(contact, this.m_MainActivity, WelvaFen.Analytics.AnalyticsWindowType.ContactsInviteDialogInHub);
    }

    /// <summary>
    /// E-mail needs no phone number, so unlike the other actions this skips the lookup.
    /// </summary>
    protected void actionEmail_Click(object sender, EventArgs e)
    {
      Contact contact = this.GetContact(sender);

      MoreActions.ActionDefaultEmail(contact, this.m_MainActivity, AnalyticsWindowType.ContactsAllContacts);
    }

    protected void actionWhatsapp_Click(object sender, EventArgs e)
    {
      Contact contact = this.GetContact(sender);

      // When no normalized number is stored, the contact is passed to the lookup before WhatsApp
      // is launched with it.
      if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
      {
        AndroidContacts.GetContactsPhoneNumberByLookupKey(this.m_MainActivity, contact);
      }

      MoreActions.ActionWhatsapp(contact, this.m_MainActivity, AnalyticsWindowType.ContactsAllContacts);
    }

    protected void actionSms_Click(object sender, EventArgs e)
    {
      Contact contact = this.GetContact(sender);

      // Same lookup as the other phone actions; the SMS action is then given contact.PhoneNumber
      // rather than the whole contact.
      if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
      {
        AndroidContacts.GetContactsPhoneNumberByLookupKey(this.m_MainActivity, contact);
      }

      MoreActions.ActionSms(contact.PhoneNumber, this.m_MainActivity, AnalyticsWindowType.ContactsAllContacts, "");
    }

    protected void actionCall_Click(object sender, EventArgs e)
    {
      Contact contact = this.GetContact(sender);

      // The lookup runs before the call action reads contact.PhoneNumber.
      if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
      {
        AndroidContacts.GetContactsPhoneNumberByLookupKey(this.m_MainActivity, contact);
      }

      MoreActions.ActionCall(contact.PhoneNumber, this.m_MainActivity, AnalyticsWindowType.ContactsAllContacts);
    }
    
    /// <summary>
    /// Toggles the crunch state before the helper runs, so the row redraws at once. Example:
    /// NOT_CRUNCHED becomes IS_CRUNCHED, the list redraws, ExecuteCrunchNew is awaited, and the
    /// list redraws again to show whatever state the contact then holds. A state other than those
    /// two is left as it is but is still passed to the helper. CrunchAllInstancesOfThisContact is
    /// not called on this path.
    /// </summary>
    protected async void ActionCrunchRelativeLayout_Click(object sender, EventArgs e)
    {            
      Contact contact = this.GetContact(sender);

      if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
      {
        AndroidContacts.GetContactsPhoneNumberByLookupKey(this.m_MainActivity, contact);
      }

      if (contact.CrunchedState == CrunchEnum.NOT_CRUNCHED)
      {
        contact.CrunchedState = CrunchEnum.IS_CRUNCHED;
      }
      else if (contact.CrunchedState == CrunchEnum.IS_CRUNCHED)
      {
        contact.CrunchedState = CrunchEnum.NOT_CRUNCHED;
      }

      // The first redraw shows the toggled state while the awaited work is still pending.
      this.NotifyDataSetChanged();

      await this.m_CrunchHelper.ExecuteCrunchNew(this.m_MainActivity, contact, this.m_MainActivity);
      // Runs after the await, so it reflects any changes the helper made.
      this.NotifyDataSetChanged();
    }

    /// <summary>
    /// The sender is the SuggestedActionLayout, whose own Tag holds the position.
    /// </summary>
    protected virtual async void contactSuggestedActionImageView_Click(object sender, EventArgs e)
    {
      int position = (int)((LinearLayout)sender).Tag;

      Contact contact = this.GetContactByPosition(position);

      if (contact != null)
      {
        if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
        {
          AndroidContacts.GetContactsPhoneNumberByLookupKey(this.m_MainActivity, contact);
        }

        // Any other SuggestedAction value runs no action, but the analytics call and redraw below
        // still happen.
        switch (contact.SuggestedAction)
        {
          case SuggestedActionsEnum.FIRST_CRUNCH:

            // Any state except IS_CRUNCHED becomes IS_CRUNCHED; IS_CRUNCHED becomes NOT_CRUNCHED.
            contact.CrunchedState = (contact.CrunchedState == CrunchEnum.IS_CRUNCHED) ? CrunchEnum.NOT_CRUNCHED : CrunchEnum.IS_CRUNCHED;

            this.CrunchAllInstancesOfThisContact(contact);
            this.NotifyDataSetChanged();
            await this.m_CrunchHelper.ExecuteCrunchNew(this.m_MainActivity, contact, this.m_MainActivity);

            break;

          case SuggestedActionsEnum.UNCRUNCH:

            // Mirror of the FIRST_CRUNCH case: any state except NOT_CRUNCHED becomes NOT_CRUNCHED.
            // For the two known states, both cases simply flip the value.
            contact.CrunchedState = (contact.CrunchedState == CrunchEnum.NOT_CRUNCHED) ? CrunchEnum.IS_CRUNCHED : CrunchEnum.NOT_CRUNCHED;

            // Runs before the redraw, so a subclass can copy the new state to other rows showing
            // the same contact before they are drawn.
            this.CrunchAllInstancesOfThisContact(contact);
            this.NotifyDataSetChanged();
            await this.m_CrunchHelper.ExecuteCrunchNew(this.m_MainActivity, contact, this.m_MainActivity);

            break;

          case SuggestedActionsEnum.CALL:

            MoreActions.ActionCall(contact.PhoneNumber, this.m_MainActivity, AnalyticsWindowType.ContactsInviteDialogInHub);

            break;

          case SuggestedActionsEnum.WHATSAPP:

            MoreActions.ActionWhatsapp(contact, this.m_MainActivity, AnalyticsWindowType.ContactsInviteDialogInHub);

            break;

          case SuggestedActionsEnum.SMS:

            MoreActions.ActionSms(contact.PhoneNumber, this.m_MainActivity, AnalyticsWindowType.ContactsInviteDialogInHub, "");
            
            break;
        }

        // Reads SuggestedAction after the awaited crunch, so it logs the value the contact holds
        // at that moment.
        Analytics_Fragments_WithContacts.SuggestedAction(this.m_MainAnalyticsFragment, contact.SuggestedAction);
        this.NotifyDataSetChanged();
      }
    }

    /// <summary>
    /// No-op by default; only the suggested-action crunch cases call it.
    /// </summary>
    protected virtual void CrunchAllInstancesOfThisContact(Contact contact)
    {
    }

    /// <summary>
    /// Attached to the whole row container, so a tap anywhere on the row toggles its hub. Example:
    /// with row 3 open, tapping row 3 sets -1 and logs CloseHub. Tapping row 5 instead sets 5 and
    /// logs OpenHub, which closes row 3 on the next redraw.
    /// </summary>
    protected void openCloseHubImageView_Click(object sender, EventArgs e)
    {	      
      int position = (int)(((View)sender).Tag);

      AnalyticsActionType actionType;
      if (this.m_OpenedPosition != position)
      {
        actionType = AnalyticsActionType.OpenHub;
        this.m_OpenedPosition = position;
      }
      else
      {
        actionType = AnalyticsActionType.CloseHub;
        this.m_OpenedPosition = -1;
      }

      if (this.m_Fragment != null)
      {
        AnalyticsWindowType fragmentName = this.m_Fragment.GetMainAnalyticsFragmentName();

        Analytics_Fragments_WithContacts.ActionTaken(fragmentName, actionType);
      }

      // The redraw comes first, so the rows show the new expanded state before any scroll.
      this.NotifyDataSetChanged();

      // Scrolling happens only when a hub was opened, never on close.
      if (this.m_OpenedPosition != -1)
      {
        if (this.m_Fragment != null)
        {
          this.m_Fragment.ScrollToPosition(this.m_OpenedPosition);
        }
      }
    }

    /// <summary>
    /// Classic view-holder lookup. convertView is passed by ref so that a freshly inflated view is
    /// returned to the caller's GetView through the same variable. Handlers are attached only when
    /// a view is inflated, so a recycled row keeps a single subscription per event. A handler finds
    /// its row through Tags rather than captured state, so it stays correct after the view is
    /// reused for another position.
    /// </summary>
    protected ContactViewHolder GetContactViewHolder(ref View convertView, ViewGroup parent)
    {
      ContactViewHolder holder;
      if (convertView == null)
      {
        // attachToRoot is false because the list adds the returned row to the parent itself.
        convertView = this.m_LayoutInflater.Inflate(Resource.Layout.contact_row_small_with_hub, parent, false);
        holder = new ContactViewHolder();

        // this one holds all the contact record
        holder.ViewContainerLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactRowSmallWithHubLinearLayout);

        // Only the container is null-checked; the other views with click handlers below are
        // dereferenced directly and must exist in the layout.
        if (holder.ViewContainerLinearLayout != null)
        {
          holder.ViewContainerLinearLayout.Click += this.openCloseHubImageView_Click;
        }

        holder.ContactRowBottomSeparatorView = convertView.FindViewById<View>(Resource.Id.contactRowSmallBottomSeparatorView);
        holder.ContactRowWithHubTopSeparatorView = convertView.FindViewById<View>(Resource.Id.contactRowSmallWithHubTopSeparatorView);
        holder.ContactRowWithHubBottomSeparatorView = convertView.FindViewById<View>(Resource.Id.contactRowSmallWithHubBottomSeparatorView);

        holder.ContactRowSmallLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contact_row_small_linear_layout);
        holder.ContactPhotoImageView = convertView.FindViewById<ImageView>(Resource.Id.contactImage);
        holder.ContactImageBackgroundImageView = convertView.FindViewById<ImageView>(Resource.Id.contactImageBG);
        holder.ContactFirstLetterTextView = convertView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
        holder.StarFavouriteImage = convertView.FindViewById<ImageView>(Resource.Id.starOnContact);

        holder.ColorStateImageView = convertView.FindViewById<ImageView>(Resource.Id.contactColorState);
        holder.ContactNameAndAutomaticIconsLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contact_row_name_and_automatic_states_linear_layout);

        holder.ContactRowInCallRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.contactRowInCallRelativeLayout);
        holder.inCallAnimationBackgroundView = convertView.FindViewById<View>(Resource.Id.inCallAnimationBG);
        holder.InCallAnimationImageView = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimation);

        holder.InCallAnimationCorner = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimationCorner);
        holder.InCallAnimationCornerWrittenState = convertView.FindViewById<ImageView>(Resource.Id.inCallAnimationCornerWrittenState);

        // Requires the in-call image's background to be an AnimationDrawable; any other drawable
        // makes this cast throw.
        holder.AnimationDrawable = (AnimationDrawable)holder.InCallAnimationImageView.Background;

        holder.DisplayNameTextView = convertView.FindViewById<TextView>(Resource.Id.contactDisplayName);
        holder.TimesContactedTextView = convertView.FindViewById<TextView>(Resource.Id.contactTimesContactedTextView);
        holder.AppleIcon = convertView.FindViewById<ImageView>(Resource.Id.iconApple);
        holder.AppleIcon2 = convertView.FindViewById<ImageView>(Resource.Id.iconApple2);
        holder.ContactAutomaticIconsLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIcons);
        holder.ContactAutomaticIconsLinearLayout2 = convertView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIcons2);

        holder.ContactAutomaticIconsInternalLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIconsInternal);
        holder.ContactAutomaticIconsInternalLinearLayout2 = convertView.FindViewById<LinearLayout>(Resource.Id.contactAutomaticIconsInternal2);

        holder.ContactNoConnectionTextView = convertView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView);
        holder.ContactNoConnectionTextView2 = convertView.FindViewById<TextView>(Resource.Id.contactNoConnectionTextView2);

        holder.ContactTimeZoneRelativeLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout);
        holder.ContactTimeZoneRelativeLayout2 = convertView.FindViewById<LinearLayout>(Resource.Id.contactTimeZoneExternalLinearLayout2);
        holder.ContactTimeZoneTextView = convertView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView);
        holder.ContactTimeZoneTextView2 = convertView.FindViewById<TextView>(Resource.Id.contactTimeZoneTextView2);
        holder.IconChargingOrBatteryLowImageView = convertView.FindViewById<ImageView>(Resource.Id.iconChargingOrBatteryLow);
        holder.IconChargingOrBatteryLowImageView2 = convertView.FindViewById<ImageView>(Resource.Id.iconChargingOrBatteryLow2);
        holder.IconMuteOrVibrateImageView = convertView.FindViewById<ImageView>(Resource.Id.iconMuteOrVibrate);
        holder.IconMuteOrVibrateImageView2 = convertView.FindViewById<ImageView>(Resource.Id.iconMuteOrVibrate2);

        holder.RecentCallsDataLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.recent_calls_linear_layout);
        holder.RecentCallsDataImageView = convertView.FindViewById<ImageView>(Resource.Id.recentCallsData);
        holder.IconCallTypeImageView = convertView.FindViewById<ImageView>(Resource.Id.iconCallTypeInCircle);
        holder.CallTimeTextView = convertView.FindViewById<TextView>(Resource.Id.callTimeInCircle);
        holder.CallAmountTextView = convertView.FindViewById<TextView>(Resource.Id.callAmountInCircleTextView);

        holder.SuggestedActionImageView = convertView.FindViewById<ImageView>(Resource.Id.contactSuggestedAction);
        holder.SuggestedActionLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactSuggestedActionLayout);

        holder.SuggestedActionLayout.Click += this.contactSuggestedActionImageView_Click;

        holder.ContactHubLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactRowHubLinearLayout);

        holder.WrittenStateLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.contactWrittenStateLinearLayout);
        holder.WrittenStateTextView = convertView.FindViewById<TextView>(Resource.Id.contactWrittenStateTextView);
        holder.LastUpdateTimeTextView = convertView.FindViewById<TextView>(Resource.Id.contactUpdateTimeTextView);

        holder.ToolbarLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.toolbarLinearLayout);

        holder.DisplayContactDetailsRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlDisplayContactDetails);
        holder.DisplayContactDetailsRelativeLayout.Click += this.ShowContactDetails;

        holder.ActionSmsRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionSms);
        holder.ActionSmsRelativeLayout.Click += this.actionSms_Click;
        holder.HighLightBottomSms = convertView.FindViewById<View>(Resource.Id.highLight_bottomSms);

        holder.ActionCallRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCall);
        holder.ActionCallRelativeLayout.Click += this.actionCall_Click;
        holder.HighLightBottomCall = convertView.FindViewById<View>(Resource.Id.highLight_bottomCall);

        holder.ActionWhatsappRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionWhatsapp);
        holder.ActionWhatsappRelativeLayout.Click += this.actionWhatsapp_Click;
        holder.HighLightBottomWhatsapp = convertView.FindViewById<View>(Resource.Id.highLight_bottomWhatsapp);

        holder.ActionEmailRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionEmail);
        holder.ActionEmailRelativeLayout.Click += actionEmail_Click;

        holder.ActionCrunchRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlActionCrunch);
        holder.ActionCrunchRelativeLayout.Click += this.ActionCrunchRelativeLayout_Click;
        
        holder.SendInviteRelativeLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rlSendInviteInHub);
        holder.SendInviteRelativeLayout.Click += this.sendInviteRelativeLayout_Click;
        holder.BtnInviteTextView = convertView.FindViewById<TextView>(Resource.Id.btnInviteTextView);

        // Storing the holder in the row's Tag lets later calls with a recycled view skip inflation
        // and every FindViewById.
        convertView.Tag = holder;
      }
      else
      {
        // Assumes every recycled view came from this method, so its Tag is a ContactViewHolder.
        holder = (ContactViewHolder)convertView.Tag;
      }

      return holder;
    }

    #endregion
  }
}
