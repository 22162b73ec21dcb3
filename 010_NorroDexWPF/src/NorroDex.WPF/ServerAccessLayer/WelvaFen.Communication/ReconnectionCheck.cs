/*
 * Background IntentService started after a transient or busy failure. It probes the server's
 * account/HelloWorld endpoint up to four times with growing delays. On the first 200 OK it clears
 * the global faulty-connection flag and replays pending actions. It gives up early if the device
 * reports no internet, and clears the flag after the last failed try as well.
 */
using System;
using System.Net;
using Android.App;
using Android.Content;

namespace WelvaFen.Communication
{
    [Service]
    class ReconnectionCheck : IntentService
    {
        public const string ServerAddress = "ServerAddress";

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                // The address is passed as an intent extra under the ServerAddress key, which
                // StartReconnectSequence fills in.
                Start(intent.GetStringExtra(ServerAddress));
            }
            catch (Exception ex)
            {
                Helpers.Raygun.SendHandledException(ex);
            }
        }

        public void Start(string serverAddress)
        {
            var isRunning = Global.ServerAccessLayer.WelvaFenServer.IsFaultyConnection;
            // If the flag was already cleared, for example by a successful request, no probe is
            // needed.
            if (!isRunning)
            {
                return;
            }
            for (int cnt = 0; cnt < 4; cnt++)
            {
                if (!Helpers.DeviceUtils.IsConnectedToInternet(this))
                {
                    return;
                }
                // The delay is 300·cnt³ ms, so for cnt 0, 1, 2, 3 it is 0, 300, 2400 and 8100 ms.
                // The first probe runs immediately.
                Java.Lang.Thread.Sleep(300*(cnt*cnt*cnt));
                if (IsConnected(serverAddress))
                {
                    Global.ServerAccessLayer.WelvaFenServer.IsFaultyConnection = false;
                    Global.PendingActions.SendAll(this, true);
                    return;
                }
            }
            // Clearing the flag after four failures lets the next ordinary request try the network
            // again, and possibly restart this sequence.
            Global.ServerAccessLayer.WelvaFenServer.IsFaultyConnection = false;
        }

        static bool IsConnected(string serverAddress)
        {
            try
            {
                var request = WebRequest.Create(String.Format("{0}/account/HelloWorld", serverAddress));
                // Each probe is capped at 5000 ms. A timeout surfaces as a WebException and counts
                // as not connected.
                request.Timeout = 5000;
                var response = (HttpWebResponse)request.GetResponse();
                return (response != null && response.StatusCode == HttpStatusCode.OK);
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
