/*
 * A CheckedListBox whose drawing pauses across nested SuspendRedraw/ResumeRedraw pairs; each
 * suspend needs a matching resume, and the last resume repaints.
 */
using System.Windows.Forms;

namespace VelneNo.Design.Dialogs
{
	internal class SuspendableCheckedListBox : CheckedListBox
	{
		private int suspendCount;

		public SuspendableCheckedListBox()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}

		public void SuspendRedraw()
		{
			BeginUpdate();
			suspendCount++;
		}
		public void ResumeRedraw()
		{
			EndUpdate();
			suspendCount--;
			// Only the outermost resume repaints: after two suspends, the first resume leaves the
			// count at 1 and the second invalidates.
			if (suspendCount == 0) Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (suspendCount == 0) base.OnPaint(e);
		}
	}
}
