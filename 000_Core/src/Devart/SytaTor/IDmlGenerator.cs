using System;

namespace Devart.SytaTor
{
  /// <summary>A provider's writer of DML statements (INSERT, UPDATE, DELETE, SELECT) for a table's columns and values.</summary>
  public interface IDmlGenerator
  {
    /// <summary>The value as an SQL literal of the column's type, written as <paramref name="parameters"/> say.</summary>
    string FormatValue(DmlParameters parameters, DmlColumnInfo column, object value);
  }
}
