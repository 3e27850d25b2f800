namespace Devart.SytaTor
{
  /// <summary>The editing action for which the state of a script at a point is asked.</summary>
  public enum TextAction
  {
    Paste
  }
}
