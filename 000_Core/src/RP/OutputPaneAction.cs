namespace RP
{
  /// <summary>
  /// What an output pane action does.
  /// </summary>
  internal enum OutputPaneAction
  {
    PaneOut,
    PaneErrorOut,
    PaneActivate,
    PaneClear
  }
}
