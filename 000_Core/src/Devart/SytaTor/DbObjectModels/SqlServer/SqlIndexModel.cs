namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server index with its storage (by default its table's) and options.
  /// </summary>
  public class SqlIndexModel : IndexModel, IDataStorageModel, IDbSystemNamedObject, ISortableObject
  {
    public SqlIndexModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }

    public IDbObjectReference Storage
    {
      get { return GetReference("Storage"); }
      set { SetReference("Storage", value); }
    }

    public IDbObjectReference FileGroup
    {
      get { return Storage; }
    }

    public IDbObjectReference PartitionColumn
    {
      get { return GetReference("PartitionColumn"); }
      set { SetReference("PartitionColumn", value); }
    }

    public bool IsDefaultFileGroup { get; set; }

    public bool IsSystemNamed { get; set; }

    public bool StatisticsNoRecompute { get; set; }

    public bool AllowPageLocks { get; set; }

    public bool AllowRowLocks { get; set; }

    public int BucketCount { get; set; }

    public bool DropExisting { get; set; }

    public int Fillfactor { get; set; }

    public bool IgnoreDupKey { get; set; }

    public bool IsDisabled { get; set; }

    public bool IsOnline { get; set; }

    public int MaxDop { get; set; }

    public bool PadIndex { get; set; }

    public bool SortInTempDb { get; set; }

    public System.Collections.Generic.IDictionary<string, SortDirection> SortOrders { get; } = new System.Collections.Generic.Dictionary<string, SortDirection>(System.StringComparer.OrdinalIgnoreCase);

    public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>> DataCompression { get; } = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>>();
  }
}
