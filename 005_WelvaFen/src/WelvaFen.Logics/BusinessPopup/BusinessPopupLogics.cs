using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using DataObjects.DataBaseObjects;
using SharedCommuncationObjects;
using WelvaFen.DAL;
using WelvaFen.Helpers;

namespace WelvaFen.Logics.BusinessPopup
{
    public interface IBusinessPopupOperations
    {
        void GotBusinessPopupDetails(string phoneNumber, bool succeeded, BusinessPopupModel businessPopupModel);
    }

    /// <summary>
    /// A business as its popup shows it: its details and whether it is open now.
    /// </summary>
    public class BusinessPopupModel
    {
        public string BusinessPhoneNumber { get; set; }
        public string BusinessName { get; set; }
        public bool IsOpenNow { get; set; }

        /// <summary>Milliseconds from now until the business next opens or closes; 0 when it has no opening times.</summary>
        public long NextChangeOpen_Close { get; set; }

        public bool isCrunched { get; set; }
    }

    public class BusinessPopupLogics
    {
        private const string TAG = "BusinessPopupLogics";

        private static BusinessPopupLogics s_Instance;

        public static BusinessPopupLogics GetInstance()
        {
            return s_Instance ?? (s_Instance = new BusinessPopupLogics());
        }

        /// <summary>
        /// Keeps the business numbers of the user's region that the server knows, to show their popup in a call.
        /// </summary>
        public void GetBusinessPhoneNumbersFromServer(Context context)
        {
            Logger.i(TAG, "GetBusinessPhoneNumbersFromServer Started");
            var response = Global.ServerAccessLayer.BusinessPopup.GetBusinessNumbers(context, new BusinessNumbersRequest { Region = UserUtils.User.Region });
            if (response.Status == BaseResponse.ResponseStatus.OK && response.Content != null)
            {
                WelvaFenDB_BusinessNumbers.SaveBusinessNumbersToTable(response.Content.Select(b => b.NormalizedNumber).ToList(), response.Content.Select(b => b.Region).ToList());
                WelvaFenSharedPreferences.SetNeedToResyncBusinessNumbers(false);
            }
            Logger.i(TAG, "GetBusinessPhoneNumbersFromServer Finished: " + response.Status);
        }

        public static bool IsBusinessNumber(string phoneNumber)
        {
            return WelvaFenDB_BusinessNumbers.GetIsBusinessNumber(phoneNumber);
        }

        /// <summary>
        /// Asks the server for the business's details in the background and hands them to the caller.
        /// </summary>
        public static void RequestBusinessDetails(Context context, string phoneNumber, IBusinessPopupOperations businessPopupOperations)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                Logger.i(TAG, "RequestBusinessDetails Started");
                var response = Global.ServerAccessLayer.BusinessPopup.GetBusinessDetails(context,
                    new BusinessPopupRequest { BusinessPhoneNumber = phoneNumber, Region = UserUtils.User.Region });
                bool succeeded = response.Status == BaseResponse.ResponseStatus.OK && response.Content != null;
                businessPopupOperations.GotBusinessPopupDetails(phoneNumber, succeeded, succeeded ? ToModel(phoneNumber, response.Content, DateTime.Now) : null);
                Logger.i(TAG, "RequestBusinessDetails Finished: " + succeeded);
            });
        }

        /// <summary>Whether the business is open at the given time, and when that next changes, from its opening times.</summary>
        public static BusinessPopupModel ToModel(string phoneNumber, BusinessDetails details, DateTime now)
        {
            var model = new BusinessPopupModel { BusinessPhoneNumber = phoneNumber, BusinessName = details.Name };
            var openings = (details.OpeningTimes ?? new List<Availability>()).Select(a => new
            {
                Start = now.Date.AddDays((a.Day - (int)now.DayOfWeek + 7) % 7).Add(TimeSpan.Parse(a.StartHours)),
                End = now.Date.AddDays((a.Day - (int)now.DayOfWeek + 7) % 7).Add(TimeSpan.Parse(a.EndHours)),
            }).SelectMany(a => new[] { a, new { Start = a.Start.AddDays(-7), End = a.End.AddDays(-7) }, new { Start = a.Start.AddDays(7), End = a.End.AddDays(7) } }).ToList();
            var current = openings.FirstOrDefault(a => a.Start <= now && now < a.End);
            model.IsOpenNow = current != null;
            var next = current != null ? current.End : openings.Where(a => a.Start > now).Select(a => a.Start).DefaultIfEmpty(now).Min();
            model.NextChangeOpen_Close = (long)(next - now).TotalMilliseconds;
            return model;
        }
    }

    /// <summary>
    /// Crunching a business: the user is told when the business opens or closes next.
    /// </summary>
    public class BusinessAction_Crunch
    {
        private const string TAG = "BusinessAction_Crunch";

        private readonly long m_NextChangeOpen_Close;

        public BusinessAction_Crunch(long nextChangeOpen_Close)
        {
            m_NextChangeOpen_Close = nextChangeOpen_Close;
        }

        public void Run(BusinessPopupModel businessPopupModel, bool isFromPopup)
        {
            Logger.i(TAG, "Run Started");
            var context = Application.Context;
            if (!businessPopupModel.isCrunched || m_NextChangeOpen_Close <= 0)
            {
                WelvaFenDB_BusinessCrunchNotifications.RemoveBusinessCrunchNotificationDetails(businessPopupModel.BusinessPhoneNumber);
                return;
            }
            long toggleTime = Java.Lang.JavaSystem.CurrentTimeMillis() + m_NextChangeOpen_Close;
            WelvaFenDB_BusinessCrunchNotifications.AddOrUpdateBusinessCrunchNotificationDetails(new DAL.Models.BusinessCrunchNotification
            {
                PhoneNumber = businessPopupModel.BusinessPhoneNumber, Name = businessPopupModel.BusinessName, NextToggleTime = toggleTime
            });
            Intent intent = new Intent(context, typeof(Notifications.BusinessPopup_AlarmReciverToCrunchAction));
            intent.SetAction("businessPopupCrunch");
            intent.PutExtra("businessPhoneNumber", businessPopupModel.BusinessPhoneNumber);
            intent.PutExtra("businessName", businessPopupModel.BusinessName);
            var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
            alarmManager.Set(AlarmType.RtcWakeup, toggleTime, PendingIntent.GetBroadcast(context, 1, intent, PendingIntentFlags.UpdateCurrent));
            Logger.i(TAG, "Run Finished");
        }
    }
}
