/*
 * Label view info that computes the size the owner label's text needs within the control's maximum
 * size.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.Utils.Drawing;
using DevExpress.Utils;

namespace FoDi
{
    internal class MeasuringLabelViewInfo : LabelControlViewInfo
    {
        public MeasuringLabelViewInfo(BaseStyleControl ownerControl) : base(ownerControl)
        {
        }

        public Size CalcPreferredSize()
        {
            // HTML text is measured through the DevExpress view info and grown to content size;
            // plain text goes to TextRenderer, wrapping words only when the label auto-sizes
            // vertically.
            if (this.AllowHtmlString)
            {
                Size textSize = this.CalcTextSize(this.OwnerControl.Text, true, this.OwnerControl.AutoSizeMode, this.OwnerControl.MaximumSize.Width);
                return this.CalcContentSizeByTextSize(textSize);
            }
            return TextRenderer.MeasureText(this.OwnerControl.Text, this.OwnerControl.Font, this.OwnerControl.MaximumSize, (this.OwnerControl.AutoSizeMode == LabelAutoSizeMode.Vertical) ? TextFormatFlags.WordBreak : TextFormatFlags.Default);
        }
    }
}
