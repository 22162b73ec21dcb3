using System;
using Android.Content;
using Android.Telephony;
using WelvaFen.Logics.Contacts;
using WelvaFen.Shared.Models;
using Android.Util;
using Java.IO;
using SharedCommuncationObjects;
using Android.App;
using Exception = System.Exception;
using Mindscape.Raygun4Net;
using WelvaFen.Helpers;
using WelvaFen;

namespace WelvaFen.PhoneState
{
    class BroadcastReceiver_PhoneState_ConversationHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        public BroadcastReceiver_PhoneState_ConversationHandler(Context context, Intent intent)
            : base(context, intent){}
        public override void Handle()
        {
            if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) return;

            var state = Intent.GetStringExtra("state");
            State.Extra = state;

            RealPhoneState.Instance.PreviousStateEnum = RealPhoneState.Instance.CurrentStateEnum;
            
            var service = new Intent(Context, typeof (IntentService_PhoneState_Conversation));
            service.PutExtra(IntentService_PhoneState_Base.Action, state);

            switch (state)
            {
                case "RINGING":
                    RealPhoneState.Instance.CurrentStateEnum = RealPhoneStateEnum.Ringing;
                    var callingNumber = Intent.GetStringExtra(TelephonyManager.ExtraIncomingNumber);

                    service.PutExtra(IntentService_PhoneState_Conversation.CallingNumber, callingNumber);
                    Context.StartService(service);
                    break;
                case "OFFHOOK":
                    RealPhoneState.Instance.CurrentStateEnum = RealPhoneStateEnum.OffHook;
                    if (RealPhoneState.Instance.PreviousStateEnum == RealPhoneStateEnum.Ringing)
                        break;

                    Context.StartService(service);
                    break;
                case "IDLE":

                    RealPhoneState.Instance.CurrentStateEnum = RealPhoneStateEnum.Idle;

                    Context.StartService(service);
                    break;
            }
        }
    }

    class BroadcastReceiver_PhoneState_PopupHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        public BroadcastReceiver_PhoneState_PopupHandler(Context context, Intent intent)
            : base(context, intent){}
        public override void Handle()
        {
            if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) return;

            var service = new Intent(Context, WelvaFen.Global.s_PopupType);
            var number = Intent.GetStringExtra(Intent.ExtraPhoneNumber);

            if (Android.Text.TextUtils.IsEmpty(number))
                return;

            service.PutExtra("view", "start");
            service.PutExtra("outGoingNumber", number);
            Context.StartService(service);
        }
    }

    [Service]
    internal class IntentService_PhoneState_Conversation : IntentService_PhoneState_Base
    {
        public const string CallingNumber = "CallingNumber";
        private bool isInConversation;

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                var state = intent.GetStringExtra(Action);
                switch (state)
                {
                    case "OFFHOOK":
                        if (RealPhoneState.Instance.PreviousStateEnum == RealPhoneStateEnum.Idle)
                            isInConversation = true;
                        else
                            return;
                        break;
                    case "RINGING":
                        isInConversation = true;
                        break;
                    case "IDLE":
                        isInConversation = false;

                        var service = new Intent(Application, WelvaFen.Global.s_PopupType);
                        service.PutExtra("view", "stop");
                        Application.StartService(service);

                        break;
                }
                UpdateServerAndLocalDB(intent);
            }
            catch (Exception ex)
            {
                if(RaygunClient.Current!=null)
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
            }
        }

        protected override void AddPendingAction()
        {
        }

        protected override void UpdateLocalDb(Intent intent)
        {
            user.ConversationMode = isInConversation ? ConversationMode.Conversation : ConversationMode.NoConversation;
            user.LastRecordDate = System.DateTime.Now;
            UserUtils.User = user;
        }
    }
}
