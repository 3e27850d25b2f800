namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// An object that holds data on a filegroup or partition scheme (a table, an index): its
  /// "Storage" reference, the partition column when a partition scheme holds it, and whether the
  /// storage is the database's default filegroup (none given).
  /// </summary>
  public interface IDataStorageModel : IDbObjectModel
  {
    IDbObjectReference Storage { get; set; }

    /// <summary>Where the object's data goes, as an index on it takes it when it names none.</summary>
    IDbObjectReference FileGroup { get; }

    IDbObjectReference PartitionColumn { get; set; }

    /// <summary>The partitions (their numbers; none: all) that each DATA_COMPRESSION kind applies to.</summary>
    System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>> DataCompression { get; }

    bool IsDefaultFileGroup { get; set; }
  }
}
