/*
 * Base class for the push handlers. The factory creates a subclass with the service's context and
 * the push intent, and the service then calls Handle on it once. Subclasses read the intent's
 * extras through the protected fields. GetDeviceType reads the device type carried as JSON in the
 * AdditionalInfo extra.
 */
using System;
using Android.Content;
using Android.Text;
using WelvaFen.Helpers;

using SharedCommuncationObjects;
using WelvaFen.Logics.ApplicationTutorial;

using WelvaFen.Logics.Contacts;



namespace WelvaFen.Notifications
{
	abstract class GCMNotification_BaseHandler
	{
		//**********************************************
		private static string TAG = "GCMNotification_BaseHandler";
	    //**********************************************


		protected Context m_Context;
		protected Intent m_Intent;

		// the names the older handlers use for the context, the intent and the contact-update broadcast
		protected Context context { get { return m_Context; } }
		protected Intent intent { get { return m_Intent; } }
		protected const string broadcastUpdateContactString = IntentAction.WELVAFEN_UPDATE_CONTACT_MAINACTIVITY;
		
		private static int _notificationId = 0;
		/// <summary>
		/// Process-wide counter. Each read returns the current value and then increments it, so
		/// reads give 0, 1, 2 and so on until the process restarts.
		/// </summary>
		public static int NotificationId {
			get { return _notificationId++; }
		}
		
		protected GCMNotification_BaseHandler (Context context, Intent intent)
		{
			this.m_Context = context;
			this.m_Intent = intent;
		}

		public abstract void Handle ();

		/// <summary>
		/// Returns null when the extra is missing or empty, when the JSON cannot be parsed (the
		/// error is logged), or when it parses to null.
		/// </summary>
		protected string GetDeviceType()
        {
            Logger.i(TAG, "GetDeviceType Started");
            string additionalInfo = m_Intent.GetStringExtra("AdditionalInfo");
            if (TextUtils.IsEmpty(additionalInfo))
            {
                Logger.i(TAG, "GetDeviceType Finished - no additional info");
                return null;
            }
            try
            {
                var info = JsonConverter.DeserializeObject<UserAddedToWelvaFenAdditionalInfo>(additionalInfo);
                if (info != null)
                {
                    var deviceType = info.DeviceType;
                    Logger.i(TAG, "GetDeviceType Finished - returning device type");
                    return deviceType;
                }
            }
            catch (System.Exception e)
            {
                Logger.e(TAG, "GetDeviceType Failed", e);
            }
            Logger.i(TAG, "GetDeviceType Finished - returning null");
            return null;
        }
	}
}
