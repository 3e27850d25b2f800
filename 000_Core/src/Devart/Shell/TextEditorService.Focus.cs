namespace Devart.Shell
{
  /// <summary>
  /// The calls of 077's CustomSyntaxEdit on the text editor service (078_Devart/src/Devart/Shell/TextEditorService.cs):
  /// an editor that gets the focus becomes the active one; when an editor loses it, the service
  /// gives up the active editor if the focus left it.
  /// </summary>
  public partial class TextEditorService
  {
    internal void LihUJcvwsOr(ITextEditor editor)
    {
      if (editor != null)
        this.ActiveEditor = editor;
    }

    internal void hPcUJ0BH9SI(ITextEditor editor)
    {
      if (editor != null && editor == this.activeEditor)
        this.OnFocusChanged();
    }
  }
}
