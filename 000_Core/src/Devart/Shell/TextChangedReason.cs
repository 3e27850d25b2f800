namespace Devart.Shell
{
  /// <summary>
  /// What changed the text of an editor.
  /// </summary>
  public enum TextChangedReason
  {
    Unknown,
    Typing,
    Insert,
    Paste,
    Delete,
    Deletion,
    Selection,
    Undo
  }
}
