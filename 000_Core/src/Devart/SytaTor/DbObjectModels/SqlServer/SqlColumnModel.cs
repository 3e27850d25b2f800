namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server column: its collation (empty: the database's) and whether it keeps its data in
  /// FILESTREAM storage.
  /// </summary>
  public class SqlColumnModel : ColumnModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlColumnModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlColumnModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }

    public string Collation { get; set; }

    public bool IsFilestream { get; set; }
  }
}
