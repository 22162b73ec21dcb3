/*
 * Holds the key names and value strings used in Intent extras, so that senders and receivers refer
 * to the same text.
 */
namespace WelvaFen
{
    public static class IntentExtras
    {
        public const string EXTRAVALUE_WAS_CRUNCHED = "wascrunched";
        public const string EXTRAVALUE_MY_OWN_STATE_UPDATED = "myOwnStateUpdated";
        public const string EXTRAVALUE_UPDATED = "updated";
        public const string EXTRAVALUE_ALL_UPDATED = "allUpdated";

        public const string EXTRA_LOOKUPKEYS = "lookupkeys";
        /// <summary>
        /// The key text is "action", not "mainkey"; always look it up through this constant.
        /// </summary>
        public const string EXTRA_MAINKEY = "action";
        public const string EXTRA_NUMBER = "number";

        public const string EXTRA_MAINKEY_VALUE_SUM = "sum";
        public const string EXTRA_PHONE_NUMBER = "phonenumber";
        public const string EXTRA_USER_CHANGED = "UserChanged";
        public const string EXTRA_PASSED_OBJECT = "passedObject";
        public const string EXTRA_PASSED_OBJECT_TYPE = "passedObjectType";
        public const string EXTRA_PASSED_ADDITIONAL_INFO = "additionalInfo";
    }
}
