/*
 * Runs the shell's find and replace feature. Static command handlers resolve the controller from
 * the container and send each command into it. The controller owns the shared parameters object,
 * which is loaded from and saved to the current-user registry, and the find/replace and results
 * tool controls. It keeps the list of available look-in places current as windows, documents,
 * projects and editors change. A nested state object holds the current provider, target and match
 * counters, and moves through the provider's targets until a match is found or none remain. Caret
 * moves, edits and restart-needing parameter changes reset that state. Find-all and replace-all
 * over a project or folder set run through a nested cancellable asynchronous operation; every
 * other look-in runs synchronously.
 */
namespace Devart.Shell
{
    using Devart;
    using Devart.Common;
    using Devart.Shell;
    using Devart.Shell.Common;
    using Devart.Shell.Common.AsyncOperation;
    using Devart.Shell.Common.Utils;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Binds the command handlers, the find/replace and results windows, the shared parameters and
    /// the per-search state, and reacts to shell events that change what can be searched.
    /// </summary>
    internal class FindReplaceController : IFindReplaceController
    {
        /// <summary>
        /// Per-search progress (provider, target, counters). It is created in the constructor after
        /// the parameters, because its constructor reads them and subscribes to their Changed
        /// event.
        /// </summary>
        private FindReplaceController.FindReplaceState state;
        /// <summary>
        /// Name of the registry subkey, under the shell's "Tool Windows" key, that holds the saved
        /// parameters.
        /// </summary>
        private const string ParametersRegistryKey = "FindReplaceParams";
        private IToolWindow findReplaceWnd;
        private IToolWindow findResultsWnd;
        /// <summary>
        /// The last activated window other than the find/replace window. GetProvider uses it for
        /// the CurrentWindow look-in.
        /// </summary>
        private IWindow lastActiveWnd;
        private FindReplaceControl findReplaceControl;
        private FindResultsControl findResultsControl;
        private FindReplaceParameters parameters;
        /// <summary>
        /// Created on the first FoldersSet lookup and then reused, so it shares the controller's
        /// parameters object.
        /// </summary>
        private FileSearchProvider fileSearchProvider;
        /// <summary>
        /// True while ActivateWindow runs, so Windows_WindowActivated ignores activations that the
        /// controller causes itself.
        /// </summary>
        private bool suppressSwitchingTargets;
        /// <summary>
        /// Preference score for the Selection look-in, written by CanSearchSelection and read by
        /// GetLookInPreference: 3 when the selection's content rectangle has a positive height,
        /// otherwise 0.
        /// </summary>
        private int selectionPriority;
        /// <summary>
        /// Holds the handle returned by DoWhenServiceCreated for the project-service subscription.
        /// </summary>
        private IDisposable projectServiceHandler;
        /// <summary>
        /// The editor whose mouse, text and key events are currently subscribed. It lets
        /// TextEditors_ActiveEditorChanged unsubscribe the previous editor.
        /// </summary>
        private ITextEditor activeEditor;

        /// <summary>
        /// Registers every command in the "Standard" group. Find, Replace, FindInFiles,
        /// ReplaceInFiles and ShowFindResults have no update handler. The next/previous commands
        /// are always enabled, and the incremental ones are enabled only while the active editor
        /// can be searched.
        /// </summary>
        public static void RegisterCommandHandlers()
        {
            ICommandTarget target = ServiceManager.Shell as ICommandTarget;
            target.RegisterCommandHandlers("Find", "Standard", new CommandHandler(FindReplaceController.Find_Invoke), null);
            target.RegisterCommandHandlers("FindNext", "Standard", new CommandHandler(FindReplaceController.FindNext_Invoke), new CommandHandler(FindReplaceController.FindNextOrPrevious_Update));
            target.RegisterCommandHandlers("FindPrevious", "Standard", new CommandHandler(FindReplaceController.FindPrevious_Invoke), new CommandHandler(FindReplaceController.FindNextOrPrevious_Update));
            target.RegisterCommandHandlers("FindNextSelected", "Standard", new CommandHandler(FindReplaceController.FindNextSelected_Invoke), new CommandHandler(FindReplaceController.FindNextOrPrevious_Update));
            target.RegisterCommandHandlers("FindPreviousSelected", "Standard", new CommandHandler(FindReplaceController.FindPreviousSelected_Invoke), new CommandHandler(FindReplaceController.FindNextOrPrevious_Update));
            target.RegisterCommandHandlers("Replace", "Standard", new CommandHandler(FindReplaceController.Replace_Invoke), null);
            target.RegisterCommandHandlers("FindInFiles", "Standard", new CommandHandler(FindReplaceController.FindInFiles_Invoke), null);
            target.RegisterCommandHandlers("ReplaceInFiles", "Standard", new CommandHandler(FindReplaceController.ReplaceInFiles_Invoke), null);
            target.RegisterCommandHandlers("ShowFindResults", "Standard", new CommandHandler(FindReplaceController.ShowFindResults_Invoke), null);
            target.RegisterCommandHandlers("IncSearch", "Standard", new CommandHandler(FindReplaceController.SearchIncremental_Invoke), new CommandHandler(FindReplaceController.SearchIncremental_Update));
            target.RegisterCommandHandlers("IncSearchReverse", "Standard", new CommandHandler(FindReplaceController.ReverseSearchIncremental_Invoke), new CommandHandler(FindReplaceController.SearchIncremental_Update));
            target.RegisterCommandHandlers("IncSearchFromBegin", "Standard", new CommandHandler(FindReplaceController.SearchIncrementalBegin_Invoke), new CommandHandler(FindReplaceController.SearchIncremental_Update));
        }

        /// <summary>
        /// Resolves the controller from the container on every access and casts it to this concrete
        /// type, so the static handlers can reach private members.
        /// </summary>
        private static FindReplaceController Controller
        {
            get
            {
                return IocContainerExtentions.Resolve<IFindReplaceController>(ServiceManager.Container) as FindReplaceController;
            }
        }

        private void FindNextSelected()
        {
        }

        /// <summary>
        /// Sets the Backward flag only for this one search. The finally block clears it again even
        /// if Find throws, so later Find Next calls run forward.
        /// </summary>
        private void FindPrevious()
        {
            this.parameters.Options |= FindReplaceOptions.Backward;
            try
            {
                this.Find(FindReplaceOperations.Find);
            }
            finally
            {
                this.parameters.Options &= ~FindReplaceOptions.Backward;
            }
        }

        private void FindPreviousSelected()
        {
        }

        /// <summary>
        /// The parameter changes are batched between BeginUpdate and EndUpdate.
        /// UpdateAvailableProviders runs first because SetCurrentPattern reads the CurrentLookIn it
        /// chooses. The pattern is seeded from the target only when the command comes from outside
        /// the find window, so a pattern typed there is kept. The window is activated after the
        /// batch ends.
        /// </summary>
        private void Start(FindReplaceMode mode)
        {
            this.parameters.BeginUpdate();
            try
            {
                this.parameters.CurrentMode = mode;
                this.UpdateAvailableProviders();
                if (ServiceManager.Windows.ActiveWindow != this.findReplaceWnd)
                {
                    this.SetCurrentPattern();
                }
            }
            finally
            {
                this.parameters.EndUpdate();
            }
            this.findReplaceWnd.Activate();
        }

        /// <summary>
        /// Does nothing unless the active editor is a search provider whose SearchTarget supports
        /// incremental search. The shared parameters are passed on so the incremental search uses
        /// the current options.
        /// </summary>
        private void StartIncrementalSearch(bool backward, bool fromBegin)
        {
            ITextSearchProvider provider = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
            if (provider != null)
            {
                IIncrementalSearchProvider target = provider.SearchTarget as IIncrementalSearchProvider;
                if (target != null)
                {
                    target.StartIncrementalSearch(this.parameters, backward, fromBegin);
                }
            }
        }

        private static void Find_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Controller.Start(FindReplaceMode.Find);
        }

        /// <summary>
        /// Runs one forward search with the current pattern. The status is set whether or not a
        /// match was found.
        /// </summary>
        private static void FindNext_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Controller.Find(FindReplaceOperations.Find);
            status = CommandStatus.Enaled;
        }

        private static void FindPrevious_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Controller.FindPrevious();
            status = CommandStatus.Enaled;
        }

        /// <summary>
        /// Always enables the command. Find itself returns without effect when the pattern is
        /// empty.
        /// </summary>
        private static void FindNextOrPrevious_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = true;
        }

        private static void FindNextSelected_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Controller.FindNextSelected();
        }

        private static void FindPreviousSelected_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Controller.FindPreviousSelected();
        }

        private static void Replace_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Controller.Start(FindReplaceMode.Replace);
        }

        private static void FindInFiles_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Controller.Start(FindReplaceMode.FindInFiles);
        }

        private static void ReplaceInFiles_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Controller.Start(FindReplaceMode.ReplaceInFiles);
        }

        private static void SearchIncremental_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Controller.StartIncrementalSearch(false, false);
            status = CommandStatus.Enaled;
        }

        private static void ReverseSearchIncremental_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Controller.StartIncrementalSearch(true, false);
            status = CommandStatus.Enaled;
        }

        private static void SearchIncrementalBegin_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Controller.StartIncrementalSearch(false, true);
            status = CommandStatus.Enaled;
        }

        /// <summary>
        /// Activates the results window directly rather than through ActivateWindow, so
        /// suppressSwitchingTargets stays false and the activation updates lastActiveWnd and the
        /// providers.
        /// </summary>
        private static void ShowFindResults_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Controller.findResultsWnd.Activate();
        }

        /// <summary>
        /// Checks only that the active editor is a search provider, not that its target supports
        /// incremental search, so an enabled command can still do nothing in
        /// StartIncrementalSearch.
        /// </summary>
        private static void SearchIncremental_Update(ICommand command, ref CommandStatus status, object instance)
        {
            ITextSearchProvider provider = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
            command.Enabled = provider != null;
        }

        /// <summary>
        /// The order matters: the parameters are created and loaded before the control that edits
        /// them, and the state is created after them. lastActiveWnd starts as the window active at
        /// construction. Project events are hooked through DoWhenServiceCreated, once the project
        /// service exists.
        /// </summary>
        public FindReplaceController()
        {
            this.findReplaceWnd = ServiceManager.Windows.FindToolWindow(ShellToolWindows.FindReplace);
            this.findResultsWnd = ServiceManager.Windows.FindToolWindow(ShellToolWindows.FindResults);
            this.lastActiveWnd = ServiceManager.Windows.ActiveWindow;
            this.parameters = new FindReplaceParameters();
            this.LoadParameters();
            this.findReplaceControl = new FindReplaceControl(this.parameters);
            this.findReplaceControl.ActionPerformed += new EventHandler<EventArgs<FindReplaceAction?>>(this.findReplaceControl_ActionPerformed);
            this.state = new FindReplaceController.FindReplaceState(this);
            ServiceManager.Documents.DocumentClosed += new DocumentEventHandler(this.Documents_DocumentClosed);
            ServiceManager.Shell.ModulesUnloading += new ModulesUnloadingEventHandler(this.Shell_ModulesUnloading);
            ServiceManager.Windows.WindowActiveViewChanged += new DocumentWindowEventHandler(this.Windows_WindowActiveViewChanged);
            ServiceManager.Windows.WindowActivated += new WindowEventHandler(this.Windows_WindowActivated);
            ServiceManager.TextEditors.ActiveEditorChanged += new EventHandler(this.TextEditors_ActiveEditorChanged);
            this.projectServiceHandler = ServiceManager.DoWhenServiceCreated<IProjectService>(new Action<IProjectService>(this.SubscribeProjectEvents), null);
        }

        /// <summary>
        /// Returns the search target of the provider that GetProvider picks for the given look-in,
        /// cast to ISearchable. The result is null when there is no provider or its target is not
        /// searchable.
        /// </summary>
        public static ISearchable GetCurrentTarget(LookInPlace lookIn)
        {
            ITextSearchProvider provider = (IocContainerExtentions.Resolve<IFindReplaceController>(ServiceManager.Container) as FindReplaceController).GetProvider(lookIn);
            if (provider != null)
            {
                return (provider.SearchTarget as ISearchable);
            }
            return null;
        }

        /// <summary>
        /// Exposes the concrete parameters object through its interface; FindReplaceState casts it
        /// back to FindReplaceParameters.
        /// </summary>
        public IFindReplaceParameters Parameters
        {
            get
            {
                return this.parameters;
            }
        }

        /// <summary>
        /// Returns the same control instance, built in the constructor, on every call.
        /// </summary>
        public IToolWindowControl CreateControl()
        {
            return this.findReplaceControl;
        }

        /// <summary>
        /// The results control is created on the first call and reused afterwards.
        /// </summary>
        public IToolWindowControl CreateResultControl()
        {
            return this.ResultControl;
        }

        /// <summary>
        /// The shell's current-user registry root is concatenated with no separator added, so it
        /// must end with one. For example, a root of "R\\" yields "R\\Tool
        /// Windows\\FindReplaceParams".
        /// </summary>
        private string ParametersKeyName
        {
            get
            {
                return $"{ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser)}Tool Windows\\{ParametersRegistryKey}";
            }
        }

        /// <summary>
        /// OpenSubKey returns null when the key does not exist yet, and the parameters then keep
        /// their defaults. The key is closed in finally even if Load throws.
        /// </summary>
        private void LoadParameters()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(this.ParametersKeyName);
            try
            {
                if (key != null)
                {
                    this.parameters.Load(key);
                }
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }
        }

        /// <summary>
        /// CreateSubKey opens the key, or creates it when missing, and the using block closes it
        /// after the parameters are written.
        /// </summary>
        private void SaveParameters()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(this.ParametersKeyName))
            {
                this.parameters.Save(key);
            }
        }

        /// <summary>
        /// Raised at the end of UpdateAvailableProviders, after the parameter update batch has
        /// ended.
        /// </summary>
        public event EventHandler ContextChanged;

        private FindResultsControl ResultControl
        {
            get
            {
                if (this.findResultsControl == null)
                {
                    this.findResultsControl = new FindResultsControl();
                }
                return this.findResultsControl;
            }
        }

        /// <summary>
        /// Shows a window while suppressing target switching. The flag is cleared in finally. With
        /// a null window it reopens the state's current target through OpenEditor (moniker, view,
        /// factory id), so the state must have a target in that case. The opened or given window is
        /// returned.
        /// </summary>
        private IWindow ActivateWindow(IWindow window, bool showNoActive = false, bool closeFindReplaceWindow = false)
        {
            this.suppressSwitchingTargets = true;
            try
            {
                if (closeFindReplaceWindow)
                {
                    this.findReplaceWnd.Close();
                }
                if (window == null)
                {
                    window = ServiceManager.UIShell.OpenEditor(this.state.Target.Moniker, this.state.Target.DocumentView, this.state.Target.EditorFactoryId, null, null, null, !showNoActive);
                }
                else if (showNoActive)
                {
                    window.ShowNoActivate();
                }
                else
                {
                    window.Activate();
                }
                return window;
            }
            finally
            {
                this.suppressSwitchingTargets = false;
            }
        }

        /// <summary>
        /// Returns false for a null provider, a target that is not ISearchable, or a null or empty
        /// selection. Otherwise it sets selectionPriority as a side effect. On false the old
        /// priority stays, but Selection is then not offered, so that value is not read.
        /// </summary>
        private bool CanSearchSelection(ITextSearchProvider provider)
        {
            if (provider == null)
            {
                return false;
            }
            ISearchable searchTarget = provider.SearchTarget as ISearchable;
            if ((searchTarget == null) || ((searchTarget.TargetSelection == null) || searchTarget.TargetSelection.IsEmpty))
            {
                return false;
            }
            this.selectionPriority = (searchTarget.TargetSelection.ContentRect.Height > 0) ? 3 : 0;
            return true;
        }

        /// <summary>
        /// Picks the look-in to use from the available places. Ties go to the current choice. A
        /// non-contextual current choice is kept even when a contextual place scores higher. An
        /// empty list yields None.
        /// </summary>
        private LookInPlace GetPrefferedLookIn()
        {
            LookInPlace bestLookIn = LookInPlace.None;
            LookInPlace currentLookIn = this.parameters.CurrentLookIn;
            int bestPreference = int.MinValue;
            bool currentAvailable = false;
            foreach (LookInPlace place in this.parameters.AvailableLookInPlaces)
            {
                // Records whether the current look-in is among the available places; None never
                // counts.
                currentAvailable |= (currentLookIn == place) && (currentLookIn != LookInPlace.None);
                int lookInPreference = this.GetLookInPreference(place);
                // Takes the first place unconditionally, then any place with a higher score, or an
                // equal score when it is the current look-in. For example, in Find mode with
                // CurrentDocument(1), AllDocuments(1) and Selection(3), and AllDocuments current,
                // the best becomes AllDocuments and then Selection.
                if ((bestLookIn == LookInPlace.None) || ((bestPreference < lookInPreference) || ((bestPreference == lookInPreference) && (place == currentLookIn))))
                {
                    bestLookIn = place;
                    bestPreference = lookInPreference;
                }
            }
            // Continuing that example, AllDocuments is available and not contextual, so it is
            // kept. Had CurrentDocument been current, both it and Selection are contextual, so
            // Selection would be returned.
            if (currentAvailable && ((currentLookIn == bestLookIn) || (!this.IsContextualLookIn(currentLookIn) || !this.IsContextualLookIn(bestLookIn))))
            {
                return currentLookIn;
            }
            return bestLookIn;
        }

        /// <summary>
        /// The look-ins that depend on what is focused or selected right now.
        /// </summary>
        private bool IsContextualLookIn(LookInPlace lookIn)
        {
            return (((lookIn == LookInPlace.CurrentDocument) || (lookIn == LookInPlace.CurrentWindow)) || (lookIn == LookInPlace.Selection));
        }

        /// <summary>
        /// Does nothing for a null or empty pattern. After a match it brings the target into view
        /// and, when the find window floats and is visible, moves that window off the match.
        /// Cancellation is traced and swallowed; other exceptions propagate.
        /// </summary>
        private void Find(FindReplaceOperations operation = FindReplaceOperations.Find)
        {
            if (!string.IsNullOrEmpty(this.parameters.Pattern))
            {
                try
                {
                    if (this.state.Find(operation))
                    {
                        this.ShowTarget();
                        if (this.findReplaceWnd.Visible && this.findReplaceWnd.IsFloating)
                        {
                            this.MoveFindReplaceWindow();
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
        /// For a plain find, the results window is shown without activation before searching, and
        /// the find window is closed if it floats. The results are kept from display only when a
        /// replace ends incomplete. Afterwards the results window is activated for find and shown
        /// without activation for replace, followed by a summary message.
        /// </summary>
        private void FindAll(bool withReplace)
        {
            this.ResultControl.SetResultsHeader(this.parameters.ToString());
            if (!withReplace)
            {
                this.ActivateWindow(this.findResultsWnd, true, this.findReplaceWnd.IsFloating);
            }
            ISearchResultSet results = this.state.FindAll(withReplace);
            if (!withReplace || !results.Incomplete)
            {
                this.ResultControl.SetResults(this.parameters, results);
            }
            this.ActivateWindow(this.findResultsWnd, withReplace, false);
            if (withReplace)
            {
                this.ShowReplaceMessage(results);
            }
        }

        /// <summary>
        /// The document service itself serves as the provider for AllDocuments. The result is null
        /// when there are no documents or the service's target is not searchable.
        /// </summary>
        private ITextSearchProvider GetDocumentsProvider(LookInPlace place)
        {
            IDocumentService target = ServiceManager.Documents;
            ITextSearchProvider provider = target as ITextSearchProvider;
            ISearchable searchTarget = provider.SearchTarget as ISearchable;
            if ((target.Count == 0) || (searchTarget == null))
            {
                return null;
            }
            if (place == LookInPlace.AllDocuments)
            {
                return provider;
            }
            // For CurrentDocument it takes the active document window, or else the active
            // document's window, and requires a visible active view. It returns that view's
            // control as a provider, which is null when the control does not implement it.
            IDocumentWindow window = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
            if (window == null)
            {
                window = (target.ActiveDocument != null) ? target.ActiveDocument.Window : null;
            }
            if (((window == null) || (window.ActiveView == null)) || !window.ActiveView.Visible)
            {
                return null;
            }
            return (window.ActiveView.Control as ITextSearchProvider);
        }

        /// <summary>
        /// Scores a look-in for GetPrefferedLookIn. Outside the in-files modes, documents score 1
        /// and project and folders score 0. In the in-files modes, documents score 0, and project
        /// and folders score 1 only when the current folder set has folders. The current window
        /// always scores 2, selection scores selectionPriority, and anything else scores -2.
        /// </summary>
        private int GetLookInPreference(LookInPlace lookIn)
        {
            bool inFilesMode = (this.parameters.CurrentMode == FindReplaceMode.FindInFiles) || (this.parameters.CurrentMode == FindReplaceMode.ReplaceInFiles);
            switch (lookIn)
            {
                case LookInPlace.CurrentDocument:
                case LookInPlace.AllDocuments:
                    if (!inFilesMode)
                    {
                        return 1;
                    }
                    return 0;

                case LookInPlace.CurrentProject:
                case LookInPlace.FoldersSet:
                    if (!inFilesMode || ((this.parameters.CurrentFolderSet == null) || string.IsNullOrEmpty(this.parameters.CurrentFolderSet.Folders)))
                    {
                        return 0;
                    }
                    return 1;

                case LookInPlace.CurrentWindow:
                    return 2;

                case LookInPlace.Selection:
                    return this.selectionPriority;
            }
            return -2;
        }

        /// <summary>
        /// Places the find window beside the match rectangle, trying right, then left, then above,
        /// and finally below. Only one coordinate changes. For example, with a working area 1920
        /// wide, rect.Right 1000 and a window 400 wide: 1920-1000-10=910 is at least 400, so x
        /// becomes 1010 and y is unchanged.
        /// </summary>
        private Point GetNearPoint(Rectangle bounds, Rectangle rect)
        {
            // Gap in pixels kept between the window and the match, and between the window and the
            // screen edge.
            int margin = 10;
            Rectangle workingArea = Screen.FromHandle(this.findReplaceControl.Handle).WorkingArea;
            int x = bounds.Left;
            int y = bounds.Top;
            if ((workingArea.Right - rect.Right) - margin >= bounds.Width)
            {
                x = rect.Right + margin;
            }
            else if (((rect.Left - workingArea.Left) - margin) >= bounds.Width)
            {
                x = (rect.Left - bounds.Width) - margin;
            }
            else if (((rect.Top - bounds.Height) - margin) >= workingArea.Top)
            {
                y = (rect.Top - bounds.Height) - margin;
            }
            else
            {
                // Below is the last resort. If that would push the caption row off the working
                // area, y is clamped so the caption plus the margin stays visible.
                y = rect.Bottom + margin;
                if ((y + SystemInformation.ToolWindowCaptionHeight) + margin > workingArea.Bottom)
                {
                    y = (workingArea.Bottom - SystemInformation.ToolWindowCaptionHeight) - margin;
                }
            }
            return new Point(x, y);
        }

        /// <summary>
        /// Maps a look-in to its provider. CurrentProject is used only when the project service is
        /// already loaded, so a lookup never creates it. CurrentWindow uses lastActiveWnd's hosted
        /// control only when that window is a visible tool window. Any unhandled value gives null.
        /// </summary>
        private ITextSearchProvider GetProvider(LookInPlace place)
        {
            object provider = null;
            switch (place)
            {
                case LookInPlace.CurrentDocument:
                case LookInPlace.AllDocuments:
                    provider = this.GetDocumentsProvider(place);
                    break;

                case LookInPlace.CurrentProject:
                    provider = ServiceManager.IsServiceLoaded<IProjectService>() ? ServiceManager.Projects.CurrentProject : null;
                    break;

                case LookInPlace.CurrentWindow:
                    IToolWindow toolWindow = this.lastActiveWnd as IToolWindow;
                    provider = ((toolWindow != null) && toolWindow.Visible) ? toolWindow.HostedControl : null;
                    break;

                case LookInPlace.FoldersSet:
                    if (this.fileSearchProvider == null)
                    {
                        this.fileSearchProvider = new FileSearchProvider(this.parameters);
                    }
                    provider = this.fileSearchProvider;
                    break;

                case LookInPlace.Selection:
                    // Selection prefers the current window's provider and falls back to the
                    // current document's, returning directly because both results are already
                    // providers.
                    return (this.GetProvider(LookInPlace.CurrentWindow) ?? this.GetProvider(LookInPlace.CurrentDocument));
            }
            return (provider as ITextSearchProvider);
        }

        /// <summary>
        /// Marks every match in the current look-in. When the state throws
        /// OperationCanceledException the count stays 0, so the not-found message is shown in that
        /// case too.
        /// </summary>
        private void MarkAll()
        {
            int markedCount = 0;
            try
            {
                markedCount = this.state.MarkAll();
            }
            catch (OperationCanceledException)
            {
            }
            if (markedCount == 0)
            {
                ServiceManager.Messages.ShowMessage(null, StringsRes.ResultNotFound);
            }
        }

        /// <summary>
        /// Only acts when the target reports a selection, and then moves a window only when it
        /// overlaps the selection's screen rectangle.
        /// </summary>
        private void MoveFindReplaceWindow()
        {
            ITargetSelection targetSelection = this.state.Target.TargetSelection;
            if (targetSelection != null)
            {
                IntPtr hwnd = IntPtr.Zero;
                Form form = this.findReplaceControl.FindForm();
                // When the control has no form of its own, or sits in the main window's form, it
                // walks the native ancestors upward. Reaching the main window means the control is
                // docked there, so nothing is moved. Stopping at the desktop or a zero handle
                // leaves hwnd as the top-most ancestor to move.
                if ((form == null) || (form == ServiceManager.MainWindow))
                {
                    IntPtr handle = ServiceManager.MainWindow.Handle;
                    IntPtr desktopWindow = UnsafeNativeMethods.GetDesktopWindow();
                    hwnd = this.findReplaceControl.Handle;
                    while (true)
                    {
                        IntPtr ancestor = UnsafeNativeMethods.GetAncestor(hwnd, 1);
                        if ((ancestor == IntPtr.Zero) || (ancestor == desktopWindow))
                        {
                            break;
                        }
                        if (ancestor == handle)
                        {
                            return;
                        }
                        hwnd = ancestor;
                    }
                    form = null;
                }
                Rectangle bounds = new Rectangle();
                if (form != null)
                {
                    bounds = form.Bounds;
                }
                else
                {
                    bounds = WinUtils.GetWindowRect(hwnd);
                }
                Rectangle screenRect = targetSelection.ScreenRect;
                if (bounds.IntersectsWith(screenRect))
                {
                    Point nearPoint = this.GetNearPoint(bounds, screenRect);
                    if (form != null)
                    {
                        // Only the location is applied; the 100x100 size is ignored because of
                        // BoundsSpecified.Location.
                        form.SetBounds(nearPoint.X, nearPoint.Y, 100, 100, BoundsSpecified.Location);
                    }
                    else
                    {
                        UnsafeNativeMethods.SetWindowPos(hwnd, IntPtr.Zero, nearPoint.X, nearPoint.Y, 0, 0, 5);
                    }
                }
            }
        }

        /// <summary>
        /// Seeds the pattern with the current text of the target for the chosen look-in. A null or
        /// empty text leaves the existing pattern unchanged.
        /// </summary>
        private void SetCurrentPattern()
        {
            ITextSearchProvider provider = this.GetProvider(this.parameters.CurrentLookIn);
            ISearchable searchTarget = (provider != null) ? (provider.SearchTarget as ISearchable) : null;
            string currentText = (searchTarget != null) ? searchTarget.CurrentText : null;
            if (!string.IsNullOrEmpty(currentText))
            {
                this.parameters.Pattern = currentText;
            }
        }

        /// <summary>
        /// An incomplete run (cancelled or failed) reports cancellation, one or more matches
        /// reports the formatted count, and otherwise it reports not found. The find control is the
        /// message owner.
        /// </summary>
        private void ShowReplaceMessage(ISearchResultSet results)
        {
            int matchesCount = results.MatchesCount;
            if (results.Incomplete)
            {
                ServiceManager.Messages.ShowMessage(this.findReplaceControl, StringsRes.ReplaceCancelled);
            }
            else if (matchesCount > 0)
            {
                ServiceManager.Messages.ShowMessageFormatted(this.findReplaceControl, StringsRes.ReplaceAllDone, new object[] { matchesCount });
            }
            else
            {
                ServiceManager.Messages.ShowMessage(this.findReplaceControl, StringsRes.ResultNotFound);
            }
        }

        /// <summary>
        /// If the target is a focusable control whose form is not an MDI child, or is the active
        /// MDI child, the match is already in view and nothing is done.
        /// </summary>
        private void ShowTarget()
        {
            Control target = this.state.Target as Control;
            if ((target != null) && target.CanFocus)
            {
                Form form = target.FindForm();
                if (!form.IsMdiChild || (form.MdiParent.ActiveMdiChild == form))
                {
                    return;
                }
            }
            // Otherwise it finds the document by moniker and shows its window, reopening it
            // through ActivateWindow when it is not open. While the find window is visible the
            // editor is shown without taking focus.
            IDocument document = ServiceManager.Documents.FindDocument(this.state.Target.Moniker);
            IDocumentWindow window = (document != null) ? document.Window : null;
            window = this.ActivateWindow(window, this.findReplaceWnd.Visible, false) as IDocumentWindow;
            // When the document had to be opened, the search is moved to the new view's control so
            // that further searches run in the opened editor.
            if (((document == null) && (window != null)) && (window.ActiveView != null))
            {
                this.state.ChangeTarget((window.ActiveView.Control as ITextSearchProvider));
            }
        }

        /// <summary>
        /// ProjectAdded refreshes the providers only while the find window is visible;
        /// ProjectRemoved always refreshes them.
        /// </summary>
        private void SubscribeProjectEvents(IProjectService projects)
        {
            projects.ProjectAdded += new ProjectEventHandler(this.projectService_ProjectAdded);
            projects.ProjectRemoved += new ProjectEventHandler(this.projectService_ProjectRemoved);
        }

        /// <summary>
        /// Rebuilds the list of available look-ins, picks the current one, and raises
        /// ContextChanged. The list capacity is the number of supported places.
        /// </summary>
        private void UpdateAvailableProviders()
        {
            List<LookInPlace> availableLookInPlaces = new List<LookInPlace>(FindReplaceParameters.SupportedLookInPlacesNumber);
            ITextSearchProvider documentProvider = this.GetProvider(LookInPlace.CurrentDocument);
            if (documentProvider != null)
            {
                availableLookInPlaces.Add(LookInPlace.CurrentDocument);
            }
            if (this.GetProvider(LookInPlace.AllDocuments) != null)
            {
                availableLookInPlaces.Add(LookInPlace.AllDocuments);
            }
            ITextSearchProvider provider = this.GetProvider(LookInPlace.CurrentWindow);
            if (provider != null)
            {
                availableLookInPlaces.Add(LookInPlace.CurrentWindow);
            }
            if (this.GetProvider(LookInPlace.CurrentProject) != null)
            {
                availableLookInPlaces.Add(LookInPlace.CurrentProject);
            }
            // Folder sets are offered only in the find-in-files and replace-in-files modes.
            if ((this.parameters.CurrentMode == FindReplaceMode.FindInFiles) || (this.parameters.CurrentMode == FindReplaceMode.ReplaceInFiles))
            {
                availableLookInPlaces.Add(LookInPlace.FoldersSet);
            }
            // Selection is checked against the current window's provider, or else the current
            // document's. This must run before GetPrefferedLookIn, because it sets the
            // selectionPriority that method reads.
            if (this.CanSearchSelection((provider != null) ? provider : documentProvider))
            {
                availableLookInPlaces.Add(LookInPlace.Selection);
            }
            this.parameters.BeginUpdate();
            try
            {
                this.parameters.AvailableLookInPlaces = availableLookInPlaces;
                this.parameters.CurrentLookIn = this.GetPrefferedLookIn();
            }
            finally
            {
                this.parameters.EndUpdate();
            }
            if (this.ContextChanged != null)
            {
                this.ContextChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Dispatches a button action from the find/replace control while the wait indicator runs;
        /// Stop is in finally. A null action does nothing. Replace replaces the current match and
        /// then searches for the next one.
        /// </summary>
        private void findReplaceControl_ActionPerformed(object sender, EventArgs<FindReplaceAction?> e)
        {
            ServiceManager.Wait.Start();
            try
            {
                FindReplaceAction? nullable = e.Value;
                if (nullable.HasValue)
                {
                    switch (nullable.GetValueOrDefault())
                    {
                        case FindReplaceAction.Find:
                            this.Find(FindReplaceOperations.Find);
                            break;

                        case FindReplaceAction.FindAll:
                            this.FindAll(false);
                            break;

                        case FindReplaceAction.MarkAll:
                            this.MarkAll();
                            break;

                        case FindReplaceAction.Replace:
                            this.state.Replace();
                            break;

                        case FindReplaceAction.ReplaceAll:
                            this.FindAll(true);
                            break;
                    }
                }
            }
            finally
            {
                ServiceManager.Wait.Stop();
            }
        }

        /// <summary>
        /// A closed document can remove the document look-ins, so the list is rebuilt.
        /// </summary>
        private void Documents_DocumentClosed(IDocument document)
        {
            this.UpdateAvailableProviders();
        }

        private void projectService_ProjectAdded(IProject project)
        {
            if (this.findReplaceWnd.Visible)
            {
                this.UpdateAvailableProviders();
            }
        }

        private void projectService_ProjectRemoved(IProject project)
        {
            this.UpdateAvailableProviders();
        }

        /// <summary>
        /// Saves the parameters to the registry while modules unload.
        /// </summary>
        private void Shell_ModulesUnloading()
        {
            this.SaveParameters();
        }

        /// <summary>
        /// Rebinds the results control to the searchable target of the newly active view, when that
        /// view's control is a search provider.
        /// </summary>
        private void Windows_WindowActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView view)
        {
            ITextSearchProvider control = view.Control as ITextSearchProvider;
            if (control != null)
            {
                this.ResultControl.BindResults(control.SearchTarget as ISearchable);
            }
        }

        /// <summary>
        /// Ignored while the controller itself activates windows. The find/replace window's own
        /// activation still refreshes the look-ins, but it never becomes lastActiveWnd.
        /// </summary>
        private void Windows_WindowActivated(IWindow window)
        {
            if (!this.suppressSwitchingTargets)
            {
                if (window != this.findReplaceWnd)
                {
                    if (window is IDocumentWindow)
                    {
                        // With AllDocuments, activating a document window resets the provider's
                        // enumeration. Reading state.Provider creates a provider if none is
                        // cached.
                        if (this.Parameters.CurrentLookIn == LookInPlace.AllDocuments)
                        {
                            ITextSearchProviderEx provider = (this.state != null) ? (this.state.Provider as ITextSearchProviderEx) : null;
                            if (provider != null)
                            {
                                provider.Reset();
                            }
                        }
                        else if ((this.lastActiveWnd != this.findReplaceWnd) && (this.Parameters.CurrentLookIn == LookInPlace.CurrentDocument))
                        {
                            // With CurrentDocument, only the counters and the first-search flag
                            // are reset (Reset(true)); the provider and target stay.
                            this.state.Reset(true);
                        }
                    }
                    this.lastActiveWnd = window;
                }
                this.UpdateAvailableProviders();
            }
        }

        /// <summary>
        /// Moves the editor event subscriptions from the previous active editor to the new one. The
        /// old one is unsubscribed first.
        /// </summary>
        private void TextEditors_ActiveEditorChanged(object sender, EventArgs e)
        {
            if (ServiceManager.TextEditors.ActiveEditor != this.activeEditor)
            {
                this.SubscribeEditorEvents(this.activeEditor, false);
                this.activeEditor = ServiceManager.TextEditors.ActiveEditor;
                this.SubscribeEditorEvents(this.activeEditor, true);
            }
        }

        /// <summary>
        /// A null editor is ignored. Removal works with new delegate instances because delegates
        /// compare equal by target and method.
        /// </summary>
        private void SubscribeEditorEvents(ITextEditor editor, bool subscribe)
        {
            if (editor != null)
            {
                if (subscribe)
                {
                    editor.MouseAction += new EventHandler<TextMouseEventArgs>(this.ActiveEditor_MouseAction);
                    editor.TextChanged += new EventHandler<TextChangedEventArgs>(this.ActiveEditor_TextChanged);
                    editor.KeyDown += new KeyEventHandler(this.ActiveEditor_KeyDown);
                }
                else
                {
                    editor.MouseAction -= new EventHandler<TextMouseEventArgs>(this.ActiveEditor_MouseAction);
                    editor.TextChanged -= new EventHandler<TextChangedEventArgs>(this.ActiveEditor_TextChanged);
                    editor.KeyDown -= new KeyEventHandler(this.ActiveEditor_KeyDown);
                }
            }
        }

        /// <summary>
        /// Up, Down, Left, Right, PageUp and PageDown move the caret, so the next search starts
        /// fresh.
        /// </summary>
        private void ActiveEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (((((e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Down)) || ((e.KeyCode == Keys.Left) || (e.KeyCode == Keys.Right))) || (e.KeyCode == Keys.PageDown)) || (e.KeyCode == Keys.PageUp))
            {
                this.ResetState();
            }
        }

        private void ActiveEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ResetState();
        }

        /// <summary>
        /// Only a left-button press resets the search; other mouse actions are ignored.
        /// </summary>
        private void ActiveEditor_MouseAction(object sender, TextMouseEventArgs e)
        {
            if (e.MouseAction == TextMouseAction.LeftButtonPressed)
            {
                this.ResetState();
            }
        }

        /// <summary>
        /// Keeps the provider and target but clears the first-search flag, canReplace and the
        /// count, so the next Find calls target.Find with the parameters instead of FindNext.
        /// </summary>
        private void ResetState()
        {
            this.state.Reset(true);
        }

        /// <summary>
        /// Runs a FindAction delegate on the asynchronous base operation and shows a progress form
        /// whose Cancel button stops the run.
        /// </summary>
        private class FindReplaceAsyncOperation : Devart.Shell.Common.AsyncOperation.AsyncOperation
        {
            private FindReplaceParameters parameters;
            private FindReplaceController.FindAction findAction;
            private FindReplaceAction actionType;
            private SearchResults results;
            private FindReplaceProgressForm progressForm;

            public FindReplaceAsyncOperation(FindReplaceController.FindAction action, FindReplaceAction actionType) : base(null)
            {
                this.findAction = action;
                this.actionType = actionType;
                this.progressForm = new FindReplaceProgressForm();
                // The progress caption depends on whether this is replace-all or find-all.
                this.progressForm.Text = (actionType == FindReplaceAction.ReplaceAll) ? ShellSR.ReplaceAllCaption : ShellSR.FindAllCaption;
                this.progressForm.Cancel += new EventHandler(this.progressForm_Cancel);
            }

            /// <summary>
            /// Stores the parameters, creates the results object that DoWork fills, starts the base
            /// operation, shows the progress form, and returns that results object.
            /// </summary>
            public SearchResults DoFindAction(FindReplaceParameters parameters)
            {
                this.parameters = parameters;
                this.results = new SearchResults(parameters.Options);
                base.Start(false);
                this.progressForm.Show(parameters);
                return this.results;
            }

            /// <summary>
            /// Updates the progress form through base.Target.Invoke. A non-null target shows its
            /// moniker. A null target unhooks the cancel handler and closes the form; OnDone sends
            /// that null.
            /// </summary>
            public void UpdateProgress(ISearchable target)
            {
                Action<ISearchable> method = delegate (ISearchable t) {
                    if (t != null)
                    {
                        this.progressForm.SetMessage(t.Moniker);
                    }
                    else
                    {
                        this.progressForm.Cancel -= new EventHandler(this.progressForm_Cancel);
                        this.progressForm.Close();
                    }
                };
                base.Target.Invoke(method, new object[] { target });
            }

            /// <summary>
            /// Runs the stored delegate, which ends in FindReplaceState.FindAll(results,
            /// withReplace).
            /// </summary>
            protected override void DoWork()
            {
                this.findAction(this.results);
            }

            /// <summary>
            /// Closes the progress form, completes the base, and then clears CancelRequested so
            /// that later searches are not stopped by an old cancel.
            /// </summary>
            protected override void OnDone(AsyncOperationEventArgs e)
            {
                this.UpdateProgress(null);
                base.OnDone(e);
                this.parameters.CancelRequested = false;
            }

            /// <summary>
            /// Marks the results incomplete, so FindAll does not display replace results and the
            /// replace message reports cancellation.
            /// </summary>
            protected override void OnFailed(AsyncExceptionEventArgs e)
            {
                this.results.Incomplete = true;
                base.OnFailed(e);
            }

            /// <summary>
            /// Marks the results incomplete and sets CancelRequested, which ForEach and Continue
            /// check between targets, then cancels the base operation.
            /// </summary>
            private void progressForm_Cancel(object sender, EventArgs e)
            {
                this.results.Incomplete = true;
                this.parameters.CancelRequested = true;
                base.Cancel();
            }
        }

        /// <summary>
        /// Tracks one search over a provider's targets. Reset(false) drops the provider and target;
        /// Reset(true) clears only the counters and flags.
        /// </summary>
        private class FindReplaceState
        {
            private FindReplaceController controller;
            private ITextSearchProvider provider;
            private ISearchable target = null;
            private FindReplaceController.FindReplaceAsyncOperation asyncOperation;
            /// <summary>
            /// True means the next search calls target.Find with the parameters; false means it
            /// calls FindNext on the same target.
            /// </summary>
            private bool firstSearch = true;
            /// <summary>
            /// Set by a match; Replace replaces the current text only while it is true.
            /// </summary>
            private bool canReplace;
            /// <summary>
            /// Matches counted since the last reset. Finish uses it to choose between "no more
            /// occurrences" and "not found".
            /// </summary>
            private int occurences;

            /// <summary>
            /// Subscribes to parameter changes so that a restart-needing change drops the cached
            /// provider and target.
            /// </summary>
            public FindReplaceState(FindReplaceController controller)
            {
                this.controller = controller;
                this.Parameters = this.controller.Parameters as FindReplaceParameters;
                this.Parameters.Changed += new EventHandler<FindReplaceParametersChangedEventArgs>(this.Parameters_Changed);
            }

            /// <summary>
            /// The same three places that IsContextualLookIn lists. For these, running out of
            /// matches ends the search instead of moving to another target.
            /// </summary>
            private bool LookInSingleItem
            {
                get
                {
                    return (((this.Parameters.CurrentLookIn == LookInPlace.CurrentDocument) || (this.Parameters.CurrentLookIn == LookInPlace.CurrentWindow)) || (this.Parameters.CurrentLookIn == LookInPlace.Selection));
                }
            }

            public FindReplaceParameters Parameters { get; private set; }

            /// <summary>
            /// Resolved from the controller for the current look-in on first use and cached until
            /// Reset(false).
            /// </summary>
            public ITextSearchProvider Provider
            {
                get
                {
                    if (this.provider == null)
                    {
                        this.provider = this.controller.GetProvider(this.Parameters.CurrentLookIn);
                    }
                    return this.provider;
                }
            }

            /// <summary>
            /// Read from the provider when none is cached. A null result is not cached, so each
            /// read tries again.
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
                // On a real change, single-item look-ins reset their counters, and a previous
                // FileItem target releases its file before it is replaced.
                private set
                {
                    if (this.target != value)
                    {
                        if (this.LookInSingleItem)
                        {
                            this.Reset(true);
                        }
                        if (this.target is FileItem)
                        {
                            (this.target as FileItem).ReleaseFile();
                        }
                        this.target = value;
                    }
                }
            }

            /// <summary>
            /// Acts only when the current provider is ITextSearchProviderEx and accepts the new
            /// target. The search then restarts on that target. The count is decremented before
            /// controller.Find, whose match increments it again, so the total stays the same when
            /// that search matches.
            /// </summary>
            public void ChangeTarget(ITextSearchProvider newTarget)
            {
                ITextSearchProviderEx provider = this.provider as ITextSearchProviderEx;
                if ((provider != null) && provider.ChangeTarget(newTarget))
                {
                    this.Target = newTarget.SearchTarget as ISearchable;
                    this.firstSearch = true;
                    this.occurences--;
                    this.controller.Find();
                }
            }

            /// <summary>
            /// If the provider's current target differs from the cached one, the provider's target
            /// is adopted through the setter. Returns whether a target exists, resolving one lazily
            /// when none is cached.
            /// </summary>
            private bool CheckTarget()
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

            private bool Continue(bool matched, FindReplaceOperations operation)
            {
                return this.Continue(matched, new FindReplaceOperations[] { operation });
            }

            /// <summary>
            /// Returns true only when Find should search again in a newly selected target. A match
            /// counts, enables replace and returns false. No match in a single-item look-in also
            /// returns false. A cancel returns false at once.
            /// </summary>
            private bool Continue(bool matched, FindReplaceOperations[] operations)
            {
                if (this.Parameters.CancelRequested)
                {
                    return false;
                }
                this.firstSearch = false;
                bool continued = false;
                if (matched)
                {
                    this.occurences++;
                    this.canReplace = true;
                }
                else if (!this.LookInSingleItem)
                {
                    // Moves to the provider's next target and searches it from the start.
                    // NextTarget being null ends the search.
                    this.Target = this.provider.NextTarget as ISearchable;
                    continued = this.target != null;
                    this.firstSearch = true;
                    if (this.target != null)
                    {
                        // Skips targets that lack any required operation. For example, with
                        // {Replace, FindAll} and a next target supporting only FindAll, the
                        // recursive call moves on again.
                        foreach (FindReplaceOperations operation in operations)
                        {
                            if (!this.target.SupportedOperations.HasFlag(operation))
                            {
                                continued = this.Continue(false, operations);
                                break;
                            }
                        }
                    }
                }
                return continued;
            }

            /// <summary>
            /// Returns whether a match was found. If Continue moved to a new target, the search
            /// recurses there. If nothing matched and there is nowhere left to go, Finish reports
            /// and resets.
            /// </summary>
            public bool Find(FindReplaceOperations operation)
            {
                bool matched = false;
                if (this.CheckTarget())
                {
                    matched = this.firstSearch ? this.target.Find(this.Parameters) : this.target.FindNext();
                    if (this.Continue(matched, operation))
                    {
                        matched = this.Find(operation);
                    }
                    else if (!matched)
                    {
                        this.Finish();
                    }
                }
                return matched;
            }

            private void FindAction(SearchResults results)
            {
                this.FindAll(results, false);
            }

            private void ReplaceAction(SearchResults results)
            {
                this.FindAll(results, true);
            }

            /// <summary>
            /// CurrentProject and FoldersSet run asynchronously with a progress form. Other
            /// look-ins run synchronously, with asyncOperation cleared so that ForEach does not
            /// report to an old operation.
            /// </summary>
            public ISearchResultSet FindAll(bool withReplace)
            {
                SearchResults results = null;
                if ((this.Parameters.CurrentLookIn == LookInPlace.CurrentProject) || (this.Parameters.CurrentLookIn == LookInPlace.FoldersSet))
                {
                    results = this.FindAsync(withReplace);
                }
                else
                {
                    results = new SearchResults(this.Parameters.Options);
                    this.asyncOperation = null;
                    this.FindAll(results, withReplace);
                }
                return results;
            }

            private void FindAll(ISearchResultSet results, bool withReplace)
            {
                // After the loop, records how many items the provider processed. It runs before
                // ForEach's final reset clears the provider.
                Action postAction = delegate {
                    SearchResults results2 = results as SearchResults;
                    if (results2 != null)
                    {
                        results2.ProcessedItemsCount = (this.provider != null) ? this.provider.ItemCount : 0;
                    }
                };
                if (withReplace)
                {
                    this.ForEach(new FindReplaceOperations[] { FindReplaceOperations.Replace, FindReplaceOperations.FindAll }, delegate (ISearchable target) {
                        // ForEach checks operation support only for targets after the first, so
                        // the first target is checked here before ReplaceAll.
                        if (target.SupportedOperations.HasFlag(FindReplaceOperations.Replace) && target.SupportedOperations.HasFlag(FindReplaceOperations.FindAll))
                        {
                            target.ReplaceAll(this.Parameters, results);
                        }
                    }, postAction);
                }
                else
                {
                    this.ForEach(new FindReplaceOperations[] { FindReplaceOperations.FindAll }, delegate (ISearchable target) {
                        target.FindAll(this.Parameters, results);
                    }, postAction);
                }
            }

            /// <summary>
            /// Adds up the count each target's MarkAll returns. It always runs synchronously.
            /// </summary>
            public int MarkAll()
            {
                int markedCount = 0;
                this.asyncOperation = null;
                this.ForEach(new FindReplaceOperations[] { FindReplaceOperations.MarkAll }, delegate (ISearchable target) {
                    markedCount += target.MarkAll(this.Parameters, false);
                });
                return markedCount;
            }

            /// <summary>
            /// Reset(false) first, so the provider and target are re-resolved for the current
            /// look-in and enumeration starts from the beginning. The loop runs the action on each
            /// supported target, stopping on cancel or LimitExceededException; results gathered so
            /// far are kept.
            /// </summary>
            private void ForEach(FindReplaceOperations[] operations, Action<ISearchable> action, Action postAction = null)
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
                        if (this.asyncOperation != null)
                        {
                            this.asyncOperation.UpdateProgress(this.target);
                        }
                        try
                        {
                            action(this.target);
                        }
                        catch (LimitExceededException)
                        {
                            break;
                        }
                    }
                    while (this.Continue(false, operations));
                    if (postAction != null)
                    {
                        postAction();
                    }
                    // Resets again so that a following Find starts over rather than continuing
                    // from the last target.
                    this.Reset(false);
                }
            }

            /// <summary>
            /// Replace-all uses ReplaceAction, and find-all uses FindAction with the matching
            /// caption. The returned results are the ones the operation fills.
            /// </summary>
            private SearchResults FindAsync(bool withReplace)
            {
                this.asyncOperation = withReplace ? new FindReplaceController.FindReplaceAsyncOperation(new FindReplaceController.FindAction(this.ReplaceAction), FindReplaceAction.ReplaceAll) : new FindReplaceController.FindReplaceAsyncOperation(new FindReplaceController.FindAction(this.FindAction), FindReplaceAction.FindAll);
                return this.asyncOperation.DoFindAction(this.Parameters);
            }

            /// <summary>
            /// Shows a message unless the NoMessageBox option is set, then resets completely so
            /// that the next Find starts again from the beginning.
            /// </summary>
            private void Finish()
            {
                if ((this.Parameters.Options & FindReplaceOptions.NoMessageBox) == FindReplaceOptions.None)
                {
                    ServiceManager.Messages.ShowMessage(null, (this.occurences > 0) ? StringsRes.ResultNoMoreOccurrences : StringsRes.ResultNotFound);
                }
                this.Reset(false);
            }

            /// <summary>
            /// Only changes flagged RestartNeeded drop the provider and target; other changes keep
            /// the search position.
            /// </summary>
            private void Parameters_Changed(object sender, FindReplaceParametersChangedEventArgs e)
            {
                if (e.RestartNeeded)
                {
                    this.Reset(false);
                }
            }

            /// <summary>
            /// Replaces only after a match has set canReplace and the target is still current. It
            /// then searches on with the Replace operation, so advancing skips targets that cannot
            /// replace.
            /// </summary>
            public void Replace()
            {
                if (this.canReplace && this.CheckTarget())
                {
                    this.target.ReplaceCurrent(this.Parameters);
                }
                this.controller.Find(FindReplaceOperations.Replace);
            }

            /// <summary>
            /// With targetChanging false, it resets an ITextSearchProviderEx provider and drops the
            /// provider. It then clears the target through the setter, which releases a FileItem
            /// and, for single-item look-ins, calls Reset(true). The counters and flags are always
            /// cleared.
            /// </summary>
            public void Reset(bool targetChanging)
            {
                if (!targetChanging)
                {
                    ITextSearchProviderEx provider = this.provider as ITextSearchProviderEx;
                    if (provider != null)
                    {
                        provider.Reset();
                    }
                    this.provider = null;
                    this.Target = null;
                }
                this.firstSearch = true;
                this.canReplace = false;
                this.occurences = 0;
            }
        }

        /// <summary>
        /// The work run by FindReplaceAsyncOperation.DoWork, filling the given results.
        /// </summary>
        private delegate void FindAction(SearchResults results);
    }
}
