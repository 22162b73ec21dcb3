/*
 * Holds a contact, the kind of notification about them and the local time the object was created.
 * It also turns that kind into display text from the app's string resources.
 */
using Android.App;
using WelvaFen.Logics.Contacts;
using WelvaFen.Helpers;
using System;

namespace WelvaFen.Notifications
{
	class GCMNotificationData
	{
	   //**********************************************
	   private static string TAG = "GCMNotificationData";
	   //**********************************************


		public Contact Contact { get; set; }
		public NotificationType NotificationType { get; set; }
		public DateTime TimeStamp { get; set; }
		
		public GCMNotificationData(Contact contact, NotificationType notificationType)
		{
			Logger.i(TAG, "C'tor Started");
			this.Contact = contact;
			this.NotificationType = notificationType;
			this.TimeStamp = System.DateTime.Now;
			Logger.i(TAG, "C'tor Finished");
		}
		
		public string GetNotificationMessage()
		{
			Logger.i(TAG, "GetNotificationMessage Started");
			string message = string.Empty;
			// Only the crunched type and the two crunched-free types have text; any other type
			// returns an empty string. Both crunched-free types share the same availability
			// string.
			switch (this.NotificationType)
			{
			case NotificationType.YouWereCrunched:
				message += Application.Context.Resources.GetString(Resource.String.CrunchedYou);
				break;
			case NotificationType.CrunchedFreeTurnPhoneOn:
			case NotificationType.CrunchedFreeFinishedConversation:
				message += Application.Context.Resources.GetString(Resource.String.IsAvailable);
				break;
			}
			Logger.i(TAG, "GetNotificationMessage Finished");
			return message;
		}
	}
}
