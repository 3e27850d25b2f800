using System.Collections;
using System.IO;
using System.Text;

namespace VelneNo.Syntax
{
  /// <summary>
  /// Lines of text that the search and the text scanner walk: the line count, each line's text,
  /// the whole text and the line separator used to turn positions into offsets and back, and the
  /// loading of new lines.
  /// Implemented by the text buffer (IEditorSettings), the display lines (TextEditor) and LineList.
  /// </summary>
  internal interface ISearchTarget : ICollection
  {
    string GetLineText(int index);

    string GetLine(int index);

    string GetText();

    string GetNewLine();

    /// <summary>Replaces the lines with a file's (encoding null: detected); RegexLexerBase.ValidateText.</summary>
    bool LoadFileWithEncoding(string fileName, Encoding encoding);

    /// <summary>Replaces the lines with the reader's; RegexLexerBase.ValidateReader.</summary>
    bool ReadFrom(TextReader reader);

    /// <summary>Replaces the lines with a stream's (encoding null: detected); RegexLexerBase.ValidateStreamEncoded.</summary>
    bool LoadStreamWithEncoding(Stream stream, Encoding encoding);
  }
}
