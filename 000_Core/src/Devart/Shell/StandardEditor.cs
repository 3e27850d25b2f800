namespace Devart.Shell
{
  /// <summary>
  /// The plain editor of the output window that the text editor service (078 TextEditorService)
  /// creates: 077's TextEditorBase with its default, unhighlighted source.
  /// </summary>
  internal class StandardEditor : TextEditorBase
  {
  }
}
