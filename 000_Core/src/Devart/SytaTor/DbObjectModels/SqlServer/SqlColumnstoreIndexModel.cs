namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A columnstore index; one that names no columns covers all the columns of its table.
  /// </summary>
  public class SqlColumnstoreIndexModel : SqlIndexModel
  {
    public SqlColumnstoreIndexModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }
  }
}
