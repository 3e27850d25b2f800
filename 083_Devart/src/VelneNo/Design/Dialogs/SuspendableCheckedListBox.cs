/*
 * Nests list updates with a counter: every BeginBatchUpdate needs one matching EndBatchUpdate,
 * OnPaint draws nothing while the counter is nonzero, and the outermost end repaints.
 */
using System.EnterpriseServices;
using System.Windows.Forms;

namespace VelneNo.Design.Dialogs
{
    internal class SuspendableCheckedListBox : CheckedListBox
    {
        private int updateCount;

        public SuspendableCheckedListBox()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        public void BeginBatchUpdate()
        {
            this.BeginUpdate();
            this.updateCount = this.updateCount + 1;
        }

        public void EndBatchUpdate()
        {
            this.EndUpdate();
            this.updateCount = this.updateCount - 1;
            // With two nested batches the counter goes 2, 1, 0, so only the second end invalidates
            // the control.
            if (this.updateCount == 0)
            {
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.updateCount == 0)
            {
                base.OnPaint(e);
            }
        }
    }
}
