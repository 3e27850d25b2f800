/*
 * Supplies the shared IDataRecord plumbing for record readers: it keeps the column list, a
 * lowercase name-to-ordinal index built from that list, a nesting depth and a one-shot disposed
 * notification. Lookups by name (the string indexer, GetOrdinal, TryGetOrdinal, FindColumnIndex)
 * all use the index that BuildColumnIndex fills from the constructor, and Dispose clears it.
 * GetValue, IsDBNull and the typed getters throw NotSupportedException here, and the row members
 * report no rows. Subclasses override them to read real data, and GetValues and both indexers only
 * work once they do.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Devart.Data
{
  internal abstract class DataRecordBase : CommandOutput, IDataRecord, IDisposable
  {
    /// <summary>
    /// Set on the first Dispose so the disposed handlers fire at most once, even though
    /// ReleaseResources runs on every call.
    /// </summary>
    private bool isDisposed;
    private ConnectionInfo fields;
    /// <summary>
    /// Keys are the lowercased alias, or the name when there is no alias, each mapped to the first
    /// column index that produced it.
    /// </summary>
    private Dictionary<string, int> ordinals;
    private int depth;

    private event EventHandler disposedEvent;

    /// <summary>
    /// The parameterless and depth-only constructors start from ConnectionInfo.Empty instead of a
    /// caller-supplied column list.
    /// </summary>
    public DataRecordBase() : this(ConnectionInfo.Empty, 0) { }

    public DataRecordBase(int depth) : this(ConnectionInfo.Empty, depth) { }

    public DataRecordBase(ConnectionInfo fields, int depth)
    {
      // A null column list is rejected before BuildColumnIndex would dereference it.
      if (fields == null)
        throw new ArgumentNullException("fields");

      this.depth = depth;
      BuildColumnIndex(fields);
    }

    /// <summary>
    /// Replaces the stored column list and builds a fresh index using the current culture's
    /// ToLower. When two columns give the same key, the first one wins. For example, name Id at
    /// index 0 and alias ID at index 3 both map "id" to 0.
    /// </summary>
    protected virtual void BuildColumnIndex(ConnectionInfo fields)
    {
      this.fields = fields;
      this.ordinals = new Dictionary<string, int>();
      for (int index = 0; index < fields.Count; index++)
      {
        string key = (fields[index].Alias ?? fields[index].Name).ToLower();
        if (!this.ordinals.ContainsKey(key))
          this.ordinals.Add(key, index);
      }
    }

    /// <summary>
    /// Soft lookup that returns -1 for a null, empty or unknown name, where GetOrdinal would throw
    /// instead.
    /// </summary>
    protected int FindColumnIndex(string name)
    {
      int index;
      if (!String.IsNullOrEmpty(name) && this.ordinals.TryGetValue(name.ToLower(), out index))
        return index;
      return -1;
    }

    protected void SetDepth(int depth)
    {
      this.depth = depth;
    }

    /// <summary>
    /// The handler is copied to a local before the null check, so an unsubscribe between the check
    /// and the call cannot null it.
    /// </summary>
    public void Dispose()
    {
      ReleaseResources(true);
      if (!this.isDisposed)
      {
        this.isDisposed = true;
        EventHandler handler = this.disposedEvent;
        if (handler != null)
          handler(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// After this runs, FieldCount and lookups by name dereference null. JsonRecordReader's
    /// override clears its own row state and then calls this.
    /// </summary>
    protected virtual void ReleaseResources(bool disposing)
    {
      this.ordinals = null;
      this.fields = null;
    }

    public int Depth
    {
      get
      {
        return this.depth;
      }
    }

    public ConnectionInfo GetFields()
    {
      return this.fields;
    }

    /// <summary>
    /// These defaults describe a record with no rows: it is already exhausted, has no rows and can
    /// never advance. JsonRecordReader overrides all three.
    /// </summary>
    public virtual bool IsExhausted
    {
      get
      {
        return true;
      }
    }

    public virtual bool HasRows
    {
      get
      {
        return false;
      }
    }

    public virtual bool AdvanceToNextRow()
    {
      return false;
    }

    public void AddDisposeHandler(EventHandler handler)
    {
      this.disposedEvent += handler;
    }

    public void RemoveDisposeHandler(EventHandler handler)
    {
      this.disposedEvent -= handler;
    }

    /// <summary>
    /// Counts whatever list BuildColumnIndex last stored.
    /// </summary>
    public int FieldCount
    {
      get
      {
        return GetFields().Count;
      }
    }

    /// <summary>
    /// Prefers the alias, as BuildColumnIndex does for its key, but keeps the original casing.
    /// </summary>
    public string GetName(int i)
    {
      return this.fields[i].Alias ?? this.fields[i].Name;
    }

    public string GetDataTypeName(int i)
    {
      return DbTypeMapper.ToTypeName(this.fields[i].DbType);
    }

    /// <summary>
    /// Virtual, so a subclass can report a different CLR type than DbTypeMapper gives for the
    /// column's DbType.
    /// </summary>
    public virtual Type GetFieldType(int i)
    {
      return DbTypeMapper.ToClrType(this.fields[i].DbType);
    }

    /// <summary>
    /// Goes through GetOrdinal, so an unknown name throws KeyNotFoundException instead of returning
    /// null.
    /// </summary>
    public object this[string name]
    {
      get
      {
        return GetValue(GetOrdinal(name));
      }
    }

    public object this[int i]
    {
      get
      {
        return GetValue(i);
      }
    }

    /// <summary>
    /// Case-insensitive because the argument is lowercased like the stored keys. A null name throws
    /// NullReferenceException.
    /// </summary>
    public int GetOrdinal(string name)
    {
      return this.ordinals[name.ToLower()];
    }

    /// <summary>
    /// Returns false for an unknown name, but a null name still fails in ToLower.
    /// </summary>
    public bool TryGetOrdinal(string name, out int ordinal)
    {
      return this.ordinals.TryGetValue(name.ToLower(), out ordinal);
    }

    public int GetValues(object[] values)
    {
      // Fills the smaller of values.Length and FieldCount slots and reports that count.
      int count = Math.Min(values.Length, FieldCount);
      // Null columns get DBNull.Value without calling GetValue. For example, a 5-slot array with 3
      // fields fills slots 0 to 2, leaves 3 and 4 untouched and returns 3.
      for (int index = 0; index < count; index++)
        values[index] = IsDBNull(index) ? DBNull.Value : GetValue(index);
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
    /// Not virtual, so no subclass can support nested readers.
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

    public virtual object GetValue(int i)
    {
      throw new NotSupportedException();
    }

    public virtual bool IsDBNull(int i)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Trims whitespace and then any leading or trailing double quotes, so ' "open" ' becomes open.
    /// It then compares the result with each option's Value, ignoring case in the current culture,
    /// and returns the first match's Name. With no option list or no match, it returns the trimmed
    /// text, and a null value is compared without trimming.
    /// </summary>
    protected string ResolveEnumName(ColumnDefinition column, string value)
    {
      string target = value == null ? value : value.Trim().TrimStart('"').TrimEnd('"');

      if (column.EnumValues != null)
      {
        EnumOption option = column.EnumValues.FirstOrDefault(x => String.Equals(x.Value, target, StringComparison.CurrentCultureIgnoreCase));
        if (option != null)
          return option.Name;
      }

      return target;
    }
  }
}
