using System;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>The optional column names of a reader's schema table, as the framework names them.</summary>
  internal static class SchemaOptionalColumnNames
  {
    public static readonly string BaseCatalogName = SchemaTableOptionalColumn.BaseCatalogName;
    public static readonly string DefaultValue = SchemaTableOptionalColumn.DefaultValue;
    public static readonly string IsAutoIncrement = SchemaTableOptionalColumn.IsAutoIncrement;
    public static readonly string IsReadOnly = SchemaTableOptionalColumn.IsReadOnly;
    public static readonly string IsRowVersion = SchemaTableOptionalColumn.IsRowVersion;
    public static readonly string ProviderSpecificDataType = SchemaTableOptionalColumn.ProviderSpecificDataType;
  }
}
