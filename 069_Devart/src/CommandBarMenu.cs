/*
 * Backs a command-bar menu with a DevExpress BarSubItem registered in the host's bar manager; the
 * owner bar given by SetOwnerBar decides whether the menu may open and supplies a default caption.
 */
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;

internal partial class CommandBarMenu : CommandBarControlBase
{
	public CommandBarMenu(CommandBarHost manager, CommandBarControlType controlType, ICommand command, int width) : base(manager, controlType, command, width)
	{
	}

	public override void SetVisibility(bool resetFillFlag)
	{
		base.SetVisibility(resetFillFlag);
		// On reset, xk is named Group.Name from the command and its description is copied from its
		// hint.
		if (resetFillFlag && this.xk != null)
		{
			if (this.xf != null)
			{
				this.xk.Name = this.xf.Group + "." + this.xf.Name;
			}
			this.xk.Description = this.xk.Hint;
		}
		if (this.ya != null)
		{
			// Without a command, the menu is enabled only when the owner bar has controls; a
			// caption from the owner bar is used only when none is set.
			if (this.xf == null)
			{
				this.set_Enabled(this.ya.Controls.Count > 0);
			}
			if (string.IsNullOrEmpty(this.get_Caption()))
			{
				this.set_Caption(this.ya.DisplayName);
			}
		}
	}

	internal void SetOwnerBar(ICommandBar ownerBar)
	{
		this.ya = ownerBar;
	}

	protected override void CreateItem()
	{
		BarSubItem barItem = new BarSubItem(this.xd.a(), "");
		barItem.Id = this.xd.a().GetNewItemId();
		barItem.Tag = this;
		barItem.CanOpenMenuEvent += new CanOpenMenuEventHandler(this.OnCanOpenMenu);
		barItem.ItemClick += new ItemClickEventHandler(this.OnItemClick);
		this.xd.a().Items.Add(barItem);
		base.a(barItem);
	}

	protected virtual void OnCanOpenMenu(BarCustomContainerItem item, ref bool canOpen)
	{
		canOpen = (this.xk.Enabled && this.ya != null && this.ya.Controls.Count > 0);
	}

	protected virtual void OnItemClick(object obj, ItemClickEventArgs e)
	{
		// xl stops a click raised while xd.a is still running from re-entering; the finally block
		// clears it even if the call throws.
		if (this.xl)
		{
			return;
		}
		this.xl = true;
		try
		{
			this.xd.a((ICommandBarOwner)this);
		}
		finally
		{
			this.xl = false;
		}
	}
}
