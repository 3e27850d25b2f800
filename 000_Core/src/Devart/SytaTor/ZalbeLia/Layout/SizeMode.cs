namespace Devart.SytaTor.ZalbeLia.Layout
{
  /// <summary>
  /// How a column of the parameter layout is sized: by its own width, or filling the room the others leave
  /// (a layout keeps its Fill items apart, in FillItems).
  /// </summary>
  public enum SizeMode
  {
    Fixed,
    Fill
  }
}
