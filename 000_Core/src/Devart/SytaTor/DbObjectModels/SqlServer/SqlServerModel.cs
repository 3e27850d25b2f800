namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server instance: beside the server's settings, the language its full-text indexes use
  /// by default.
  /// </summary>
  public class SqlServerModel : ServerModel
  {
    public SqlServerModel(string name, ILocation location = null)
      : base(name, location)
    {
    }

    public string DefaultFulltextLanguage { get; set; }
  }
}
