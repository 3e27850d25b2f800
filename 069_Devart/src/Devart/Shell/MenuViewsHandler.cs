/*
 * Keeps the CRViewMenu menu in step with the active window. On each activation it removes the
 * entries and commands added earlier. For a document window with two or more views, it then adds
 * one command and one button per view that is not always hidden. menuViewsToCmds maps each command
 * back to its view: executing the command opens that view in the active window, and updating it
 * checks the entry when that view is active. Nothing is subscribed when the menu cannot be found.
 */
using System.Collections;
using System.Collections.Generic;
using static Devart.Shell.Command;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Devart.Shell.Document;
using Devart.Shell.Menus;
using Devart.Shell.UIElements;

namespace Devart.Shell {
	internal class MenuViewsHandler {
		ICommandBar menu;
		List<ICommandBarControl> viewMenuControls = new List<ICommandBarControl>();
		/// <summary>
		/// Maps each generated ICommand to its IDocumentView. It is filled and cleared together
		/// with viewMenuControls.
		/// </summary>
		Hashtable menuViewsToCmds = new Hashtable();

		CommandTargetHelper commandTarget;

		public MenuViewsHandler(CommandTargetHelper commandTarget) {
			if (ServiceManager.CommandBars != null) {
				menu = ((CommandBarService)ServiceManager.CommandBars)["CRViewMenu"];
			}

			if (menu != null) {
				this.commandTarget = commandTarget;
				ServiceManager.Windows.WindowActivated += new WindowEventHandler(Windows_WindowActivated);
			}
		}

		void Windows_WindowActivated(IWindow window) {
			// Clearing runs for every activation, so activating a window that is not a document
			// window leaves no view entries in the menu.
			ClearDocumentViewMenus();

			IDocumentWindow documentWindow = window as IDocumentWindow;
			if (documentWindow != null)
				CreateDocumentViewMenus(documentWindow);
		}

		void CreateDocumentViewMenus(IDocumentWindow documentWindow) {
			if (documentWindow.Views.Count > 1) {
				// only add document views to the menu if there are two or more views
				// this prevents a single view window from showing a giant empty menu
				ICommandService cmdService = ServiceManager.Commands;
				// positions in menu
				int position = 0;

				foreach (IDocumentView view in documentWindow.Views) {
					// Views flagged AlwaysHidden get no entry and do not advance position, so the
					// remaining entries stay contiguous from 0.
					if (((view as Devart.Shell.Common.Document.DocumentView) != null) && ((view as Devart.Shell.Common.Document.DocumentView).AlwaysHidden))
						continue;
					ICommand cmd = cmdService.AddCommand("MenuViewActivateDocumentView" + view.Name, "Standard", null, view.Caption, view.Caption, view.ImageId, CommandBehaviour.CheckForToggle);
					menuViewsToCmds.Add(cmd, view);
					ICommandBarControl viewMenuControl = menu.AddControl(cmd, CommandBarControlType.Button, position);
					viewMenuControls.Add(viewMenuControl);
					commandTarget.RegisterCommandHandlers(cmd.Name, cmd.Group, new CommandHandler(DocumentViewMenuCmd_DoExecute), new CommandHandler(DocumentViewMenuCmd_DoUpdate));
					position++;
				} 
			}
		}

		/// <summary>
		/// Unregistering the handlers and removing the commands stops commands left from the
		/// previous window from lingering in the command service.
		/// </summary>
		void ClearDocumentViewMenus() {
			foreach (IBarLinkControl control in viewMenuControls) {
				menu.RemoveControl(control);
			}
			viewMenuControls.Clear();

			ICommandService cmdService = ServiceManager.Commands;
			foreach (ICommand cmd in menuViewsToCmds.Keys) {
				commandTarget.UnregisterCommandHandlers(cmd.Name, cmd.Group);
				cmdService.RemoveCommand(cmd);
			}
			menuViewsToCmds.Clear();
		}

		void DocumentViewMenuCmd_DoExecute(ICommand command, ref CommandStatus status, object param) {
			// A command that is not in the map gives null and is ignored.
			IDocumentView view = menuViewsToCmds[command] as IDocumentView;
			if (view == null)
				return;
			IDocumentWindow window = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
			if (window == null)
				return;

			window.Show();
			window.OpenView(view, true);
		}

		void DocumentViewMenuCmd_DoUpdate(ICommand command, ref CommandStatus status, object param) {
			IDocumentView view = menuViewsToCmds[command] as IDocumentView;
			if (view == null)
				return;
			IDocumentWindow window = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
			if (window == null)
				return;

			// Checked and Visible are set only when both the view mapping and an active document
			// window exist.
			command.Checked = window.ActiveView == view;
			command.Visible = true;
		}
	}
}
