/*
 * Adds a DevExpress docking-menu item to a command bar; it has no command, and CreateBarItem only
 * assigns the native item.
 */
using DevExpress.XtraBars;
using Devart.Shell;

namespace Devart.Shell.Vs
{
    internal class CommandBarDockingMenu : CommandBarItemBase
    {
        public CommandBarDockingMenu(CommandBarContainer barHolder, int id) :
            base(barHolder, CommandBarControlType.None, null, id)
        { }
 
        protected override void CreateBarItem()
        { 
            barItem = new DevExpress.XtraBars.BarDockingMenuItem();
        }
    }
}
