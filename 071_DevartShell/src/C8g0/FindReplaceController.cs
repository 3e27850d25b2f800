/*
 * Drives the shell's find and replace. Static command handlers resolve the controller from the
 * service container and then do one of three things: show the find window in a mode, run a search,
 * or start an incremental search in the active editor. The controller keeps one parameter object,
 * loaded from and saved to the current user's registry, and the find view, the nested Searcher and
 * the background FindAllOperation all read it. Searcher walks the targets of a search provider
 * chosen by the current look-in place: one target at a time for interactive finds, and every
 * target for find-all, replace-all and counting. Window, document, project and editor events
 * rebuild the list of look-in places or reset the search position, so the next find starts fresh
 * instead of continuing with FindNext.
 */
namespace C8g0
{
    using System;
    using Devart.Common;
    using Devart.Shell;
    using Devart.Shell.Common;
    using Devart.Shell.Common.AsyncOperation;
    using Devart.Shell.Common.Document;
    using Devart.Shell.Common.Utils;
    using Devart.Shell.Core.Common;
    using Devart.Shell.Core.Interfaces;
    using Devart.Shell.Core.Interfaces.Common;
    using Devart.Shell.Core.Interfaces.Services.Command;
    using Microsoft.Win32;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Other code reaches the controller through IFindReplaceController, and ContextChanged tells
    /// it when the look-in places were rebuilt.
    /// </summary>
    internal class FindReplaceController : IFindReplaceController
    {
        private Searcher searcher;
        private IToolWindow findReplaceWindow;
        private IToolWindow findResultsWindow;
        /// <summary>
        /// Last activated window other than the find window. The FindResults look-in searches it
        /// when it is a visible tool window, and OnWindowActivated compares it with the find window
        /// to decide whether to reset.
        /// </summary>
        private IWindow lastActiveWindow;
        private w8Vm findReplaceView;
        private p8KD resultsView;
        private O8iT parameters;
        private FileSearchProvider fileSearchProvider;
        /// <summary>
        /// True only while ActivateWindow runs, so OnWindowActivated ignores the activations the
        /// controller causes itself and does not reset the search or rebuild the places in the
        /// middle of a find.
        /// </summary>
        private bool isActivatingWindow;
        /// <summary>
        /// Written by HasTargetSelection and read by GetLookInPriority for TargetSelection: 3 when
        /// the selection has a positive height, otherwise 0. It keeps its old value when
        /// HasTargetSelection returns false, but TargetSelection is then not offered, so the stale
        /// value is never read.
        /// </summary>
        private int targetSelectionPriority;
        private IDisposable projectServiceSubscription;
        /// <summary>
        /// Editor whose mouse, text and key events are subscribed right now; OnActiveEditorChanged
        /// moves the subscriptions when the active editor changes.
        /// </summary>
        private ITextEditor activeEditor;

        /// <summary>
        /// Registers twelve commands in the Standard group. The first handler runs the command and
        /// the second, where one is given, sets whether it is enabled; five commands pass null
        /// there. Every handler reaches the instance through Controller.
        /// </summary>
        public static void V8Ns(ICommandHandlerRegistrator pCommandHandlersRegistrator)
        {
            pCommandHandlersRegistrator.RegisterCommandHandlers("Find", "Standard", new CommandHandler(FindReplaceController.OnFind), null);
            pCommandHandlersRegistrator.RegisterCommandHandlers("FindNext", "Standard", new CommandHandler(FindReplaceController.OnFindNext), new CommandHandler(FindReplaceController.OnQueryEnabled));
            pCommandHandlersRegistrator.RegisterCommandHandlers("FindPrevious", "Standard", new CommandHandler(FindReplaceController.OnFindPrevious), new CommandHandler(FindReplaceController.OnQueryEnabled));
            pCommandHandlersRegistrator.RegisterCommandHandlers("FindNextSelected", "Standard", new CommandHandler(FindReplaceController.OnFindNextSelected), new CommandHandler(FindReplaceController.OnQueryEnabled));
            pCommandHandlersRegistrator.RegisterCommandHandlers("FindPreviousSelected", "Standard", new CommandHandler(FindReplaceController.OnFindPreviousSelected), new CommandHandler(FindReplaceController.OnQueryEnabled));
            pCommandHandlersRegistrator.RegisterCommandHandlers("Replace", "Standard", new CommandHandler(FindReplaceController.OnReplace), null);
            pCommandHandlersRegistrator.RegisterCommandHandlers("FindInFiles", "Standard", new CommandHandler(FindReplaceController.OnFindInFiles), null);
            pCommandHandlersRegistrator.RegisterCommandHandlers("ReplaceInFiles", "Standard", new CommandHandler(FindReplaceController.OnReplaceInFiles), null);
            pCommandHandlersRegistrator.RegisterCommandHandlers("ShowFindResults", "Standard", new CommandHandler(FindReplaceController.OnShowFindResults), null);
            pCommandHandlersRegistrator.RegisterCommandHandlers("IncSearch", "Standard", new CommandHandler(FindReplaceController.OnIncrementalSearch), new CommandHandler(FindReplaceController.OnQueryIncrementalSearch));
            pCommandHandlersRegistrator.RegisterCommandHandlers("IncSearchReverse", "Standard", new CommandHandler(FindReplaceController.OnIncrementalSearchReverse), new CommandHandler(FindReplaceController.OnQueryIncrementalSearch));
            pCommandHandlersRegistrator.RegisterCommandHandlers("IncSearchFromBegin", "Standard", new CommandHandler(FindReplaceController.OnIncrementalSearchFromBegin), new CommandHandler(FindReplaceController.OnQueryIncrementalSearch));
        }

        /// <summary>
        /// Resolved again on each access. The as cast gives null if the registered
        /// IFindReplaceController is some other class.
        /// </summary>
        private static FindReplaceController Controller
        {
            get
            {
                return (IocContainerExtentions.Resolve<IFindReplaceController>(ServiceManager.Container, new object[0]) as FindReplaceController);
            }
        }

        private void FindNextSelected()
        {
        }

        /// <summary>
        /// Runs a normal find with FindUp set and clears the flag in finally. The flag therefore
        /// never leaks into later FindNext calls, even when Find throws.
        /// </summary>
        private void FindPrevious()
        {
            this.parameters.Options = this.parameters.Options | FindReplaceOptions.FindUp;
            try
            {
                this.Find(FindReplaceOperations.Find);
            }
            finally
            {
                this.parameters.Options = this.parameters.Options & ~FindReplaceOptions.FindUp;
            }
        }

        private void FindPreviousSelected()
        {
        }

        /// <summary>
        /// Sets the mode, rebuilds the look-in places and picks up the pattern between BeginUpdate
        /// and EndUpdate on the parameters. UpdateLookInPlaces must come after the mode, because
        /// the priorities and the FilesOnDisk entry depend on it. The pattern is copied from the
        /// selection only when the find window is not already active, so running the command again
        /// from that window keeps the typed pattern.
        /// </summary>
        private void ShowFindReplace(FindReplaceMode pMode)
        {
            this.parameters.BeginUpdate();
            try
            {
                this.parameters.CurrentMode = pMode;
                this.UpdateLookInPlaces();
                if (ServiceManager.Windows.ActiveWindow != this.findReplaceWindow)
                {
                    this.TakePatternFromSelection();
                }
            }
            finally
            {
                this.parameters.EndUpdate();
            }
            // Shown only after EndUpdate, once the parameters already hold the new mode and
            // look-in place.
            this.findReplaceWindow.Show();
        }

        /// <summary>
        /// Does nothing unless the active editor is a text search provider whose target supports
        /// incremental search. The shared parameters go along with the direction and restore flags,
        /// which come from the three IncSearch commands.
        /// </summary>
        private void StartIncrementalSearch(bool pReverse, bool pRestoreSelection)
        {
            ITextSearchProvider provider = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
            if (provider != null)
            {
                IIncrementalSearchProvider searchTarget = provider.SearchTarget as IIncrementalSearchProvider;
                if (searchTarget != null)
                {
                    searchTarget.StartIncrementalSearch(this.parameters, pReverse, pRestoreSelection);
                }
            }
        }

        private static void OnFind(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            Controller.ShowFindReplace(FindReplaceMode.Find);
        }

        /// <summary>
        /// The find-next, find-previous and incremental handlers set pStatus to CommandStatusUnused
        /// after running; the handlers that only show a window leave pStatus as passed.
        /// </summary>
        private static void OnFindNext(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            Controller.Find(FindReplaceOperations.Find);
            pStatus = CommandStatus.CommandStatusUnused;
        }

        private static void OnFindPrevious(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            Controller.FindPrevious();
            pStatus = CommandStatus.CommandStatusUnused;
        }

        /// <summary>
        /// Keeps the find-next and find-previous commands always enabled; with an empty pattern,
        /// Find simply does nothing.
        /// </summary>
        private static void OnQueryEnabled(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            pCommand.Enabled = true;
        }

        private static void OnFindNextSelected(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            Controller.FindNextSelected();
        }

        private static void OnFindPreviousSelected(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            Controller.FindPreviousSelected();
        }

        private static void OnReplace(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            Controller.ShowFindReplace(FindReplaceMode.Replace);
        }

        private static void OnFindInFiles(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            Controller.ShowFindReplace(FindReplaceMode.FindInFiles);
        }

        private static void OnReplaceInFiles(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            Controller.ShowFindReplace(FindReplaceMode.ReplaceInFiles);
        }

        private static void OnIncrementalSearch(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            Controller.StartIncrementalSearch(false, false);
            pStatus = CommandStatus.CommandStatusUnused;
        }

        private static void OnIncrementalSearchReverse(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            Controller.StartIncrementalSearch(true, false);
            pStatus = CommandStatus.CommandStatusUnused;
        }

        private static void OnIncrementalSearchFromBegin(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            Controller.StartIncrementalSearch(false, true);
            pStatus = CommandStatus.CommandStatusUnused;
        }

        private static void OnShowFindResults(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            Controller.findResultsWindow.Show();
        }

        /// <summary>
        /// The incremental commands are enabled only when the active editor is a text search
        /// provider; StartIncrementalSearch then also checks its target.
        /// </summary>
        private static void OnQueryIncrementalSearch(ICommand pCommand, ref CommandStatus pStatus, object pData)
        {
            ITextSearchProvider provider = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
            pCommand.Enabled = provider != null;
        }

        /// <summary>
        /// The parameters are created and loaded before the Searcher is built, because the Searcher
        /// takes them from the Parameters property and subscribes to their Changed event. The
        /// project service may not exist yet, so its project events are hooked through
        /// DoWhenServiceCreated with OnProjectServiceCreated as the callback.
        /// </summary>
        public FindReplaceController()
        {
            this.findReplaceWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.FindReplace);
            this.findResultsWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.FindResults);
            // Starts from whatever window is active when the controller is constructed.
            this.lastActiveWindow = ServiceManager.Windows.ActiveWindow;
            this.parameters = new O8iT();
            this.LoadParameters();
            this.searcher = new Searcher(this);
            ServiceManager.Documents.DocumentClosed += new DocumentEventHandler(this.OnDocumentClosed);
            ServiceManager.Shell.Unload += new EventHandler(this.OnShellUnload);
            ServiceManager.Windows.WindowActiveViewChanged += new DocumentWindowEventHandler(this.OnWindowActiveViewChanged);
            ServiceManager.Windows.WindowActivated += new WindowEventHandler(this.OnWindowActivated);
            ServiceManager.TextEditors.ActiveEditorChanged += new EventHandler(this.OnActiveEditorChanged);
            this.projectServiceSubscription = ServiceManager.DoWhenServiceCreated<IProjectService>(new Action<IProjectService>(this.OnProjectServiceCreated), null);
        }

        /// <summary>
        /// The parameters are written back to the registry only here, when the shell unloads.
        /// </summary>
        private void OnShellUnload(object sender, EventArgs args)
        {
            this.SaveParameters();
        }

        /// <summary>
        /// Static lookup for other code. It resolves the controller, asks it for the provider of
        /// the given look-in place, and returns that provider's target as ISearchable. It returns
        /// null when there is no provider or the target is not searchable.
        /// </summary>
        public static ISearchable R82V(LookInPlace pLook)
        {
            ITextSearchProvider provider = (IocContainerExtentions.Resolve<IFindReplaceController>(ServiceManager.Container, new object[0]) as FindReplaceController).GetSearchProvider(pLook);
            if (provider == null)
            {
                return null;
            }
            return (provider.SearchTarget as ISearchable);
        }

        public IFindReplaceParameters Parameters
        {
            get
            {
                return this.parameters;
            }
        }

        /// <summary>
        /// Stores the find view, hands it the shared parameters through a8vn, and passes
        /// OnViewAction to U8vw; OnViewAction dispatches the view's actions.
        /// </summary>
        public void s82v(w8Vm pFindReplaceView)
        {
            this.findReplaceView = pFindReplaceView;
            pFindReplaceView.a8vn(this.parameters);
            pFindReplaceView.U8vw(new EventHandler<Devart.Shell.EventArgs<n8hc?>>(this.OnViewAction));
        }

        /// <summary>
        /// Replaces the results view; ResultsView creates its own p8KD only when none was set here.
        /// </summary>
        public void t82y(p8KD value)
        {
            this.resultsView = value;
        }

        /// <summary>
        /// The shell's registry root followed by Tool Windows\FindReplaceParams, opened under the
        /// current user hive by both LoadParameters and SaveParameters.
        /// </summary>
        private string RegistryKeyPath
        {
            get
            {
                return $"{ServiceManager.Shell.GetRegistryRoot()}{"Tool Windows\\"}{"FindReplaceParams"}";
            }
        }

        /// <summary>
        /// When the key does not exist yet, the parameters keep the values the O8iT constructor
        /// gave them.
        /// </summary>
        private void LoadParameters()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(this.RegistryKeyPath))
            {
                if (key != null)
                {
                    this.parameters.Load(key);
                }
            }
        }

        /// <summary>
        /// CreateSubKey opens the key, or creates it if missing, so saving works even when no key
        /// was ever loaded.
        /// </summary>
        private void SaveParameters()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(this.RegistryKeyPath);
            using (key)
            {
                this.parameters.Save(key);
            }
        }

        /// <summary>
        /// Raised at the end of each UpdateLookInPlaces, after both the available places and the
        /// current place are set.
        /// </summary>
        public event EventHandler ContextChanged;

        /// <summary>
        /// Created on first use unless t82y already supplied one.
        /// </summary>
        private p8KD ResultsView
        {
            get
            {
                if (this.resultsView == null)
                {
                    this.resultsView = new p8KD();
                }
                return this.resultsView;
            }
        }

        /// <summary>
        /// Brings forward the window that holds the search target and returns it. With pWindow
        /// null, the target's document is opened in an editor from its moniker, editor factory and
        /// view; this is how matches in unopened documents become visible. pCloseSearchWindow
        /// closes the find window first. Otherwise, when pShow is set and the find window is
        /// visible, the find window is shown again after the target. isActivatingWindow stays
        /// raised for the whole call and is cleared in finally.
        /// </summary>
        private IWindow ActivateWindow(IWindow pWindow, bool pShow = false, bool pCloseSearchWindow = false)
        {
            this.isActivatingWindow = true;
            try
            {
                if (pCloseSearchWindow)
                {
                    this.findReplaceWindow.Close();
                }
                IWindowService service = ServiceManager.Windows;
                // The window changes are bracketed by BeginUpdate and EndUpdate, with EndUpdate in
                // finally so an exception cannot leave the service mid-update.
                service.BeginUpdate();
                try
                {
                    if (pWindow == null)
                    {
                        pWindow = ServiceManager.UIShell.OpenEditor(this.searcher.Target.Moniker, this.searcher.Target.EditorFactoryId, new DocumentData { View = this.searcher.Target.DocumentView }, !pShow);
                    }
                    else
                    {
                        pWindow.Show();
                        // The results window has no document view to switch to. Any other window
                        // is asked to show the target's view, if it is a document window and the
                        // target has a view.
                        if (pWindow != this.findResultsWindow)
                        {
                            DocumentView documentView = this.searcher.Target?.DocumentView;
                            if (documentView != null)
                            {
                                (pWindow as IDocumentWindow)?.ShowView(documentView, true);
                            }
                        }
                    }
                    if (pShow && !pCloseSearchWindow && this.findReplaceWindow.Visible)
                    {
                        this.findReplaceWindow.Show();
                    }
                }
                finally
                {
                    service.EndUpdate();
                }
                return pWindow;
            }
            finally
            {
                this.isActivatingWindow = false;
            }
        }

        /// <summary>
        /// True when the provider's target is searchable and has a non-empty target selection. As a
        /// side effect it sets targetSelectionPriority, which ChooseLookInPlace reads through
        /// GetLookInPriority, so UpdateLookInPlaces must call this before choosing. Example: a
        /// ContentRect height of 40 gives priority 3, which beats FindResults at 2; a height of 0
        /// gives 0.
        /// </summary>
        private bool HasTargetSelection(ITextSearchProvider pProvider)
        {
            if (pProvider == null)
            {
                return false;
            }
            ISearchable searchTarget = pProvider.SearchTarget as ISearchable;
            if ((searchTarget == null) || ((searchTarget.TargetSelection == null) || searchTarget.TargetSelection.IsEmpty))
            {
                return false;
            }
            this.targetSelectionPriority = (searchTarget.TargetSelection.ContentRect.Height > 0) ? 3 : 0;
            return true;
        }

        /// <summary>
        /// Picks the available place with the highest priority, preferring the current place on a
        /// tie, and then decides whether to keep the user's current place instead. The current
        /// place is kept when it is available and not the default value, unless both it and the
        /// best place are window places and they differ.
        /// </summary>
        private LookInPlace ChooseLookInPlace()
        {
            LookInPlace currentLookIn = default(LookInPlace);
            LookInPlace cur = this.parameters.CurrentLookIn;
            // Starts at int.MinValue, and the default-value check also accepts the first place, so
            // a candidate is always taken when the list is not empty.
            int num = -2147483648;
            bool flag = false;
            foreach (LookInPlace place3 in this.parameters.AvailableLookInPlaces)
            {
                flag |= (cur == place3) && (cur != default(LookInPlace));
                int num2 = this.GetLookInPriority(place3);
                if ((currentLookIn == default(LookInPlace)) || ((num < num2) || ((num == num2) && (place3 == cur))))
                {
                    currentLookIn = place3;
                    num = num2;
                }
            }
            // Example in Find mode with CurrentWindow, Selection and FindResults available: the
            // priorities are 1, 1 and 2, so the best is FindResults. A current place of Selection
            // is not a window place and is returned as is; a current place of CurrentWindow is, so
            // FindResults replaces it.
            if (flag && ((cur == currentLookIn) || !this.IsWindowLookIn(cur) || !this.IsWindowLookIn(currentLookIn)))
            {
                return cur;
            }
            return currentLookIn;
        }

        /// <summary>
        /// Selection, DefaultProject and FilesOnDisk are not window places, and this is what lets
        /// ChooseLookInPlace keep them over a higher-ranked window place.
        /// </summary>
        private bool IsWindowLookIn(LookInPlace pLook)
        {
            switch (pLook)
            {
                case LookInPlace.CurrentWindow:
                case LookInPlace.FindResults:
                case LookInPlace.TargetSelection:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing with a null or empty pattern. After a successful find, the match is brought
        /// into view, and a floating find window is moved off it. A cancelled search is traced and
        /// swallowed, so the command returns normally.
        /// </summary>
        private void Find(FindReplaceOperations operation = FindReplaceOperations.Find)
        {
            if (!string.IsNullOrEmpty(this.parameters.Pattern))
            {
                try
                {
                    if (this.searcher.Find(operation))
                    {
                        this.ShowFoundItem();
                        if (this.findReplaceWindow.Visible && this.findReplaceWindow.IsFloating)
                        {
                            this.MoveFindWindowAwayFromSelection();
                        }
                    }
                }
                catch (OperationCanceledException ex)
                {
                    Tracer.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// For find-all, the results window is activated before the search, and the find window is
        /// closed if it floats. The results view gets the result set after a find, but after a
        /// replace only when the run was complete. Afterwards the results window is activated again
        /// with pShow equal to canReplace, and a replace ends with the summary from
        /// ShowReplaceResult.
        /// </summary>
        private void FindOrReplaceAll(bool canReplace)
        {
            ISearchResultSet results = null;
            p8KD winRect = this.ResultsView;
            // I8Kq receives the parameters before the search, and j8KJ is paired with it in
            // finally, so it runs even if the search throws.
            winRect.I8Kq(this.parameters);
            try
            {
                if (!canReplace)
                {
                    this.ActivateWindow(this.findResultsWindow, true, this.findReplaceWindow.IsFloating);
                }
                results = this.searcher.SearchAll(canReplace);
                if (!canReplace || !results.Incomplete)
                {
                    winRect.d8KC(results);
                }
            }
            finally
            {
                winRect.j8KJ();
            }
            this.ActivateWindow(this.findResultsWindow, canReplace, false);
            if (canReplace)
            {
                this.ShowReplaceResult(results);
            }
        }

        /// <summary>
        /// Finds a text search provider for the two window-based places, or returns null; there
        /// must be at least one document and a searchable target. For Selection, the document
        /// service itself, cast to ITextSearchProvider, is returned. Otherwise the visible active
        /// view of the active document window is preferred, then the first other view of that
        /// document whose control is a provider.
        /// </summary>
        private ITextSearchProvider GetWindowSearchProvider(LookInPlace pLook)
        {
            IDocumentService service = ServiceManager.Documents;
            ITextSearchProvider provider = service as ITextSearchProvider;
            ISearchable searchTarget = provider.SearchTarget as ISearchable;
            if ((service.Count == 0) || (searchTarget == null))
            {
                return null;
            }
            if (pLook == LookInPlace.Selection)
            {
                return provider;
            }
            IDocumentWindow window = ServiceManager.Windows.ActiveDocumentWindow;
            if (((window != null) ? window.ActiveView : null) != null)
            {
                if (window.ActiveView.Visible)
                {
                    ITextSearchProvider provider2 = window.ActiveView.Control as ITextSearchProvider;
                    if (provider2 != null)
                    {
                        return provider2;
                    }
                }
            }
            IDocumentViewProvider document = ((window != null) ? window.Document : null) as IDocumentViewProvider;
            if (document != null)
            {
                // Skips the active view, which was already tried above or is hidden.
                for (int i = 0; i < document.Views.Count; i++)
                {
                    if (document.Views[i] != window.ActiveView)
                    {
                        ITextSearchProvider provider3 = document.Views[i].Control as ITextSearchProvider;
                        if (provider3 != null)
                        {
                            return provider3;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Ranks a place for ChooseLookInPlace; a higher number wins. In the in-files modes, the
        /// file places rank 1 only when a folder set with non-empty Folders exists, and
        /// CurrentWindow and Selection drop to 0; outside those modes, CurrentWindow and Selection
        /// rank 1. FindResults is always 2, TargetSelection takes targetSelectionPriority, and any
        /// other place gets -2.
        /// </summary>
        private int GetLookInPriority(LookInPlace pLook)
        {
            bool flag = (this.parameters.CurrentMode == FindReplaceMode.FindInFiles) || (this.parameters.CurrentMode == FindReplaceMode.ReplaceInFiles);
            switch (pLook)
            {
                case LookInPlace.CurrentWindow:
                case LookInPlace.Selection:
                    if (!flag)
                    {
                        return 1;
                    }
                    return 0;

                case LookInPlace.DefaultProject:
                case LookInPlace.FilesOnDisk:
                    if (flag && ((this.parameters.CurrentFolderSet != null) && !string.IsNullOrEmpty(this.parameters.CurrentFolderSet.Folders)))
                    {
                        return 1;
                    }
                    return 0;

                case LookInPlace.FindResults:
                    return 2;

                case LookInPlace.TargetSelection:
                    return this.targetSelectionPriority;
            }
            return -2;
        }

        /// <summary>
        /// Computes a new top-left corner that clears the avoided rectangle by a 10-pixel gap. It
        /// tries the right side, then the left, then above, and finally below; only one coordinate
        /// changes, and the other stays where the window is. Example: working area right edge 1920,
        /// avoided right edge 1500, window width 400: 1920 - 1500 - 10 = 410 is at least 400, so x
        /// becomes 1510.
        /// </summary>
        private Point GetNonOverlappingLocation(Rectangle pParent, Rectangle pAvoid)
        {
            int gap = 10;
            // The working area of the screen showing the find view bounds every check below.
            Screen screen = Screen.FromHandle(this.findReplaceView.Handle);
            Rectangle workingArea = screen.WorkingArea;
            int x = pParent.Left;
            int y = pParent.Top;
            if ((workingArea.Right - pAvoid.Right) - gap >= pParent.Width)
            {
                x = pAvoid.Right + gap;
            }
            else if ((pAvoid.Left - workingArea.Left) - gap >= pParent.Width)
            {
                x = (pAvoid.Left - pParent.Width) - gap;
            }
            else if ((pAvoid.Top - pParent.Height) - gap >= workingArea.Top)
            {
                y = (pAvoid.Top - pParent.Height) - gap;
            }
            else
            {
                // Last resort is below the avoided rectangle, pulled up when needed so that a
                // tool-window caption height plus the gap still fits above the working area's
                // bottom edge.
                y = pAvoid.Bottom + gap;
                if (((y + SystemInformation.ToolWindowCaptionHeight) + gap) > workingArea.Bottom)
                {
                    y = (workingArea.Bottom - SystemInformation.ToolWindowCaptionHeight) - gap;
                }
            }
            return new Point(x, y);
        }

        /// <summary>
        /// Maps a look-in place to a provider, or null when the place has nothing to search.
        /// DefaultProject checks IsServiceLoaded before touching Projects. FilesOnDisk reuses one
        /// FileSearchProvider built on the shared parameters. Any object that is not an
        /// ITextSearchProvider becomes null through the final cast.
        /// </summary>
        private ITextSearchProvider GetSearchProvider(LookInPlace pLook)
        {
            object obj3 = null;
            switch (pLook)
            {
                case LookInPlace.CurrentWindow:
                case LookInPlace.Selection:
                    obj3 = this.GetWindowSearchProvider(pLook);
                    break;

                case LookInPlace.DefaultProject:
                    obj3 = ServiceManager.IsServiceLoaded<IProjectService>() ? ServiceManager.Projects.CurrentProject : null;
                    break;

                case LookInPlace.FindResults:
                {
                    IToolWindow toolWindow = this.lastActiveWindow as IToolWindow;
                    // Only a visible tool window that was the last active window counts, and its
                    // hosted control must itself be a provider.
                    obj3 = ((toolWindow != null) && toolWindow.Visible) ? toolWindow.HostedControl : null;
                    break;
                }
                case LookInPlace.FilesOnDisk:
                {
                    if (this.fileSearchProvider == null)
                    {
                        this.fileSearchProvider = new FileSearchProvider(this.parameters);
                    }
                    obj3 = this.fileSearchProvider;
                    break;
                }
                case LookInPlace.TargetSelection:
                    // Searches within the find-results provider when there is one, otherwise
                    // within the current window's provider.
                    return (this.GetSearchProvider(LookInPlace.FindResults) ?? this.GetSearchProvider(LookInPlace.CurrentWindow));
            }
            return (obj3 as ITextSearchProvider);
        }

        /// <summary>
        /// A cancelled count is treated as zero. The not-found message appears only for zero; a
        /// positive count shows no message here.
        /// </summary>
        private void CountMatches()
        {
            int foundCount = 0;
            try
            {
                foundCount = this.searcher.CountMatches();
            }
            catch (OperationCanceledException)
            {
            }
            if (foundCount == 0)
            {
                ServiceManager.Messages.ShowInformation(null, StringsRes.ResultNotFound);
            }
        }

        /// <summary>
        /// Moves the floating find window when it covers the match's selection on screen. If the
        /// view has no form, or its form is the main window, the native parent chain is walked with
        /// GetAncestor flag 1. Reaching the main window means the view is docked, and nothing
        /// moves. Otherwise the last window before the desktop is the one that gets moved.
        /// </summary>
        private void MoveFindWindowAwayFromSelection()
        {
            ITargetSelection selection = this.searcher.Target.TargetSelection;
            if (selection != null)
            {
                IntPtr searchControl = IntPtr.Zero;
                Form parent = this.findReplaceView.FindForm();
                if ((parent == null) || (parent == ServiceManager.MainWindow))
                {
                    IntPtr mainWindowHandle = ServiceManager.MainWindow.Handle;
                    IntPtr desktopWindow = UnsafeNativeMethods.GetDesktopWindow();
                    searchControl = this.findReplaceView.Handle;
                    while (true)
                    {
                        IntPtr hWnd = UnsafeNativeMethods.GetAncestor(searchControl, 1);
                        if ((hWnd == IntPtr.Zero) || (hWnd == desktopWindow))
                        {
                            break;
                        }
                        if (hWnd == mainWindowHandle)
                        {
                            return;
                        }
                        searchControl = hWnd;
                    }
                }
                Rectangle searchWindowRect = new Rectangle();
                if (parent != null)
                {
                    searchWindowRect = parent.Bounds;
                }
                else
                {
                    searchWindowRect = WinUtils.GetWindowRect(searchControl);
                }
                Rectangle itemRect = selection.ScreenRect;
                if (searchWindowRect.IntersectsWith(itemRect))
                {
                    Point newWindowPos = this.GetNonOverlappingLocation(searchWindowRect, itemRect);
                    if (parent != null)
                    {
                        // Only the location is applied; the 100 by 100 size is ignored because of
                        // BoundsSpecified.Location.
                        parent.SetBounds(newWindowPos.X, newWindowPos.Y, 100, 100, BoundsSpecified.Location);
                    }
                    else
                    {
                        // Flags 5 combine SWP_NOSIZE and SWP_NOZORDER, so only the position
                        // changes.
                        UnsafeNativeMethods.SetWindowPos(searchControl, IntPtr.Zero, newWindowPos.X, newWindowPos.Y, 0, 0, 5);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the current text of the current look-in target into the pattern; a null or empty
        /// text leaves the existing pattern alone.
        /// </summary>
        private void TakePatternFromSelection()
        {
            ITextSearchProvider searchControl = this.GetSearchProvider(this.parameters.CurrentLookIn);
            ISearchable searchTarget = (searchControl != null) ? (searchControl.SearchTarget as ISearchable) : null;
            string currentText = (searchTarget != null) ? searchTarget.CurrentText : null;
            if (!string.IsNullOrEmpty(currentText))
            {
                this.parameters.Pattern = currentText;
            }
        }

        /// <summary>
        /// An incomplete run reports that the replace was cancelled, whatever count it reached.
        /// Otherwise the count is formatted into the done message, and zero gives not found.
        /// </summary>
        private void ShowReplaceResult(ISearchResultSet pResults)
        {
            int count = pResults.MatchesCount;
            if (pResults.Incomplete)
            {
                ServiceManager.Messages.ShowInformation(this.findReplaceView, StringsRes.ReplaceCancelled);
            }
            else if (count > 0)
            {
                ServiceManager.Messages.ShowInformation(this.findReplaceView, StringsRes.ReplaceAllDone, new object[] { count });
            }
            else
            {
                ServiceManager.Messages.ShowInformation(this.findReplaceView, StringsRes.ResultNotFound);
            }
        }

        /// <summary>
        /// Brings the match into view. A target that is a control is shown in its hosting window.
        /// Otherwise the document is looked up by moniker; when none is open, ActivateWindow opens
        /// an editor, and the searcher switches to the new view's provider, which runs Find again
        /// there.
        /// </summary>
        private void ShowFoundItem()
        {
            Control control = this.searcher.Target as Control;
            if (control != null)
            {
                this.ActivateWindow(MiscUtils.GetWindowFromControl(control), this.findReplaceWindow.Visible, false);
            }
            else
            {
                IDocument document = ServiceManager.Documents.FindDocument(this.searcher.Target.Moniker);
                IDocumentWindow windowf = this.ActivateWindow((document != null) ? document.Window : null, this.findReplaceWindow.Visible, false) as IDocumentWindow;
                // Only for a freshly opened document; a document that was already open keeps the
                // current provider.
                if ((windowf != null) && (document == null) && (windowf.ActiveView != null))
                {
                    this.searcher.ChangeProvider(windowf.ActiveView.Control as ITextSearchProvider);
                }
            }
        }

        private void OnProjectServiceCreated(IProjectService pService)
        {
            pService.ProjectAdded += new ProjectEventHandler(this.OnProjectAdded);
            pService.ProjectRemoved += new ProjectEventHandler(this.OnProjectRemoved);
        }

        /// <summary>
        /// Rebuilds the offered places from O8iT.Q8iY plus each place that has a provider right
        /// now. FilesOnDisk is added only in the in-files modes. TargetSelection is added when the
        /// find-results provider, or failing that the current window provider, has a selection.
        /// HasTargetSelection must run before ChooseLookInPlace, because it sets the priority that
        /// the choice reads.
        /// </summary>
        private void UpdateLookInPlaces()
        {
            List<LookInPlace> places = new List<LookInPlace>(O8iT.Q8iY);
            ITextSearchProvider sp = this.GetSearchProvider(LookInPlace.CurrentWindow);
            if (sp != null)
            {
                places.Add(LookInPlace.CurrentWindow);
            }
            if (this.GetSearchProvider(LookInPlace.Selection) != null)
            {
                places.Add(LookInPlace.Selection);
            }
            ITextSearchProvider searchFiles = this.GetSearchProvider(LookInPlace.FindResults);
            if (searchFiles != null)
            {
                places.Add(LookInPlace.FindResults);
            }
            if (this.GetSearchProvider(LookInPlace.DefaultProject) != null)
            {
                places.Add(LookInPlace.DefaultProject);
            }
            if ((this.parameters.CurrentMode == FindReplaceMode.FindInFiles) || (this.parameters.CurrentMode == FindReplaceMode.ReplaceInFiles))
            {
                places.Add(LookInPlace.FilesOnDisk);
            }
            if (this.HasTargetSelection(searchFiles ?? sp))
            {
                places.Add(LookInPlace.TargetSelection);
            }
            this.parameters.BeginUpdate();
            try
            {
                this.parameters.AvailableLookInPlaces = places;
                this.parameters.CurrentLookIn = this.ChooseLookInPlace();
            }
            finally
            {
                this.parameters.EndUpdate();
            }
            this.ContextChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs a view action while the wait indicator is on, stopping it in finally. A null action
        /// does nothing, and so does an unknown value. ReplaceAll breaks out of the switch to reach
        /// FindOrReplaceAll(true); every other case returns directly.
        /// </summary>
        private void OnViewAction(object sender, Devart.Shell.EventArgs<n8hc?> e)
        {
            ServiceManager.Wait.Start();
            try
            {
                n8hc? nullable = e.Value;
                if (nullable.HasValue)
                {
                    switch (nullable.GetValueOrDefault())
                    {
                        case n8hc.FindNext:
                            this.Find(FindReplaceOperations.Find);
                            return;

                        case n8hc.FindAll:
                            this.FindOrReplaceAll(false);
                            return;

                        case n8hc.Count:
                            this.CountMatches();
                            return;

                        case n8hc.ReplaceNext:
                            this.searcher.Replace();
                            return;

                        case n8hc.ReplaceAll:
                            break;

                        default:
                            return;
                    }
                    this.FindOrReplaceAll(true);
                }
            }
            finally
            {
                ServiceManager.Wait.Stop();
            }
        }

        /// <summary>
        /// A closed document can take away the current window or selection provider, so the places
        /// are rebuilt.
        /// </summary>
        private void OnDocumentClosed(IDocument pDocument)
        {
            this.UpdateLookInPlaces();
        }

        /// <summary>
        /// Adding a project rebuilds the places only while the find window is visible; removing one
        /// always rebuilds them.
        /// </summary>
        private void OnProjectAdded(IProject pProject)
        {
            if (this.findReplaceWindow.Visible)
            {
                this.UpdateLookInPlaces();
            }
        }

        private void OnProjectRemoved(IProject pProject)
        {
            this.UpdateLookInPlaces();
        }

        /// <summary>
        /// Points the results view at the searchable target of the newly active view, when that
        /// view's control is a provider; pActiveForm is dereferenced and must not be null.
        /// </summary>
        private void OnWindowActiveViewChanged(IDocumentWindow pWindow, IDocumentView pActiveForm, IDocumentView pPrevActiveForm)
        {
            ITextSearchProvider searchProvider = pActiveForm.Control as ITextSearchProvider;
            if (searchProvider != null)
            {
                this.ResultsView.M8Kt(searchProvider.SearchTarget as ISearchable);
            }
        }

        /// <summary>
        /// Ignored while ActivateWindow runs. On switching to a document window in Selection
        /// look-in, the provider is reset. In CurrentWindow look-in, the searcher drops its
        /// provider and target, except when the previous window was the find window, so find-next
        /// issued from the find window keeps its place. Any window other than the find window is
        /// remembered, and the places are rebuilt for every outside activation.
        /// </summary>
        private void OnWindowActivated(IWindow pWindow)
        {
            if (!this.isActivatingWindow)
            {
                if (pWindow != this.findReplaceWindow)
                {
                    if (pWindow is IDocumentWindow)
                    {
                        if (this.Parameters.CurrentLookIn == LookInPlace.Selection)
                        {
                            ITextSearchProviderEx controller = (this.searcher == null) ? null : (this.searcher.Provider as ITextSearchProviderEx);
                            if (controller != null)
                            {
                                controller.Reset();
                            }
                        }
                        else if ((this.lastActiveWindow != this.findReplaceWindow) && (this.Parameters.CurrentLookIn == LookInPlace.CurrentWindow))
                        {
                            this.searcher.Reset(false);
                        }
                    }
                    this.lastActiveWindow = pWindow;
                }
                this.UpdateLookInPlaces();
            }
        }

        /// <summary>
        /// Moves the editor event subscriptions from the old active editor to the new one;
        /// AttachEditorEvents skips a null editor on either side.
        /// </summary>
        private void OnActiveEditorChanged(object sender, EventArgs e)
        {
            if (ServiceManager.TextEditors.ActiveEditor != this.activeEditor)
            {
                this.AttachEditorEvents(this.activeEditor, false);
                this.activeEditor = ServiceManager.TextEditors.ActiveEditor;
                this.AttachEditorEvents(this.activeEditor, true);
            }
        }

        private void AttachEditorEvents(ITextEditor pTextEditor, bool pAttach)
        {
            if (pTextEditor != null)
            {
                if (pAttach)
                {
                    pTextEditor.MouseAction += new EventHandler<TextMouseEventArgs>(this.OnEditorMouseAction);
                    pTextEditor.TextChanged += new EventHandler<TextChangedEventArgs>(this.OnEditorTextChanged);
                    pTextEditor.KeyDown += new KeyEventHandler(this.OnEditorKeyDown);
                }
                else
                {
                    pTextEditor.MouseAction -= new EventHandler<TextMouseEventArgs>(this.OnEditorMouseAction);
                    pTextEditor.TextChanged -= new EventHandler<TextChangedEventArgs>(this.OnEditorTextChanged);
                    pTextEditor.KeyDown -= new KeyEventHandler(this.OnEditorKeyDown);
                }
            }
        }

        /// <summary>
        /// Only the arrow keys, Prior (Page Up) and Next (Page Down) reset the search position
        /// here; text edits are covered by OnEditorTextChanged.
        /// </summary>
        private void OnEditorKeyDown(object sender, KeyEventArgs e)
        {
            if ((((e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Down)) || ((e.KeyCode == Keys.Left) || (e.KeyCode == Keys.Right))) || ((e.KeyCode == Keys.Prior) || (e.KeyCode == Keys.Next)))
            {
                this.ResetSearchPosition();
            }
        }

        private void OnEditorTextChanged(object sender, TextChangedEventArgs e)
        {
            this.ResetSearchPosition();
        }

        /// <summary>
        /// Only clicks reset the position; other mouse actions leave it.
        /// </summary>
        private void OnEditorMouseAction(object sender, TextMouseEventArgs e)
        {
            if (e.MouseAction == TextMouseAction.Click)
            {
                this.ResetSearchPosition();
            }
        }

        /// <summary>
        /// Reset(true) keeps the provider and target but clears the match state. The next Find then
        /// calls target.Find with the parameters instead of FindNext, and the match count restarts
        /// at zero.
        /// </summary>
        private void ResetSearchPosition()
        {
            this.searcher.Reset(true);
        }

        /// <summary>
        /// Runs a find-all or replace-all over many targets as an AsyncOperation while l8Kw shows
        /// progress and offers cancel. Cancel and failure both mark the results incomplete; cancel
        /// also sets CancelRequested, which Searcher checks between targets. Completion closes the
        /// progress form and clears CancelRequested.
        /// </summary>
        private class FindAllOperation : AsyncOperation
        {
            private O8iT parameters;
            private FindReplaceController.SearchAction action;
            private n8hc operation;
            private Devart.Shell.Common.SearchResults results;
            private l8Kw progressForm;

            public FindAllOperation(FindReplaceController.SearchAction pAction, n8hc pOperation) : base(null, true)
            {
                this.action = pAction;
                this.operation = pOperation;
                // The caption depends on whether the operation is a replace-all or a find-all.
                this.progressForm = new l8Kw {
                    Text = (pOperation == n8hc.ReplaceAll) ? ShellSR.ReplaceAllCaption : ShellSR.FindAllCaption
                };
                this.progressForm.Cancel += new EventHandler(this.OnCancel);
            }

            /// <summary>
            /// Creates the result set with the current options, starts the work with Start(false),
            /// then hands the parameters to the progress form through X8K7. It returns the same
            /// results object that the DoWork action adds to.
            /// </summary>
            public Devart.Shell.Common.SearchResults Run(O8iT pOptions)
            {
                this.parameters = pOptions;
                this.results = new Devart.Shell.Common.SearchResults(pOptions.Options);
                base.Start(false);
                this.progressForm.X8K7(pOptions);
                return this.results;
            }

            /// <summary>
            /// Called by ForEachTarget for each target and by OnDone with null. The update goes
            /// through base.Target.Invoke; a null target closes the form.
            /// </summary>
            public void ReportTarget(ISearchable pTarget)
            {
                System.Action<ISearchable> update = new System.Action<ISearchable>(this.UpdateProgress);
                base.Target.Invoke(update, new object[] { pTarget });
            }

            /// <summary>
            /// Runs the Searcher action, FindAllIn or ReplaceAllIn, on the shared result set.
            /// </summary>
            protected override void DoWork()
            {
                this.action(this.results);
            }

            /// <summary>
            /// Closes the progress form first, then clears CancelRequested after base processing,
            /// so an old cancel does not stop later searches.
            /// </summary>
            protected override void OnDone(AsyncOperationEventArgs e)
            {
                this.ReportTarget(null);
                base.OnDone(e);
                this.parameters.CancelRequested = false;
            }

            protected override void OnFailed(AsyncExceptionEventArgs e)
            {
                this.results.Incomplete = true;
                base.OnFailed(e);
            }

            /// <summary>
            /// Marks the results incomplete before requesting cancel, so the caller sees the
            /// partial result as such. ForEachTarget and MoveToNextTarget stop at their next check
            /// of CancelRequested.
            /// </summary>
            private void OnCancel(object a, EventArgs args)
            {
                this.results.Incomplete = true;
                this.parameters.CancelRequested = true;
                this.Cancel();
            }

            /// <summary>
            /// Unsubscribes from Cancel before closing the form, so a later Cancel event no longer
            /// reaches this operation.
            /// </summary>
            private void UpdateProgress(ISearchable pTarget)
            {
                if (pTarget != null)
                {
                    this.progressForm.T8K8(pTarget.Moniker);
                }
                else
                {
                    this.progressForm.Cancel -= new EventHandler(this.OnCancel);
                    this.progressForm.Close();
                }
            }
        }

        /// <summary>
        /// Holds the state of a search in progress: the provider for the current look-in place, the
        /// target being searched, whether the next search on it is the first, and how many matches
        /// were seen. Interactive finds step from target to target only in multi-target places. The
        /// walks over all targets end with a reset.
        /// </summary>
        private class Searcher
        {
            private FindReplaceController controller;
            private ITextSearchProvider provider;
            private ISearchable target;
            /// <summary>
            /// Non-null only during RunInBackground, so ForEachTarget reports progress only for
            /// background runs.
            /// </summary>
            private FindReplaceController.FindAllOperation backgroundOperation;
            /// <summary>
            /// Set once a find hits after the last reset; Replace replaces only while it is true.
            /// </summary>
            private bool hasMatch;
            /// <summary>
            /// Matches seen since the last reset; it decides between the no-more-occurrences and
            /// not-found messages.
            /// </summary>
            private int matchCount;
            /// <summary>
            /// When true, the next search on the target calls Find with the parameters instead of
            /// FindNext.
            /// </summary>
            private bool isFirstSearch = true;

            /// <summary>
            /// Requires the controller's Parameters to be the O8iT its constructor created before
            /// building this Searcher.
            /// </summary>
            public Searcher(FindReplaceController pFind)
            {
                this.controller = pFind;
                this.Parameters = pFind.Parameters as O8iT;
                this.Parameters.Changed += new EventHandler<FindReplaceParametersChangedEventArgs>(this.OnParametersChanged);
            }

            public O8iT Parameters { get; private set; }

            /// <summary>
            /// Looked up on first use for the current look-in place and cached until Reset(false)
            /// clears it.
            /// </summary>
            public ITextSearchProvider Provider
            {
                get
                {
                    if (this.provider == null)
                    {
                        this.provider = this.controller.GetSearchProvider(this.Parameters.CurrentLookIn);
                    }
                    return this.provider;
                }
            }

            /// <summary>
            /// Taken from the provider's SearchTarget on first use, when that target is searchable.
            /// On a real change, the setter resets the match state for single-target places and
            /// releases the file of a previous FileItem target before storing the new one.
            /// </summary>
            public ISearchable Target
            {
                get
                {
                    if (this.target == null)
                    {
                        this.target = (this.Provider != null) ? (this.provider.SearchTarget as ISearchable) : null;
                    }
                    return this.target;
                }
                private set
                {
                    if (this.target != value)
                    {
                        if (this.IsSingleTarget)
                        {
                            this.Reset(true);
                        }
                        FileItem item = this.target as FileItem;
                        if (item != null)
                        {
                            item.ReleaseFile();
                        }
                        this.target = value;
                    }
                }
            }

            /// <summary>
            /// Used by ShowFoundItem after a match's document was opened in an editor. When the
            /// current provider accepts the new one through ChangeTarget, the search restarts on
            /// the new target and Find runs again. The decrement offsets the increment that
            /// MoveToNextTarget makes when that repeated Find matches.
            /// </summary>
            public void ChangeProvider(ITextSearchProvider pNewProvider)
            {
                ITextSearchProviderEx searchController = this.provider as ITextSearchProviderEx;
                if ((searchController != null) && searchController.ChangeTarget(pNewProvider))
                {
                    this.Target = pNewProvider.SearchTarget as ISearchable;
                    this.isFirstSearch = true;
                    this.matchCount--;
                    this.controller.Find(FindReplaceOperations.Find);
                }
            }

            /// <summary>
            /// Searches the current target, starting with Find on the parameters or continuing with
            /// FindNext. On a miss in a multi-target place, MoveNext advances to the next target
            /// and the search recurses there. On a miss with no further target, the message is
            /// shown and the state resets. Returns whether a match was found.
            /// </summary>
            public bool Find(FindReplaceOperations operation)
            {
                bool result = false;
                if (this.EnsureTarget())
                {
                    result = this.isFirstSearch ? this.target.Find(this.Parameters) : this.target.FindNext();
                    if (this.MoveNext(result, operation))
                    {
                        result = this.Find(operation);
                    }
                    else if (!result)
                    {
                        this.ReportNotFound();
                    }
                }
                return result;
            }

            /// <summary>
            /// Project and disk searches run in the background with progress. The window places run
            /// synchronously into a fresh result set with the current options.
            /// </summary>
            public ISearchResultSet SearchAll(bool pReplace)
            {
                Devart.Shell.Common.SearchResults results;
                bool byFileSet = (this.Parameters.CurrentLookIn == LookInPlace.DefaultProject) || (this.Parameters.CurrentLookIn == LookInPlace.FilesOnDisk);
                if (byFileSet)
                {
                    results = this.RunInBackground(pReplace);
                }
                else
                {
                    results = new Devart.Shell.Common.SearchResults(this.Parameters.Options);
                    this.ProcessAll(results, pReplace);
                }
                return results;
            }

            /// <summary>
            /// Sums MarkAll over every target that ForEachTarget visits, passing false as its
            /// second argument; CheckItemsCount is the operation that subsequent targets must
            /// support.
            /// </summary>
            public int CountMatches()
            {
                int foundCount = 0;
                this.ForEachTarget(new FindReplaceOperations[] { FindReplaceOperations.CheckItemsCount }, t => foundCount += t.MarkAll(this.Parameters, false), null);
                return foundCount;
            }

            /// <summary>
            /// Replaces the current match only when a find has already hit since the last reset,
            /// then finds onward with the Replace operation. So the first replace-next after a
            /// reset only finds.
            /// </summary>
            public void Replace()
            {
                if (this.hasMatch && this.EnsureTarget())
                {
                    this.target.ReplaceCurrent(this.Parameters);
                }
                this.controller.Find(FindReplaceOperations.Replace);
            }

            /// <summary>
            /// With pSaveSearchPos false, the provider is reset when it supports that, and both
            /// provider and target are dropped, so the next access looks them up again for the
            /// current place. Either way the next search starts fresh and the count returns to
            /// zero.
            /// </summary>
            public void Reset(bool pSaveSearchPos)
            {
                if (!pSaveSearchPos)
                {
                    ITextSearchProviderEx ex = this.provider as ITextSearchProviderEx;
                    if (ex != null)
                    {
                        ex.Reset();
                    }
                    this.provider = null;
                    this.Target = null;
                }
                this.isFirstSearch = true;
                this.hasMatch = false;
                this.matchCount = 0;
            }

            /// <summary>
            /// Places whose one target a find never leaves. Selection, DefaultProject and
            /// FilesOnDisk step through further targets.
            /// </summary>
            private bool IsSingleTarget
            {
                get
                {
                    return ((this.Parameters.CurrentLookIn == LookInPlace.CurrentWindow) || (this.Parameters.CurrentLookIn == LookInPlace.FindResults)) || (this.Parameters.CurrentLookIn == LookInPlace.TargetSelection);
                }
            }

            /// <summary>
            /// Brings the cached target in line with the provider's current target, switching
            /// through the setter when they differ. Returns whether there is a target to search.
            /// </summary>
            private bool EnsureTarget()
            {
                if ((this.target != null) && (this.Provider != null))
                {
                    ISearchable searchTarget = this.provider.SearchTarget as ISearchable;
                    if (searchTarget != this.target)
                    {
                        this.Target = searchTarget;
                    }
                }
                return (this.Target != null);
            }

            private bool MoveNext(bool pFound, FindReplaceOperations pOperation)
            {
                return this.MoveToNextTarget(pFound, new FindReplaceOperations[] { pOperation });
            }

            /// <summary>
            /// Returns true only when it moved to another target that supports every given
            /// operation. A hit just counts the match and stays. A miss in a single-target place
            /// returns false. A miss elsewhere takes provider.NextTarget and recurses past targets
            /// that lack any operation flag. A pending cancel returns false before any state
            /// changes.
            /// </summary>
            private bool MoveToNextTarget(bool pFound, FindReplaceOperations[] pOperation)
            {
                if (this.Parameters.CancelRequested)
                {
                    return false;
                }
                // Cleared so a later search on the same target continues with FindNext.
                this.isFirstSearch = false;
                bool result = false;
                if (pFound)
                {
                    this.matchCount++;
                    this.hasMatch = true;
                }
                else if (!this.IsSingleTarget)
                {
                    this.Target = this.provider.NextTarget as ISearchable;
                    result = this.target != null;
                    this.isFirstSearch = true;
                    if (this.target != null)
                    {
                        foreach (FindReplaceOperations operation in pOperation)
                        {
                            if (!this.target.SupportedOperations.HasFlag(operation))
                            {
                                return this.MoveToNextTarget(false, pOperation);
                            }
                        }
                    }
                }
                return result;
            }

            private void FindAllIn(Devart.Shell.Common.SearchResults pResults)
            {
                this.ProcessAll(pResults, false);
            }

            /// <summary>
            /// Finds or replaces on every target into results. The final action stores the
            /// provider's item count as ProcessedItemsCount; ForEachTarget runs it before its
            /// closing reset, while provider is still set. Replace skips targets lacking Replace or
            /// FindAll, both while stepping and again inside the callback.
            /// </summary>
            private void ProcessAll(ISearchResultSet results, bool replace)
            {
                System.Action action = () => {
                    Devart.Shell.Common.SearchResults results1 = results as Devart.Shell.Common.SearchResults;
                    if (results1 != null)
                    {
                        results1.ProcessedItemsCount = (this.provider != null) ? this.provider.ItemCount : 0;
                    }
                };
                if (replace)
                {
                    this.ForEachTarget(new FindReplaceOperations[] { FindReplaceOperations.Replace, FindReplaceOperations.FindAll }, delegate (ISearchable target) {
                        if (target.SupportedOperations.HasFlag(FindReplaceOperations.Replace) && target.SupportedOperations.HasFlag(FindReplaceOperations.FindAll))
                        {
                            target.ReplaceAll(this.Parameters, results);
                        }
                    }, action);
                }
                else
                {
                    this.ForEachTarget(new FindReplaceOperations[] { FindReplaceOperations.FindAll }, delegate (ISearchable target) {
                        target.FindAll(this.Parameters, results);
                    }, action);
                }
            }

            /// <summary>
            /// Resets first, so the walk starts from the provider's target looked up afresh.
            /// pAction is then applied to each target until none is left, a cancel is requested, or
            /// a LimitExceededException stops it. pFinally runs before the last Reset(false) clears
            /// provider and target, so it can still read them. With no target, nothing runs, not
            /// even pFinally.
            /// </summary>
            private void ForEachTarget(FindReplaceOperations[] pOperations, System.Action<ISearchable> pAction, System.Action pFinally = null)
            {
                this.Reset(false);
                if (this.Target != null)
                {
                    do
                    {
                        if (this.Parameters.CancelRequested)
                        {
                            break;
                        }
                        if (this.backgroundOperation != null)
                        {
                            this.backgroundOperation.ReportTarget(this.target);
                        }
                        try
                        {
                            pAction(this.target);
                        }
                        catch (LimitExceededException)
                        {
                            break;
                        }
                    }
                    while (this.MoveToNextTarget(false, pOperations));
                    if (pFinally != null)
                    {
                        pFinally();
                    }
                    this.Reset(false);
                }
            }

            /// <summary>
            /// Wraps FindAllIn or ReplaceAllIn in a FindAllOperation and runs it. The field is
            /// cleared in finally, so later walks stop reporting progress even after a failure.
            /// </summary>
            private Devart.Shell.Common.SearchResults RunInBackground(bool pReplace)
            {
                this.backgroundOperation = pReplace ? new FindReplaceController.FindAllOperation(new FindReplaceController.SearchAction(this.ReplaceAllIn), n8hc.ReplaceAll) : new FindReplaceController.FindAllOperation(new FindReplaceController.SearchAction(this.FindAllIn), n8hc.FindAll);
                try
                {
                    return this.backgroundOperation.Run(this.Parameters);
                }
                finally
                {
                    this.backgroundOperation = null;
                }
            }

            /// <summary>
            /// Skips the message when the NoMessages option is set, and resets afterwards in either
            /// case, so the next find starts over.
            /// </summary>
            private void ReportNotFound()
            {
                if (!this.Parameters.Options.HasFlag(FindReplaceOptions.NoMessages))
                {
                    ServiceManager.Messages.ShowInformation(null, (this.matchCount > 0) ? StringsRes.ResultNoMoreOccurrences : StringsRes.ResultNotFound);
                }
                this.Reset(false);
            }

            private void ReplaceAllIn(Devart.Shell.Common.SearchResults pResults)
            {
                this.ProcessAll(pResults, true);
            }

            /// <summary>
            /// Changes flagged RestartNeeded drop the provider and target, so the next find looks
            /// them up again.
            /// </summary>
            private void OnParametersChanged(object sender, FindReplaceParametersChangedEventArgs e)
            {
                if (e.RestartNeeded)
                {
                    this.Reset(false);
                }
            }
        }

        /// <summary>
        /// Signature of the work that FindAllOperation runs against its result set.
        /// </summary>
        private delegate void SearchAction(Devart.Shell.Common.SearchResults results);
    }
}
