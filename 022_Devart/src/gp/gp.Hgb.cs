/*
 * Measures the size a label needs for its text. HTML-enabled labels are measured by the DevExpress
 * view info. Plain text is measured with TextRenderer within the control's MaximumSize, and words
 * wrap only in vertical auto-size mode.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;

namespace gp;

internal class AutoSizeLabelControlViewInfo : LabelControlViewInfo
{
	public AutoSizeLabelControlViewInfo(BaseStyleControl owner) : base(owner)
	{
	}

	public Size CalcBestSize()
	{
		if (base.AllowHtmlString)
		{
			return CalcContentSizeByTextSize(CalcTextSize(base.OwnerControl.Text, true, base.OwnerControl.AutoSizeMode, base.OwnerControl.MaximumSize.Width));
		}
		return TextRenderer.MeasureText(base.OwnerControl.Text, base.OwnerControl.Font, base.OwnerControl.MaximumSize, (base.OwnerControl.AutoSizeMode == LabelAutoSizeMode.Vertical) ? TextFormatFlags.WordBreak : TextFormatFlags.Default);
	}
}
