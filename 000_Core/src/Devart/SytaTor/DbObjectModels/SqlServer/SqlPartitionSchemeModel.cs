namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A partition scheme: its function and the filegroups of its partitions.</summary>
  public class SqlPartitionSchemeModel : DbObjectModel, ISqlAuthorizableModel
  {
    public SqlPartitionSchemeModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.PartitionScheme, name, null, location)
    {
    }

    public bool ApplyToAll { get; set; }
  }
}
