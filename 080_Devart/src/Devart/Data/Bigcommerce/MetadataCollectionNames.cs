/*
 * Names of the schema collections, kept as string constants whose text equals the field name, so
 * code that requests metadata and code that answers it can share one spelling.
 */
using System.Resources;

namespace Devart.Data.Bigcommerce
{
  internal class MetadataCollectionNames
  {
    public const string Tables = "Tables";
    public const string Columns = "Columns";
    public const string Indexes = "Indexes";
    public const string IndexColumns = "IndexColumns";
    public const string PrimaryKeys = "PrimaryKeys";
    public const string PrimaryKeyColumns = "PrimaryKeyColumns";
    public const string UniqueKeys = "UniqueKeys";
    public const string UniqueKeyColumns = "UniqueKeyColumns";
    public const string ForeignKeys = "ForeignKeys";
    public const string ForeignKeyColumns = "ForeignKeyColumns";
  }
}
