namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A columnstore index; one that names no columns covers all the columns of its table.
  /// </summary>
  public class SqlColumnstoreIndexModel : SqlIndexModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlColumnstoreIndexModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlColumnstoreIndexModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }

    public bool IsClustered { get; set; }
  }
}
