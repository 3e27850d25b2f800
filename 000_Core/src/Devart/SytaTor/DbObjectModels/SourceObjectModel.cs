namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>An object defined by its source text (a view, a routine): the builder keeps the text under ObjectProperty.SourceText.</summary>
  public class SourceObjectModel : DbObjectModel, ISourceObject
  {
    public SourceObjectModel(DbObjectType type, string name, IDbObjectReference parent = null, ILocation location = null)
      : base(type, name, parent, location)
    {
    }
  }
}
