namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A data or log file of a database (a relative name lies in the server's data folder).
  /// </summary>
  public class SqlDbFileModel : DbObjectModel
  {
    public SqlDbFileModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.DatabaseFile, name, parent, location)
    {
    }

    public string FileName { get; set; }
  }
}
