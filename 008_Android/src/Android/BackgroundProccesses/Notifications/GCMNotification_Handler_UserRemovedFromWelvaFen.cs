/*
 * Handles a push listing users who left the app. The message extra holds comma-separated
 * normalized phone numbers, and each one is deleted from the local app-contacts table. Then one
 * update broadcast per number tells a running main screen that the number is no longer an app
 * user.
 */
using Android.Content;
using System.Linq;

using WelvaFen.DAL;

using System.Collections.Generic;
using WelvaFen.Helpers;

namespace WelvaFen.Notifications
{
	class GCMNotification_Handler_UserRemovedFromWelvaFen : GCMNotification_BaseHandler
	{

		//************************************************
		private const string TAG = "GCMNotification_Handler_UserRemovedFromWelvaFen";
		//************************************************

	    public GCMNotification_Handler_UserRemovedFromWelvaFen(Context context, Intent intent) : base(context, intent)
	    {
	    }

	    public override void Handle()
		{
			Logger.i(TAG, "Handle Started");
		    try
		    {
				// A missing or empty message returns before any deletion or broadcast.
				if (string.IsNullOrEmpty(m_Intent.GetStringExtra("message")))
				{
					return;
				}
		        // For example, "111,222" becomes ["111", "222"]; entries are used as they are,
		        // without trimming.
		        List<string> phoneNumbers = m_Intent.GetStringExtra("message").Split(',').ToList();

				if(!phoneNumbers.IsNullOrEmpty())
				{
					phoneNumbers.ForEach(WelvaFenDB_WelvaFenContacts.DeleteWelvaFenContactByNormalizedPhoneNumber);
					UpdateApplicationIfActive(phoneNumbers, false);
				}
			}
            catch (System.Exception e)
            {
                Logger.e(TAG, "Handle Failed", e);
                Raygun.SendHandledException(e);
            }
            Logger.i(TAG, "Handle Finished");
        }

	    private void UpdateApplicationIfActive(List<string> phoneNumbers, bool isInWelvaFen)
	    {
            Logger.i(TAG, "UpdateApplicationIfActive Started");
            // Sends one broadcast per phone number, carried in the phonenumber extra. The silent
            // user-added handler instead sends one broadcast with a list of lookup keys.
            foreach (string phoneNumber in phoneNumbers)
            {
                var updateIntent = new Intent("WelvafenUpdateContactMainActivity");
                updateIntent.PutExtra("action", "updated");
                updateIntent.PutExtra("phonenumber", phoneNumber);
                updateIntent.PutExtra("passedObject", isInWelvaFen);
                updateIntent.PutExtra("passedObjectType", "IsInWelvaFen");
                m_Context.SendBroadcast(updateIntent);
            }
            Logger.i(TAG, "UpdateApplicationIfActive Finished");
        }
	}
}
