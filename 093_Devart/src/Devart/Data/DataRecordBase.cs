/*
 * Exposes a ColumnBindingList as an IDataRecord, resolving column names through a dictionary keyed
 * by the lowercased alias or name, built when the fields are set. Typed getters, GetValue and
 * IsDBNull throw NotImplementedException here, so derived records supply the values, and GetValues
 * and both indexers route through those overrides. Dispose clears the field state and raises the
 * disposed handlers on the first call only. Handlers are added and removed without locks through a
 * compare-and-swap loop on one delegate field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace Devart.Data
{
  internal abstract class DataRecordBase : BaseRecord, IDataRecord, IDisposable
  {
    /// <summary>
    /// Set on the first Dispose so the disposed handlers are raised only once.
    /// </summary>
    private bool fDisposed;
    private ColumnBindingList fFields;
    /// <summary>
    /// Maps the lowercased alias, or the name when there is no alias, to the first column index
    /// that produced that key.
    /// </summary>
    private Dictionary<string, int> fFieldOrdinals;
    private int fBehavior;
    private EventHandler fDisposedHandler;

    public DataRecordBase()
      : this(ColumnBindingList.Empty, 0)
    {
    }

    public DataRecordBase(int behavior)
      : this(ColumnBindingList.Empty, behavior)
    {
    }

    /// <summary>
    /// Both shorter constructors pass ColumnBindingList.Empty, so only a null passed here raises
    /// ArgumentNullException.
    /// </summary>
    public DataRecordBase(ColumnBindingList fields, int behavior)
    {
      if (fields == null)
        throw new ArgumentNullException("fields");
      this.fBehavior = behavior;
      this.InitializeFields(fields);
    }

    protected virtual void InitializeFields(ColumnBindingList fields)
    {
      this.fFields = fields;
      this.fFieldOrdinals = new Dictionary<string, int>();
      for (int i = 0; i < fields.Count; i++)
      {
        // The lowercasing uses the current culture. A duplicate keeps its first position: columns
        // "Id" then "ID" both give "id", which maps to 0.
        string key = (fields[i].Alias ?? fields[i].Name).ToLower();
        if (!this.fFieldOrdinals.ContainsKey(key))
          this.fFieldOrdinals.Add(key, i);
      }
    }

    /// <summary>
    /// Returns -1 for a null, empty or unknown name instead of throwing, unlike GetOrdinal.
    /// </summary>
    protected int FindOrdinal(string fieldName)
    {
      int result;
      if (string.IsNullOrEmpty(fieldName) || !this.fFieldOrdinals.TryGetValue(fieldName.ToLower(), out result))
        return -1;
      return result;
    }

    protected void SetBehavior(int value)
    {
      this.fBehavior = value;
    }

    public void Dispose()
    {
      // Dispose3 runs on every call, while the handlers below are raised only on the first call.
      this.Dispose3(true);
      if (!this.fDisposed)
      {
        this.fDisposed = true;
        if (this.fDisposedHandler == null)
          return;
        this.fDisposedHandler((object) this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// The base only drops the field list and the ordinal map. Overrides release their own state as
    /// well.
    /// </summary>
    protected virtual void Dispose3(bool isDisposed)
    {
      this.fFieldOrdinals = (Dictionary<string, int>) null;
      this.fFields = (ColumnBindingList) null;
    }

    public int Behavior => this.fBehavior;

    public ColumnBindingList Fields => this.fFields;

    public virtual bool IsReadable => true;

    public virtual bool IsExhausted => false;

    public virtual bool CanAdvance() => false;

    /// <summary>
    /// Reads the chain, combines it with the handler and stores the result only if the field still
    /// holds what was read; otherwise it retries with the newer value, so concurrent adds lose no
    /// handler.
    /// </summary>
    public void AddDisposed(EventHandler handler)
    {
      EventHandler current = this.fDisposedHandler;
      EventHandler previous;
      do
      {
        previous = current;
        EventHandler combined = (EventHandler) Delegate.Combine(previous, handler);
        current = Interlocked.CompareExchange<EventHandler>(ref this.fDisposedHandler, combined, previous);
      }
      while ((object) current != (object) previous);
    }

    /// <summary>
    /// Same compare-and-swap loop as AddDisposed. Removing a handler that is not in the chain
    /// leaves it unchanged.
    /// </summary>
    public void RemoveDisposed(EventHandler handler)
    {
      EventHandler current = this.fDisposedHandler;
      EventHandler previous;
      do
      {
        previous = current;
        EventHandler remaining = (EventHandler) Delegate.Remove(previous, handler);
        current = Interlocked.CompareExchange<EventHandler>(ref this.fDisposedHandler, remaining, previous);
      }
      while ((object) current != (object) previous);
    }

    public int FieldCount => this.Fields.Count;

    /// <summary>
    /// Returns the alias or name in its original case, while lookups by name use the lowercased
    /// form.
    /// </summary>
    public string GetName(int i) => this.fFields[i].Alias ?? this.fFields[i].Name;

    public string GetDataTypeName(int i) => DbTypeMapper.DbTypeToTypeName(this.fFields[i].DbType);

    public virtual Type GetFieldType(int i) => DbTypeMapper.DbTypeToType(this.fFields[i].DbType);

    public object this[string name] => this.GetValue(this.GetOrdinal(name));

    public object this[int i] => this.GetValue(i);

    /// <summary>
    /// Throws KeyNotFoundException for an unknown name; use TryGetOrdinal or FindOrdinal to avoid
    /// the exception.
    /// </summary>
    public int GetOrdinal(string name) => this.fFieldOrdinals[name.ToLower()];

    public bool TryGetOrdinal(string name, out int ordinal) => this.fFieldOrdinals.TryGetValue(name.ToLower(), out ordinal);

    public int GetValues(object[] values)
    {
      // Fills only as many slots as both the array and the field list hold, and returns that
      // count.
      int count = Math.Min(values.Length, this.FieldCount);
      for (int index = 0; index < count; ++index)
        values[index] = this.IsDBNull(index) ? (object) null : this.GetValue(index);
      return count;
    }

    /// <summary>
    /// Each typed accessor throws unless a derived record overrides it.
    /// </summary>
    public virtual bool GetBoolean(int i) => throw new NotImplementedException();

    public virtual byte GetByte(int i) => throw new NotImplementedException();

    public virtual long GetBytes(
      int i,
      long fieldOffset,
      byte[] buffer,
      int bufferoffset,
      int length)
    {
      throw new NotImplementedException();
    }

    public virtual char GetChar(int i) => throw new NotImplementedException();

    public virtual long GetChars(
      int i,
      long fieldoffset,
      char[] buffer,
      int bufferoffset,
      int length)
    {
      throw new NotImplementedException();
    }

    public IDataReader GetData(int i) => throw new NotImplementedException();

    public virtual DateTime GetDateTime(int i) => throw new NotImplementedException();

    public virtual Decimal GetDecimal(int i) => throw new NotImplementedException();

    public virtual double GetDouble(int i) => throw new NotImplementedException();

    public virtual float GetFloat(int i) => throw new NotImplementedException();

    public virtual Guid GetGuid(int i) => throw new NotImplementedException();

    public virtual short GetInt16(int i) => throw new NotImplementedException();

    public virtual int GetInt32(int i) => throw new NotImplementedException();

    public virtual long GetInt64(int i) => throw new NotImplementedException();

    public virtual string GetString(int i) => throw new NotImplementedException();

    public virtual object GetValue(int i) => throw new NotImplementedException();

    public virtual bool IsDBNull(int i) => throw new NotImplementedException();

    /// <summary>
    /// Trims whitespace and then every leading and trailing double quote: `  "Active" ` becomes
    /// Active. If an EnumValue's Value equals that text, ignoring case in the current culture, its
    /// Name is returned; otherwise the trimmed text is. A null input stays null.
    /// </summary>
    protected string MatchEnumName(FieldDefinition meta, string data)
    {
      string str = data == null ? (string) null : data.Trim().TrimStart('"').TrimEnd('"');
      if (meta.EnumValues != null)
      {
        EnumValue enumValue = Enumerable.FirstOrDefault<EnumValue>(meta.EnumValues, (Func<EnumValue, bool>) (d => string.Equals(d.Value, str, StringComparison.CurrentCultureIgnoreCase)));
        if (enumValue != null)
          return enumValue.Name;
      }
      return str;
    }
  }
}
