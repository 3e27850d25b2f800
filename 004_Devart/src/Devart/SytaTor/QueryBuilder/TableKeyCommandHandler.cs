using System;
using Devart.Diagram;
using System.Windows.Forms;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Handler for the <see cref="KeyDownCommand"/> and <see cref="KeyPressCommand"/>.
	/// </summary>
	internal class TableKeyCommandHandler : CommandHandler
	{
		/// <summary>
		/// Initializes a new instance of the <b>TableKeyCommandHandler</b> class.
		/// </summary>
		/// <param name="controller">Controller to which the command handler will belong. The <see cref="CommandHandler.Controller"/> property will be set to this value.</param>
		/// <param name="controllerService">Controller service to which command handler's controller belongs. <see cref="CommandHandler.ControllerService"/> property will be set to this value.</param>
		public TableKeyCommandHandler(Controller controller, ControllerService controllerService)
			: base(controller, controllerService)
		{
		}


		/// <summary>
		/// These characters are left to other handlers and never start editing: '&lt;', '&gt;',
		/// ',', '.', '-' and '+' are navigation or collapse shortcuts, and Enter and space are
		/// command keys.
		/// </summary>
		private static char[] onlyControlCommands = { '<', '>', ',', '.', '-', '+', '\r', ' ' };

		#region Public Methods

		/// <summary>
		/// Tries to execute the <paramref name="command"/>.
		/// </summary>
		/// <param name="command">The <see cref="Command"/> to execute.</param>
		/// <returns>true if the <paramref name="command"/>was executed successfully,
		/// false otherwise, for example, if <paramref name="command"/> is of unsupported type.</returns>
		/// <remarks> <c>Execute</c> method of this handler performs additional verifications and executes a command
		/// only after they are completed successfully.</remarks>
		public override bool Execute(Command command)
		{
			KeyDownCommand keyDownCommand = command as KeyDownCommand;
			if (keyDownCommand != null)
			{
				// Key-down and key-press commands are always reported as executed, even when the
				// key itself is ignored.
				ExecuteNavigationKeys(keyDownCommand.EventArgs);
				return true;
			}
			KeyPressCommand keyPressCommand = command as KeyPressCommand;
			if (keyPressCommand != null)
			{
				ExecuteEditableKeys(keyPressCommand.EventArgs);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the registered command types.
		/// </summary>
		/// <returns><see cref="KeyDownCommand"/> and <see cref="KeyPressCommand"/> types.</returns>
		public override Type[] SupportedCommands()
		{
			return new Type[] { typeof(KeyDownCommand), typeof(KeyPressCommand) };
		}

		#endregion Public Methods

		private void ExecuteNavigationKeys(KeyEventArgs e)
		{
			// While the table is focused, only Alt+Left, Alt+Right, Enter and F2 get through;
			// every other key returns here untouched.
			if (Controller.IsFocused)
			{
				if (!(e.Alt && (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)) &&
					(e.KeyCode != Keys.Return && e.KeyCode != Keys.F2))
				{
					return;
				}
			}

			switch (e.KeyCode)
			{
				case Keys.Left:
					// collapse shape
					if (!(Controller.Model as ICollapsableModel).IsCollapsed)
					{
						ControllerService.InteractionService.ActionService.ExecuteAction<CollapseAction>(Controller);
						e.Handled = true;
					}
					break;
				case Keys.Right:
				case Keys.Down:
				case Keys.OemPeriod:
					// expand shape
					if (!(e.KeyCode == Keys.OemPeriod && !e.Shift) &&
						(Controller.Model as ICollapsableModel).IsCollapsed)
					{
						ControllerService.InteractionService.ActionService.ExecuteAction<ExpandAction>(Controller);
						// Only Right is marked handled, so Down and '>' still move on to normal
						// processing after the expand.
						if (e.KeyCode == Keys.Right)
						{
							e.Handled = true;
						}
					}
					break;
				case Keys.Up:
				case Keys.End:
					// On a collapsed table Up and End are swallowed, so they cannot move into
					// hidden rows.
					if ((Controller.Model as ICollapsableModel).IsCollapsed)
					{
						e.Handled = true;
					}
					break;
				case Keys.Tab:
					SelectionService selectionService = ControllerService.SelectionService;
					// Changing focus and passing the key on happen inside one update batch, so
					// selection listeners see a single change.
					selectionService.BeginUpdate();
					selectionService.FocusedController = Controller;
					// The Tab key is passed to the keyboard handler of the now-focused controller.
					ControllerHelper.GetKeyboardHandler(selectionService.FocusedController, ControllerService).OnKeyDown(e);
					e.Handled = true;
					selectionService.EndUpdate();
					break;
				case Keys.F2:
					ControllerService.InteractionService.ActionService.ExecuteAction<EditAction>(Controller);
					e.Handled = true;
					break;
			}
		}

		// Handles input of regular, editable, keys
		private void ExecuteEditableKeys(KeyPressEventArgs e)
		{
			// Keys already handled by an earlier handler never start an edit.
			if (!e.Handled)
			{
				char key = e.KeyChar;
				if (Array.IndexOf(onlyControlCommands, key) < 0)
				{
					// Control characters fail every test here and do nothing; any printable
					// character starts editing with that character as the initial text.
					if (char.IsLetterOrDigit(key) || char.IsNumber(key) || char.IsPunctuation(key) || char.IsSeparator(key) || char.IsSymbol(key))
					{
						ControllerService.InteractionService.ActionService.GetAction<EditAction>().Execute(Controller, key.ToString());
						e.Handled = true;
					}
				}
			}
		}
	}
}
