using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using DataObjects.DataBaseObjects;
using SharedCommuncationObjects;
using WelvaFen.DB;
using Xunit;

namespace WelvaFen.Tests
{
    /// <summary>010 as the app calls it, against the server replacement on the address of the app's settings.</summary>
    public class ServerAccessTests : IDisposable
    {
        readonly TestServer m_Server = new TestServer();

        public void Dispose()
        {
            m_Server.Dispose();
        }

        static SyncContactsRequest AddressBook(string myNumber, params string[] numbers)
        {
            return new SyncContactsRequest
            {
                UserPhoneNumber = myNumber,
                Region = "US",
                Contacts = numbers.Select((n, i) => new ContactWithOriginalNumbers { ID = i + 1, Numbers = new[] { n }, DisplayName = "Contact " + i }).ToList(),
            };
        }

        [Fact]
        public void TwoUsersRegisterSyncAndOneReadsTheOthersState()
        {
            var context = Application.Context;
            var ann = TestServer.NewPhone();
            m_Server.Register("+12025550101");
            var bob = TestServer.NewPhone();
            m_Server.Register("+12025550102");

            // Bob's address book holds Ann (as he wrote her number) and a number of no user
            var synced = Global.ServerAccessLayer.Action.SyncContacts(context, AddressBook("+12025550102", "(202) 555-0101", "202-555-0199"));
            Assert.Equal(BaseResponse.ResponseStatus.OK, synced.Status);
            var annRow = synced.Content.Contacts.Single(c => c.Id == 1).PhoneNumbers.Single();
            Assert.Equal("+12025550101", annRow.NormalizedNumber);
            Assert.True(annRow.IsInWelvafen);
            Assert.False(synced.Content.Contacts.Single(c => c.Id == 2).PhoneNumbers.Single().IsInWelvafen);

            TestServer.UsePhone(ann);
            Assert.Equal(BaseResponse.ResponseStatus.OK, Global.ServerAccessLayer.Action.SyncContacts(context, AddressBook("+12025550101", "+1 202 555 0102")).Status);
            var user = UserManager.GetUser();
            User.UserText = "In a meeting";
            User.WasTextUpdated = true;
            User.Availability = SharedCommuncationObjects.ManualAvailabilityStateEnum.Red;
            var state = user.GetStateByBitsRequest(context);
            Assert.Equal(BaseResponse.ResponseStatus.OK, Global.ServerAccessLayer.MyFullState.SendMyFullStateToServer(context, state).Status);
            Assert.Equal(BaseResponse.ResponseStatus.OK, Global.ServerAccessLayer.Crunch.AddCrunch(context, "+12025550102").Status);

            TestServer.UsePhone(bob);
            var states = Global.ServerAccessLayer.ContactsFullStates.GetContactsFullStates(context,
                new RequestContactsStates { PhoneNumbers = new List<string> { "+12025550101" }, UpdateInterestredNumbers = true });
            var annState = states.Content.Single();
            Assert.Equal("+12025550101", annState.PhoneNumber);
            Assert.Equal("In a meeting", annState.StateText);
            Assert.True(annState.Has(States.ManualAvailabilityStateRed));

            var crunch = m_Server.Store.Crunches().Single();
            Assert.Equal("+12025550101", crunch.CruncherPhoneNumber);
            Assert.Equal("+12025550102", crunch.TargetCrunchPhoneNumber);
        }

        [Fact]
        public void AWrongCodeIsRefusedAndNothingIsSentWithoutConnectivity()
        {
            var context = Application.Context;
            TestServer.NewPhone();
            Global.ServerAccessLayer.Account.SendVerifyingCodeToDevice(context, "+12025550103");
            var refused = Global.ServerAccessLayer.Account.VerifyPhoneCode(context, "+12025550103", "0000x", "gcm", null, null, 2.0, "", "android-id");
            Assert.Equal(BaseResponse.ResponseStatus.Failure, refused.Status);
            Assert.Equal(NexmoSmsStatus.CodeDoesntMatch, refused.Content.SmsResponseStatus);
            Assert.Empty(m_Server.Store.RegisteredPhoneNumbers());

            Android.Runtime.Host.IsConnected = false;
            var offline = Global.ServerAccessLayer.Account.SendVerifyingCodeToDevice(context, "+12025550104");
            Assert.Equal(BaseResponse.ResponseStatus.Failure, offline.Status);
            Assert.Equal("ConnectionProblem", offline.OperationComment);
            Assert.DoesNotContain(File.ReadAllLines(m_Server.SmsLog), l => l.Contains("+12025550104"));
        }
    }
}
