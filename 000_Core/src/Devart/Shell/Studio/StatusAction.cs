namespace Devart.Shell.Studio
{
  /// <summary>
  /// An update of the studio status bar, passed with its arguments to the status bar service's
  /// handler (StatusBarActionDelegate), directly or through the UI thread.
  /// </summary>
  public enum StatusAction
  {
    /// <summary>Shows or stops the animation; argument: the animation bitmap or null.</summary>
    Animation,

    /// <summary>Shows a text; arguments: the text and whether it is highlighted.</summary>
    SetText,

    /// <summary>Shows the caret position; arguments: line, column and character.</summary>
    SetLineColumnChar,

    /// <summary>Shows or hides progress; arguments: in progress, label, complete and total.</summary>
    Progress,

    /// <summary>Clears the status bar.</summary>
    Clear
  }
}
