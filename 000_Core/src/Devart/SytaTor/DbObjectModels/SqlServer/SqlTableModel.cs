using System.Linq;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server table: its storage, whether it is a FileTable or memory-optimized, and its
  /// primary key (the unique key member marked primary).
  /// </summary>
  public class SqlTableModel : TableModel, IDataStorageModel, ISqlAuthorizableModel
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

    private IDbObjectReference textImageFileGroup, fileStreamGroup;

    /// <summary>Where text, image and xml columns are kept (TEXTIMAGE_ON): the reference set here, or else the one described "TextImageTable".</summary>
    public IDbObjectReference TextImageFileGroup
    {
      get { return textImageFileGroup ?? GetReference("TextImageTable"); }
      set { textImageFileGroup = SwapReference(TextImageFileGroup, value); }
    }

    public bool IsDefaultTextFileGroup { get; set; }

    /// <summary>Where FILESTREAM data is kept (a file group or partition scheme): the reference set here, or else the one described "FileStream".</summary>
    public IDbObjectReference FileStreamGroup
    {
      get { return fileStreamGroup ?? GetReference("FileStream"); }
      set { fileStreamGroup = SwapReference(FileStreamGroup, value); }
    }

    public bool IsDefaultFileStreamGroup { get; set; }

    public System.DateTime CreateDate { get; set; }

    public System.DateTime ModifyDate { get; set; }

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
