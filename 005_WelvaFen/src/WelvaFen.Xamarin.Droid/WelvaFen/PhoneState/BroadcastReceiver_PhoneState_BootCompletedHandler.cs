using System;
using Android.Content;
using WelvaFen.Logics.Contacts;
using WelvaFen.Shared.Models;

using Exception = System.Exception;
using Android.App;
using Android.Content.PM;
using Android.OS;
using WelvaFen.Helpers;
using WelvaFen;
using Android.Util;
using Java.IO;
using SharedCommuncationObjects;
using Mindscape.Raygun4Net;

namespace WelvaFen.PhoneState
{
    class BroadcastReceiver_PhoneState_BootCompletedHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        public BroadcastReceiver_PhoneState_BootCompletedHandler(Context context, Intent intent)
            : base(context, intent){}
        public override void Handle()
        {

            if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) return;

            var bootCompletedService = new Intent(Context, typeof(IntentService_PhoneState_BootCompleted));
            Context.StartService(bootCompletedService);

            // if we restart we need also also to start the contact observer service
            var contactObserverService = new Intent(Context, typeof(ChangesInContacts_Observer_Service));
            Context.StartService(contactObserverService);
        }
    }

    [Service]
    internal class IntentService_PhoneState_BootCompleted : IntentService_PhoneState_Base
    {

        public override void OnCreate()
        {
            base.OnCreate();
        }

        protected override void OnHandleIntent(Intent intent)
        {
            UpdateServerAndLocalDB(intent);
        }

        protected override void AddPendingAction()
        {
        }

        protected override SharedCommuncationObjects.BaseResponse UpdateServer()
        {
            var fullStateSender = new FullStateSender(Global.Resources.ServerAccessLayer, this);
            var response = fullStateSender.SendFullState();
            return response;
        }

        protected override void UpdateLocalDb(Intent intent)
        {
            user.ShutDownMode = SharedCommuncationObjects.ShutDownMode.Normal;
            user.LastRecordDate = System.DateTime.Now;
            UserUtils.User = user;
        }
    }
}
