namespace VelneNo.Syntax
{
  /// <summary>
  /// Token ids of the XML lexer (XmlHighlighter's lexers return them, its parser switches on
  /// them). The names are also annotation keys: XmlHighlighter stores a tag's "CloseTag",
  /// "CloseEndTag" and "OpenEndTag" marks under Token.ToString() and CompletionResolver looks
  /// them up by the same strings.
  /// </summary>
  internal enum XmlLexerToken
  {
    WhiteSpace,
    Symbol,
    OpenTag,
    OpenEndTag,
    CloseTag,
    CloseEndTag,
    TagName,
    ParamName,
    Equal,
    ParamValue,
    Comment,
    CommentBody,
    CDATA,
    CDataBody
  }
}
