/*
 * Drives an inline rename of a script object inside the editor as a snippet session. The rename
 * command resolves references behind a progress dialog. It then inserts a snippet whose markers
 * cover the references in the active document and opens a compound action. While renaming, text
 * typed in the marker is validated into a new name, and a hint window offering a preview follows
 * the marker. Ending the session rolls back or finishes the compound action. A committed rename
 * also replaces the name at references in other documents. The preview path rolls back instead and
 * applies the changes the preview dialog returns.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
namespace j6
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Devart.SytaTor;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
    using Devart.SytaTor.ZalbeLia.Core.Features.Refactoring;
    using Devart.SytaTor.ZalbeLia.Refactor;
    using Devart.Shell;
    using Devart.Shell.Common.Utils;
    using Devart.Shell.LanguageService;

    internal sealed partial class RenameController : SnippetControllerBase
    {
        /// <summary>
        /// Resolved with the environment descriptor as its argument; it finds the symbol and its
        /// references at a position and checks for duplicate declarations.
        /// </summary>
        private readonly IRefactoringEngine refactoringEngine;
        private readonly IRefactoringHelper refactoringHelper;
        /// <summary>
        /// Replaced at the start of each rename; OldName comes from the snippet text, and NewName
        /// is set in CanApply or RenameTo.
        /// </summary>
        private RenameOptions renameOptions;
        /// <summary>
        /// Result of the reference search; null means no symbol was found at the position.
        /// </summary>
        private RefactoringViewModel viewModel;

        public RenameController(IIocContainer i, IZalbeLiaWindowHost w, IZalbeLiaEnvironmentDescriptor e, IHostManager h, LayoutManager m) : base(i, w, e, h, m)
        {
            // Hooks the hint window's click and its RefactorRename command to the preview path.
            this.InitializeWindow();
            this.refactoringHelper = i.Resolve<IRefactoringHelper>();
            this.refactoringEngine = i.Resolve<IRefactoringEngine>(new object[] { e });
        }

        /// <summary>
        /// Derived from the host manager's mode on each read, not stored here.
        /// </summary>
        protected override bool IsEditingMode => this.hostManager.Mode == CompletionMode.Renaming;

        private string ActiveDocumentMoniker => ServiceManager.Documents.ActiveDocument?.Moniker ?? string.Empty;

        public override ZalbeLiaFeature Feature => ZalbeLiaFeature.Rename;

        /// <summary>
        /// Escape returns 100 only while renaming with the hint hidden. RefactorRename returns 500
        /// unless the mode is snippet editing, where it returns 0. Any other event returns 500
        /// while renaming and 0 otherwise. So only Escape, when not claimed, reaches the base.
        /// </summary>
        protected override int InnerPreviewEvent(ZalbeLiaEventArgs e)
        {
            switch (e.EventId)
            {
                // Escape is claimed only while renaming and the preview hint window is hidden;
                // when it is shown, the base handling decides.
                case "Escape":
                    if (this.IsEditingMode && !Window.Visible)
                    {
                        return 100;
                    }
                    break;
                case "RefactorRename":
                    if (this.hostManager.Mode != CompletionMode.SnippetEditing)
                    {
                        return 500;
                    }
                    return 0;
                default:
                    if (!this.IsEditingMode)
                    {
                        return 0;
                    }
                    return 500;
            }
            return base.InnerPreviewEvent(e);
        }

        public override bool ProcessEvent(ZalbeLiaEventArgs e)
        {
            // The base runs first, and its result is returned, except for character events, which
            // are forced to true.
            var result = base.ProcessEvent(e);
            switch (e.EventId)
            {
                case "RefactorRename":
                    // Opens the preview while renaming; otherwise it starts a new rename at the
                    // caret.
                    this.OnRefactorRename();
                    e.Handled = true;
                    break;
                case "CompleteWord":
                case "Enter":
                case "MemberList":
                    e.Handled = true;
                    break;
                case "CharTyped":
                case "CharTyping":
                    result = true;
                    break;
                case "InsertSnippet":
                    // Inserting a snippet during a rename rolls the rename back first.
                    if (this.IsEditingMode)
                    {
                        this.FinishEditing(e, true);
                    }
                    break;
            }
            // After each event while renaming, the hint is hidden when the marker text is empty or
            // still the old name. Otherwise it is shown at the marker start, but only if that
            // point is on screen. For example, old name "Foo" with marker text "Foo" hides the
            // hint, and "Foo2" shows it.
            if (this.IsEditingMode)
            {
                var s = this.GetNewName();
                if (string.IsNullOrEmpty(s) || s == this.renameOptions.OldName)
                {
                    this.HideWindow();
                }
                else if (this.host.IsTextVisible(this.CurrentMarker.Span.Left, this.CurrentMarker.Span.Top))
                {
                    this.layoutManager.ShowWindow(this.Window, this.CurrentMarker.Span.Start, PositionType.TextRelative);
                }
            }
            return result;
        }

        protected override bool OnUndo(ZalbeLiaEventArgs e)
        {
            // Ends the session without rollback, because FinishEditing leaves the compound action
            // untouched for Undo events.
            if (this.IsEditingMode)
            {
                this.FinishEditing(e, true);
            }
            return base.OnUndo(e);
        }

        protected override bool OnEscape(ZalbeLiaEventArgs e)
        {
            // Escape always discards the typed name before the base handling.
            this.FinishEditing(e, true);
            return base.OnEscape(e);
        }

        protected override bool OnScrollHost(ZalbeLiaEventArgs e)
        {
            // Only hides the hint; ProcessEvent shows it again on a later event once the marker is
            // visible.
            if (this.Window.Visible && !this.host.IsTextVisible(this.CurrentMarker.Span.Left, this.CurrentMarker.Span.Top))
            {
                this.HideWindow();
            }
            return false;
        }

        protected override void BeforeInsert()
        {
            base.BeforeInsert();
            // The compound action opened here is closed in FinishEditing, either rolled back or
            // finished.
            this.host.StartCompoundAction(ZalbeLiaSR.RefactoringController_CompoundActionName);
            this.UpdateWindowHint();
        }

        protected override void StartEditingMode()
        {
            // The mode is set before the base runs, so IsEditingMode is already true during it.
            this.hostManager.Mode = CompletionMode.Renaming;
            base.StartEditingMode();
        }

        private void FinishEditing(ZalbeLiaEventArgs e, bool rollback)
        {
            // For an Undo event the compound action is left as is. Otherwise rollback discards the
            // typed text and finish keeps it.
            if (e == null || e.EventId != "Undo")
            {
                if (rollback)
                {
                    this.host.RollbackCompoundAction();
                }
                else
                {
                    this.host.FinishCompoundAction();
                }
            }
            // Calls the base directly rather than the override, so ending here never triggers the
            // cross-document replace.
            base.EndEditingMode();
            this.HideWindow();
        }

        protected override void EndEditingMode()
        {
            // Read before FinishEditing, so the check reflects the state on entry rather than
            // after editing ends.
            var wasModed = this.IsEditingMode;
            // Finishes the compound action, keeping the edits made in the active document.
            this.FinishEditing(null, false);
            if (wasModed && this.renameOptions.NewName != null && this.renameOptions.NewName != this.renameOptions.OldName)
            {
                // Only references outside the active document are collected, compared by plain
                // moniker. Each address gets its own copy of the new name; for example, three
                // addresses give three copies of NewName.
                var addrs = this.viewModel.Locations.Where(IsInOtherDocument).Select(CreateAddress).ToList();
                if (addrs.Count > 0)
                {
                    FindReplaceUtils.ReplaceInFiles(
                        addrs, Enumerable.Repeat(this.renameOptions.NewName, addrs.Count).ToList(), false, false);
                }
            }
        }

        protected override void SetTextToReferencesInternal(string v)
        {
            // The argument is ignored: the validated marker text is pushed to the references, then
            // the caret position is recorded.
            base.SetTextToReferencesInternal(this.GetNewName());
            this.SetSnippetDataCursorPosition(this.host.CaretPosition);
        }

        protected override SnippetGenerateResult GenerateSnippetResult(CodeSnippet s, Point p)
        {
            // Flattens substitutions into one macro per position. For example, one substitution
            // with three positions gives three macros sharing its id.
            var macros = new List<SnippetMacros>();
            foreach (var substitution in s.Substitutions)
            {
                foreach (var pos in substitution.Positions)
                {
                    macros.Add(new SnippetMacros(substitution.Id, pos.Position, pos.Length));
                }
            }

            // Uses the old name as text and the caret converted to an offset.
            return new SnippetGenerateResult(this.renameOptions.OldName, this.host.LineColumnToOffset(this.host.CaretPosition), macros);
        }

        protected override bool CanApply(ZalbeLiaEventArgs e)
        {
            var n = this.GetNewName();
            // Rejects a name that is empty after ClearQuotes or equal to the old name, and keeps
            // the session open.
            if (string.IsNullOrEmpty(NameConverter.ClearQuotes(n)) || n == this.renameOptions.OldName)
            {
                ServiceManager.Messages.ShowInformation((IWin32Window)this.host, ZalbeLiaSR.SpecifyNewName);
                return false;
            }
            // Stored before the duplicate check, so it stays set even if the user declines below.
            this.renameOptions.NewName = n;

            // The engine is asked about duplicates only for path types listed in
            // DeclarationType.Aliases.
            var duplicate = DeclarationType.Aliases.Contains(this.viewModel.Path.Type);
            if (duplicate)
            {
                duplicate = this.refactoringEngine.IsDuplicateDeclaration(this.viewModel.Path, this.renameOptions.NewName);
            }
            // Declining the duplicate question rolls back and ends the session; accepting lets the
            // apply continue.
            if (duplicate && !ServiceManager.Messages.AskQuestion((IWin32Window)this.host, string.Format(ProviderSR.RenameDuplicate, this.renameOptions.NewName)))
            {
                this.FinishEditing(null, true);
                return false;
            }
            return true;
        }

        protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs e)
        {
            // Moving the caret out of the marker without typing ends the rename and commits it; the caret moves of
            // the rename's own replace (IgnoreTextChanges set by the event that runs it) do not.
            if (!e.TextModified && !this.IgnoreTextChanges && this.CurrentMarker.Span.Contains(e.CaretPosition) != 0)
            {
                // Commits through the override, so references in other documents are replaced too
                // when a new name was set.
                this.EndEditingMode();
            }
            return true;
        }

        protected override void InsertSnippet(Point startPoint, Point endPoint, bool needReplaceText = true)
        {
            base.InsertSnippet(startPoint, endPoint, needReplaceText);
            this.SelectNext(true, false);
        }

        protected override bool OnTabPressed(ZalbeLiaEventArgs e)
        {
            // Tab applies the changes rather than moving between markers, and is always reported
            // as handled.
            this.ApplyChanges(e);
            return true;
        }

        private void Rename(Point position)
        {
            this.renameOptions = new RenameOptions { ShowPreview = true };
            ServiceManager.Analytics.TrackFeature("Refactor.RenameScriptObject");
            var dialog = new ProgressDialog(ZalbeLiaSR.ResolvingReferencesMessage);
            // FindReferences is async void and returns at its first await, and its finally always
            // sets DialogResult to OK. When it ends without waiting, the result is already OK and
            // no dialog appears. Otherwise ShowDialog blocks until that assignment closes the
            // modal form.
            this.FindReferences(position, dialog);
            if (dialog.DialogResult != DialogResult.OK)
            {
                dialog.ShowDialog();
                // Mono gives the keyboard back to no window when the dialog closes: the editor takes it, for the session's keys.
                Control.FromChildHandle(this.host.Handle)?.Focus();
            }
        }

        private async void FindReferences(Point position, ProgressDialog dialog)
        {
            var c = (IDbEditorSource)this.host.EditorSource;
            try
            {
                c.ParseAsync();
                // Stops when the dialog was cancelled or when a syntax error message was shown.
                if (dialog.DialogResult != DialogResult.Cancel && !ZalbeLiaExtensionUtils.TryShowSyntaxErrorMessage(this.host, ZalbeLiaSR.RefactoringImpossibleDueToError))
                {
                    dialog.Style = ProgressBarStyle.Marquee;
                    var r = await this.refactoringEngine.FindAsync(position);
                    // Assigned even when the dialog was cancelled during the search.
                    this.viewModel = r;
                    if (dialog.DialogResult != DialogResult.Cancel)
                    {
                        if (this.viewModel != null)
                        {
                            try
                            {
                                // A failure while inserting shows the same message as a missing
                                // symbol.
                                this.InsertRenameSnippet();
                            }
                            catch
                            {
                                ServiceManager.Messages.ShowMessage(
                                    (IWin32Window)this.host,
                                    ZalbeLiaSR.NoSymbolToRename,
                                    null,
                                    new[] { GlossaryRes.OkButton },
                                    0,
                                    0,
                                    MessageIcon.Information);
                            }
                        }
                        else
                        {
                            ServiceManager.Messages.ShowMessage(
                                (IWin32Window)this.host,
                                ZalbeLiaSR.NoSymbolToRename,
                                null,
                                new[] { GlossaryRes.OkButton },
                                0,
                                0,
                                MessageIcon.Information);
                        }
                    }
                }
            }
            finally
            {
                dialog.DialogResult = DialogResult.OK;
            }
        }

        private void InsertRenameSnippet()
        {
            // Only locations in the active document become snippet markers; the others are
            // replaced when editing ends.
            var s = new CodeRefactoringSnippet(
                this.host, this.viewModel.Path.Name, this.viewModel.Locations.Where(IsInActiveDocument).Select(CreateSnippetAddress).ToList());

            // Taken from the document text between the snippet bounds rather than from Path.Name.
            this.renameOptions.OldName = this.host.GetTextInRange(s.Start, s.End);
            this.InsertSnippet(s, s.Start, s.End);
        }

        internal void RenameTo(string s)
        {
            // Renames without a session: it waits on the search while pumping messages, validates
            // the name for the symbol's type, and passes the items to bYi. Nothing happens when no
            // symbol is found.
            this.renameOptions = new RenameOptions { ShowPreview = false };
            var t = this.refactoringEngine.FindAsync(this.host.CaretPosition);
            t.WaitWithPumping();
            this.viewModel = t.Result;

            if (this.viewModel != null)
            {
                var items = this.Container.Resolve<IRefactoringHelper>().GetRefactorItems(this.viewModel).Cast<CodeRefactorItem>().ToList();
                this.renameOptions.NewName = this.refactoringHelper.Validate(s, this.viewModel.Path.Type);
                this.bYi(items);
            }
        }

        private string GetNewName()
        {
            try
            {
                if (this.CurrentMarker == null)
                {
                    return null;
                }
                // Validation may throw; the catch below handles it.
                return this.refactoringHelper.Validate(
                    this.host.GetTextInRange(this.CurrentMarker.Span.Start, this.CurrentMarker.Span.End), this.viewModel.Path.Type);
            }
            catch
            {
                // Any failure ends an active session with rollback and yields null, and
                // ProcessEvent treats null by hiding the hint.
                if (this.IsEditingMode)
                {
                    this.FinishEditing(null, true);
                }
                return null;
            }
        }

        private Point GetCaretPositionAfterRename()
        {
            // Adds the growth of references left of the marker on the caret line to the distance
            // from the caret to the marker's right edge. For example, with the caret at X=10,
            // marker Right=11, and one earlier reference of width 3 renamed to 5 characters, the
            // offset is 2+1=3, so X becomes 13. This relies on NewName having been set by
            // CanApply.
            var inlineOffset = this.viewModel.Locations.Where(IsLocatedInActiveDocument).Where(IsBeforeMarkerOnCaretLine).Sum(GetLengthDelta);
            inlineOffset += this.CurrentMarker.Span.Right - this.host.CaretPosition.X;

            return new Point(this.host.CaretPosition.X + inlineOffset, this.host.CaretPosition.Y);
        }

        private void PreviewChanges()
        {
            if (this.CanApply(null))
            {
                // Computed while the marker still holds the typed name, before the rollback
                // changes the spans.
                var oldPoint = this.GetCaretPositionAfterRename();
                // Rollback restores the original text; the preview dialog's items are applied
                // through bYi instead.
                this.FinishEditing(null, true);
                using (var model = new Devart.SytaTor.ZalbeLia.Refactor.RenameController(this.Container, this.renameOptions, this.viewModel))
                using (var frm = new RefactorPreviewForm(model, this.renameOptions))
                {
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            this.bYi(model.AllRefactorItems);
                        }
                        finally
                        {
                            // The caret is restored even if applying the items throws.
                            this.host.CaretPosition = oldPoint;
                        }
                    }
                }
            }
        }

        private void InitializeWindow()
        {
            // Window is cast to SnippetWindow, which throws if it is another type.
            var wnd = (Devart.SytaTor.ZalbeLia.UI.Snippets.SnippetWindow)this.Window;

            wnd.Click += this.OnPreviewClick;
            wnd.RegisterCommandHandlers("RefactorRename", "ZalbeLia", this.OnPreviewCommand, null);
        }

        private void UpdateWindowHint()
        {
            var wnd = (Devart.SytaTor.ZalbeLia.UI.Snippets.SnippetWindow)this.Window;
            // A registered shortcut provider is preferred; otherwise the editor's shortcut table
            // is read.
            Devart.Shell.Compare.IShortcutProvider shortcutProvider = null;
            if (ServiceManager.IsServiceRegistered<Devart.Shell.Compare.IShortcutProvider>())
            {
                shortcutProvider = ServiceManager.GetService<Devart.Shell.Compare.IShortcutProvider>();
            }
            var shortcutKeyName = (shortcutProvider != null
                                       ? new[] { shortcutProvider.GetShortcutString("RefactorRename", "ZalbeLia") }
                                       : this.GetShortcutKeys("RefactorRename", "ZalbeLia"))?.FirstOrDefault();
            // Only the first binding is shown; when none is found, the click hint text is used
            // instead.
            wnd.Text = (shortcutKeyName != null ? string.Format(ZalbeLiaSR.ShortcutToPreviewChanges, shortcutKeyName) : ZalbeLiaSR.ClickToPreviewChanges);
        }

        private IEnumerable<string> GetShortcutKeys(string commandString, string commandGroup)
        {
            // Returns null when the shortcut table, the command or its entry is missing.
            var table = ServiceManager.Shortcuts?.ActiveScheme?.ShortcutTables["TextEditor"];
            if (table == null)
            {
                return null;
            }
            var cmd = ServiceManager.Commands.FindCommand(commandString, commandGroup);
            if (cmd == null)
            {
                return null;
            }
            var entry = table.FindEntry(cmd);
            if (entry == null)
            {
                return null;
            }
            var bindings = new List<string>
            {
                entry.FirstKey.ToString()
            };
            // The second key is added only when one is bound.
            if (entry.SecondKey != Shortcut.None)
            {
                bindings.Add(entry.SecondKey.ToString());
            }
            return bindings;
        }

        private void OnRefactorRename()
        {
            if (this.IsEditingMode)
            {
                this.PreviewChanges();
            }
            else
            {
                // Other windows are hidden before the new rename starts.
                this.layoutManager.HideAllWindows();
                this.Rename(this.host.CaretPosition);
            }
        }

        private void OnPreviewClick(object sender, EventArgs e)
        {
            this.PreviewChanges();
        }

        private void OnPreviewCommand(ICommand command, ref CommandStatus status, object parameter)
        {
            this.PreviewChanges();
        }

        /// <summary>
        /// Uses only the location's moniker, whereas the active-document tests below prefer a
        /// ProjectLocation's file moniker.
        /// </summary>
        private bool IsInOtherDocument(IScriptLocation l) => ((ILocation)l).Moniker != this.ActiveDocumentMoniker;

        private ITextAddress CreateAddress(IScriptLocation a) => this.refactoringHelper.CreateAddress(this.viewModel.Path, a);

        /// <summary>
        /// For a ProjectLocation the file moniker is compared; for any other location, its moniker.
        /// </summary>
        private bool IsInActiveDocument(IScriptLocation l) => ((l as ProjectLocation)?.FileMoniker ?? ((ILocation)l).Moniker) == this.ActiveDocumentMoniker;

        private ITextAddress CreateSnippetAddress(IScriptLocation a) => this.refactoringHelper.CreateAddress(this.viewModel.Path, a);

        private bool IsLocatedInActiveDocument(IScriptLocation l) => ((l as ProjectLocation)?.FileMoniker ?? ((ILocation)l).Moniker) == this.ActiveDocumentMoniker;

        /// <summary>
        /// Selects references on the caret's line that start left of the current marker.
        /// </summary>
        private bool IsBeforeMarkerOnCaretLine(IScriptLocation l) => l.Span.Top == this.host.CaretPosition.Y && l.Span.Left < this.CurrentMarker.Span.Left;

        /// <summary>
        /// Positive when the new name is longer; for example, "Customers" (9) replacing a span of
        /// width 8 gives 1.
        /// </summary>
        private int GetLengthDelta(IScriptLocation l) => this.renameOptions.NewName.Length - l.Span.Size.Width;
    }
}
