/*
 * Holds process-wide static state: the Android contexts, one cached ServerAccessLayer built from
 * the configured server address, and the shared PendingActions queue that the controllers and the
 * sync code reach through static properties.
 */
using Android.Content;

namespace WelvaFen
{
    public class Global
    {
        public static Context s_MainActivityContext;
        public static Context s_ApplicationContext;

        private static WelvaFen.Communication.ServerAccessLayer s_ServerAccessLayer;

        public static WelvaFen.Communication.ServerAccessLayer ServerAccessLayer
        {
            get
            {
                if (s_MainActivityContext == null)
                {
                    var temp = s_ApplicationContext;
                }
                // The address is read on every access but used only when no instance is cached, so
                // a changed address takes effect only after RenewServer.
                string serverAddress = InitSettings.getInstance(s_ApplicationContext).GetServerAddress();
                return s_ServerAccessLayer ?? (s_ServerAccessLayer = new WelvaFen.Communication.ServerAccessLayer(serverAddress));
            }
        }

        public static void RenewServer()
        {
            // Clearing the cache before reading the property forces a new instance built from the
            // current address.
            s_ServerAccessLayer = null;
            var temp = ServerAccessLayer;
        }

        private static WelvaFen.PhoneState.PendingActions s_PendingActions = new WelvaFen.PhoneState.PendingActions();

        public static WelvaFen.PhoneState.PendingActions PendingActions
        {
            get { return s_PendingActions; }
            set { s_PendingActions = value; }
        }
    }
}
