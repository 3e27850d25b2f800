/*
 * Registers the shell's standard Undo, Redo, Cut, Copy, Paste, Save and document-view switching
 * commands, each with an execute handler and, for most, an update handler that sets enablement and
 * visibility. Each handler looks up its target again on every call, so results follow the current
 * focus. Lookup starts with the focused control and then falls back to the active window, which is
 * the shell's active window when PbL.mJx() is true and the WinForms active form otherwise. Update
 * handlers report Unsupported when no target is found, leaving the command to other handlers.
 */
using Devart.Ole.UndoManager;
using Devart.Shell.Common.Utils;

namespace RP {
    internal class StandardCommands {
        public StandardCommands() {
        }

        public void RegisterCommands(Devart.Shell.ICommandHandler handler) {
            // Undo/Redo uses UndoManager (if supported by active document or view). Otherwise, tries IUndoRedo.
            handler.RegisterCommandHandlers("Undo", "Standard", new Devart.Shell.CommandHandler(this.ExecuteUndo), new Devart.Shell.CommandHandler(UpdateUndo));
            handler.RegisterCommandHandlers("Redo", "Standard", new Devart.Shell.CommandHandler(this.ExecuteRedo), new Devart.Shell.CommandHandler(UpdateRedo));
            // Clipboard commands use IClipboardUser (if supported by focused control).
            handler.RegisterCommandHandlers("Cut", "Standard", new Devart.Shell.CommandHandler(this.ExecuteClipboard), new Devart.Shell.CommandHandler(this.UpdateClipboard));
            handler.RegisterCommandHandlers("Copy", "Standard", new Devart.Shell.CommandHandler(this.ExecuteClipboard), new Devart.Shell.CommandHandler(this.UpdateClipboard));
            handler.RegisterCommandHandlers("Paste", "Standard", new Devart.Shell.CommandHandler(this.ExecuteClipboard), new Devart.Shell.CommandHandler(this.UpdateClipboard));
            // Save commands work on current document and project.
            handler.RegisterCommandHandlers("Save", "Standard", new Devart.Shell.CommandHandler(this.ExecuteSave), new Devart.Shell.CommandHandler(this.UpdateSave));
            // Active document view commands.
            handler.RegisterCommandHandlers("NextDocView", "Standard", new Devart.Shell.CommandHandler(this.SwitchDocView), null);
            // Both view commands share SwitchDocView, which picks its direction from the command
            // name. They have no update handler.
            handler.RegisterCommandHandlers("PrevDocView", "Standard", new Devart.Shell.CommandHandler(this.SwitchDocView), null);
        }


        private object GetActiveWindow() {
            // Callers only type-test the result. An ordinary active form therefore matches neither
            // IDocumentWindow nor IToolWindow, and the document and tool-window fallbacks find
            // nothing.
            return PbL.mJx() ? (object)Devart.Shell.ServiceManager.Windows.ActiveWindow : System.Windows.Forms.Form.ActiveForm;
        }

        /// <summary>
        /// When an undo manager exists it decides alone. A GetLastUndoDescription result of 0
        /// (S_OK) means a unit is available, and any other result gives false without consulting
        /// IUndoRedo.
        /// </summary>
        private bool CanUndo() {
            IOleUndoManager undoManager = this.GetUndoManager();
            if (undoManager != null) {
                string description;
                return undoManager.GetLastUndoDescription(out description) == 0;
            }
            Devart.Shell.IUndoRedo undoRedo = this.GetUndoRedo();
            return undoRedo == null ? false : undoRedo.CanUndo;
        }

        /// <summary>
        /// Same precedence as CanUndo, applied to redo.
        /// </summary>
        private bool CanRedo() {
            IOleUndoManager undoManager = this.GetUndoManager();
            if (undoManager != null) {
                string description;
                return undoManager.GetLastRedoDescription(out description) == 0;
            }
            Devart.Shell.IUndoRedo undoRedo = this.GetUndoRedo();
            return undoRedo == null ? false : undoRedo.CanRedo;
        }

        /// <summary>
        /// Tried in order: the focused control, then a tool window's hosted control, then a
        /// document window's active view control. The match is returned only if it is a Control
        /// that contains focus, so a non-Control implementer never counts.
        /// </summary>
        private Devart.Shell.IClipboardUser GetClipboardUser() {
            Devart.Shell.IClipboardUser clipboardUser = Devart.Shell.Common.Utils.WinUtils.GetFocusedControl() as Devart.Shell.IClipboardUser;
            if (clipboardUser == null) {
                object activeWindow = this.GetActiveWindow();
                Devart.Shell.IToolWindow toolWindow = activeWindow as Devart.Shell.IToolWindow;
                if (toolWindow != null) {
                    clipboardUser = toolWindow.HostedControl as Devart.Shell.IClipboardUser;
                } else {
                    Devart.Shell.IDocumentWindow documentWindow = activeWindow as Devart.Shell.IDocumentWindow;
                    if (documentWindow != null) {
                        clipboardUser = (documentWindow.ActiveView == null ? null : documentWindow.ActiveView.Control) as Devart.Shell.IClipboardUser;
                    }
                }
            }
            System.Windows.Forms.Control control = clipboardUser as System.Windows.Forms.Control;
            return control == null || !control.ContainsFocus ? null : clipboardUser;
        }

        /// <summary>
        /// Tried in order: the focused control, the active document, then the active view's
        /// control. The first provider found wins even if its UndoManager is not an
        /// IOleUndoManager, in which case null is returned without trying the later sources.
        /// </summary>
        private IOleUndoManager GetUndoManager() {
            Devart.Shell.IUndoManagerProvider controlProvider = Devart.Shell.Common.Utils.WinUtils.GetFocusedControl() as Devart.Shell.IUndoManagerProvider;
            if (controlProvider != null) {
                return controlProvider.UndoManager as IOleUndoManager;
            }
            Devart.Shell.IDocumentWindow documentWindow = this.GetActiveWindow() as Devart.Shell.IDocumentWindow;
            Devart.Shell.IUndoManagerProvider documentProvider = (documentWindow == null ? null : documentWindow.Document) as Devart.Shell.IUndoManagerProvider;
            if (documentProvider != null) {
                return documentProvider.UndoManager as IOleUndoManager;
            }
            Devart.Shell.IUndoManagerProvider viewProvider = (documentWindow == null ? null : (documentWindow.ActiveView == null ? null : documentWindow.ActiveView.Control)) as Devart.Shell.IUndoManagerProvider;
            return viewProvider == null ? null : viewProvider.UndoManager as IOleUndoManager;
        }

        private Devart.Shell.IUndoRedo GetUndoRedo() {
            // The fallback applies only to a document window's document. Tool windows and views
            // are not checked.
            return (this.GetActiveWindow() as Devart.Shell.IDocumentWindow)?.Document as Devart.Shell.IUndoRedo;
        }

        private void UpdateUndo(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object context) {
            command.Enabled = this.CanUndo();
        }

        private void ExecuteUndo(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object context) {
            IOleUndoManager undoManager = this.GetUndoManager();
            if (undoManager != null) {
                // Passing null to IOleUndoManager.UndoTo undoes the most recent top-level unit
                // only.
                undoManager.UndoTo(null);
            } else {
                // With neither an undo manager nor an IUndoRedo, executing does nothing.
                this.GetUndoRedo()?.Undo();
            }
        }

        private void UpdateRedo(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object context) {
            command.Enabled = this.CanRedo();
        }

        private void ExecuteRedo(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object context) {
            IOleUndoManager undoManager = this.GetUndoManager();
            if (undoManager != null) {
                undoManager.RedoTo(null);
            } else {
                this.GetUndoRedo()?.Redo();
            }
        }

        /// <summary>
        /// When a clipboard user is found, the command is made visible and marked Supported. Its
        /// enablement comes from the matching CanPaste, CanCopy or CanCut, and an unrecognized name
        /// leaves it disabled.
        /// </summary>
        private void UpdateClipboard(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object context) {
            bool enabled = false;
            Devart.Shell.IClipboardUser clipboardUser = this.GetClipboardUser();
            if (clipboardUser != null) {
                string name = command.Name;
                if (name == "Paste") {
                    enabled = clipboardUser.CanPaste;
                } else if (name == "Copy") {
                    enabled = clipboardUser.CanCopy;
                } else if (name == "Cut") {
                    enabled = clipboardUser.CanCut;
                }
                command.Visible = true;
                command.Enabled = enabled;
                status = Devart.Shell.CommandStatus.Supported;
            } else {
                status = Devart.Shell.CommandStatus.Unsupported;
            }
        }

        private void ExecuteClipboard(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object context) {
            Devart.Shell.IClipboardUser clipboardUser = this.GetClipboardUser();
            if (clipboardUser != null) {
                if (command.Name == "Paste") {
                    clipboardUser.Paste();
                } else if (command.Name == "Copy") {
                    clipboardUser.Copy();
                } else if (command.Name == "Cut") {
                    clipboardUser.Cut();
                }
                // The status is set after the operation runs, so an exception thrown by Cut, Copy
                // or Paste leaves the status unchanged.
                status = Devart.Shell.CommandStatus.Supported;
            } else {
                status = Devart.Shell.CommandStatus.Unsupported;
            }
        }

        /// <summary>
        /// The project wins when the project service's window is the active window. In that case
        /// the command shows the project name shortened with a limit of 40, is enabled when the
        /// project is new or modified, and is visible only for a null or IProjectItem context.
        /// Otherwise the active document decides.
        /// </summary>
        private void UpdateSave(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object context) {
            bool enabled = false;
            bool visible = true;
            string path = string.Empty;
            object activeWindow = this.GetActiveWindow();
            Devart.Shell.IProjectService projectService = Devart.Shell.ServiceManager.TryGetService<Devart.Shell.IProjectService>();
            if (projectService != null) {
                Devart.Shell.IProject project = projectService.CurrentProject;
                if (project != null && projectService.Window == activeWindow) {
                    path = Devart.Shell.Common.Utils.FileUtils.GetShortPath(project.Name, 40);
                    enabled = project.IsNew || project.Modified;
                    visible = context == null || context is Devart.Shell.IProjectItem;
                }
            }
            // The document branch also runs when the project branch produced an empty path.
            if (string.IsNullOrEmpty(path)) {
                Devart.Shell.IDocumentWindow documentWindow = activeWindow as Devart.Shell.IDocumentWindow;
                if (documentWindow != null) {
                    Devart.Shell.IDocument document = documentWindow.Document;
                    if (document != null) {
                        // Enabled when the document is modified, or new and file-based according
                        // to MiscUtils.IsFileDocument. A document that is not enabled leaves the
                        // path empty, so the command ends up Unsupported.
                        enabled = document != null && (document.Modified || document.IsNew && Devart.Shell.Common.Utils.MiscUtils.IsFileDocument(document.Moniker));
                        if (enabled) {
                            // New documents are labelled by Name and saved documents by Moniker,
                            // falling back to Name when the shortened moniker is empty.
                            path = Devart.Shell.Common.Utils.FileUtils.GetShortPath(document.IsNew ? document.Name : document.Moniker, 40);
                            if (document != null && string.IsNullOrEmpty(path)) {
                                path = Devart.Shell.Common.Utils.FileUtils.GetShortPath(document.Name, 40);
                            }
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(path)) {
                // The label is SaveFileCmdText, a space, then the shortened path. Enabled and
                // Visible are written only here.
                command.Text = Devart.Shell.ShellSR.SaveFileCmdText + " " + path;
                command.Enabled = enabled;
                command.Visible = visible;
            } else {
                status = Devart.Shell.CommandStatus.Unsupported;
            }
        }

        /// <summary>
        /// Uses the same project-first precedence as UpdateSave, saving only dirty items. The
        /// status is never changed here.
        /// </summary>
        private void ExecuteSave(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object context) {
            object activeWindow = this.GetActiveWindow();
            Devart.Shell.IProjectService projectService = Devart.Shell.ServiceManager.TryGetService<Devart.Shell.IProjectService>();
            if (projectService != null) {
                Devart.Shell.IProject project = projectService.CurrentProject;
                if (project != null && projectService.Window == activeWindow) {
                    Devart.Shell.ServiceManager.UIShell.SaveProject(project, Devart.Shell.SaveOptions.SaveIfDirty);
                    return;
                }
            }
            Devart.Shell.IDocumentWindow documentWindow = activeWindow as Devart.Shell.IDocumentWindow;
            if (documentWindow != null && documentWindow.Document != null) {
                Devart.Shell.ServiceManager.Documents.SaveDocument(documentWindow.Document, Devart.Shell.SaveOptions.SaveIfDirty, null);
            }
        }

        private void SwitchDocView(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object context) {
            Devart.Shell.IDocumentWindow documentWindow = this.GetActiveWindow() as Devart.Shell.IDocumentWindow;
            if (documentWindow == null) {
                status = Devart.Shell.CommandStatus.Unsupported;
            } else {
                // Finds the active view's index, which stays -1 if the active view is not in
                // Views.
                int count = documentWindow.Views.Count;
                int index = -1;
                for (int i = 0; i < count; i++) {
                    if (documentWindow.ActiveView == documentWindow.Views[i]) {
                        index = i;
                        break;
                    }
                }
                // Example with 3 views and the active one at 0: Next tries index 1 then 2, and
                // Prev tries 2 then 1, wrapping in both directions. The loop stops at the first
                // visible view within count-1 attempts.
                int step = command.Name == "NextDocView" ? 1 : -1;
                for (int attempt = 1; attempt < count; attempt++) {
                    index += step;
                    if (index >= count) {
                        index = 0;
                    } else if (index < 0) {
                        index += count;
                    }
                    if (documentWindow.Views[index].Visible) {
                        break;
                    }
                }
                // This happens only when the loop ran zero times, that is a single view that is
                // not the active one. That view is then shown. With zero views nothing is shown.
                if (index < 0 && count > 0) {
                    index = 0;
                }
                if (index >= 0) {
                    documentWindow.ShowView(documentWindow.Views[index], false);
                }
            }
        }
    }
}
