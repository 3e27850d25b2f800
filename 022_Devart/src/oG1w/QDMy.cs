/*
 * Runs an inline rename refactoring in the editor on top of the snippet-editing machinery of the
 * base controller. On the rename command it parses the script behind a cancellable progress
 * dialog, asks the refactoring engine for the symbol at the caret, and inserts a snippet whose
 * linked fields are that symbol's occurrences in the active document, all inside one compound
 * action. While in Renaming mode a hint window offers a preview dialog. Ending editing commits or
 * rolls back the compound action and, if the name changed, replaces the occurrences in other
 * documents through a find-and-replace over files. A semicolon-insertion command reuses the same
 * parse-then-run pattern.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Features;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.Refactoring;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.Utils;
using IContainer = Devart.Shell.IIocContainer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;
using CodeSnippet = Devart.SytaTor.ZalbeLia.CodeSnippet;

namespace oG1w
{
    internal sealed partial class QDMy : SnippetControllerBase
    {
        private readonly IRefactoringEngine refactoringEngine;
        private readonly IRefactoringHelper refactoringHelper;
        /// <summary>
        /// Created fresh by each Rename. OldName comes from the text under the inserted snippet,
        /// and NewName is assigned only in CanApply within this class.
        /// </summary>
        private RenameOptions renameOptions;
        /// <summary>
        /// Result of the symbol lookup. Null after a cancelled, failed or disallowed lookup, which
        /// Rename then reports as nothing to rename.
        /// </summary>
        private RefactoringViewModel refactoringModel;
        /// <summary>
        /// Set once the hint window has been shown in the current edit. OnEscape passes it as the
        /// rollback flag, so Escape after a preview was offered undoes the typed name, while Escape
        /// before that finishes the compound action.
        /// </summary>
        private bool previewShown;

        public QDMy(
          IContainer container,
          IZalbeLiaWindowHost windowHost,
          IZalbeLiaEnvironmentDescriptor environmentDescriptor,
          IHostManager hostManager,
          LayoutManager layoutManager)
          : base(container, windowHost, environmentDescriptor, hostManager, layoutManager)
        {
            // Hooks the hint window's click and its RefactorRename command; both lead to
            // ShowPreviewDialog.
            this.SubscribeWindowEvents();
            this.refactoringHelper = container.Resolve<IRefactoringHelper>();
            // The environment descriptor is passed as a resolution argument to get the engine.
            this.refactoringEngine = container.Resolve<IRefactoringEngine>((object)environmentDescriptor);
        }

        /// <summary>
        /// Returns an empty string when there is no active window or document. Rename locations are
        /// split by comparing against this moniker: matches become snippet fields, the rest are
        /// replaced in files.
        /// </summary>
        private string GetActiveDocumentMoniker()
        {
            return ServiceManager.Windows.ActiveDocumentWindow?.Document?.Moniker ?? string.Empty;
        }

        public override ZalbeLiaFeature Feature
        {
            get => ZalbeLiaFeature.Refactoring;
        }

        protected override bool IsEditingMode
        {
            get => this.hostManager.Mode == CompletionMode.Renaming;
        }

        /// <summary>
        /// Escape with the hint window hidden returns 100, and Escape with it visible falls through
        /// to the base. RefactorRename returns 500 unless the host is in SnippetEditing mode.
        /// InsertSemicolons returns 500 only when the mode is None. Every other event returns 500
        /// only while renaming.
        /// </summary>
        protected override int InnerPreviewEvent(ZalbeLiaEventArgs args)
        {
            switch (args.EventId)
            {
                case "Escape":
                    if (!this.Window.Visible)
                        return 100;
                    break;
                case "RefactorRename":
                    if (this.hostManager.Mode != CompletionMode.SnippetEditing)
                        return 500;
                    return 0;
                case "InsertSemicolons":
                    if (this.hostManager.Mode == CompletionMode.None)
                        return 500;
                    return 0;
                default:
                    if (this.IsEditingMode)
                        return 500;
                    return 0;
            }
            return base.InnerPreviewEvent(args);
        }

        public override bool ProcessEvent(ZalbeLiaEventArgs args)
        {
            // The base runs first; the cases below only adjust its result or the handled flag.
            bool flag1 = base.ProcessEvent(args);
            switch (args.EventId)
            {
                case "CharTyped":
                case "CharTyping":
                    flag1 = true;
                    break;
                case "MemberList":
                case "CompleteWord":
                case "Enter":
                    // Member lists, word completion and Enter are marked handled whatever the
                    // mode.
                    args.Handled = true;
                    break;
                case "Paste":
                case "TextChanged":
                case "Cut":
                    this.ShowPreviewHint();
                    break;
                case "RefactorRename":
                    this.OnRefactorRename();
                    args.Handled = true;
                    break;
                case "InsertSnippet":
                    // Outside renaming, snippet insertion is left entirely to the base; during
                    // renaming the rename is rolled back first.
                    if (!this.IsEditingMode)
                        return flag1;
                    this.CloseEditing(args, true);
                    break;
                case "InsertSemicolons":
                    this.InsertSemicolons();
                    args.Handled = true;
                    break;
            }
            return flag1;
        }

        /// <summary>
        /// If the event id is Undo, CloseEditing neither rolls back nor finishes the compound
        /// action, so the undo itself acts on it.
        /// </summary>
        protected override bool OnUndo(ZalbeLiaEventArgs args)
        {
            if (this.IsEditingMode)
                this.CloseEditing(args, true);
            return base.OnUndo(args);
        }

        protected override bool OnEscape(ZalbeLiaEventArgs args)
        {
            this.CloseEditing(args, this.previewShown);
            return base.OnEscape(args);
        }

        /// <summary>
        /// Hides the hint once the marker's top-left point scrolls out of view; returning false
        /// leaves the scroll itself unhandled.
        /// </summary>
        protected override bool OnScrollHost(ZalbeLiaEventArgs args)
        {
            if (this.Window.Visible && !this.host.IsTextVisible(this.CurrentMarker.Span.Left, this.CurrentMarker.Span.Top))
                this.HideWindow();
            return false;
        }

        protected override void BeforeInsert()
        {
            base.BeforeInsert();
            // The compound action groups the snippet insertion and everything typed into it, so
            // CloseEditing can finish or roll back the whole rename as one step.
            this.host.StartCompoundAction(ZalbeLiaSR.RefactoringController_CompoundActionName);
            this.UpdatePreviewHint();
        }

        protected override void StartEditingMode()
        {
            // The mode is set before the base starts editing, so IsEditingMode is already true
            // during that call.
            this.hostManager.Mode = CompletionMode.Renaming;
            base.StartEditingMode();
        }

        private void CloseEditing(ZalbeLiaEventArgs args, bool rollback)
        {
            if (args == null || !(args.EventId == "Undo"))
            {
                if (rollback)
                    this.host.RollbackCompoundAction();
                else
                    this.host.FinishCompoundAction();
            }
            // Calls the base directly because the EndEditingMode override calls CloseEditing and
            // would recurse.
            base.EndEditingMode();
            this.HideWindow();
            this.previewShown = false;
        }

        protected override void EndEditingMode()
        {
            // Read before CloseEditing ends base editing, so the cross-file step runs only if a
            // rename was actually in progress.
            bool isEditingMode = this.IsEditingMode;
            this.CloseEditing((ZalbeLiaEventArgs)null, false);
            if (!isEditingMode || this.renameOptions.NewName == null || !(this.renameOptions.NewName != this.renameOptions.OldName))
                return;
            // Addresses of occurrences outside the active document. Those inside it were already
            // changed through the snippet fields.
            List<ITextAddress> list1 = this.refactoringModel.Locations.Where<IScriptLocation>((Func<IScriptLocation, bool>)(location => ((ILocation)location).Moniker != this.GetActiveDocumentMoniker())).Select<IScriptLocation, ITextAddress>((Func<IScriptLocation, ITextAddress>)(location => this.refactoringHelper.CreateAddress(this.refactoringModel.Path, location))).ToList<ITextAddress>();
            if (list1.Count <= 0)
                return;
            // The replacement list repeats the new name once per address; for example, three
            // outside occurrences give three addresses and three copies of NewName.
            FindReplaceUtils.ReplaceInFiles((ICollection<ITextAddress>)list1, (ICollection<string>)Enumerable.Repeat<string>(this.renameOptions.NewName, list1.Count).ToList<string>(), false, false);
        }

        protected override void SetTextToReferencesInternal(string text)
        {
            // Whatever text the base would write into the linked fields is replaced by the
            // validated name read from the current marker.
            base.SetTextToReferencesInternal(this.GetNewName());
            this.SetSnippetDataCursorPosition(this.host.CaretPosition);
        }

        protected override SnippetGenerateResult GenerateSnippetResult(
          CodeSnippet snippet,
          Point point)
        {
            // Flattens every substitution position into a macro carrying the substitution id, so a
            // substitution with two positions yields two macros with the same id.
            List<SnippetMacros> snippetMacrosList = new List<SnippetMacros>();
            foreach (SnippetSubstitution substitution in snippet.Substitutions)
            {
                foreach (SubstitutionMatch position in substitution.Positions)
                    snippetMacrosList.Add(new SnippetMacros(substitution.Id, position.Position, position.Length));
            }
            // The old name is the initial field text, anchored at the caret's buffer offset.
            return new SnippetGenerateResult(this.renameOptions.OldName, this.host.LineColumnToOffset(this.host.CaretPosition), snippetMacrosList);
        }

        protected override bool CanApply(ZalbeLiaEventArgs args)
        {
            string name;
            // Rejects the name if clearing quotes leaves nothing. The unchanged-name test compares
            // the validated name itself, not the unquoted form.
            if (string.IsNullOrEmpty(NameConverter.ClearQuotes(name = this.GetNewName())) || name == this.renameOptions.OldName)
            {
                ServiceManager.Messages.ShowInformation(this.host.HostWnd, ZalbeLiaSR.SpecifyNewName);
                return false;
            }
            this.renameOptions.NewName = name;
            // Only alias-type declarations are checked for duplicates. If the user declines the
            // duplicate warning, the whole rename is rolled back.
            if (DeclarationType.Aliases.Contains(this.refactoringModel.Path.Type) && this.refactoringEngine.IsDuplicateDeclaration(this.refactoringModel.Path, this.renameOptions.NewName) && !ServiceManager.Messages.AskQuestion(this.host.HostWnd, string.Format(ProviderSR.RenameDuplicate, (object)this.renameOptions.NewName)))
            {
                this.CloseEditing((ZalbeLiaEventArgs)null, true);
                return false;
            }
            return true;
        }

        protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
        {
            // A caret move that is not caused by typing, with a nonzero Contains result for the
            // marker, commits the rename through EndEditingMode.
            if (!args.TextModified && this.CurrentMarker.Span.Contains(args.CaretPosition) != 0)
                this.EndEditingMode();
            return true;
        }

        protected override void InsertSnippet(
          Point startPoint,
          Point endPoint,
          bool needReplaceText = true)
        {
            // The caller's needReplaceText is ignored and false is always passed, so the document
            // text is kept as is; the first field is then selected.
            base.InsertSnippet(startPoint, endPoint, false);
            this.SelectNext(true, false);
        }

        protected override bool OnTabPressed(ZalbeLiaEventArgs args)
        {
            // Tab applies the rename instead of moving between fields.
            this.ApplyChanges(args);
            args.Handled = true;
            return true;
        }

        private void Rename(Point position)
        {
            this.renameOptions = new RenameOptions()
            {
                ShowPreview = true
            };
            ServiceManager.Analytics.TrackFeature("Refactor.RenameScriptObject");
            IDbEditorSource editorSource;
            using (ProgressDialog dialog = new ProgressDialog(ZalbeLiaSR.ResolvingReferencesMessage, true))
            {
                // The async lookup runs synchronously up to its first unfinished await. If it
                // completes before this point it has already set DialogResult to OK, and the
                // dialog is never shown.
                this.FindSymbolAsync(position, dialog);
                if (dialog.DialogResult == DialogResult.None)
                    dialog.ShowDialog();
                if (dialog.DialogResult == DialogResult.Cancel)
                    return;
            }
            // Checked after the dialog: syntax errors also make FindSymbolAsync leave the model
            // null, so the error message takes priority over the no-symbol message.
            if ((editorSource = this.host.EditorSource as IDbEditorSource) != null && editorSource.HasSyntaxErrors)
            {
                ServiceManager.Messages.ShowMessage(this.host.HostWnd, ZalbeLiaSR.RefactoringImpossibleDueToError, (string)null, new string[] { GlossaryRes.OkButton }, 0, 0, MessageIcon.Error);
            }
            else
            {
                // A non-null model means the snippet was already inserted inside FindSymbolAsync.
                if (this.refactoringModel != null)
                    return;
                ServiceManager.Messages.ShowMessage(this.host.HostWnd, ZalbeLiaSR.NoSymbolToRename, (string)null, new string[] { GlossaryRes.OkButton }, 0, 0, MessageIcon.Information);
            }
        }

        private async void FindSymbolAsync(Point position, ProgressDialog dialog)
        {
            IDbEditorSource editorSource = (IDbEditorSource)this.host.EditorSource;
            try
            {
                await editorSource.ParseAsync();
                if (dialog.DialogResult != DialogResult.Cancel && !editorSource.HasSyntaxErrors)
                {
                    RefactoringViewModel model = await this.refactoringEngine.FindAsync(position);
                    // The model is kept only if the user has not cancelled meanwhile, a symbol was
                    // found and the helper allows renaming it.
                    this.refactoringModel = dialog.DialogResult != DialogResult.Cancel && model != null && this.refactoringHelper.IsRenameAllowed(model) ? model : (RefactoringViewModel)null;
                }
                else
                    this.refactoringModel = (RefactoringViewModel)null;
                try
                {
                    if (this.refactoringModel != null)
                        this.InsertRenameSnippet();
                }
                catch
                {
                    // A failed snippet insertion clears the model, so Rename reports that there is
                    // no symbol to rename.
                    this.refactoringModel = (RefactoringViewModel)null;
                }
            }
            finally
            {
                // Anything other than None tells Rename the work finished and lets it skip or
                // leave ShowDialog. A user cancellation is left unchanged.
                if (dialog.DialogResult != DialogResult.Cancel)
                    dialog.DialogResult = DialogResult.OK;
            }
        }

        private void InsertRenameSnippet()
        {
            // Only occurrences in the active document become snippet fields.
            CodeRefactoringSnippet snippet = new CodeRefactoringSnippet(this.host, this.refactoringModel.Path.Name, this.refactoringModel.Locations.Where<IScriptLocation>((Func<IScriptLocation, bool>)(location => ((ILocation)location).Moniker == this.GetActiveDocumentMoniker())).Select<IScriptLocation, ITextAddress>((Func<IScriptLocation, ITextAddress>)(location => this.refactoringHelper.CreateAddress(this.refactoringModel.Path, location))).ToList<ITextAddress>());
            // OldName is taken from the document text between the snippet's ends, not from the
            // symbol path's name.
            this.renameOptions.OldName = this.host.GetTextInRange(snippet.Start, snippet.End, -1);
            this.InsertSnippet((CodeSnippet)snippet, snippet.Start, snippet.End);
        }

        private void InsertSemicolons()
        {
            using (ProgressDialog dialog = new ProgressDialog(LanguageServiceSR.InsertingSemicolonsProgressName, true))
            {
                this.InsertSemicolonsAsync(dialog);
                if (dialog.DialogResult == DialogResult.None)
                    dialog.ShowDialog();
            }
        }

        private async void InsertSemicolonsAsync(ProgressDialog dialog)
        {
            IEditorSource editorSource = this.host.EditorSource;
            try
            {
                // Captured before parsing and handed to the operation when it is resolved.
                int bufferVersion = this.host.BufferVersion;
                await editorSource.ParseAsync();
                if (dialog.DialogResult != DialogResult.Cancel && !editorSource.HasSyntaxErrors)
                {
                    IInsertSemicolonsOperation semicolonsOperation = this.Container.Resolve<IInsertSemicolonsOperation>((object)this.host, (object)bufferVersion);
                    await semicolonsOperation.Calculate();
                    // A cancel during Calculate skips Execute, so nothing is applied.
                    if (dialog.DialogResult != DialogResult.Cancel)
                        semicolonsOperation.Execute();
                }
            }
            finally
            {
                if (dialog.DialogResult != DialogResult.Cancel)
                {
                    dialog.DialogResult = DialogResult.OK;
                    // Syntax errors skip the operation entirely and are reported here, unless the
                    // user cancelled.
                    if (editorSource.HasSyntaxErrors)
                        ServiceManager.Messages.ShowMessage(this.host.HostWnd, ZalbeLiaSR.InsertSemicolonsSyntaxErrorsMessage, (string)null, string.Empty, new string[] { GlossaryRes.OkButton }, 0, 0, MessageIcon.Error);
                }
            }
        }

        private string GetNewName()
        {
            try
            {
                // Returns null when there is no marker. Otherwise the marker text at the current
                // buffer version is validated against the declaration type of the symbol.
                return this.CurrentMarker == null ? (string)null : this.refactoringHelper.Validate(this.host.GetTextInRange(this.CurrentMarker.Span.Start, this.CurrentMarker.Span.End, this.host.BufferVersion), this.refactoringModel.Path.Type);
            }
            catch
            {
                // Any failure while reading or validating ends a running rename with rollback, and
                // the method returns null.
                if (this.IsEditingMode)
                    this.CloseEditing((ZalbeLiaEventArgs)null, true);
            }
            return (string)null;
        }

        private void ShowPreviewHint()
        {
            if (!this.IsEditingMode)
                return;
            string str = this.GetNewName();
            // An empty or unchanged name hides the hint, so a preview is offered only for a real
            // change.
            if (string.IsNullOrEmpty(str) || str == this.renameOptions.OldName)
            {
                this.HideWindow();
            }
            else
            {
                if (!this.host.IsTextVisible(this.CurrentMarker.Span.Left, this.CurrentMarker.Span.Top))
                    return;
                // Placed at the marker's start column and end line. Nothing is shown while the
                // marker is scrolled out of view.
                this.layoutManager.ShowWindow(this.Window, new Point(this.CurrentMarker.Span.Start.X, this.CurrentMarker.Span.End.Y), PositionType.TextRelative);
                this.previewShown = true;
            }
        }

        private Point GetCaretPositionAfterRename()
        {
            // Each occurrence in the active document on the caret line to the left of the marker
            // adds NewName length minus its old width. For example, NewName "total" and one
            // earlier occurrence of width 3 add 2.
            int num1 = this.refactoringModel.Locations.Where<IScriptLocation>((Func<IScriptLocation, bool>)(location => ((ILocation)location).Moniker == this.GetActiveDocumentMoniker())).Where<IScriptLocation>((Func<IScriptLocation, bool>)(location => location.Span.Top == this.host.CaretPosition.Y && location.Span.Left < this.CurrentMarker.Span.Left)).Sum<IScriptLocation>((Func<IScriptLocation, int>)(location => this.renameOptions.NewName.Length - location.Span.Size.Width));
            // Adds the distance from the caret to the marker's right end. With the right end at 20
            // and the caret at 18, that adds 2, so num2 is 4 and the returned X is 22.
            int num2 = num1 + (this.CurrentMarker.Span.Right - this.host.CaretPosition.X);
            return new Point(this.host.CaretPosition.X + num2, this.host.CaretPosition.Y);
        }

        private void ShowPreviewDialog()
        {
            // CanApply stores NewName, which GetCaretPositionAfterRename needs. It may also roll
            // back and end editing itself.
            if (!this.CanApply((ZalbeLiaEventArgs)null))
                return;
            // Computed before CloseEditing while the marker and caret still describe the inline
            // edit.
            Point point = this.GetCaretPositionAfterRename();
            // The inline edit is rolled back, so any change to the text comes only through the
            // preview dialog.
            this.CloseEditing((ZalbeLiaEventArgs)null, true);
            using (fDHf previewModel = new fDHf(this.Container, this.renameOptions, this.refactoringModel))
            {
                using (mDHq dialog = new mDHq(previewModel, this.renameOptions))
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            this.mDMW(previewModel.jDHz());
                        }
                        finally
                        {
                            // The caret is restored even if applying the preview result throws.
                            this.host.CaretPosition = point;
                        }
                    }
                }
            }
        }

        private void SubscribeWindowEvents()
        {
            oDCM window = (oDCM) this.Window;
            window.RDCd(new EventHandler(this.OnWindowClick));
            window.TDCH("RefactorRename", "ZalbeLia", new CommandHandler(this.OnPreviewCommand), null);
        }

        private void UpdatePreviewHint()
        {
            oDCM window = (oDCM) this.Window;
            // A registered shortcut provider is preferred; otherwise the shortcut is looked up in
            // the text editor's shortcut table. Only the first string is used.
            string str = this.Container.IsRegistered<IShortcutProvider>() ? this.Container.Resolve<IShortcutProvider>().GetShortcutString("RefactorRename", "ZalbeLia")?.FirstOrDefault<string>() : this.GetCommandShortcuts("RefactorRename", "ZalbeLia")?.FirstOrDefault<string>();
            // Without a shortcut the hint asks the user to click instead.
            string hint = str != null ? string.Format(ZalbeLiaSR.ShortcutToPreviewChanges, (object)str) : ZalbeLiaSR.ClickToPreviewChanges;
            window.nDCY(hint);
        }

        private IEnumerable<string> GetCommandShortcuts(string commandName, string commandGroup)
        {
            // Each missing link in the chain (shortcut service, active scheme, table, command,
            // entry) returns null.
            IShortcutTable shortcutTable = ServiceManager.Shortcuts?.ActiveScheme?.ShortcutTables["TextEditor"];
            if (shortcutTable == null)
                return (IEnumerable<string>) null;
            ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
            if (command == null)
                return (IEnumerable<string>) null;
            IShortcutTableEntry entry = shortcutTable.FindEntry(command);
            if (entry == null)
                return (IEnumerable<string>) null;
            List<string> stringList = new List<string>()
            {
                entry.FirstKey.ToString()
            };
            // A two-key chord yields two strings, although UpdatePreviewHint shows only the first.
            if (entry.SecondKey != Keys.None)
                stringList.Add(entry.SecondKey.ToString());
            return (IEnumerable<string>) stringList;
        }

        private void OnRefactorRename()
        {
            // A second rename command while renaming opens the preview rather than starting a new
            // rename.
            if (this.IsEditingMode)
            {
                this.ShowPreviewDialog();
                return;
            }
            // Other windows are hidden before the rename at the caret begins.
            this.layoutManager.HideAllWindows();
            this.Rename(this.host.CaretPosition);
        }

        private void OnWindowClick(object sender, EventArgs e) => this.ShowPreviewDialog();

        private void OnPreviewCommand(ICommand command, ref CommandStatus status, object parameter) => this.ShowPreviewDialog();
    }
}
