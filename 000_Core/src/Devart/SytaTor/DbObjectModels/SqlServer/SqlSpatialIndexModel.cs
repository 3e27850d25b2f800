namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A spatial index.</summary>
  public class SqlSpatialIndexModel : SqlIndexModel
  {
    public SqlSpatialIndexModel(ObjectModelName name, ILocation location)
      : base(name, null, location)
    {
    }
  }
}
