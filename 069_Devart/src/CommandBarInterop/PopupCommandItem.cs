/*
 * Popup variant whose opening depends only on the bar item being enabled, so it still opens with
 * no submenu attached or an empty one.
 */
using Devart.Shell;
using Devart.Shell.Studio.Services.CommandBars;
using System.ComponentModel;

namespace CommandBarInterop;

internal sealed class PopupCommandItem : PopupCommandControl
{
	public PopupCommandItem(ICommandBar commandBar, CommandBarControlType controlType, ICommand command, int index)
		: base(commandBar, controlType, command, index)
	{
	}

	protected override void OnMenuShowing(object sender, CancelEventArgs e)
	{
		e.Cancel = !brShULkV7Pt().Enabled;
	}
}
