using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;

using Devart.Common;

namespace Devart.Data
{
  internal abstract partial class RecordBase : DataReader, System.Data.IDataRecord, System.IDisposable
  {
    #region Constructors
    public RecordBase() : this(XDataRecord.DefaultFields, 0) { }
    public RecordBase(int recordsAffected) : this(XDataRecord.DefaultFields, recordsAffected) { }
    /// <summary>
    /// Records affected is stored as the row index; GetRowIndex returns it.
    /// </summary>
    public RecordBase(XDataRecord fields, int recordsAffected)
    {
      if (fields == null)
        throw new ArgumentNullException("fields");
      this.recordsAffected = recordsAffected;
      SetFields(fields);
    }

    #endregion

    #region Buckup

    protected virtual void SetFields(XDataRecord fields)
    {
      this.fields = fields;
      this.fieldNameLookup = new Dictionary<string, int>();
      int i = 0;
      for (int count = fields.Count; i < count; i++)
      {
        // Names are matched case-insensitively with the alias taking precedence; on duplicates the
        // first ordinal wins.
        var key = (fields[i].Alias ?? fields[i].Name).ToLower();
        if (!fieldNameLookup.ContainsKey(key))
          fieldNameLookup.Add(key, i);
      }
    }

    /// <summary>
    /// Returns -1 for a null, empty or unknown name instead of throwing as GetOrdinal does.
    /// </summary>
    protected int FindOrdinal(string fieldName)
    {
      int index;
      if (!string.IsNullOrEmpty(fieldName) && fieldNameLookup.TryGetValue(fieldName.ToLower(), out index))
        return index;
      else
        return -1;
    }


    protected void SetRowIndex(int recordsAffected)
    {
      this.recordsAffected = recordsAffected;
    }

    #endregion

    #region Members
    private bool closed;
    private XDataRecord fields;
    private Dictionary<string, int> fieldNameLookup;
    private int recordsAffected;
    private EventHandler released;


    #endregion

    #region Properties
    public int FieldCount
    {
      get { return GetFields().Count; }
    }

    #endregion

    #region Methods
    /// <summary>
    /// Fields are released on every call, but the disposed handlers fire only on the first.
    /// </summary>
    public void Dispose()
    {
      ReleaseFields(true);
      if (!closed)
      {
        closed = true;
        if (released != null)
          released(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// After this, name lookups and field access throw NullReferenceException.
    /// </summary>
    protected virtual void ReleaseFields(bool disposing)
    {
      fieldNameLookup = null;
      fields = null;
    }

    public int GetRowIndex()
    {
      return recordsAffected;
    }

    public XDataRecord GetFields()
    {
      return fields;
    }

    public virtual bool IsRecordOpen()
    {
      return true;
    }
    public virtual bool HasNextResult()
    {
      return false;
    }
    public virtual bool HasRows()
    {
      return false;
    }

    public void AddDisposedHandler(EventHandler handler)
    {
      EventHandler current = released;
      EventHandler original;
      // Lock-free add: retry until no other thread changed the handler list between reading and
      // swapping it.
      do
      {
        original = current;
        EventHandler combined = (EventHandler)Delegate.Combine(original, handler);
        current = Interlocked.CompareExchange(ref released, combined, original);
      } while (current != original);
    }

    public void RemoveDisposedHandler(EventHandler handler)
    {
      EventHandler current = released;
      EventHandler original;
      // Lock-free remove, retried the same way as AddDisposedHandler.
      do
      {
        original = current;
        EventHandler reduced = (EventHandler)Delegate.Remove(original, handler);
        current = Interlocked.CompareExchange(ref released, reduced, original);
      } while (current != original);
    }

    /// <summary>
    /// Gets the value of the column with the specified name.
    /// </summary>
    public object this[string name]
    {
      get { return this.GetValue(this.GetOrdinal(name)); }
    }

    /// <summary>
    /// Gets the value of the column at the specified ordinal.
    /// </summary>
    public object this[int i]
    {
      get { return this.GetValue(i); }
    }

    /// <summary>
    /// Gets the name of the column, given the zero-based column ordinal.
    /// </summary>
    /// <param name="i">The zero-based column ordinal.</param>
    /// <returns>The name of the specified column.</returns>
    public string GetName(int i)
    {
      return fields[i].Alias ?? fields[i].Name; ;
    }

    /// <summary>
    /// Gets the data type information for the specified field.
    /// </summary>
    /// <param name="i">The index of the field to find.</param>
    /// <returns>The string representing the column type.</returns>
    public string GetDataTypeName(int i)
    {
      return SqlHelpers.MapDataTypeName(fields[i].DbType);
    }

    /// <summary>
    /// Gets the data type of the specified column.
    /// </summary>
    /// <param name="i">The index of the field to find.</param>
    /// <returns>The data type of the specified column.</returns>
    public virtual Type GetFieldType(int i)
    {
      return SqlHelpers.ToType(fields[i].DbType);
    }

    /// <summary>
    /// Gets the column ordinal given the name of the column.
    /// </summary>
    /// <param name="name">name of column.</param>
    /// <returns>index of column.</returns>
    public int GetOrdinal(string name)
    {
      // Throws KeyNotFoundException for an unknown name; use TryGetOrdinal or FindOrdinal to avoid
      // that.
      return fieldNameLookup[name.ToLower()];
    }

    public bool TryGetOrdinal(string name, out int value)
    {
      return fieldNameLookup.TryGetValue(name.ToLower(), out value);
    }

    /// <summary>
    /// Gets all the attribute fields in the collection for the current row.
    /// </summary>
    /// <param name="values">values from current row.</param>
    /// <returns>count of affected rows.</returns>
    public int GetValues(object[] values)
    {
      // Fills as many slots as both the array and FieldCount allow, and stores null rather than DBNull
      // for null fields.
      int count = Math.Min(values.Length, FieldCount);
      for (int i = 0; i < count; i++)
        values[i] = this.IsDBNull(i) ? null : this.GetValue(i);
      return count;
    }

    protected string ResolveEnumName(ColumnDefinition column, string value)
    {
      // Surrounding whitespace and double quotes are stripped before matching the enum values,
      // ignoring case.
      if (value is string)
        value = ((string)value).Trim().TrimStart('\"').TrimEnd('\"');

      if (column.EnumValues != null)
      {
        EnumValue enumValue = Array.Find(column.EnumValues, x => string.Equals(x.Value, value, StringComparison.CurrentCultureIgnoreCase));
        if (enumValue != null)
          return enumValue.Name;
      }

      // When nothing matches, the cleaned value is returned instead of an enum name.
      return (string)value;
    }
    #endregion
  }
}
