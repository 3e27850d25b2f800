namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>A user-defined table type: the columns, keys and indexes of the tables it declares.</summary>
  public class TableTypeModel : TableModel
  {
    public TableTypeModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.UserTableType, name, parent, location)
    {
    }
  }
}
