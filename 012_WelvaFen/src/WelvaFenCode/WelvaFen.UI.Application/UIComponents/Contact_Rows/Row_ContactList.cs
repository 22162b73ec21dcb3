using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Runtime;
using Android.OS;

using WelvaFen.Logics.Contacts;
using WelvaFen.DBAccessLayer;
using WelvaFen.UI;
using WelvaFen.Logics;
using WelvaFen.Helpers;
using WelvaFen.Logics.StateProperties;
using WelvaFen.LogicObjects;
using WelvaFen.Logics.ProtocolLogics;
using WelvaFen.Logics.ContactExtendedInfoLogics;
using WelvaFen.Logics.ConnectionsWithContacts;
using Android.Animation;
using Android.Views.Animations;
using WelvaFen.Analytics;
using Android.Text;
using Android.Text.Style;

namespace WelvaFen.ContactRow
{
    /// <summary>
    /// This Holder is used for the ContactsList list and the 
    /// Recents list
    /// </summary>
    public class ContactsListRow : BaseContactRow
    {
        /// <summary>
        /// This is called when creating each contact row
        /// This is to set the rows up
        /// </summary>
        public override void BindRow(MainActivity mainActivity, Contact contact, CommunicationWithContact connection, ContactViewHolder holder, int myPosition, int openedPosition, bool doIHaveInternet, bool isHubAlwaysOpen, bool showTimesContactedNumbers, double myTimeZone)
        {
            //set the contact avatar
            Icons.SetContactAvatar((Context)mainActivity, holder.ContactPhotoImageView, holder.ContactFirstLetterTextView, contact, mainActivity.IsScrolling);
            // get the opacity of the holder
            int alpha = Icons.GetAlphaForContactColorState(contact);

            if (contact.IsInWelvaFen == true)
            {
                // if this is the open contact 
                if (myPosition == openedPosition)
                {
                    holder.ColorStateImageView.Visibility = ViewStates.Visible;
                    holder.ColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(mainActivity, contact, true, doIHaveInternet));
                }
                else
                {
                    holder.ColorStateImageView.Visibility = Android.Views.ViewStates.Visible;
                    holder.ColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(mainActivity, contact, false, doIHaveInternet));
                }
            }
            else
            {
                //hide
                holder.ColorStateImageView.Visibility = Android.Views.ViewStates.Gone;
            }
            base.BindRow(mainActivity, contact, null, holder, myPosition, openedPosition, doIHaveInternet, isHubAlwaysOpen, showTimesContactedNumbers, myTimeZone);
        }

        /// <summary>
        /// This function is called just in case there are running animations from other classes.
        /// in this instance this function will be used to stop all the animations of the WelvaFen hub AND
        /// some animation of the base contact hub (in case there are going on)
        /// </summary>
        public override void StopAnimations()
        {
           
            base.StopAnimations();
        }


    }

    /// <summary>
    /// This Holder is used for the WelvaFen contact list
    /// </summary>
    public class WelvaFenListRow : BaseContactRow
    {
        /// <summary>
        /// This is called when creating each contact row for this hub
        /// This is to set the rows up
        /// </summary>
        public override void BindRow(MainActivity mainActivity, Contact contact, CommunicationWithContact connection, ContactViewHolder holder, int myPosition, int openedPosition, bool doIHaveInternet, bool isHubAlwaysOpen, bool showTimesContactedNumbers, double myTimeZone)
        {
            // update contact avatar
            Icons.SetContactAvatar((Context)mainActivity, holder.ContactPhotoImageView, holder.ContactFirstLetterTextView, contact, mainActivity.IsScrolling);
            holder.ColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(mainActivity, contact, true, doIHaveInternet));

            // the written state
            holder.WrittenStateTextView.Tag = myPosition;

            base.BindRow(mainActivity, contact, null, holder, myPosition, openedPosition, doIHaveInternet, isHubAlwaysOpen, showTimesContactedNumbers, myTimeZone);
            
        

        }

        /// <summary>
        /// This function is called just in case there are running animations from other classes.
        /// in this instance this function will be used to stop all the animations of the WelvaFen hub AND
        /// some animation of the base contact hub (in case there are going on)
        /// </summary>
        public override void StopAnimations()
        {

            base.StopAnimations();
        }
    }

    /// <summary>
    /// This Holder is used for the Recent contact list
    /// </summary>
    public class RecentsListRow : BaseContactRow
    {
        /// <summary>
        /// This is called when creating each contact row in the recents list
        /// This is to set the rows up
        /// </summary>
        public override void BindRow(MainActivity mainActivity, Contact contact, CommunicationWithContact connection, ContactViewHolder holder, int myPosition, int openedPosition, bool doIHaveInternet, bool isHubAlwaysOpen, bool showTimesContactedNumbers, double myTimeZone)
        {
            Icons.SetContactAvatar((Context)mainActivity, holder.ContactPhotoImageView, holder.ContactFirstLetterTextView, contact, mainActivity.IsScrolling);
            int alpha = Icons.GetAlphaForContactColorState(contact);

            if (contact.IsInWelvaFen == true)
            {
                // if this is the open contact
                if (myPosition == openedPosition)
                {
                    holder.ColorStateImageView.Visibility = ViewStates.Visible;
                    holder.ColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(mainActivity, contact, true, doIHaveInternet));
                }
                else
                {
                    holder.ColorStateImageView.Visibility = Android.Views.ViewStates.Visible;
                    holder.ColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(mainActivity, contact, false, doIHaveInternet));

                }
            }
            else
            {
                holder.ColorStateImageView.Visibility = Android.Views.ViewStates.Gone;
            }
            // Add recent's personalized date & icon info  
            // Recents Time
            holder.CallTimeTextView.Text = DateUtilsHelpers.GetTimeString(mainActivity, connection.timeOfConnection);

            if (contact.CallCount > 1)
            {
                holder.CallAmountTextView.Visibility = Android.Views.ViewStates.Visible;
                holder.CallAmountTextView.Text = contact.CallCount.ToString();
            }
            else
            {
                holder.CallAmountTextView.Visibility = Android.Views.ViewStates.Gone;
                holder.CallAmountTextView.Text = null;
            }

            // if this is just a recent connection, i.e I am not comming from connection hub
            if (connection.connectionType == CommunicationWithContactTypes.Recents.ToString())
            {
                // only do this if last call type isnt empty or null!
                if (!string.IsNullOrEmpty(contact.LastCallType))
                {
                    string resource = contact.LastCallType.ToString();
                    Icons.SetCallTypeIcon(mainActivity, resource, holder.IconCallTypeImageView);
                    // Set Call Amount Indication
                    Icons.SetCallAmountIconBackgroundAndTextColor(mainActivity, contact.LastCallType.ToString(), holder.CallAmountTextView);
                }
            }
            else // this is a contact open hub, i.e coming from Connection hub, and I want to chaneg its icon
            {
                Icons.SetCallTypeIcon(mainActivity, connection.connectionType, holder.IconCallTypeImageView);
                Icons.SetCallAmountIconBackgroundAndTextColor(mainActivity, null, holder.CallAmountTextView);
            }

            holder.RecentCallsDataImageView.Tag = myPosition;
            holder.SuggestedActionImageView.Tag = myPosition;
            



            base.BindRow(mainActivity, contact, null, holder, myPosition, openedPosition, doIHaveInternet, isHubAlwaysOpen, showTimesContactedNumbers, myTimeZone);




        }

        /// <summary>
        /// This function is called just in case there are running animations from other classes.
        /// in this instance this function will be used to stop all the animations of the WelvaFen hub AND
        /// some animation of the base contact hub (in case there are going on)
        /// </summary>
        public override void StopAnimations()
        {


            base.StopAnimations();
        }
    }

    /// <summary>
    /// This Holder is used for the MyProfileCrunches list
    /// </summary>
    public class MyProfileCrunchesRow : BaseContactRow
    {
        /// <summary>
        /// This is called when creating each contact row for this hub
        /// </summary>
        public override void BindRow(MainActivity mainActivity, Contact contact, CommunicationWithContact connection, ContactViewHolder holder, int myPosition, int openedPosition, bool doIHaveInternet, bool isHubAlwaysOpen, bool showTimesContactedNumbers, double myTimeZone)
        {
            Icons.SetContactAvatar((Context)mainActivity, holder.ContactPhotoImageView, holder.ContactFirstLetterTextView, contact, mainActivity.IsScrolling);
            int alpha = Icons.GetAlphaForContactColorState(contact);

            // if this is the open contact
            if (myPosition == openedPosition)
            {
                holder.ColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(mainActivity, contact, true, doIHaveInternet));
            }
            else
            {
                holder.ColorStateImageView.SetImageResource(Icons.GetAvailabilityImageContactDetails(mainActivity, contact, false, doIHaveInternet));
            }

            holder.RecentCallsDataLinearLayout.Visibility = ViewStates.Visible;

            

            base.BindRow(mainActivity, contact, null, holder, myPosition, openedPosition, doIHaveInternet, isHubAlwaysOpen, showTimesContactedNumbers, myTimeZone);
        }

        /// <summary>
        /// This function is called just in case there are running animations from other classes.
        /// in this instance this function will be used to stop all the animations of the WelvaFen hub AND
        /// some animation of the base contact hub (in case there are going on)
        /// </summary>
        public override void StopAnimations()
        {
           

            base.StopAnimations();
        }
    }

}
