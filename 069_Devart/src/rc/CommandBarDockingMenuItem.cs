/*
 * A control with no command at a given position whose item is a DevExpress BarDockingMenuItem,
 * created on first GetItem.
 */
namespace rc
{
    using Devart.Shell;
    using DevExpress.XtraBars;

    internal class CommandBarDockingMenuItem : CommandBarControl
    {
        public CommandBarDockingMenuItem(nH parent, int position) : base(parent, ControlTypes.DefaultType, null, position)
        {
        }

        protected override void CreateItem()
        {
            this.SetItem(new BarDockingMenuItem());
        }
    }
}
