namespace Devart.Shell.Controls
{
  /// <summary>
  /// The layout steps of a dialog that its kinds take part in (044's command line settings editor, 035's connection
  /// editor, 004's table destination form).
  /// </summary>
  public partial class SizeableDialog
  {
    /// <summary>Fits the controls to the dialog when it loads; nothing by default.</summary>
    protected virtual void AdjustControls()
    {
    }

    /// <summary>Whether the dialog keeps its minimum size when it is scaled to the screen's font (it sizes itself).</summary>
    protected virtual bool SuppressCustomScaleProcessing
    {
      get { return false; }
    }
  }
}
