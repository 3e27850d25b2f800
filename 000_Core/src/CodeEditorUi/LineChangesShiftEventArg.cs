using System;

namespace CodeEditorUi
{
  /// <summary>
  /// The tracked lines from LineNumber on moved by Shift lines (negative when lines were removed).
  /// </summary>
  internal class LineChangesShiftEventArg : EventArgs
  {
    public LineChangesShiftEventArg(int lineNumber, int shift)
    {
      this.LineNumber = lineNumber;
      this.Shift = shift;
    }

    public int LineNumber { get; private set; }

    public int Shift { get; private set; }
  }
}
