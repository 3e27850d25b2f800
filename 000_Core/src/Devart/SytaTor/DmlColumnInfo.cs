using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// A column a DML generator writes: its name and types, its values (one a row), and whether it takes part in
  /// the WHERE clause (conditional), the select list and the ordering, or stands for an expression.
  /// </summary>
  public class DmlColumnInfo
  {
    private readonly List<object> values = new List<object>();

    private readonly Hashtable extendedProperties = new Hashtable();

    public DmlColumnInfo()
    {
      IsSelectable = true;
      ColumnIndex = -1;
    }

    public DmlColumnInfo(string columnName, string columnType, string convertType, object value)
      : this()
    {
      ColumnName = columnName;
      ColumnType = columnType;
      ConvertType = convertType;
      if (value != null)
        values.Add(value);
    }

    public string ColumnName { get; set; }

    public string ColumnType { get; set; }

    public string ConvertType { get; set; }

    public int ColumnLength { get; set; }

    public int ColumnPrecision { get; set; }

    public int ColumnScale { get; set; }

    public int ColumnIndex { get; set; }

    public IList<object> Values
    {
      get { return values; }
    }

    public bool IsConditional { get; set; }

    public bool IsSelectable { get; set; }

    public bool IsOrderable { get; set; }

    public bool IsExpression { get; set; }

    public string Expression { get; set; }

    public bool IsAlreadyFormatted { get; set; }

    public Hashtable ExtendedProperties
    {
      get { return extendedProperties; }
    }
  }
}
