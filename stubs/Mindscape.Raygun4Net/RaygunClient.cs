// Stand-in for Mindscape.Raygun4Net (the Raygun crash-reporting service): not the service; the client
// logs what it is given to the console's error stream.
using System;
using System.Collections.Generic;

namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        public static RaygunClient Current { get; private set; }

        public string User { get; set; }

        public static void Attach(string apiKey)
        {
            Current = new RaygunClient();
        }

        public void SendInBackground(Exception exception, IList<string> tags)
        {
            Console.Error.WriteLine("Raygun [" + string.Join(",", tags) + "] user " + User + ": " + exception);
        }
    }
}
