using Android.App;
using Android.Content;


namespace WelvaFen.Notifications
{
    public class GCMNotifications_Registrar
    {
        public static void Register(Context con)
        {
            var apiKey = Application.Context.Resources.GetString(Resource.String.GCM_SENDER_ID);

            Intent intent = new Intent("com.google.android.c2dm.intent.REGISTER");
            intent.SetPackage("com.google.android.gsf");
            intent.PutExtra("app", PendingIntent.GetBroadcast(con, 0, new Intent(), 0));
            intent.PutExtra("sender", apiKey);
            con.StartService(intent);
        }
    }
}
