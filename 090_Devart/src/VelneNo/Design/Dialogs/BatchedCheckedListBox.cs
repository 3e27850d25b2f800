/*
 * Counts nested suspend and resume calls, skipping painting while any suspend is open and
 * repainting once the last resume balances them.
 */
using System.Windows.Forms;

namespace VelneNo.Design.Dialogs
{
    class BatchedCheckedListBox : CheckedListBox
    {
        int updateCount;

        public BatchedCheckedListBox()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        public void SuspendPainting()
        {
            BeginUpdate();
            updateCount++;
        }

        public void ResumePainting()
        {
            EndUpdate();
            updateCount--;
            // After two suspends, one resume leaves the count at one, so only the second resume
            // invalidates.
            if (updateCount == 0)
                Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (updateCount == 0)
                base.OnPaint(e);
        }
    }
}
