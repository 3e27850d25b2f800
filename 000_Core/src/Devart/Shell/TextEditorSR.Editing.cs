namespace Devart.Shell
{
  /// <summary>
  /// The editing strings of Devart.Shell.TextEditorSR (078_Devart/src/Devart/Shell/TextEditorSR.cs)
  /// that 077's TextEditorBase reads and that file does not hold, looked up in the same resource set.
  /// </summary>
  internal partial class TextEditorSR
  {
    internal static string CutLine
    {
      get { return ResourceManager.GetString("CutLine", resourceCulture); }
    }
  }
}
