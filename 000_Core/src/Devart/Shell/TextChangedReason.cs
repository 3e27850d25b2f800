using System;

namespace Devart.Shell
{
  /// <summary>
  /// What changed the text of an editor. The editor's span manager joins Insert and Delete as
  /// flags; the adapter's Typing and Deletion are the editor's Insert and Delete.
  /// </summary>
  [Flags]
  public enum TextChangedReason
  {
    Unknown = 0,
    Insert = 1,
    Typing = Insert,
    Delete = 2,
    Deletion = Delete,
    Paste = 4,
    Selection = 8,
    Undo = 16
  }
}
