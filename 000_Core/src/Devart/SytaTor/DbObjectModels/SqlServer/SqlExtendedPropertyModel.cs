namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// An extended property of an object; its text value's collation is the database's unless given.
  /// </summary>
  public class SqlExtendedPropertyModel : DbObjectModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlExtendedPropertyModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlExtendedPropertyModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.ExtendedProperty, name, parent, location)
    {
    }

    public string Collation { get; set; }
  }
}
