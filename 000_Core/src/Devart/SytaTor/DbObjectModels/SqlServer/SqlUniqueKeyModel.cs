namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A primary key or unique constraint; the index that enforces it is its "Key_RelatedIndex"
  /// reference.
  /// </summary>
  public class SqlUniqueKeyModel : UniqueKeyModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlUniqueKeyModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlUniqueKeyModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }

    public IDbObjectReference RelatedIndex
    {
      get { return GetReference("Key_RelatedIndex"); }
    }
  }
}
