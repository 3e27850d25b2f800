namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// Contains the collection names of the FreshBooksConnection metadata collections.
  /// </summary>
  public class FreshBooksMetaDataCollectionNames
  {
    /// <summary>
    /// Contains the returned metadata for the FreshBooks tables.
    /// </summary>
    public const string Tables = "Tables";
    /// <summary>
    /// Contains the returned metadata for the FreshBooks table columns.
    /// </summary>
    public const string Columns = "Columns";
    /// <summary>
    /// Contains the returned metadata for the FreshBooks table indexes.
    /// </summary>
    public const string Indexes = "Indexes";
    /// <summary>
    /// Contains the returned metadata for the FreshBooks index columns.
    /// </summary>
    public const string IndexColumns = "IndexColumns";
    /// <summary>
    /// Contains the returned metadata for the FreshBooks primary keys.
    /// </summary>
    public const string PrimaryKeys = "PrimaryKeys";
    /// <summary>
    /// Contains the returned metadata for FreshBooks primary key columns.
    /// </summary>
    public const string PrimaryKeyColumns = "PrimaryKeyColumns";
    /// <summary>
    /// Contains the returned metadata for the FreshBooks unique keys.
    /// </summary>
    public const string UniqueKeys = "UniqueKeys";
    /// <summary>
    /// Contains the returned metadata for the FreshBooks unique key columns.
    /// </summary>
    public const string UniqueKeyColumns = "UniqueKeyColumns";
    /// <summary>
    /// Contains the returned metadata for the FreshBooks foreign keys.
    /// </summary>
    public const string ForeignKeys = "ForeignKeys";
    /// <summary>
    /// Contains the returned metadata for the FreshBooks foreign key columns.
    /// </summary>
    public const string ForeignKeyColumns = "ForeignKeyColumns";
  }
}
