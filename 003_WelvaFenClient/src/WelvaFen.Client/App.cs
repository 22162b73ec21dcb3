/*
 * Android application class that, when the process starts, gives its context to GlobalLogics,
 * initializes settings, and then stores the client's popup, notification, SMS, activity,
 * VOIP-detection, widget and calendar-observer types in static GlobalLogics fields so other code
 * can refer to them by type.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Crunches;
using WelvaFen.Logics.Notifications;
using WelvaFen.Logics.PhoneStates.PhoneState;
using WelvaFen.Notifications;
using WelvaFen.UI;
using WelvaFen.UI.Popup;
using Android.Util;
using WelvaFen.UI.Registration;
using WelvaFen.Logics.Calendar;
using WelvaFen.UI.Widget;

namespace WelvaFen.Client
{
    /// <summary>
    /// The attribute generates the application entry in the Android manifest, making this the class
    /// created for the app process, with this theme, icon and label.
    /// </summary>
    [global::Android.App.ApplicationAttribute (Theme="@style/AppTheme", Icon="@drawable/icon_welvafen", Label="WelvaFen")]
	public class WelvaFenApplication : BaseWelvaFenApplication
	{
		static string TAG = "WelvaFenApplication";

		/// <summary>
		/// Xamarin.Android needs this JNI-handle constructor to build the managed wrapper when
		/// Android creates the application.
		/// </summary>
		public WelvaFenApplication (IntPtr handle, JniHandleOwnership transfer) 
			: base (handle, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();
			Logger.i( TAG, "OnCreate Started" );
			GlobalLogics.SetApplicationContext( this.ApplicationContext );

			InitSettings.getInstance( this.ApplicationContext );

			// These lines only record Type objects and start nothing; they run after the context
			// and settings calls above.
			GlobalLogics.s_WelvafenContactPopupType = typeof(PersonalPopup_View_Service);
			GlobalLogics.s_BusinessPopupType = typeof(BusinessPopup_View_Service);
			GlobalLogics.s_SmallBusinessPopupType = typeof( BusinessSmallPopup_View_Service );
			
			GlobalLogics.s_NotificationService = typeof( NotificationButtonClickHandlerService );
			GlobalLogics.s_CrunchSmsService = typeof( CrunchSmsService );
			GlobalLogics.s_MainActivityType = typeof( MainActivity );
			GlobalLogics.s_RegistrationActivityType = typeof( RegistrationActivity );

			GlobalLogics.s_VOIPDetectionSimpleServiceType = typeof( Voip_Service_Simple );
			GlobalLogics.s_VOIPDetectionOptimizedServiceType = typeof( Voip_Service_Optimize );

            GlobalLogics.s_WidgetNotificationServiceType = typeof(WidgetNotificationService);
            GlobalLogics.s_ChangesInCalendarsEvents_Observer_Service = typeof(ChangesInCalendarsEvents_Observer_Service);
            GlobalLogics.s_ChangesInCalendarsInstances_Observer_Service = typeof(ChangesInCalendarsInstances_Observer_Service);
			Logger.i( TAG, "OnCreate Finished" );
		}

	}
}
