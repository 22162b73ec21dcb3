/*
 * Turns a timestamp into a short label for a last-update display. If it falls today the label is
 * the locale's time of day; if it fell yesterday it is a caller-supplied yesterday word plus the
 * time; otherwise it is a day/month string. One overload takes epoch milliseconds and the other a
 * System.DateTime, and both return an empty string for an unset value (zero milliseconds or year
 * 1). GetTimeString gives only the time-of-day part. Each call reads the time format from the
 * Context, so it follows the device's locale and 12/24-hour setting.
 */
using Android.Content;
using Android.Text.Format;
using Java.Text;
using Java.Util;

namespace WelvaFen.Helpers
{
    public class DateUtilsHelpers
    {
        public static string GetLastUpdate(Context context, long updateTime, string yesterdayText)
        {
            // Zero is treated as no update having been recorded.
            if (updateTime == 0)
            {
                return "";
            }
            // Used only for days before yesterday, giving a two-digit day and month such as 05/03.
            SimpleDateFormat dfDate = new SimpleDateFormat("dd/MM");
            Date dateDateTime = new Date(updateTime);

            var dateTimeFormat = Android.Text.Format.DateFormat.GetTimeFormat(context);
            var dateFormat = Android.Text.Format.DateFormat.GetDateFormat(context);

            Calendar calendar = Calendar.Instance;
            calendar.TimeInMillis = updateTime;
            Calendar now = Calendar.Instance;
            // Both year and day-of-year must match, since day-of-year alone repeats every year.
            if (calendar.Get(CalendarField.Year) == now.Get(CalendarField.Year) && calendar.Get(CalendarField.DayOfYear) == now.Get(CalendarField.DayOfYear))
            {
                //today
                return dateTimeFormat.Format(dateDateTime);
            }
            else
            {
                // Moving back one day rolls over month and year boundaries, so on the first day of
                // a year the value is compared with the last day of the previous year.
                now.Add(CalendarField.DayOfMonth, -1);
                if (calendar.Get(CalendarField.Year) == now.Get(CalendarField.Year) && calendar.Get(CalendarField.DayOfYear) == now.Get(CalendarField.DayOfYear))
                {
                    return yesterdayText + " " + dateTimeFormat.Format(dateDateTime);
                }
                else
                {
                    return dfDate.Format(dateDateTime);
                }
            }
        }

        public static string GetLastUpdate(Context context, System.DateTime dateTime, string yesterdayText)
        {
            int year = dateTime.Year;
            int Month = dateTime.Month;
            int day = dateTime.Day;
            int hour = dateTime.Hour;
            int minute = dateTime.Minute;
            // Year 1 is what default(DateTime) and a zero-tick DateTime hold, such as what
            // SharedPrefsManager.GetDateTime returns for a missing key.
            if (year == 1)
            {
                return "";
            }
            // Only the hour and minute of this Date reach the output, because it is formatted with
            // the time format alone.
            Date dateDateTime = new Date(year, Month, day, hour, minute);
            var dateTimeFormat = Android.Text.Format.DateFormat.GetTimeFormat(context);

            // The comparison uses the device's local current date.
            if (dateTime.Date == System.DateTime.Now.Date)
            {
                //today
                return dateTimeFormat.Format(dateDateTime);
            }
            else
            {
                if (dateTime.Date == System.DateTime.Now.Date.AddDays(-1))
                {
                    // Unlike the millisecond overload, this one puts a comma after the yesterday
                    // word.
                    return yesterdayText + ", " + dateTimeFormat.Format(dateDateTime);
                }
                else
                {
                    // Day and month are not zero-padded here, so the fifth day of the third month
                    // gives "5/3" where the other overload gives "05/03".
                    return day + "/" + Month;
                }
            }
        }

        public static string GetTimeString(Context context, System.DateTime dateTime)
        {
            int year = dateTime.Year;
            int Month = dateTime.Month;
            int day = dateTime.Day;
            int hour = dateTime.Hour;
            int minute = dateTime.Minute;
            // As above, only the hour and minute of this Date appear in the time-format output.
            Date dateDateTime = new Date(year, Month, day, hour, minute);
            var dateTimeFormat = Android.Text.Format.DateFormat.GetTimeFormat(context);

            return dateTimeFormat.Format(dateDateTime);
        }
    }
}
