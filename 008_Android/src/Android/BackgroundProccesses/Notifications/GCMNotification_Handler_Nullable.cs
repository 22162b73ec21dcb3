/*
 * Handler that does nothing, used for custom and unknown push message types.
 */
using Android.Content;

namespace WelvaFen.Notifications
{
	class GCMNotification_Handler_Nullable : GCMNotification_BaseHandler
	{
	    public GCMNotification_Handler_Nullable(Context context, Intent intent) : base(context, intent)
	    {
	    }
	    
	    public override void Handle ()
		{
		}
	}
}
