namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server database: its collation, compatibility level (0: not given, taken from the
  /// server's version) and default full-text language.
  /// </summary>
  public class SqlDatabaseModel : DatabaseModel
  {
    public SqlDatabaseModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }

    public string CollationName { get; set; }

    public int CompatibilityLevel { get; set; }

    public string DefaultFulltextLanguage { get; set; }
  }
}
