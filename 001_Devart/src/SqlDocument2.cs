/*
 * An abstract SQL document that hosts a code editor view and a data view, owns a lazily created
 * executor that runs its SQL, and turns reported errors into error-list entries and editor
 * markers. Views are built on first attach by InitializeView: "Code" creates the editor and its
 * language source, and "Data" creates a data view wired to the executor. Connection changes pass
 * through the IConnectable setter into SetConnection, which refreshes the source's script state
 * and reparses. Executor ShowData events reach ShowData, which either redirects to a separate data
 * window or fills the inline Data view. Errors that arrive before the editor exists are only
 * flagged, and SetEditorText later replays them from the shared error list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor;

/// <summary>
/// Summary description for SqlDocument.
/// </summary>
public abstract class SqlDocument2 : 
	DocumentBase,
	IConnectable,
	IDebugDocument,
	IErrorProvider,
	ICommandTarget,
	IZalbeLiaEnvironmentDescriptor
{
	/// <summary>
	/// Win32 style index and system-menu bit that IsTempScriptEditor uses to find the nearest
	/// top-level window of the editor.
	/// </summary>
	private const int GWL_STYLE = -16;
	private const int WS_SYSMENU = 0x80000;

	protected IDataConnectionSupport connectionSupport;
	protected IDatabaseProviderObjectFactory objectFactory;
	protected ICodeEditor editor;
	/// <summary>
	/// Set by OnTextChanged for user edits; cleared once SetEditorText has replaced the text.
	/// </summary>
	protected bool isTextDirty;
	/// <summary>
	/// True only while SetEditorText runs, so that the TextChanged raised by its own replacement is
	/// not taken as a user edit.
	/// </summary>
	protected bool isUpdatingText;
	/// <summary>
	/// Set by AddError when an error for this document arrives before the editor exists;
	/// SetEditorText then shows the queued errors.
	/// </summary>
	protected bool hasPendingErrors;
	protected ConnectionHolder executor;
	/// <summary>
	/// True during OnShowData, so that activating the Data view while results are being shown does
	/// not prompt to execute again.
	/// </summary>
	protected bool isShowingData;
	protected bool isEditorActivated;
	/// <summary>
	/// Cleared around the StartExecution call in OnBeforeViewActivate and restored afterwards, even
	/// if execution throws.
	/// </summary>
	protected bool isExecutionGuarded;
	/// <summary>
	/// Exposed through IZalbeLiaEnvironmentDescriptor.LegalScopes; it starts empty and nothing here
	/// adds to it.
	/// </summary>
	private List<string> legalScopes;
	private CommandRouter commandRouter;

	protected SqlDocument2(IDatabaseProviderObjectFactory objectFactory, IHierarchy hierarchy, INode variableNode, string moniker) 
		: base(hierarchy, variableNode, moniker)
	{
		// The router must exist before the RegisterCommandHandlers calls below, which add to it.
		legalScopes = new List<string>();
		commandRouter = new CommandRouter();
		this.objectFactory = objectFactory;

		// The ExecuteSelection handlers are static and act on the active editor, not necessarily
		// on this document.
		RegisterCommandHandlers("ExecuteSelection", "Document", new CommandHandler(ExecuteSelectionCommand), new CommandHandler(UpdateExecuteStatus));
		RegisterCommandHandlers("Execute", "Document", new CommandHandler(OnExecuteInvocation), new CommandHandler(UpdateExecuteEnabled));

		// This subscription is removed only when ReleaseResources runs with deleted set to true.
		ServiceManager.Options.OptionsChanged += new OptionsChangedEventHandler(OnOptionsChanged);
	}

	protected override void ReleaseResources(bool deleted)
	{
		// Unhooking and disposal happen only for deletion; otherwise only the base release runs.
		if (deleted)
		{
			ServiceManager.Options.OptionsChanged -= new OptionsChangedEventHandler(OnOptionsChanged);
			if (connectionSupport != null)
				connectionSupport.StateChange -= new EventHandler(OnConnectionStateChange);
			if (editor != null)
			{
				((IDisposable)editor).Dispose();
				editor = null;
			}

			// The Data view control is unhooked from OnControlEnter before it is disposed and
			// removed from the window collection.
			IDocumentView dataView = DocumentWindows["Data"];
			if (dataView != null && dataView.Control != null)
			{
				((Control)dataView.Control).Enter -= new EventHandler(OnControlEnter);
				((IDisposable)dataView.Control).Dispose();
				DocumentWindows.Remove(dataView);
			}

			if (executor != null)
			{
				// Executor events are detached before Dispose, so the disposed executor cannot
				// call back into this document.
				executor.ShowData -= new EventHandler<ShowDataEventArgs>(OnShowData);
				((IExecutionControl)executor).Done -= new EventHandler<AsyncOperationEventArgs>(OnExecutorDone);
				executor.Dispose();
				executor = null;
			}
		}

		base.ReleaseResources(deleted);
	}

	/// <summary>
	/// Returns an empty string until the Code view has created the editor.
	/// </summary>
	public virtual string GetEditorText()
	{
		if (editor != null)
			return editor.Text;
		return String.Empty;
	}

	public virtual void SetEditorText(string value)
	{
		// The flag is set before any change, and the finally block resets it even when CheckEditor
		// throws.
		isUpdatingText = true;
		try
		{
			// Throws InvalidOperationException if the Code view has not been initialized yet.
			CheckEditor();

			ReplaceText2(value);
			IError err;
			if (hasPendingErrors)
			{
				// Every entry in the shared list is passed to ShowError; AddErrorMarkers skips
				// entries whose moniker is not this document's.
				lock (ServiceManager.ErrorList.SyncRoot)
				{
					for (int i = 0; i < ServiceManager.ErrorList.Count; i++)
					{
						err = ServiceManager.ErrorList[i];
						ShowError(err);
					} 
				}
				hasPendingErrors = false;
			}
			isTextDirty = false;
		}
		finally
		{
			isUpdatingText = false;
		}
	}

	public override object GetUndoManager()
	{
		// The editor's own undo manager is used only while the Code view is active.
		if (Window != null && Window.ActiveView != null && Window.ActiveView.Name == "Code")
			return editor.UndoManager;
		return base.GetUndoManager();
	}

	/// <summary>
	/// Precedence: empty when there is no Engine, then the executor's current database if it is
	/// non-empty, else the Engine's database.
	/// </summary>
	protected string GetDatabaseName()
	{
		if (Engine == null)
			return String.Empty;
		if (executor != null && !String.IsNullOrEmpty(executor.Database))
			return executor.Database;
		return Engine.Database;
	}

	protected virtual bool IsInlineDataAllowed()
	{
		return true;
	}

	public override void ValidateProductInfo()
	{
		// When an ILaysenseInfo object is obtained, the static flag is cleared before validating,
		// so later documents skip this branch, and the base check is not run.
		if (DocumentBase.LicenseCheckRequired && objectFactory != null)
		{
			IProductInfo productInfo = objectFactory.CreateObject("ProductInfo") as IProductInfo;
			if (productInfo != null)
			{
				ILaysenseInfo licenseInfo = productInfo as ILaysenseInfo;
				if (licenseInfo != null)
				{
					DocumentBase.LicenseCheckRequired = false;
					licenseInfo.ValidateLaysense(10);
					return;
				}
			}
		}
		base.ValidateProductInfo();
	}

	public override void ClearDiagnostics()
	{
		base.ClearDiagnostics();

		// A running executor is stopped unless the debugger is debugging this document; a
		// completed one is reset. Either way it stops reporting errors here.
		if (executor != null)
		{
			if (!((IExecutionControl)executor).IsCompleted)
			{
				if (!(ServiceManager.IsServiceLoaded(typeof(IDebuggerService)) && ServiceManager.Debugger.IsDocumentDebugging(Moniker)))
				{
					StopExecutor();
					executor.IsActive = false;
					executor.Moniker = String.Empty;
				}
			}
			else
				executor.Reset();
			executor.ErrorProvider = null;
		}

		if (editor != null)
		{
			// Markers are marked invalid rather than deleted, so OnRemoveError later skips them.
			for (int i = ((ICollection)editor.Markers).Count - 1; i >= 0; i--)
			{
				IList<ITextMarker> markers = editor.Markers[i];
				for (int j = markers.Count - 1; j >= 0; j--)
					markers[j].IsValid = false;
			}
		}

		// Error-list entries are removed only when that service is already loaded.
		if (ServiceManager.IsServiceLoaded(typeof(IErrorListService)))
			ServiceManager.ErrorList.RemoveErrors(this);
	}

	public override void ConfirmClose(ref SaveOptions options)
	{
		base.ConfirmClose(ref options);

		// A prompt is needed only outside the Express IDE, when an executor exists that is neither
		// completed nor canceling and the document is not being debugged.
		bool isRunning = ServiceManager.Shell.IdeType != IdeType.Express
			&& executor != null
			&& !((IExecutionControl)executor).IsCompleted
			&& !((IExecutionControl)executor).IsCanceling
			&& (!ServiceManager.IsServiceLoaded<IDebuggerService>() || !ServiceManager.Debugger.IsDocumentDebugging(Moniker));

		// Declining throws OperationAbortedException, which aborts the close.
		if (isRunning && !ServiceManager.Messages.AskQuestion((IWin32Window)null, Devart.SytaTor.SR.SqlDocument_CloseExecuting))
			throw new OperationAbortedException();
	}

	public virtual void ShowError(IError error)
	{
		AddErrorMarkers(error, editor);
	}

	protected virtual void StopExecutor()
	{
		((IExecutionControl)GetExecutor()).Cancel();
	}

	/// <summary>
	/// Error Line and Column are 1-based, while editor lines and columns are 0-based. Errors with
	/// no provider but this moniker are claimed first. Messages, out-of-range positions and other
	/// documents get no markers.
	/// </summary>
	protected void AddErrorMarkers(IError error, ITextEditor textEditor)
	{
		if (error.ErrorProvider == null && error.Moniker == Moniker)
			error.ErrorProvider = this;

		bool canMark = textEditor != null
			&& error.Category != ErrorCategory.Message
			&& error.Line > 0
			&& error.Line <= textEditor.LinesCount
			&& error.Column > 0
			&& MonikerHelper.AreEqual(error.Moniker, Moniker);
		if (!canMark)
			return;

		List<ITextMarker> markers = new List<ITextMarker>();
		ITextMarker marker;

		// Without a span, only the token at the error column is marked, on the error's single
		// line.
		if (error.Span.IsEmpty)
		{
			string line = textEditor.GetLine(error.Line - 1);
			// A column past the end of the line falls back to the start of the line.
			int start = error.Column > line.Length ? 0 : error.Column - 1;
			LineScanner scanner = new LineScanner(line.Substring(start), ScanOptions.SkipWhitespace);
			ScanResult token = scanner.ReadToken();
			// token.Start is relative to the scanned substring, so it is a true line offset only
			// when start is 0. For example, with leading whitespace and a reported token start of
			// 2, start becomes 2 and the marker skips the indentation.
			if (start == 0 && start < token.Start)
				start = token.Start;

			// In this branch any non-warning category is drawn as an error, while the span branch
			// below maps other categories to Information.
			TextMarkerType type = error.Category == ErrorCategory.Warning ? TextMarkerType.Warning : TextMarkerType.Error;
			marker = textEditor.Markers.Add(type, new TextSpan(start, error.Line - 1, start + token.Length, error.Line - 1));
			if (marker != null)
				markers.Add(marker);
		}
		else
		{
			TextMarkerType markerType = TextMarkerType.Information;
			if (error.Category == ErrorCategory.Warning)
				markerType = TextMarkerType.Warning;
			else if (error.Category == ErrorCategory.Error)
				markerType = TextMarkerType.Error;

			// Move(-1, -1) shifts the 1-based span into the editor's 0-based coordinates.
			TextSpan span = error.Span.Move(-1, -1);
			if (span.Size.Height == 0)
			{
				marker = textEditor.Markers.Add(markerType, span);
				if (marker != null)
					markers.Add(marker);
			}
			else
			{
				for (int i = 0; i <= span.Size.Height; i++)
				{
					Point location;
					Size size;
					if (i == 0)
					{
						location = new Point(span.Left, span.Top);
						size = new Size(textEditor.GetLine(span.Top).Length - span.Left, 0);
					}
					else if (i == span.Size.Height)
					{
						location = new Point(0, span.Top + i);
						size = new Size(span.Left + span.Size.Width, 0);
					}
					else
					{
						location = new Point(0, span.Top + i);
						size = new Size(textEditor.GetLine(span.Top + i).Length, 0);
					}

					marker = textEditor.Markers.Add(markerType, new TextSpan(location.X, location.Y, location.X + size.Width, location.Y + size.Height));
					if (marker != null)
						markers.Add(marker);
				}
			}
		}

		foreach (ITextMarker item in markers)
			item.ToolTip = error.Description;
		// The marker list is stored on the error so that OnRemoveError can delete exactly these
		// markers.
		error.Tag = markers;
	}

	public ConnectionHolder GetExecutor()
	{
		// Lazy creation means InitializeExecutor runs once for each executor instance created
		// here.
		if (executor == null)
		{
			executor = (ConnectionHolder)objectFactory.CreateObject("SqlExecutor");
			InitializeExecutor();
		}
		return executor;
	}

	protected virtual void InitializeExecutor()
	{
		((IExecutionControl)executor).Owner = Context;
		executor.Moniker = Moniker;
		executor.Connection = Engine;
		executor.ErrorProvider = this;
		// These subscriptions are undone in ReleaseResources before the executor is disposed.
		executor.ShowData += new EventHandler<ShowDataEventArgs>(OnShowData);
		((IExecutionControl)executor).Done += new EventHandler<AsyncOperationEventArgs>(OnExecutorDone);
	}

	protected virtual bool ShouldRedirectToDataWindow()
	{
		IDocumentView dataView = DocumentWindows["Data"];
		// Redirects only when the Data view is absent or hidden, is not the active view, and the
		// RedirectToDataWindow option is on.
		return (dataView == null || !dataView.Visible)
			&& ActiveViewName != "Data"
			&& (bool)ServiceManager.Options.GetValue("Document", "RedirectToDataWindow");
	}

	public virtual bool CanExecute()
	{
		// The default false keeps the Execute command disabled and makes OnBeforeViewActivate
		// never execute unless a derived class overrides this.
		return false;
	}

	protected override void InitializeView(IDocumentView view)
	{
		// Controls are created only on the first call; the view is made visible in either case.
		if (view.Control == null)
		{
			if (view.Name == "Code")
			{
				editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Code);
				((IPropertyProvider)editor).SetProperty("Inplaced", false);
				((Control)editor).Enter += new EventHandler(OnControlEnter);
				editor.TextChanged += new EventHandler<TextChangedEventArgs>(OnTextChanged);
				((DocumentViewHost)view).SetControl(editor as IDocumentViewControl);
				editor.Document = this;

				// The source comes from the factory's language service, and its declaration
				// repository is given the Engine's connection only when both exist.
				ILanguageService languageService = ServiceManager.Languages.GetLanguageService(objectFactory.LanguageServiceId);
				IDbSource source = (IDbSource)languageService.CreateSource();
				editor.Source = (ISource)source;
				editor.Source.Document = this;
				source.ErrorProvider = this;
				if (Engine != null && ((ISource)source).Repository != null)
					((IDbDeclarationRepository)((ISource)source).Repository).Connection = Engine.DataConnection;
			}
			else if (view.Name == "Data")
			{
				IDataView dataView = ServiceManager.GetService<IDataViewService>().CreateDataView();
				IDocumentViewControl viewControl = dataView as IDocumentViewControl;
				viewControl.Document = this;
				((Control)dataView).Enter += new EventHandler(OnControlEnter);
				((IConnectable)dataView).ConnectionSupport = Engine;
				// The data view is bound to the executor only when an Engine exists, and binding
				// creates the executor if needed.
				if (Engine != null)
					dataView.SqlExecutor = (IAsyncSqlOperation)GetExecutor();
				((DocumentViewHost)view).SetControl(viewControl);
			}
		}
		view.Visible = true;
	}

	protected virtual void ReplaceText2(string text)
	{
		editor.Text = text;
		// The source is marked clean, so replacing the text does not count as an unsaved source
		// change.
		editor.Source.IsDirty = false;
	}

	public override void AttachView(IDocumentView view)
	{
		if (view.Control == null)
		{
			InitializeView(view);
			// A reference comparison identifies the Code view, whose control is the editor field.
			if ((object)view.Control == (object)editor)
				isEditorActivated = true;
		}
		base.AttachView(view);
	}

	public override void OnBeforeViewActivate(IDocumentView view, ref bool cancel)
	{
		// Opening an empty Data view from another view offers to execute the script first.
		if (view.Name == "Data" && ActiveViewName != "Data" && HasEditableContent())
		{
			IDataAwarable dataAware = view.Control as IDataAwarable;
			bool hasNoData = dataAware == null || dataAware.DataSet == null;
			if (hasNoData && !isShowingData && Window.Visible
				&& ServiceManager.Messages.AskQuestion((IWin32Window)null, Devart.SytaTor.SR.AskExecute))
			{
				// The guard is cleared for the duration of StartExecution and restored in the
				// finally block, even when execution throws.
				bool guarded = isExecutionGuarded;
				isExecutionGuarded = false;
				try
				{
					if (connectionSupport != null && CanExecute())
						StartExecution();
				}
				finally
				{
					isExecutionGuarded = guarded;
				}
			}
		}
		base.OnBeforeViewActivate(view, ref cancel);
	}

	/// <summary>
	/// Both the Execute command and the Data-view prompt end up here.
	/// </summary>
	public void StartExecution()
	{
		ExecuteWithTimeout(0);
	}

	protected virtual bool ShouldActivateDataEditor()
	{
		return (bool)ServiceManager.Options.GetValue("Document", "ActivateDataEditor");
	}

	protected void ExecutePage(int page)
	{
		ApplyPaging(page, true);
	}

	protected void ApplyPaging(int page, bool useDefaults)
	{
		// Paging is turned off before the early return, so with the main window disabled only the
		// page index is applied.
		GetExecutor().PageLength = 0;
		GetExecutor().PageIndex = page;

		if (!UnsafeNativeMethods.IsWindowEnabled(ServiceManager.MainWindow.Handle))
			return;

		// Precedence for the page length: this document's own paged Data view, then the default
		// data view when redirecting, then the option defaults when useDefaults is set.
		IDataView dataView = DocumentWindows["Data"].Control as IDataView;
		if (dataView != null)
		{
			if (dataView.PaginalMode)
				GetExecutor().PageLength = dataView.PageLength;
		}
		else if ((bool)ServiceManager.Options.GetValue("Document", "RedirectToDataWindow"))
		{
			IDataView defaultDataView = ServiceManager.GetService<IDataViewService>().DefaultDataView;
			if (defaultDataView.PaginalMode)
				GetExecutor().PageLength = defaultDataView.PageLength;
		}
		else if (useDefaults)
		{
			if ((bool)ServiceManager.Options.GetValue("DataEditor", "DefaultPaginalMode"))
				GetExecutor().PageLength = (int)ServiceManager.Options.GetValue("DataEditor", "DefaultPageLength");
		}
	}

	public virtual void ShowData(DataSet dataSet)
	{
		IDocumentView dataView = DocumentWindows["Data"];
		// If ShowInDataWindow returns false, the dataset falls through to the inline Data view.
		bool shown = ShouldRedirectToDataWindow();
		if (shown)
			shown = ConnectionFactory.ShowInDataWindow(dataSet, connectionSupport, !ShouldActivateDataEditor(), IsInlineDataAllowed());

		// Nothing more is done when the data was redirected or the document has no Data view.
		if (shown || dataView == null)
			return;

		if (IsInlineDataAllowed())
		{
			AttachView(dataView);
			if (Window != null && ShouldActivateDataEditor())
				Window.ActiveView = dataView;
		}

		if (dataView.Control == null)
		{
			// InitializeView always makes the view visible, so the previous visibility is saved
			// and restored around it.
			bool visible = dataView.Visible;
			InitializeView(dataView);
			dataView.Visible = visible;
		}

		IDataView dataViewControl = dataView.Control as IDataView;
		((IConnectable)dataViewControl).ConnectionSupport = Engine;
		dataViewControl.ViewData(dataSet);
	}

	public void OnShowData(object sender, ShowDataEventArgs e)
	{
		try
		{
			isShowingData = true;
			ShowData(e.DataSet);
		}
		finally
		{
			isShowingData = false;
		}
	}

	public override void SetModified(bool value)
	{
		// A read-only editor keeps its own Modified state; the base document is updated in every
		// case.
		if (editor != null && !editor.ReadOnly)
			editor.Modified = value;
		base.SetModified(value);
	}

	protected virtual bool CanChangeConnection(IDataConnectionSupport connection, bool force)
	{
		return true;
	}

	protected virtual void SetConnection(IDataConnectionSupport connection, bool force)
	{
		// The old handler is detached only when the connection actually changes.
		if (connectionSupport != null && connectionSupport != connection)
			connectionSupport.StateChange -= new EventHandler(OnConnectionStateChange);

		IDataConnectionSupport previousConnection = connectionSupport;
		connectionSupport = connection;
		// The hook runs with the previous connection even when it is null or equals the new one.
		OnPreviousConnectionReleased(previousConnection);

		// Without an editor there is no source to refresh, so only the connection field changes.
		if (editor == null)
			return;

		IDbSource source = (IDbSource)editor.Source;
		if (connectionSupport != null)
		{
			ApplyScriptState(source, GetDatabaseName(), connectionSupport);
			// Removing before adding keeps a single subscription even when the same connection is
			// set again.
			connectionSupport.StateChange -= new EventHandler(OnConnectionStateChange);
			connectionSupport.StateChange += new EventHandler(OnConnectionStateChange);
			source.ServerInformation = connectionSupport.ServerInformation;
		}
		else
			source.ServerInformation = null;

		IDbDeclarationRepository repository = ((ISource)source).Repository as IDbDeclarationRepository;
		if (repository != null)
			repository.Connection = connection == null ? null : connectionSupport.DataConnection;

		// A full reparse lets the source pick up the new server information and script state.
		source.Parse(ParseRequest.Full, (ISqlScriptState)null);
	}

	protected virtual void OnContentChanged()
	{
	}

	protected void ApplyScriptState(IDbSource source, string database, IDataConnectionSupport connection)
	{
		// AnsiQuotes is copied only when the server information supports that property, but the
		// database is always assigned, even when empty.
		if (connection != null && ((IPropertyProvider)connection.ServerInformation).IsPropertySupported("AnsiQuotes"))
			source.ScriptState.AnsiQuotes = (bool)((IPropertyProvider)connection.ServerInformation).GetProperty("AnsiQuotes");
		source.ScriptState.Database = database;
	}

	private void CheckEditor()
	{
		if (editor == null)
			throw new InvalidOperationException("Text editor is not created.");
	}

	private void OnControlEnter(object sender, EventArgs e)
	{
		if (Window != null)
			Window.SelectedObject = null;
	}

	private void OnTextChanged(object sender, TextChangedEventArgs e)
	{
		if (!isUpdatingText)
		{
			isTextDirty = true;
			OnContentChanged();
		}
	}

	private void OnExecutorDone(object sender, AsyncOperationEventArgs e)
	{
		if (ServiceManager.Shell.IdeType != IdeType.VisualStudio && Window != null)
			Window.OnDocumentStateChanged();
	}

	private void OnOptionsChanged(string category)
	{
	}

	private void OnConnectionStateChange(object sender, EventArgs e)
	{
		// On a state change the script state takes connectionSupport.Database directly, not
		// GetDatabaseName, and the text is then reparsed.
		if (editor != null)
		{
			IDbSource source = (IDbSource)editor.Source;
			if (connectionSupport != null)
				ApplyScriptState(source, connectionSupport.Database, connectionSupport);
			source.Parse(ParseRequest.Full, (ISqlScriptState)null);
		}
	}

	/// <summary>
	/// These properties report a fixed false, and the ConnectOnActivate setter ignores its value.
	/// </summary>
	bool IConnectable.AllowChangeConnection
	{
		get { return false; }
	}

	bool IConnectable.ConnectOnActivate
	{
		get { return false; }
		set { }
	}

	/// <summary>
	/// Changes go through CanChangeConnection, which allows every change unless overridden, with
	/// force always false.
	/// </summary>
	IDataConnectionSupport IConnectable.ConnectionSupport
	{
		get
		{
			return connectionSupport;
		}
		set
		{
			if (CanChangeConnection(value, false))
				SetConnection(value, false);
		}
	}

	Guid IConnectable.Provider
	{
		get { return objectFactory.Guid; }
	}

	protected virtual void OnPreviousConnectionReleased(IDataConnectionSupport previousConnection)
	{
	}

	public void OnConnectionChanging(bool value)
	{
	}

	public void OnClosing()
	{
	}

	#region IDebugDocument Members

	bool IDebugDocument.CanLaunchDebug
	{
		// True only with a connection, an editor and a source whose language id at Point(-1, -1)
		// is not Guid.Empty.
		get { return (connectionSupport != null) && (editor != null) && (editor.Source != null) && (editor.Source.GetLanguageId(new Point(-1, -1)) != Guid.Empty); }
	}

	bool IDebugDocument.Debuggable
	{
		get { return false; }
	}

	#endregion

	#region IErrorProvider Members

	/// <summary>
	/// Every error goes to the shared error list. For this document it is queued if there is no
	/// editor yet, and marked if it has a positive line and column. For another moniker it is shown
	/// only if that document is already open.
	/// </summary>
	public IError AddError(ErrorCategory category, string message, string moniker, TextSpan span)
	{
		ErrorItem error = new ErrorItem(this, category, message, moniker, span);
		ServiceManager.ErrorList.Add(error);

		if (editor == null && moniker == this.Moniker)
			hasPendingErrors = true;
		if (editor != null && error.Column > 0 && error.Line > 0 && moniker == this.Moniker)
			ShowError(error);
		else if (moniker != this.Moniker)
		{
			// FOREIGN OBJECT
			if (ServiceManager.Documents.FindDocument(moniker) != null)
				((SqlDocument2)ServiceManager.Documents.CreateDocument(error.GetFileName(), "Code", this.DefaultViewName, false, null, null, null)).ShowError(error);
		}

		return error;
	}

	public virtual void NavigateToError(IError error)
	{
		// For this document it switches to the Code view, activates the window, then selects the
		// span converted to 0-based, with the caret at its bottom-right corner.
		if (MonikerHelper.AreEqual(this.Moniker, error.Moniker))
		{
			if (this.Window != null)
			{
				IDocumentView view = DocumentWindows["Code"];
				if (Window.ActiveView != view)
					Window.ActiveView = view;
				if (ServiceManager.Windows.ActiveWindow != Window)
					Window.Activate();

				//locate error at the TextEditor
				Rectangle r = error.Span.Move (-1, -1).ToRect();
				editor.CaretPosition = new Point(r.Right, r.Bottom); 
				editor.Selection = r; 
			}
		}
		else
		{
			// Otherwise the other document's editor is opened and the navigation is delegated to
			// it; a MessageException is thrown if no window opens.
			IDocumentWindow window = ServiceManager.UIShell.OpenEditor(error.Moniker, "Code", this.DefaultViewName, null, null, null);
			if (window == null)
				throw new MessageException(Devart.SytaTor.SR.ErrorNavigationFailedExists);
			window.Activate();
			IErrorProvider provider = window.Document as IErrorProvider;
			if (provider != null)
				provider.NavigateToError(error);
		}
	}

	public void OnRemoveError(IError error)
	{
		if (editor != null)
		{
			// Only markers that are still valid are deleted; those invalidated by ClearDiagnostics
			// are skipped.
			IList<ITextMarker> markers = error.Tag as IList<ITextMarker>;
			if (markers != null)
			{
				foreach (ITextMarker taggedText in markers)
					if (taggedText != null && taggedText.IsValid)
						taggedText.Delete();
			}
		}
	}

	public bool CanNavigate(IError error)
	{
		return true;
	}

	#endregion ISupportErrorHandling

	#region ICommandTarget Members

	string ICommandTarget.ShortcutContext
	{
		get { return String.Empty; }
	}

	public void RegisterCommandHandlers(string commandName, string stateName, CommandHandler invokeHandler, CommandHandler updateHandler)
	{
		commandRouter.AddHandler(commandName, stateName, invokeHandler, updateHandler);
	}

	/// <summary>
	/// Both update and invoke are dispatched through the router filled by RegisterCommandHandlers.
	/// </summary>
	public CommandStatus UpdateCommand(ICommand command, object arg)
	{
		CommandStatus status = commandRouter.UpdateCommand(command, arg);
		return status;
	}

	public CommandStatus InvokeCommand(ICommand command, object arg)
	{
		CommandStatus status = commandRouter.InvokeCommand(command, arg);
		return status;
	}

	
	#endregion ICommandTarget

	/// <summary>
	/// Visible for any active code editor with a source outside a temporary script window. It is
	/// enabled for a SqlDocument with an Engine that can execute the selection, and otherwise when
	/// the selection has non-whitespace text.
	/// </summary>
	public static void UpdateExecuteStatus(ICommand command, ref CommandStatus status, object arg)
	{
		ICodeEditor editor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
		bool enabled = false;
		bool visible = false;

		if (editor != null)
		{
			visible = !IsTempScriptEditor(editor) && editor.Source != null;
			if (visible)
			{
				SqlDocument doc = editor.Document as SqlDocument;
				if (doc != null)
					enabled = doc.Engine != null && doc.CanExecuteSelection();
				else
				{
					enabled = editor.SelectedText.Trim(new char[] {'\t', ' ', '\r', '\n'}) != String.Empty;
				}
			}
		}
		command.Enabled = enabled;
		command.Visible = visible;
	}

	public static void ExecuteSelectionCommand(ICommand command, ref CommandStatus status, object arg)
	{
		ICodeEditor editor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
		// The lexer's delimiter statement for the selection start is prepended, so the selected
		// text runs with the delimiter in force at that point.
		if (editor != null)
			ExecuteSqlQuery(editor.Document as SqlDocument, ((ISqlLexer)editor.Source.Lexer).GetDelimiterStatement(editor.Selection.Location) + editor.SelectedText, editor.Selection);
	}

	private void OnExecuteInvocation(ICommand command, ref CommandStatus status, object arg)
	{
		StartExecution();
	}

	protected void UpdateExecuteEnabled(ICommand command, ref CommandStatus status, object arg)
	{
		command.Enabled = CanExecute();
	}

	/// <summary>
	/// Without a SqlDocument, a new unnamed Code document is created on the current connectable's
	/// connection; it is filled, shown, marked modified and executed. Nothing happens if there is
	/// no current document or the created document is not a SqlDocument.
	/// </summary>
	private static void ExecuteSqlQuery(SqlDocument doc, string sql, Rectangle position)
	{
		if (doc != null)
			doc.ExecuteAtLocation(sql, position);

		else
		{
			IConnectable currentDocument = ConnectionFactory.GetCurrentDocument();
			if (currentDocument != null)
			{
				doc = ServiceManager.Documents.CreateDocument(PathBuilder.GenerateMoniker(string.Empty, "Code"), "Code", currentDocument.ConnectionSupport.Factory.EditorFactoryId, true, null, null, null) as SqlDocument;
				if (doc == null)
					return;
				((SqlDocument2)doc).InternalConnectionSupport = currentDocument.ConnectionSupport;
				doc.SetContent(sql);
				ServiceManager.Windows.CreateDocumentWindow(doc);
				doc.SetModified(true);
				doc.StartExecution();
			}
		}
	}

	private static bool IsTempScriptEditor(ITextEditor editor)
	{
		// Walks up the parent chain to the first window with a system menu. The editor counts as
		// temporary when that window is not the main window, such as a separate top-level window.
		IntPtr wnd = ((Control)editor).Handle;
		while (wnd != IntPtr.Zero)
		{
			int style = UnsafeNativeMethods.GetWindowLong(wnd, GWL_STYLE);
			if ((style & WS_SYSMENU) != 0)
				return wnd != ServiceManager.MainWindow.Handle;
			wnd = UnsafeNativeMethods.GetParent(wnd);
		}
		return false;
	}

#region IZalbeLiaEnvironmentDescriptor Members

	Guid IZalbeLiaEnvironmentDescriptor.FactoryId
	{
		get { return objectFactory.Guid; }
	}

	string IZalbeLiaEnvironmentDescriptor.ActiveScope
	{
		get { return Moniker; }
	}

	IList<string> IZalbeLiaEnvironmentDescriptor.LegalScopes
	{
		get { return legalScopes; }
	}

	public IDictionary<string, string> GetDefaultOwners(Point pos)
	{
		// The database comes from the script state at pos with quotes removed, falling back to
		// Engine.Database when it is empty. The result holds the single key "Database".
		ISqlScriptState tt = ((SourceScriptAccessor)editor.Source).GetScriptState(pos);
		ISchemaObjectNameConverter converter = (ISchemaObjectNameConverter)objectFactory.CreateObject("SchemaObjectNameConverter");
		string database = tt != null ? converter.ClearQuotes(tt.Database) : null;
		if (String.IsNullOrEmpty(database) && Engine != null)
			database = Engine.Database;

		Dictionary<string, string> defaultOwners = new Dictionary<string, string>();
		defaultOwners["Database"] = database;
		return defaultOwners;
	}

	public bool GetAnsiQuotes(Point pos)
	{
		// Requires the editor to exist, since its source supplies the script state at pos.
		IDbSource source = (IDbSource)editor.Source;
		return source.GetScriptState(pos).AnsiQuotes;
	}

	IZalbeLiaWindowHost IZalbeLiaEnvironmentDescriptor.Host
	{
		get
		{
			// Returns null until the editor exists and the adapter service has been registered.
			if (editor != null && ServiceManager.IsServiceRegistered<IZalbeLiaWindowHostAdapterService>())
				return ServiceManager.GetService<IZalbeLiaWindowHostAdapterService>().GetAdapter(editor);
			return null;
		}
	}

#endregion IZalbeLiaEnvironmentDescriptor
}
