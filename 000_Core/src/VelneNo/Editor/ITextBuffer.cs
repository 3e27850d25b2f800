using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;

namespace VelneNo.Editor
{
  /// <summary>
  /// The text model of a source: its lines (IEditorSettings holds them for SourceEditor).
  /// Only the members that the editor's parts call through this type; the short names are the
  /// ones the display lines (TextEditor), the selection and the option proxy call, in the order
  /// IEditorSettings declares the members they stand for.
  /// </summary>
  internal interface ITextBuffer : ICollection
  {
    LineContent GetLine(int index);

    string GetLineText(int index);

    void SetText(string text, string colors);

    /// <summary>Replaces the whole text (no colours).</summary>
    void SetText(string text);

    string GetText();

    bool SaveFile(string fileName, FileFormat format, Encoding encoding);

    int NextTabStop(int column);

    /// <summary>Reads the lines from a reader, replacing the text.</summary>
    bool LoadFromReader(TextReader reader);

    /// <summary>The line's text.</summary>
    string p4(int index);

    /// <summary>Adds a line at the end.</summary>
    int p5(string text);

    /// <summary>Removes all lines.</summary>
    void p6();

    LineContent qc(int index);

    LineContent GetItem(int index);

    /// <summary>The line's length.</summary>
    int qd(int index);

    int GetLineLength(int index);

    /// <summary>The character at a (column, line) position.</summary>
    char qi(Point position);

    /// <summary>Whether trailing blanks are trimmed.</summary>
    bool qp();

    void qq(bool value);

    /// <summary>The source that owns the buffer.</summary>
    IEditorHost qr();

    /// <summary>Ends a save: the host's undo history and modified flag are reset.</summary>
    void qy();

    /// <summary>The line delimiter.</summary>
    string q5();

    void q6(string value);

    string GetFileName();

    /// <summary>The whitespace of a display width from a column (tabs unless tabs are expanded).</summary>
    string rc(int width, int column);

    /// <summary>The next tab stop after a column.</summary>
    int rd(int column);

    /// <summary>The tab stop before a column.</summary>
    int re(int column);

    /// <summary>The text with its tabs expanded.</summary>
    string rf(string text);

    /// <summary>The display column of a character index in text holding tabs.</summary>
    int rg(string text, int column);

    int MeasureIndent(string text, int column);

    int[] rk();

    void rl(int[] value);

    /// <summary>Whether tabs are expanded to spaces.</summary>
    bool rm();

    void rn(bool value);

    bool GetIndentMode();

    /// <summary>Whether the character at a position is a delimiter.</summary>
    bool rw(string text, int position);

    bool CanBreakAt(string text, int position);

    bool ry(char value);

    bool IsBreakChar(char value);

    bool IsDelimiter(char value);

    bool rz(string text, int position, out int start, out int end);

    bool FindWordBoundsInLine(int line, int position, out int start, out int end);

    char[] r4();

    void r5(char[] value);

    string r6();

    void r7(string value);

    Hashtable r8();

    int GetFirstChangedLine();

    int GetLastChangedLine();

    string[] GetLines();
  }
}
