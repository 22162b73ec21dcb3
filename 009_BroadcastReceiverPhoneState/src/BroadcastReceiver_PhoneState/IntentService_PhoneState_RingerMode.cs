/*
 * Records the phone's ringer mode. The service reads the current mode from AudioManager and keeps
 * it in a field. Through the base UpdateServerAndLocalDB it writes the mode to the cached user and
 * sends the full state to the server.
 */
using Android.App;
using Android.Content;
using Android.Media;
using WelvaFen.Helpers;
using WelvaFen.Logics.MyProfile;
using System;

namespace WelvaFen.PhoneState
{
    [Service]
    internal class IntentService_PhoneState_RingerMode : IntentService_PhoneState_Base
    {
        readonly static string TAG = "IntentService_PhoneState_RingerMode";
        /// <summary>
        /// Filled in OnHandleIntent before UpdateServerAndLocalDB, which reads it through
        /// UpdateLocalDb.
        /// </summary>
        private RingerMode ringerMode;
        protected override void OnHandleIntent(Intent intent)
        {
            Logger.i(TAG, "OnHandleIntent Started");
            try
            {
                var audioService = (AudioManager)ApplicationContext.GetSystemService(Context.AudioService);
                ringerMode = audioService.RingerMode;
                UpdateServerAndLocalDB(intent);
            }
            catch (System.Exception err)
            {
                Logger.e(TAG, "OnHandleIntent Failed", err);
                Raygun.SendHandledException(err);
            }
            Logger.i(TAG, "OnHandleIntent Finished");
        }

        protected override void AddPendingAction()
        {
            Logger.i(TAG, "AddPendingAction Called");
        }

        protected override void UpdateLocalDb(Intent intent)
        {
            Logger.i(TAG, "UpdateLocalDb Started");

            // Converts by numeric value: Android's Silent 0, Vibrate 1 and Normal 2 become the
            // PhoneRingerMode members with those numbers.
            m_User.PhoneRingerMode = (SharedCommuncationObjects.PhoneRingerMode)ringerMode;
            m_User.LastRecordDate = System.DateTime.Now;
            UserUtils.User = m_User;
            MyProfileCallbacksUpdater.Update_MyProfilePropertiesWereUpdated();

            Logger.i(TAG, "UpdateLocalDb Finished");
        }
    }
}
