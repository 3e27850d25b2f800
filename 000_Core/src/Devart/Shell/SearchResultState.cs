namespace Devart.Shell
{
  /// <summary>The state of a found match after the text it points to may have changed.</summary>
  public enum SearchResultState
  {
    Undefined = 0,
    Hide,
    Obsolete,
    DocumentNotFound
  }
}
