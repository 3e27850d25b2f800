namespace Devart.SytaTor
{
  public enum OutputMessageType
  {
    Info,
    PaneOutput,
    PaneStartGroup,
    PaneFinishGroup,

    /// <summary>A line of the output pane (a second name of PaneOutput).</summary>
    Common = PaneOutput
  }
}
