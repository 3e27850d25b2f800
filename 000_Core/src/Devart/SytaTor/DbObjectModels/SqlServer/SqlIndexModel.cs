namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server index with its storage (by default its table's) and options.
  /// </summary>
  public class SqlIndexModel : IndexModel, IDataStorageModel, IDbSystemNamedObject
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
  }
}
