// Stand-in for Android.Database of Mono.Android: the rows a content query returns.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }

        bool MoveToFirst();

        int GetColumnIndex(string columnName);

        int GetColumnIndexOrThrow(string columnName);

        string GetString(int columnIndex);

        void Close();
    }

    /// <summary>
    /// A cursor over rows held in memory.
    /// </summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows = new List<object[]>();
        private int _position = -1;

        public MatrixCursor(string[] columnNames)
        {
            _columns = columnNames;
        }

        public int Count => _rows.Count;

        public void AddRow(object[] columnValues) => _rows.Add(columnValues);

        public bool MoveToFirst()
        {
            _position = 0;
            return _rows.Count > 0;
        }

        /// <summary>
        /// Lookup here is exact and case-sensitive, whereas Android's cursors match names ignoring
        /// case and drop a prefix up to a dot.
        /// </summary>
        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public int GetColumnIndexOrThrow(string columnName)
        {
            int index = GetColumnIndex(columnName);
            if (index < 0)
                throw new ArgumentException("column '" + columnName + "' does not exist");
            return index;
        }

        public string GetString(int columnIndex) => Current(columnIndex)?.ToString();

        public void Close()
        {
        }

        private object Current(int columnIndex)
        {
            if (_position < 0 || _position >= _rows.Count)
                throw new IndexOutOfRangeException($"Index {_position} requested, with a size of {_rows.Count}");
            return _rows[_position][columnIndex];
        }
    }
}
