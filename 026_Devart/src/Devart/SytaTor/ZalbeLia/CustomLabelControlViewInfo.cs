/*
 * Extends the DevExpress label view info with GetTargetSize, which measures the owner label's
 * text. Labels that allow HTML go through the DevExpress text and content size calculation, and
 * all other labels go through the WinForms TextRenderer.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  ///   Measures the size needed to show the text of a LabelControl.
  /// </summary>
  internal class CustomLabelControlViewInfo : LabelControlViewInfo
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public CustomLabelControlViewInfo(BaseStyleControl label)
      : base(label)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Size GetTargetSize()
    {
      if (this.AllowHtmlString)
      {
        SizeF renderingSize = this.CalcTextSize(this.OwnerControl.Text, true, this.OwnerControl.AutoSizeMode, this.OwnerControl.MaximumSize.Width);
        return this.CalcContentSizeByTextSize(renderingSize);
      }

      // The control's MaximumSize is passed as the proposed size. Words wrap only in Vertical
      // auto-size mode; in any other mode the text is measured without word breaks.
      return TextRenderer.MeasureText(this.OwnerControl.Text, this.OwnerControl.Font, this.OwnerControl.MaximumSize, this.OwnerControl.AutoSizeMode == LabelAutoSizeMode.Vertical ? TextFormatFlags.WordBreak : TextFormatFlags.Default);
    }
  }
}
