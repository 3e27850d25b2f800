namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The code completion's UI strings that the SQL documents use, whose resources were not shipped: each property
  /// answers its own key, the same each time.
  /// </summary>
  internal static class ZalbeLiaSR
  {
    internal static string DisableCodeCompletionCmdText
    {
      get { return "DisableCodeCompletionCmdText"; }
    }

    internal static string DisableCodeCompletionCmdToolTip
    {
      get { return "DisableCodeCompletionCmdToolTip"; }
    }

    internal static string EnableCodeCompletionCmdText
    {
      get { return "EnableCodeCompletionCmdText"; }
    }

    internal static string AsteriskDeclarationCaption
    {
      get { return "AsteriskDeclarationCaption"; }
    }

    internal static string EnableCodeCompletionCmdToolTip
    {
      get { return "EnableCodeCompletionCmdToolTip"; }
    }

    internal static string EditFormatProfiles
    {
      get { return "EditFormatProfiles"; }
    }
  }
}
