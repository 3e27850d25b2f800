/*
 * Base for forward-only record readers. It holds the column list, a lowercase-keyed
 * name-to-ordinal map built from that list, a position count and a disposal event. Every typed
 * getter, GetValue and IsDBNull throw NotSupportedException here, so derived readers override the
 * ones they support. Name, type and ordinal lookups are answered from the column list. Dispose
 * releases the column data first and then raises the disposal handlers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace Devart.Data
{
    internal abstract class RecordReaderBase : DataRecordBase, IDataRecord, IDisposable
    {
        private bool reading;
        private ColumnCollection fields;
        private Dictionary<string, int> ordinals;
        private int recordsAffected;
        private EventHandler closed;

        /// <summary>
        /// Readers without columns share the frozen empty collection rather than allocating one.
        /// </summary>
        public RecordReaderBase()
            : this(ColumnCollection.ReadOnlyEmpty, 0)
        {
        }

        public RecordReaderBase(int recordsAffected)
            : this(ColumnCollection.ReadOnlyEmpty, recordsAffected)
        {
        }

        public RecordReaderBase(ColumnCollection fields, int recordsAffected)
        {
            if (fields == null)
                throw new ArgumentNullException("fields");

            this.recordsAffected = recordsAffected;
            this.InitializeFields(fields);
        }

        /// <summary>
        /// Each key is the alias, or the name when the alias is null, lowercased. On a collision
        /// the first column wins: columns labelled Id at 0 and ID at 1 both map to key id, and only
        /// ordinal 0 is kept.
        /// </summary>
        protected virtual void InitializeFields(ColumnCollection fields)
        {
            this.fields = fields;
            this.ordinals = new Dictionary<string, int>();
            for (int i = 0; i < fields.Count; i++)
            {
                string name = (fields[i].Alias ?? fields[i].Name).ToLower();
                if (!this.ordinals.ContainsKey(name))
                    this.ordinals.Add(name, i);
            }
        }

        /// <summary>
        /// Returns -1 for a null, empty or unknown name instead of throwing, unlike GetOrdinal.
        /// </summary>
        protected int GetOrdinalOrMinusOne(string name)
        {
            int ordinal;
            if (!string.IsNullOrEmpty(name) && this.ordinals.TryGetValue(name.ToLower(), out ordinal))
                return ordinal;
            return -1;
        }

        protected void SetPosition(int recordsAffected)
        {
            this.recordsAffected = recordsAffected;
        }

        /// <summary>
        /// ReleaseResources runs on every call, but the reading flag lets the disposal handlers
        /// fire only on the first. Afterwards the fields and map are null, so FieldCount and the
        /// name lookups throw.
        /// </summary>
        public void Dispose()
        {
            ReleaseResources(true);
            if (!this.reading)
            {
                this.reading = true;
                if (this.closed != null)
                    this.closed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Derived readers can override this to release their own resources; the base drops the
        /// column list and the ordinal map.
        /// </summary>
        protected virtual void ReleaseResources(bool disposing)
        {
            this.ordinals = null;
            this.fields = null;
        }

        public int GetPosition()
        {
            return this.recordsAffected;
        }

        public ColumnCollection GetFields()
        {
            return this.fields;
        }

        public virtual bool IsForwardOnly()
        {
            return true;
        }

        public virtual bool HasMoreBatches()
        {
            return false;
        }

        public virtual bool ReadNext()
        {
            return false;
        }

        /// <summary>
        /// Lock-free add: the combined delegate is published only if the field still holds the
        /// delegate it was built from. If another thread changed the field in between, the loop
        /// retries with the newer value.
        /// </summary>
        public void AddDisposedHandler(EventHandler value)
        {
            EventHandler current = this.closed;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref this.closed, combined, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Same retry loop as AddDisposedHandler, removing instead of combining.
        /// </summary>
        public void RemoveDisposedHandler(EventHandler value)
        {
            EventHandler current = this.closed;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler removed = (EventHandler)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref this.closed, removed, previous);
            }
            while (current != previous);
        }

        #region IDataRecord Members

        public int FieldCount { get { return this.GetFields().Count; } }

        /// <summary>
        /// The label follows the same alias-before-name rule as the ordinal map.
        /// </summary>
        public string GetName(int i)
        {
            return this.fields[i].Alias ?? this.fields[i].Name;
        }

        public string GetDataTypeName(int i)
        {
            return DbTypeMapper.GetDbTypeName(this.fields[i].DbType);
        }

        public virtual Type GetFieldType(int i)
        {
            return DbTypeMapper.GetType(this.fields[i].DbType);
        }

        public object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public object this[int i]
        {
            get { return GetValue(i); }
        }

        /// <summary>
        /// Lowercases the name to match the map's keys. An unknown name throws
        /// KeyNotFoundException, and a null name throws NullReferenceException.
        /// </summary>
        public int GetOrdinal(string name)
        {
            return this.ordinals[name.ToLower()];
        }

        public bool TryGetOrdinal(string name, out int ordinal)
        {
            return this.ordinals.TryGetValue(name.ToLower(), out ordinal);
        }

        /// <summary>
        /// Fills as many slots as both the array and the field list hold and maps database nulls to
        /// null rather than DBNull.Value.
        /// </summary>
        public int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
                values[i] = IsDBNull(i) ? null : GetValue(i);
            return count;
        }

        public virtual bool GetBoolean(int i)
        {
            throw new NotSupportedException();
        }

        public virtual byte GetByte(int i)
        {
            throw new NotSupportedException();
        }

        public virtual long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException();
        }

        public virtual char GetChar(int i)
        {
            throw new NotSupportedException();
        }

        public virtual long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not virtual, so a subclass cannot override it to support nested readers.
        /// </summary>
        public IDataReader GetData(int i)
        {
            throw new NotSupportedException();
        }

        public virtual DateTime GetDateTime(int i)
        {
            throw new NotSupportedException();
        }

        public virtual decimal GetDecimal(int i)
        {
            throw new NotSupportedException();
        }

        public virtual double GetDouble(int i)
        {
            throw new NotSupportedException();
        }

        public virtual float GetFloat(int i)
        {
            throw new NotSupportedException();
        }

        public virtual Guid GetGuid(int i)
        {
            throw new NotSupportedException();
        }

        public virtual short GetInt16(int i)
        {
            throw new NotSupportedException();
        }

        public virtual int GetInt32(int i)
        {
            throw new NotSupportedException();
        }

        public virtual long GetInt64(int i)
        {
            throw new NotSupportedException();
        }

        public virtual string GetString(int i)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// GetValues and the indexers rely on GetValue and IsDBNull, so a subclass must override
        /// both for those members to work.
        /// </summary>
        public virtual object GetValue(int i)
        {
            throw new NotSupportedException();
        }

        public virtual bool IsDBNull(int i)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Trims surrounding whitespace, then strips every leading and trailing double quote. The
        /// result is looked up among the type's enum values by value, ignoring case under the
        /// current culture. The matching entry's Name is returned, otherwise the cleaned text. For
        /// example, a quoted open padded with spaces becomes open, which matches an entry of value
        /// OPEN and returns that entry's Name.
        /// </summary>
        protected string GetEnumLabel(ColumnMetadata type, string value)
        {
            if (value != null)
            {
                string strValue = value.ToString().Trim();
                value = strValue.TrimStart('\"').TrimEnd('\"');
            }

            if(type.EnumValues != null)
            {
                EnumValue enumValue = 
                    Array.Find<EnumValue>(type.EnumValues, delegate(EnumValue v)
                    { return String.Equals(v.Value, (string)value, StringComparison.CurrentCultureIgnoreCase); });

                if (enumValue != null)
                    return enumValue.Name;
            }

            return (string)value;
        }
        #endregion

    }
}
