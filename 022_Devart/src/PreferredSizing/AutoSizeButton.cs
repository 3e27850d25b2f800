/*
 * A DevExpress SimpleButton whose preferred size fits its text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PreferredSizing
{
    internal class AutoSizeButton : DevExpress.XtraEditors.SimpleButton
    {
        /// <summary>
        /// Measures Text, adds 8 and 9, and never shrinks below the current Size; proposedSize is
        /// ignored. Text 50x13 gives 58x22, and a current Size of 75x23 gives 75x23.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            var preferredSize = TextRenderer.MeasureText(this.Text, this.Font);
            preferredSize.Width += 8;
            preferredSize.Height += 9;

            if (Size.Width > preferredSize.Width) preferredSize.Width = Size.Width;
            if (Size.Height > preferredSize.Height) preferredSize.Height = Size.Height;
            return preferredSize;
        }
    }
}
