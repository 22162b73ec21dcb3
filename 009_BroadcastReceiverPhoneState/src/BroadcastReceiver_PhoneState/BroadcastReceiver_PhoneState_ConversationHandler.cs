/*
 * Follows call state from telephony broadcasts. The handler moves the current state into
 * PreviousStateEnum on the shared RealPhoneState singleton, sets the new current state and starts
 * IntentService_PhoneState_Conversation with the raw state string. The service re-reads that
 * singleton and sets its conversation flag. On ringing it may forward a number to an SMS service,
 * and on hang-up it sends stop requests to the popup services. It then writes the conversation
 * mode through the base UpdateServerAndLocalDB.
 */
using Android.App;
using Android.Content;
using Android.Telephony;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.MyProfile;
using SharedCommuncationObjects;

namespace WelvaFen.PhoneState
{
    internal class BroadcastReceiver_PhoneState_ConversationHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        readonly static string TAG = "BroadcastReceiver_PhoneState_ConversationHandler";
        /// <summary>
        /// Static, so it survives across handler instances; it is set only on a ringing broadcast
        /// and is null when that broadcast carried no number.
        /// </summary>
        private static string incomingNumber;

        public BroadcastReceiver_PhoneState_ConversationHandler(Context context, Intent intent)
            : base(context, intent)
        {
            Logger.i(TAG, "C'tor Called");
        }

        public override void Handle()
        {
            Logger.i(TAG, "Handle Started");
            string phoneState = Intent.GetStringExtra(TelephonyManager.ExtraState);
            State.Extra = phoneState;
            // Must run before CurrentStateEnum is overwritten below; otherwise both fields would
            // hold the new state and every transition check would see no change.
            RealPhoneState.Instance.PreviousStateEnum = RealPhoneState.Instance.CurrentStateEnum;

            Intent serviceIntent = new Intent(m_Context, typeof(IntentService_PhoneState_Conversation));
            serviceIntent.PutExtra(IntentService_PhoneState_Conversation.Action, phoneState);
          
            // A null or unrecognised state matches no case: no service starts and CurrentStateEnum
            // keeps its value, which PreviousStateEnum now also holds.
            switch (phoneState)
            {
                case TelephonyManager.ExtraStateOffhook: // out going
                    RealPhoneState.Instance.CurrentStateEnum = RealPhoneStateEnum.Offhook;
                    // Offhook right after Ringing is an answered incoming call and starts nothing;
                    // after any other state, such as Idle, the service starts.
                    if (RealPhoneState.Instance.PreviousStateEnum != RealPhoneStateEnum.Ringing)
                    {
                        m_Context.StartService(serviceIntent);
                    }
                    break;
                case TelephonyManager.ExtraStateIdle: // hang up
                    {
                        RealPhoneState.Instance.CurrentStateEnum = RealPhoneStateEnum.Idle;
                        m_Context.StartService(serviceIntent);
                        if (WelvaFenSharedPreferences.GetNeedToResyncBusinessNumbers())
                        {
               
                            WelvaFen.Logics.BusinessPopup.BusinessPopupLogics.GetInstance().GetBusinessPhoneNumbersFromServer(m_Context); 
                        }
                        break;
                    }
                case TelephonyManager.ExtraStateRinging: // in coming call
                    RealPhoneState.Instance.CurrentStateEnum = RealPhoneStateEnum.Ringing;
                    // The number goes to the service only when a call rings while the phone is
                    // already Offhook, that is, during another call.
                    incomingNumber = Intent.GetStringExtra("incoming_number");
                    if (RealPhoneState.Instance.PreviousStateEnum == RealPhoneStateEnum.Offhook)
						serviceIntent.PutExtra(IntentService_PhoneState_Conversation.CALLING_NUMBER, incomingNumber);
                    m_Context.StartService(serviceIntent);
                    break;
            }

            Logger.i(TAG, "Handle Finished");
        }
    }

    [Service]
    internal class IntentService_PhoneState_Conversation : IntentService_PhoneState_Base
    {
        readonly static string TAG = "IntentService_PhoneState_Conversation";
        public const string CALLING_NUMBER = "CallingNumber";
        /// <summary>
        /// Set in OnHandleIntent and read by UpdateLocalDb in the same call; an unmatched action
        /// string leaves its earlier value, which is false for a new instance.
        /// </summary>
        private bool isInConversation;

		protected override void OnHandleIntent(Intent intent)
		{
			Logger.i(TAG, "OnHandleIntent Started");
			try
			{
                var data = intent.GetStringExtra(IntentService_PhoneState_Conversation.Action);

                switch (data)
                {
                    case TelephonyManager.ExtraStateOffhook: // out going
                        // The singleton is read at handling time, not broadcast time. Offhook
                        // after anything but Idle returns here, skipping the profile and server
                        // update and the finished log line.
                        if (RealPhoneState.Instance.PreviousStateEnum == RealPhoneStateEnum.Idle)
                        {
                            isInConversation = true;
                            break;
                        }
                        return;
                    case TelephonyManager.ExtraStateRinging: // in coming call
						isInConversation = true;
						// The number is present only after an Offhook to Ringing transition;
						// forwarding it also needs the setting enabled and an SMS service type
						// registered.
						string number = intent.GetStringExtra(CALLING_NUMBER);

                        //Send number to the SMS service
						if (!string.IsNullOrEmpty(number) && InitSettings.getInstance(this).getBooleanValue(InitSettingsConsts.SETTINGS_CRUNCH_SMS_ALLOWED)
						    && GlobalLogics.s_CrunchSmsService != null)
						{
							var intentSrvice = new Intent(Application, GlobalLogics.s_CrunchSmsService);
							intentSrvice.PutExtra("incomingNumber", number);
							StartService(intentSrvice);
						}
                        break;
                    case TelephonyManager.ExtraStateIdle: // hang up
                        // Each registered popup type gets a stop request and null types are
                        // skipped; the small business popup gets the same stop_BusinessPopupType
                        // value as the large one.
                        isInConversation = false;
                        // Stop services which use the in-call popups
                        if (GlobalLogics.s_WelvafenContactPopupType != null)
                        {
                            var intentService = new Intent(Application, GlobalLogics.s_WelvafenContactPopupType);
                            intentService.PutExtra("view", "stop_WelvafenContactPopupType");
                            StartService(intentService);
                        }

                        if (GlobalLogics.s_BusinessPopupType != null)
                        {
                            var intentService = new Intent(Application, GlobalLogics.s_BusinessPopupType);
                            intentService.PutExtra("view", "stop_BusinessPopupType");
                            StartService(intentService);
                        }

                        if (GlobalLogics.s_SmallBusinessPopupType != null)
                        {
                            var intentService = new Intent(Application, GlobalLogics.s_SmallBusinessPopupType);
                            intentService.PutExtra("view", "stop_BusinessPopupType");
                            StartService(intentService);
                        }
                        if (WelvaFenSharedPreferences.GetNeedToResyncBusinessNumbers())
                        {
                            WelvaFen.Logics.BusinessPopup.BusinessPopupLogics.GetInstance().GetBusinessPhoneNumbersFromServer(this);   
                        }

                        break;
                }

                // Reached for Ringing, Idle, Offhook after Idle and unmatched strings; the local
                // write runs before the full state is sent.
                UpdateServerAndLocalDB(intent);
            }
            catch (System.Exception err)
            {
                Logger.e(TAG, "OnHandleIntent Failed", err);
                Raygun.SendHandledException(err);
            }
            Logger.i(TAG, "OnHandleIntent Finished");
        }

        protected override void AddPendingAction()
        {
            Logger.i(TAG, "AddPendingAction Called");
        }

        protected override void UpdateLocalDb(Intent intent)
        {
            Logger.i(TAG, "UpdateLocalDb Started");

            // The user is assigned back to UserUtils.User before the base class builds the server
            // request from UserUtils.User, and then profile listeners are notified.
            m_User.ConversationMode = isInConversation ? ConversationMode.Conversation : ConversationMode.NoConversation;
            m_User.LastRecordDate = System.DateTime.Now;
            UserUtils.User = m_User;
            MyProfileCallbacksUpdater.Update_MyProfilePropertiesWereUpdated();

            Logger.i(TAG, "UpdateLocalDb Finished");
        }
    }
}
