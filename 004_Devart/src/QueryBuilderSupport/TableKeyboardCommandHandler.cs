using Devart.Diagram;
using System;
using System.Windows.Forms;

namespace QueryBuilderSupport
{
	internal class TableKeyboardCommandHandler : CommandHandler
	{
		/// <summary>
		/// These keys have their own meanings in the diagram and must not start inline editing when
		/// typed.
		/// </summary>
		private static char[] ExcludedChars = new char[8]
	{
		'<',
		'>',
		',',
		'.',
		'-',
		'+',
		'\r',
		' '
	};

		public TableKeyboardCommandHandler(Controller controller, ControllerService controllerService)
			: base(controller, controllerService)
		{
		}

		/// <summary>
		/// Both key commands are always reported as handled, even when the handler takes no action.
		/// </summary>
		public override bool Execute(Command command)
		{
			KeyDownCommand keyDownCommand = command as KeyDownCommand;
			if (keyDownCommand != null)
			{
				OnKeyDown(keyDownCommand.EventArgs);
				return true;
			}
			KeyPressCommand keyPressCommand = command as KeyPressCommand;
			if (keyPressCommand != null)
			{
				OnKeyPress(keyPressCommand.EventArgs);
				return true;
			}
			return false;
		}

		public override Type[] SupportedCommands()
		{
			return new Type[2]
			{
				typeof(KeyDownCommand),
				typeof(KeyPressCommand)
			};
		}

		private void OnKeyDown(KeyEventArgs args)
		{
			// While the node has focus, only Alt+Left/Right, Enter and F2 are processed; every
			// other key is left to other handlers.
			if (base.Controller.IsFocused && !(args.Alt && (args.KeyCode == Keys.Left || args.KeyCode == Keys.Right)) && args.KeyCode != Keys.Return && args.KeyCode != Keys.F2)
			{
				return;
			}
			switch (args.KeyCode)
			{
			case Keys.Right:
			case Keys.Down:
			case Keys.OemPeriod:
				// Period expands only with Shift held; Right and Down always expand a collapsed
				// node. Only Right marks the key as handled.
				if ((args.KeyCode != Keys.OemPeriod || args.Shift) && ((ICollapsableModel)base.Controller.Model).IsCollapsed)
				{
					base.ControllerService.InteractionService.ActionService.ExecuteAction<ExpandAction>(base.Controller);
					if (args.KeyCode == Keys.Right)
					{
						args.Handled = true;
					}
				}
				break;
			case Keys.Up:
			case Keys.End:
				// A collapsed node has no rows to move through, so Up and End are swallowed.
				if (((ICollapsableModel)base.Controller.Model).IsCollapsed)
				{
					args.Handled = true;
				}
				break;
			case Keys.Left:
				if (!((ICollapsableModel)base.Controller.Model).IsCollapsed)
				{
					base.ControllerService.InteractionService.ActionService.ExecuteAction<CollapseAction>(base.Controller);
					args.Handled = true;
				}
				break;
			case Keys.Tab:
			{
				SelectionService selectionService = base.ControllerService.SelectionService;
				// Focus is set and the key is forwarded inside one selection update, so the change
				// is applied as a single step.
				selectionService.BeginUpdate();
				selectionService.FocusedController = base.Controller;
				ControllerHelper.GetKeyboardHandler(selectionService.FocusedController, base.ControllerService).OnKeyDown(args);
				args.Handled = true;
				selectionService.EndUpdate();
				break;
			}
			case Keys.F2:
				base.ControllerService.InteractionService.ActionService.ExecuteAction<EditAction>(base.Controller);
				args.Handled = true;
				break;
			}
		}

		private void OnKeyPress(KeyPressEventArgs args)
		{
			// The first typed printable character starts editing and is passed in as its initial
			// text.
			if (!args.Handled && Array.IndexOf(ExcludedChars, args.KeyChar) < 0)
			{
				char keyChar = args.KeyChar;
				if (char.IsLetterOrDigit(keyChar) || char.IsNumber(keyChar) || char.IsPunctuation(keyChar) || char.IsSeparator(keyChar) || char.IsSymbol(keyChar))
				{
					base.ControllerService.InteractionService.ActionService.GetAction<EditAction>().Execute(base.Controller, keyChar.ToString());
					args.Handled = true;
				}
			}
		}
	}
}
