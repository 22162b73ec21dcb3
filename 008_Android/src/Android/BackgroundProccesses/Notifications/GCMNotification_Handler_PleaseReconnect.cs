using WelvaFen.PhoneState;
using WelvaFen.Helpers;

using WelvaFen.Logics.MyProfile;
using Android.App;
using Android.Content;

namespace WelvaFen.Notifications
{
	class GCMNotification_Handler_PleaseReconnect : GCMNotification_BaseHandler
	{
		private const string TAG = "GCMNotification_Handler_PleaseReconnect";

		public GCMNotification_Handler_PleaseReconnect(Android.Content.Context context, Intent intent) : base(context, intent)
	    {
	    }

		public override void Handle()
		{
			Logger.i(TAG, "Handle Started");
			try
			{
				//We should send our state to the server.
				//The server might have lost our other device state,
				//and this will allow it to continue its logics 
				Global.ServerAccessLayer.MyFullState.SendMyFullStateToServer(m_Context, UserUtils.User.GetStateByBitsRequest(m_Context, false, false));

				if (RealPhoneState.Instance.CurrentStateEnum == RealPhoneStateEnum.Offhook ||
				    RealPhoneState.Instance.CurrentStateEnum == RealPhoneStateEnum.Ringing)
				{
					m_Context.StartService(new Intent(m_Context, typeof(ReconnectService)));
				}
			}
			catch (Java.Lang.Exception e)
			{
				Logger.i(TAG, "Handle Failed");
				Raygun.SendHandledException(e);
			}
			Logger.i(TAG, "Handle Finished");
		}

		// This service is used to send the full phone state (to the other device id) every
		// minute (until the call is over).
		// The goal of this mechanism is to recover a situation of losing the full state by
		// the server. If the server lost a state, and the phone is ringing, it will receive the 
		// full state instantly (this is the mechanism explained in "GCMNotification_Handler_PleaseReconnect").
		// The reason why we need to send the full phone state every minute is in case there were two
		// devices - the other device may also have lost the state.
		//*******************************
		[Service]
		private class ReconnectService : IntentService
		{
			//**= = = = = = = = = = = = = =
			private const string TAG = "ReconnectService";
			//**= = = = = = = = = = = = = =

		    protected override void OnHandleIntent(Intent intent)
			{
				Logger.i(TAG, "OnHandleIntent Started");
				try
				{
					while (true)
					{
						Java.Lang.Thread.Sleep(1 * 60000); // 1 minute

						if (RealPhoneState.Instance.CurrentStateEnum != RealPhoneStateEnum.Offhook &&
						    RealPhoneState.Instance.CurrentStateEnum != RealPhoneStateEnum.Ringing)
						{
							Logger.i(TAG, "OnHandleIntent Finished - not ringing, not offhook");
							return;
						}
						if (DeviceUtils.IsConnectedToInternet(this))
						{
							try
							{
								Global.ServerAccessLayer.MyFullState.SendMyFullStateToServer(this,
																							 UserUtils.User.GetStateByBitsRequest(this, false, false));
							}
							catch(Java.Lang.Exception e)
							{
								Logger.e (TAG, "OnHandleIntent 1 Failed", e);
								Raygun.SendHandledException(e);
							}
						}
					}
				}
				catch (Java.Lang.Exception e)
				{
					Logger.e(TAG, "OnHandleIntent Failed 2", e);
					Raygun.SendHandledException(e);
				}
				Logger.i(TAG, "OnHandleIntent Finished");
			}
		}
	}
}
