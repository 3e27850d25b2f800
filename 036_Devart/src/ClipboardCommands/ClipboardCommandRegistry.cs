/*
 * Registers the Cut, Copy, Paste and SelectAll commands in the "Standard" group, and binds Cut,
 * Copy and Paste on a command target to one shared status handler and one shared execute handler.
 * Both handlers find the current clipboard user the same way. They take the active text editor if
 * it has focus. Otherwise they take the active document window's view control or the active tool
 * window's hosted control, cast to IClipboardUser. Status enables a command from CanCut, CanCopy
 * or CanPaste. Execute calls the matching method.
 */
namespace ClipboardCommands
{
	using System;
	using Devart.Shell;
	internal static class ClipboardCommandRegistry
	{
		public static void RegisterCommands()
		{
			// The group is registered first so that the four AddCommand calls below can join
			// "Standard".
			ServiceManager.Commands.RegisterCommandGroup("Standard", typeof(ShellBase).GUID);
			ICommandService commands = ServiceManager.Commands;
			ICommandBarService commandBars = ServiceManager.CommandBars;
			commands.AddCommand("Cut", "Standard", "Edit", ShellSR.CutCmdText, ShellSR.CutCmdTooltip, 6, CommandBehaviour.CanBeToolButton);
			commands.AddCommand("Copy", "Standard", "Edit", ShellSR.CopyCmdText, ShellSR.CopyCmdTooltip, 7, CommandBehaviour.CanBeToolButton);
			commands.AddCommand("Paste", "Standard", "Edit", ShellSR.PasteCmdText, ShellSR.PasteCmdTooltip, 8, CommandBehaviour.CanBeToolButton);
			// SelectAll also gets CanBeShortcut, but RegisterCommandHandlers gives it no handler.
			commands.AddCommand("SelectAll", "Standard", "Edit", ShellSR.SelectAllCmdText, ShellSR.SelectAllCmdTooltip, -1, CommandBehaviour.CanBeToolButton | CommandBehaviour.CanBeShortcut);
		}
		internal static void RegisterCommandHandlers(ICommandTarget target)
		{
			target.RegisterCommandHandlers("Cut", "Standard", ExecuteClipboardCommand, QueryClipboardCommandStatus);
			target.RegisterCommandHandlers("Copy", "Standard", ExecuteClipboardCommand, QueryClipboardCommandStatus);
			target.RegisterCommandHandlers("Paste", "Standard", ExecuteClipboardCommand, QueryClipboardCommandStatus);
		}
		static void QueryClipboardCommandStatus(ICommand command, ref CommandStatus status, object parameter)
		{
			Boolean editorFocused = false;
			IClipboardUser clipboardUser = null;
			ITextEditor editor = null;
			// The text-editor service is read here only when it is already loaded.
			if (ServiceManager.IsServiceLoaded(typeof(ITextEditorService)))
			{
				editor = ServiceManager.TextEditors.ActiveEditor;
			}
			// The editor counts only when the editor control itself has focus, not one of its
			// children.
			if (editor != null && ((System.Windows.Forms.Control)editor).Focused)
			{
				clipboardUser = (IClipboardUser)editor;
				editorFocused = true;
			}
			else
			{
				IWindow activeWindow = ServiceManager.Windows.ActiveWindow;
				if (activeWindow is IDocumentWindow && ((IDocumentWindow)activeWindow).ActiveView != null)
				{
					clipboardUser = ((IDocumentWindow)activeWindow).ActiveView.Control as IClipboardUser;
				}
				else if (activeWindow is IToolWindow)
				{
					clipboardUser = ((IToolWindow)activeWindow).HostedControl as IClipboardUser;
				}
			}
			Boolean enabled = false;
			// An ITextEditor found through the window path counts as focused, so it skips the
			// ContainsFocus test below.
			editorFocused = editorFocused || clipboardUser is ITextEditor;
			// ContainsFocus also accepts focus held by a child control of the clipboard user.
			if (clipboardUser != null && (editorFocused || (clipboardUser as System.Windows.Forms.Control).ContainsFocus))
			{
				String commandName = command.Name;
				if (commandName == "Paste")
				{
					enabled = clipboardUser.CanPaste;
				}
				else if (commandName == "Copy")
				{
					enabled = clipboardUser.CanCopy;
				}
				else if (commandName == "Cut")
				{
					enabled = clipboardUser.CanCut;
				}
				// The command stays visible when it is disabled, so it shows greyed out instead of
				// disappearing.
				command.Visible = true;
				command.Enabled = enabled;
				status = CommandStatus.Supported;
			}
			else
			{
				// With no clipboard user, or with focus elsewhere, the command is reported as not
				// handled here.
				status = CommandStatus.Unsupported;
			}
		}
		static void ExecuteClipboardCommand(ICommand command, ref CommandStatus status, object parameter)
		{
			IClipboardUser clipboardUser = null;
			ITextEditor editor = ServiceManager.TextEditors.ActiveEditor;
			if (editor != null && ((System.Windows.Forms.Control)editor).Focused)
			{
				clipboardUser = (IClipboardUser)editor;
			}
			else
			{
				IWindow activeWindow = ServiceManager.Windows.ActiveWindow;
				if (activeWindow is IDocumentWindow && ((IDocumentWindow)activeWindow).ActiveView != null)
				{
					clipboardUser = ((IDocumentWindow)activeWindow).ActiveView.Control as IClipboardUser;
				}
				else if (activeWindow is IToolWindow)
				{
					clipboardUser = ((IToolWindow)activeWindow).HostedControl as IClipboardUser;
				}
			}
			String commandName = command.Name;
			// The status defaults to Supported, so a command name that none of the branches match
			// still reports Supported with no action taken.
			status = CommandStatus.Supported;

			if (clipboardUser != null)
			{
				if (commandName == "Paste")
				{
					clipboardUser.Paste();
					return;
				}
				else if (commandName == "Copy")
				{
					clipboardUser.Copy();
					return;
				}
				else if (commandName == "Cut")
				{
					clipboardUser.Cut();
					return;
				}
			}
			else
			{
				// Unsupported is reported only when no clipboard user was found.
				status = CommandStatus.Unsupported;
			}
		}
	}
}
