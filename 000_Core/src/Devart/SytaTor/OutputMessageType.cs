namespace Devart.SytaTor
{
  public enum OutputMessageType
  {
    Info,
    PaneOutput,
    PaneStartGroup,
    PaneFinishGroup
  }
}
