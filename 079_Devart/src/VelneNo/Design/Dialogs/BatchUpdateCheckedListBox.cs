/*
 * Suppresses painting of a checked list box while nested batch updates are open, and repaints once
 * when the outermost EndBatchUpdate closes.
 */
using System.Windows.Forms;
namespace VelneNo.Design.Dialogs
{
  /// <summary>
  /// It is CheckedListBox without redraw.
  /// </summary>
  internal class BatchUpdateCheckedListBox:CheckedListBox
  {
    /// <summary>
    /// Nesting depth of open batch updates; while it is above zero, OnPaint draws nothing.
    /// </summary>
    int _updateCounter;
    public BatchUpdateCheckedListBox()
      : base()
    {
      this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
    }

    public void BeginBatchUpdate()
    {
      this.BeginUpdate();
      this._updateCounter++;
    }
    public void EndBatchUpdate()
    {
      this.EndUpdate();
      this._updateCounter--;
      // Only the last matching end repaints, so inner pairs cost no redraw.
      if (this._updateCounter == 0)
        this.Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      if (this._updateCounter == 0)
        base.OnPaint(e);
    }
  }
}
