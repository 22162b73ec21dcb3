extern alias server;
using System;
using System.IO;
using System.Linq;
using Android.App;
using SharedCommuncationObjects;
using Xunit;
using WelvaFenServerHost = server::WelvaFenServerStandIn.WelvaFenServerHost;

namespace WelvaFen.Tests
{
    /// <summary>The server replacement, started in-process on the address of the app's settings, and the phones that use it.</summary>
    public class TestServer : IDisposable
    {
        public readonly Microsoft.AspNetCore.Builder.WebApplication App;
        public readonly string SmsLog;

        public TestServer()
        {
            TestDevice.Reset();
            Global.s_ApplicationContext = Application.Context;
            SmsLog = Path.Combine(Path.GetTempPath(), "welvafen-tests", Path.GetRandomFileName(), "sms.log");
            App = WelvaFenServerHost.Start(InitSettings.getInstance(Application.Context).GetServerAddress(), SmsLog);
        }

        public server::WelvaFenServerStandIn.Store Store
        {
            get { return WelvaFenServerHost.StoreOf(App); }
        }

        public void Dispose()
        {
            App.StopAsync().Wait();
        }

        /// <summary>A phone of its own: its data folder and the server-access layer that reads its token.</summary>
        public static string NewPhone()
        {
            var dir = TestDevice.Reset();
            Global.RenewServer();
            return dir;
        }

        public static void UsePhone(string dir)
        {
            Android.Runtime.Host.DataDir = dir;
            WelvaFen.DAL.WelvaFenDB.s_DBPath = Path.Combine(dir, "WELVAFENdata.db3");
            Global.RenewServer();
        }

        /// <summary>A new phone whose user finished the registration, as the registration leaves it.</summary>
        public string RegisteredPhone(string phoneNumber)
        {
            var dir = NewPhone();
            Register(phoneNumber);
            var user = UserUtils.User;
            user.PhoneNumber = phoneNumber;
            user.Region = "US";
            UserUtils.User = user;
            UserUtils.SaveRegistered(true);
            WelvaFen.DAL.WelvaFenDB.CreateAllTables();
            return dir;
        }

        /// <summary>Registers this phone's user as the registration does: a code by SMS, then the code back.</summary>
        public void Register(string phoneNumber)
        {
            var context = Application.Context;
            Assert.Equal(BaseResponse.ResponseStatus.OK, Global.ServerAccessLayer.Account.SendVerifyingCodeToDevice(context, phoneNumber).Status);
            var sms = File.ReadAllLines(SmsLog).Last(l => l.StartsWith("SMS to " + phoneNumber + ":"));
            var code = sms.Substring(sms.LastIndexOf(' ') + 1);
            var verified = Global.ServerAccessLayer.Account.VerifyPhoneCode(context, phoneNumber, code, "gcm-" + phoneNumber, null, null, 2.0, "hello", "android-id");
            Assert.Equal(BaseResponse.ResponseStatus.OK, verified.Status);
        }
    }
}
