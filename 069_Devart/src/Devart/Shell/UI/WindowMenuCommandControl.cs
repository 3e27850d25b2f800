/*
 * Adds a docking-window list to a parent submenu. The owner must be a BarMenuCommandControl whose
 * item is a BarSubItem. The constructor creates the item through PostInit and registers it with
 * that submenu's manager. Before each popup, it caps the listed documents using the
 * "WindowMenuItemsCount" Shell option.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace Devart.Shell.UI
{
	internal class WindowMenuCommandControl : AbstractBarCommandControl
	{
		public WindowMenuCommandControl(IMenuBarManager manager, int position)
			: base(manager, CommandTypes.Button, null, position)
		{
			var owner = (manager.Owner as BarMenuCommandControl).BarItem as DevExpress.XtraBars.BarSubItem;
			BarItem.Id = owner.Manager.Items.Add(BarItem);
			owner.BeforePopup += new System.EventHandler(owner_BeforePopup);
		}

		protected override void PostInit()
		{
			this.BarItem = new BarDockingMenuItem();
			((BarDockingMenuItem)this.BarItem).ShowInCustomizationForm = false;
		}

		private void owner_BeforePopup(object sender, EventArgs e)
		{
			IOptionGroup shellOptions = ServiceManager.Options.GetOptionGroup("Shell");
			if (shellOptions != null)
			{
				((BarDockingMenuItem)this.BarItem).MaxDocuments = shellOptions.GetValue<int>("WindowMenuItemsCount");
			}
		}
	}
}
