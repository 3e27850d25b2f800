namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A filegroup of a database: its kind, whether it is PRIMARY and whether it is the default of
  /// its kind.
  /// </summary>
  public class SqlDbFileGroupModel : DbObjectModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlDbFileGroupModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlDbFileGroupModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.FileGroup, name, parent, location)
    {
    }

    public SqlDbFileGroupType FileGroupType { get; set; }

    private bool isPrimary;

    /// <summary>Whether it is the database's PRIMARY filegroup (set so, or named so: a script's filegroup with no name is named PRIMARY).</summary>
    public bool IsPrimary
    {
      get { return isPrimary || string.Equals(Name, "PRIMARY", System.StringComparison.OrdinalIgnoreCase); }
      set { isPrimary = value; }
    }

    public bool IsDefault { get; set; }
  }
}
