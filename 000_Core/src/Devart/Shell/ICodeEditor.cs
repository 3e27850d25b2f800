using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.LanguageService;

namespace Devart.Shell
{
  /// <summary>
  /// The text editor of program code (the editor service's code editor kinds): a text editor that
  /// the code dialogs and documents ask for by this type.
  /// </summary>
  public interface ICodeEditor : ITextEditor
  {
    /// <summary>The language source that parses the editor's text; null while none is attached.</summary>
    IEditorSource EditorSource { get; set; }

    /// <summary>The language source of the text (EditorSource under the name the database documents use).</summary>
    IEditorSource Source { get; set; }

    /// <summary>The help topics of the editor (F1 and the dynamic help).</summary>
    IHelpContext HelpContext { get; }

    /// <summary>Replaces the whole text without change notifications (the text a document loads).</summary>
    void InitializeText(string text);

    /// <summary>The control that edits the text (the active pane of a split editor).</summary>
    Control ActiveEditor { get; }

    /// <summary>The window handle of the text area.</summary>
    IntPtr TextWindowHandle { get; }

    /// <summary>Whether the text at the position (X the column, Y the line) is code (not a comment or string).</summary>
    bool IsValidText(Point position);

    /// <summary>The lexer style of the text at the position.</summary>
    int GetLexerStyle(Point position);

    /// <summary>Replaces each span with its text, in one undo step.</summary>
    void MultiReplace(IEnumerable<KeyValuePair<TextSpan, string>> refactorItems);

    /// <summary>The screen point of the text position (X the column, Y the line).</summary>
    Point TextToScreen(int x, int y);

    /// <summary>The text position (X the column, Y the line) at the screen point.</summary>
    Point ScreenToText(int x, int y);

    event EventHandler<StringEventArgs> TextCut;

    event EventHandler<PasteEventArgs> TextPasted;

    event EventHandler<CaretPositionChangedEventArgs> CaretPositionChanged;

    /// <summary>Raised before a key press is handled; setting Handled keeps the editor from taking it.</summary>
    event KeyPressEventHandler KeyPressing;
  }
}
