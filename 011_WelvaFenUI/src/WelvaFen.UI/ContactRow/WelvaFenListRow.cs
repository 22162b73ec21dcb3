/*
 * Row for the app-users list. It sets the avatar and the availability image, stores the position
 * on the written-state view, and defers the rest to BaseContactRow.
 */
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Utils;

namespace WelvaFen.ContactRow
{
    public class WelvaFenListRow : BaseContactRow
    {
        public override void BindRow(MainActivity mainActivity, Contact contact, CommunicationWithContact connection, ContactViewHolder holder, int myPosition, int openedPosition, bool doIHaveInternet, bool isHubAlwaysOpen, bool showTimesContactedNumbers)
        {
            Icons.SetContactAvatar(mainActivity, holder.ContactPhotoImageView, holder.ContactFirstLetterTextView, contact, mainActivity.IsScrolling);

            // The opened flag is always passed as true here, whatever openedPosition is.
            holder.ColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(mainActivity, contact, true, doIHaveInternet));
            holder.WrittenStateTextView.Tag = myPosition;

            base.BindRow(mainActivity, contact, null, holder, myPosition, openedPosition, doIHaveInternet, isHubAlwaysOpen, showTimesContactedNumbers);
        }

        public override void StopAnimations()
        {
            base.StopAnimations();
        }
    }
}
