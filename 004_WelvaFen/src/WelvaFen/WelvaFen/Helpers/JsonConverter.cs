using Newtonsoft.Json;

namespace WelvaFen
{
    /// <summary>
    /// The app's JSON conversions (preferences, server requests and answers), handed on to Newtonsoft.Json.
    /// </summary>
    public static class JsonConverter
    {
        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string SerializeObject<T>(T value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static string SerializeObject2<T>(T value)
        {
            return SerializeObject(value);
        }
    }
}
