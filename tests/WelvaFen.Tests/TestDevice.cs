using System.IO;
using System.Linq;
using System.Reflection;
using Android.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelvaFen.Tests
{
    /// <summary>A fresh phone for each test: its own data folder and database file.</summary>
    public static class TestDevice
    {
        /// <summary>What the app keeps in memory of the user and its phones is gone, as when its process starts again.</summary>
        public static void RestartApp()
        {
            var flags = BindingFlags.Static | BindingFlags.NonPublic;
            typeof(WelvaFen.DB.UserManager).GetField("s_User", flags).SetValue(null, null);
            foreach (var field in typeof(WelvaFen.DB.User).GetFields(flags).Where(f => f.Name.StartsWith("_")))
            {
                field.SetValue(null, null);
            }
            Global.PendingActions = new WelvaFen.PhoneState.PendingActions();
            WelvaFen.Notifications.NotificationCancellationReceiver<WelvaFen.Notifications.GCMNotificationData>.NotificationCount = 0;
            typeof(WelvaFen.Logics.Contacts.PhoneNumbersLogics).GetField("m_MobileNumbersDictionary", flags).SetValue(null, null);
        }

        public static string Reset()
        {
            var dir = Path.Combine(Path.GetTempPath(), "welvafen-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Host.DataDir = dir;
            Host.IsConnected = true;
            Host.AudioFocusListeners.Clear();
            foreach (var alarm in Host.Alarms())
            {
                Host.CancelAlarm(alarm.Operation);
            }
            WelvaFen.DAL.WelvaFenDB.s_DBPath = Path.Combine(dir, "WELVAFENdata.db3");
            RestartApp();
            return dir;
        }
    }
}
