/*
 * Holds the Intent action strings. One is the Android platform's broadcast for an incoming SMS;
 * the rest are app-defined actions for refreshing the main activity and for widget contact
 * operations and display changes.
 */
namespace WelvaFen
{
    public static class IntentAction
    {
        /// <summary>
        /// Must match the platform's action text exactly, or a receiver filtering on it never
        /// fires.
        /// </summary>
        public const string ANDROID_SMS_RECEIVED = "android.provider.Telephony.SMS_RECEIVED";
        public const string WELVAFEN_UPDATE_MAINACTIVITY = "updateMainActivity";
        public const string WELVAFEN_UPDATE_CONTACT_MAINACTIVITY = "WelvafenUpdateContactMainActivity";

        /// <summary>
        /// App-defined values; the sender and the receiver must use the same constant, because
        /// action matching compares the strings exactly.
        /// </summary>
        public const string WIDGET_CONTACT_OPERATION_CALL = "Widget_ContactOperation_Call";
        public const string WIDGET_CONTACT_OPERATION_SEND_SMS = "Widget_ContactOperation_SendSMS";
        public const string WIDGET_CONTACT_OPERATION_SEND_WHATSAPP = "Widget_ContactOperation_SendWhatsApp";
        public const string WIDGET_CONTACT_OPERATION_SEND_EMAIL = "Widget_ContactOperation_SendEmail";
        public const string WIDGET_CONTACT_OPERATION_TOGGLE_CRUNCH = "Widget_ContactOperation_ToggleCrunch";
        public const string WIDGET_DISPLAY_CLOSE_MORE_CONTACTS = "WidgetDisplayCloseMoreContacts";
        public const string WIDGET_DISPLAY_CONTACT_DETAILS = "WidgetDisplayContactDetails";
        public const string WIDGET_DISPLAY_CONTACTS_LIST = "WidgetDisplayContactsList";
        public const string WIDGET_DISPLAY_MORE_CONTACTS = "WidgetDisplayMoreContacts";
        public const string WIDGET_DISPLAY_OPEN_WIDGET_SETTINGS = "WidgetDisplayOpenWidgetSettings";
    }
}
