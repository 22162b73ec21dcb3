/*
 * Row for the profile crunches list. It sets the avatar and availability image, makes the
 * recent-calls section visible, and then defers to BaseContactRow.
 */
using Android.Views;
using WelvaFen.Logics.ConnectionsWithContacts;

using WelvaFen.Utils;

namespace WelvaFen.ContactRow
{
    public class MyProfileCrunchesRow : BaseContactRow
    {

        public override void BindRow(MainActivity mainActivity, Contact contact, CommunicationWithContact connection, ContactViewHolder holder, int myPosition, int openedPosition, bool doIHaveInternet, bool isHubAlwaysOpen, bool showTimesContactedNumbers)
        {
            Icons.SetContactAvatar(mainActivity, holder.ContactPhotoImageView, holder.ContactFirstLetterTextView, contact, mainActivity.IsScrolling);

            float alpha = Icons.GetAlphaForContactColorState(contact);

            bool isOpened = myPosition == openedPosition;
            // Unlike the contacts and recents rows, this sets the availability image without
            // checking IsInWelvaFen and does not change the icon's visibility.
            holder.ColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(mainActivity, contact, isOpened, doIHaveInternet));

            // The recent-calls section is always shown for this row type.
            holder.RecentCallsDataLinearLayout.Visibility = ViewStates.Visible;
            base.BindRow(mainActivity, contact, null, holder, myPosition, openedPosition, doIHaveInternet, isHubAlwaysOpen, showTimesContactedNumbers);
        }

        public override void StopAnimations()
        {
            base.StopAnimations();
        }
    }
}
