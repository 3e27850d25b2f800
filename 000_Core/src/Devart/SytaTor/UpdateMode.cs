namespace Devart.SytaTor
{
  /// <summary>What made the summary window load its object again.</summary>
  public enum UpdateMode
  {
    None,
    ToolWindowActivate,
    CommandRefresh,
    CommandViewControl,
    CommandNavigateBack,
    CommandNavigateForward,
    CommandNavigateUp
  }
}
