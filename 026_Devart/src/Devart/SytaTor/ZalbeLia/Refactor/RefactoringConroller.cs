/*
 * Runs an inline rename of the symbol at the caret as an editable snippet, then applies the new
 * name to other files or through a preview dialog. RefactorRename starts an asynchronous search
 * through PrepareItems, and asyncOperation_Completed turns the found references in the active
 * document into a snippet, recording the current text as OldName. While the mode is Renaming,
 * typing edits every marked reference inside one compound action. Tab or leaving the marker
 * commits, and Escape or Undo rolls back. The info window's label or a second RefactorRename rolls
 * back the inline edit and renames every selected item after the preview is confirmed. mOptions
 * and mRefactoringResult are shared by all these steps and are replaced at the start of each
 * rename.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
  internal class RefactoringConroller : SnippetControllerBase
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public RefactoringConroller(IIocContainer container, IZalbeLiaWindowHost host,
      IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
      : base(container, host, environment, hostManager, layoutManager)
    {
      // Window must be a ClickableInfoWindow here, because the registration dereferences the
      // result of an as-cast without a null check.
      RegisterClickableInfoWindowEvents();
      mEngine = container.Resolve<RefactoringEngine>(environment);
    }

    #endregion

    #region Methods  

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Dispose()
    {
      // Removes the LabelClick handler attached in the constructor.
      if (Window != null)
        ((ClickableInfoWindow)Window).LabelClick -= InfoLabelClick;
      base.Dispose();
    }

    #endregion

    #region Private fields
    private RefactoringEngine mEngine;
    private RenameOptions mOptions;
    private RefactoringResult mRefactoringResult;

    #endregion

    #region Protected properties  

    /// <summary>
    /// Renaming is the mode StartEditingMode sets, so this property is true only between snippet
    /// insertion and the end or rollback of the edit.
    /// </summary>
    protected override bool IsEditingMode
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return hostManager.Mode == CompletionMode.Renaming; }
    }

    #endregion

    #region Private methods and events

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetActiveDocumentName()
    {
      if (ServiceManager.Documents.ActiveDocument != null)
        return ServiceManager.Documents.ActiveDocument.Moniker;
      else
        return string.Empty;
    }

    #endregion

    #region RecatoringController Members
    public override ZalbeLiaFeature Feature
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return ZalbeLiaFeature.RenameRefactoring; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
    {
      // Returns 100 for Escape only while the info window is hidden; otherwise Escape falls
      // through to the base handler. RefactorRename gets 500 unless the host is in SnippetEditing
      // mode.
      switch (eventArgs.EventId)
      {
        case "Escape":
          if (!Window.Visible)
            return 100;
          break;
        case "RefactorRename":
          if (hostManager.Mode != CompletionMode.SnippetEditing)
            return 500;
          return 0;
        default:
          if (IsEditingMode)
            return 500;  //block all commands while renaming
          return 0;
      }
      return base.InnerPreviewEvent(eventArgs);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
    {
      bool result = base.ProcessEvent(eventArgs);

      switch (eventArgs.EventId)
      {
        // Typing is always reported as processed so the base snippet logic can update the marked
        // references.
        case "CharTyping":
        case "CharTyped":
          result = true;
          break;
        case "Enter":
        case "CompleteWord":
        case "MemberList":
          eventArgs.Handled = true;
          break;
        case "InsertSnippet":
          // Inserting another snippet during a rename discards the rename edits.
          if (IsEditingMode)
            FinishRefactoring(eventArgs, true);
          break;
        case "RefactorRename":
          RefactorRename();
          break;
      }

      // After any event during a rename, the info window is hidden when the validated name is
      // empty or unchanged. It is shown at the marker's start when the marker is on screen.
      if (IsEditingMode)
      {
        string typedName = GetTypedName();
        if (string.IsNullOrEmpty(typedName) || typedName == mOptions.OldName)
          HideWindow();
        else if (host.IsTextVisible(CurrentMarker.Span.Left, CurrentMarker.Span.Top))
          layoutManager.ShowWindow(Window, CurrentMarker.Span.Start, PositionType.TextRelative);
      }


      return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool OnUndo(ZalbeLiaEventArgs eventArgs)
    {
      // Undo during a rename ends editing without a rollback, because FinishRefactoring skips the
      // compound action for Undo events.
      if (IsEditingMode)
        FinishRefactoring(eventArgs, true);
      return base.OnUndo(eventArgs);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool OnEscape(ZalbeLiaEventArgs eventArgs)
    {
      FinishRefactoring(eventArgs, true);
      return base.OnEscape(eventArgs);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool OnScrollHost(ZalbeLiaEventArgs eventArgs)
    {
      if (Window.Visible && !host.IsTextVisible(CurrentMarker.Span.Left, CurrentMarker.Span.Top))
        HideWindow();
      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void BeforeInsert()
    {
      base.BeforeInsert();
      // Opens one compound action so every edit made to the snippet can later be finished or
      // rolled back as a unit.
      host.StartCompoundAction(Devart.SytaTor.ZalbeLiaSR.RefactoringController_CompoundActionName);
      // Refreshes the info window text on each insertion, so a shortcut change is picked up.
      RegisterClickableInfoWindowCommand();
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void StartEditingMode()
    {
      hostManager.Mode = CompletionMode.Renaming;
      base.StartEditingMode();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FinishRefactoring(ZalbeLiaEventArgs args, bool rollback)
    {
      //Undo action will occur later. Calling Rollback now will mess the action order.
      if (args == null || args.EventId != "Undo")
      {
        // A rollback restores the text from before the snippet; finishing keeps the edited names
        // in the active document.
        if (rollback)
          host.RollbackCompoundAction();
        else
          host.FinishCompoundAction();
      }

      // Calls the base EndEditingMode directly, because this class's override calls
      // FinishRefactoring and would recurse.
      base.EndEditingMode();
      HideWindow();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void EndEditingMode()
    {
      // Read before FinishRefactoring leaves editing mode, so the check below reflects whether a
      // rename was in progress on entry.
      bool renaming = IsEditingMode;
      FinishRefactoring(null, false);

      if (renaming && mOptions.NewName != null && mOptions.NewName != mOptions.OldName)
      {
        // The active document was already changed through the snippet, so only references in other
        // files are replaced here, each with NewName. Unlike EndRename, this does not filter on
        // PerformRenaming.
        var items = 
          mRefactoringResult.Items
            .Where(item => item.Address.Moniker != GetActiveDocumentName())
            .Select(item => item.Address)
            .ToList();
        if (items.Count > 0)
          FindReplaceUtils.ReplaceInFiles(items, Enumerable.Repeat(mOptions.NewName, items.Count).ToList(), false, false);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void SetTextToReferencesInternal(string text)
    {
      // Ignores the supplied text and writes the validated typed name to all references instead.
      base.SetTextToReferencesInternal(GetTypedName());
      SetSnippetDataCursorPosition(host.CaretPosition);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override SnippetGenerateResult GenerateSnippetResult(CodeSnippet snippet, Point startPoint)
    {
      int startOffset = host.LineColumnToOffset(startPoint);
      List<SnippetMacros> macroses = new List<SnippetMacros>();
      foreach (SnippetSubstitution substitution in snippet.Substitutions)
        foreach (SubstitutionMatch match in substitution.Positions)
          macroses.Add(new SnippetMacros(substitution.Id, match.Position, match.Length));

      return new SnippetGenerateResult(mOptions.OldName,
        host.LineColumnToOffset(host.CaretPosition), macroses);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool CanApply(ZalbeLiaEventArgs args)
    {
      string typedText = GetTypedName();
      // The name is rejected when nothing remains after ClearQuotes, or when it equals OldName.
      // For example, a name consisting only of quotes counts as empty.
      if (string.IsNullOrEmpty(NameConverter.ClearQuotes(typedText)) || typedText == mOptions.OldName)
      {
        ServiceManager.Messages.ShowInformation((IWin32Window)host, ZalbeLiaSR.SpecifyNewName);
        return false;
      }

      mOptions.NewName = typedText;
      // The duplicate check runs only for alias-type declarations. Answering no to the question
      // rolls back the whole inline edit.
      if (DeclarationType.Aliases.Contains(mRefactoringResult.Declaration.Type) &&
        mEngine.IsDuplicateDeclaration(mRefactoringResult.Declaration, mOptions.NewName) &&
        !ServiceManager.Messages.AskQuestion((IWin32Window)host, string.Format(ProviderSR.RenameDuplicate, mOptions.NewName)))
      {
        FinishRefactoring(null, true);
        return false;
      }
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
    {
      //If caret leaves marker boundaries just finish editing
      if (!args.TextModified && CurrentMarker.Span.Contains(args.CaretPosition) != 0)
        EndEditingMode();
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void InsertSnippet(Point startPoint, Point endPoint)
    {
      base.InsertSnippet(startPoint, endPoint);
      SelectNext(true, false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool OnTabPressed(ZalbeLiaEventArgs eventArgs)
    {
      return ApplyChanges(eventArgs);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PrepareItems(Point caretPosition)
    {
      // ShowPreview is true because this path can end in the preview dialog. The search result
      // arrives later through asyncOperation_Completed.
      mOptions = new RenameOptions { ShowPreview = true };
      RefactoringProgressOperation progressOperation = new RefactoringProgressOperation(mEngine, environment, caretPosition, mOptions);
      progressOperation.Completed += asyncOperation_Completed;
      ServiceManager.Commands.InvokeCommand("StartProgressOperation", "TextEditor", progressOperation);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EndRename()
    {
      // The two lists are kept in step, so the entry at index i of updateStrings is the
      // replacement for address i.
      var updateItems = new List<ITextAddress>(mRefactoringResult.Items.Count());
      var updateStrings = new List<string>(mRefactoringResult.Items.Count());
      foreach (CodeRefactorItem item in mRefactoringResult.Items)
        if (item.PerformRenaming)
        {
          updateItems.Add(item.Address);
          updateStrings.Add(mOptions.NewName);
        }

      FindReplaceUtils.ReplaceInFiles(updateItems, updateStrings, false, false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InsertSnippet()
    {
      CodeRefactoringSnippet snippet = new CodeRefactoringSnippet(host, mRefactoringResult.Declaration,
        mRefactoringResult.Items.Where(item => item.Address.Moniker == GetActiveDocumentName()));
      // OldName is taken from the editor text at the snippet range, and later comparisons of the
      // typed name use this value.
      mOptions.OldName = host.GetTextInRange(snippet.Start, snippet.End);
      InsertSnippet(snippet, snippet.Start, snippet.End);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void RenameImmediately(string newName)
    {
      // Renames at the caret synchronously, with no snippet and no preview. If Find returns null,
      // nothing is changed.
      mOptions = new RenameOptions { ShowPreview = false };
      mRefactoringResult = mEngine.Find(host.CaretPosition, mOptions, environment.GetDefaultOwners(host.CaretPosition));
      if (mRefactoringResult != null)
      {
        mOptions.NewName = mEngine.Validate(newName, mRefactoringResult.Declaration.Type);
        EndRename();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTypedName()
    {
      try
      {
        // Returns null when there is no marker. If validation throws, an active rename is rolled
        // back and null is returned, which makes ProcessEvent hide the window.
        return CurrentMarker == null ? null : mEngine.Validate(host.GetTextInRange(CurrentMarker.Span.Start, CurrentMarker.Span.End),
          mRefactoringResult.Declaration.Type);
      }
      catch
      {
        if (IsEditingMode)
          FinishRefactoring(null, true);
        return null;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private Point CorrectCaretPosition()
    {
      // Moves the caret right by the sum of (new length − original width) for each same-line
      // reference in the active document left of the marker, plus the gap to the marker's right
      // edge. Example: new name of 6 characters, two such references of width 4, marker Right 30,
      // caret X 27: 2+2+3 = 7, giving X 34.
      int lenghtBuffer = mRefactoringResult.Items.
        Where(item => item.Address.Moniker == GetActiveDocumentName() &&
          item.Address.TextSpan.Top == host.CaretPosition.Y &&
          item.Address.TextSpan.Left < CurrentMarker.Span.Left).
        Sum(item => mOptions.NewName.Length - item.Address.TextSpan.Size.Width);
      lenghtBuffer += CurrentMarker.Span.Right - host.CaretPosition.X;
      return new Point(host.CaretPosition.X + lenghtBuffer, host.CaretPosition.Y);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RefactorRenameInt()
    {
      // CanApply sets NewName, which CorrectCaretPosition and the preview both need.
      if (!CanApply(null)) 
        return;
      // The position is computed while the marker still exists, because the rollback below ends
      // editing.
      Point position = CorrectCaretPosition();
      // The inline edit is rolled back before the dialog, so replacements apply to the original
      // text. If the dialog is cancelled, the document stays unrenamed.
      FinishRefactoring(null, true);
      using (CodeRefactorPreviewForm frmPreview = new CodeRefactorPreviewForm(Container, mOptions, mRefactoringResult.Items))
      {
        if (frmPreview.ShowDialog() == DialogResult.OK)
          try
          {
            EndRename();
          }
          finally
          {
            // Runs in finally so the caret moves to the corrected point even if ReplaceInFiles
            // throws.
            host.CaretPosition = position;
          }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RegisterClickableInfoWindowEvents()
    {
      var clickableInfoWindow = Window as ClickableInfoWindow;
      clickableInfoWindow.LabelClick += InfoLabelClick;
      clickableInfoWindow.RegisterCommandHandlers("RefactorRename", "ZalbeLia",
        new CommandHandler(RefactorRenameInt), null);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RegisterClickableInfoWindowCommand()
    {
      var clickableInfoWindow = Window as ClickableInfoWindow;
      IShortcutProvider shortcuts = null;
      // Prefers a registered IShortcutProvider and otherwise reads the active scheme's TextEditor
      // table. Only the first shortcut string is shown.
      if (ServiceManager.IsServiceRegistered<IShortcutProvider>())
        shortcuts = ServiceManager.GetService<IShortcutProvider>();
      string strShortCut = null;
      if (shortcuts != null)
      {
        IEnumerable<string> shortCut = shortcuts.GetShortcutString("RefactorRename", "ZalbeLia");
        strShortCut = shortCut == null ? null : shortCut.FirstOrDefault();
      }
      else
      {
        IEnumerable<string> shortCut = GetShortcut("RefactorRename", "ZalbeLia");
        strShortCut = shortCut == null ? null : shortCut.FirstOrDefault();
      }
      if (strShortCut != null)
        clickableInfoWindow.DisplayText = string.Format(ZalbeLiaSR.ShortcutToPreviewChanges, strShortCut);
      else
        clickableInfoWindow.DisplayText = ZalbeLiaSR.ClickToPreviewChanges;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerable<string> GetShortcut(string commandName, string commandGroup)
    {
      // Returns null if any lookup step is missing; otherwise returns the first key, plus the
      // second key when one is bound.
      IShortcutManager shortcuts = ServiceManager.Shortcuts;
      if (shortcuts == null)
        return null;
      IShortcutScheme scheme = shortcuts.ActiveScheme;
      if (scheme == null)
        return null;
      IShortcutTable table = scheme.ShortcutTables["TextEditor"];
      if (table == null)
        return null;
      ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
      if (command == null)
        return null;
      IShortcutTableEntry entry = table.FindEntry(command);
      if (entry == null)
        return null;

      List<string> shortcuts1 = new List<string> { entry.FirstKey.ToString() };
      if (entry.SecondKey != Key.NoKey)
        shortcuts1.Add(entry.SecondKey.ToString());
      return shortcuts1;
    }
    #endregion

    #region ZalbeLia Command Event Handlers
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool RefactorRename()
    {
      // Outside a rename, this starts a new search. During a rename, the same command opens the
      // preview for the current edit.
      if (!IsEditingMode)
      {
        layoutManager.HideAllWindows();
        PrepareItems(host.CaretPosition);
      }
      else
        RefactorRenameInt();
      return false;
    }
    #endregion

    #region Local event handlers
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InfoLabelClick(object sender, EventArgs e)
    {
      RefactorRenameInt();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RefactorRenameInt(ICommand command, ref CommandStatus status, object param)
    {
      RefactorRenameInt();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void asyncOperation_Completed(object sender, AsyncOperationEventArgs e)
    {
      IAsyncOperation operation = (IAsyncOperation)sender;
      // Unsubscribes first, so a completed operation never calls this handler again.
      operation.Completed -= new EventHandler<AsyncOperationEventArgs>(asyncOperation_Completed);
      if (operation.CancelRequested)
        return;

      // A null result and a failure while building the snippet both end with the same no-symbol
      // message.
      mRefactoringResult = e.Parameter as RefactoringResult;
      if (mRefactoringResult != null)
      {
        try
        {
          InsertSnippet();
        }
        catch
        {
          ServiceManager.Messages.ShowMessage((IWin32Window)this.host, ZalbeLiaSR.NoSymbolToRename,
            null, new[] { Devart.Shell.GlossaryRes.OkButton }, 0, 0, MessageIcon.Information);
        }
      }
      else
      {
        ServiceManager.Messages.ShowMessage((IWin32Window)this.host, ZalbeLiaSR.NoSymbolToRename,
            null, new[] { Devart.Shell.GlossaryRes.OkButton }, 0, 0, MessageIcon.Information);
      }
    }
    #endregion
  }
}
