namespace Devart.SytaTor
{
  /// <summary>
  /// How much an SQL executor writes to the Output window: a message is written when its level is at most the
  /// executor's. Normal, the executor's default, is the widest: parameters, the status text, each statement's
  /// message (Diagnostic) and the errors.
  /// </summary>
  public enum OutputLevel
  {
    None,
    Errors,
    Warnings,
    Diagnostic,
    Normal,
    OutputKindCount,

    /// <summary>No server messages are shown (a second name of None).</summary>
    NoMessages = None,

    /// <summary>Errors and the server's messages are shown (a second name of Normal).</summary>
    ErrorsAndMessages = Normal,

    /// <summary>Statement messages, errors and warnings are shown (a second name of Diagnostic).</summary>
    AllMessages = Diagnostic
  }
}
