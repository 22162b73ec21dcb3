using Android.Content;
using Android.App;
using Thread = Java.Lang.Thread;
using WelvaFen.Helpers;
using Mindscape.Raygun4Net;
using WelvaFen.PhoneState;
using System;

namespace WelvaFen.Notifications
{
    class GCMNotification_Handler_PleaseReconnect : GCMNotification_BaseHandler
    {
        private readonly Context _context;

        public GCMNotification_Handler_PleaseReconnect(Context context, Intent intent) : base(context, intent)
        {
            _context = context;
        }

        public override void Handle()
        {
            if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) { return; }

            try
            {
                Global.Resources.ServerAccessLayer.States.UpdateFullState(_context, UserUtils.User.GetStateByBitsRequest(_context));
                if (RealPhoneState.Instance.CurrentStateEnum == RealPhoneStateEnum.Ringing || RealPhoneState.Instance.CurrentStateEnum == RealPhoneStateEnum.OffHook)
                {
                    _context.StartService(new Intent(_context, typeof(ReconnectService)));
                }
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }
        }

        [Service]
        private class ReconnectService : IntentService
        {
            protected override void OnHandleIntent(Intent intent)
            {
                try
                {
                    while (true)
                    {
                        Thread.Sleep(60000);
                        if (RealPhoneState.Instance.CurrentStateEnum != RealPhoneStateEnum.Ringing && RealPhoneState.Instance.CurrentStateEnum != RealPhoneStateEnum.OffHook)
                        {
                            return;
                        }
                        if (Global.Resources.ServerAccessLayer.Server.IsInternetOn(this))
                        {
                            try
                            {
                                Global.Resources.ServerAccessLayer.States.UpdateFullState(this, UserUtils.User.GetStateByBitsRequest(this));
                            }
                            catch (Exception ex)
                            {
                                if (RaygunClient.Current != null)
                                {
                                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (RaygunClient.Current != null)
                    {
                        RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                    }
                }
            }
        }
    }
}
