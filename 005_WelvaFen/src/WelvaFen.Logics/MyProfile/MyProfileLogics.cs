using Android.Content;
using SharedCommuncationObjects;
using WelvaFen.Helpers;

namespace WelvaFen.Logics.MyProfile
{
    /// <summary>
    /// What the user of this phone shows of itself.
    /// </summary>
    public class MyProfileModel
    {
    }

    public interface IMyProfileOperations
    {
        void SendMyFullStateFinished(bool succeeded);
    }

    public static class MyProfileLogics
    {
        private const string TAG = "MyProfileLogics";

        public static MyProfileModel GetMyProfileProperties()
        {
            return new MyProfileModel();
        }

        /// <summary>
        /// Sends the user's full state to the server and tells the caller, if any, whether it arrived.
        /// </summary>
        public static void SendMyFullStateToServer(Context context, IMyProfileOperations myProfileOperations)
        {
            Logger.i(TAG, "SendMyFullStateToServer Started");
            var response = new PhoneState.FullStateSender(context).SendFullState();
            if (myProfileOperations != null)
            {
                myProfileOperations.SendMyFullStateFinished(response.Status == BaseResponse.ResponseStatus.OK);
            }
            Logger.i(TAG, "SendMyFullStateToServer Finished");
        }
    }
}

namespace WelvaFen.Logics.MyProfile
{
    public interface IMyProfileUpdated
    {
        void MyProfileWasUpdated();
    }

    /// <summary>
    /// Tells the screens that show the user's profile that it changed (its state was updated by the phone).
    /// </summary>
    public static class MyProfileCallbacksUpdater
    {
        private static readonly System.Collections.Generic.List<IMyProfileUpdated> s_Callbacks = new System.Collections.Generic.List<IMyProfileUpdated>();

        public static void AddMyProfileUpdatedCallback(IMyProfileUpdated callback)
        {
            lock (s_Callbacks)
            {
                if (!s_Callbacks.Contains(callback)) s_Callbacks.Add(callback);
            }
        }

        public static void RemoveMyProfileUpdatedCallback(IMyProfileUpdated callback)
        {
            lock (s_Callbacks)
            {
                s_Callbacks.Remove(callback);
            }
        }

        public static void Update_MyProfilePropertiesWereUpdated()
        {
            IMyProfileUpdated[] callbacks;
            lock (s_Callbacks)
            {
                callbacks = s_Callbacks.ToArray();
            }
            foreach (var callback in callbacks)
            {
                callback.MyProfileWasUpdated();
            }
        }
    }
}
