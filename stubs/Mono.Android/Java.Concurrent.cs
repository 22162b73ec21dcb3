// Stand-in for the Android host (Mono.Android): java.util.concurrent thread pools, on the device's
// background work (Host.RunInBackground), and java.util.regex as the app uses them.
using Android.Runtime;

namespace Java.Util.Concurrent
{
    public interface IExecutorService
    {
        void Execute(Java.Lang.IRunnable command);
        void Shutdown();
    }

    public static partial class Executors
    {
        class Pool : Java.Lang.Object, IExecutorService
        {
            public void Execute(Java.Lang.IRunnable command) { Host.RunInBackground(command.Run); }
            public void Shutdown() { }
        }

        public static IExecutorService NewFixedThreadPool(int threads)
        {
            return new Pool();
        }
    }
}

namespace Java.Util.Regex
{
    public class Pattern : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex m_Regex;

        public Pattern(string regex)
        {
            m_Regex = new System.Text.RegularExpressions.Regex(regex);
        }

        public Matcher Matcher(string input) { return new Matcher(m_Regex, input); }
    }

    public class Matcher : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex m_Regex;
        readonly string m_Input;

        internal Matcher(System.Text.RegularExpressions.Regex regex, string input)
        {
            m_Regex = regex;
            m_Input = input ?? "";
        }

        /// <summary>Whether the whole input matches.</summary>
        public bool Matches()
        {
            var match = m_Regex.Match(m_Input);
            return match.Success && match.Index == 0 && match.Length == m_Input.Length;
        }
    }
}

namespace Android.Util
{
    public static class Patterns
    {
        public static readonly Java.Util.Regex.Pattern EmailAddress = new Java.Util.Regex.Pattern(@"[a-zA-Z0-9\+\.\_\%\-]{1,256}@[a-zA-Z0-9][a-zA-Z0-9\-]{0,64}(\.[a-zA-Z0-9][a-zA-Z0-9\-]{0,25})+");
    }
}

namespace Android.Accounts
{
    public class Account : Java.Lang.Object
    {
        public Account(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public string Type { get; }
    }

    /// <summary>The accounts the device was given (Host.Accounts).</summary>
    public class AccountManager : Java.Lang.Object
    {
        public static AccountManager Get(Android.Content.Context context) { return new AccountManager(); }

        public Account[] GetAccounts() { return Host.Accounts.ToArray(); }
    }
}
