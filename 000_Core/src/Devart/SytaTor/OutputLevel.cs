namespace Devart.SytaTor
{
  public enum OutputLevel
  {
    None,
    Errors,
    Warnings,
    Normal,
    Diagnostic,
    OutputKindCount,

    /// <summary>No server messages are shown (a second name of None).</summary>
    NoMessages = None,

    /// <summary>Errors and the server's messages are shown (a second name of Normal).</summary>
    ErrorsAndMessages = Normal,

    /// <summary>Every message is shown (a second name of Diagnostic).</summary>
    AllMessages = Diagnostic
  }
}
