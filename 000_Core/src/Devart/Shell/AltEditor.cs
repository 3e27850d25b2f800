namespace Devart.Shell
{
  /// <summary>
  /// The editor of the command window that the text editor service (078 TextEditorService)
  /// creates: 077's TextEditorBase, in which the command line is typed.
  /// </summary>
  internal class AltEditor : TextEditorBase
  {
  }
}
