namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A rowstore index; one made for a primary key or unique constraint names that key in its
  /// "Index_RelatedKey" reference.
  /// </summary>
  public class SqlRelationalIndexModel : SqlIndexModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlRelationalIndexModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlRelationalIndexModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }

    public IDbObjectReference RelatedKey
    {
      get { return GetReference("Index_RelatedKey"); }
    }

    public string FilterPredicate { get; set; }

    public bool IsClustered { get; set; }

    public bool MemoryOptimization { get; set; }
  }
}
