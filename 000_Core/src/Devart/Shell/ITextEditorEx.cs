using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// A text editor with more than ITextEditor offers: its properties by name, redrawing, and the caret's moves.
  /// </summary>
  public interface ITextEditorEx : ITextEditor, IPropertyProvider, IDisposable
  {
    /// <summary>Repaints the text, at once or on the next paint.</summary>
    void Redraw(bool immediately);

    /// <summary>The text position (column, line) of a position as displayed (with word wrap and outlining).</summary>
    Point DisplayPointToRealPoint(Point p);

    event EventHandler<CaretPositionChangedEventArgs> CaretPositionChanged;

    Point ScreenToClient(Point p);

    /// <summary>A picture of the editor's text as shown (the compare view's map of differences draws on it).</summary>
    Bitmap GetScreenshot();
  }
}
