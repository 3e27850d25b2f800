namespace Devart.Shell
{
  /// <summary>
  /// The strings of Devart.Shell.TextEditorSR (078_Devart/src/Devart/Shell/TextEditorSR.cs) that the shell reads and that file does not hold,
  /// looked up in the same resource set.
  /// </summary>
  internal partial class TextEditorSR
  {
    internal static string FileOpenWithoutHighlight
    {
      get { return ResourceManager.GetString("FileOpenWithoutHighlight", resourceCulture); }
    }
  }
}
