/*
 * Measures a label's preferred size. HTML text goes through the view info's own text and content
 * size calculation capped at the maximum width. Plain text uses TextRenderer, which wraps words
 * only when auto-size mode is None.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using System.Drawing;
using System.Windows.Forms;
namespace Devart.SytaTor.ZalbeLia.UI.Snippets
{
	internal class MeasurableLabelControlViewInfo : DevExpress.XtraEditors.ViewInfo.LabelControlViewInfo
	{
		public MeasurableLabelControlViewInfo(BaseStyleControl ownerControl)
			: base(ownerControl)
		{
		}

		public Size GetMeasureSize()
		{
			if (base.AllowHtmlString)
			{
				return CalcContentSizeByTextSize(CalcTextSize(base.OwnerControl.Text, allowHtmlString: true, base.OwnerControl.AutoSizeMode, base.OwnerControl.MaximumSize.Width));
			}
			// The control's MaximumSize is passed as the proposed size for measuring.
			return TextRenderer.MeasureText(base.OwnerControl.Text, base.OwnerControl.Font, base.OwnerControl.MaximumSize, (base.OwnerControl.AutoSizeMode == LabelAutoSizeMode.None) ? TextFormatFlags.WordBreak : TextFormatFlags.Default);
		}
	}
}
