/*
 * A table layout panel that paints through an off-screen buffer, reducing flicker.
 */
namespace Controls
{
    using System.Windows.Forms;
    
    internal class DoubleBufferedTableLayoutPanel: TableLayoutPanel
    {
        public DoubleBufferedTableLayoutPanel()
        {
            this.DoubleBuffered = true;
        }
    }
}
