/*
 * Provides a data record base that keeps a column list and a lowercase name-to-ordinal map, and
 * reports a stored row count. Every typed getter throws NotSupportedException, so derived readers
 * override only what they support. The constructors build the map through BuildOrdinalMap, which
 * derived classes may override, and every name lookup goes through that map. Dispose clears the
 * map and the column list through ReleaseResources and raises the Disposed event once. After that,
 * name lookups and GetName fail because both fields are null.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data
{
  internal abstract class RecordBase : NativeDataReader, IDataRecord, IDisposable
  {
    public RecordBase()
      : this(ColumnInfoCollection.Empty, 0)
    {
    }

    public RecordBase(int recordsAffected)
      : this(ColumnInfoCollection.Empty, recordsAffected)
    {
    }

    /// <summary>
    /// Both shorter constructors pass ColumnInfoCollection.Empty, so only a caller of this one can
    /// hand in a null list.
    /// </summary>
    public RecordBase(ColumnInfoCollection fieldList, int recordsAffected)
    {
      if (fieldList == null)
        throw new ArgumentNullException("fields");

      this.recordsAffected = recordsAffected;
      BuildOrdinalMap(fieldList);
    }

    /// <summary>
    /// Each key is the alias when set, otherwise the name, lowercased. When two columns share a key
    /// the first ordinal wins: with columns Id and id, the key "id" maps to 0 and ordinal 1 is
    /// reachable only by index. Overrides must still set fieldList and nameOrdinalMap, because
    /// every lookup reads them.
    /// </summary>
    protected virtual void BuildOrdinalMap(ColumnInfoCollection fieldList)
    {
      this.fieldList = fieldList;

      this.nameOrdinalMap = new Dictionary<string, int>();
      for (int i = 0; i < fieldList.Count; i++)
      {
        string key = (fieldList[i].Alias ?? fieldList[i].Name).ToLower();
        if (!this.nameOrdinalMap.ContainsKey(key))
          this.nameOrdinalMap.Add(key, i);
      }
    }

    /// <summary>
    /// Unlike GetOrdinal, this returns -1 instead of throwing for a null, empty or unknown name.
    /// </summary>
    protected int FindOrdinal(string name)
    {
      int result;
      if (!string.IsNullOrEmpty(name) && this.nameOrdinalMap.TryGetValue(name.ToLower(), out result))
        return result;
      else
        return -1;
    }

    protected void SetRowIndex(int value)
    {
      this.recordsAffected = value;
    }

    /// <summary>
    /// ReleaseResources runs on every call, but the flag makes the Disposed event fire only on the
    /// first.
    /// </summary>
    public void Dispose()
    {
      ReleaseResources(true);

      if (!disposed)
      {
        disposed = true;
        if (Disposed != null)
          Disposed(this, EventArgs.Empty);
      }
    }

    protected virtual void ReleaseResources(bool disposing)
    {
      nameOrdinalMap = null;

      fieldList = null;
    }

    #region internal
    bool disposed;
    ColumnInfoCollection fieldList;
    Dictionary<string, int> nameOrdinalMap;
    int recordsAffected;
    EventHandler Disposed;

    public int GetCurrentRow() { return recordsAffected; }
    public ColumnInfoCollection GetFieldList() { return this.fieldList; }

    public virtual bool IsExhausted { get { return true; } }
    public virtual bool HasRows { get { return false; } }
    public virtual bool Read() { return false; }

    /// <summary>
    /// Lock-free add: the combined delegate is stored only if the field still holds the value it
    /// was built from. Otherwise the loop retries against the newer value, so concurrent adds are
    /// not lost.
    /// </summary>
    public void AddDisposedHandler(EventHandler value)
    {
      EventHandler d1 = this.Disposed;
      EventHandler d2;
      do
      {
        d2 = d1;
        EventHandler d3 = (EventHandler)Delegate.Combine(d2, value);
        d1 = System.Threading.Interlocked.CompareExchange(ref this.Disposed, d3, d2);
      } while (d1 != d2);
    }

    /// <summary>
    /// Same compare-and-swap retry as AddDisposedHandler, but built with Delegate.Remove.
    /// </summary>
    public void RemoveDisposedHandler(EventHandler value)
    {
      EventHandler d1 = this.Disposed;
      EventHandler d2;
      do
      {
        d2 = d1;
        EventHandler d3 = (EventHandler)Delegate.Remove(d2, value);
        d1 = System.Threading.Interlocked.CompareExchange(ref this.Disposed, d3, d2);
      } while (d1 != d2);
    }

    #endregion

    #region IDataRecord Members

    public int FieldCount { get { return GetFieldList().Count; } }
    /// <summary>
    /// Returns the same alias-or-name text used as the map key, in its original case.
    /// </summary>
    public string GetName(int i) { return fieldList[i].Alias ?? fieldList[i].Name; }
    public string GetDataTypeName(int i) { return TypeMapper.MapDbType(fieldList[i].DbType); }
    public virtual Type GetFieldType(int i) { return TypeMapper.Map(fieldList[i].DbType); }
    public object this[string name] { get { return GetValue(GetOrdinal(name)); } }
    public object this[int i] { get { return GetValue(i); } }
    /// <summary>
    /// Matching is case-insensitive through the lowercase key. An unknown name throws
    /// KeyNotFoundException from the dictionary and a null name throws NullReferenceException, and
    /// the string indexer above inherits both.
    /// </summary>
    public int GetOrdinal(string name) { return nameOrdinalMap[name.ToLower()]; }
    /// <summary>
    /// Bool-returning form of GetOrdinal; index is 0 when the name is absent.
    /// </summary>
    public bool TryGetOrdinal(string name, out int index)
    {
      return nameOrdinalMap.TryGetValue(name.ToLower(), out index);
    }

    /// <summary>
    /// Fills only as many slots as both the array and the field list hold, starting at ordinal 0,
    /// and stores null for DB nulls.
    /// </summary>
    public int GetValues(object[] values)
    {
      // With a 3-slot array and 5 fields, ordinals 0 to 2 are filled and 3 is returned; any extra
      // array slots keep their old contents.
      int count = Math.Min(values.Length, FieldCount);
      for (int i = 0; i < count; i++)
        values[i] = IsDBNull(i) ? null : GetValue(i);

      return count;
    }

    /// <summary>
    /// The typed getters throw until a derived reader overrides them; GetData is not virtual, so it
    /// always throws.
    /// </summary>
    public virtual bool GetBoolean(int i) { throw new NotSupportedException(); }
    public virtual byte GetByte(int i) { throw new NotSupportedException(); }
    public virtual long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }
    public virtual char GetChar(int i) { throw new NotSupportedException(); }
    public virtual long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }
    public IDataReader GetData(int i) { throw new NotSupportedException(); }
    public virtual DateTime GetDateTime(int i) { throw new NotSupportedException(); }
    public virtual decimal GetDecimal(int i) { throw new NotSupportedException(); }
    public virtual double GetDouble(int i) { throw new NotSupportedException(); }
    public virtual float GetFloat(int i) { throw new NotSupportedException(); }
    public virtual Guid GetGuid(int i) { throw new NotSupportedException(); }
    public virtual short GetInt16(int i) { throw new NotSupportedException(); }
    public virtual int GetInt32(int i) { throw new NotSupportedException(); }
    public virtual long GetInt64(int i) { throw new NotSupportedException(); }
    public virtual string GetString(int i) { throw new NotSupportedException(); }
    public virtual object GetValue(int i) { throw new NotSupportedException(); }
    public virtual bool IsDBNull(int i) { throw new NotSupportedException(); }

    /// <summary>
    /// Strips surrounding whitespace, then every leading and trailing double quote, and looks the
    /// result up among the column's enum values by Value, ignoring case under the current culture.
    /// For input  "red"  and an entry with Value RED and Name Red it returns Red. With no match, or
    /// with no enum list, it returns red.
    /// </summary>
    protected string ResolveEnumValue(ColumnMetadata describe, string value)
    {
      EnumValueInfo mappedValue = null;
      string objValue = value == null ? null : value.ToString().Trim().TrimStart('"').TrimEnd('"');
      if (describe.EnumValues != null)
        mappedValue = System.Linq.Enumerable.FirstOrDefault(describe.EnumValues, v => string.Equals(v.Value, objValue, StringComparison.CurrentCultureIgnoreCase));
      return mappedValue != null ? mappedValue.Name : objValue;
    }
    #endregion
  }
}
