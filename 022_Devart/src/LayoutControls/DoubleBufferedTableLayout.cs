/*
 * A TableLayoutPanel that turns on double buffering at construction, so it paints off-screen
 * before showing the result.
 */
using System.Windows.Forms;
namespace LayoutControls
{
    internal class DoubleBufferedTableLayout : TableLayoutPanel
    {
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public DoubleBufferedTableLayout()
        {
            this.DoubleBuffered = true;
        }
    }
}
