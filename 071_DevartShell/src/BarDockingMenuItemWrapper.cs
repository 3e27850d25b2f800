/*
 * Wraps a BarDockingMenuItem as a bar control with no command and type zero, placed at the given
 * position on its parent bar.
 */
using DevExpress.XtraBars;

namespace Devart.Shell
{
    /// <summary>
    /// MenuItem-based wrapper for dependent dock commands.
    /// </summary>
    class BarDockingMenuItemWrapper : BarControlBase
    {
        public BarDockingMenuItemWrapper(IInternalCommandBar parentBar, int position)
            : base(parentBar, 0, null, position)
        {
        }

        protected override void CreateBarItem()
        {
            this.barItem = new BarDockingMenuItem();
        }
    }
}
