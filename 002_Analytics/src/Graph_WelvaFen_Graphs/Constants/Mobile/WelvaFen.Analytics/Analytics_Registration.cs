/*
 * Records registration-flow analytics: screen views through TrackScreen, and button or automatic
 * events under the category "Registration". Initialize receives the registration Activity. It
 * fills the shared MsKey if that is empty, replaces s_Tracker, and keeps the activity in
 * s_RegistrationActivity until Dispose clears it. Each TrackScreen* helper passes one fixed screen
 * name to TrackScreen, so its log lines wrap TrackScreen's own. Some events attach user-entered
 * values, such as the phone number or the SMS code, as custom dimensions.
 */
using Android.App;
using WelvaFen.Helpers;

namespace WelvaFen.Analytics
{
	public class Analytics_Registration : Analytics_Base 
	{
		public const string TAG = "Analytics_Registration";
		/// <summary>
		/// Initialize sets this field and Dispose resets it to null; these are the only two places
		/// it is written.
		/// </summary>
		private static Activity s_RegistrationActivity;

		/// <summary>
		/// This is the event category for every SendEvent call here, and also the label of the
		/// Registered event.
		/// </summary>
		private const string RegistrationName = "Registration";

		public static void Initialize(Activity registrationActivity)
		{
		    Logger.i(TAG, "Initialize Started");

            // The key is created from the activity only on first use; a key already made by
            // another analytics class is kept.
            MsKey = MsKey ?? CreateAnalyticsKey(registrationActivity);
            s_RegistrationActivity = registrationActivity;
		    s_Tracker = GoogleAnalyticsHelper.GetTracker(registrationActivity);

		    Logger.i(TAG, "Initialize Finished");
		}

		/// <summary>
		/// Accepts any screen name; the helpers below pass fixed names such as
		/// "Registration_Phone_Number_Entry".
		/// </summary>
		public static void TrackScreen(string screenName)
		{
            Logger.i(TAG, "TrackScreen Started");

            SetScreenNameAndSendAppView(screenName);

            Logger.i(TAG, "TrackScreen Finished");
		}

        /// <summary>
        /// Counts are sent as strings via ToString. For example, 250 contacts with 12 for the
        /// second count become the dimension values "250" and "12". Negative counts are sent
        /// unchanged.
        /// </summary>
        public static void Registered (int numOfContacts, int numOfWelvaFenContacts)
        {
            Logger.i(TAG, "Registered Started");

            SendEvent(RegistrationName, "Auto:Registered",
                RegistrationName, AnalyticsCustomDimension.NumOfContacts, numOfContacts.ToString(), 
                AnalyticsCustomDimension.NumOfWelvaFenContacts, numOfWelvaFenContacts.ToString(),
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "Registered Finished");
        }

        public static void GoFromRegistrationToApplication()
        {
            Logger.i(TAG, "GoFromRegistrationToApplication Started");

            SendEvent(RegistrationName, "Button:Lets_Start",
                null, AnalyticsCustomDimension.None, null, 
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "GoFromRegistrationToApplication Finished");
        }

        public static void HaveProblemInRegistration()
        {
            Logger.i(TAG, "HaveProblemInRegistration Started");

            SendEvent(RegistrationName, "Button:Have_Problem",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "HaveProblemInRegistration Finished");
        }

        /// <summary>
        /// The entered code travels as the Code dimension value with the label "Code"; no trimming
        /// or check happens here.
        /// </summary>
        public static void CodeEntered(string code)
        {
            Logger.i(TAG, "CodeEntered Started");

            SendEvent(RegistrationName, "Button:Complete_SMS_Code",
                "Code", AnalyticsCustomDimension.Code, code,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "CodeEntered Finished");
        }

        /// <summary>
        /// PhoneNumberEntered and PhoneNumberEdit send the same label and dimension and differ only
        /// in the action string.
        /// </summary>
        public static void PhoneNumberEntered(string phoneNumber)
        {
            Logger.i(TAG, "PhoneNumberEntered Started");

            SendEvent(RegistrationName, "Button:Complete_Phone_Number",
                "Phone Number", AnalyticsCustomDimension.PhoneNumber, phoneNumber,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "PhoneNumberEntered Finished");
        }

        public static void PhoneNumberEdit(string phoneNumber)
        {
            Logger.i(TAG, "PhoneNumberEdit Started");

            SendEvent(RegistrationName, "Button:Edit_Phone_Number",
                "Phone Number", AnalyticsCustomDimension.PhoneNumber, phoneNumber,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "PhoneNumberEdit Finished");
        }

        /// <summary>
        /// Sends "Button:Approve_Phone_Number" with no label and no dimensions.
        /// </summary>
        public static void PhoneNumberApproved()
        {
            Logger.i(TAG, "PhoneNumberApproved Started");

            SendEvent(RegistrationName, "Button:Approve_Phone_Number",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "PhoneNumberApproved Started");
        }

        /// <summary>
        /// Routes through TrackScreen, so one call writes four log lines: this method's start,
        /// TrackScreen's start and finish, then this method's finish.
        /// </summary>
        public static void TrackScreenComplete()
        {
            Logger.i(TAG, "TrackScreenComplete Started");

            TrackScreen("Registration_Complete");

            Logger.i(TAG, "TrackScreenComplete Finished");
        }

        public static void TrackScreenCompleteAfterCrunched()
        {
            Logger.i(TAG, "TrackScreenCompleteAfterCrunched Started");

            TrackScreen("Registration_Complete_After_Crunched");

            Logger.i(TAG, "TrackScreenCompleteAfterCrunched Finished");
        }

        /// <summary>
        /// This helper and the ones after it differ only in the fixed screen name each reports.
        /// </summary>
        public static void TrackScreenAutoValidation()
        {
            Logger.i(TAG, "TrackScreenAutoValidation Started");

            TrackScreen("Registration_Auto_Validation");

            Logger.i(TAG, "TrackScreenAutoValidation Finished");
        }

        public static void TrackScreenOpenScreen()
        {
            Logger.i(TAG, "TrackScreenOpenScreen Started");

            TrackScreen("Registration_Open_Screen");

            Logger.i(TAG, "TrackScreenOpenScreen Finished");
        }

        public static void TrackScreenManualValidation()
        {
            Logger.i(TAG, "TrackScreenManualValidation Started");

            TrackScreen("Registration_Manually_Validation");

            Logger.i(TAG, "TrackScreenManualValidation Finished");
        }

        public static void TrackScreenContactsSynchronization()
        {
            Logger.i(TAG, "TrackScreenContactsSynchronization Started");

            TrackScreen("Registration_Contacts_Synchronization");

            Logger.i(TAG, "TrackScreenContactsSynchronization Finished");
        }

        public static void TrackScreenPhoneNumberEntry()
        {
            Logger.i(TAG, "TrackScreenPhoneNumberEntry Started");

            TrackScreen("Registration_Phone_Number_Entry");

            Logger.i(TAG, "TrackScreenPhoneNumberEntry Finished");
        }

        /// <summary>
        /// Sends "Button:Take_Me_In" with no label and no dimensions.
        /// </summary>
        public static void TakeMeIn()
        {
            Logger.i(TAG, "TakeMeIn Started");

            SendEvent(RegistrationName, "Button:Take_Me_In", 
                null, AnalyticsCustomDimension.None, null, 
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "TakeMeIn Finished");
        }

        /// <summary>
        /// Only the stored activity is released; MsKey and s_Tracker are left as they are.
        /// </summary>
        public static void Dispose()
        {
            Logger.i(TAG, "Dispose Started");

            s_RegistrationActivity = null;

            Logger.i(TAG, "Dispose Finished");
        }
	}
}
