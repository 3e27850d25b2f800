/*
 * A DevExpress button whose preferred size fits its text with fixed padding but never falls below
 * its current size.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.SytaTor.ZalbeLia.Controls
{
    class AutoSizeButton : SimpleButton
    {
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size preferredSize = TextRenderer.MeasureText(Text, Font);
            preferredSize.Width += 8;
            preferredSize.Height += 9;
            // Example: text measuring 60x13 gives 68x22; a button already at 75x23 keeps 75x23.
            if (Size.Width > preferredSize.Width)
            {
                preferredSize.Width = Size.Width;
            }
            if (Size.Height > preferredSize.Height)
            {
                preferredSize.Height = Size.Height;
            }
            return preferredSize;
        }
    }
}
