/*
 * Describes result columns and serves one column of in-memory values as a data reader. ColumnInfo
 * holds a column's name, type, size and key flags, set one by one or derived from a
 * ColumnMetadata. ColumnInfoCollection acts as an ordinary collection until Seal is called, after
 * which every add, insert, set, remove and clear throws. ArrayDataReader takes such a column list
 * and an array, and NextResult steps through the array one value at a time, exposing the current
 * value as column 0.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Devart.Data
{
  #region QueryHelpers

  /// <summary>
  /// Holds information about column.
  /// </summary>
  internal class ColumnInfo
  {
    private string _name;
    private string _alias;
    private bool _isConstant;
    private object _value;
    private string _table;
    private DbType _dbType;
    private int _size;
    private short _numericPrecision;
    private short _numericScale;
    private bool _allowDBNull;
    private bool _isExpression;
    private bool _isReadOnly;
    private bool _isKey;
    private bool _isUnique;
    private EnumValueInfo[] _enumValues;

    public ColumnInfo()
    {
    }

    /// <summary>
    /// A column is read-only when computed or not createable, and unique when flagged unique or
    /// when it is its table's only primary key column: with key (Id), Id is unique; with key (A,
    /// B), neither is. Precision and scale are narrowed to short; Table is null when the field has
    /// no parent.
    /// </summary>
    public ColumnInfo(ColumnMetadata field)
    {
      Name = field.Name;
      Alias = field.Name;
      DbType = field.DbType;
      AllowDBNull = field.Nullable;
      IsExpression = false;
      IsReadOnly = field.Computed || !field.Createable;
      IsKey = field.Primary;
      IsUnique = (field.Unique || (field.Primary && field.Parent != null && field.Parent.Fields.Count(f => f.Primary) == 1));
      NumericPrecision = (short)field.Precision;
      NumericScale = (short)field.Scale;
      Size = field.Length;
      Table = field.Parent?.Name;
      EnumValues = field.EnumValues;
    }

    public string Name
    {
      get => _name;
      internal set => _name = value;
    }

    public string Alias
    {
      get => _alias;
      internal set => _alias = value;
    }

    internal bool IsConstant
    {
      get => _isConstant;
      set => _isConstant = value;
    }

    internal object Value
    {
      get => _value;
      set => _value = value;
    }

    internal string Table
    {
      get => _table;
      set => _table = value;
    }

    public DbType DbType
    {
      get => _dbType;
      internal set => _dbType = value;
    }

    public int Size
    {
      get => _size;
      internal set => _size = value;
    }

    public short NumericPrecision
    {
      get => _numericPrecision;
      internal set => _numericPrecision = value;
    }

    public short NumericScale
    {
      get => _numericScale;
      internal set => _numericScale = value;
    }

    public bool AllowDBNull
    {
      get => _allowDBNull;
      internal set => _allowDBNull = value;
    }

    public bool IsExpression
    {
      get => _isExpression;
      internal set => _isExpression = value;
    }

    public bool IsReadOnly
    {
      get => _isReadOnly;
      internal set => _isReadOnly = value;
    }

    public bool IsKey
    {
      get => _isKey;
      internal set => _isKey = value;
    }

    public bool IsUnique
    {
      get => _isUnique;
      internal set => _isUnique = value;
    }

    public EnumValueInfo[] EnumValues
    {
      get => _enumValues;
      internal set => _enumValues = value;
    }
  }

  internal sealed class ColumnInfoCollection : Collection<ColumnInfo>
  {
    private bool _readonly;

    /// <summary>
    /// Sealing is one-way and returns this, so a collection can be built and sealed in one
    /// expression.
    /// </summary>
    internal ColumnInfoCollection Seal()
    {
      _readonly = true;
      return this;
    }

    internal void AddColumn(string name, string table, string alias, DbType type)
    {
      // A null or empty alias falls back to the column name.
      if (string.IsNullOrEmpty(alias))
        alias = name;

      ColumnInfo column = new ColumnInfo()
      {
        Name = name,
        DbType = type,
        Table = table,
        Alias = alias
      };
      Add(column);
    }

    protected override void ClearItems()
    {
      ValidateReadOnly();
      base.ClearItems();
    }

    protected override void InsertItem(int index, ColumnInfo item)
    {
      ValidateReadOnly();
      base.InsertItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
      ValidateReadOnly();
      base.RemoveItem(index);
    }

    protected override void SetItem(int index, ColumnInfo item)
    {
      ValidateReadOnly();
      base.SetItem(index, item);
    }

    /// <summary>
    /// Each mutating override calls this first, so a sealed collection stays unchanged.
    /// </summary>
    private void ValidateReadOnly()
    {
      if (_readonly)
        throw new InvalidOperationException("Collection is read-only.");
    }

    /// <summary>
    /// Shared sealed instance; any attempt to add to it throws InvalidOperationException.
    /// </summary>
    public static readonly ColumnInfoCollection Empty = new ColumnInfoCollection().Seal();
  }

  internal sealed class ArrayDataReader<T> : RecordReaderBase
  {
    private bool eof;

    private int colIndex;
    private T columnValue;

    private T[] values;

    internal ArrayDataReader(ColumnInfoCollection columns, int recordsAffected, params T[] values)
      : base(columns, recordsAffected)
    {
      this.values = values;
    }

    public override bool HasRows { get { return eof; } }
    public override bool IsClosed { get { return values.Length > 0; } }

    /// <summary>
    /// Moves to the next array value and returns true; once the array is used up it sets eof and
    /// returns false, after which every accessor throws. Before the first call the current value is
    /// default(T).
    /// </summary>
    public override bool NextResult()
    {
      if (colIndex < values.Length)
      {
        columnValue = values[colIndex++];
        return true;
      }

      eof = true;
      return false;
    }

    protected override void DisposeCore(bool disposing)
    {
      // Setting eof makes any accessor called after disposal throw.
      eof = true;
      base.DisposeCore(disposing);
    }

    public override string GetString(int i)
    {
      EnsureValues(i);
      return columnValue.ToString();
    }

    public override Guid GetGuid(int i)
    {
      EnsureValues(i);
      // The cast through object unboxes, so it throws InvalidCastException unless the value is a
      // Guid.
      return (Guid)(object)columnValue;
    }

    public override object GetValue(int i)
    {
      EnsureValues(i);
      return columnValue;
    }

    public override int GetInt32(int i)
    {
      EnsureValues(i);
      return Convert.ToInt32(columnValue);
    }

    public override long GetInt64(int i)
    {
      EnsureValues(i);
      return Convert.ToInt64(columnValue);
    }

    public override bool IsDBNull(int i)
    {
      // Both a null reference and DBNull count as database null.
      EnsureValues(i);
      if (columnValue != null)
        return columnValue is DBNull;
      return true;
    }

    /// <summary>
    /// Only column 0 exists; any other index throws IndexOutOfRangeException, and any read after
    /// the end throws InvalidOperationException.
    /// </summary>
    private void EnsureValues(int i)
    {
      if (eof)
        throw new InvalidOperationException();
      if (i != 0)
        throw new IndexOutOfRangeException();
    }
  }

  #endregion
}
