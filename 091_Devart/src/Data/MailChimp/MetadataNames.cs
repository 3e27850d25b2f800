/*
 * Names of the metadata collections the provider can be asked for, from tables and columns to
 * indexes and keys and their columns; because each is const, its value is copied into calling code
 * when that code compiles.
 */
namespace Devart.Data.MailChimp
{
  internal class MetadataNames
  {
    public const string TableCollectionName = "Tables";
    public const string ColumnCollectionName = "Columns";
    public const string IndexCollectionName = "Indexes";
    public const string IndexColumnCollectionName = "IndexColumns";
    public const string PrimaryKeyCollectionName = "PrimaryKeys";
    public const string PrimaryKeyColumnCollectionName = "PrimaryKeyColumns";
    public const string UniqueKeyCollectionName = "UniqueKeys";
    public const string UniqueKeyColumnCollectionName = "UniqueKeyColumns";
    public const string ForeignKeyCollectionName = "ForeignKeys";
    public const string ForeignKeyColumnCollectionName = "ForeignKeyColumns";
  }
}
