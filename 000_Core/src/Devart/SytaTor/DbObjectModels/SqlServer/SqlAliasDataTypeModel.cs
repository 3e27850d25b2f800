namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>An alias data type: its base type and nullability.</summary>
  public class SqlAliasDataTypeModel : DbObjectModel
  {
    public SqlAliasDataTypeModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.UserDataType, name, null, location)
    {
    }

    public bool Nullable { get; set; }
  }
}
