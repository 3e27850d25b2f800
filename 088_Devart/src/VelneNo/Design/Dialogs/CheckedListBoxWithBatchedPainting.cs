/*
 * A CheckedListBox whose painting can be suspended by nested SuspendPainting and ResumePainting
 * pairs, with a counter that skips OnPaint while any suspension is open.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace VelneNo.Design.Dialogs
{
  class CheckedListBoxWithBatchedPainting : CheckedListBox
  {
    private int suspendCount;

    public CheckedListBoxWithBatchedPainting()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
    }

    public void SuspendPainting()
    {
      BeginUpdate();
      suspendCount++;
    }

    public void ResumePainting()
    {
      EndUpdate();
      suspendCount--;
      // Only the outermost resume invalidates, so nested pairs cause a single redraw.
      if (suspendCount == 0)
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      if (suspendCount == 0)
        base.OnPaint(e);
    }
  }
}
