namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A database of the object model.
  /// </summary>
  public class DatabaseModel : DbObjectModel
  {
    public DatabaseModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.Database, name, parent, location)
    {
    }
  }
}
