using System;
using System.Data;

namespace Devart.SytaTor
{
  /// <summary>A provider's map of its column types, read from the rows of a reader's schema table.</summary>
  public interface IProviderTypesMap
  {
    IDbColumnType TypeToColumnType(DataRow schemaRow);

    /// <summary>The name of the column's type; <paramref name="alternativeDataType"/> stands for the row's data type when given.</summary>
    string GetColumnTypeName(DataRow schemaTableDescription, Type alternativeDataType = null);
  }
}
