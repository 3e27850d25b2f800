namespace Devart.Shell
{
  /// <summary>The picture a message box of the message service shows beside its text.</summary>
  public enum MessageIcon
  {
    None,
    Question,
    /// <summary>A question shown without a picture.</summary>
    QuestionWithoutIcon,
    Warning,
    Information,
    Error,
    Success
  }
}
