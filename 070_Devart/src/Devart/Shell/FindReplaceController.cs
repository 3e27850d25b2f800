/*
 * Connects the shell's find and replace commands, the find tool window and the find-results window
 * to the active search targets. Static command handlers resolve the single controller from the
 * service container and call into it. The controller keeps a FindReplaceParams object that is
 * loaded from and saved to the user's registry, works out which look-in places are available
 * whenever windows, documents or projects change, and picks the current one. The nested
 * PartImplementation class walks search targets one after another, keeping the current match
 * state, and runs project and file-system searches on a background operation that shows a progress
 * dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Microsoft.Win32;

namespace Devart.Shell
{
	/// <summary>
	/// Handles Find dialog/toolbar commands and starts searches.
	/// </summary>
	internal class FindReplaceController : IFindReplaceController
	{
		/// <summary>
		/// Raised at the end of UpdateContext, after the available look-in places and the current
		/// look-in have been recomputed.
		/// </summary>
		public event EventHandler ContextChanged;

		#region Variables and Properties

		/// <summary>
		/// Holds the per-search state: the current provider and target, match counters, and the
		/// background operation. It is created in the constructor after the settings are loaded,
		/// because its constructor reads Parameters.
		/// </summary>
		private PartImplementation implementation;

		#region ToolWindows and Windows

		private IToolWindow findToolWindow;
		private IToolWindow findResultsToolWindow;

		/// <summary>
		/// Last window activated other than the find tool window. GetSearchProvider uses it for the
		/// FindResults look-in, and the WindowActivated handler compares against it to tell whether
		/// the user is coming back from the find window.
		/// </summary>
		private IWindow lastSrcWindow;

		#region FindResultsControl instance

		private FindResultsControl findResultsControl = null;
		/// <summary>
		/// Created on first use unless AttachResultsControl has already supplied one; later calls
		/// return the same instance.
		/// </summary>
		private FindResultsControl FindResultsControl
		{
			get
			{
				if (findResultsControl == null)
				{
					findResultsControl = new FindResultsControl();
				}

				return findResultsControl;
			}
		}

		#endregion

		#endregion

		#region Settings

		/// <summary>
		/// Set by AttachFindReplaceControl and needed before MoveIntersectedDialog or
		/// GetDialogLocation run, because both read its handle. It is also passed as the owner of
		/// the replace-all messages.
		/// </summary>
		vFindReplaceParamsControl parametersControl = null;
		private FindReplaceParams parameters;
		/// <summary>
		/// Created on the first FileSystem look-in and then reused; it is built around the shared
		/// parameters object.
		/// </summary>
		private FileSearchProvider fileSearchProvider;

		/// <summary>
		/// Gets or sets whether find window is being activated by the controller.
		/// </summary>
		private bool selfActivation = false;

		private const string UserRegistryFilter = "Tool Windows\\";
		private const string RegistryFilterFindReplaceParams = "FindReplaceParams";
		/// <summary>
		/// Subkey under HKEY_CURRENT_USER that is built from the shell's registry root.
		/// LoadSettings reads it and SaveSettings creates it if needed.
		/// </summary>
		private string RegistryKey
		{
			get
			{
				return ServiceManager.Shell.GetRegistryRoot() + UserRegistryFilter + RegistryFilterFindReplaceParams;
			}
		}

		#endregion

		#region Current State

		/// <summary>
		/// Priority given to the Selection look-in: 3 when the selection's content rectangle has a
		/// positive height, otherwise 0. CheckSelection sets it, and GetLookInPlacePriority reads
		/// it.
		/// </summary>
		private int selectionLinesCount;
		/// <summary>
		/// Returned by DoWhenServiceCreated when the project-event subscriptions are set up.
		/// </summary>
		private IDisposable projectServiceSubscription;
		/// <summary>
		/// Editor whose mouse, text and key events are currently hooked, so the handlers can be
		/// moved off it when another editor becomes active.
		/// </summary>
		private ITextEditor lastEditor;

		#endregion

		#endregion Variables and Properties

		#region Command Handlers

		/// <summary>
		/// Binds each standard command name to its execute handler and, where one is given, a query
		/// handler. The handlers are static and resolve the controller through Controller on every
		/// call, so the controller must already be registered in the container before any of these
		/// commands fire.
		/// </summary>
		public static void RegisterCommandHandlers()
		{
			ICommandTarget commandTarget = ServiceManager.Shell as ICommandTarget;

			commandTarget.RegisterCommandHandlers("Find", "Standard", OnFind, null);
			commandTarget.RegisterCommandHandlers("FindNext", "Standard", OnFindNext, OnQueryEnabled);
			commandTarget.RegisterCommandHandlers("FindPrevious", "Standard", OnFindPrevious, OnQueryEnabled);
			commandTarget.RegisterCommandHandlers("FindNextSelected", "Standard", OnFindNextSelected, OnQueryEnabled);
			commandTarget.RegisterCommandHandlers("FindPreviousSelected", "Standard", OnFindPreviousSelected, OnQueryEnabled);
			commandTarget.RegisterCommandHandlers("Replace", "Standard", OnReplace, null);
			commandTarget.RegisterCommandHandlers("FindInFiles", "Standard", OnFindInFiles, null);
			commandTarget.RegisterCommandHandlers("ReplaceInFiles", "Standard", OnReplaceInFiles, null);
			commandTarget.RegisterCommandHandlers("ShowFindResults", "Standard", OnShowFindResults, null);
			commandTarget.RegisterCommandHandlers("IncSearch", "Standard", OnIncSearch, OnQueryIncSearch);
			commandTarget.RegisterCommandHandlers("IncSearchReverse", "Standard", OnIncSearchReverse, OnQueryIncSearch);
			commandTarget.RegisterCommandHandlers("IncSearchFromBegin", "Standard", OnIncSearchFromBegin, OnQueryIncSearch);
		}

		private static void OnFind(ICommand command, ref CommandStatus status, object arg)
		{
			Controller.StartFind(FindReplaceMode.Find);
		}

		private static void OnFindNext(ICommand command, ref CommandStatus status, object arg)
		{
			Controller.Find();
			// Marks the command as handled.
			status = CommandStatus.Supported;
		}

		private static void OnFindPrevious(ICommand command, ref CommandStatus status, object arg)
		{
			Controller.FindPrevious();
			status = CommandStatus.Supported;
		}

		/// <summary>
		/// FindNext, FindPrevious and the selected-text variants are always enabled. Find returns
		/// early by itself when the pattern is empty.
		/// </summary>
		private static void OnQueryEnabled(ICommand command, ref CommandStatus status, object arg)
		{
			command.Enabled = true;
		}

		private static void OnFindNextSelected(ICommand command, ref CommandStatus status, object arg)
		{
			Controller.FindNextSelected();
		}

		private static void OnFindPreviousSelected(ICommand command, ref CommandStatus status, object arg)
		{
			Controller.FindPreviousSelected();
		}

		private static void OnReplace(ICommand command, ref CommandStatus status, object arg)
		{
			Controller.StartFind(FindReplaceMode.Replace);
		}

		private static void OnFindInFiles(ICommand command, ref CommandStatus status, object arg)
		{
			Controller.StartFind(FindReplaceMode.FindInFiles);
		}

		private static void OnReplaceInFiles(ICommand command, ref CommandStatus status, object arg)
		{
			Controller.StartFind(FindReplaceMode.ReplaceInFiles);
		}

		private static void OnIncSearch(ICommand command, ref CommandStatus status, object arg)
		{
			Controller.StartIncSearch(false, false);
			status = CommandStatus.Supported;
		}

		private static void OnIncSearchReverse(ICommand command, ref CommandStatus status, object arg)
		{
			Controller.StartIncSearch(true, false);
			status = CommandStatus.Supported;
		}

		private static void OnIncSearchFromBegin(ICommand command, ref CommandStatus status, object arg)
		{
			Controller.StartIncSearch(false, true);
			status = CommandStatus.Supported;
		}

		private static void OnShowFindResults(ICommand command, ref CommandStatus status, object arg)
		{
			// Only activates the window; it does not refresh its contents.
			Controller.findResultsToolWindow.Activate();
		}

		/// <summary>
		/// Incremental-search commands are enabled only when the active editor can act as a text
		/// search provider, which matches the early return in StartIncSearch.
		/// </summary>
		private static void OnQueryIncSearch(ICommand command, ref CommandStatus status, object arg)
		{
			command.Enabled = ServiceManager.TextEditors.ActiveEditor is ITextSearchProvider;
		}

		#endregion Command Handlers

		#region Controller Methods

		/// <summary>
		/// Resolves the IFindReplaceController registration and casts it. The result is null if
		/// another implementation is registered under that interface.
		/// </summary>
		private static FindReplaceController Controller
		{
			get
			{
				return ServiceManager.Container.Resolve<IFindReplaceController>() as FindReplaceController;
			}
		}

		private void FindNextSelected()
		{
			
		}

		private void FindPrevious()
		{
			// Sets the reverse-direction flag only for this one search. The finally block clears
			// it again even if the search throws, so later FindNext calls go forward.
			parameters.Options |= FindReplaceOptions.InverseDirection;
			try
			{
				Find(FindReplaceOperations.Find);
			}
			finally
			{
				parameters.Options &= ~FindReplaceOptions.InverseDirection;
			}
		}

		private void FindPreviousSelected()
		{
			
		}

		private void StartFind(FindReplaceMode newMode)
		{
			// Groups the mode change, the context refresh and the pattern prefill inside one
			// BeginUpdate/EndUpdate pair on the parameters.
			parameters.BeginUpdate();
			try
			{
				parameters.CurrentMode = newMode;
				UpdateContext();
				// Prefills the pattern from the target's current text only when focus comes from
				// elsewhere, so the text already typed in an active find window is not
				// overwritten.
				if (ServiceManager.Windows.ActiveWindow != findToolWindow)
				{
					AssureLookInIsCurrentlyActiveEditor();
				}
			}
			finally
			{
				parameters.EndUpdate();
			}
			findToolWindow.Activate();
		}

		/// <summary>
		/// Does nothing unless the active editor is a search provider whose target also supports
		/// incremental search. The shared parameters are passed on with the direction and the
		/// start-from-beginning flag.
		/// </summary>
		private void StartIncSearch(bool reverse, bool fromBegin)
		{
			ITextSearchProvider searcher = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
			if (searcher == null)
			{
				return;
			}

			IIncrementalSearchProvider incProvider = searcher.SearchTarget as IIncrementalSearchProvider;
			if (incProvider != null)
			{
				incProvider.StartIncrementalSearch(parameters, reverse, fromBegin);
			}
		}

		#endregion

		#region Constructor

		public FindReplaceController()
		{
			findToolWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.FindReplace);
			findResultsToolWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.FindResults);

			// Seeds the last source window with whatever window is active when the controller is
			// built.
			lastSrcWindow = ServiceManager.Windows.ActiveWindow;

			parameters = new FindReplaceParams();
			// The settings must be loaded before PartImplementation is created and before the
			// handlers below can call UpdateContext.
			LoadSettings();

			// The Unload handler saves the settings, so parameter changes persist only through a
			// normal shell unload.
			implementation = new PartImplementation(this);
			ServiceManager.Documents.DocumentClosed += new DocumentEventHandler(delegate(IDocument document)
			{
				UpdateContext();
			});
			ServiceManager.Shell.Unload += new EventHandler(delegate(object sender, EventArgs e) 
			{
				SaveSettings();
			});
			ServiceManager.Windows.WindowActiveViewChanged += new DocumentWindowEventHandler(Documents_WindowActiveViewChanged);
			// Windows that the controller shows itself (selfActivation) are ignored. When another
			// document window is activated, it resets the multi-document provider for
			// AllOpenDocuments. For CurrentDocument it clears the match counters with Reset(true),
			// but only when the previous window was not the find window, so moving between the
			// find window and the document keeps the search position.
			ServiceManager.Windows.WindowActivated += new WindowEventHandler(delegate(IWindow window)
			{
				if (selfActivation)
					return;
				if (window != findToolWindow)
				{
					if (window is IDocumentWindow)
					{
						if (Parameters.CurrentLookIn == LookInPlace.AllOpenDocuments)
						{
							ITextSearchProviderEx searchProviderEx = (implementation != null ? implementation.CurrentSearchProvider : null) as ITextSearchProviderEx;
							if (searchProviderEx != null)
							{
								searchProviderEx.Reset();
							}
						}
						else
						{
							if (lastSrcWindow != findToolWindow)
							{
								if (Parameters.CurrentLookIn == LookInPlace.CurrentDocument)
								{
									implementation.Reset(true);
								}
							}
						}
					}

					// The find tool window is never stored here, so lastSrcWindow always refers to
					// the window that is being searched.
					lastSrcWindow = window;
				}
				UpdateContext();
			});
			ServiceManager.TextEditors.ActiveEditorChanged += new EventHandler(TextEditors_ActiveEditorChanged);
			// The project events are hooked whenever the project service is created, because it
			// may not exist yet when the controller is constructed.
			projectServiceSubscription = ServiceManager.DoWhenServiceCreated<IProjectService>(delegate(IProjectService projectService)
			{
				projectService.ProjectAdded += new ProjectEventHandler(ProjectService_ProjectAdded);
				projectService.ProjectRemoved += new ProjectEventHandler(ProjectService_ProjectRemoved);
			}, null);
		}

		#endregion Constructor

		#region Helper Methods

		/// <summary>
		/// Returns the searchable target for the given look-in, or null when no provider is
		/// available. It goes through the same resolution as the controller's own searches.
		/// </summary>
		public static ISearchable CreateSearchable(LookInPlace lookInPlace)
		{
			ITextSearchProvider result = (Controller as FindReplaceController).GetSearchProvider(lookInPlace);
			if (result == null)
			{
				return null;
			}

			return result.SearchTarget as ISearchable;
		}

		public IFindReplaceParameters Parameters
		{
			get
			{
				return this.parameters;
			}
		}

		/// <summary>
		/// Hands the shared parameters to the control and routes its Search event to
		/// control_FindReplaceOperations. Attaching a second control adds another subscription
		/// without removing the first.
		/// </summary>
		public void AttachFindReplaceControl(vFindReplaceParamsControl findReplaceControl)
		{
			this.parametersControl = findReplaceControl;
			findReplaceControl.SetFindOptions(parameters);
			findReplaceControl.Search += new EventHandler<EventArgs<FindReplaceAction?>>(control_FindReplaceOperations);
		}
		
		public void AttachResultsControl(FindResultsControl findResultControl)
		{
			this.findResultsControl = findResultControl;
		}

		/// <summary>
		/// A missing key leaves the defaults from the FindReplaceParams constructor in place. The
		/// finally block closes the key even if Load throws.
		/// </summary>
		private void LoadSettings()
		{
			RegistryKey loadKey = Registry.CurrentUser.OpenSubKey(RegistryKey);
			try
			{
				if (loadKey != null)
				{
					parameters.Load(loadKey);
				}
			}
			finally
			{
				if (loadKey != null)
				{
					loadKey.Close();
				}
			}
		}

		/// <summary>
		/// CreateSubKey opens the key or creates it, and the using block closes it after Save.
		/// </summary>
		private void SaveSettings()
		{
			using (var key = Registry.CurrentUser.CreateSubKey(RegistryKey))
			{
				parameters.Save(key);
			}
		}

		#region IFindReplaceController implementation

		/// <summary>
		/// An empty pattern is a no-op. After a successful match the target document gets the
		/// focus, and a floating find window is moved off the match. A cancelled operation is only
		/// traced, so the caller sees no error.
		/// </summary>
		private void Find(FindReplaceOperations operation = FindReplaceOperations.Find)
		{
			if (string.IsNullOrEmpty(parameters.Pattern))
			{
				return;
			}			

			try
			{
				if (implementation.Find(operation))
				{
					SetDocumentFocus();
					// Docked find windows are never moved.
					if (findToolWindow.Visible && findToolWindow.IsFloating)
					{
						MoveIntersectedDialog();
					}
				}
			}
			catch (OperationCanceledException ex)
			{
				Tracer.WriteException(ex);
			}
		}

		/// <summary>
		/// For Find All, the results window is shown without activation before the search, and a
		/// floating find window is closed. For Replace All the windows are left alone until the
		/// work is done.
		/// </summary>
		private void FindAll(bool replace)
		{
			FindResultsControl.SetResultsHeader(parameters.ToString());
			ISearchResultSet results = null;
			if (!replace)
			{
				ShowResultsToolWindow(findResultsToolWindow, true, findToolWindow.IsFloating);
			}
			results = implementation.FindInCurrentLookInPlace(replace);
			// An incomplete replace (cancelled or failed) leaves the previous results in the
			// results control; an incomplete find still shows its partial results.
			if (!replace || !results.Incomplete)
			{
				FindResultsControl.SetResults(parameters, results);
			}
			// The second argument is noActivate. The results window is therefore activated after a
			// find but only shown after a replace, and the replace summary message follows.
			ShowResultsToolWindow(findResultsToolWindow, replace, false);
			if (replace)
			{
				ReportReplaceAllResults(results);
			}
		}

		/// <summary>
		/// A cancelled count falls through with zero, so cancelling also shows the not-found
		/// message. A non-zero count shows nothing here.
		/// </summary>
		private void CountMatches()
		{
			int matchesCount = 0;
			try
			{
				matchesCount = implementation.CountMatches();
			}
			catch (OperationCanceledException)
			{
			}

			if (matchesCount == 0)
			{
				ServiceManager.Messages.ShowInformation(null, StringsRes.ResultNotFound);
			}
		}

		/// <summary>
		/// Maps a look-in place to the object that supplies search targets. Each case returns null
		/// when its source is missing: no open documents, no loaded project service, no visible
		/// tool window, and so on.
		/// </summary>
		private ITextSearchProvider GetSearchProvider(LookInPlace lookIn)
		{
			object searchProvider = null;
			switch (lookIn)
			{
				case LookInPlace.CurrentDocument:
				case LookInPlace.AllOpenDocuments:
					searchProvider = GetOpenDocumentsSearchProvider(lookIn);
					break;
				case LookInPlace.CurrentProjectItems:
					// IsServiceLoaded is checked first so that looking up the current project does
					// not cause the project service to be created.
					searchProvider = ServiceManager.IsServiceLoaded<IProjectService>() ? ServiceManager.Projects.CurrentProject : null;
					break;
				case LookInPlace.FindResults:
					// The FindResults source is the control hosted in the last non-find tool
					// window, but only while that window is visible.
					IToolWindow toolWindow = lastSrcWindow as IToolWindow;
					searchProvider = toolWindow != null && toolWindow.Visible ? toolWindow.HostedControl : null;
					break;
				case LookInPlace.FileSystem:
					if (fileSearchProvider == null)
					{
						fileSearchProvider = new FileSearchProvider(parameters);
					}
					searchProvider = fileSearchProvider;
					break;
				case LookInPlace.Selection: //Selection is represented by switcher: it targets either document, or FindResults
					// Selection prefers the find-results source and falls back to the current
					// document. UpdateContext checks the selection in the same order.
					return GetSearchProvider(LookInPlace.FindResults) ?? GetSearchProvider(LookInPlace.CurrentDocument);
			}

			return searchProvider as ITextSearchProvider;
		}		

		private ITextSearchProvider GetOpenDocumentsSearchProvider(LookInPlace lookIn)
		{
			IDocumentService docManager = ServiceManager.Documents;
			ITextSearchProvider result = docManager as ITextSearchProvider;
			ISearchable searchable = result.SearchTarget as ISearchable;
			// The document service is cast to both ITextSearchProvider and ICollection. An empty
			// collection, or a provider whose target is not ISearchable, gives no provider for
			// either document look-in.
			if (((ICollection)docManager).Count == 0 || searchable == null)
			{
				return null;
			}

			if (lookIn == LookInPlace.AllOpenDocuments)
			{
				return result;
			}

			// Takes the active document window first, then the active document's window.
			IDocumentWindow wnd = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
			if (wnd == null)
			{
				wnd = docManager.ActiveDocument != null ? docManager.ActiveDocument.Window : null;
			}
			// A hidden or missing active view yields null, which removes CurrentDocument from the
			// available places.
			if (wnd == null || wnd.ActiveView == null || !wnd.ActiveView.Visible)
			{
				return null;
			}

			return wnd.ActiveView.Control as ITextSearchProvider;
		}

		/// <summary>
		/// With a null window, opens an editor for the current target's moniker and view; it is
		/// activated unless noActivate is set. selfActivation stays true for the whole call so that
		/// the WindowActivated handler ignores these activations, and the finally block clears it
		/// even on failure.
		/// </summary>
		private IWindow ShowResultsToolWindow(IWindow window, bool noActivate = false, bool closeFindWindow = false)
		{
			selfActivation = true;
			try
			{
				if (closeFindWindow)
				{
					findToolWindow.Close();
				}

				if (window == null)
				{
					window = ServiceManager.UIShell.OpenEditor(implementation.TargetSearchProvider.Moniker, implementation.TargetSearchProvider.DocumentView, implementation.TargetSearchProvider.EditorFactoryId, null, null, null, !noActivate);
				}
				else if (noActivate)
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
				selfActivation = false;
			}
		}

		/// <summary>
		/// Succeeds only for a provider whose searchable target has a non-empty selection. As a
		/// side effect it updates selectionLinesCount, which sets the Selection priority for the
		/// next SelectLookInPlaceFromActive.
		/// </summary>
		private bool CheckSelection(ITextSearchProvider searchProvider)
		{
			if (searchProvider == null)
			{
				return false;
			}

			ISearchable searchable = searchProvider.SearchTarget as ISearchable;
			if (searchable == null || searchable.TargetSelection == null || searchable.TargetSelection.IsEmpty)
			{
				return false;
			}

			selectionLinesCount = searchable.TargetSelection.ContentRect.Height > 0 ? 3 : 0;
			return true;
		}

		/// <summary>
		/// Picks the available place with the highest priority, and on a tie prefers the current
		/// one. Example in Find mode, with CurrentDocument current and FindResults available: the
		/// priorities are 1 and 2, so FindResults wins and replaces CurrentDocument, since both are
		/// document-related. If AllOpenDocuments were current, it would be kept, because it is not
		/// document-related.
		/// </summary>
		private LookInPlace SelectLookInPlaceFromActive()
		{
			LookInPlace result = 0;
			LookInPlace current = parameters.CurrentLookIn;

			int maxPriority = int.MinValue;
			bool saveCurrent = false;
			foreach (LookInPlace availablePlace in parameters.AvailableLookInPlaces)
			{
				// The current place counts only if it is still available and is not the zero
				// value.
				saveCurrent |= (current == availablePlace && current != 0);
				int availablePriority = GetLookInPlacePriority(availablePlace);
				if (result == 0 || maxPriority < availablePriority || maxPriority == availablePriority && availablePlace == current)
				{
					result = availablePlace;
					maxPriority = availablePriority;
				}
			}

			// The current place is kept unless both it and the winner are document-bound; only
			// switching between those follows the active window.
			if (saveCurrent && (current == result || !IsDocumentRelatedSource(current) || !IsDocumentRelatedSource(result)))
			{
				return current;
			}
			else
			{
				return result;
			}
		}

		private bool IsDocumentRelatedSource(LookInPlace testedSource)
		{
			return testedSource == LookInPlace.CurrentDocument || testedSource == LookInPlace.FindResults || testedSource == LookInPlace.Selection;
		}

		/// <summary>
		/// Priorities: FindResults 2, Selection 0 or 3, the document places 1 outside the in-files
		/// modes and 0 inside them, project items and the file system 1 only in an in-files mode
		/// with a non-empty folder set, and -2 for anything else.
		/// </summary>
		private int GetLookInPlacePriority(LookInPlace lookIn)
		{
			bool inFilesMode = parameters.CurrentMode == FindReplaceMode.FindInFiles || parameters.CurrentMode == FindReplaceMode.ReplaceInFiles;
			switch (lookIn)
			{
				case LookInPlace.CurrentDocument:
				case LookInPlace.AllOpenDocuments:
					if (!inFilesMode)
					{
						return 1;
					}
					return 0;
				case LookInPlace.CurrentProjectItems:
				case LookInPlace.FileSystem:
					if (!inFilesMode || parameters.CurrentFolderSet == null || string.IsNullOrEmpty(parameters.CurrentFolderSet.Folders))
					{
						return 0;
					}
					return 1;
				case LookInPlace.FindResults:
					return 2;
				case LookInPlace.Selection:
					return selectionLinesCount;
				default:
					return -2;
			}
		}

		/// <summary>
		/// Tries right of the selection, then left, then above; otherwise places the window below
		/// it, clamped so that the caption stays on the working area. Example: working-area right
		/// 1920, selection right 1000, dialog width 400: 1920 - 1000 - 10 = 910 is at least 400, so
		/// left becomes 1010 and top is unchanged.
		/// </summary>
		private Point GetDialogLocation(Rectangle dialogRect, Rectangle selectionRect)
		{
			int margin = 10;
			Rectangle workingArea = Screen.FromHandle(parametersControl.Handle).WorkingArea;
			int left = dialogRect.Left;
			int top = dialogRect.Top;
			// Moving left or right keeps the dialog's top; moving above or below keeps its left.
			if (workingArea.Right - selectionRect.Right - margin >= dialogRect.Width)
			{
				left = selectionRect.Right + margin;
			}
			else if (selectionRect.Left - workingArea.Left - margin >= dialogRect.Width)
			{
				left = selectionRect.Left - dialogRect.Width - margin;
			}
			else if (selectionRect.Top - dialogRect.Height - margin >= workingArea.Top)
			{
				top = selectionRect.Top - dialogRect.Height - margin;
			}
			else
			{
				top = selectionRect.Bottom + margin;
				// Keeps at least a tool-window caption plus the margin visible above the bottom of
				// the working area.
				if (top + SystemInformation.ToolWindowCaptionHeight + margin > workingArea.Bottom)
				{
					top = workingArea.Bottom - SystemInformation.ToolWindowCaptionHeight - margin;
				}
			}
			return new Point(left, top);
		}

		/// <summary>
		/// Moves a floating find dialog off the current selection's screen rectangle when the two
		/// overlap. Nothing happens when the target has no selection.
		/// </summary>
		private void MoveIntersectedDialog()
		{
			const int GA_PARENT = 1;
			const uint SWP_NOSIZE = 0x0001;
			const uint SWP_NOZORDER = 0x0004;

			ITargetSelection selection = implementation.TargetSearchProvider.TargetSelection;
			if (selection == null)
			{
				return;
			}

			IntPtr dialogHandle = IntPtr.Zero;
			Form dialogForm = parametersControl.FindForm();
			// When the control has no form of its own, or is hosted directly by the main window
			// form, the top-level native window is found by walking GetAncestor(GA_PARENT) up to
			// the desktop. Reaching the main window on the way means the control is docked, and it
			// is left where it is.
			if (dialogForm == null || dialogForm == ServiceManager.MainWindow)
			{
				IntPtr mainWindowHandle = ServiceManager.MainWindow.Handle;
				IntPtr desktopHandle = UnsafeNativeMethods.GetDesktopWindow();
				dialogHandle = parametersControl.Handle;
				while (true)
				{
					IntPtr parentHandle = UnsafeNativeMethods.GetAncestor(dialogHandle, GA_PARENT);
					if (parentHandle == IntPtr.Zero || parentHandle == desktopHandle)
					{
						break;
					}
					//Docked into the main window, nothing to move
					if (parentHandle == mainWindowHandle)
					{
						return;
					}
					dialogHandle = parentHandle;
				}
				// Clearing the form makes the code below read and move the native window found by
				// the walk.
				dialogForm = null;
			}

			Rectangle dialogRect;
			if (dialogForm != null)
			{
				dialogRect = dialogForm.Bounds;
			}
			else
			{
				dialogRect = WinUtils.GetWindowRect(dialogHandle);
			}

			Rectangle selectionRect = selection.ScreenRect;
			// SetBounds changes only the location; the size arguments are ignored. SetWindowPos
			// with NOSIZE and NOZORDER likewise moves only.
			if (dialogRect.IntersectsWith(selectionRect))
			{
				Point location = GetDialogLocation(dialogRect, selectionRect);
				if (dialogForm != null)
				{
					dialogForm.SetBounds(location.X, location.Y, 100, 100, BoundsSpecified.Location);
					return;
				}
				UnsafeNativeMethods.SetWindowPos(dialogHandle, IntPtr.Zero, location.X, location.Y, 0, 0, SWP_NOSIZE | SWP_NOZORDER);
			}
		}

		/// <summary>
		/// Copies the current text of the current look-in target into the pattern. Null or empty
		/// text leaves the existing pattern as it is.
		/// </summary>
		private void AssureLookInIsCurrentlyActiveEditor()
		{
			ITextSearchProvider searchProvider = GetSearchProvider(parameters.CurrentLookIn);
			ISearchable searchable = searchProvider != null ? searchProvider.SearchTarget as ISearchable : null;
			string currentText = searchable != null ? searchable.CurrentText : null;
			if (!string.IsNullOrEmpty(currentText))
			{
				parameters.Pattern = currentText;
			}
		}

		/// <summary>
		/// Rebuilds the available look-in places from the defaults plus every source that currently
		/// resolves to a provider. FileSystem is added only in the in-files modes, and Selection
		/// only when the results or document target has a non-empty selection. The current look-in
		/// is then picked and ContextChanged is raised.
		/// </summary>
		private void UpdateContext()
		{
			List<LookInPlace> availablePlaces = new List<LookInPlace>(FindReplaceParams.DefaultLookInPlaces);
			ITextSearchProvider documentProvider = GetSearchProvider(LookInPlace.CurrentDocument);
			if (documentProvider != null)
			{
				availablePlaces.Add(LookInPlace.CurrentDocument);
			}
			if (GetSearchProvider(LookInPlace.AllOpenDocuments) != null)
			{
				availablePlaces.Add(LookInPlace.AllOpenDocuments);
			}
			ITextSearchProvider resultsProvider = GetSearchProvider(LookInPlace.FindResults);
			if (resultsProvider != null)
			{
				availablePlaces.Add(LookInPlace.FindResults);
			}
			if (GetSearchProvider(LookInPlace.CurrentProjectItems) != null)
			{
				availablePlaces.Add(LookInPlace.CurrentProjectItems);
			}
			if (parameters.CurrentMode == FindReplaceMode.FindInFiles || parameters.CurrentMode == FindReplaceMode.ReplaceInFiles)
			{
				availablePlaces.Add(LookInPlace.FileSystem);
			}
			// CheckSelection also refreshes selectionLinesCount, so it must run before
			// SelectLookInPlaceFromActive below.
			if (CheckSelection(resultsProvider ?? documentProvider))
			{
				availablePlaces.Add(LookInPlace.Selection);
			}

			// Setting the available places and the current look-in together inside one update
			// keeps the current look-in consistent with the new list.
			parameters.BeginUpdate();
			try
			{
				parameters.AvailableLookInPlaces = availablePlaces;
				parameters.CurrentLookIn = SelectLookInPlaceFromActive();
			}
			finally
			{
				parameters.EndUpdate();
			}

			if (ContextChanged != null)
			{
				ContextChanged(this, EventArgs.Empty);
			}
		}

		#endregion

		#region Stateful Helper Methods

		/// <summary>
		/// Does nothing when the target is a focusable control whose form is not an inactive MDI
		/// child. Otherwise it shows the target's document window, opening an editor when none
		/// exists, without activation while the find window is visible.
		/// </summary>
		private void SetDocumentFocus()
		{
			Control srcControl = implementation.TargetSearchProvider as Control;
			if (srcControl != null && srcControl.CanFocus)
			{
				Form srcForm = srcControl.FindForm();
				// A target control without a form is not handled here.
				bool sourceIsInactiveMdiChild = srcForm.IsMdiChild && srcForm.MdiParent.ActiveMdiChild != srcForm;
				//Continue only if the source is an MDI child that is not active
				if (!sourceIsInactiveMdiChild)
				{
					return;
				}
			}

			IDocument requiredDocument = ServiceManager.Documents.FindDocument(implementation.TargetSearchProvider.Moniker);
			IDocumentWindow resultWindow = requiredDocument != null ? requiredDocument.Window : null;
			resultWindow = ShowResultsToolWindow(resultWindow, findToolWindow.Visible, false) as IDocumentWindow;
			// Only a freshly opened editor is passed to Activate, which retargets the search to
			// the new view and searches again.
			if (requiredDocument == null && resultWindow != null && resultWindow.ActiveView != null)
			{
				implementation.Activate(resultWindow.ActiveView.Control as ITextSearchProvider);
			}
		}

		#region FindReplaceController

		/// <summary>
		/// Project additions refresh the context only while the find window is visible; removals
		/// always do.
		/// </summary>
		private void ProjectService_ProjectAdded(IProject project)
		{
			if (findToolWindow.Visible)
			{
				UpdateContext();
			}
		}

		private void ProjectService_ProjectRemoved(IProject project)
		{
			UpdateContext();
		}

		/// <summary>
		/// Keeps the results control bound to the searchable target of the view that just became
		/// active, when that view is a search provider.
		/// </summary>
		void Documents_WindowActiveViewChanged(IDocumentWindow window, IDocumentView activeView, IDocumentView previousView)
		{
			ITextSearchProvider searchProvider = activeView.Control as ITextSearchProvider;
			if (searchProvider != null)
			{
				FindResultsControl.BindResults(searchProvider.SearchTarget as ISearchable);
			}
		}

		/// <summary>
		/// Moves the mouse, text and key subscriptions from the previous editor to the new one, so
		/// only one editor is hooked at a time.
		/// </summary>
		void TextEditors_ActiveEditorChanged(object sender, EventArgs e)
		{
			if (ServiceManager.TextEditors.ActiveEditor != lastEditor)
			{
				AssignTextEditorHandlers(lastEditor, false);
				lastEditor = ServiceManager.TextEditors.ActiveEditor;
				AssignTextEditorHandlers(lastEditor, true);
			}
		}

		private void AssignTextEditorHandlers(ITextEditor editorNode, bool assign)
		{
			if (editorNode == null)
			{
				return;
			}

			if (assign)
			{
				editorNode.MouseAction += new EventHandler<TextMouseEventArgs>(TextEditor_MouseAction);
				editorNode.TextChanged += new EventHandler<TextChangedEventArgs>(TextEditor_TextChanged);
				editorNode.KeyDown += new KeyEventHandler(TextEditor_KeyDown);
			}
			else
			{
				editorNode.MouseAction -= new EventHandler<TextMouseEventArgs>(TextEditor_MouseAction);
				editorNode.TextChanged -= new EventHandler<TextChangedEventArgs>(TextEditor_TextChanged);
				editorNode.KeyDown -= new KeyEventHandler(TextEditor_KeyDown);
			}
		}

		/// <summary>
		/// Only arrow and page keys count as moving the caret; other keys reach the reset through
		/// TextChanged when they edit text.
		/// </summary>
		void TextEditor_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown)
			{
				TextSelectionWasChanged();
			}
		}

		void TextEditor_TextChanged(object sender, TextChangedEventArgs e)
		{
			TextSelectionWasChanged();
		}

		void TextEditor_MouseAction(object sender, TextMouseEventArgs e)
		{
			if (e.MouseAction == TextMouseAction.MouseAction)
			{
				TextSelectionWasChanged();
			}
		}

		/// <summary>
		/// Reset(true) keeps the current target and clears the match state, so the next search
		/// starts again from the caret instead of continuing the previous one.
		/// </summary>
		void TextSelectionWasChanged()
		{
			implementation.Reset(true);
		}
		#endregion

		/// <summary>
		/// Runs the requested action between the wait indicator's Start and Stop, with Stop in
		/// finally. A null or unlisted action does nothing.
		/// </summary>
		private void control_FindReplaceOperations(object sender, EventArgs<FindReplaceAction?> e)
		{
			ServiceManager.Wait.Start();
			try
			{
				switch (e.Value)
				{
					case FindReplaceAction.Find:
						Find(FindReplaceOperations.Find);
						break;
					case FindReplaceAction.FindAll:
						FindAll(false);
						break;
					case FindReplaceAction.ReplaceAll:
						FindAll(true);
						break;
					case FindReplaceAction.CountMatches:
						CountMatches();
						break;
					case FindReplaceAction.Replace:
						implementation.Replace();
						break;
				}
			}
			finally
			{
				ServiceManager.Wait.Stop();
			}
		}

		/// <summary>
		/// A cancelled or failed replace shows only the cancelled message, even if some matches
		/// were already replaced.
		/// </summary>
		private void ReportReplaceAllResults(ISearchResultSet results)
		{
			int totalCount = results.MatchesCount;
			if (results.Incomplete)
			{
				ServiceManager.Messages.ShowInformation(parametersControl, StringsRes.ReplaceCancelled);
			}
			else
			{
				if (totalCount > 0)
				{
					ServiceManager.Messages.ShowInformation(parametersControl, StringsRes.ReplaceAllDone, totalCount);
				}
				else
				{
					ServiceManager.Messages.ShowInformation(parametersControl, StringsRes.ResultNotFound);
				}
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// Callback that the background operation runs on its worker to fill in the results.
		/// </summary>
		private delegate void CallBackSearch(SearchResults results);

		/// <summary>
		/// Runs a find-all or replace-all over many targets in the background with a progress
		/// dialog. Open starts the work and returns the results object that the worker fills.
		/// Cancelling the dialog marks the results incomplete and sets CancelRequested, which the
		/// target loop checks before each target.
		/// </summary>
		private class AsyncBackgroundOperation : AsyncOperation.AsyncOperation
		{
			private FindReplaceParams findParams;
			private CallBackSearch resultCallback;
			private FindReplaceAction requiredProcedure;
			private SearchResults asyncResults;
			private ProgressDialog dialog;

			public AsyncBackgroundOperation(CallBackSearch callback, FindReplaceAction operation)
				:base(null, true)
			{
				resultCallback = callback;
				requiredProcedure = operation;
				dialog = new ProgressDialog() { Text = operation == FindReplaceAction.ReplaceAll ? ShellSR.ReplaceAllCaption : ShellSR.FindAllCaption };
				dialog.Cancel += new EventHandler(dialog_Cancel);
			}

			/// <summary>
			/// The returned object is the same one that DoWork passes to the callback.
			/// </summary>
			public SearchResults Open(FindReplaceParams findParams)
			{
				this.findParams = findParams;
				asyncResults = new SearchResults(findParams.Options);

				Start(false);
				dialog.Start(findParams);

				return asyncResults;
			}

			/// <summary>
			/// Dialog updates are marshalled through the base operation's Target. A null item
			/// closes the dialog.
			/// </summary>
			public void NotifyItemName(ISearchable item)
			{
				Action<ISearchable> call = new Action<ISearchable>(UpdateDialog);
				Target.Invoke(call, new object[] { item });
			}

			private void UpdateDialog(ISearchable item)
			{
				if (item != null)
				{
					dialog.Update(item.Moniker);
					return;
				}

				// The cancel handler is detached before closing, so closing the dialog cannot
				// count as a user cancel.
				dialog.Cancel -= new EventHandler(dialog_Cancel);
				dialog.Close();
			}

			void dialog_Cancel(object sender, EventArgs e)
			{
				asyncResults.Incomplete = true;
				findParams.CancelRequested = true;
				Cancel();
			}

			protected override void DoWork()
			{
				resultCallback(asyncResults);
			}

			/// <summary>
			/// Closes the dialog, then clears CancelRequested after the base completion so that the
			/// next search is not cancelled at once.
			/// </summary>
			protected override void OnDone(AsyncOperationEventArgs args)
			{
				NotifyItemName(null);
				base.OnDone(args);
				findParams.CancelRequested = false;
			}

			/// <summary>
			/// A failure marks the results incomplete, so FindAll treats it like a cancel for
			/// replace.
			/// </summary>
			protected override void OnFailed(AsyncExceptionEventArgs args)
			{
				asyncResults.Incomplete = true;
				base.OnFailed(args);
			}
		}

		/// <summary>
		/// Walks the targets of the current look-in and keeps the position of a step-by-step
		/// search. Find goes to the next target when the current one has no more matches, unless
		/// the look-in is bound to a single document. Changes to the parameters that need a restart
		/// drop the cached provider and target.
		/// </summary>
		private class PartImplementation
		{
			private FindReplaceController owner;
			private ITextSearchProvider currentSearchProvider;
			private ISearchable currentSearchable;
			private AsyncBackgroundOperation asyncOperation;
			/// <summary>
			/// Set once a match is found; Replace only replaces the current match after that.
			/// </summary>
			private bool alreadySearched;
			/// <summary>
			/// Matches found since the last reset. ReportResults uses it to choose between no more
			/// occurrences and not found.
			/// </summary>
			private int foundMatchesCount;
			private FindReplaceParams parameters;
			/// <summary>
			/// True means the next search on the current target starts fresh with
			/// Find(CurrentState); false means it continues with FindNext.
			/// </summary>
			private bool alreadyUsedFindNext = true;

			public PartImplementation(FindReplaceController owner)
			{
				this.owner = owner;
				SetCurrentState(owner.Parameters as FindReplaceParams);
				CurrentState.Changed += new EventHandler<FindReplaceParametersChangedEventArgs>(CurrentState_Changed);
			}

			public FindReplaceParams CurrentState
			{
				get
				{
					return parameters;
				}
			}

			private void SetCurrentState(FindReplaceParams value)
			{
				parameters = value;
			}

			/// <summary>
			/// Resolved from the current look-in on first use and cached until Reset(false) clears
			/// it.
			/// </summary>
			public ITextSearchProvider CurrentSearchProvider
			{
				get
				{
					if (currentSearchProvider == null)
					{
						currentSearchProvider = owner.GetSearchProvider(CurrentState.CurrentLookIn);
					}
					return currentSearchProvider;
				}
			}

			/// <summary>
			/// Taken from the current provider's SearchTarget and cached, so it can differ from the
			/// provider's target until CheckSearchProvider syncs them.
			/// </summary>
			public ISearchable TargetSearchProvider
			{
				get
				{
					if (currentSearchable == null)
					{
						currentSearchable = CurrentSearchProvider != null ? currentSearchProvider.SearchTarget as ISearchable : null;
					}
					return currentSearchable;
				}
			}

			/// <summary>
			/// Setting the same target is a no-op. For document-bound look-ins the match counters
			/// are cleared. A previous FileItem target releases its file before it is replaced.
			/// </summary>
			private void SetTargetSearchProvider(ISearchable value)
			{
				if (currentSearchable == value)
				{
					return;
				}

				if (TextSearchProviderRequired)
				{
					Reset(true);
				}

				FileItem oldTarget = currentSearchable as FileItem;
				if (oldTarget != null)
				{
					oldTarget.ReleaseFile();
				}
				currentSearchable = value;
			}

			/// <summary>
			/// Proceeds only if the current provider accepts the new target through ChangeTarget.
			/// The search is then repeated in the new view.
			/// </summary>
			public void Activate(ITextSearchProvider searchProvider)
			{
				ITextSearchProviderEx ex = currentSearchProvider as ITextSearchProviderEx;
				if (ex == null || ex.ChangeTarget(searchProvider) == false)
				{
					return;
				}				

				SetTargetSearchProvider(searchProvider.SearchTarget as ISearchable);
				alreadyUsedFindNext = true;
				// Offsets the increment that the owner's Find adds when it matches again in the
				// new view.
				foundMatchesCount--;
				owner.Find(FindReplaceOperations.Find);
			}

			/// <summary>
			/// Returns true when a match is selected. When the current target has no more matches
			/// and another suitable target follows, it recurses into that target; otherwise it
			/// reports and resets.
			/// </summary>
			public bool Find(FindReplaceOperations operation)
			{
				bool allowCurrentMatch = false;
				if (CheckSearchProvider())
				{
					// A fresh start runs the full Find with the parameters; later calls continue
					// with FindNext.
					allowCurrentMatch = alreadyUsedFindNext ? currentSearchable.Find(CurrentState) : currentSearchable.FindNext();

					if (CanSearchInNextTarget(allowCurrentMatch, operation))
					{
						allowCurrentMatch = Find(operation);
					}
					else if (!allowCurrentMatch)
					{
						ReportResults();
					}
				}

				return allowCurrentMatch;
			}

			public ISearchResultSet FindInCurrentLookInPlace(bool replace)
			{
				// Project items and the file system go through the background operation with a
				// progress dialog. The other look-ins are searched directly on the calling thread.
				bool asyncLookIn = (CurrentState.CurrentLookIn == LookInPlace.CurrentProjectItems) ||
					(CurrentState.CurrentLookIn == LookInPlace.FileSystem);
				SearchResults syncResults = null;
				if (asyncLookIn)
				{
					syncResults = FindInItemSources(replace);
				}
				else
				{
					syncResults = new SearchResults(CurrentState.Options);
					AsyncFindAll(syncResults, replace);
				}
				return syncResults;
			}

			public int CountMatches()
			{
				int matchesCount = 0;
				// Counts with MarkAll on every target that supports highlighting. Passing false
				// presumably counts without marking.
				FindQueue(new FindReplaceOperations[]{ FindReplaceOperations.Highlight }, CountTargetMatches, null);
				return matchesCount;

				void CountTargetMatches(ISearchable target)
				{
					matchesCount += target.MarkAll(CurrentState, false);	
				}
			}

			private void AsyncFindAll(ISearchResultSet target, bool replace)
			{
				if (replace)
				{
					FindQueue(new FindReplaceOperations[]{FindReplaceOperations.Replace, FindReplaceOperations.FindAll}, searchable =>
					{
						// Targets that do not support both replace and find-all are skipped
						// without error.
						if (searchable.SupportedOperations.HasFlag(FindReplaceOperations.Replace) && searchable.SupportedOperations.HasFlag(FindReplaceOperations.FindAll))
						{
							searchable.ReplaceAll(CurrentState, target);
						}
					}, () => ReportBackgroundOperationResult(target));
				}
				else
				{
					FindQueue(new FindReplaceOperations[]{FindReplaceOperations.FindAll}, searchable =>
					{
						searchable.FindAll(CurrentState, target);
					}, () => ReportBackgroundOperationResult(target));
				}
			}

			/// <summary>
			/// Runs the action on every target of the current look-in. Document-bound look-ins give
			/// only one target. A requested cancel or a LimitExceededException ends the loop early.
			/// The finish action runs only if a target was found at all, and the state is reset
			/// both before and after.
			/// </summary>
			private void FindQueue(FindReplaceOperations[] operations, Action<ISearchable> target, Action finish = null)
			{
				//Reset search in order to start search again
				Reset(false);
				// The first Reset(false) forces the provider and target to be resolved again from
				// the current look-in.
				if (TargetSearchProvider != null)
				{
					do
					{						
						// Checked before each target, so a cancel stops the loop between targets,
						// not during one.
						if (CurrentState.CancelRequested)
						{
							break;
						}

						if (this.asyncOperation != null)
						{
							this.asyncOperation.NotifyItemName(currentSearchable);
						}

						try
						{
							target(currentSearchable);
						}
						catch (LimitExceededException)
						{
							// Hitting the limit stops the whole loop, but the finish action below
							// still runs.
							break;
						}

					}
					while(CanSearchInNextTarget(false, operations) == true);
					if (finish != null)
					{
						finish();
					}
					// Leaves no cached provider or target behind, so a later step-by-step Find
					// starts over.
					Reset(false);
				}
			}

			/// <summary>
			/// Keeps the operation in the asyncOperation field so that FindQueue can report each
			/// target's name to its dialog.
			/// </summary>
			private SearchResults FindInItemSources(bool replace)
			{
				asyncOperation = replace ? new AsyncBackgroundOperation(SearchAsyncAndReplace, FindReplaceAction.ReplaceAll) : new AsyncBackgroundOperation(SearchAsyncAndFind, FindReplaceAction.FindAll);
				return asyncOperation.Open(CurrentState);
			}

			private void SearchAsyncAndFind(SearchResults target)
			{
				AsyncFindAll(target, false);
			}

			private void SearchAsyncAndReplace(SearchResults target)
			{
				AsyncFindAll(target, true);
			}

			/// <summary>
			/// Records how many items the provider has as the processed count. The count is zero
			/// when the provider was already cleared.
			/// </summary>
			private void ReportBackgroundOperationResult(ISearchResultSet resultSet)
			{
				SearchResults results = resultSet as SearchResults;
				if (results != null)
				{
					results.ProcessedItemsCount = currentSearchProvider != null ? currentSearchProvider.ItemCount : 0;
				}
			}

			/// <summary>
			/// The message is suppressed with the Silent option. The state is always reset so the
			/// next Find starts from scratch.
			/// </summary>
			private void ReportResults()
			{
				if ((CurrentState.Options & FindReplaceOptions.Silent) == 0)
				{
					ServiceManager.Messages.ShowInformation(null, foundMatchesCount > 0 ? StringsRes.ResultNoMoreOccurrences : StringsRes.ResultNotFound);
				}

				Reset(false);
			}

			/// <summary>
			/// Re-syncs the cached target when the provider now points at a different target.
			/// Returns whether any target is available.
			/// </summary>
			private bool CheckSearchProvider()
			{
				if (currentSearchable != null && CurrentSearchProvider != null)
				{
					ISearchable srcSearchable = currentSearchProvider.SearchTarget as ISearchable;
					if (srcSearchable != currentSearchable)
					{
						SetTargetSearchProvider(srcSearchable);
					}
				}
				return TargetSearchProvider != null;
			}

			private bool CanSearchInNextTarget(bool allowCurrentMatch, FindReplaceOperations operation)
			{
				return CanSearchInNextTarget(allowCurrentMatch, new FindReplaceOperations[]{operation});
			}

			/// <summary>
			/// Returns true only when the search should move into a new target that supports every
			/// requested operation. A match counts it and returns false. No match moves to
			/// NextTarget, skipping unsupported targets recursively, unless the look-in is bound to
			/// one document. A null next target ends the walk.
			/// </summary>
			private bool CanSearchInNextTarget(bool allowCurrentMatch, FindReplaceOperations[] operations)
			{
				if (CurrentState.CancelRequested)
				{
					return false;
				}

				// Any call ends the fresh-start state; moving to a new target sets it again below.
				alreadyUsedFindNext = false;
				bool currentMatchIsNotAllowed = false;
				if (allowCurrentMatch)
				{
					foundMatchesCount++;
					alreadySearched = true;
				}
				else
				{
					//Current match has not been accepted, which means we can search in next target
					if (!TextSearchProviderRequired)
					{
						// Moving to the next target here also feeds the target loop in FindQueue.
						SetTargetSearchProvider(currentSearchProvider.NextTarget as ISearchable);
						currentMatchIsNotAllowed = currentSearchable != null;
						alreadyUsedFindNext = true;

						if (currentSearchable != null)
						{
							foreach (FindReplaceOperations operation in operations)
							{
								// One unsupported operation is enough to skip this target and try
								// the one after it.
								if (!currentSearchable.SupportedOperations.HasFlag(operation))
								{
									currentMatchIsNotAllowed = CanSearchInNextTarget(false, operations);
									break;
								}
							}
						}
					}
				}
				return currentMatchIsNotAllowed;
			}

			/// <summary>
			/// With targetChanging, only the counters and the fresh-start flag are cleared and the
			/// target is kept. Otherwise the provider's iteration is also reset and the cached
			/// provider and target are dropped.
			/// </summary>
			public void Reset(bool targetChanging)
			{
				if (!targetChanging)
				{
					ITextSearchProviderEx searchProviderEx = currentSearchProvider as ITextSearchProviderEx;
					if (searchProviderEx != null)
					{
						searchProviderEx.Reset();
					}

					currentSearchProvider = null;

					SetTargetSearchProvider(null);
				}
				alreadyUsedFindNext = true;
				alreadySearched = false;
				foundMatchesCount = 0;
			}

			/// <summary>
			/// Replaces the current match only after a search has found one and the target is still
			/// valid, then searches for the next match with the Replace operation.
			/// </summary>
			public void Replace()
			{
				if (alreadySearched && CheckSearchProvider())
				{
					currentSearchable.ReplaceCurrent(CurrentState);
				}
				
				owner.Find(FindReplaceOperations.Replace);
			}

			#region FindReplaceController

			/// <summary>
			/// Look-ins where the search stays in one target instead of moving through NextTarget.
			/// </summary>
			private bool TextSearchProviderRequired
			{
				get
				{
					return CurrentState.CurrentLookIn == LookInPlace.CurrentDocument ||
						CurrentState.CurrentLookIn == LookInPlace.FindResults ||
						CurrentState.CurrentLookIn == LookInPlace.Selection;
				}
			}

			/// <summary>
			/// Parameter changes flagged as needing a restart drop the cached provider and target,
			/// so the next search resolves them from the new settings.
			/// </summary>
			private void CurrentState_Changed(object sender, FindReplaceParametersChangedEventArgs e)
			{
				if (e.RestartNeeded)
				{
					Reset(false);
				}
			}
			#endregion
		}
	}
}
