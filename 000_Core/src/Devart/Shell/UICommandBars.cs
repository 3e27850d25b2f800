namespace Devart.Shell
{
  /// <summary>
  /// Command bar names under the name the shell creates them with; the values are those of
  /// CommandBars, which other code looks the bars up by.
  /// </summary>
  internal static class UICommandBars
  {
    public const string PopupPlainTextEditor = CommandBars.PopupPlainTextEditor;
  }
}
