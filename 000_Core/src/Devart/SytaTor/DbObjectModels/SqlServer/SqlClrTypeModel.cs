namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A CLR user-defined type: the assembly class it is made from.</summary>
  public class SqlClrTypeModel : DbObjectModel, IClrObjectModel
  {
    public SqlClrTypeModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.UserDataType, name, null, location)
    {
    }

    public IDbObjectReference Assembly { get; set; }

    public System.Collections.Generic.IList<string> EntityName { get; set; }
  }
}
