using System.Threading.Tasks;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.Animation;
using Android.Views.Animations;

using System.Collections.Generic;
using DataObjects.DataBaseObjects;
using WelvaFen.UI;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.ContactExtendedInfoLogics;
using System;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Analytics;
using Android.Text;
using DataObjects.StateProperties;
using Android.Text.Style;
using WelvaFen.ContactRow;
using SharedCommuncationObjects;

namespace WelvaFen.Fragments
{
    public abstract class BaseFragment : Android.App.Fragment
    {
        protected MainActivity m_MainActivity;
        protected int m_FirstVisiblePosition;
        protected int m_LastVisiblePosition;
        protected bool m_IsFragmentContentAlreadyDisplayed;

        /// <summary>
        /// This function is called when webAccess has a Communcation Response to SetContact New State Request
        /// </summary>
        /// <param name="state">The state which SetContactNewState Communication contained</param>
        public abstract void ContactStateUpdated(DataObjects.DataBaseObjects.State state);

        /// <summary>
        /// This function is called when webAccess has a Communcation Response to Parse States
        /// </summary>
        /// <param name="result">The states which Parsestate Communication contained</param>
        public abstract Task ParseStatesResponse(List<DataObjects.DataBaseObjects.State> result);

        /// <summary>
        /// Update WelvaFen contact (_ToUpdateContacts) state according to the passed State
        /// </summary>
        public abstract void UpdateContactDetails(Contact contact, ContactUpdatedDetails_Base updatedContact, bool activeFragment);

        /// <summary>
        /// This function should be called whenever existing contact update should be done
        /// </summary>
        /// <param name="forceResend"> should we resend contact list </param>
        public abstract void UpdateCurrentContacts(bool forceResend = false);

        /// <summary>
        /// Called when we want to initiate the m_Contac's field
        /// </summary>
        public abstract void SetNewContactsList();

        #region Class Initialization

        protected OutdatedContactsInfo m_OutdatedContactsInfo = new OutdatedContactsInfo();

        protected BaseFragment()
        {
           
            m_LastVisiblePosition = 5;
        }

        public BaseFragment(MainActivity mainActivity)
        {
           
            m_MainActivity = mainActivity;
        }

        public override void OnCreate (Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        #endregion

        #region Communication Handlers

        public bool GetIsFragmentContentAlreadyDisplayed()
        {
            return m_IsFragmentContentAlreadyDisplayed;
        }


        /// <summary>
        /// Called from tab host when fragment is about to be displayed
        /// </summary>
        public virtual void FragmentToBeDisplayed_InThread()
        {
        }

        public virtual int GetContactListCountForThisFragment()
        {
            // this function will be used by sub classes in order to know the list size
            return 0;
        }

        public virtual void SetInternet(bool isConnected)
        {
            BaseContactsAdapter.ToggleIsInternetConnected(m_MainActivity);
        }

        /// <summary>
        /// Called when exiting the fragment
        /// </summary>
        public virtual void LeavingFragment()
        {

        }

        /// <summary>
        /// Called when the Application is Paused (E.g. sleep mode)
        /// </summary>
        public virtual void PausingApplication()
        {

        }

        #endregion

        #region Class Methods
        /// <summary>
        /// Override this to indicate if the fragment top bar
        /// should show shadow ('true') or not ('false')
        /// </summary>
        /// <returns>should the 'top bar' of the fragment present a shadow on it</returns>
        public virtual bool GetShowActionBarShadow()
        {
            return false;
        }

        public virtual bool GetShowUserUpdateBottomRow()
        {
            return false;
        }


        #region UI methods

        /// <summary>
        /// Left title Operation
        /// </summary>
        /// <returns> Drawable that reprsents the image to 
        /// display (return 'null' in case of displaying nothing). </returns>
        public virtual Drawable GetLeftTitleOperationImage()
        {
            return null;
        }

        public virtual Android.Views.View.IOnClickListener GetLeftTitleOperationClickListener(ImageView imageView)
        {
            return null;
        }


        /// <returns> Returns string that should be displayed
        /// in the middle of the screen.</returns>
        public virtual string GetLeftTitleText()
        {
            // default value is the *Application name*
            return m_MainActivity.Resources.GetString(Resource.String.app_name);
        }
        #endregion //Left Title Operation



        #region Right Title Operation
        /// <returns> Returns string that should be displayed
        /// in the middle of the screen.</returns>
        public virtual string GetRightTitleText()
        {
            // default value is ""
            return "";
        }
        public virtual Drawable GetRightTitleOperation1Image()
        {
            return null;
        }

        public virtual Android.Views.View.IOnClickListener GetRightTitleOperation1ClickListener()
        {
            return null;
        }

        public virtual Drawable GetRightTitleOperation2Image()
        {
            return null;
        }

        public virtual Android.Views.View.IOnClickListener GetRightTitleOperation2ClickListener()
        {
            return null;
        }

        public virtual Drawable GetRightTitleOperation3Image()
        {
            return null;
        }

        public virtual Android.Views.View.IOnClickListener GetRightTitleOperation3ClickListener()
        {
            return null;
        }

        public virtual Drawable GetRightTitleOperation4Image()
        {
            return null;
        }

        public virtual Android.Views.View.IOnClickListener GetRightTitleOperation4ClickListener()
        {
            return new RightTitleOperationClickListener_AddNewContact(m_MainActivity);
        }

        public virtual Drawable GetRightTitleOperation5Image()
        {
            return ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.actionBarIconMenu);
        }

        public virtual Android.Views.View.IOnClickListener GetRightTitleOperation5ClickListener(ImageView imageView)
        {
            return new RightTitleOperationClickListener_Menu(m_MainActivity, imageView);
        }
        #endregion //Right Title Operation

        ///// <summary>
        ///// Override this to indicate if the fragment top menu
        ///// should present top menu options.
        ///// </summary>
        ///// <param name="menu">pass menu to be filled for further usage.</param>
        ///// <returns>should the fragment top menu
        ///// should present top menu options.</returns>
        public virtual bool GetTopMenuOptions(IMenu menu)
        {
            return false;
        }

        /// <summary>
        /// Handle 'item' option operation (clikced).
        /// </summary>
        /// <param name="item">option that was selected</param>
        /// <returns>is consumed the click operation</returns>
        public virtual bool HandlerTopMenuOptions(IMenuItem item)
        {
            return false;
        }

        public virtual AnalyticsWindowType GetMainAnalyticsFragmentName()
        {
            return AnalyticsWindowType.General;
        }

        #endregion   // UI methods

        #region Class Methods - Inner Classes

        #region RightTitleOperationListeners


        protected class RightTitleOperationClickListener_Menu : Java.Lang.Object, Android.Views.View.IOnClickListener
        {
            private MainActivity m_MainActivity;
            //we need this variaforr to hide/show the menu after click
            private ImageView m_ImageView;

            public RightTitleOperationClickListener_Menu(MainActivity mainActivity, ImageView imageView)
            {
                m_MainActivity = mainActivity;
                m_ImageView = imageView;
            }

            public void OnClick(View v)
            {
                m_MainActivity.OpenOptionsMenu();
            }
        }

        // Search / Filter
        protected class RightTitleOperationClickListener_Search : Java.Lang.Object, Android.Views.View.IOnClickListener
        {
            private MainActivity m_MainActivity;
            private AnalyticsWindowType m_WindowType;

            public RightTitleOperationClickListener_Search(MainActivity mainActivity)
            {
                m_MainActivity = mainActivity;
            }

            public void OnClick(View v)
            {
                m_MainActivity.ShowSearch(m_WindowType, false);
            }
        }

        protected class RightTitleOperationClickListener_AddNewContact : Java.Lang.Object, Android.Views.View.IOnClickListener
        {
            private MainActivity m_MainActivity;

            //constructor
            public RightTitleOperationClickListener_AddNewContact(MainActivity mainActivity)
            {
                m_MainActivity = mainActivity;
            }

            public void OnClick(View v)
            {
                WelvaFen.Logics.MoreActions.ActionAddNewContact(m_MainActivity, null);

                Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.TopNavigationRightOperationAddContact, "", AnalyticsWindowType.General);
            }
        }

        protected class LeftTitleOperationBackClickListener : Java.Lang.Object, Android.Views.View.IOnClickListener
        {
            private MainActivity m_MainActivity;
            private View m_ViewToRotateBeforeClose;

            public LeftTitleOperationBackClickListener(MainActivity mainActivity, View viewToRotateBeforeClose)
            {
                m_MainActivity = mainActivity;
                m_ViewToRotateBeforeClose = viewToRotateBeforeClose;
            }

            public void OnClick(View v)
            {
                IInterpolator interpolator = new LinearInterpolator();
                AnimatorSet animationSet = new AnimatorSet();

                animationSet.PlayTogether(ObjectAnimator.OfFloat(m_ViewToRotateBeforeClose, "rotation", 180, 360));

                // set all the preperties of the animation/interpolator to the animation set
                animationSet.SetDuration(180);
                animationSet.SetInterpolator(interpolator); // regulates rate of change

                // add the listener to the animation
                animationSet.AddListener(new AnimatorListener(m_MainActivity));

                // start the animation
                animationSet.Start();
            }
        }
        private class AnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
        {
            private MainActivity m_MainActivity;

            public AnimatorListener(MainActivity mainActivity)
            {
                m_MainActivity = mainActivity;
            }

            public void OnAnimationStart(Animator animation) { }
            public void OnAnimationRepeat(Animator animation) { }
            public void OnAnimationEnd(Animator animation) { }
            public void OnAnimationCancel(Animator animation) { }
        }

        #endregion //Class Methods

        public virtual void SearchContacts(String searchText)
        {

        }

        public virtual void ScrollToPosition(int pos)
        {

        }




        public virtual int GetSearchAmount()
        {

            return 0;
        }

        #endregion  //Class Methods - Inner Classes
    }

    public class OutdatedContactsInfo
    {
        private List<WelvaFen.Logics.Contacts.Contact> m_OutdatedContactsList;
        
        public OutdatedContactsInfo()
        {
            m_OutdatedContactsList = new List<WelvaFen.Logics.Contacts.Contact>();
        }

        public void Add(WelvaFen.Logics.Contacts.Contact contact, DataObjects.DataBaseObjects.State state)
        {
            // first security check - is Contact (me) is notApeling contact
            if (contact == null || state==null || m_OutdatedContactsList ==null)
                return;

            // get DateTime right now
            long currentDate = DateTime.UtcNow.Ticks;

            // if the state has a reconnect pushDate
            if (state.ReconnectPushDate.HasValue)
            {
                // if the state is too old/ out dated for our hub
                if (currentDate > (state.ReconnectPushDate.Value.Ticks + TimeSpan.TicksPerMillisecond * GlobalLogics.WaitForStateUpdateInMilliSeconds))
                {
                    
                    // update localy 
                    contact.InternetMode = InternetMode.Waiting;
                    
                 }
                else // else, this is a 'recent' state, so we will wait and update this contact
                {
                    // if the contact was not waiting, lets wait
                    m_OutdatedContactsList.Add(contact);

                }
            }
            // else - no pushDate was provided, this is a state which should NOT be updated, 
            else
            {
                // if this contact was hanging for a state, until now
                if (contact.InternetMode == InternetMode.Waiting)
                {
                    // reset the internet mode to none
                    contact.InternetMode = InternetMode.None;
                    // and save to memory!
                    ContactsLogics.GetInstance().UpdateWelvafenContactFromContact(contact);
                    
                }
            }

            
        }

        public void Remove(WelvaFen.Logics.Contacts.Contact contact)
        {
            // we can just remove this contact 
            m_OutdatedContactsList.Remove(contact);
        }

        public async Task WaitAndUpdate()
        {
            await Task.Delay(GlobalLogics.WaitForStateUpdateInMilliSeconds);

            // we finished waiting. lets update all the current outdated contact's 'internetMode'/
            m_OutdatedContactsList.ForEach(x => x.InternetMode = InternetMode.Waiting);
            // notify the DB
            ContactsLogics.GetInstance().UpdateWelvafenContactsFromContacts(m_OutdatedContactsList);
        }

        public void Clear()
        {
            m_OutdatedContactsList.Clear();
        }
    }

}
