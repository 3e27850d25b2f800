namespace Devart.SytaTor
{
  /// <summary>How the object search's results window shows its results: a grid of objects, or the matching lines.</summary>
  public enum DisplayMode
  {
    Table,
    Line
  }
}
