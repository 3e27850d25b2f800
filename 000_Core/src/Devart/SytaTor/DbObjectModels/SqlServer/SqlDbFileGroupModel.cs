namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A filegroup of a database: its kind, whether it is PRIMARY and whether it is the default of
  /// its kind.
  /// </summary>
  public class SqlDbFileGroupModel : DbObjectModel
  {
    public SqlDbFileGroupModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.FileGroup, name, parent, location)
    {
    }

    public SqlDbFileGroupType FileGroupType { get; set; }

    public bool IsPrimary { get; set; }

    public bool IsDefault { get; set; }
  }
}
