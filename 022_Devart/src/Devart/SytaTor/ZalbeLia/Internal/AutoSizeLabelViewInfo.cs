/*
 * Works out the size a label needs for its current text, within its MaximumSize and according to
 * its auto-size mode. HTML-enabled labels and plain labels are measured along separate paths.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.SytaTor.ZalbeLia.Internal
{
	internal class AutoSizeLabelViewInfo : LabelControlViewInfo
	{
		public AutoSizeLabelViewInfo(BaseStyleControl ownerEdit) : base(ownerEdit)
		{
		}

		public Size CalcAutoSize()
		{
			bool allowHtmlString = base.AllowHtmlString;
			Size result;
			if (allowHtmlString)
			{
				// HTML text is measured by the DevExpress view info against the maximum width, and
				// that text size is then turned into a content size.
				result = base.CalcContentSizeByTextSize(base.CalcTextSize(base.OwnerControl.Text, true, base.OwnerControl.AutoSizeMode, base.OwnerControl.MaximumSize.Width));
			}
			else
			{
				// Plain text goes through TextRenderer. Only Vertical auto-size wraps words within
				// MaximumSize; other modes measure the text unwrapped.
				result = TextRenderer.MeasureText(base.OwnerControl.Text, base.OwnerControl.Font, base.OwnerControl.MaximumSize, (base.OwnerControl.AutoSizeMode == LabelAutoSizeMode.Vertical) ? TextFormatFlags.WordBreak : TextFormatFlags.Default);
			}
			return result;
		}
	}
}
