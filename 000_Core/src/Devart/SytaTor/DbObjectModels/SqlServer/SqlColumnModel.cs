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

    public string ComputeExpression { get; set; }

    public TemporalColumnType GeneratedAsRow { get; set; }

    public long IdentityIncrement { get; set; }

    public long IdentitySeed { get; set; }

    public bool IsColumnSet { get; set; }

    public bool IsComputed { get; set; }

    public bool IsHidden { get; set; }

    public bool IsIdentity { get; set; }

    public bool IsPersisted { get; set; }

    public bool IsRowguidcol { get; set; }

    public bool IsSparse { get; set; }

    public bool NotForReplication { get; set; }
  }
}
