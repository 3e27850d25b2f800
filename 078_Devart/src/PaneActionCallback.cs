/// <summary>
/// Callback that receives an output command, a pane name and an array of extra arguments.
/// </summary>
internal delegate void PaneActionCallback(OutputCommand action, string paneName, object[] args);
