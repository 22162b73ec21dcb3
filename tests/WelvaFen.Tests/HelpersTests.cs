using System;
using Android.App;
using Android.Content;
using WelvaFen.Helpers;
using Xunit;

namespace WelvaFen.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void PreferencesAreReadBackAfterReopening()
        {
            TestDevice.Reset();
            SharedPrefsManager.SavePrefs("token", "abc");
            SharedPrefsManager.SaveBooleanPrefs("ServerAddressUpdated", true);
            SharedPrefsManager.SavePrefsDouble("timezone", 2.5);
            SharedPrefsManager.SaveDateTime("date", new DateTime(2026, 12, 10, 8, 30, 0));

            // another process opens the same preferences file
            var reopened = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess);
            Assert.Equal("abc", reopened.GetString("token", null));
            Assert.True(SharedPrefsManager.GetBoolean("ServerAddressUpdated"));
            Assert.Equal(2.5, SharedPrefsManager.GetPrefsDouble("timezone", 0));
            Assert.Equal(new DateTime(2026, 12, 10, 8, 30, 0), SharedPrefsManager.GetDateTime("date"));
            Assert.Equal("none", SharedPrefsManager.GetPrefs("missing", "none"));
        }

        [Fact]
        public void LastUpdateShowsTimeTodayYesterdayWithItsWordAndDateBefore()
        {
            var context = Application.Context;
            var today = DateTime.Now.Date.AddHours(9).AddMinutes(5);
            Assert.Equal("09:05", DateUtilsHelpers.GetLastUpdate(context, today, "Yesterday"));
            Assert.Equal("Yesterday, 09:05", DateUtilsHelpers.GetLastUpdate(context, today.AddDays(-1), "Yesterday"));
            Assert.Equal(today.AddDays(-3).Day + "/" + today.AddDays(-3).Month, DateUtilsHelpers.GetLastUpdate(context, today.AddDays(-3), "Yesterday"));
            Assert.Equal("", DateUtilsHelpers.GetLastUpdate(context, new DateTime(), "Yesterday"));

            long millis = new DateTimeOffset(today).ToUnixTimeMilliseconds();
            Assert.Equal("09:05", DateUtilsHelpers.GetLastUpdate(context, millis, "Yesterday"));
            Assert.Equal("Yesterday 09:05", DateUtilsHelpers.GetLastUpdate(context, millis - 86400000L, "Yesterday"));
            Assert.Equal(today.AddDays(-3).ToString("dd/MM"), DateUtilsHelpers.GetLastUpdate(context, millis - 3 * 86400000L, "Yesterday"));
            Assert.Equal("", DateUtilsHelpers.GetLastUpdate(context, 0L, "Yesterday"));
        }
    }
}
