namespace Devart.SytaTor
{
  /// <summary>
  /// What the text at a position of the host is: code, a quoted string or identifier, or not known.
  /// </summary>
  public enum ZalbeLiaTextState
  {
    Unknown,
    NoState,
    Default,
    Regular,
    Valid,
    Quoted,
    QuotedIdentifier,
    CodeViewWindow
  }
}
