namespace SharedCommuncationObjects
{
    public static class DeviceType
    {
        public const string Android = "Android";
        public const string Apple = "Apple";

        public const string Unknown = "Unknown";

        public static bool IsAndroidDevice(string deviceType)
        {
            //Since there are new users in the DB with NULL/empty DeviceType, we want to assume that they are all 
            //Android based. If that will change in the future, the new users will not be affected, since they will
            //always send a valid DeviceType.


            return string.IsNullOrEmpty(deviceType) || deviceType == Android;
        }

    }
}
