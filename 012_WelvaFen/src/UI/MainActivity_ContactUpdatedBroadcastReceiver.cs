using Android.Content;
using DataObjects.DataBaseObjects;
using WelvaFen.Fragments;
using WelvaFen.Helpers;
using WelvaFen.Logics.MyProfile;
using System;

namespace WelvaFen.UI
{
    /// <summary>
    /// This is the BroadCastReceiver class for contact updated receiver templated by the server-service
    /// This BroadcastReceiver is the last layer of defence, after this, we update the db
    /// Not sure that we should be creating it like this, but this is the simplest way to be inside MainActivity.cs
    /// </summary>
    public class MainActivity_ContactUpdatedBroadcastReceiver : BroadcastReceiver
    {
        #region Memebers

        private BaseFragment m_CurrentlyDisplayedFragment;
        private bool IsRegistered;
        #endregion

        #region Constructor

        /// <summary>
        /// I had to give the constructor the first m_CurrentlyDisplayedFragment,
        /// but only because there was a null exception is OnReceive
        /// </summary>
        /// <param name="mainActivity"></param>
        public MainActivity_ContactUpdatedBroadcastReceiver(MainActivity mainActivity)
        {
            m_CurrentlyDisplayedFragment = new NullTabFragment(mainActivity);
        }

        #endregion

        #region Public methods

        public void RegisterMessagesReceiver(Context context, IntentFilter intentFilter)
        {
            if (!IsRegistered)
            {
                context.RegisterReceiver(this, intentFilter);
                IsRegistered = true;
            }
        }

        public void UnRegisterMessagesReceiver(Context context)
        {
            if (IsRegistered && !Logics.ApplicationTutorial.ApplicationTutorialLogics.GetInstance(context).GetIsIn48Hours())
            {
                context.UnregisterReceiver(this);
                IsRegistered = false;
            }
        }

        public void SetCurrentlyDisplayedFragment(BaseFragment currentlyDisplayedFragment)
        {
            m_CurrentlyDisplayedFragment = currentlyDisplayedFragment;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                string action = intent.GetStringExtra("action");
                if (action != "updated")
                {
                    return;
                }
                string phoneNumber = intent.GetStringExtra("phonenumber");
                if (string.IsNullOrEmpty(phoneNumber))
                    return;

                State contactState = JsonConverter.DeserializeObject<State>(intent.GetStringExtra("passedObject"));
                string myPhoneNumber = Logics.MyProfile.MyProfileLogics.GetMyProfileProperties().MyPhoneNumber;

                if (Logics.ApplicationTutorial.ApplicationTutorialLogics.GetInstance(context).GetIsContactUpdatedNeeded()
                    && !phoneNumber.Equals(myPhoneNumber))
                {
                    Notifications.TutorialNotification_Handler_FirstTime_ContactUpdated firstTimeContactUpdated = new Notifications.TutorialNotification_Handler_FirstTime_ContactUpdated();
                    firstTimeContactUpdated.ShowNotificationFirstTimeContactUpdated(context, phoneNumber, contactState);
                }

                TimeZone tz = TimeZone.CurrentTimeZone;
                contactState.LastUpdated = tz.ToLocalTime(contactState.LastUpdated.GetValueOrDefault());
                contactState.StateTextDate = tz.ToLocalTime(contactState.StateTextDate.GetValueOrDefault());
                contactState.StateAvailabilityDate = tz.ToLocalTime(contactState.StateAvailabilityDate.GetValueOrDefault());

                m_CurrentlyDisplayedFragment.ContactStateUpdated(contactState);
            }
            catch (Exception e)
            {
                Raygun.SendHandledException(e);
            }
        }

        #endregion
    }
}
