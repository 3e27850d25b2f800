namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// How a selection is painted.
  /// </summary>
  public enum SelectionKind
  {
    Gradient,
    Solid,
  }
}
