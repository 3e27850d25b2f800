using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;

namespace VelneNo.Editor
{
  /// <summary>
  /// The text buffer's members under the names its callers use (ITextBuffer's short names, the
  /// display lines', the selection's and the source's), each the member declared under another
  /// name in IEditorSettings.cs.
  /// </summary>
  internal partial class IEditorSettings
  {
    public void SetText(string text)
    {
      AssignText(text);
    }

    public bool LoadFromReader(TextReader reader)
    {
      return ReadFrom(reader);
    }

    public string p4(int index)
    {
      return GetLineText(index);
    }

    public int p5(string text)
    {
      return AddText(text);
    }

    public void p6()
    {
      ClearLines();
    }

    public LineContent qc(int index)
    {
      return GetLine(index);
    }

    public LineContent GetItem(int index)
    {
      return GetLine(index);
    }

    public int qd(int index)
    {
      return LineLength(index);
    }

    public int GetLineLength(int index)
    {
      return LineLength(index);
    }

    public char qi(Point position)
    {
      return CharAtPoint(position);
    }

    public bool qp()
    {
      return GetTrimTrailing();
    }

    public void qq(bool value)
    {
      SetTrimTrailing(value);
    }

    public bool IsTrimmingTrailing()
    {
      return GetTrimTrailing();
    }

    public void qy()
    {
      FinishSave();
    }

    public string q5()
    {
      return GetNewLine();
    }

    public void q6(string value)
    {
      SetNewLine(value);
    }

    public string GetFileName()
    {
      return GetNewLine();
    }

    public void SetFileName(string value)
    {
      SetNewLine(value);
    }

    public string rc(int width, int column)
    {
      return PaddingFor(width, column);
    }

    public string GetIndentString(int width, int column)
    {
      return PaddingFor(width, column);
    }

    public int rd(int column)
    {
      return NextTabStop(column);
    }

    public int re(int column)
    {
      return PreviousTabStop(column);
    }

    public string rf(string text)
    {
      return ExpandedText(text);
    }

    public int rg(string text, int column)
    {
      return ExpandedColumn(text, column);
    }

    public int MeasureIndent(string text, int column)
    {
      return ExpandedColumn(text, column);
    }

    public int[] rk()
    {
      return GetTabStops();
    }

    public void rl(int[] value)
    {
      SetTabStops(value);
    }

    public bool rm()
    {
      return GetExpandTabs();
    }

    public void rn(bool value)
    {
      SetExpandTabs(value);
    }

    public bool GetIndentMode()
    {
      return GetExpandTabs();
    }

    public bool rw(string text, int position)
    {
      return IsWordCharInText(text, position);
    }

    public bool CanBreakAt(string text, int position)
    {
      return IsWordCharInText(text, position);
    }

    public bool IsDelimiter(string text, int position)
    {
      return IsWordCharInText(text, position);
    }

    public bool ry(char value)
    {
      return IsSeparator(value);
    }

    public bool IsBreakChar(char value)
    {
      return IsSeparator(value);
    }

    public bool IsDelimiter(char value)
    {
      return IsSeparator(value);
    }

    public bool rz(string text, int position, out int start, out int end)
    {
      return GetWordBounds(text, position, out start, out end);
    }

    public bool FindWordBoundsInLine(int line, int position, out int start, out int end)
    {
      return GetWordBoundsInLine(line, position, out start, out end);
    }

    public char[] r4()
    {
      return GetSeparators();
    }

    public void r5(char[] value)
    {
      SetSeparators(value);
    }

    public string r6()
    {
      return GetNonBlankChars();
    }

    public void r7(string value)
    {
      SetSeparatorString(value);
    }

    public Hashtable r8()
    {
      return GetSeparatorSet();
    }

    public int GetFirstChangedLine()
    {
      return GetDirtyStart();
    }

    public int GetLastChangedLine()
    {
      return GetDirtyEnd();
    }

    public string[] GetLines()
    {
      return ToArray();
    }

    /// <summary>Takes another buffer's lines.</summary>
    public void Assign(ITextBuffer source)
    {
      SetLines(source);
    }

    public void SetLineText(int index, string text)
    {
      ReplaceLine(index, text);
    }

    public int AddLine(string text)
    {
      return AddLine(text, null);
    }

    public void RemoveLine(int index)
    {
      RemoveLineAt(index);
    }

    public void Clear()
    {
      ClearLines();
    }

    public int BeginEditDefault()
    {
      return BeginUpdate();
    }

    public int EndEdit()
    {
      return EndUpdate();
    }

    public bool SaveFile(string fileName, Encoding encoding)
    {
      return SaveWithEncoding(fileName, encoding);
    }

    public bool WriteContent(TextWriter writer, FileFormat format)
    {
      return WriteToWriter(writer, format);
    }

    /// <summary>The whitespace of a display width from a column, as spaces or with tabs.</summary>
    protected internal string a(int width, int column, bool useSpaces)
    {
      return TabPadding(width, column, useSpaces);
    }

    /// <summary>The character index of a display column in text holding tabs.</summary>
    protected internal int a(string text, int column, bool inside)
    {
      return OffsetFromColumn(text, column, inside);
    }

    protected internal void a(ref string text, ref short[] colors, bool withColors)
    {
      ExpandTabs(ref text, ref colors, withColors);
    }

    /// <summary>The host whose settings an exporting buffer formats with.</summary>
    protected internal void a(EditorHost2 host)
    {
      SetFormatHost(host);
    }

    public void a(string text, string colors)
    {
      SetText(text, colors);
    }

    public static bool a(VelneNo.Syntax.ISearchTarget target, Hashtable separators, string pattern, LineEndingKind options, System.Text.RegularExpressions.Regex regex, ref Point position, out int length, out System.Text.RegularExpressions.Match match)
    {
      return FindNextMatch(target, separators, pattern, options, regex, ref position, out length, out match);
    }

    public IEditorHost qr()
    {
      return GetHost();
    }
  }
}
