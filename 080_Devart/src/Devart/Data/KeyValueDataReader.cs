/*
 * Presents an array of key/value pairs as a two-column reader, with column 0 holding the key and
 * column 1 the value. NextResult moves to the next pair. Once it runs past the end, or the reader
 * is disposed, the finished flag makes every column accessor throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data
{
    internal sealed class KeyValueDataReader<T0, T1> : RecordReaderBase
    {
        /// <summary>
        /// Set when NextResult passes the last pair or on dispose, and never cleared afterwards.
        /// </summary>
        bool finished;
        int position;
        KeyValuePair<T0, T1> current;

        KeyValuePair<T0, T1>[] items;

        internal KeyValueDataReader(
            ColumnInfoCollection columns,
            KeyValuePair<T0, T1>[] items) : base(columns, items.Length)
        {
            this.items = items;
        }

        public override bool HasRows
        {
            get { return this.finished; }
        }

        public override bool IsClosed
        {
            get { return this.items.Length > 0; }
        }

        /// <summary>
        /// The first call loads the first pair. Until then, current holds the default pair.
        /// </summary>
        public override bool NextResult()
        {
            if (this.position < this.items.Length)
            {
                this.current = this.items[this.position++];
                return true;
            }

            this.finished = true;
            return false;
        }

        protected override void DisposeCore(bool disposing)
        {
            this.finished = true;

            base.DisposeCore(disposing);
        }

        public override string GetString(int i)
        {
            this.CheckColumn(i);
            object value = i == 0 ?
                (object)this.current.Key :
                (object)this.current.Value;

            // A null key or value makes ToString throw NullReferenceException.
            return value.ToString();
        }

        public override Guid GetGuid(int i)
        {
            this.CheckColumn(i);
            object value = i == 0 ?
                (object)this.current.Key :
                (object)this.current.Value;

            // Unboxing throws InvalidCastException unless the stored value is a Guid.
            return (Guid)value;
        }
        public override object GetValue(int i)
        {
            this.CheckColumn(i);
            return i == 0 ? (object)this.current.Key : (object)this.current.Value;
        }

        public override bool IsDBNull(int i)
        {
            this.CheckColumn(i);
            object value = i == 0 ? (object)this.current.Key : (object)this.current.Value;
            // Both null and DBNull count as null.
            return value == null || value is DBNull;
        }

        private void CheckColumn(int ordinal)
        {
            if (this.finished)
                throw new InvalidOperationException();

            // Only two columns exist, so ordinals above 1 throw.
            if (ordinal > 1)
                throw new IndexOutOfRangeException();
        }
    }
}
