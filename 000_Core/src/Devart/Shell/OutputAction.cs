namespace Devart.Shell
{
  /// <summary>
  /// An action of the output service that is carried out on the UI thread.
  /// </summary>
  public enum OutputAction
  {
    OutputText,
    OutputString,
    OutputError,
    OutputErrorString,
    WriteFragment,
    WriteError,
    Clear,
    SetActivePane,
    SetActive,
    StartGroup,
    EndGroup
  }
}
