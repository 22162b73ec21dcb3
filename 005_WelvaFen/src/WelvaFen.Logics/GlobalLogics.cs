using System;
using Android.Content;

namespace WelvaFen.Logics
{
    /// <summary>
    /// The program's Global with what the application registers at its start: its context and the types of its
    /// screens and services, which the logic starts without knowing the UI.
    /// </summary>
    public class GlobalLogics : Global
    {
        public static Type s_MainActivityType;
        public static Type s_RegistrationActivityType;
        public static Type s_WelvafenContactPopupType;
        public static Type s_BusinessPopupType;
        public static Type s_SmallBusinessPopupType;
        public static Type s_NotificationService;
        public static Type s_CrunchSmsService;
        public static Type s_VOIPDetectionSimpleServiceType;
        public static Type s_VOIPDetectionOptimizedServiceType;
        public static Type s_WidgetNotificationServiceType;
        public static Type s_ChangesInCalendarsEvents_Observer_Service;
        public static Type s_ChangesInCalendarsInstances_Observer_Service;

        public static void SetApplicationContext(Context context)
        {
            s_ApplicationContext = context;
        }
    }
}
