/*
 * Measures a label's text for CustomLabelControl's auto-size. When HTML strings are allowed, it
 * uses the DevExpress text size limited by MaximumSize.Width. Otherwise TextRenderer measures
 * plain text against MaximumSize, wrapping words only in vertical auto-size mode.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace LabelViewInfo
{
    internal class LabelSizeViewInfo : DevExpress.XtraEditors.ViewInfo.LabelControlViewInfo
    {
        public LabelSizeViewInfo(DevExpress.XtraEditors.BaseStyleControl owner)
            : base(owner) { }

        public Size MeasureContentSize()
        {
            if (AllowHtmlString)
                return CalcContentSizeByTextSize(
                    CalcTextSize(OwnerControl.Text, true, OwnerControl.AutoSizeMode, OwnerControl.MaximumSize.Width));
            return TextRenderer.MeasureText(
                OwnerControl.Text,
                OwnerControl.Font,
                OwnerControl.MaximumSize,
                OwnerControl.AutoSizeMode == DevExpress.XtraEditors.LabelAutoSizeMode.Vertical
                    ? TextFormatFlags.WordBreak
                    : TextFormatFlags.Default);
        }
    }
}
