/*
 * Shared base for the phone-state services. OnCreate caches UserUtils.User in m_User. A subclass
 * computes its value in OnHandleIntent and calls UpdateServerAndLocalDB. That method runs the
 * subclass UpdateLocalDb to change and store the user, then sends a full-state request built from
 * UserUtils.User.
 */
using Android.App;
using Android.Content;
using WelvaFen.DB;
using WelvaFen.Logics.MyProfile;
using SharedCommuncationObjects;
using System;


namespace WelvaFen.PhoneState
{
    internal abstract class IntentService_PhoneState_Base : IntentService
    {
        public const string Action = "PhoneAction";
        readonly static string TAG = "IntentService_PhoneState_Base";
        protected User m_User;
        protected abstract void AddPendingAction();
        /// <summary>
        /// UpdateLocalDb runs synchronously inside UpdateServerAndLocalDB; this class never calls
        /// AddPendingAction.
        /// </summary>
        protected abstract void UpdateLocalDb(Intent intent);

        public override void OnCreate()
        {
            Helpers.Logger.i(TAG, "OnCreate Started");
            base.OnCreate();
            m_User = UserUtils.User;
            Helpers.Logger.i(TAG, "OnCreate Finished");
        }

        protected void UpdateServerAndLocalDB(Intent intent)
        {
            Helpers.Logger.i(TAG, "UpdateServerAndLocalDB Started");
            // Order matters: the local update stores the changed user first, so the request built
            // afterwards includes the change.
            UpdateLocalDb(intent);
            SendMyFullStateToServer();
            Helpers.Logger.i(TAG, "UpdateServerAndLocalDB Finished");
        }

        protected virtual BaseResponse SendMyFullStateToServer()
        {
            Helpers.Logger.i(TAG, "SendMyFullStateToServer Started");
            StateByBitsRequest stateByBitsRequest = UserUtils.User.GetStateByBitsRequest(this, false, false);
            BaseResponse response = Global.ServerAccessLayer.MyFullState.SendMyFullStateToServer(this, stateByBitsRequest);
            Helpers.Logger.i(TAG, "SendMyFullStateToServer Finished");
            return response;
        }

        public bool IsConnected()
        {
            Helpers.Logger.i(TAG, "IsConnected Started");
            var connectivityManager = (Android.Net.ConnectivityManager)GetSystemService(Context.ConnectivityService);
            // With no active network, ActiveNetworkInfo is null and the method returns false
            // instead of throwing.
            var networkInfo = connectivityManager.ActiveNetworkInfo;

            bool isConnected = networkInfo != null && networkInfo.IsConnected;
            Helpers.Logger.i(TAG, "IsConnected Finished");
            return isConnected;
        }

       
    }
}
