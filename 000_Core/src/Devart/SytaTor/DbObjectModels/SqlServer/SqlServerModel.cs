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

    /// <summary>The server of a location, its name given later (the reader providers' server models).</summary>
    public SqlServerModel(ILocation location)
      : this(string.Empty, location)
    {
    }

    public string DefaultFulltextLanguage { get; set; }
  }
}
