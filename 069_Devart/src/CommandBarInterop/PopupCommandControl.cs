/*
 * Manages a popup entry in a command bar. CreateBarItem builds a PopupBarItem, registers it with
 * the bar manager and wires its showing and click handlers. SetMenu attaches the submenu that
 * UpdateItemState reads to set the enabled state, the visibility and a fallback caption, and that
 * OnMenuShowing checks to cancel opening.
 */
using System.ComponentModel;
using DevExpress.XtraBars;
using Devart.Shell;
using Devart.Shell.Studio.Services.CommandBars;

namespace CommandBarInterop;

internal class PopupCommandControl : CommandControl
{
	private IMainMenu menu;

	public PopupCommandControl(ICommandBar commandBar, CommandBarControlType controlType, ICommand command, int index)
		: base(commandBar, controlType, command, index)
	{
	}

	public override void UpdateItemState(bool updateItem)
	{
		base.UpdateItemState(updateItem);
		// For example, group "Edit" and name "Copy" give the name "Edit.Copy".
		if (updateItem && brShULkV7Pt() != null)
		{
			if (Command != null)
			{
				brShULkV7Pt().Name = Command.Group + "." + Command.Name;
			}
			brShULkV7Pt().Description = brShULkV7Pt().Hint;
		}
		if (menu == null)
		{
			return;
		}
		// The loop stops at the first child that has no command or whose refreshed command is
		// visible, so later children are not refreshed; an empty submenu leaves Visible false.
		if (Command == null)
		{
			Enabled = menu.Controls.Count > 0;
			bool flag = false;
			foreach (CommandControl control in menu.Controls)
			{
				if (control.Command != null)
				{
					((ICommandTarget)ServiceManager.Commands).UpdateCommand(control.Command, null);
					if (control.Command.Visible)
					{
						flag = true;
					}
				}
				else
				{
					flag = true;
				}
				if (flag)
				{
					break;
				}
			}
			Visible = flag;
		}
		if (string.IsNullOrEmpty(Caption))
		{
			Caption = menu.DisplayName;
		}
	}

	internal void SetMenu(ICommandBar commandBar)
	{
		// Throws InvalidCastException if commandBar does not implement IMainMenu.
		menu = (IMainMenu)commandBar;
	}

	protected override void CreateBarItem()
	{
		PopupBarItem barSubItemControl = new PopupBarItem(qRyhUFrymWx().BarManager, string.Empty)
		{
			Id = qRyhUFrymWx().BarManager.GetNewItemId(),
			Tag = this
		};
		barSubItemControl.a9ThqiOuBjg(OnMenuShowing);
		barSubItemControl.ItemClick += OnItemClick;
		qRyhUFrymWx().BarManager.Items.Add(barSubItemControl);
		bj8hXX7Gpqu(barSubItemControl);
	}

	protected virtual void OnMenuShowing(object sender, CancelEventArgs e)
	{
		e.Cancel = !brShULkV7Pt().Enabled || menu == null || menu.Controls.Count == 0;
	}

	protected virtual void OnItemClick(object sender, ItemClickEventArgs e)
	{
		// The flag blocks re-entry while BVghUzgovUB runs, and finally clears it even if that call
		// throws.
		if (!E7DhX4y9d7w)
		{
			E7DhX4y9d7w = true;
			try
			{
				qRyhUFrymWx().BVghUzgovUB(this);
			}
			finally
			{
				E7DhX4y9d7w = false;
			}
		}
	}
}
