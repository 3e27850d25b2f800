using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>Tells where a text editor's caret moved to, and whether a change of the text moved it.</summary>
  public class CaretPositionChangedEventArgs : EventArgs
  {
    private readonly Point caretPosition;
    private readonly bool textChanged;

    public CaretPositionChangedEventArgs(Point caretPosition, bool textChanged)
    {
      this.caretPosition = caretPosition;
      this.textChanged = textChanged;
    }

    /// <summary>The new position of the caret (column, line).</summary>
    public Point CaretPosition
    {
      get { return caretPosition; }
    }

    public bool TextChanged
    {
      get { return textChanged; }
    }
  }
}
