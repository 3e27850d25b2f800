using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A text editor as the documents and tools see it: its text and lines, caret and selection,
  /// undo, scrolling, and the events of typing and changes. Positions are (column, line) points.
  /// </summary>
  public interface ITextEditor : ICommandTarget, IPropertyProvider
  {
    /// <summary>The document the editor shows, or null.</summary>
    IDocument Document { get; set; }

    string Text { get; set; }

    int TextLength { get; }

    bool IsEmpty { get; }

    IList<string> Lines { get; }

    int LinesCount { get; }

    bool Modified { get; set; }

    bool ReadOnly { get; set; }

    object UndoManager { get; }

    /// <summary>The markers drawn over the text (active row, highlights, errors).</summary>
    ITextMarkerCollection Markers { get; }

    Point CaretPosition { get; set; }

    /// <summary>The selection, as a rectangle from its start point to its end point.</summary>
    Rectangle Selection { get; set; }

    string SelectedText { get; }

    string CurrentWord { get; }

    void ResetSelection();

    string GetLine(int lineIndex);

    int GetLineLength(int lineIndex);

    double GetLineHeight();

    Point OffsetToLineColumn(int offset);

    int LineColumnToOffset(int line, int column);

    /// <summary>Loads the text of a file read in the given encoding; false when the editor's lines can't load files.</summary>
    bool LoadFromFile(string fileName, Encoding encoding);

    bool AppendText(string text);

    bool ReplaceText(Point startPosition, Point endPosition, string text);

    /// <summary>Starts a group of changes that undo takes back as one.</summary>
    void StartCompoundAction(string name);

    void FinishCompoundAction();

    Point PosToClient(int line, int column);

    Point ClientToPos(int x, int y);

    Point ClientToScreen(Point point);

    void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits);

    void SetScrollPosition(bool vertical, int position);

    void Activate();

    event EventHandler<TextChangedEventArgs> TextChanged;

    /// <summary>Raised for the mouse actions (down, up, move) in the text area.</summary>
    event EventHandler<TextMouseEventArgs> MouseAction;

    event EventHandler<TextPaintEventArgs> TextPainted;

    event ScrollChangesEventHandler ScrollChanged;

    string GetSpanText(TextSpan span);

    event KeyEventHandler KeyDown;

    event KeyEventHandler KeyUp;

    event EventHandler KeyPressed;

    event EventHandler Activated;

    event DragEventHandler DragOverEditor;

    event DragEventHandler DragDropEditor;
  }
}
