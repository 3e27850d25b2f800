namespace RP
{
  /// <summary>
  /// A command bar control that refreshes itself before its command state is queried.
  /// </summary>
  internal interface IRefreshableBarControl : IStudioBarControl
  {
    /// <summary>
    /// Prepares the control for a command state update.
    /// </summary>
    void MmxQ();
  }
}
