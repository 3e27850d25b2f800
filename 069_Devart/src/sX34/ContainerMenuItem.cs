/*
 * Adds a BarDockingMenuItem to the bar manager of the given command bar's sub-menu. Before each
 * popup of that sub-menu, it reloads MaxDocuments from the "Shell" option group's
 * "WindowMenuItemsCount" value.
 */
using System;
using DevExpress.XtraBars;
using Devart.Shell;

namespace sX34
{
	class ContainerMenuItem: WLs4
	{
		public ContainerMenuItem( lLhW commandBar, int index): base( commandBar, CommandBarControlType.Button, null, index )
		{
			BarSubItem barItem = ( commandBar.NativeItem as hLsG ).BarItem as BarSubItem;
			// The manager's Items.Add result becomes the item's Id.
			this.BarItem.Id = barItem.Manager.Items.Add( this.BarItem );
			(barItem as BarCustomContainerItem).BeforePopup += OnBeforePopup;
		}

		protected override void CreateBarItem()
		{
			this.BarItem = new BarDockingMenuItem();
			this.BarItem.ShowInCustomizationForm = false;
		}

		private void OnBeforePopup(object sender, EventArgs e)
		{
			IOptionGroup options = ServiceManager.Options.GetOptionGroup("Shell");
            // If the option group is missing, MaxDocuments keeps its previous value.
            if (options != null)
            {
                (this.BarItem as BarDockingMenuItem).MaxDocuments = options.GetValue<int>("WindowMenuItemsCount");
            }
		}
    }
}
