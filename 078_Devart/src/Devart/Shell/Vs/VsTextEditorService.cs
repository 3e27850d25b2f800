namespace Devart.Shell.Vs
{
  using Devart.Shell.TextEditor;

  /// <summary>
  /// Vs Text Editors Service
  /// </summary>
  internal sealed class VsTextEditorService : TextEditorService
  {
    /// <summary>
    /// Create Editor
    /// </summary>
    /// <param name="editorType">editor type</param>
    /// <returns>Created editor</returns>
    public override object CreateEditor(TextEditorType editorType)
    {
      // These three types use the core editor pane; any other type goes to the base service.
      switch (editorType)
      {
        case TextEditorType.Plain:
        case TextEditorType.Sql:
        case TextEditorType.Message:
          return new VsCoreEditorPane(editorType);

        default:
          return base.CreateEditor(editorType);
      }
    }
  }
}
