namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// The names of the object types that the object model and its repository take (a DbObject's ObjectType).
  /// </summary>
  public static class DbObjectType
  {
    public const string Database = "Database";
    public const string Schema = "Schema";
  }
}
