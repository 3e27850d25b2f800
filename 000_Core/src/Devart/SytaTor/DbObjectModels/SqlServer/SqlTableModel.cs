using System.Linq;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server table: its storage, whether it is a FileTable or memory-optimized, and its
  /// primary key (the unique key member marked primary).
  /// </summary>
  public class SqlTableModel : TableModel, IDataStorageModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlTableModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlTableModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.Table, name, parent, location)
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

    public bool IsFileTable { get; set; }

    public bool MemoryOptimization { get; set; }

    public IDbObjectModel PrimaryKey
    {
      get { return Members.GetMembersOfType(DbObjectType.UniqueKey).OfType<SqlUniqueKeyModel>().FirstOrDefault(k => k.IsPrimary); }
    }

    public bool ChangeTracking { get; set; }

    public bool DataConsistencyCheck { get; set; }

    public string DirectoryName { get; set; }

    public bool Durability { get; set; }

    public string FileCollation { get; set; }

    public HistoryPeriodUnit HistoryRetentionPeriod { get; set; }

    public bool IsEnabled { get; set; }

    public bool IsSystemVersioning { get; set; }

    public string LockEscalation { get; set; }

    public bool TrackColumnsUpdated { get; set; }

    private IDbObjectReference historyTable;

    /// <summary>The reference set here, or else the one described "HistoryTable".</summary>
    public IDbObjectReference HistoryTable
    {
      get { return historyTable ?? GetReference("HistoryTable"); }
      set { historyTable = SwapReference(HistoryTable, value); }
    }

    public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>> DataCompression { get; } = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>>();
  }
}
