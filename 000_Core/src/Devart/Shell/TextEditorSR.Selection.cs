namespace Devart.Shell
{
  /// <summary>
  /// The undo action names 077's CustomSelection and CustomSyntaxEdit give their compound edits,
  /// looked up in the same resource set as 078's TextEditorSR.
  /// </summary>
  internal partial class TextEditorSR
  {
    internal static string UndoActionWordDeleteToStart
    {
      get { return ResourceManager.GetString("UndoActionWordDeleteToStart", resourceCulture); }
    }

    internal static string UndoActionWordDeleteToEnd
    {
      get { return ResourceManager.GetString("UndoActionWordDeleteToEnd", resourceCulture); }
    }

    internal static string MoveLinesUpAction
    {
      get { return ResourceManager.GetString("MoveLinesUpAction", resourceCulture); }
    }

    internal static string MoveLinesDownAction
    {
      get { return ResourceManager.GetString("MoveLinesDownAction", resourceCulture); }
    }
  }
}
