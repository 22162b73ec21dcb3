/*
 * A thin static wrapper over RaygunClient for crash reporting: Init attaches the client with its
 * key, and the other calls do nothing until RaygunClient.Current exists.
 */
using Mindscape.Raygun4Net;
using System;

namespace WelvaFen.Helpers
{
    public class Raygun
    {
        /// <summary>
        /// Tags attached to every handled exception sent below.
        /// </summary>
        public static string[] DefaultRayGunArguments = new string[] { "HandledException" };

        public static void Init(string raygunKey)
        {
            RaygunClient.Attach(raygunKey);
        }

        public static void SetCurrentPhoneNumber(string phoneNumber)
        {
            if (RaygunClient.Current != null) RaygunClient.Current.User = phoneNumber;
        }

        public static void SendHandledException(Exception ex)
        {
            // Sent in the background, so the call does not wait for delivery.
            if (RaygunClient.Current != null) RaygunClient.Current.SendInBackground(ex, DefaultRayGunArguments);
        }
    }
}
