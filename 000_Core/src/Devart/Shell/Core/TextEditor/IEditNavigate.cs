using System.Drawing;

namespace Devart.Shell.Core.TextEditor
{
  /// <summary>
  /// The edit control's own handling of navigation keys, asked before the selection's default
  /// (CustomSelection.ProcessShiftTab unindents only when the edit does not take the key).
  /// </summary>
  internal interface IEditNavigate
  {
    /// <summary>Handles Shift+Tab at <paramref name="position"/>; true when the key is taken.</summary>
    bool ProcessShiftTab(Point position);
  }
}
