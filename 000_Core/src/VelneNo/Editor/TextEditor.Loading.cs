using System.IO;
using System.Text;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>
  /// The display lines as the ISearchTarget a lexer loads (RegexLexerBase.Validate*): the loads go
  /// through TextEditor's own plain-text loading.
  /// </summary>
  internal partial class TextEditor
  {
    bool ISearchTarget.LoadFileWithEncoding(string fileName, Encoding encoding)
    {
      return LoadFromFileWithEncoding(fileName, encoding);
    }

    bool ISearchTarget.ReadFrom(TextReader reader)
    {
      return ReadFromReader(reader);
    }

    bool ISearchTarget.LoadStreamWithEncoding(Stream stream, Encoding encoding)
    {
      return ReadFromStreamWithEncoding(stream, encoding);
    }
  }
}
