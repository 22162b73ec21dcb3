using System;
using Android.Content;
using Android.App;
using WelvaFen.Logics.Contacts;
using WelvaFen.Shared.Models;
using Exception = System.Exception;
using Android.Util;
using Java.IO;

using Mindscape.Raygun4Net;
using WelvaFen.Helpers;

namespace WelvaFen.PhoneState
{
    [BroadcastReceiver]
    [IntentFilter(new[] {"android.media.RINGER_MODE_CHANGED", "android.intent.action.PHONE_STATE", "android.intent.action.BOOT_COMPLETED", "android.intent.action.ACTION_SHUTDOWN", "android.intent.action.BATTERY_OKAY", "android.intent.action.BATTERY_LOW", "android.intent.action.ACTION_POWER_CONNECTED", "android.intent.action.ACTION_POWER_DISCONNECTED", "android.intent.action.NEW_OUTGOING_CALL", "android.intent.action.MY_PACKAGE_REPLACED" })]
    class BroadcastReceiver_PhoneState : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                if (intent != null && (UserUtils.User != null) && UserUtils.IsRegistered())
                {
                    Log.Debug("phonestate", "phonestate: ReceiverPhoneState " + intent.Action);
                    RaygunClient.Current.User = UserUtils.User.PhoneNumber;
                    var handler = BroadcastReceiver_PhoneState_HandlersFactory.GetStatesHandler(context, intent);
                    handler.Handle();
                }

            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
            }
        }
    }

    public class BroadcastReceiver_PhoneState_HandlersFactory
    {
        public static BroadcastReceiver_PhoneState_BaseHandler GetStatesHandler(Context context, Intent intent)
        {
            switch (intent.Action)
            {
                case "android.intent.action.PHONE_STATE": 
                    return new BroadcastReceiver_PhoneState_ConversationHandler(context, intent);
                case "android.intent.action.ACTION_SHUTDOWN":
                    return new BroadcastReceiver_PhoneState_ShutDownHandler(context, intent);
                case "android.intent.action.BOOT_COMPLETED" :
                case "android.intent.action.QUICKBOOT_POWEROFF":
                    return new BroadcastReceiver_PhoneState_BootCompletedHandler(context, intent);
                case "android.media.RINGER_MODE_CHANGED":
                    return new BroadcastReceiver_PhoneState_RingerModeHandler(context, intent);
                case "android.intent.action.BATTERY_OKAY":
                case "android.intent.action.BATTERY_LOW":
                    return new BroadcastReceiver_PhoneState_BatteryHandler(context, intent);
                case "android.intent.action.ACTION_POWER_CONNECTED":
                case "android.intent.action.ACTION_POWER_DISCONNECTED":
                    return new BroadcastReceiver_PhoneState_PowerConnectedHandler(context, intent);
                case "android.intent.action.NEW_OUTGOING_CALL":
                    return new BroadcastReceiver_PhoneState_PopupHandler(context, intent);
                case "android.intent.action.MY_PACKAGE_REPLACED":
                    return new BroadcastReceiver_PhoneState_ActionMyPackageReplacedHandler(context, intent);
                 
                default:
                    return new BroadcastReceiver_PhoneState_NullHandler(context, intent);

            }
            
        }
    }

    public class BroadcastReceiver_PhoneState_NullHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        public BroadcastReceiver_PhoneState_NullHandler(Context context, Intent intent)
            : base(context, intent){}
        public override void Handle()
        {

        }
    }
}
