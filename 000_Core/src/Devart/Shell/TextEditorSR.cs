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

    internal static string EditIncrementFontSizeCmdText
    {
      get { return ResourceManager.GetString("EditIncrementFontSizeCmdText", resourceCulture); }
    }

    internal static string EditIncrementFontSizeCmdTooltip
    {
      get { return ResourceManager.GetString("EditIncrementFontSizeCmdTooltip", resourceCulture); }
    }

    internal static string EditDecrementFontSizeCmdText
    {
      get { return ResourceManager.GetString("EditDecrementFontSizeCmdText", resourceCulture); }
    }

    internal static string EditDecrementFontSizeCmdTooltip
    {
      get { return ResourceManager.GetString("EditDecrementFontSizeCmdTooltip", resourceCulture); }
    }

    internal static string EditSetDefaultFontSizeCmdText
    {
      get { return ResourceManager.GetString("EditSetDefaultFontSizeCmdText", resourceCulture); }
    }

    internal static string EditSetDefaulFontSizeCmdTooltip
    {
      get { return ResourceManager.GetString("EditSetDefaulFontSizeCmdTooltip", resourceCulture); }
    }

    internal static string UndoActionSurroundSelection
    {
      get { return ResourceManager.GetString("UndoActionSurroundSelection", resourceCulture); }
    }
  }
}
