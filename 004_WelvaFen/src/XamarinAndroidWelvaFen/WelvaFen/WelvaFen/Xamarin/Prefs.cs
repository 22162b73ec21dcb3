/*
 * Holds the preference key names, the "true" and "false" strings stored under some keys, the
 * paused and resumed values, and the RegistrationStage strings. Keeping them as constants means
 * every reader and writer of a setting uses the same key text.
 */
using System.Security.Cryptography.X509Certificates;

namespace WelvaFen
{
    public static class Prefs
    {
        /// <summary>
        /// Stored and compared as text, so a reader must match these exact lowercase strings rather
        /// than parse a bool.
        /// </summary>
        public const string TRUE = "true";
        public const string FALSE = "false";

        public const string SHORTCUT_CREATED = "ShortcutCreated";
        public const string KEY_IS_ON_PAUSE = "isOnPause";
        /// <summary>
        /// Written and read as plain strings; any other stored text matches neither constant.
        /// </summary>
        public const string VALUE_PAUSED = "paused";
        public const string VALUE_RESUMED = "resumed";
        public const string KEY_USER_GCM_CODE = "usergcmcode";
        public const string KEY_USER_GCM_CODE_WAS_ALREADY_SENT_TO_SERVER = "usergcmcode_wasalreadysenttoserver";
        public const string KEY_WAS_VERIFY_CODE_SENT_TO_USER = "wasVerifyCodeSentToUser";
        public const string KEY_USER_SETTINGS = "userSettings";
        public const string REGISTRATION_STAGE = "registrationStage";
        public const string DENSITY = "density";
        public const string IS_POPUP_RUNNING = "isPopUpRunning";
        public const string USER_START_TIME_FOR_48_HOURS = "startTimeFor48Hours";
    }

    /// <summary>
    /// Stage names held as strings, so a saved stage is recognised only by exact comparison with
    /// these constants.
    /// </summary>
    public static class RegistrationStage
    {
        public const string START = "";
        public const string SERVER_SENT_VERIFICATION_CODE = "serverSentVerificationCode";
        public const string SERVER_APPROVED_VERIFICATION_CODE = "serverApprovedVerificationCode";
        public const string STARTED_READING_CONTACTS = "startedReadingContacts";
        public const string FINISHED_READING_CONTACTS = "finishedReadingContacts";
        public const string STARTED_SYNCHING_CONTACTS = "startedSynchingContacts";
        public const string FINISHED_SYNCHING_CONTACTS = "finishedSynchingContacts";
    }
}
