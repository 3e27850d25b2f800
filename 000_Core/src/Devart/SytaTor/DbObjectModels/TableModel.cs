namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>A table source with columns, keys and indexes of its own: a table or a table type.</summary>
  public class TableModel : DbObjectModel
  {
    public TableModel(DbObjectType type, string name, IDbObjectReference parent = null, ILocation location = null)
      : base(type, name, parent, location)
    {
    }
  }
}
