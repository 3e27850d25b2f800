/*
 * Runs inline rename in the editor. The rename command parses the code and finds references behind
 * a progress dialog. It then inserts a snippet whose fields cover the references in the active
 * document, inside one compound action opened by BeforeInsert. While the host mode is Renaming,
 * typing edits every field and the window offers a preview. Escape, undo or rejected input roll
 * the compound action back. Ending editing normally commits it and rewrites the other documents
 * through ReplaceInFiles. The preview rolls back the inline edits and applies the rename to every
 * chosen item at once. RenameSilently does the find and replace with no UI.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.ZalbeLia
{
  internal sealed class RefactoringController : SnippetControllerBase
  {
    readonly RefactoringEngine refactoringEngine;
    /// <summary>
    /// Recreated for each rename; OldName comes from the inserted snippet's text, NewName is set by
    /// CanApply or RenameSilently.
    /// </summary>
    RenameOptions renameOptions;
    /// <summary>
    /// Null after a failed or cancelled lookup, after syntax errors, or when the snippet cannot be
    /// inserted; most editing paths dereference it.
    /// </summary>
    RefactoringResult refactoringResult;

    public RefactoringController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager manager, LayoutManager layoutManager)
      : base(container, host, environment, manager, layoutManager)
    {
      // Window already exists here because the base constructor created it, so the event wiring
      // can run before the engine is resolved.
      SubscribeWindowEvents();

      refactoringEngine = container.Resolve<RefactoringEngine>(environment);
    }

    public override void Dispose()
    {
      if (Window != null)
      {
        ((IRefactoringWindow) Window).Cancel -= new EventHandler(Window_Cancel);
      }

      base.Dispose();
    }

    protected override bool IsEditingMode
    {
      get
      {
        // Only StartEditingMode sets Renaming, so this is true only between snippet insertion and
        // the end of editing.
        return hostManager.Mode == CompletionMode.Renaming;
      }
    }

    string ActiveDocumentMoniker
    {
      get
      {
        if (ServiceManager.Documents.ActiveDocument != null)
        {
          return ServiceManager.Documents.ActiveDocument.Moniker;
        }

        // With no active document the moniker is empty, so filters against it match only items
        // whose moniker is empty.
        return string.Empty;
      }
    }

    public override ZalbeLiaFeature Feature
    {
      get
      {
        return ZalbeLiaFeature.Refactoring;
      }
    }

    protected override int InnerPreviewEvent(ZalbeLiaEventArgs e)
    {
      // Escape returns 100 only while the window is hidden and otherwise defers to the base.
      // RefactorRename returns 500 unless the host is editing a snippet. Every other event returns
      // 500 during renaming and 0 otherwise.
      switch (e.EventId)
      {
        case "Escape":
          if (!Window.Visible)
          {
            return 100;
          }

          break;
        case "RefactorRename":
          if (hostManager.Mode != CompletionMode.SnippetEditing)
          {
            return 500;
          }

          return 0;
        default:
          if (IsEditingMode)
          {
            return 500;
          }

          return 0;
      }

      return base.InnerPreviewEvent(e);
    }

    public override bool ProcessEvent(ZalbeLiaEventArgs e)
    {
      // The base result is kept except for typing events, which always report true.
      var result = base.ProcessEvent(e);

      switch (e.EventId)
      {
        case "CharTyping":
        case "CharTyped":
          result = true;
          break;
        case "RefactorRename":
          OnRefactorRename();
          e.Handled = true;
          break;
        case "CompleteWord":
        case "Enter":
        case "MemberList":
          e.Handled = true;
          break;
        case "InsertSnippet":
          if (IsEditingMode)
          {
            FinishEditing(e, true);
          }

          break;
      }

      // After each event in renaming mode, the window hides while the name is empty or unchanged;
      // otherwise it is shown at the marker start if that text is on screen.
      if (IsEditingMode)
      {
        var text = GetNewName();
        if (string.IsNullOrEmpty(text) || text == renameOptions.OldName)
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

    protected override bool OnUndo(ZalbeLiaEventArgs e)
    {
      if (IsEditingMode)
      {
        FinishEditing(e, true);
      }

      return base.OnUndo(e);
    }

    protected override bool OnEscape(ZalbeLiaEventArgs e)
    {
      // Escape always rolls back the inline edits before the base handles the key.
      FinishEditing(e, true);
      return base.OnEscape(e);
    }

    protected override bool OnScrollHost(ZalbeLiaEventArgs e)
    {
      if (Window.Visible && !host.IsTextVisible(CurrentMarker.Span.Left, CurrentMarker.Span.Top))
      {
        HideWindow();
      }

      return false;
    }

    protected override void BeforeInsert()
    {
      base.BeforeInsert();

      // Opening the compound action before the snippet goes in lets one rollback remove both the
      // snippet and everything typed into it.
      host.StartCompoundAction(ZalbeLiaSR.RefactoringController_CompoundActionName);

      UpdatePreviewText();
    }

    protected override void StartEditingMode()
    {
      hostManager.Mode = CompletionMode.Renaming;
      base.StartEditingMode();
    }

    void FinishEditing(ZalbeLiaEventArgs e, bool rolbackChanges)
    {
      // On an Undo event the compound action is neither rolled back nor finished here; OnUndo then
      // passes the event to the base.
      if (e == null || e.EventId != "Undo")
      {
        if (rolbackChanges)
        {
          host.RollbackCompoundAction();
        }
        else
        {
          host.FinishCompoundAction();
        }
      }

      // Calls the base method directly, not the override, so no cross-file replacement runs and
      // the override is not re-entered.
      base.EndEditingMode();
      HideWindow();
    }

    protected override void EndEditingMode()
    {
      // Read before FinishEditing, which ends editing through the base, so the cross-file step
      // depends on the state at entry.
      var isEditingMode = IsEditingMode;

      FinishEditing(null, false);

      if (isEditingMode && renameOptions.NewName != null && renameOptions.NewName != renameOptions.OldName)
      {
        // The active document already holds the committed inline edits; only references in other
        // documents still need replacing.
        var items = refactoringResult.Items.Where(item => item.Address.Moniker != ActiveDocumentMoniker)
          .Select(item => item.Address).ToList();

        if (items.Count > 0)
        {
          FindReplaceUtils.ReplaceInFiles(items, items.Select(item => renameOptions.NewName).ToList(), false, false);
        }
      }
    }

    protected override void SetTextToReferencesInternal(string newText)
    {
      // The text passed in is ignored in favour of the validated marker text.
      base.SetTextToReferencesInternal(GetNewName());
      SetSnippetDataCursorPosition(host.CaretPosition);
    }

    protected override SnippetGenerateResult GenerateSnippetResult(CodeSnippet snippet, Point endPoint)
    {
      host.LineColumnToOffset(endPoint);

      var snippetMacroses = new List<SnippetMacros>();
      // Flattens substitutions into one macro per position; a substitution found at three places
      // yields three macros with the same id.
      foreach (var substitution in snippet.Substitutions)
      {
        foreach (var match in substitution.Positions)
        {
          snippetMacroses.Add(new SnippetMacros(substitution.Id, match.Position, match.Length));
        }
      }

      return new SnippetGenerateResult(renameOptions.OldName, host.LineColumnToOffset(host.CaretPosition), snippetMacroses);
    }

    protected override bool CanApply(ZalbeLiaEventArgs args)
    {
      var str = GetNewName();
      // A name that is empty once its quotes are removed, or that equals OldName, is rejected with
      // a message.
      if (string.IsNullOrEmpty(NameConverter.ClearQuotes(str)) || str == renameOptions.OldName)
      {
        ServiceManager.Messages.ShowInformation(host, ZalbeLiaSR.SpecifyNewName);
        return false;
      }

      renameOptions.NewName = str;
      // For alias declarations, a duplicate name needs the user's consent; declining rolls back
      // the inline edits and refuses to apply.
      if (DeclarationType.Aliases.Contains(refactoringResult.Declaration.Type) && refactoringEngine.IsDuplicateDeclaration(refactoringResult.Declaration, renameOptions.NewName) && !ServiceManager.Messages.AskQuestion(host, string.Format(ProviderSR.RenameDuplicate, renameOptions.NewName)))
      {
        FinishEditing(null, true);
        return false;
      }
      return true;
    }

    protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
    {
      // Moving the caret without typing, to a point where the marker's Contains is nonzero, ends
      // editing and so applies the rename.
      if (!args.TextModified && CurrentMarker.Span.Contains(args.CaretPosition) != 0)
      {
        EndEditingMode();
      }

      return true;
    }

    protected override void InsertSnippet(Point startPoint, Point endPoint)
    {
      var caretPosition = host.CaretPosition;

      // The caret is saved and restored so that inserting the snippet and selecting its first
      // field leave it where the user was.
      base.InsertSnippet(startPoint, endPoint);

      SelectNext(processOnly: true, ignoreFinalCaret: false);

      host.CaretPosition = caretPosition;
    }

    protected override bool OnTabPressed(ZalbeLiaEventArgs args)
    {
      return ApplyChanges(args);
    }

    void Rename(Point position)
    {
      renameOptions = new RenameOptions {ShowPreview = true};

      ServiceManager.Analytics.TrackFeature("Refactor.RenameScriptObject");

      using (var progressDialog = new ProgressDialog(ZalbeLiaSR.ResolvingReferencesMessage))
      {
        // The async method runs synchronously until its first unfinished await. If it already set
        // a result, the dialog is never shown. Otherwise ShowDialog blocks until the finally block
        // sets OK or the user cancels.
        ResolveReferencesAsync(position, progressDialog);

        if (progressDialog.DialogResult == DialogResult.None)
        {
          progressDialog.ShowDialog();
        }

        if (progressDialog.DialogResult == DialogResult.Cancel)
        {
          return;
        }
      }

      // Reached only if not cancelled; syntax errors are reported before a missing symbol, since
      // either leaves the result null.
      if (host.CodeSource.HasSyntaxErrors)
      {
        ServiceManager.Messages.ShowMessage(host, ZalbeLiaSR.RefactoringImpossibleDueToError, null, new[] {GlossaryRes.OkButton}, 0, 0, MessageIcon.Error);
      }
      else if (refactoringResult == null)
      {
        ServiceManager.Messages.ShowMessage(host, ZalbeLiaSR.NoSymbolToRename, null, new[] {GlossaryRes.OkButton}, 0, 0, MessageIcon.Information);
      }
    }

    async void ResolveReferencesAsync(Point position, ProgressDialog dialog)
    {
      try
      {
        await host.CodeSource.ParseAsync();

        // Cancellation is checked after each await, so a late search result is dropped rather than
        // inserted.
        if (dialog.DialogResult == DialogResult.Cancel || host.CodeSource.HasSyntaxErrors)
        {
          refactoringResult = null;
        }
        else
        {
          dialog.Style = ProgressBarStyle.Marquee;

          var foundResult = await refactoringEngine.FindAsync(position, renameOptions, environment.GetDefaultOwners(position));

          refactoringResult = dialog.DialogResult != DialogResult.Cancel ? foundResult : null;
        }

        try
        {
          if (refactoringResult != null)
            InsertRefactoringSnippet();
        }
        catch
        {
          // A snippet that fails to insert clears the result, so Rename reports that there is no
          // symbol to rename.
          refactoringResult = null;
        }
      }
      finally
      {
        if (dialog.DialogResult != DialogResult.Cancel)
        {
          // Setting OK closes the dialog opened in Rename; a user cancel is left untouched.
          dialog.DialogResult = DialogResult.OK;
        }
      }
    }

    void ApplyRenaming()
    {
      // Builds parallel lists with one address and the same new name for each item marked for
      // renaming, across all documents.
      var addresses = new List<ITextAddress>(refactoringResult.Items.Count());
      var newNames = new List<string>(refactoringResult.Items.Count());

      foreach (var item in refactoringResult.Items)
      {
        if (item.PerformRenaming)
        {
          addresses.Add(item.Address);
          newNames.Add(renameOptions.NewName);
        }
      }

      FindReplaceUtils.ReplaceInFiles(addresses, newNames, false, false);
    }

    Point CalculateCaretPosition(string oldName)
    {
      var offset = refactoringResult.Items.Where(item => item.Address.Moniker == ActiveDocumentMoniker && item.Address.TextSpan.Top == host.CaretPosition.Y &&
        item.Address.TextSpan.Left < CurrentMarker.Span.Left).Sum(item => renameOptions.NewName.Length - item.Address.TextSpan.Size.Width);

      offset += CurrentMarker.Span.Right - host.CaretPosition.X;

      return new Point(host.CaretPosition.X + offset, host.CaretPosition.Y);
    }

    void InsertRefactoringSnippet()
    {
      // The snippet covers only references in the active document; the rest are handled by
      // EndEditingMode or the preview.
      var snippet = new Devart.SytaTor.ZalbeLia.Refactor.CodeRefactoringSnippet(host, refactoringResult.Declaration, refactoringResult.Items.Where(item => item.Address.Moniker == ActiveDocumentMoniker));
      renameOptions.OldName = host.GetTextInRange(snippet.Start, snippet.End);

      InsertSnippet(snippet, snippet.Start, snippet.End);
    }

    internal void RenameSilently(string newName)
    {
      renameOptions = new RenameOptions {ShowPreview = false};

      var refactoringAsync = refactoringEngine.FindAsync(host.CaretPosition, renameOptions, environment.GetDefaultOwners(host.CaretPosition));
      // Blocks while pumping messages until the search ends, without a progress dialog or
      // cancellation.
      refactoringAsync.WaitWithPumping();

      refactoringResult = refactoringAsync.Result;

      if (refactoringResult != null)
      {
        // The caller's name goes through the engine's validation for the declaration type before
        // it replaces every marked item.
        renameOptions.NewName = refactoringEngine.Validate(newName, refactoringResult.Declaration.Type);

        ApplyRenaming();
      }
    }

    string GetNewName()
    {
      try
      {
        // Returns null when there is no current marker. Any exception during reading or validation
        // also returns null, after the inline edits are rolled back if renaming is active.
        return CurrentMarker != null ? refactoringEngine.Validate(host.GetTextInRange(CurrentMarker.Span.Start, CurrentMarker.Span.End), refactoringResult.Declaration.Type) : null;
      }
      catch
      {
        if (IsEditingMode)
        {
          FinishEditing(null, true);
        }

        return null;
      }
    }

    Point CalculateFinalCaretPosition()
    {
      // Each reference on the caret line left of the marker grows by the new length minus its old
      // width, and the caret moves to the marker end. Example: new name length 5, one earlier
      // reference of width 3, marker right 20, caret X 17: offset 2 + 3 = 5, so X becomes 22.
      var offset = refactoringResult.Items.Where(item => item.Address.Moniker == ActiveDocumentMoniker &&
          item.Address.TextSpan.Top == host.CaretPosition.Y &&
          item.Address.TextSpan.Left < CurrentMarker.Span.Left).Sum(item => renameOptions.NewName.Length - item.Address.TextSpan.Size.Width);
      offset += CurrentMarker.Span.Right - host.CaretPosition.X;

      return new Point(host.CaretPosition.X + offset, host.CaretPosition.Y);
    }

    void ShowPreview()
    {
      if (!CanApply(null))
      {
        return;
      }
      // Computed before the rollback, because it reads the current marker, which the rollback
      // removes.
      var caretPosition = CalculateFinalCaretPosition();

      FinishEditing(null, true);

      // The preview works from the rolled-back text; the caret is restored even if applying the
      // renames throws.
      using (var codeRefactorPreviewForm = new CodeRefactorPreviewForm(Container, renameOptions, refactoringResult.Items))
      {
        if (codeRefactorPreviewForm.ShowDialog() == DialogResult.OK)
        {
          try
          {
            ApplyRenaming();
          }
          finally
          {
            host.CaretPosition = caretPosition;
          }
        }
      }
    }

    void SubscribeWindowEvents()
    {
      // The as-cast is dereferenced directly, so Window must implement IRefactoringWindow.
      var refactoringForm = Window as IRefactoringWindow;
      refactoringForm.Cancel += Window_Cancel;
      refactoringForm.RegisterCommandHandlers("RefactorRename", "ZalbeLia", RefactorRenameCommandHandler, null);
    }

    void UpdatePreviewText()
    {
      var refactoringForm = Window as IRefactoringWindow;
      IShortcutProvider shortcutProvider = null;
      // A registered shortcut provider takes precedence over the shortcut table lookup; only the
      // first string returned is shown.
      if (ServiceManager.IsServiceRegistered<IShortcutProvider>())
      {
        shortcutProvider = ServiceManager.GetService<IShortcutProvider>();
      }

      string shortCut;
      if (shortcutProvider != null)
      {
        shortCut = shortcutProvider.GetShortcutString("RefactorRename", "ZalbeLia")?.FirstOrDefault();
      }
      else
      {
        shortCut = GetShortcutStrings("RefactorRename", "ZalbeLia")?.FirstOrDefault();
      }

      if (shortCut != null)
      {
        refactoringForm.SetPreviewText(string.Format(ZalbeLiaSR.ShortcutToPreviewChanges, shortCut));
      }
      else
      {
        refactoringForm.SetPreviewText(ZalbeLiaSR.ClickToPreviewChanges);
      }
    }

    IEnumerable<string> GetShortcutStrings(string commandName, string packageName)
    {
      // Returns null at the first missing manager, scheme, table, command or entry. Otherwise it
      // returns the first key, plus the second key unless it is None.
      var shortcutManager = ServiceManager.Shortcuts;
      if (shortcutManager == null)
      {
        return null;
      }

      var shortcutScheme = shortcutManager.ActiveScheme;
      if (shortcutScheme == null)
      {
        return null;
      }

      var table = shortcutScheme.ShortcutTables["TextEditor"];
      if (table == null)
      {
        return null;
      }

      var command = ServiceManager.Commands.FindCommand(commandName, packageName);
      if (command == null)
      {
        return null;
      }

      var entry = table.FindEntry(command);
      if (entry == null)
      {
        return null;
      }

      var result = new List<string>
      {
        entry.FirstKey.ToString()
      };

      if (entry.SecondKey != ModifierKeyCode.None)
      {
        result.Add(entry.SecondKey.ToString());
      }

      return result;
    }

    bool OnRefactorRename()
    {
      // A second rename command during editing opens the preview; otherwise other windows close
      // and a new rename starts at the caret.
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

    void Window_Cancel(object sender, System.EventArgs e)
    {
      // Cancelling the refactoring window opens the preview, which first re-checks the name
      // through CanApply.
      ShowPreview();
    }

    void RefactorRenameCommandHandler(ICommand command, ref CommandStatus status, object parameter)
    {
      ShowPreview();
    }

    void AsyncOperation_Completed(object sender, AsyncOperationEventArgs e)
    {
      var asyncOperation = (IAsyncOperation) sender;
      asyncOperation.Completed -= new System.EventHandler<AsyncOperationEventArgs>(AsyncOperation_Completed);
      var cancelRequested = asyncOperation.CancelRequested;
    }
  }
}
