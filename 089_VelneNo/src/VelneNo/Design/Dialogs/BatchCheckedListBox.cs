/*
 * A checked list box that skips painting during nested batch updates and repaints once the
 * outermost one ends.
 */
using System.Windows.Forms;

namespace VelneNo.Design.Dialogs
{
	internal class BatchCheckedListBox : CheckedListBox
	{
		private int updateDepth;
		public BatchCheckedListBox() => SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		public void BeginBatchUpdate()
		{
			BeginUpdate();
			updateDepth++;
		}
		public void EndBatchUpdate()
		{
			EndUpdate();
			updateDepth--;
			// Begin and End calls must pair, or painting stays off.
			if (updateDepth == 0) Invalidate();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			if (updateDepth == 0) base.OnPaint(e);
		}
	}
}
