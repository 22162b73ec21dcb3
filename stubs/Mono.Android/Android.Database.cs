// Stand-in for the Android host (Mono.Android): the cursor over a content provider's query result (the rows
// are read when the query runs) and ContentObserver, which the ContentResolver tells of changes.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        int Position { get; }
        bool IsAfterLast { get; }
        bool IsClosed { get; }
        int ColumnCount { get; }
        string[] GetColumnNames();
        bool MoveToFirst();
        bool MoveToNext();
        bool MoveToPosition(int position);
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetColumnName(int columnIndex);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        double GetDouble(int columnIndex);
        float GetFloat(int columnIndex);
        bool IsNull(int columnIndex);
        void Close();
    }

    /// <summary>The rows of one query, with SQLite's conversions between the stored and the asked type.</summary>
    class RowsCursor : Java.Lang.Object, ICursor
    {
        readonly string[] m_Columns;
        readonly List<object[]> m_Rows;
        int m_Position = -1;

        public RowsCursor(string[] columns, List<object[]> rows)
        {
            m_Columns = columns;
            m_Rows = rows;
        }

        public int Count { get { return m_Rows.Count; } }
        public int Position { get { return m_Position; } }
        public bool IsAfterLast { get { return m_Rows.Count == 0 || m_Position >= m_Rows.Count; } }
        public bool IsClosed { get; private set; }
        public int ColumnCount { get { return m_Columns.Length; } }
        public string[] GetColumnNames() { return (string[])m_Columns.Clone(); }
        public string GetColumnName(int columnIndex) { return m_Columns[columnIndex]; }

        public bool MoveToPosition(int position)
        {
            m_Position = Math.Max(-1, Math.Min(position, m_Rows.Count));
            return m_Position >= 0 && m_Position < m_Rows.Count;
        }

        public bool MoveToFirst() { return MoveToPosition(0); }
        public bool MoveToNext() { return MoveToPosition(m_Position + 1); }

        public int GetColumnIndex(string columnName)
        {
            var name = columnName.Substring(columnName.LastIndexOf('.') + 1);
            return Array.FindIndex(m_Columns, c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
        }

        public int GetColumnIndexOrThrow(string columnName)
        {
            var index = GetColumnIndex(columnName);
            if (index < 0)
            {
                throw new ArgumentException("column '" + columnName + "' does not exist");
            }
            return index;
        }

        object Value(int columnIndex)
        {
            if (IsClosed || m_Position < 0 || m_Position >= m_Rows.Count)
            {
                throw new IndexOutOfRangeException("Index " + m_Position + " requested, with a size of " + m_Rows.Count);
            }
            return m_Rows[m_Position][columnIndex];
        }

        public bool IsNull(int columnIndex) { return Value(columnIndex) == null; }

        public string GetString(int columnIndex)
        {
            var value = Value(columnIndex);
            return value is double d ? d.ToString("R", CultureInfo.InvariantCulture) : value is byte[] b ? System.Text.Encoding.UTF8.GetString(b) : value?.ToString();
        }

        public double GetDouble(int columnIndex)
        {
            var value = Value(columnIndex);
            if (value is long l) return l;
            if (value is double d) return d;
            double parsed;
            return value is string s && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
        }

        public long GetLong(int columnIndex)
        {
            long parsed;
            return Value(columnIndex) is long l ? l
                : Value(columnIndex) is string s && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed
                : (long)GetDouble(columnIndex);
        }

        public int GetInt(int columnIndex) { return unchecked((int)GetLong(columnIndex)); }
        public float GetFloat(int columnIndex) { return (float)GetDouble(columnIndex); }

        public void Close() { IsClosed = true; }
        public override void Dispose() { Close(); }
    }

    public abstract class ContentObserver : Java.Lang.Object
    {
        readonly Android.OS.Handler m_Handler;

        public ContentObserver(Android.OS.Handler handler)
        {
            m_Handler = handler;
        }

        public virtual bool DeliverSelfNotifications() { return false; }

        public virtual void OnChange(bool selfChange) { }

        public virtual void OnChange(bool selfChange, Android.Net.Uri uri)
        {
            OnChange(selfChange);
        }

        /// <summary>Calls OnChange through the observer's handler, or at once when it has none.</summary>
        public void DispatchChange(bool selfChange, Android.Net.Uri uri)
        {
            if (m_Handler == null)
            {
                OnChange(selfChange, uri);
            }
            else
            {
                m_Handler.Post(() => OnChange(selfChange, uri));
            }
        }
    }
}
