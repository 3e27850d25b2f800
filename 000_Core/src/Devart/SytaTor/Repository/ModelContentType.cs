namespace Devart.SytaTor.Repository
{
  /// <summary>The kinds of content a model's load-up asks for beside its members.</summary>
  public enum ModelContentType
  {
    Members,
    Scripts
  }
}
