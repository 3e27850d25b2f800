namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>A view: its query's text and whether it is created WITH CHECK OPTION.</summary>
  public class ViewModel : SourceObjectModel
  {
    public ViewModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.View, name, parent, location)
    {
    }

    public bool CheckOption { get; set; }
  }
}
