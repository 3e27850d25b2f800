namespace Devart.Shell
{
  /// <summary>
  /// Handles text written to a pane of the Output window.
  /// </summary>
  public delegate void OutputEventHandler(object sender, Studio.OutputEventArgs e);
}
