namespace Devart.Shell
{
  /// <summary>
  /// The kinds of text editor the text editor service creates: plain or highlighted text, the
  /// SQL and XML editors, read-only views.
  /// </summary>
  public enum TextEditorType
  {
    Default,
    AdvancedSqlCodeEditor,
    Code,
    CodeEditor,
    CodeScript,
    CommandWindow,
    Control,
    Html,
    Language,
    Light,
    Message,
    NoSyntax,
    ObjectSqlTextEditor,
    OutputWindow,
    Plain,
    PlainText,
    ReadOnly,
    SQL,
    Simple,
    Source,
    SourceCodeEditor,
    Sql,
    SqlEditor,
    Tds,
    TemplateCpp,
    Text,
    TextSyntaxHighlight,
    Type2,
    View,
    Xml,
    XmlEditor
  }
}
