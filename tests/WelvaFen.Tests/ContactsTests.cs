using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Runtime;
using SharedCommuncationObjects;
using WelvaFen.DAL;
using WelvaFen.DAL.Models;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.Syncronization;
using Xunit;

namespace WelvaFen.Tests
{
    /// <summary>Records the broadcasts of the actions it was registered for, as a screen's receiver would get them.</summary>
    class BroadcastLog : BroadcastReceiver
    {
        public readonly List<Intent> Received = new List<Intent>();

        public BroadcastLog(params string[] actions)
        {
            foreach (var action in actions)
            {
                Application.Context.RegisterReceiver(this, new IntentFilter(action));
            }
        }

        public override void OnReceive(Context context, Intent intent)
        {
            Received.Add(intent);
        }
    }

    public class ContactsTests : IDisposable
    {
        readonly TestServer m_Server = new TestServer();

        public void Dispose()
        {
            m_Server.Dispose();
            Host.RunMainQueue();
        }

        /// <summary>Bob is registered; Ann, whose phone this is, keeps Bob and two people who are not in her address book.</summary>
        string AnnsPhoneWithAddressBook()
        {
            TestServer.NewPhone();
            m_Server.Register("+12025550102");
            var ann = TestServer.NewPhone();
            m_Server.Register("+12025550101");
            var user = UserUtils.User;
            user.PhoneNumber = "+12025550101";
            user.Region = "US";
            UserUtils.User = user;
            DeviceData.AddContact("Bob", "(202) 555-0102", "202-555-0177");
            DeviceData.AddContact("Carol", "202-555-0150");
            DeviceData.AddContact("Dan", "+1 202 555 0160");
            WelvaFenDB.CreateAllTables();
            return ann;
        }

        [Fact]
        public void SyncKeepsTheUsersAmongTheContactsAndEveryPhone()
        {
            AnnsPhoneWithAddressBook();
            var context = Application.Context;

            var result = ContactsLogics_SyncProcess.SyncContacts(context, "+12025550101", "US", null);

            Assert.True(result.Succeeeded);
            Assert.Equal(4, result.NumberOfContacts);
            Assert.Equal(1, result.NumberOfWelvaFenContacts);
            var bob = WelvaFenDB_WelvaFenContacts.GetWelvaFenContactByNormalizedPhoneNumber("+12025550102");
            Assert.Equal("(202) 555-0102", bob.Number);
            Assert.Equal(AndroidContacts_SyncProcess.GetContactsWhoHavePhones(context).Values.Single(c => c.DisplayName == "Bob").LookupKey, bob.LookupKey);
            Assert.Equal(new[] { "(202) 555-0102", "202-555-0177", "202-555-0150", "+1 202 555 0160" }, WelvaFenDB_Phones.GetAllPhoneNumbers().Select(p => p.Number));
            Assert.Equal(3, m_Server.Store.GetUser("+12025550101").Contacts.Count);
        }

        [Fact]
        public void RegistrationSyncServiceReportsItsProgressAndItsEnd()
        {
            AnnsPhoneWithAddressBook();
            var log = new BroadcastLog(SyncContacts_Registration_IntentService.INTENT_SYNCING_PERCENTAGE, SyncContacts_Registration_IntentService.INTENT_SYNCING_STATUS);

            Application.Context.StartService(new Intent(Application.Context, typeof(SyncContacts_Registration_IntentService)));
            Host.WaitForBackgroundWork();
            Host.RunMainQueue();

            var percentages = log.Received.Where(i => i.Action == SyncContacts_Registration_IntentService.INTENT_SYNCING_PERCENTAGE)
                .Select(i => i.GetIntExtra(SyncContacts_Registration_IntentService.BROADCAST_RECEIVER_EXTRAS_SYNC_PERCENTAGE, 0)).ToList();
            Assert.Equal(new[] { 13, 35, 48, 57, 80, 89 }, percentages.Take(6));
            Assert.Contains(log.Received, i => i.Action == SyncContacts_ChangesDetected_IntentService.BROADCAST_RECEIVER_INTENT_FILTER_SYNC_FINISHED);
            Assert.True(UserUtils.IsRegistered());
            Assert.NotNull(WelvaFenDB_WelvaFenContacts.GetWelvaFenContactByNormalizedPhoneNumber("+12025550102"));
            Assert.NotNull(m_Server.Store.GetUser("+12025550101").State);
        }

        static Contact NewContact(string name, ManualAvailabilityStateEnum availability = ManualAvailabilityStateEnum.White, bool inWelvaFen = false, int timesContacted = 0, bool starred = false)
        {
            return new Contact { DisplayName = name, Availability = availability, IsInWelvaFen = inWelvaFen, TimesContacted = timesContacted, Starred = starred };
        }

        [Fact]
        public void ContactsAreSortedByNameAvailabilityWelvaFenAndTimesContacted()
        {
            var contacts = new List<Contact>
            {
                NewContact("Eve", timesContacted: 2),
                NewContact("Bob", ManualAvailabilityStateEnum.Red, true, 9),
                NewContact("", timesContacted: 5),
                NewContact("Ann", ManualAvailabilityStateEnum.Orange, true),
                NewContact("Dan", ManualAvailabilityStateEnum.White, true, 2),
            };
            Func<ContactsSortType, string> sorted = type =>
            {
                var list = contacts.ToList();
                SortContactsLogics.SortContactsByType2(type, list);
                return string.Join(",", list.Select(c => c.DisplayName == "" ? "?" : c.DisplayName));
            };

            Assert.Equal("Ann,Bob,Dan,Eve,?", sorted(ContactsSortType.Name));
            Assert.Equal("Dan,Ann,Bob,Eve,?", sorted(ContactsSortType.Availability));
            Assert.Equal("Ann,Bob,Dan,Eve,?", sorted(ContactsSortType.WelvaFen));
            Assert.Equal("Bob,?,Dan,Eve,Ann", sorted(ContactsSortType.TimesContacted));

            var groups = SortContactsLogics.SplitContactsIntoGroupsByType(Application.Context, ContactsSortType.WelvaFen, contacts.Take(2).ToList());
            Assert.Equal(new[] { "Not on WelvaFen", "On WelvaFen" }, groups.Keys);
        }

        [Fact]
        public void CallsAndCrunchesOfAContactAreMergedByDay()
        {
            TestDevice.Reset();
            WelvaFenDB.CreateAllTables();
            var context = Application.Context;
            DeviceData.AddContact("Bob", "+12025550102");
            var now = DateTime.Now;
            DeviceData.AddCall("+12025550102", CallType.Outgoing, now.AddDays(-1), 65);
            DeviceData.AddCall("+12025550102", CallType.Missed, now.AddMinutes(-30), 0);
            WelvaFenDB_Crunches.InsertCrunchToDbAsync(new Crunch("+12025550102", now.AddMinutes(-10), CrunchType.Given)).Wait();
            WelvaFenDB_Crunches.InsertCrunchToDbAsync(new Crunch("+12025550102", now.AddMinutes(-5), CrunchType.ByContact)).Wait();

            long lastRecord = 0;
            var recent = CommuncationsWithContactsLogics_Calls.GetLatestPhoneCalls(context, true, ref lastRecord);
            Assert.Equal(new[] { "3", "2" }, recent.Select(c => c.LastCallType));
            var bob = new Contact { Id = 0, DisplayName = "Bob", NormalizedPhoneNum = "+12025550102", PhoneNumber = "+12025550102" };
            var calls = CommuncationsWithContactsLogics_Calls.GetRecentPhoneCallsForContact(context, bob);
            var given = CommuncationsWithContactsLogics_Crunches.GetCrunchWithContact(new List<Contact> { bob }, CrunchType.Given);
            var received = CommuncationsWithContactsLogics_Crunches.GetCrunchWithContact(new List<Contact> { bob }, CrunchType.ByContact);

            var byDay = SortContactsLogics.SplitContactsIntoGroups_CallsAndCrunches(calls, received, given);

            Assert.Equal(new[] { "Today", "Yesterday" }, byDay.Keys);
            Assert.Equal(new[] { "incomingCrunch", "outGoingCrunch", "3" }, byDay["Today"].Select(c => c.CallType));
            Assert.Equal("00:01:05", byDay["Yesterday"].Single().CallDuration);
        }

        [Fact]
        public void AContactsNewStateIsBroadcastToTheMainScreen()
        {
            TestDevice.Reset();
            var log = new BroadcastLog(IntentAction.WELVAFEN_UPDATE_MAINACTIVITY);
            var state = new DataObjects.DataBaseObjects.State { PhoneNumber = "+12025550102", StateText = "Driving", ManualAvailabilityState = ManualAvailabilityStateEnum.Red };

            InterestedContactsLogics.GetInstance(Application.Context).SetWelvaFenContactUpdatedState(Application.Context, "+12025550102", JsonConverter.SerializeObject(state));
            Host.RunMainQueue();

            var update = log.Received.Single();
            Assert.Equal("+12025550102", update.GetStringExtra(IntentExtras.EXTRA_PHONE_NUMBER));
            Assert.Equal("updated", update.GetStringExtra(IntentExtras.EXTRA_MAINKEY));
            var passed = JsonConverter.DeserializeObject<DataObjects.DataBaseObjects.State>(update.GetStringExtra(IntentExtras.EXTRA_PASSED_OBJECT));
            Assert.Equal("Driving", passed.StateText);
            Assert.Equal(ManualAvailabilityStateEnum.Red, passed.ManualAvailabilityState);
        }

        [Fact]
        public void AChangeOfTheAddressBookIsNoted()
        {
            TestDevice.Reset();
            Application.Context.StartService(new Intent(Application.Context, typeof(ChangesInContacts_Observer_Service)));
            Assert.False(SharedPrefsManager.GetBoolean("ischanges"));

            DeviceData.AddContact("Erin", "202-555-0190");
            Host.WaitForBackgroundWork();

            Assert.True(SharedPrefsManager.GetBoolean("ischanges"));
            Application.Context.StopService(new Intent(Application.Context, typeof(ChangesInContacts_Observer_Service)));
        }
    }
}
