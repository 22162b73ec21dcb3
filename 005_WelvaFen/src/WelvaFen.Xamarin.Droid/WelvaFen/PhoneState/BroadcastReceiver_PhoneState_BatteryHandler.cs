using System;
using Android.Content;
using WelvaFen.Logics.Contacts;
using WelvaFen.Shared.Models;
using Android.Util;
using Java.IO;
using SharedCommuncationObjects;

using Exception = System.Exception;
using Mindscape.Raygun4Net;
using WelvaFen.Helpers;
using WelvaFen;

namespace WelvaFen.PhoneState
{
    class BroadcastReceiver_PhoneState_BatteryHandler: BroadcastReceiver_PhoneState_BaseHandler
    {
        public BroadcastReceiver_PhoneState_BatteryHandler(Context context, Intent intent)
            : base(context, intent){}
        public override void Handle()
        {
            if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) return;

            var service = new Intent(Context, typeof(IntentService_PhoneState_Battery));
            service.PutExtra("isBatteryLow", Intent.Action == "android.intent.action.BATTERY_LOW");
            Context.StartService(service);
        }
    }
}
