namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A CLR assembly of a database.</summary>
  public class SqlAssemblyModel : DbObjectModel
  {
    public SqlAssemblyModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Assembly, name, null, location)
    {
    }
  }
}
