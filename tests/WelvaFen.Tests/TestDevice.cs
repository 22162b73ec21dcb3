using System.IO;
using Android.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelvaFen.Tests
{
    /// <summary>A fresh phone for each test: its own data folder and database file.</summary>
    public static class TestDevice
    {
        public static string Reset()
        {
            var dir = Path.Combine(Path.GetTempPath(), "welvafen-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Host.DataDir = dir;
            Host.IsConnected = true;
            WelvaFen.DAL.WelvaFenDB.s_DBPath = Path.Combine(dir, "WELVAFENdata.db3");
            return dir;
        }
    }
}
