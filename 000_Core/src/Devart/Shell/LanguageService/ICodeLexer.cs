using System.Collections.Generic;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;

namespace Devart.Shell.LanguageService
{
  /// <summary>
  /// A code lexer of the editor: it reads the editor's lines when the syntax changes and tells
  /// which word delimiters it supports.
  /// </summary>
  internal interface ICodeLexer
  {
    void SetStrings(ITextStrings strings);

    IList<char> GetSupportedDelimiters(char[] defaultDelimiters);
  }
}
