/*
 * Makes a DevExpress SimpleButton report a preferred size equal to its text's measured size plus
 * fixed padding, but no smaller in either dimension than the button's current size.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Runtime.CompilerServices;

namespace AutoSizeButtons
{
  internal class AutoSizeButton : SimpleButton
  {

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override Size GetPreferredSize(Size size)
    {
      Size size2 = TextRenderer.MeasureText(this.Text, this.Font);

      // Fixed padding around the text: for example, text measuring 50x13 becomes 58x22, and a
      // current size of 75x23 then wins in both dimensions.
      size2.Width += 8;
      size2.Height += 9;

      if (this.Size.Width > size2.Width)
      {
        size2.Width = this.Size.Width;
      }

      if (this.Size.Height > size2.Height)
      {
        size2.Height = this.Size.Height;
      }

      return size2;
    }

  }
}
