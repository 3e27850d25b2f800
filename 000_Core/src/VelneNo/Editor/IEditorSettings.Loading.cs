using System.IO;
using System.Text;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>
  /// The text buffer as the ISearchTarget a lexer loads (RegexLexerBase.Validate*): LoadFile and
  /// ReadStream under the interface's names (ReadFrom is the buffer's own).
  /// </summary>
  internal partial class IEditorSettings
  {
    bool ISearchTarget.LoadFileWithEncoding(string fileName, Encoding encoding)
    {
      return LoadFile(fileName, encoding);
    }

    bool ISearchTarget.LoadStreamWithEncoding(Stream stream, Encoding encoding)
    {
      return ReadStream(stream, encoding);
    }
  }
}
