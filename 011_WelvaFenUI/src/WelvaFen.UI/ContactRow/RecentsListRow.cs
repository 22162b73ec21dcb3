/*
 * Row for the recents list. It sets the avatar and, for contacts in the app, the availability
 * icon. It then fills the call time, a count badge and the call-type icon from the connection and
 * the contact, before BaseContactRow finishes the binding.
 */
using Android.Views;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Utils;

namespace WelvaFen.ContactRow
{
    public class RecentsListRow : BaseContactRow
    {
        public override void BindRow(MainActivity mainActivity, Contact contact, CommunicationWithContact connection, ContactViewHolder holder, int myPosition, int openedPosition, bool doIHaveInternet, bool isHubAlwaysOpen, bool showTimesContactedNumbers)
        {
            Icons.SetContactAvatar(mainActivity, holder.ContactPhotoImageView, holder.ContactFirstLetterTextView, contact, mainActivity.IsScrolling);

            float alpha = Icons.GetAlphaForContactColorState(contact);


            if (contact.IsInWelvaFen)
            {
                bool isOpened = myPosition == openedPosition;
                holder.ColorStateImageView.Visibility = ViewStates.Visible;
                holder.ColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(mainActivity, contact, isOpened, doIHaveInternet));
            }
            else
            {
                holder.ColorStateImageView.Visibility = ViewStates.Gone;
            }


            // The connection is dereferenced here, so this row needs a non-null connection, unlike
            // the other rows.
            holder.CallTimeTextView.Text = HelperMethods.GetTimeString(mainActivity, connection.timeOfConnection);
            // The count badge appears only for more than one call; a count of 1 or 0 hides it and
            // clears the text.
            if (contact.CallCount > 1)
            {
                holder.CallAmountTextView.Visibility = ViewStates.Visible;
                holder.CallAmountTextView.Text = contact.CallCount.ToString();
            }
            else
            {
                holder.CallAmountTextView.Visibility = ViewStates.Gone;
                holder.CallAmountTextView.Text = null;
            }

            // The connection type is compared as a string with the enum member's name. For app
            // connections the icon comes from the contact's last call type and is skipped if that
            // is empty; other connection types use their own type string.
            if (connection.connectionType == CommunicationWithContactTypes.welvaFenConnection.ToString())
            {
                if (!string.IsNullOrEmpty(contact.LastCallType))
                {
                    string callType = contact.LastCallType.ToString();
                    Icons.SetCallTypeIcon(mainActivity, callType, holder.IconCallTypeImageView);

                    Icons.SetCallAmountIconBackgroundAndTextColor(mainActivity,
                        contact.LastCallType.ToString(), holder.CallAmountTextView);
                }
            }
            else
            {
                Icons.SetCallTypeIcon(mainActivity, connection.connectionType, holder.IconCallTypeImageView);
                // Passing null as the call type sets the badge background and text for connections
                // that are not app connections.
                Icons.SetCallAmountIconBackgroundAndTextColor(mainActivity, null, holder.CallAmountTextView);
            }


            // Both views carry the row's position in their Tag.
            holder.RecentCallsDataImageView.Tag = myPosition;
            holder.SuggestedActionImageView.Tag = myPosition;


            // As in the other rows, the base binding receives null instead of the connection used
            // above.
            base.BindRow(mainActivity, contact, null, holder, myPosition, openedPosition, doIHaveInternet, isHubAlwaysOpen, showTimesContactedNumbers);
        }

        public override void StopAnimations()
        {
            base.StopAnimations();
        }
    }
}
