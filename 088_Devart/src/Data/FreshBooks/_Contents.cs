namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// Contains names of the metadata collections.
  /// </summary>
  internal class SchemaCollectionNames
  {
    /// <summary>
    /// Name of metadata collection Tables.
    /// </summary>
    public const string TablesCollection = "Tables";
    /// <summary>
    /// Name of metadata collection Columns.
    /// </summary>
    public const string ColumnsCollection = "Columns";

    /// <summary>
    /// Name of metadata collection Indexes.
    /// </summary>
    public const string IndexesCollection = "Indexes";
    /// <summary>
    /// Name of metadata collection IndexColumns.
    /// </summary>
    public const string IndexColumnsCollection = "IndexColumns";

    /// <summary>
    /// Name of metadata collection PrimaryKeys.
    /// </summary>
    public const string PrimaryKeysCollection = "PrimaryKeys";
    /// <summary>
    /// Name of metadata collection PrimaryKeyColumns.
    /// </summary>
    public const string PrimaryKeyColumnsCollection = "PrimaryKeyColumns";

    /// <summary>
    /// Name of metadata collection UniqueKeys.
    /// </summary>
    public const string UniqueKeysCollection = "UniqueKeys";
    /// <summary>
    /// Name of metadata collection UniqueKeyColumns.
    /// </summary>
    public const string UniqueKeyColumnsCollection = "UniqueKeyColumns";

    /// <summary>
    /// Name of metadata collection ForeignKeys.
    /// </summary>
    public const string ForeignKeysCollection = "ForeignKeys";
    /// <summary>
    /// Name of metadata collection ForeignKeyColumns.
    /// </summary>
    public const string ForeignKeyColumnsCollection = "ForeignKeyColumns";
  }


  /// <summary>
  /// Defines the version of the data access components.
  /// </summary>
  internal class VersionInfo
  {
    /// <summary>
    /// Gets a string that represents the current short version of the data access components.
    /// </summary>
    public const string ShortVersion = "1.0.0";
    /// <summary>
    /// Gets a string that represents the current version of the data access components.
    /// </summary>
    public const string FullVersion = "1.0.0.0";
  }
}
