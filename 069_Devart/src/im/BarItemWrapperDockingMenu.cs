/*
 * Wrapper whose lazily created item is a BarDockingMenuItem, built with no command and the Unknown
 * control type.
 */
using DevExpress.XtraBars;

namespace im
{
    internal class BarItemWrapperDockingMenu : BarItemWrapperAbstract
    {
        public BarItemWrapperDockingMenu(m2 owner, int position)
            : base(owner, FactoryCommandBarControlType.Unknown, null, position)
        {
        }

        protected override void CreateBarItem()
        {
            BarItem = new BarDockingMenuItem();
        }
    }
}
