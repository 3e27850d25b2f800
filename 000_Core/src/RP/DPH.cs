namespace RP
{
  /// <summary>
  /// What an output pane action does.
  /// </summary>
  internal enum DPH
  {
    PaneOut,
    PaneErrorOut,
    PaneActivate,
    PaneClear
  }
}
