using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using SharedCommuncationObjects;
using WelvaFen.PhoneState;
using Xunit;

namespace WelvaFen.Tests
{
    /// <summary>The phone's own events, as the device broadcasts them, reaching the user's state on the server.</summary>
    public class PhoneStateTests : IDisposable
    {
        const string Me = "+12025550101";
        readonly TestServer m_Server = new TestServer();

        public void Dispose()
        {
            Host.Settle();
            Host.CallState = Android.Telephony.CallState.Idle;
            Host.RingerMode = Android.Media.RingerMode.Normal;
            Host.AudioMode = Android.Media.Mode.Normal;
            m_Server.Dispose();
        }

        /// <summary>A phone whose user finished the registration, as the registration leaves it.</summary>
        void RegisteredPhone()
        {
            TestServer.NewPhone();
            m_Server.Register(Me);
            var user = UserUtils.User;
            user.PhoneNumber = Me;
            user.Region = "US";
            UserUtils.User = user;
            UserUtils.SaveRegistered(true);
            WelvaFen.DAL.WelvaFenDB.CreateAllTables();
        }

        static void Broadcast(string action, params string[] extras)
        {
            var intent = new Intent(action);
            for (int i = 0; i < extras.Length; i += 2)
            {
                intent.PutExtra(extras[i], extras[i + 1]);
            }
            Application.Context.SendBroadcast(intent);
            Host.Settle();
        }

        States ServerState()
        {
            return (States)(int)m_Server.Store.GetUser(Me).State.FullState;
        }

        [Fact]
        public void CallsRingerBatteryPowerAndShutdownReachTheServer()
        {
            RegisteredPhone();

            Host.CallState = Android.Telephony.CallState.Offhook;
            Broadcast(Android.Telephony.TelephonyManager.ActionPhoneStateChanged, "state", "OFFHOOK");
            Assert.True(ServerState().HasFlag(States.IsInConversation));
            Host.CallState = Android.Telephony.CallState.Idle;
            Broadcast(Android.Telephony.TelephonyManager.ActionPhoneStateChanged, "state", "IDLE");
            Assert.False(ServerState().HasFlag(States.IsInConversation));

            Host.RingerMode = Android.Media.RingerMode.Silent;
            Broadcast(Android.Media.AudioManager.RingerModeChangedAction);
            Assert.True(ServerState().HasFlag(States.RingerModeSilent));

            Broadcast(Intent.ActionBatteryLow);
            Assert.True(ServerState().HasFlag(States.IsBatteryLow));
            Broadcast(Intent.ActionPowerConnected);
            Assert.True(ServerState().HasFlag(States.IsCharging));
            Broadcast(Intent.ActionShutdown);
            Assert.True(ServerState().HasFlag(States.IsPhoneOff));
        }

        [Fact]
        public void NothingIsSentBeforeTheRegistrationEnds()
        {
            TestServer.NewPhone();
            m_Server.Register(Me);
            var before = m_Server.Store.GetUser(Me).State?.UpdateDate;

            Host.CallState = Android.Telephony.CallState.Offhook;
            Broadcast(Android.Telephony.TelephonyManager.ActionPhoneStateChanged, "state", "OFFHOOK");

            Assert.Equal(before, m_Server.Store.GetUser(Me).State?.UpdateDate);
        }

        [Theory]
        [InlineData("android.intent.action.PHONE_STATE", "BroadcastReceiver_PhoneState_ConversationHandler")]
        [InlineData("android.intent.action.QUICKBOOT_POWEROFF", "BroadcastReceiver_PhoneState_ShutDownHandler")]
        [InlineData("android.intent.action.BOOT_COMPLETED", "BroadcastReceiver_PhoneState_BootCompletedHandler")]
        [InlineData("android.intent.action.BATTERY_OKAY", "BroadcastReceiver_PhoneState_BatteryHandler")]
        [InlineData("android.intent.action.ACTION_POWER_DISCONNECTED", "BroadcastReceiver_PhoneState_PowerConnectedHandler")]
        [InlineData("android.intent.action.NEW_OUTGOING_CALL", "BroadcastReceiver_PhoneState_PopupHandler")]
        [InlineData("android.intent.action.MY_PACKAGE_REPLACED", "BroadcastReceiver_PhoneState_ActionMyPackageReplacedHandler")]
        [InlineData("android.intent.action.SCREEN_ON", "BroadcastReceiver_PhoneState_NullHandler")]
        public void EachEventHasItsHandler(string action, string handler)
        {
            Assert.Equal(handler, BroadcastReceiver_PhoneState_HandlersFactory.GetStatesHandler(Application.Context, new Intent(action)).GetType().Name);
        }
    }
}
