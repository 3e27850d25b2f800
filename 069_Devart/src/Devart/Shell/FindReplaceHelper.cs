/*
 * Coordinates find, find-next, replace, mark-all, find-all and replace-all between a shared
 * find/replace tool window, a find-results window and the current ISearchable target, all kept in
 * static fields. The static constructor looks up both tool windows, registers the
 * FindNext/FindPrevious handlers and rebinds results whenever the active view changes. Searches
 * read the pattern, options and regex flag from FindReplaceControl, run them on searchTarget and
 * pass the outcome to ProcessSearchResult. In the current-file, project and files-on-disk scopes,
 * a miss moves on through provider.NextTarget until a match is found or the chain ends. The
 * inSearchProcess, showingNextTarget and disableProcessResult flags expose or suppress that
 * processing while a call runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.Shell.Utils;

namespace Devart.Shell
{
  public class FindReplaceHelper
  {
    /// <summary>
    /// Tool window that hosts the find/replace control; set in the static constructor through the
    /// synchronized FindReplaceWindow setter.
    /// </summary>
    private static IToolWindow findReplaceWnd;
    /// <summary>
    /// Cached hosted control, filled lazily by the FindReplaceControl property; code that reads
    /// this field directly (ProcessSearchResult, SetNextTarget, MoveSearchWindow) depends on that
    /// property having been read first.
    /// </summary>
    private static FindReplaceControl findAndReplace;
    private static IToolWindow findResultsWnd;
    /// <summary>
    /// Cached on the first ShowResults call; until then BindResults does nothing.
    /// </summary>
    private static FindResultsControl findResultsControl;
    /// <summary>
    /// Source of search targets: SearchTarget gives the first one and NextTarget the following ones
    /// in multi-target scopes.
    /// </summary>
    private static ITextSearchProvider provider;
    private static ISearchable searchTarget;
    /// <summary>
    /// Outcome of the previous ProcessSearchResult; Replace only replaces when it is true, and a
    /// later miss then reports "find complete" instead of "not found".
    /// </summary>
    private static bool lastResult;
    /// <summary>
    /// Matches found across targets in the current run; picks between the no-more-occurrences and
    /// not-found messages, and is cleared by Reset and at the end of the target chain.
    /// </summary>
    private static int occurrences;
    /// <summary>
    /// While true, ProcessSearchResult treats the scope as DoNotSearch and never moves to another
    /// target; Reset clears it.
    /// </summary>
    private static bool incremental;
    private static bool showingNextTarget;
    private static bool inSearchProcess;
    /// <summary>
    /// While set, ProcessSearchResult returns at once; MarkAll and ReplaceAll raise it around their
    /// bulk calls.
    /// </summary>
    private static bool disableProcessResult;

    static FindReplaceHelper()
    {
      FindReplaceWindow = ServiceManager.Windows.FindToolWindow(ToolWindows.FindReplace);
      findResultsWnd = ServiceManager.Windows.FindToolWindow(ToolWindows.FindResults);

      // The handlers are registered only when the shell implements ICommandTarget.
      ICommandTarget cmdTarget = ServiceManager.Shell as ICommandTarget;

      if (cmdTarget != null)
      {
        cmdTarget.RegisterCommandHandlers("FindNext", "Standard", new CommandHandler(FindNext_Invoke), new CommandHandler(FindNextOrPrevious_Update));
        cmdTarget.RegisterCommandHandlers("FindPrevious", "Standard", new CommandHandler(FindPrevious_Invoke), new CommandHandler(FindNextOrPrevious_Update));
      }

      // Keeps the results window bound to whichever searchable view becomes active.
      ServiceManager.Windows.WindowActiveViewChanged += new DocumentWindowEventHandler(Windows_WindowActiveViewChanged);
    }

    /// <summary>
    /// Adds the selection-based find commands to the given target, which must be non-null; both use
    /// the always-enabled update handler.
    /// </summary>
    public static void RegisterSearch(ICommandTarget commandTarget)
    {
      commandTarget.RegisterCommandHandlers("FindNextSelected", "Standard",
        new CommandHandler(FindNextSelected_Invoke), new CommandHandler(FindNextOrPrevious_Update));
      commandTarget.RegisterCommandHandlers("FindPreviousSelected", "Standard",
        new CommandHandler(FindPreviousSelected_Invoke), new CommandHandler(FindNextOrPrevious_Update));
    }

    internal static IToolWindow FindReplaceWindow
    {
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      get { return findReplaceWnd; }
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      set { findReplaceWnd = value; }
    }

    /// <summary>
    /// While the window is missing or hosts another control type this stays null, and the lookup is
    /// retried on every read.
    /// </summary>
    internal static FindReplaceControl FindReplaceControl
    {
      get
      {
        if (findAndReplace == null && findReplaceWnd != null)
        {
          findAndReplace = findReplaceWnd.HostedControl as FindReplaceControl;
        }

        return findAndReplace;
      }
    }

    /// <summary>
    /// Reads as DoNotSearch when no control exists, and a set is dropped in that case.
    /// </summary>
    public static LookInPlace LookIn
    {
      get
      {
        if (FindReplaceControl != null)
          return FindReplaceControl.CurrentLookIn;

        return LookInPlace.DoNotSearch;
      }
      set
      {
        if (FindReplaceControl != null)
        {
          FindReplaceControl.CurrentLookIn = value;
        }
      }
    }

    internal static ISearchable SearchTarget { get { return searchTarget; } }

    internal static bool ShowingNextTarget
    {
      get { return showingNextTarget; }
    }

    internal static bool InSearchProcess
    {
      get { return inSearchProcess; }
    }

    public static void StartIncrementalSearch(ISearchable target, bool reverse, bool searchFromBegin)
    {
      // A null target is ignored and leaves all state unchanged.
      if (target == null)
        return;

      incremental = true;
      searchTarget = target;
      Reset();
      searchTarget.SearchIncremental(reverse, searchFromBegin);
      // Keeps only the SearchUp bit of the target's existing options and clears every other flag;
      // Incremental is then added.
      searchTarget.Options &= TextSearchOptions.SearchUp;
      searchTarget.Options |= TextSearchOptions.Incremental;
    }

    /// <summary>
    /// Switches to a new provider; the target becomes its SearchTarget when that implements
    /// ISearchable, otherwise null. A null provider leaves both fields null.
    /// </summary>
    internal static void UpdateTarget(ITextSearchProvider provider)
    {
      searchTarget = null;
      FindReplaceHelper.provider = provider;

      if (provider != null)
      {
        searchTarget = provider.SearchTarget as ISearchable;
      }
    }

    /// <summary>
    /// Pre-fills the pattern with the target's current text, or with an empty string when there is
    /// no target, then brings the dialog forward.
    /// </summary>
    public static void StartSearch(SearchMode searchMode)
    {
      FindReplaceControl.InitSearch(searchMode);
      FindReplaceControl.FindWhat = searchTarget != null ? searchTarget.CurrentText : string.Empty;
      findReplaceWnd.Activate();
    }

    /// <summary>
    /// The header comes from the dialog's options. The results window is activated only when find
    /// is true, that is, for find-all.
    /// </summary>
    public static void ShowResults(SearchResults results, bool find)
    {
      ShowResults(results, FormatSearchOptions(find), find);
    }

    public static void ShowResults(SearchResults results, string message, bool activate)
    {
      // Requires that findResultsWnd hosts a FindResultsControl; the cast result is used without a
      // check.
      if (findResultsControl == null)
      {
        findResultsControl = findResultsWnd.HostedControl as FindResultsControl;
      }

      findResultsControl.SetResults(results, message);

      if (activate)
      {
        findResultsWnd.Activate();
      }
    }

    internal static void BindResults(ISearchable target)
    {
      if (findResultsControl != null)
      {
        findResultsControl.BindResults(target);
      }
    }

    private static void ProcessSearchResult(bool result)
    {
      ProcessSearchResult(result, false);
    }

    /// <summary>
    /// In multi-target scopes a miss calls SetNextTarget and then recurses through Find(true), so a
    /// run of misses walks the whole chain. When the chain ends, a message is shown unless silent,
    /// the counter resets and the target returns to the provider's first. In other scopes, a miss
    /// shows a message and refreshes the look-in list, while a hit reveals the target when the
    /// dialog is visible.
    /// </summary>
    private static void ProcessSearchResult(bool result, bool silent)
    {
      if (disableProcessResult)
        return;

      // After a miss, the next search on this target starts afresh with Find instead of continuing
      // with FindNext.
      if (searchTarget != null && !result)
        searchTarget.FirstSearch = true;

      // Incremental searches always take the default branch.
      LookInPlace lookIn = !incremental ? LookIn : LookInPlace.DoNotSearch;

      switch (lookIn)
      {
        case LookInPlace.CurrentFile:
        case LookInPlace.Project:
        case LookInPlace.FilesAtDisk:
          if (result)
          {
            occurrences++;
            ShowTarget();
          }
          else 
          {
            SetNextTarget(provider.NextTarget);

            if (searchTarget != null)
            {
              // Returns directly, so lastResult and the window move are handled by the recursive
              // call.
              Find(true);
              return;
            }
            else
            {
              // Example: after 3 hits in earlier targets the chain end reports no more
              // occurrences; with 0 hits it reports not found.
              if (!silent)
                ServiceManager.Messages.ShowMessage(null, occurrences > 0 ? 
                  StringsRes.ResultNoMoreOccurrences : StringsRes.ResultNotFound);
              occurrences = 0;
              // Rewinds to the provider's first target, so the next search starts the cycle again.
              SetNextTarget(provider.SearchTarget);
            }
          }

          break;

        default:
          if (!result && !silent)
          {
            ServiceManager.Messages.ShowMessage(null, 
              lastResult ? StringsRes.ResultFindComplete : StringsRes.ResultNotFound);

            findAndReplace.UpdateTargetLookInList(searchTarget);
          }
          else
          {
            if (findReplaceWnd.Visible)
              ShowTarget();
          }
          break;
      }
     

      // Moves the dialog only when it is visible and floating, so it does not cover the match.
      if (result && findReplaceWnd.Visible && findReplaceWnd.IsFloating)
        MoveSearchWindow();

      lastResult = result;
    }

    /// <summary>
    /// Runs one find step without ProcessSearchResult, so it shows no messages and never changes
    /// target. A modified dialog or a pending first search uses a fresh Find; otherwise it uses
    /// FindNext. Without a target it returns false.
    /// </summary>
    internal static bool PerformFind()
    {
      bool result = false;
      try
      {
        inSearchProcess = true;
        if (searchTarget != null)
        {
          if (FindReplaceControl.Modified)
          {
            searchTarget.FirstSearch = true;
          }
          if (searchTarget.FirstSearch)
          {
            result = searchTarget.Find(FindReplaceControl.FindWhat, FindReplaceControl.CurrentOptions, FindReplaceControl.Regex);
          }
          else
          {
            result = searchTarget.FindNext();
          }
        }    
      }
      finally
      {
        inSearchProcess = false;
      }
      return result;
    }

    /// <summary>
    /// For files on disk, a new FileSearchProvider built from the dialog's directories, pattern and
    /// include-subfolders flag replaces the current one. Other scopes keep the existing provider,
    /// which must be set, and only change its file filter.
    /// </summary>
    private static void UpdateSearchSource()
    {
      if (FindReplaceControl.CurrentLookIn == LookInPlace.FilesAtDisk)
      {
        provider = new FileSearchProvider(FindReplaceControl.SearchDirectories, FindReplaceControl.SearchFilePattern,
          (TextSearchOptions.IncludeSubFolders & FindReplaceControl.CurrentOptions) != 0); 
        searchTarget = provider.SearchTarget as ISearchable;
      }
      else
      {
        provider.SetSearchFilter(FindReplaceControl.SearchFilePattern);
        searchTarget = provider.SearchTarget as ISearchable;
      }
    }

    /// <summary>
    /// A modified dialog forces a reset, a fresh search and a rebuilt source. A null target is
    /// processed as a miss. The Silent option suppresses the messages. An OperationAbortedException
    /// makes the result false.
    /// </summary>
    public static bool Find(bool firstSearch)
    {
      if (FindReplaceControl.Modified)
      {
        Reset();
        firstSearch = true;
        UpdateSearchSource();
      }

      bool result = false;
      try
      {
        inSearchProcess = true;
        if (searchTarget == null)
        {
          ProcessSearchResult(false);
        }
        else
        {
          result = firstSearch ? searchTarget.Find(FindReplaceControl.FindWhat, 
            FindReplaceControl.CurrentOptions, FindReplaceControl.Regex) : searchTarget.FindNext();
          ProcessSearchResult(result, (TextSearchOptions.Silent & FindReplaceControl.CurrentOptions) != 0);
        }
      }
      catch (OperationAbortedException)
      {
        result = false;
      }
      finally
      {
        inSearchProcess = false;
      }

      return result;
    }

    /// <summary>
    /// A top-level call (results null) creates the results, resets and rebuilds the source, then in
    /// multi-target scopes recurses once per target with the shared results. Recursive calls search
    /// only the current target. Only the top-level call publishes the results and closes a floating
    /// dialog. An abort is rethrown by inner calls and swallowed at the top, which stops the loop.
    /// </summary>
    public static void FindAll(SearchResults results)
    {
      bool searchInTargets = results != null;
      if (results == null)
      {
        results = new SearchResults();
        Reset();
        UpdateSearchSource();
      }

      ISearchable firstTarget = null;
      try //catch abort exception
      {
        LookInPlace lookInPlace = LookIn;
        if (!searchInTargets && (lookInPlace == LookInPlace.CurrentFile || lookInPlace == LookInPlace.Project ||
          lookInPlace == LookInPlace.FilesAtDisk))
        {

          firstTarget = searchTarget;
          do
          {
            if (searchTarget != null)
              FindAll(results);

            searchTarget = provider.NextTarget as ISearchable;
          } while (searchTarget != null);

          // Restores the first target, so a later find-next continues from where the run began.
          searchTarget = firstTarget;
        }
        else
        {
          List<ISearchResult> list = new List<ISearchResult>();
          try
          {
            inSearchProcess = true;
            if (searchTarget.FindAll(FindReplaceControl.FindWhat, FindReplaceControl.CurrentOptions, FindReplaceControl.Regex, list))
            {
              // With HighlightMatches set, only the first match is kept, with its location and
              // line text blanked, giving one entry per target.
              if ((TextSearchOptions.HighlightMatches & FindReplaceControl.CurrentOptions) != 0 && list.Count > 0)
              {
                ISearchResult tmp = list[0];
                tmp.LocationInfo = tmp.MatchTextLine = string.Empty;
                list.Clear();
                list.Add(tmp);
              }
              // Keyed by document moniker, so a repeat on the same document overwrites its entry.
              results[searchTarget.DocumentMoniker] =
                new SearchResultList(searchTarget.EditorFactoryId, searchTarget.DocumentView, list);

              BindResults(searchTarget);
            }
          }
          finally
          {
            inSearchProcess = false;
          }
        }

        if (!searchInTargets)
        {
          results.ProcessedItemsCount = provider.ItemCount;

          if (FindReplaceWindow.IsFloating)
          {
            FindReplaceWindow.Close();
          }

          ShowResults(results, true);
        }
      }
      catch (OperationAbortedException)
      {
        if (searchInTargets)
          throw;
      }
    }

    /// <summary>
    /// The top-level call (allTargets true) resets. In CurrentFile scope only, it loops over the
    /// provider's targets starting from SearchTarget and sums the counts of non-recursive calls.
    /// Other scopes mark only the current target. A zero total shows not found. An abort from an
    /// inner call is swallowed at the top, which returns the partial count.
    /// </summary>
    public static int MarkAll(bool allTargets)
    {
      int count = 0;
      if (allTargets)
      {
        Reset();
      }

      ISearchable firstTarget = null;
      try
      {
        if (allTargets && LookIn == LookInPlace.CurrentFile)
        {
          searchTarget = provider.SearchTarget as ISearchable;
          firstTarget = searchTarget;

          do
          {
            if (searchTarget != null)
              count += MarkAll(false);

            searchTarget = provider.NextTarget as ISearchable;
          } while (searchTarget != null);

          searchTarget = firstTarget;
        }
        else
        {
          // Makes ProcessSearchResult return immediately if it is reached while marking runs.
          disableProcessResult = true;
          try
          {
            if(searchTarget != null)
              count = searchTarget.MarkAll(FindReplaceControl.FindWhat, 
                FindReplaceControl.CurrentOptions, FindReplaceControl.Regex, false);
          }
          finally
          {
            disableProcessResult = false;
          }

        }

        if (allTargets && count == 0)
        {
          ServiceManager.Messages.ShowMessage(null, StringsRes.ResultNotFound);
        }
      }
      catch (OperationAbortedException)
      {
        if (!allTargets)
          throw;
      }

      return count;
    }

    /// <summary>
    /// Replaces only when the previous find hit on this target. With no target, a first search or a
    /// previous miss, it only finds the first match. Example: the first click finds a match, and
    /// the second replaces it and moves on with FindNext.
    /// </summary>
    public static bool Replace(bool firstSearch)
    {
      if (FindReplaceControl.Modified)
      {
        Reset();
        firstSearch = true;
        UpdateSearchSource();
      }

      inSearchProcess = true;
      try
      {
        if (searchTarget == null || firstSearch || !lastResult)
        {
          return Find(true);
        }
        else
        {
          searchTarget.ReplaceCurrent(FindReplaceControl.ReplaceWith, FindReplaceControl.CurrentOptions, null);
          inSearchProcess = true;
          return Find(false);
        }
      }
      finally
      {
        inSearchProcess = false;
      }
    }

    /// <summary>
    /// Same top-level/recursive split as FindAll, returning the total number of replacements.
    /// Example: 3 in one file and 2 in another give one ReplaceAllDone message with 5. Only a
    /// top-level call reports the count or not found.
    /// </summary>
    public static int ReplaceAll(SearchResults results)
    {
      int count = 0;
      bool searchInTargets = results != null;
      if (results == null)
      {
        results = new SearchResults();
        Reset();
        UpdateSearchSource();
      }

      ISearchable firstTarget = null;
      try
      {
        try
        {
          inSearchProcess = true;
          LookInPlace lookInPlace = LookIn;
          if (!searchInTargets && (lookInPlace == LookInPlace.CurrentFile || lookInPlace == LookInPlace.Project ||
            lookInPlace == LookInPlace.FilesAtDisk))
          {

            firstTarget = searchTarget;
            do
            {
              if (searchTarget != null)
                count += ReplaceAll(results);

              searchTarget = provider.NextTarget as ISearchable;
            } while (searchTarget != null);

            searchTarget = firstTarget;
          }
          else
          {
            List<ISearchResult> list = new List<ISearchResult>();
            try
            {
              disableProcessResult = true;
              count = searchTarget.ReplaceAll(
                FindReplaceControl.FindWhat, FindReplaceControl.ReplaceWith,
                FindReplaceControl.CurrentOptions, FindReplaceControl.Regex, list);

              results[searchTarget.DocumentMoniker] = new SearchResultList(searchTarget.EditorFactoryId,
                searchTarget.DocumentView, list);

              BindResults(searchTarget);

            }
            finally
            {
              disableProcessResult = false;
            }
          }

          if (!searchInTargets)
          {
            results.ProcessedItemsCount = provider.ItemCount;
            // false selects the replace-all header and leaves the results window unactivated.
            ShowResults(results, false);

            if (count > 0)
            {
              ServiceManager.Messages.ShowMessageFormatted(findAndReplace, StringsRes.ReplaceAllDone, count);
            }
            else
            {
              ServiceManager.Messages.ShowMessage(findAndReplace, StringsRes.ResultNotFound);
            }
          }
        }
        catch (OperationAbortedException)
        {
          if (searchInTargets)
            throw;
        }
      }
      finally
      {
        inSearchProcess = false;
      }

      return count;
    }

    private static void Reset()
    {
      incremental = false;
      lastResult = false;
      occurrences = 0;
    }

    /// <summary>
    /// A target that is not an ISearchable becomes null, which ends the chain in
    /// ProcessSearchResult. The dialog is told both the old and the new target.
    /// </summary>
    private static void SetNextTarget(object target)
    {
      ISearchable oldTarget = searchTarget;
      searchTarget = target as ISearchable;
      findAndReplace.UpdateTarget(oldTarget, searchTarget);
    }

    /// <summary>
    /// Shows the target's document without taking focus when the dialog is visible, and activates
    /// it otherwise. Focusable control targets and targets with no open document are skipped.
    /// showingNextTarget is true only during the window call.
    /// </summary>
    private static void ShowTarget()
    {
      IDocument doc = ServiceManager.Documents.FindDocument(searchTarget.DocumentMoniker);
      Control targetCtrl = searchTarget as Control;

      if ((targetCtrl != null && targetCtrl.CanFocus) || doc == null)
        return;

      showingNextTarget = true;
      if (findReplaceWnd.Visible)
      {
        doc.Window.ShowNoActivate();
      }
      else
      {
        doc.Window.Activate();
      }
      showingNextTarget = false;
    }

    /// <summary>
    /// The find header formats the pattern, the scope name and the options; the replace header also
    /// includes the replacement text.
    /// </summary>
    private static string FormatSearchOptions(bool find)
    {
      string options = FindReplaceControl.FormatOptions();
      if (!find)
      {
        return string.Format(CultureInfo.CurrentCulture, StringsRes.ReplaceAllHeaderFormat, FindReplaceControl.FindWhat,
          FindReplaceControl.ReplaceWith, FindReplaceControl.GetLookInItem(LookIn), options);
      }
      return string.Format(CultureInfo.CurrentCulture, StringsRes.FindAllHeaderFormat, FindReplaceControl.FindWhat,
        FindReplaceControl.GetLookInItem(LookIn), options);
    }

    /// <summary>
    /// Leaves the dialog alone when its ancestor chain reaches the main window. Otherwise its
    /// bounds come from its form, or from the top ancestor the walk found when there is no form. If
    /// those bounds overlap the match's selection rectangle, the dialog moves to the point from
    /// GetNearPoint.
    /// </summary>
    private static void MoveSearchWindow()
    {
      if (findAndReplace == null)
        return;

      IntPtr handle = IntPtr.Zero;
      Form wndForm = findAndReplace.FindForm();

      if (wndForm == null || wndForm == ServiceManager.MainWindow)
      {
        IntPtr mainHandle = ServiceManager.MainWindow.Handle;
        IntPtr desktop = Devart.Common.UnsafeNativeMethods.GetDesktopWindow();
        handle = findAndReplace.Handle;

        // Walks parent handles up to the desktop; reaching the main window handle returns without
        // moving anything.
        while (true)
        {
          IntPtr ownerHandle = Devart.Common.UnsafeNativeMethods.GetAncestor(handle, 1);
          if (ownerHandle == IntPtr.Zero || ownerHandle == desktop)
            break;

          if (ownerHandle == mainHandle)
            return;
          handle = ownerHandle;
        }
      }

      Rectangle rect = searchTarget.TargetSelection.SelectionRectangle;
      Rectangle bounds = new Rectangle();

      if (wndForm != null)
      {
        bounds = wndForm.Bounds;
      }
      else
      {
        bounds = WinUtils.GetWindowRect(handle);
      }

      if (bounds.IntersectsWith(rect))
      {
        Point nearPoint = GetNearPoint(bounds, rect);
        if (wndForm != null)
        {
          // Only the location is applied; BoundsSpecified.Location makes the 100x100 size ignored.
          wndForm.SetBounds(nearPoint.X, nearPoint.Y, 100, 100, BoundsSpecified.Location);
        }
        else
        {
          Devart.Common.UnsafeNativeMethods.SetWindowPos(handle, IntPtr.Zero,
            nearPoint.X, nearPoint.Y, 0, 0, 0x1 | 0x4);
        }
      }
    }

    /// <summary>
    /// Places the dialog 10 pixels from the selection: to its right, else to its left, else above,
    /// else below with the caption clamped inside the working area. Only one coordinate changes.
    /// Example: screen.Width 1920, rect.Right 1500, dialog width 400 gives 1920-1500-10=410 &gt;=
    /// 400, so left becomes 1510.
    /// </summary>
    private static Point GetNearPoint(Rectangle bounds, Rectangle rect)
    {
      int scrollStep = 10;
      Rectangle screen = Screen.GetWorkingArea(rect);
      int left = bounds.Left;
      int top = bounds.Top;

      if (screen.Width - rect.Right - scrollStep >= bounds.Width)
      {
        left = rect.Right + scrollStep;
      }
      else if (screen.Width - (screen.Width - rect.Left) - scrollStep >= bounds.Width)
      {
        // The condition reduces to rect.Left - 10 >= bounds.Width, room to the left of the
        // selection.
        left = rect.Left - bounds.Width - scrollStep;
      }
      else if (rect.Top - bounds.Height - scrollStep >= screen.Top)
      {
        top = rect.Top - bounds.Height - scrollStep;
      }
      else
      {
        top = rect.Bottom + scrollStep;

        // Pulls the dialog up so its caption height plus the step stays above the working area's
        // bottom.
        if (top + SystemInformation.ToolWindowCaptionHeight + scrollStep > screen.Bottom)
        {
          top = screen.Bottom - SystemInformation.ToolWindowCaptionHeight - scrollStep;
        }
      }

      return new Point(left, top);
    }

    /// <summary>
    /// Uses PerformFind, so no messages are shown and the target never changes.
    /// </summary>
    private static void FindNext_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      PerformFind();
      status = CommandStatus.Supported;
    }

    private static void FindNextOrPrevious_Update(ICommand command, ref CommandStatus status, object instance)
    {
      // These commands are always enabled, even without a target.
      command.Enabled = true;
    }

    private static void FindPrevious_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // SearchUp is set on the target only for this one PerformFind and cleared afterwards.
      if (searchTarget != null)
      {
        searchTarget.Options |= TextSearchOptions.SearchUp;
        PerformFind();
        searchTarget.Options &= ~TextSearchOptions.SearchUp;
      }
      status = CommandStatus.Supported;
    }

    private static void Windows_WindowActiveViewChanged(IDocumentWindow window, IDocumentView view, IDocumentView oldView)
    {
      // Assumes a non-null view; non-provider controls leave the binding unchanged.
      ITextSearchProvider provider = view.Control as ITextSearchProvider;

      if (provider != null)
      {
        FindReplaceHelper.BindResults(provider.SearchTarget as ISearchable);
      }
    }

    /// <summary>
    /// Private constructor; every member is static.
    /// </summary>
    private FindReplaceHelper()
    {
    }

    /// <summary>
    /// Searches for the active editor's current text. InitializeSearchTarget forces FirstSearch, so
    /// PerformFind runs a fresh Find. If that succeeds and the selection has nonzero width, an
    /// extra FindNext moves one match further; with a zero-width selection the first hit is kept.
    /// </summary>
    private static void FindNextSelected_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      InitializeSearchTarget();
      if (searchTarget != null)
      {
        FindReplaceControl.FindWhat = searchTarget.CurrentText;
        bool fromSelBegin = searchTarget.TargetSelection.SelectionRectangle.Width == 0;
        bool result = PerformFind();

        if (result)
          if (!fromSelBegin)
            searchTarget.FindNext();
      }
    }

    private static void FindPreviousSelected_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      InitializeSearchTarget();
      if (searchTarget != null)
      {
        FindReplaceControl.FindWhat = searchTarget.CurrentText;
        // SearchUp is set on the dialog for this search, then cleared on both the dialog and the
        // target.
        FindReplaceControl.CurrentOptions |= TextSearchOptions.SearchUp;
        bool fromSelBegin = searchTarget.TargetSelection.SelectionRectangle.Width == 0;
        bool result = PerformFind();
        if (result)
          if (!fromSelBegin)
            searchTarget.FindNext();

        FindReplaceControl.CurrentOptions &= ~TextSearchOptions.SearchUp;
        searchTarget.Options &= ~TextSearchOptions.SearchUp;
      }
    }

    /// <summary>
    /// Takes the target from the active editor instead of the stored provider and flags it for a
    /// fresh search. If the editor is not a provider, the previous target stays.
    /// </summary>
    private static void InitializeSearchTarget()
    {
      ITextSearchProvider provider = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
      if (provider != null)
      {
        searchTarget = provider.SearchTarget as ISearchable;
        if (searchTarget != null)
          searchTarget.FirstSearch = true;
      }
    }

  }
}
