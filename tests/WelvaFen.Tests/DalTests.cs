using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharedCommuncationObjects;
using WelvaFen.DAL;
using WelvaFen.DAL.Models;
using Xunit;

namespace WelvaFen.Tests
{
    public class DalTests
    {
        [Fact]
        public async Task StoredContactsPhonesCrunchesAndInvitationsComeBack()
        {
            TestDevice.Reset();
            Assert.True(WelvaFenDB.CreateAllTables());
            Assert.True(WelvaFenDB_WelvaFenContacts.IsWelvaFenContactsListEmpty());

            WelvaFenDB_WelvaFenContacts.SaveWelvafenContacts(new List<WelvaFenContact>
            {
                new WelvaFenContact { LookupKey = "dana", Number = "050-1234567", NormalizedNumber = "+972501234567", Availability = ManualAvailabilityStateEnum.Orange },
            });
            var phones = WelvaFenDB_Phones.AddPhoneNumbersAndBuildDictionaryByNumber(new List<Phone>
            {
                new Phone { Id = 1, ContactLookupKey = "dana", Number = "050-1234567", ContactId = 7, IsMobile = true },
                new Phone { Id = 2, ContactLookupKey = "dana", Number = "03-7654321", ContactId = 7 },
            });
            await WelvaFenDB_Crunches.InsertCrunchToDbAsync(new Crunch("+972501234567", new DateTime(2026, 12, 1, 9, 0, 0), 1));
            WelvaFenDB_InvitedContacts.SaveInvitedPhoneNumbers(new List<InvitedContact> { new InvitedContact { NormalizedNumber = "+972521111111" } });

            var contact = WelvaFenDB_WelvaFenContacts.GetWelvaFenContactByNormalizedPhoneNumber("+972501234567");
            Assert.Equal("dana", contact.LookupKey);
            Assert.Equal(ManualAvailabilityStateEnum.Orange, contact.Availability);
            Assert.Equal("dana", WelvaFenDB_WelvaFenContacts.GetWelvaFenContactByLookup("dana").LookupKey);
            Assert.Equal(2, phones.Count);
            Assert.Equal(new[] { "050-1234567", "03-7654321" }, WelvaFenDB_Phones.GetAllPhoneNumbers().Select(p => p.Number));
            Assert.True(WelvaFenDB_Phones.GetAllPhoneNumbersDicByNumber()["050-1234567"].IsMobile);
            var crunch = await WelvaFenDB_Crunches.GetCrunchAsync("+972501234567");
            Assert.Equal(new DateTime(2026, 12, 1, 9, 0, 0), crunch.DateStarted);
            Assert.Single(await WelvaFenDB_Crunches.GetCrunchesAsync(1));
            Assert.Empty(await WelvaFenDB_Crunches.GetCrunchesAsync(2));
            Assert.Equal(new[] { "+972521111111" }, WelvaFenDB_InvitedContacts.GetAllreadyInvitedPhoneNumbers());

            WelvaFenDB_WelvaFenContacts.DeleteWelvaFenContactByLookUpKey(new[] { "dana" });
            Assert.True(WelvaFenDB_WelvaFenContacts.IsWelvaFenContactsListEmpty());
        }

        [Fact]
        public void BusinessNumbersNeedAsManyRegionsAndMakeTheirTableWhenMissing()
        {
            TestDevice.Reset();

            // no table yet: the read answers empty and creates the table
            Assert.Empty(WelvaFenDB_BusinessNumbers.GetAllBusinesNumbers());

            WelvaFenDB_BusinessNumbers.SaveBusinessNumbersToTable(new List<string> { "+15550100001", "+15550100002" }, new List<string> { "US" });
            Assert.Empty(WelvaFenDB_BusinessNumbers.GetAllBusinesNumbers());

            WelvaFenDB_BusinessNumbers.SaveBusinessNumbersToTable(new List<string> { "+15550100001" }, new List<string> { "US" });
            Assert.True(WelvaFenDB_BusinessNumbers.GetIsBusinessNumber("+15550100001"));
            Assert.False(WelvaFenDB_BusinessNumbers.GetIsBusinessNumber("+15550100002"));
        }
    }
}
