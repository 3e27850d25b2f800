/*
 * Reports a preferred size that fits the button text with some padding, never smaller than the
 * button's current size in either dimension.
 */
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia {
    internal class CustomSimpleButton : DevExpress.XtraEditors.SimpleButton {        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Size GetPreferredSize(Size proposedSize) {
            Size textSize = TextRenderer.MeasureText(Text, Font);
            // Padding is added to the measured text size before it is compared with the current
            // size.
            textSize.Width += 8;
            textSize.Height += 9;

            // Each dimension is raised separately to the current size, so the button never shrinks
            // below its present width or height.
            if (Size.Width > textSize.Width){
              textSize.Width = Size.Width;
            }
            if (Size.Height > textSize.Height) {
              textSize.Height = Size.Height;
            }

            return textSize;
        }
    }
}
