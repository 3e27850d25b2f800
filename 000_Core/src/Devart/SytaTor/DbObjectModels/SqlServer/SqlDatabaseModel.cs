namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server database: its collation, compatibility level (0: not given, taken from the
  /// server's version) and default full-text language.
  /// </summary>
  public class SqlDatabaseModel : DatabaseModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlDatabaseModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlDatabaseModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }

    public string CollationName { get; set; }

    public int CompatibilityLevel { get; set; }

    public string DefaultFulltextLanguage { get; set; }
  }
}
