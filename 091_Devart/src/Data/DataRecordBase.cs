/*
 * Base for read-only records over a fixed list of result columns. The constructor stores a record
 * count and builds a case-insensitive map from column name to ordinal, which GetOrdinal,
 * TryGetOrdinal, FindOrdinal and the string indexer all use. Values come from subclasses:
 * GetValue, IsDBNull and the typed getters here only throw NotImplementedException, and GetValues
 * and both indexers route through those overrides. Dispose clears the column state through
 * ReleaseResources and raises the disposed event, whose handlers are added and removed with
 * lock-free compare-and-swap loops.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.MailChimp;

namespace Devart.Data
{
    internal abstract class DataRecordBase : ExecutionResult, IDataRecord, IDisposable
    {
        /// <summary>
        /// Set on the first Dispose call so the disposed event fires once, even though
        /// ReleaseResources runs on every call.
        /// </summary>
        bool _disposed;
        FieldCollection _columns;
        /// <summary>
        /// Lower-cased alias (or name) mapped to the ordinal of its first occurrence; rebuilt by
        /// InitializeFields and set to null by ReleaseResources.
        /// </summary>
        Dictionary<string, int> _columnMap;
        /// <summary>
        /// Holds the count passed to the constructor, and is also the value written by SetPosition
        /// and read back by GetPosition.
        /// </summary>
        int _recordsAffected;
        /// <summary>
        /// Multicast handler list raised once by Dispose; it is only changed through the
        /// compare-and-swap loops in AddDisposed and RemoveDisposed.
        /// </summary>
        EventHandler _disposing;

        /// <summary>
        /// Both shorter constructors use the shared empty read-only collection, so such a record
        /// has FieldCount 0 and every name lookup misses.
        /// </summary>
        public DataRecordBase() : this(FieldCollection.EmptyReadOnly, 0)
        {
        }

        public DataRecordBase(int recordsAffected)
            : this(FieldCollection.EmptyReadOnly, recordsAffected)
        {
        }

        public DataRecordBase(FieldCollection columns, int recordsAffected)
        {
            if (columns == null)
                throw new ArgumentNullException("fields");

            _recordsAffected = recordsAffected;

            InitializeFields(columns);
        }

        /// <summary>
        /// Virtual so a subclass can take over column setup; an override must still fill _columns
        /// and _columnMap, because every lookup below reads them.
        /// </summary>
        protected virtual void InitializeFields(FieldCollection columns)
        {
            _columns = columns;
            _columnMap = new Dictionary<string, int>();

            for (int i = 0; i < columns.Count; i++)
            {
                // The alias wins over the name and the key is lower-cased, so "Email" and "email"
                // collide; for columns Id (0) and id (1) the map keeps only id -> 0.
                string name = (columns[i].Alias ?? columns[i].Name).ToLower();

                if (!_columnMap.ContainsKey(name))
                    _columnMap.Add(name, i);
            }
        }

        /// <summary>
        /// Non-throwing lookup: a null or empty name, or an unknown one, gives -1 instead of the
        /// exception GetOrdinal raises.
        /// </summary>
        protected int FindOrdinal(string name)
        {
            int nIndex;

            if (!string.IsNullOrEmpty(name) && _columnMap.TryGetValue(name.ToLower(), out nIndex))
                return nIndex;
            else
                return -1;
        }

        /// <summary>
        /// Writes the same field the constructor filled with the records-affected count, so
        /// GetPosition returns whichever value was set last.
        /// </summary>
        protected void SetPosition(int value)
        {
            _recordsAffected = value;
        }

        /// <summary>
        /// Safe to call more than once: resources are released on each call, but the disposing
        /// handlers run only on the first.
        /// </summary>
        public void Dispose()
        {
            ReleaseResources(true);
            if (!_disposed)
            {
                _disposed = true;
                if (_disposing != null)
                    _disposing(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Subclasses override this to free their own state; after it runs GetFields returns null.
        /// </summary>
        protected virtual void ReleaseResources(bool disposing)
        {
            _columnMap = null;
            _columns = null;
        }

        public int GetPosition()
        {
            return _recordsAffected;
        }

        public FieldCollection GetFields()
        {
            return _columns;
        }

        /// <summary>
        /// Default capabilities: readable, not writable, not loaded; subclasses override what they
        /// support.
        /// </summary>
        public virtual bool CanRead()
        {
            return true;
        }

        public virtual bool CanWrite()
        {
            return false;
        }

        public virtual bool IsLoaded()
        {
            return false;
        }

        /// <summary>
        /// Reads the current list, builds a combined list and swaps it in only if no other thread
        /// replaced the field meanwhile; otherwise it retries with the newer list, so concurrent
        /// adds are not lost.
        /// </summary>
        public void AddDisposed(EventHandler value)
        {
            EventHandler existing = _disposing;
            EventHandler comparand;
            do
            {
                comparand = existing;
                EventHandler value2 = (EventHandler)Delegate.Combine(comparand, value);
                existing = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _disposing, value2, comparand);
            } while (existing != comparand);
        }

        /// <summary>
        /// Same retry loop as AddDisposed, with Delegate.Remove; removing a handler that was never
        /// added leaves the list as it was.
        /// </summary>
        public void RemoveDisposed(EventHandler value)
        {
            EventHandler existing = _disposing;
            EventHandler comparand;
            do
            {
                comparand = existing;
                EventHandler value2 = (EventHandler)Delegate.Remove(comparand, value);
                existing = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _disposing, value2, comparand);
            } while (existing != comparand);
        }

        #region IDataRecord

        /// <summary>
        /// Goes through GetFields, so it reflects whatever collection InitializeFields last stored.
        /// </summary>
        public int FieldCount
        {
            get { return GetFields().Count; }
        }

        /// <summary>
        /// Returns the alias when present and otherwise the name, the same choice used to key the
        /// ordinal map.
        /// </summary>
        public string GetName(int i)
        {
            return _columns[i].Alias ?? _columns[i].Name;
        }

        public string GetDataTypeName(int i)
        {
            // The type name and the CLR type both come from the column's DbType through
            // MailChimpTypeConverter, not from the values.
            return MailChimpTypeConverter.ToString(_columns[i].DbType);
        }

        public virtual Type GetFieldType(int i)
        {
            return MailChimpTypeConverter.ToType(_columns[i].DbType);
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
        /// The name is lower-cased before lookup; an unknown name makes the dictionary indexer
        /// throw KeyNotFoundException, unlike FindOrdinal.
        /// </summary>
        public int GetOrdinal(string name)
        {
            return _columnMap[name.ToLower()];
        }

        public bool TryGetOrdinal(string name, out int index)
        {
            return _columnMap.TryGetValue(name.ToLower(), out index);
        }

        /// <summary>
        /// Fills at most FieldCount slots, leaving any extra array slots untouched;
        /// nulls are stored as null, not DBNull.Value.
        /// </summary>
        public int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
                values[i] = IsDBNull(i) ? null : GetValue(i);
            return count;
        }

        /// <summary>
        /// The typed getters, GetValue and IsDBNull throw until a subclass overrides them; GetData
        /// is not virtual and cannot be overridden.
        /// </summary>
        public virtual bool GetBoolean(int i)
        {
            throw new NotImplementedException();
        }

        public virtual byte GetByte(int i)
        {
            throw new NotImplementedException();
        }

        public virtual long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            throw new NotImplementedException();
        }

        public virtual char GetChar(int i)
        {
            throw new NotImplementedException();
        }

        public virtual long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            throw new NotImplementedException();
        }

        public IDataReader GetData(int i)
        {
            throw new NotImplementedException();
        }

        public virtual DateTime GetDateTime(int i)
        {
            throw new NotImplementedException();
        }

        public virtual decimal GetDecimal(int i)
        {
            throw new NotImplementedException();
        }

        public virtual double GetDouble(int i)
        {
            throw new NotImplementedException();
        }

        public virtual float GetFloat(int i)
        {
            throw new NotImplementedException();
        }

        public virtual Guid GetGuid(int i)
        {
            throw new NotImplementedException();
        }

        public virtual short GetInt16(int i)
        {
            throw new NotImplementedException();
        }

        public virtual int GetInt32(int i)
        {
            throw new NotImplementedException();
        }

        public virtual long GetInt64(int i)
        {
            throw new NotImplementedException();
        }

        public virtual string GetString(int i)
        {
            throw new NotImplementedException();
        }

        public virtual object GetValue(int i)
        {
            throw new NotImplementedException();
        }

        public virtual bool IsDBNull(int i)
        {
            throw new NotImplementedException();
        } 
        
        /// <summary>
        /// Normalises a raw value by trimming whitespace and then the surrounding double quotes,
        /// and returns the display name of the enum item whose Value matches it ignoring case. For
        /// example, a raw value of space, quote, active, quote, space becomes active; if an item
        /// has Value "Active", its Name is returned.
        /// </summary>
        protected string GetEnumDisplayValue(ColumnBase column, string value)
        {
            if (column.EnumValues != null)
            {
                // Only the first matching item is used; with no EnumValues, or no match, the
                // trimmed raw text is returned instead.
                EnumItem ev = column.EnumValues.FirstOrDefault(
                    (item) => String.Equals(item.Value, value == null ? null : value.ToString().Trim().TrimStart('"').TrimEnd('"'), StringComparison.CurrentCultureIgnoreCase));
                if (ev != null)
                    return ev.Name;
            }
            // A null value stays null rather than becoming an empty string.
            return value == null ?  null : value.ToString().Trim().TrimStart('"').TrimEnd('"') ;
        }

        #endregion
    }
}
