// Stand-in: replacement of the WelvaFen web service (not the real server): the SMS gateway, which only writes the message to the console and to a log file.
using System;
using System.IO;

namespace WelvaFenServerStandIn
{
    public class SmsGateway
    {
        static readonly object FileLock = new object();

        public SmsGateway(string logPath)
        {
            LogPath = Path.GetFullPath(string.IsNullOrWhiteSpace(logPath) ? "sms.log" : logPath);
        }

        public string LogPath { get; }

        public void SendCode(string phoneNumber, string code)
        {
            string line = "SMS to " + phoneNumber + ": WelvaFen code " + code;
            Console.WriteLine(line);
            lock (FileLock)
            {
                string folder = Path.GetDirectoryName(LogPath);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                File.AppendAllText(LogPath, line + Environment.NewLine);
            }
        }
    }
}
