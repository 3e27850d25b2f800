/*
 * Sizes the DevExpress button to its text plus 8 pixels of width and 9 of height, never below its
 * current size. For example, 50x13 text on a 60x20 button gives 60x22.
 */
using System.Windows.Forms;
using System.Drawing;

using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.ZalbeLia
{
    internal class CustomSimpleButton : DevExpress.XtraEditors.SimpleButton
	{
		public override Size GetPreferredSize(Size proposedSize)
		{
			Size ret = TextRenderer.MeasureText(this.Text, this.Font);
			ret.Width += 8;
			ret.Height += 9;
			if (this.Size.Width > ret.Width)
				ret.Width = this.Size.Width;
			if (this.Size.Height > ret.Height)
				ret.Height = this.Size.Height;
			return ret;
		}
	}
}
