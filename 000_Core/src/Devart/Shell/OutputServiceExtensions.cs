namespace Devart.Shell
{
  /// <summary>The form of IOutputService.OutputString that callers use without activatePane: the pane is not activated.</summary>
  public static class OutputServiceExtensions
  {
    public static void OutputString(this IOutputService output, string paneName, string text)
    {
      output.OutputString(paneName, text, false);
    }
  }
}
