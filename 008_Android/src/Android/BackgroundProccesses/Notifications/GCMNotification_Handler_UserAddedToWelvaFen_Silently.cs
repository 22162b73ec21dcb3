/*
 * Handles a silent user-added push. It marks the contacts matching the phone number in the message
 * extra as app users, together with the device type read from AdditionalInfo. It then broadcasts
 * their lookup keys so a running main screen can update them. This handler posts no notification
 * itself.
 */
using Android.Content;
using System.Linq;
using WelvaFen.Logics.Contacts;

using SharedCommuncationObjects;
using WelvaFen.Helpers;

namespace WelvaFen.Notifications
{
	class GCMNotification_Handler_UserAddedToWelvaFen_Silently : GCMNotification_BaseHandler
	{

	    //************************************************
	    private const string TAG = "GCMNotification_Handler_UserAddedToWelvaFen_Silently";
		//************************************************

	    public GCMNotification_Handler_UserAddedToWelvaFen_Silently(Context context, Intent intent) : base(context, intent)
	    {
	    }

	    public override void Handle()
		{
			Logger.i(TAG, "Handle Started");

		    try
		    {
		        string phoneNumber = m_Intent.GetStringExtra("message");
		        string deviceType = GetDeviceType();
		    
		        var contacts = ContactsLogics.GetInstance().SetContactAsWelvaFen(m_Context, phoneNumber, deviceType);
				// A null result ends Handle early with no broadcast, and the finish log line is
				// skipped too.
				if (contacts == null)
					return;
		        var lookupKeys = contacts.Select(x => x.LookupKey).ToList();
		        UpdateApplicationIfActive(lookupKeys, true, deviceType);
		    }
		    catch (System.Exception e)
		    {
		        Logger.e(TAG, "Handle Failed", e);
                Raygun.SendHandledException(e);
		    }
		    Logger.i(TAG, "Handle Finished");
		}

	    /// <summary>
	    /// Sends one broadcast for all lookup keys. The flag goes in passedObject, with
	    /// passedObjectType naming it IsInWelvaFen; the device type may be null.
	    /// </summary>
	    private void UpdateApplicationIfActive(System.Collections.Generic.List<string> lookupKeys, bool isInWelvaFen, string deviceType)
	    {
            Logger.i(TAG, "UpdateApplicationIfActive Started");
	        var updateIntent = new Intent("WelvafenUpdateContactMainActivity");
	        updateIntent.PutExtra("action", "updated");
	        updateIntent.PutStringArrayListExtra("lookupkeys", lookupKeys);
	        updateIntent.PutExtra("passedObject", isInWelvaFen);
	        updateIntent.PutExtra("additionalInfo", deviceType);
            updateIntent.PutExtra("passedObjectType", "IsInWelvaFen");
	        m_Context.SendBroadcast(updateIntent);
            Logger.i(TAG, "UpdateApplicationIfActive Finished");
        }
	}
}
