// Stand-in for the Android host (Mono.Android): the java.lang types that the app uses.
using System.Diagnostics;

namespace Java.Lang
{
    public partial class Object : System.IDisposable
    {
        object m_Value;

        public Object()
        {
        }

        Object(object value)
        {
            m_Value = value;
        }

        public static implicit operator Object(string value) { return new Object(value); }
        public static implicit operator Object(int value) { return new Object(value); }
        public static implicit operator Object(long value) { return new Object(value); }
        public static implicit operator Object(bool value) { return new Object(value); }

        public override string ToString()
        {
            return m_Value != null ? m_Value.ToString() : base.ToString();
        }

        public virtual void Dispose()
        {
        }
    }

    public interface ICharSequence
    {
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Throwable : System.Exception
    {
        StackTraceElement[] m_Trace = new StackTraceElement[0];

        public Throwable() { }
        public Throwable(string message) : base(message) { }

        public Throwable FillInStackTrace()
        {
            var frames = new StackTrace(1, true).GetFrames();
            m_Trace = System.Array.ConvertAll(frames, f => new StackTraceElement
            {
                ClassName = f.GetMethod()?.DeclaringType?.FullName,
                MethodName = f.GetMethod()?.Name,
                LineNumber = f.GetFileLineNumber()
            });
            return this;
        }

        public StackTraceElement[] GetStackTrace()
        {
            return m_Trace;
        }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class StackTraceElement : Object
    {
        public string ClassName { get; set; }
        public string MethodName { get; set; }
        public int LineNumber { get; set; }
    }

    public class Thread : Object
    {
        System.Threading.Thread m_Thread;

        public static Thread CurrentThread()
        {
            return new Thread { m_Thread = System.Threading.Thread.CurrentThread };
        }

        public long Id { get { return m_Thread.ManagedThreadId; } }

        public string Name { get { return m_Thread.Name ?? ("Thread-" + Id); } }

        public static void Sleep(long millis)
        {
            System.Threading.Thread.Sleep((int)millis);
        }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }
}
