namespace Devart.Shell.Studio
{
  /// <summary>
  /// The studio's text editor service, which StudioShell registers: the output and command window
  /// editors come from the shell's TextEditorService (078); the other kinds the studio asks for are
  /// 077's: plain text (the output panes) the standard editor, code, SQL and XML the code editor,
  /// which highlights by the language the caller sets on it.
  /// </summary>
  internal sealed class StudioTextEditorService : TextEditorService
  {
    public override object CreateEditor(TextEditorType editorType)
    {
      switch (editorType)
      {
        case TextEditorType.OutputWindow:
        case TextEditorType.CommandWindow:
          return base.CreateEditor(editorType);
        case TextEditorType.PlainText:
        case TextEditorType.Plain:
        case TextEditorType.NoSyntax:
        case TextEditorType.Text:
          return new StandardEditor();
        default:
          return new CodeEditor();
      }
    }
  }
}
