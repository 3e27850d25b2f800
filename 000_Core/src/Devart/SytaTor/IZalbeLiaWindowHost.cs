using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The editor window that the code completion works in (002's ZalbeLiaWindowHostAdapter for the
  /// studio's code editor). Positions are (column, line) points.
  /// </summary>
  public interface IZalbeLiaWindowHost : System.Windows.Forms.IWin32Window
  {
    /// <summary>The language source of the hosted editor's text (an IDbEditorSource in a SQL editor).</summary>
    Devart.Shell.LanguageService.IEditorSource EditorSource { get; }

    Devart.Shell.LanguageService.ICodeSource CodeSource { get; }

    /// <summary>Whether the window is the active editor.</summary>
    bool IsActive { get; }

    new IntPtr Handle { get; }

    ZalbeLiaHostType HostType { get; }

    Point CaretPosition { get; set; }

    Point ScrollPosition { get; set; }

    Rectangle Selection { get; set; }

    /// <summary>Whether the selection is a block (column) selection.</summary>
    bool IsBlockSelection { get; }

    bool ReadOnly { get; set; }

    int LinesCount { get; }

    IStringListEx Lines { get; }

    /// <summary>The version of the text: it changes with each change of the text.</summary>
    int BufferVersion { get; }

    ZalbeLia.ITextHighlighter TextHighlighter { get; }

    string GetLine(int lineIndex);

    string GetTextInRange(Point startPoint, Point endPoint);

    int LineColumnToOffset(Point point);

    Point OffsetToLineColumn(int offset);

    Point ScreenToText(int x, int y);

    Point TextToScreen(int x, int y);

    int GetLineHeight();

    bool IsTextVisible(int x, int y);

    ZalbeLiaTextState GetStateByPosition(Point pt);

    bool ReplaceText(Point startPos, Point endPos, string text);

    /// <summary>Replaces the text and puts the caret and the selection back where they were.</summary>
    bool ReplaceTextWithRestoreSelection(Point startPos, Point endPos, string text);

    void MultiReplace(IEnumerable<KeyValuePair<TextSpan, string>> replaceItems);

    /// <summary>Replaces the spans when the text is of the version given or a later one (-1: any version; a snippet session's, ZalbeLiaWindowHostExtensions); else throws SourceChangedException.</summary>
    void MultiReplace(IEnumerable<KeyValuePair<TextSpan, string>> replaceItems, int bufferVersion);

    ICompoundAction StartCompoundAction(string name);

    /// <summary>Ends the compound action that StartCompoundAction began.</summary>
    void FinishCompoundAction();

    /// <summary>Ends the compound action that StartCompoundAction began and undoes its edits.</summary>
    void RollbackCompoundAction();

    void InsertSnippet(ICodeFragment snippet);

    /// <summary>The editor's own events (typed characters, caret moves, undo, paste...), which its completion handles.</summary>
    event EventHandler<ZalbeLiaEventArgs> ZalbeLiaEvent;

    /// <summary>Whether the editor raises that event itself (then the window messages do not raise it again).</summary>
    bool IsHostRaiseEvent(string eventId);
  }
}
