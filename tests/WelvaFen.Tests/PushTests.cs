using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Android.App;
using Android.Content;
using Android.Runtime;
using SharedCommuncationObjects;
using WelvaFen.DAL;
using WelvaFen.DAL.Models;
using WelvaFen.Notifications;
using Xunit;

namespace WelvaFen.Tests
{
    /// <summary>GCM messages as the device delivers them, through the app's receiver and the handler its factory picks.</summary>
    public class PushTests : IDisposable
    {
        const string Me = "+12025550101";
        const string Bob = "+12025550102";
        readonly TestServer m_Server = new TestServer();

        public PushTests()
        {
            m_Server.RegisteredPhone(Me);
            DeviceData.AddContact("Bob", Bob);
            lock (Host.Notifications) Host.Notifications.Clear();
        }

        public void Dispose()
        {
            Host.Settle();
            m_Server.Dispose();
        }

        static void Push(string messageType, params string[] extras)
        {
            var intent = new Intent("com.google.android.c2dm.intent.RECEIVE").PutExtra("messagetype", messageType);
            for (int i = 0; i < extras.Length; i += 2)
            {
                intent.PutExtra(extras[i], extras[i + 1]);
            }
            Application.Context.SendBroadcast(intent);
            Host.Settle();
        }

        static Notification OnlyNotification()
        {
            lock (Host.Notifications) return Host.Notifications.Values.Single();
        }

        static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++) System.Threading.Thread.Sleep(50);
            Assert.True(condition());
        }

        [Theory]
        [InlineData("CrunchedContactIsAvailable", "GCMAndStatusBarNotification_Handler_CrunchedContactIsAvailable")]
        [InlineData("Crunched", "GCMAndStatusBarNotification_Handler_IWasCrunchedByContact")]
        [InlineData("StateUpdated", "GCMNotification_Handler_ContactUpdated")]
        [InlineData("SimpleMessage", "GCMAndStatusBarNotification_Handler_SimpleMessage")]
        [InlineData("UserAddedToWelvaFen", "GCMAndStatusBarNotification_Handler_UserAddedToWelvaFen")]
        [InlineData("UserAddedSilentlyToWelvaFen", "GCMNotification_Handler_UserAddedToWelvaFen_Silently")]
        [InlineData("TokenUpdate", "GCMNotification_Handler_TokenUpdated")]
        [InlineData("PleaseReconnect", "GCMNotification_Handler_PleaseReconnect")]
        [InlineData("ContactsUninstalled", "GCMNotification_Handler_UserRemovedFromWelvaFen")]
        [InlineData("SyncContacts", "GCMNotification_Handler_SyncContacts")]
        [InlineData("ResyncBusinessNumbers", "GCMNotification_Handler_ResyncBusinessNumbers")]
        [InlineData("Custom", "GCMNotification_Handler_Nullable")]
        [InlineData("MessageWithUrl", "GCMNotification_Handler_Nullable")]
        [InlineData("NoSuchType", null)]
        public void EachMessageTypeHasItsHandler(string messageType, string handler)
        {
            var intent = new Intent("com.google.android.c2dm.intent.RECEIVE").PutExtra("messagetype", messageType);
            Assert.Equal(handler, GCMNotifications_BroadcastReceiver_HandlersFactory.GetNotificationHandler(Application.Context, intent)?.GetType().Name);
        }

        [Fact]
        public void ACrunchFromAContactIsNotifiedAndLogged()
        {
            Push("Crunched", "message", Bob);

            var notification = OnlyNotification();
            Assert.Equal("Bob", notification.Title);
            Assert.Contains("crunched you", notification.Text);
            Assert.Equal(new[] { "rlCallContact", "rlMessage", "rlNotRelevant" }, notification.BigContentView.Clicks.Keys);
            WaitUntil(() => WelvaFenDB_Crunches.GetCrunchesAsync(CrunchType.ByContact).Result.Count == 1);

            // the user answers with a call from the notification's button
            notification.BigContentView.Clicks["rlCallContact"].Send();
            Assert.Contains("activity: android.intent.action.CALL tel:" + Bob, Host.Shown);

            // "not relevant" dismisses it
            notification.BigContentView.Clicks["rlNotRelevant"].Send();
            Host.Settle();
            Assert.Empty(Host.Notifications);
        }

        [Fact]
        public void ACrunchedContactWhoIsFreeIsNotifiedAndNoLongerCrunched()
        {
            WelvaFenDB_WelvaFenContacts.SaveWelvafenContacts(new System.Collections.Generic.List<WelvaFenContact> { new WelvaFenContact { LookupKey = "bob", NormalizedNumber = Bob, IsCrunchedByMe = true } });
            var log = new BroadcastLog(IntentAction.WELVAFEN_UPDATE_CONTACT_MAINACTIVITY);

            Push("CrunchedContactIsAvailable", "message", Bob, "notificationType", "CrunchedFreeFinishedConversation");

            Assert.Contains("is available", OnlyNotification().Text);
            Assert.False(WelvaFenDB_WelvaFenContacts.GetWelvaFenContactByNormalizedPhoneNumber(Bob).IsCrunchedByMe);
            Assert.Equal("IsAvailable", log.Received.Single().GetStringExtra(IntentExtras.EXTRA_PASSED_OBJECT_TYPE));
        }

        [Fact]
        public void ASimpleMessageIsShown()
        {
            Push("SimpleMessage", "title", "From the WelvaFen team", "message", "Version 2 is out");

            var notification = OnlyNotification();
            Assert.Equal("From the WelvaFen team", notification.Title);
            Assert.Equal("Version 2 is out", notification.ContentView.Texts["tvMessage"]);
        }

        [Fact]
        public void ATutorialNotificationsDontShowAgainButtonEndsTheTipsAndTheNotification()
        {
            Push("SimpleMessage", "title", "Tip", "message", "Crunch a busy contact");
            int id;
            lock (Host.Notifications) id = Host.Notifications.Keys.Single();
            var tapped = new Intent(Application.Context, typeof(NotificationButtonClickHandlerService))
                .PutExtra("notificationId", id).PutExtra("buttonType", "DontShowAgain");

            PendingIntent.GetService(Application.Context, 0, tapped, 0).Send();
            Host.Settle();

            Assert.Empty(Host.Notifications);
            Assert.Equal(1, Logics.ApplicationTutorial.ApplicationTutorialLogics.GetInstance().GetIsFirstTimeSilentModeNeeded());
        }

        [Fact]
        public void AContactWhoJoinsBecomesAWelvaFenContactWithOrWithoutANotification()
        {
            DeviceData.AddContact("Carol", "+12025550150");

            Push("UserAddedToWelvaFen", "message", "+12025550150", "AdditionalInfo", "{\"DeviceType\":\"Apple\"}");
            Assert.Equal("Apple", WelvaFenDB_WelvaFenContacts.GetWelvaFenContactByNormalizedPhoneNumber("+12025550150").DeviceType);
            Assert.Contains("has joined WelvaFen", OnlyNotification().ContentView.Texts["tvCrunchMessage"]);

            lock (Host.Notifications) Host.Notifications.Clear();
            Push("UserAddedSilentlyToWelvaFen", "message", Bob);
            Assert.NotNull(WelvaFenDB_WelvaFenContacts.GetWelvaFenContactByNormalizedPhoneNumber(Bob));
            Assert.Empty(Host.Notifications);

            Push("ContactsUninstalled", "message", Bob + ",+12025550150");
            WaitUntil(() => WelvaFenDB_WelvaFenContacts.IsWelvaFenContactsListEmpty());
        }

        [Fact]
        public void TheNewTokenIsTheOneTheNextRequestCarries()
        {
            // the server gives the user a new token (the old one stops working) and pushes it
            string newToken;
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Add("Authorization", "Bearer " + m_Server.Store.TokenOf(Me));
                var answer = http.PostAsync(InitSettings.getInstance(Application.Context).GetServerAddress() + "/Account/UpdateToken",
                    new StringContent("{\"PhoneNumber\":\"" + Me + "\"}", Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
                newToken = JsonConverter.DeserializeObject<BaseResponse>(answer).RegisterInfo.AccessToken;
            }
            Assert.Equal(BaseResponse.ResponseStatus.Failure, Global.ServerAccessLayer.UserPreferences.GetUserStatePreferences(Application.Context).Status);

            Push("TokenUpdate", "message", newToken);

            Assert.Equal(BaseResponse.ResponseStatus.OK, Global.ServerAccessLayer.UserPreferences.GetUserStatePreferences(Application.Context).Status);
        }

        [Fact]
        public void AskedToReconnectThePhoneSendsItsState()
        {
            WelvaFen.DB.User.UserText = "back online";
            WelvaFen.DB.User.WasTextUpdated = true;

            Push("PleaseReconnect");

            Assert.Equal("back online", m_Server.Store.GetUser(Me).State.StateText);
        }

        [Fact]
        public void ASyncPushSyncsTheAddressBookAndAResyncPushMarksTheBusinessNumbers()
        {
            var mine = Host.DataDir;
            TestServer.NewPhone();
            m_Server.Register(Bob);
            TestServer.UsePhone(mine);

            Push("SyncContacts");
            Assert.NotNull(WelvaFenDB_WelvaFenContacts.GetWelvaFenContactByNormalizedPhoneNumber(Bob));

            WelvaFenSharedPreferences.SetNeedToResyncBusinessNumbers(false);
            Push("ResyncBusinessNumbers");
            Assert.True(WelvaFenSharedPreferences.GetNeedToResyncBusinessNumbers());
        }
    }
}
