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

        void RegisteredPhone()
        {
            m_Server.RegisteredPhone(Me);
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

        static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        [Fact]
        public void BootSendsTheStateAndStartsTheWatchers()
        {
            RegisteredPhone();
            Broadcast(Intent.ActionShutdown);
            Assert.True(ServerState().HasFlag(States.IsPhoneOff));

            Broadcast(Intent.ActionBootCompleted);

            Assert.False(ServerState().HasFlag(States.IsPhoneOff));
            WaitUntil(() => Host.AudioFocusListeners.Count == 1);
            DeviceData.AddContact("Erin", "202-555-0190");
            Host.Settle();
            Assert.True(SharedPrefsManager.GetBoolean("ischanges"));
        }

        [Fact]
        public void BackOnlineThePendingCrunchAndTheNewTimeZoneAreSent()
        {
            RegisteredPhone();
            UserUtils.SaveMyTimeZone(9.5);
            Host.IsConnected = false;
            var offline = Global.ServerAccessLayer.Crunch.AddCrunch(Application.Context, "+12025550102");
            Assert.Equal("ConnectionProblem", offline.OperationComment);
            WaitUntil(() => WelvaFen.DAL.WelvaFenDB_AutomaticStates.GetAllAutomaticStates().Count == 1);

            Host.IsConnected = true;
            Broadcast(Android.Net.ConnectivityManager.ConnectivityAction);

            var crunch = m_Server.Store.Crunches().Single();
            Assert.Equal("+12025550102", crunch.TargetCrunchPhoneNumber);
            Assert.Empty(WelvaFen.DAL.WelvaFenDB_AutomaticStates.GetAllAutomaticStates());
            var offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
            Assert.Equal(offset, m_Server.Store.GetUser(Me).TimeZone);
            Assert.Equal(offset, UserUtils.GetMyTimeZone(false));
        }

        [Fact]
        public void AnUpgradeSendsTheServerWhatItKeepsOfThePhone()
        {
            RegisteredPhone();
            Host.VersionCode = 7;
            var tokenBefore = m_Server.Store.TokenOf(Me);

            Broadcast(Intent.ActionMyPackageReplaced);
            WaitUntil(() => SharedPrefsManager.GetBoolean(MyPackageReplacedIntentService.AsyncPackageUpdateConst));

            var user = m_Server.Store.GetUser(Me);
            Assert.NotEqual(tokenBefore, m_Server.Store.TokenOf(Me));
            Assert.Equal(7, user.AppVersion);
            Assert.Equal(DeviceData.AndroidId, user.AndroidId);
            Assert.Equal(Android.Gms.Gcm.GoogleCloudMessaging.GetInstance(Application.Context).Register(), user.GcmRegistrationId);
            Assert.Equal(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours, user.TimeZone);
            Host.VersionCode = 1;
        }

        [Fact]
        public void AVoipCallOfAnotherAppIsAConversation()
        {
            RegisteredPhone();
            Broadcast(Intent.ActionBootCompleted);
            WaitUntil(() => Host.AudioFocusListeners.Count == 1);

            Host.AudioMode = Android.Media.Mode.InCommunication;
            Host.ChangeAudioFocus(Android.Media.AudioFocus.LossTransient);
            WaitUntil(() => ServerState().HasFlag(States.IsInConversation));

            Host.AudioMode = Android.Media.Mode.Normal;
            WaitUntil(() => !ServerState().HasFlag(States.IsInConversation));
        }

        [Fact]
        public void AnEventOfASyncedCalendarSetsTheStateWhileItLasts()
        {
            RegisteredPhone();
            var work = DeviceData.AddCalendar("Work", "ann@example.com");
            DeviceData.AddCalendar("Home", "ann@example.com");
            WelvaFenSharedPreferences.SetSyncingCalendars(work.ToString());
            DeviceData.AddEvent(work, "Board meeting", Host.Now.AddMinutes(10), Host.Now.AddMinutes(40));
            WelvaFen.DB.User.UserText = "hello";
            Broadcast(Intent.ActionBootCompleted);
            Assert.Equal("hello", m_Server.Store.GetUser(Me).State.StateText);

            WaitUntil(() => Host.Alarms().Count(a => a.Operation.Intent.Action == "calendarEvent") == 2);
            Host.AdvanceClock(TimeSpan.FromMinutes(11));
            WaitUntil(() => m_Server.Store.GetUser(Me).State.StateText.EndsWith("Calendar event"));

            Host.AdvanceClock(TimeSpan.FromMinutes(30));
            WaitUntil(() => m_Server.Store.GetUser(Me).State.StateText == "hello");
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
