/*
 * Drives an inline rename of the declaration under the caret. The RefactorRename command with no
 * rename active starts a background reference search at the caret, and operation_Completed
 * receives its result. It then inserts a snippet whose fields cover the declaration and its
 * references in the active document, records the old name and enters Renaming mode. Edits made
 * while renaming are grouped in one compound action. Escape, Undo or a snippet insertion cancel
 * that action. Ending editing finishes it and replaces the remaining references in other
 * documents. A second RefactorRename or a click on the info window rolls back the inline edits and
 * opens a preview dialog that renames the checked items instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using System.Drawing;
using DA = Devart.Shell.ApplicationResources.DebugAssert;
using Devart.SytaTor;
using Diag = Devart.Shell.Diagnostics;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.LanguageService;


namespace Devart.SytaTor.ZalbeLia.Refactor
{
    internal class RefactoringConroller : SnippetControllerBase, IDisposable
    {
        /// <summary>
        /// Created anew by each Rename call; OldName is filled when the snippet is inserted and
        /// NewName only once CanApply accepts a name.
        /// </summary>
        RenameOptions options;
        /// <summary>
        /// Set in operation_Completed; most methods here read it without a null check, so they rely
        /// on a search having completed first.
        /// </summary>
        RefactoringResult result;
        RefactoringEngine engine;
        /// <summary>
        /// Open from BeforeInsert until FinishCompoundAction cancels or finishes it, and null at
        /// all other times.
        /// </summary>
        ICompoundAction compoundAction;
        #region Constructor/Destructor
        public RefactoringConroller(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
            : base(container, host, environment, hostManager, layoutManager)
        {
            // Subscribes to the label click through a cast, so the base constructor must already
            // have created a ClickableInfoWindow as Window.
            InitializeWindow();
            engine = container.Resolve<RefactoringEngine>(environment);
        }

        public override void Dispose()
        {
            if (this.Window != null)
                ((ClickableInfoWindow)Window).LabelClick -= new EventHandler(window_LabelClick);
            base.Dispose();
        }
#endregion

        #region Properties
        protected override bool IsEditingMode
        {
            get { return hostManager.Mode == CompletionMode.Renaming; }
        }

        private string ActiveDocumentMoniker
        {
            get { return Shell.ServiceManager.Documents.ActiveDocument == null ? string.Empty : Shell.ServiceManager.Documents.ActiveDocument.Moniker; }
        }

        public override ZalbeLiaFeature Feature
        {
            get { return ZalbeLiaFeature.Refactoring; }
        }
        #endregion

        #region EventHandling
        /// <summary>
        /// Escape goes on to the base only while the info window is visible. RefactorRename answers
        /// 0 while a plain snippet is being edited and 500 otherwise. Every other event answers 500
        /// in Renaming mode and 0 outside it.
        /// </summary>
        protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
        {
            switch (eventArgs.EventId)
            {
                case "Escape":
                    if (!Window.Visible)
                        return 100;
                    break;
                case "RefactorRename":
                    if (hostManager.Mode == CompletionMode.SnippetEditing)
                        return 0;
                    return 500;
                default:
                    if (IsEditingMode)
                        return 500;
                    return 0;
            }
            return base.InnerPreviewEvent(eventArgs);
        }
        public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
        {
            // The base result is taken first, and the switch below may only overrule it: typing
            // events always report true.
            var result = base.ProcessEvent(eventArgs);
            switch (eventArgs.EventId)
            {
                case "CharTyping":
                case "CharTyped":
                    result = true;
                    break;
                case "RefactorRename":
                    OnRefactorRename();
                    break;
                case "MemberList":
                case "CompleteWord":
                case "Enter":
                    // Marked handled so that completion lists and Enter do not act while the
                    // rename field is being edited.
                    eventArgs.Handled = true;
                    break;
                case "InsertSnippet":
                    if (IsEditingMode)
                        FinishCompoundAction(eventArgs, true);
                    break;
            }
            // After every event in Renaming mode, the typed name is validated again. The hint is
            // hidden when the name is empty, fails validation (GetNewName returns null) or equals
            // the old name. Otherwise the hint is shown at the marker's start, but only while that
            // text is on screen.
            if (IsEditingMode)
            {
                var name = GetNewName();
                if (String.IsNullOrEmpty(name) || name == options.OldName)
                {
                    HideWindow();
                }
                else if (host.IsTextVisible(CurrentMarker.Span.Left, CurrentMarker.Span.Top))
                {
                    layoutManager.ShowWindow(Window, CurrentMarker.Span.Start, PositionType.TextRelative);
                }
            }
            return result;
        }

        protected override bool OnUndo(ZalbeLiaEventArgs eventArgs)
        {
            // The Undo event args are passed through, so FinishCompoundAction leaves the compound
            // action itself untouched and only ends editing.
            if (IsEditingMode)
                FinishCompoundAction(eventArgs, true);
            return base.OnUndo(eventArgs);
        }

        protected override bool OnEscape(ZalbeLiaEventArgs eventArgs)
        {
            // Escape always cancels, reverting every mirrored edit made during the rename.
            FinishCompoundAction(eventArgs, true);
            return base.OnEscape(eventArgs);
        }

        protected override bool OnScrollHost(ZalbeLiaEventArgs eventArgs)
        {
            // The hint is hidden once the marker scrolls out of view, and the scroll is never
            // reported as handled.
            if (Window.Visible)
                if (!host.IsTextVisible(CurrentMarker.Span.Left, CurrentMarker.Span.Top))
                    HideWindow();
            return false;
        }
        #endregion

        #region workflow methgods
        protected override void BeforeInsert()
        {
            base.BeforeInsert();
            // Everything the snippet mirrors into the references is grouped under this one action,
            // so a single Cancel undoes the whole inline rename.
            compoundAction = host.StartCompoundAction(ZalbeLiaSR.RefactoringController_CompoundActionName);
            UpdateWindowText();
        }

        protected override void StartEditingMode()
        {
            hostManager.Mode = CompletionMode.Renaming;
            base.StartEditingMode();
        }

        /// <summary>
        /// Unless the event is an Undo, it cancels (rollback) or commits the open compound action
        /// and clears the field. In every case it then ends the base editing mode and hides the
        /// hint, so it is safe to call when no action is open.
        /// </summary>
        void FinishCompoundAction(ZalbeLiaEventArgs eventArgs, bool rollback)
        {
            if (compoundAction != null)
            {
                if (eventArgs == null || eventArgs.EventId != "Undo")
                {
                    if (rollback)
                        compoundAction.Cancel();
                    else
                        compoundAction.Finish();
                    compoundAction = null;
                }
            }
            base.EndEditingMode();
            HideWindow();
        }

        protected override void EndEditingMode()
        {
            // Read before FinishCompoundAction runs base.EndEditingMode, so the check below uses
            // the mode the rename was in when ending began.
            bool isEditingMode1 = IsEditingMode;
            FinishCompoundAction(null, false);

            // Only active-document references were edited inline. The references in other
            // documents are replaced here, with one copy of the new name per address; for example,
            // three addresses produce a list of three identical names.
            if (isEditingMode1 && options.NewName != null && options.NewName != options.OldName)
            {
                var inAnotherDocument = result.Items.Where(item => item.Address.Moniker != ActiveDocumentMoniker);
                var objAddresses = inAnotherDocument.Select(item => item.Address).ToList<ITextAddress>();

                if (objAddresses.Count > 0)
                {
                    var replacements = Enumerable.Repeat(options.NewName, objAddresses.Count).ToList<string>();
                    FindReplaceUtils.ReplaceInFiles(objAddresses, replacements, false, false);
                }
            }
        }

        protected override void SetTextToReferencesInternal(string text)
        {
            // The text passed in is ignored. References receive the validated name instead, which
            // may be quoted by RefactoringEngine.Validate.
            base.SetTextToReferencesInternal(GetNewName());
            SetSnippetDataCursorPosition(host.CaretPosition);
        }


        /// <summary>
        /// Builds one macro entry per position of every substitution and pairs them with the old
        /// name and the caret's character offset.
        /// </summary>
        protected override SnippetGenerateResult GenerateSnippetResult(CodeSnippet snippet, Point startPoint)
        {
            int start = host.LineColumnToOffset(startPoint);
            var macrosItems = new List<SnippetMacros>();
            foreach (var substitution in snippet.Substitutions)
                foreach (var pos in substitution.Positions)
                    macrosItems.Add(new SnippetMacros(substitution.Id, pos.Position, pos.Length));
            int caretPos = host.LineColumnToOffset(host.CaretPosition);
            return new SnippetGenerateResult(options.OldName, caretPos, macrosItems);
        }

        protected override bool CanApply(ZalbeLiaEventArgs args)
        {
            string name = GetNewName();
            // Quotes are removed before the emptiness check, so a name that is only quote
            // characters is rejected like an empty one.
            if (String.IsNullOrEmpty(NameConverter.ClearQuotes(name)) || name == options.OldName)
            {
                Shell.ServiceManager.Messages.ShowMessage(host, ZalbeLiaSR.SpecifyNewName);
                return false;
            }
            options.NewName = name;
            // Only alias declarations are checked for a name clash; declining the confirmation
            // rolls the rename back.
            if (DeclarationType.Aliases.Contains(this.result.Declaration.Type))
            {
                if (engine.IsDuplicateDeclaration(result.Declaration, options.NewName))
                {
                    if (!Shell.ServiceManager.Messages.AskQuestion(host, String.Format(ProviderSR.RenameDuplicate, options.NewName)))
                    {
                        FinishCompoundAction(null, true);
                        return false;
                    }
                }
            }
            return true;
        }

        protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
        {
            // The check applies only to caret moves that did not change text. A non-zero result
            // from Contains ends editing, which applies the rename through EndEditingMode.
            if (!args.TextModified)
                if (CurrentMarker.Span.Contains(args.CaretPosition) != 0)
                    EndEditingMode();
            return true;
        }


        protected override void InsertSnippet(Point startPoint, Point endPoint)
        {
            base.InsertSnippet(startPoint, endPoint);
            SelectNext(true, false);
        }

        protected override bool OnTabPressed(ZalbeLiaEventArgs eventArgs)
        {
            // Tab applies the rename through the base apply logic instead of moving between
            // fields.
            return ApplyChanges(eventArgs);
        }
        #endregion

        #region Refactoring
        void Rename(Point position)
        {
            options = new RenameOptions { ShowPreview = true };
            var operation = new RefactoringProgressOperation(engine, environment, position, options);
            operation.Completed += new EventHandler<AsyncOperationEventArgs>(operation_Completed);
            // The search runs as a shell progress operation, and its result arrives later in
            // operation_Completed rather than here.
            Shell.ServiceManager.Commands.InvokeCommand("StartProgressOperation", "TextEditor", operation);
        }

        /// <summary>
        /// Gathers only the items still checked for renaming and pairs each with the same new name,
        /// across all documents in one call.
        /// </summary>
        void RenameAll()
        {
            var objAddresses = new List<ITextAddress>(result.Items.Count());
            List<string> newNames = new List<string>(result.Items.Count());
            foreach (var i in result.Items)
            {
                if (i.PerformRenaming)
                {
                    objAddresses.Add(i.Address);
                    newNames.Add(options.NewName);
                }
            }
            FindReplaceUtils.ReplaceInFiles(objAddresses, newNames, false, false);
        }

        Point GetNewCaretPosition(string inputedName)
        {
            int shift = result.Items.Where(i => i.Address.Moniker == ActiveDocumentMoniker && i.Address.TextSpan.Top == host.CaretPosition.Y && i.Address.TextSpan.Left < CurrentMarker.Span.Left).Sum(i => options.NewName.Length - i.Address.TextSpan.Size.Width);
            shift += CurrentMarker.Span.Right - host.CaretPosition.X;
            return new Point(host.CaretPosition.X + shift, host.CaretPosition.Y);
        }

        void InsertRenameSnippet()
        {
            // Only references in the active document become snippet fields, and the old name is
            // read from the editor text the snippet spans.
            CodeRefactoringSnippet snippet = new CodeRefactoringSnippet(host, result.Declaration, result.Items.Where(r => r.Address.Moniker == ActiveDocumentMoniker));
            options.OldName = host.GetTextInRange(snippet.Start, snippet.End);
            InsertSnippet(snippet, snippet.Start, snippet.End);
        }

        string GetNewName()
        {
            try
            {
                // Returns null when there is no marker. If validation throws, the rename is rolled
                // back and null is returned.
                return CurrentMarker == null? null : engine.Validate(host.GetTextInRange(CurrentMarker.Span.Start, CurrentMarker.Span.End), result.Declaration.Type);
            }
            catch
            {
                if (IsEditingMode)
                    FinishCompoundAction(null, true);
            }
            return null;
        }

        Point GetNewCaretPosition()
        {
            // Predicts where the caret belongs after all items are renamed. Each earlier item on
            // the caret's line in the active document moves it by the new length minus that item's
            // width, and the caret is then taken to the marker's right end. Example: caret X 10,
            // marker Right 12, one earlier item of width 3 and a 5-letter new name give shift 2 +
            // 2 = 4, so X becomes 14.
            int shift = result.Items.Where(i => i.Address.Moniker == ActiveDocumentMoniker
                    && i.Address.TextSpan.Top == host.CaretPosition.Y
                    && i.Address.TextSpan.Left < CurrentMarker.Span.Left)
                .Sum(i => options.NewName.Length - i.Address.TextSpan.Size.Width);
            shift += CurrentMarker.Span.Right - host.CaretPosition.X;

            return new Point(host.CaretPosition.X + shift, host.CaretPosition.Y);
        }


        void ShowPreview()
        {
            if (!CanApply(null))
                return;

            // Computed while the marker and caret still reflect the inline edit, before the
            // rollback below discards it.
            Point point = GetNewCaretPosition();
            // The inline edits are reverted so that RenameAll replaces the original text
            // everywhere, including in the active document.
            FinishCompoundAction(null, true);
            using (CodeRefactorPreviewForm previewForm = new CodeRefactorPreviewForm(Container, options, result.Items))
            {
                if (previewForm.ShowDialog() == DialogResult.OK)
                    try
                    {
                        RenameAll();
                    }
                    finally
                    {
                        // The caret is repositioned even if RenameAll throws.
                        host.CaretPosition = point;
                    }
            }
        }
        #endregion

        #region Window staff

        void InitializeWindow()
        {
            (Window as ClickableInfoWindow).LabelClick += new EventHandler(window_LabelClick);
        }
        /// <summary>
        /// Uses a registered IShortcutProvider when there is one and falls back to the local lookup
        /// otherwise. Only the first key string is shown; with no shortcut, the hint asks for a
        /// click instead.
        /// </summary>
        void UpdateWindowText()
        {
            var infoWindow = (ClickableInfoWindow)Window;
            string shortcutString;
            IShortcutProvider sp = null;
            if (Shell.ServiceManager.IsServiceRegistered<IShortcutProvider>())
                sp = Shell.ServiceManager.GetService<IShortcutProvider>();

            if (sp != null)
                shortcutString = sp.GetShortcutString("RefactorRename", "ZalbeLia")?.FirstOrDefault();
            else
                shortcutString = GetShortcutString("RefactorRename", "ZalbeLia")?.FirstOrDefault();

            if (shortcutString != null)
                infoWindow.DisplayText = String.Format(ZalbeLiaSR.ShortcutToPreviewChanges, shortcutString);
            else
                infoWindow.DisplayText = ZalbeLiaSR.ClickToPreviewChanges;
        }
        /// <summary>
        /// Returns null at the first missing link in the chain: shortcut manager, active scheme,
        /// TextEditor table, command, entry. Otherwise it lists the first key, plus the second key
        /// when it is not Keys.None.
        /// </summary>
        IEnumerable<string> GetShortcutString(string commandName, string commandGroup)
        {
            IShortcutManager shortcutManager = Shell.ServiceManager.Shortcuts;
            if (shortcutManager == null)
                return null;
            IShortcutScheme scheme = shortcutManager.ActiveScheme;
            if (scheme == null)
                return null;
            IShortcutTable table = scheme.ShortcutTables["TextEditor"];
            if (table == null)
                return null;
            ICommand command = Shell.ServiceManager.Commands.FindCommand(commandName, commandGroup);
            if (command == null)
                return null;
            IShortcutTableEntry tableEntry = table.FindEntry(command);
            if (tableEntry == null)
                return null;
            var list = new List<string> { tableEntry.FirstKey.ToString() };
            if (tableEntry.SecondKey != Keys.None)
                list.Add(tableEntry.SecondKey.ToString());
            return list;
        }
        #endregion

        #region commands
        /// <summary>
        /// Toggles by mode: during a rename it opens the preview, otherwise it closes other windows
        /// and starts a new search at the caret. It always returns false.
        /// </summary>
        bool OnRefactorRename()
        {
            if (IsEditingMode)
            {
                ShowPreview();
            }
            else
            {
                layoutManager.HideAllWindows();
                Rename(host.CaretPosition); 
            }
            return false;
        }
        #endregion

        #region handlers
        void window_LabelClick(object sender, EventArgs e)
        {
            ShowPreview();
        }
        /// <summary>
        /// The handler detaches itself before anything else. A cancelled search is ignored, and a
        /// missing result or a failing snippet insertion both show the same no-symbol message.
        /// </summary>
        private void operation_Completed(object sender, AsyncOperationEventArgs e)
        {
            IAsyncOperation operation = (IAsyncOperation)sender;
            operation.Completed -= new EventHandler<AsyncOperationEventArgs>(operation_Completed);
            if (operation.CancelRequested)
                return;

            result = e.Parameter as RefactoringResult;
            if (result != null)
            {
                try
                {
                    InsertRenameSnippet();
                }
                catch
                {
                    Shell.ServiceManager.Messages.ShowCustomMessage(host, ZalbeLiaSR.NoSymbolToRename, null, new[] { Shell.GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Asterisk);
                }
            }
            else
            {
                Shell.ServiceManager.Messages.ShowCustomMessage(host, ZalbeLiaSR.NoSymbolToRename, null, new[] { Shell.GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Asterisk);
            }

        }
        #endregion
    }
}
