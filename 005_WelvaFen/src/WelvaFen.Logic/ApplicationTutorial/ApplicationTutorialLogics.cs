/*
 * Holds the tutorial and tip state of the app behind one shared instance, with a master switch
 * that silences it. The first-time flags, the open count and the tip flags are stored through
 * ApplicationTutorialSharedPreferences, while the switch lives only in memory and starts on. With
 * the switch off, first-time getters report false and counts report zero, tip getters report the
 * tip as already shown, and first-time setters write nothing. Tip setters and the tip counter
 * still write while the switch is off.
 */
using System;
using WelvaFen.Logics.Contacts;
using WelvaFen.Helpers;
using WelvaFen.Logics.ConnectionsWithContacts;

namespace WelvaFen.Logics.ApplicationTutorial
{
	public class ApplicationTutorialLogics
	{
        private const String TAG = "ApplicationTutorialLogics";
        /// <summary>
        /// Created on the first GetInstance call and returned on every later call.
        /// </summary>
        static ApplicationTutorialLogics _instance;
        /// <summary>
        /// Threshold checked in GetNumberOfNonWelvaFenContactsToDisplayInWelvaFenTab and reported
        /// by GetMinimumNumberOfWelvafenContacts.
        /// </summary>
        int MINIMAL_NUMBER_OF_WELVAFEN_CONTACTS_TO_NOT_DISPLAY_CONTACTS_FOR_INVITE = 2;
        int NUM_OF_NON_WELVAFEN_CONTACT_TO_DISPLAY_IN_WELVAFEN_TAB = 5;

        /// <summary>
        /// Held in memory only, so a change made through TurnOnOffTutorial lasts only as long as
        /// this instance.
        /// </summary>
        bool m_IsTutorialTurnedOn = true;

        ApplicationTutorialLogics()
        {

        }

        public int GetMinimumNumberOfWelvafenContacts(){ 
            return MINIMAL_NUMBER_OF_WELVAFEN_CONTACTS_TO_NOT_DISPLAY_CONTACTS_FOR_INVITE;
        }


        public static ApplicationTutorialLogics GetInstance()
        {
            if (_instance == null) {
                _instance = new ApplicationTutorialLogics ();
            }
            return _instance;
        }

        /// <summary>
        /// Switching the tutorial off does not clear the stored flags, so switching it back on
        /// exposes them again.
        /// </summary>
        public void TurnOnOffTutorial(bool turnOn)
        {
            m_IsTutorialTurnedOn = turnOn;
        }

        //PUBLIC FUNCTION
        public bool GetIsFirstTimeInApplication()
        {
            if (!m_IsTutorialTurnedOn)
                return false;

            return ApplicationTutorialSharedPreferences.GetIsFirstTimeInApplication ();
        }

        public void SetIsFirstTimeInApplication(bool isFirstTimeInApplication)
        {
            if (!m_IsTutorialTurnedOn)
                return;

            ApplicationTutorialSharedPreferences.SetIsFirstTimeInApplication (isFirstTimeInApplication);
        }

        public bool GetIsFirstTimeInContactTab()
        {
            if (!m_IsTutorialTurnedOn)
                return false;

            return ApplicationTutorialSharedPreferences.GetIsFirstTimeInContactTab ();
        }

        public void SetIsFirstTimeInContactTab(bool isFirstTimeInContactTab)
        {
            if (!m_IsTutorialTurnedOn)
                return;

            ApplicationTutorialSharedPreferences.SetIsFirstTimeInContactTab (isFirstTimeInContactTab);
        }

        public bool GetIsFirstTimeInRecentTab()
        {
            if (!m_IsTutorialTurnedOn)
                return false;

            return ApplicationTutorialSharedPreferences.GetIsFirstTimeInRecentTab ();
        }

        public void SetIsFirstTimeInRecentTab(bool isFirstTimeInContactTab)
        {
            if (!m_IsTutorialTurnedOn)
                return;

            ApplicationTutorialSharedPreferences.SetIsFirstTimeInRecentTab (isFirstTimeInContactTab);
        }

        public bool GetIsThirdTimeInApplication()
        {
            if (!m_IsTutorialTurnedOn)
                return false;

            return ApplicationTutorialSharedPreferences.GetIsThirdTimeInApplication ();
        }

        public void SetIsThirdTimeInApplication(bool isThirdTimeInApplication)
        {
            if (!m_IsTutorialTurnedOn)
                return;

            ApplicationTutorialSharedPreferences.SetIsThirdTimeInApplication (isThirdTimeInApplication);
        }

        public bool GetIsFirstCrunchClick()
        {
            if (!m_IsTutorialTurnedOn)
                return false;

            return ApplicationTutorialSharedPreferences.GetIsFirstCrunchClick();
        }

        public void SetIsFirstCrunchClick(bool isFirstCrunchClick)
        {
            if (!m_IsTutorialTurnedOn)
                return;

            ApplicationTutorialSharedPreferences.SetIsFirstCrunchClick(isFirstCrunchClick);
        }

        /// <summary>
        /// For example, with 1 WelvaFen contact the tab shows 5 non-WelvaFen contacts, and with 2
        /// or more it shows none.
        /// </summary>
        public int GetNumberOfNonWelvaFenContactsToDisplayInWelvaFenTab(int currentNumOfWelvaFenContacts)
        {
            if (!m_IsTutorialTurnedOn)
                return 0;

            //If we reach the minimal number of WelvafenContacts
            //Then don't Display non WelvaFen contants in WELVAFEN TAB So Return 0
            if (currentNumOfWelvaFenContacts >= MINIMAL_NUMBER_OF_WELVAFEN_CONTACTS_TO_NOT_DISPLAY_CONTACTS_FOR_INVITE)
                return 0;
            return NUM_OF_NON_WELVAFEN_CONTACT_TO_DISPLAY_IN_WELVAFEN_TAB;
        }

        /// <summary>
        /// Counts app openings and returns true only when the stored count becomes exactly 3.
        /// Openings one and two return false, the third returns true, and the fourth onward return
        /// false until ResetNumOfInsertsToApplication sets the count back to 0. While the switch is
        /// off, the count is not touched.
        /// </summary>
        public bool SetNumOfInsertsToApplication()
        {
            if (!m_IsTutorialTurnedOn)
                return false;

            int numOfInsertsToApplication = ApplicationTutorialSharedPreferences.GetNumberOfTimesOpenedTheApp() + 1;

            //Set The new number of InsertsToApplication
            ApplicationTutorialSharedPreferences.SetNumberOfTimesOpenedTheApp(numOfInsertsToApplication);

            //If this is the third time, return true, else return false
            if (ApplicationTutorialSharedPreferences.GetNumberOfTimesOpenedTheApp() == 3)
                return true;
            else
                return false;
        }

        public void ResetNumOfInsertsToApplication()
        {
            if (!m_IsTutorialTurnedOn)
                return;

            ApplicationTutorialSharedPreferences.SetNumberOfTimesOpenedTheApp(0);
        }

        // the tips of the tutorial notifications: 0 while a tip is still to be shown, 1 once it was shown
        const int MAXIMAL_NUMBER_OF_WELVAFEN_TIPS = 5;

        public int GetMaximalNumberOfWelvaFenTips()
        {
            return MAXIMAL_NUMBER_OF_WELVAFEN_TIPS;
        }

        /// <summary>
        /// Increments and saves the shown-tip counter whether or not the tutorial is on, with no
        /// upper bound here; for example, a stored 5 becomes 6 and 6 is returned.
        /// </summary>
        public int GetNumberOfNextWelvaFenTipIncreaseAndSave()
        {
            int numberOfNextTip = ApplicationTutorialSharedPreferences.GetNumberOfWelvaFenTipsShown() + 1;
            ApplicationTutorialSharedPreferences.SetNumberOfWelvaFenTipsShown(numberOfNextTip);
            return numberOfNextTip;
        }

        /// <summary>
        /// Sets the silent-mode, vibrate-mode, in-conversation and low-battery tips together. The
        /// popup and crunch tips keep their own state.
        /// </summary>
        public void SetIsContactUpdatedNeeded(bool isNeeded)
        {
            SetIsFirstTimeSilentModeNeeded(isNeeded);
            SetIsFirstTimeVibrateModeNeeded(isNeeded);
            SetIsFirstTimeInConversationNeeded(isNeeded);
            SetIsFirstTimeLowBatteryNeeded(isNeeded);
        }

        public int GetIsFirstTimeSilentModeNeeded()
        {
            // Returns the stored flag for this tip, or 1 (shown) while the tutorial is off, so no
            // tip appears while the switch is off.
            return m_IsTutorialTurnedOn ? ApplicationTutorialSharedPreferences.GetTipShown("SilentMode") : 1;
        }

        public void SetIsFirstTimeSilentModeNeeded(bool isNeeded)
        {
            // The stored value is the inverse of isNeeded, so passing true records the tip as
            // still to be shown.
            ApplicationTutorialSharedPreferences.SetTipShown("SilentMode", !isNeeded);
        }

        public int GetIsFirstTimeVibrateModeNeeded()
        {
            return m_IsTutorialTurnedOn ? ApplicationTutorialSharedPreferences.GetTipShown("VibrateMode") : 1;
        }

        public void SetIsFirstTimeVibrateModeNeeded(bool isNeeded)
        {
            ApplicationTutorialSharedPreferences.SetTipShown("VibrateMode", !isNeeded);
        }

        public int GetIsFirstTimeInConversationNeeded()
        {
            return m_IsTutorialTurnedOn ? ApplicationTutorialSharedPreferences.GetTipShown("InConversation") : 1;
        }

        public void SetIsFirstTimeInConversationNeeded(bool isNeeded)
        {
            ApplicationTutorialSharedPreferences.SetTipShown("InConversation", !isNeeded);
        }

        public int GetIsFirstTimeLowBatteryNeeded()
        {
            return m_IsTutorialTurnedOn ? ApplicationTutorialSharedPreferences.GetTipShown("LowBattery") : 1;
        }

        public void SetIsFirstTimeLowBatteryNeeded(bool isNeeded)
        {
            ApplicationTutorialSharedPreferences.SetTipShown("LowBattery", !isNeeded);
        }

        /// <summary>
        /// Not reset by SetIsContactUpdatedNeeded; it changes only through
        /// SetIsFirstTimeInPopupNotCrunchedNeeded.
        /// </summary>
        public int GetIsFirstTimeInPopupNotCrunchedNeeded()
        {
            return m_IsTutorialTurnedOn ? ApplicationTutorialSharedPreferences.GetTipShown("InPopupNotCrunched") : 1;
        }

        public void SetIsFirstTimeInPopupNotCrunchedNeeded(bool isNeeded)
        {
            ApplicationTutorialSharedPreferences.SetTipShown("InPopupNotCrunched", !isNeeded);
        }

        public int GetIsFirstTimeCrunchCameBackNeeded()
        {
            return m_IsTutorialTurnedOn ? ApplicationTutorialSharedPreferences.GetTipShown("CrunchCameBack") : 1;
        }

        public void SetIsFirstTimeCrunchCameBackNeeded(bool isNeeded)
        {
            ApplicationTutorialSharedPreferences.SetTipShown("CrunchCameBack", !isNeeded);
        }

        public int GetIsFirstTimeIWasCrunchedNeeded()
        {
            return m_IsTutorialTurnedOn ? ApplicationTutorialSharedPreferences.GetTipShown("IWasCrunched") : 1;
        }

        public void SetIsFirstTimeIWasCrunchedNeeded(bool isNeeded)
        {
            ApplicationTutorialSharedPreferences.SetTipShown("IWasCrunched", !isNeeded);
        }



	}
}
