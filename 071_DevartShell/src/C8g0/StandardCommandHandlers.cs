/*
 * Provides the standard Undo, Redo, Cut, Copy, Paste, Save and next/previous document view
 * commands for the shell. RegisterHandlers pairs each command name with an execute handler and,
 * for most commands, a status handler. Each handler looks up its target again on every call: the
 * focused control, the active window, or the window's document or active view. Status handlers
 * either set Enabled, Visible and Text or report the command as Unsupported, and each execute
 * handler uses the same lookup order as its status handler.
 */
using System.Windows.Forms;
using Devart.Ole.UndoManager;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Interfaces.Services.Command;

namespace C8g0 {
	internal class StandardCommandHandlers {
		public void RegisterHandlers(ICommandHandlerRegistrator registrator) {
			registrator.RegisterCommandHandlers("Undo", "Standard", OnUndo, OnUndoStatus);
			registrator.RegisterCommandHandlers("Redo", "Standard", OnRedo, OnRedoStatus);
			registrator.RegisterCommandHandlers("Cut", "Standard", OnClipboard, OnClipboardStatus);
			registrator.RegisterCommandHandlers("Copy", "Standard", OnClipboard, OnClipboardStatus);
			registrator.RegisterCommandHandlers("Paste", "Standard", OnClipboard, OnClipboardStatus);
			registrator.RegisterCommandHandlers("Save", "Standard", OnSave, OnSaveStatus);
			// The view-switching commands have no status handler, so OnSwitchDocView sets
			// Unsupported itself when no document window is active.
			registrator.RegisterCommandHandlers("NextDocView", "Standard", OnSwitchDocView, null);
			registrator.RegisterCommandHandlers("PrevDocView", "Standard", OnSwitchDocView, null);
		}

		object GetActiveWindow() {
			// When this check passes, the shell's active window is used; otherwise the active
			// WinForms form is used.
			if (n8JI.x8JQ())
				return ServiceManager.Windows.ActiveWindow;
			return Form.ActiveForm;
		}

		bool CanUndo() {
			IOleUndoManager undoManager = GetUndoManager();
			if (undoManager != null)
				return undoManager.GetLastUndoDescription(out _) == 0;
			// This fallback runs only when no OLE undo manager was found.
			IUndoRedo undoRedo = GetUndoRedo();
			return undoRedo != null && undoRedo.CanUndo;
		}

		bool CanRedo() {
			IOleUndoManager undoManager = GetUndoManager();
			if (undoManager != null)
				return undoManager.GetLastRedoDescription(out _) == 0;
			IUndoRedo undoRedo = GetUndoRedo();
			return undoRedo != null && undoRedo.CanRedo;
		}

		IClipboardUser GetClipboardUser() {
			IClipboardUser clipboardUser = WinUtils.GetFocusedControl() as IClipboardUser;
			if (clipboardUser == null) {
				object window = GetActiveWindow();
				if (window is IToolWindow toolWindow)
					clipboardUser = toolWindow.HostedControl as IClipboardUser;
				else if (window is IDocumentWindow docWindow)
					clipboardUser = docWindow.ActiveView?.Control as IClipboardUser;
			}

			// Whatever the source, the result must be a Control that contains the focus, so an
			// IClipboardUser that is not a Control always yields null.
			if (!(clipboardUser is Control control && control.ContainsFocus))
				return null;
			return clipboardUser;
		}

		/// <summary>
		/// Checks in order: the focused control, then the active document, then the control of the
		/// active view. A provider whose UndoManager is not an IOleUndoManager returns null at once
		/// and does not fall through to the later checks.
		/// </summary>
		IOleUndoManager GetUndoManager() {
			if (WinUtils.GetFocusedControl() is IUndoManagerProvider focusedProvider)
				return focusedProvider.UndoManager as IOleUndoManager;
			IDocumentWindow docWin = GetActiveWindow() as IDocumentWindow;
			if (docWin?.Document is IUndoManagerProvider documentProvider)
				return documentProvider.UndoManager as IOleUndoManager;
			if (docWin?.ActiveView?.Control is IUndoManagerProvider viewProvider)
				return viewProvider.UndoManager as IOleUndoManager;
			return null;
		}

		IUndoRedo GetUndoRedo() {
			if (GetActiveWindow() is IDocumentWindow documentWindow)
				return documentWindow.Document as IUndoRedo;
			return null;
		}

		void OnUndoStatus(ICommand command, ref CommandStatus commandStatus, object parameter) {
			command.Enabled = CanUndo();
		}

		void OnUndo(ICommand command, ref CommandStatus commandStatus, object parameter) {
			if (GetUndoManager() is IOleUndoManager undoManager)
				undoManager.UndoTo(null);
			else
				GetUndoRedo()?.Undo();
		}

		void OnRedoStatus(ICommand command, ref CommandStatus commandStatus, object parameter) {
			command.Enabled = CanRedo();
		}

		void OnRedo(ICommand command, ref CommandStatus commandStatus, object parameter) {
			if (GetUndoManager() is IOleUndoManager undoManager)
				undoManager.RedoTo(null);
			else
				GetUndoRedo()?.Redo();
		}

		void OnClipboardStatus(ICommand command, ref CommandStatus commandStatus, object parameter) {
			bool flag = false;
			IClipboardUser clipboardUser = GetClipboardUser();
			if (clipboardUser != null) {
				string name = command.Name;
				// A command name other than these three leaves Enabled false even though the
				// status is Supported.
				if (name == "Paste")
					flag = clipboardUser.CanPaste;
				else if (name == "Copy")
					flag = clipboardUser.CanCopy;
				else if (name == "Cut")
					flag = clipboardUser.CanCut;
				command.Visible = true;
				command.Enabled = flag;
				commandStatus = CommandStatus.Supported;
			}
			else
				commandStatus = CommandStatus.Unsupported;
		}

		void OnClipboard(ICommand command, ref CommandStatus commandStatus, object parameter) {
			IClipboardUser clipboardUser = GetClipboardUser();
			if (clipboardUser != null) {
				if (command.Name == "Paste")
					clipboardUser.Paste();
				else if (command.Name == "Copy")
					clipboardUser.Copy();
				else if (command.Name == "Cut")
					clipboardUser.Cut();
				commandStatus = CommandStatus.Supported;
			}
			else
				commandStatus = CommandStatus.Unsupported;
		}

		void OnSaveStatus(ICommand command, ref CommandStatus commandStatus, object parameter) {
			bool flag1 = false;
			bool flag2 = true;
			string shorthPath = string.Empty;
			object obj = GetActiveWindow();
			// The project branch runs first: it applies when a current project exists and the
			// project service's window is the active window.
			IProjectService service1 = ServiceManager.TryGetService<IProjectService>();
			if (service1 != null) {
				IProject currentProject = service1.CurrentProject;
				if (currentProject != null && service1.Window == obj)
				{
					// If the project name yields an empty short path, the document branch below
					// still gets a chance.
					shorthPath = currentProject.Name.GetShortPath(40);
					flag1 = currentProject.IsNew || currentProject.Modified;
					// Hidden only when a parameter other than an IProjectItem is passed.
					flag2 = parameter == null || parameter is IProjectItem;
				}
			}

			if (string.IsNullOrEmpty(shorthPath)) {
				if (obj is IDocumentWindow docWin) {
					IDocument document = docWin.Document;
					if (document != null) {
						// A new document counts as savable only when its moniker is a file
						// document.
						flag1 = document.Modified || document.IsNew && document.Moniker.IsFileDocument();
						// The text is computed only for savable documents, so an unmodified
						// document leaves the path empty and the command becomes Unsupported
						// rather than merely disabled.
						if (flag1) {
							shorthPath = (document.IsNew ? document.Name : document.Moniker).GetShortPath(40);
							if (document != null && string.IsNullOrEmpty(shorthPath))
								shorthPath = document.Name.GetShortPath(40);
						}
					}
				}
			}

			if (!string.IsNullOrEmpty(shorthPath)) {
				command.Text = ShellSR.SaveFileCmdText + " " + shorthPath;
				command.Enabled = flag1;
				command.Visible = flag2;
			}
			else
				commandStatus = CommandStatus.Unsupported;
		}

		void OnSave(ICommand command, ref CommandStatus commandStatus, object parameter) {
			object obj = GetActiveWindow();
			IProjectService service1 = ServiceManager.TryGetService<IProjectService>();
			if (service1 != null) {
				IProject currentProject = service1.CurrentProject;
				// Uses the same project-first order as OnSaveStatus, so the command always saves
				// the same target whose name it displays.
				if (currentProject != null && service1.Window == obj) {
					ServiceManager.UIShell.SaveProject(currentProject);
					return;
				}
			}

			if (obj is IDocumentWindow docWin && docWin.Document != null)
				ServiceManager.Documents.SaveDocument(docWin.Document);
		}

		void OnSwitchDocView(ICommand command, ref CommandStatus commandStatus, object parameter) {
			if (!(GetActiveWindow() is IDocumentWindow documentWindow)) {
				commandStatus = CommandStatus.Unsupported;
			}
			else {
				int count = documentWindow.Views.Count;
				// Stays -1 when the active view is not in Views.
				int num1 = -1;
				for (int index = 0; index < count; ++index) {
					if (documentWindow.ActiveView == documentWindow.Views[index]) {
						num1 = index;
						break;
					}
				}

				int num2 = command.Name == "NextDocView" ? 1 : -1;
				// Makes at most count-1 steps, so it never returns to the starting view. If no
				// visible view is found, it stops on the last view it tried. Example: with 3
				// views, the active view at 2 and NextDocView, the index goes 3 and wraps to 0.
				// PrevDocView starting from -1 goes to -2, then to -2+3 = 1.
				for (int index = 1; index < count; ++index) {
					num1 += num2;
					if (num1 >= count)
						num1 = 0;
					else if (num1 < 0)
						num1 += count;
					if (documentWindow.Views[num1].Visible)
						break;
				}

				if (count > 0)
					documentWindow.ShowView(documentWindow.Views[System.Math.Max(num1, 0)], false);
			}
		}
	}
}
