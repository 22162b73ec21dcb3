/*
 * Application startup that publishes the app context and key activity types through Global and
 * attaches Raygun crash reporting. It also sets up the emergency file logger under external
 * storage and logs the app version and device build details. Failures while setting up logging or
 * reading the package info are logged and do not stop startup. A nested handler class reports
 * uncaught exceptions to Raygun and then passes them on to a stored default handler.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using WelvaFen.Fragments;
using WelvaFen.Helpers;
using WelvaFen.Utils;
using Java.Lang;
using Exception = Java.Lang.Exception;
using Environment = Android.OS.Environment;

namespace WelvaFen
{
    [Application(Theme = "@style/AppTheme", Icon = "@drawable/icon_welvafen", Label = "WelvaFen")]
    public class WelvaFenApplication : Application
    {
        const string TAG = "WelvaFenApplication";

        Thread.IUncaughtExceptionHandler m_DefaultUncaughtExceptionHandler;

        /// <summary>
        /// Android creates the application object through this JNI-handle constructor.
        /// </summary>
        public WelvaFenApplication(System.IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {

        }

        public override void OnCreate()
        {
            base.OnCreate();

            // Global and the settings instance are set up before anything else in OnCreate.
            Global.s_ApplicationContext = ApplicationContext;
            WelvaFen.InitSettings.getInstance(ApplicationContext);

            // Storing these types in Global lets other code refer to the popup service and to the
            // main and registration activities through Global.
            Global.s_PopupType = typeof(WelvaFen.PhoneState.Service_Popup_OutgoingCall);
            Global.s_MainActivityType = typeof(WelvaFen.MainActivity);
            Global.s_RegistrationActivityType = typeof(WelvaFen.RegistrationActivity);

            //RayGun
            Mindscape.Raygun4Net.RaygunClient.Attach(Resources.GetString(Resource.String.RAYGUN_KEY));

            //init the emergency logger
            try
            {
                // Logger setup uses the external storage root as its work path; any Throwable here
                // is only logged.
                string workPath = Environment.ExternalStorageDirectory.AbsolutePath;
                Logger.i(TAG, "init_env path = " + workPath);

                ELogger.SetWorkPath(workPath);
                ELogger.SetLoggerName(Logger.LOGGER_NAME_WELVAFEN);
                ELogger.SetWorkFileName(Logger.LOGGER_FILENAME_WELVAFEN);
                // Whether the emergency logger writes anything follows the log-enabled flag in
                // shared preferences.
                ELogger.SetEnable(WelvaFenSharedPreferences.GetIsLogEnabled());
            }
            catch (Java.Lang.Throwable e)
            {
                Logger.e(TAG, "onCreate: Failed to set logger. Exception occurred", e);
            }

            Logger.i(TAG, "OnCreate Started");

            //Log the version of current WelvaFen app
            Android.Content.PM.PackageManager manager = PackageManager;
            // Exception here is aliased to Java.Lang.Exception, so this catch only handles Java
            // exceptions; a .NET exception would still propagate out of OnCreate.
            try
            {
                string packageName = PackageName;
                Android.Content.PM.PackageInfo info = manager.GetPackageInfo(packageName, 0);
                string version = info.VersionName;

                Logger.i(TAG, "Running Welvafen version: " + version);
                Logger.i(TAG, "Device: " + Build.Device + " Manufacturer: " + Build.Manufacturer + " Model: " + Build.Model + " Android Build: " + Build.VERSION.Release);
                Logger.i(TAG, "Board: " + Build.Board + " Bootloader:" + Build.Bootloader + " Brand " + Build.Brand + " CPU_ABI: " + Build.CpuAbi + " CPU_ABI2: " + Build.CpuAbi2);
                Logger.i(TAG, "Display: " + Build.Display + " Fingerprint: " + Build.Fingerprint + " Hardware: " + Build.Hardware + " Host: " + Build.Host + " Product: " + Build.Product);
                Logger.i(TAG, "TAGS: " + Build.Tags + " Type: " + Build.Type + " User: " + Build.User);
            }
            catch (Exception e)
            {
                Logger.e(TAG, "onCreate, Exception Occured", e);
            }

            Logger.i(TAG, "OnCreate Finished");
        }


        public class WelvafenUncaughtExceptionHandler : Object, Thread.IUncaughtExceptionHandler
        {
            /// <summary>
            /// SetUncaugetExceptionHandler must store a handler before UncaughtException runs,
            /// because that handler is called unconditionally at the end.
            /// </summary>
            Thread.IUncaughtExceptionHandler m_DefaultUncaughtExceptionHandler;

            public void SetUncaugetExceptionHandler(Thread.IUncaughtExceptionHandler uncaughtExceptionHandler)
            {
                m_DefaultUncaughtExceptionHandler = uncaughtExceptionHandler;
            }

            public void UncaughtException(Thread thread, Throwable ex)
            {
                Logger.e(TAG, "WelvaFenUncaughtExceptionHandler, Exception Occurred: threadId=" + thread.Id, ex);

                // Reporting happens only when a Raygun client is attached. Two reports are sent:
                // the original throwable with the default arguments, and a separate marker
                // exception tagged "HandledException" that carries the thread id.
                if (Mindscape.Raygun4Net.RaygunClient.Current != null)
                {
                    Mindscape.Raygun4Net.RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                    Mindscape.Raygun4Net.RaygunClient.Current.SendInBackground(new Exception("WelvaFenUncaughtExceptionHandler, Exception Occurred: threadId=" + thread.Id), new string[] { "HandledException" });
                }

                if (ex != null)
                {
                    ex.PrintStackTrace();
                }

                // After logging and reporting, the exception is handed to the stored handler so
                // that its behavior still runs.
                m_DefaultUncaughtExceptionHandler.UncaughtException(thread, ex);
            }
        }
    }
}
