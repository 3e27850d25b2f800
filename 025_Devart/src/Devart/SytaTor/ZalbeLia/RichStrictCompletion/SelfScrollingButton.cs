/*
 * Sizes a button to its text with fixed padding, never reporting less than the current size.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.ZalbeLia.RichStrictCompletion
{
	internal class SelfScrollingButton : SimpleButton
	{
		public override Size GetPreferredSize(Size proposedSize)
		{
			Size preferredSize = TextRenderer.MeasureText(base.Text, base.Font);
			// Example: text measuring 60 by 13 gives 68 by 22, and a button already 80 by 20
			// reports 80 by 22.
			preferredSize.Width += 8;
			preferredSize.Height += 9;
			if (base.Size.Width > preferredSize.Width)
			{
				preferredSize.Width = base.Size.Width;
			}
			if (base.Size.Height > preferredSize.Height)
			{
				preferredSize.Height = base.Size.Height;
			}
			return preferredSize;
		}
	}
}
