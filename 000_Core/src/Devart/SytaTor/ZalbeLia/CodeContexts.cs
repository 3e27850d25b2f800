namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The code context that the parser reports at a position of a script (what kind of name is expected there); None where no context is known.
  /// </summary>
  public enum CodeContexts
  {
    None
  }
}
