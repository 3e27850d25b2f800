/*
 * Manages a SQL script document shown as a code editor and a data view. Its text is kept in an
 * SqlBuffer that also keeps a history of executed statements, and the text is run through the
 * executor returned by GetExecutor. Loading reads the script file and an optional sidecar file
 * with a ".design" suffix, which holds the provider, the connection, the chosen database, the
 * parameters and the view content. Saving writes the script through a hidden temporary file and
 * then rewrites or deletes that sidecar. Execution events feed the history, and database events
 * mark the database selector for refresh. Registered command handlers drive history navigation,
 * parameters, output mode and database switching.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Devart.SytaTor;
using Devart.Ole.UndoManager;
using Devart.Shell;

/// <summary>
/// On top of SqlDocument2 it adds encoding, file format and split-layout support; the explicit
/// interface members near the end expose fields of this class to those contracts.
/// </summary>
public class SqlDocument : SqlDocument2, ISqlDocument, ISupportEncoding, IPersistFileFormat, ISupportSplittedLayout
{
    private bool allowChangeConnection;
    private bool databaseSelectorEnabled;
    private IDocumentView lastActivatedView;
    private bool hasDesignView;
    /// <summary>
    /// Holds the script text and the execution history. OnContentChanged passes it the "dummyText"
    /// marker, and readers that see that marker in LastOperation fetch the editor text themselves.
    /// </summary>
    private SqlBuffer parserWrapper;
    /// <summary>
    /// Re-entrancy guard for the connection lookup in ValidateProductInfo; it is true only inside
    /// that lookup.
    /// </summary>
    private bool refreshConnection;
    private bool isLoading;
    /// <summary>
    /// True only while Execute runs; ExecuteSql then calls Invoke instead of Run and turns text
    /// output off.
    /// </summary>
    private bool executingSynchronously;
    /// <summary>
    /// Raised by database events and by the refresh item; QueryDatabaseSelector passes it to
    /// GetDatabaseNames and lowers it after rebuilding the list.
    /// </summary>
    private bool actualizeDataBaseCombo;
    /// <summary>
    /// Filled by ObtainParameters in ExecuteParameters; it counts as a pending change and is
    /// cleared by SetModified(false).
    /// </summary>
    private bool parametersModified;
    private Encoding documentEncoding;
    /// <summary>
    /// The view that GetViewCode and the split layout refer to; it is not necessarily the view that
    /// is active in the window.
    /// </summary>
    private IDocumentView mainView;
    private bool splittedDocumentViewLayout;
    private bool mainViewProminent;
    /// <summary>
    /// Guards OnBeforeViewActivate against being entered again while it is still running.
    /// </summary>
    private bool activatingView;

    /// <summary>
    /// Constructor for new document.
    /// </summary>
    public SqlDocument(IDatabaseProviderObjectFactory factory, string filename, string viewName,
        Encoding encoding, IHierarchy hierarchy, INode node)
        : base(factory, hierarchy, node, viewName)
    {
        allowChangeConnection = true;
        databaseSelectorEnabled = true;
        parserWrapper = new SqlBuffer();
        documentEncoding = encoding;
        mainViewSpace = 50;
        // The cast unboxes directly, so the option must exist and hold a bool, or construction
        // throws.
        splittedDocumentViewLayout = (bool) ServiceManager.Options.GetValue("Document", "SplittedDocumentViewLayout");

        FileName = filename;

        // Opening runs before doNotGetConnection and the initialized flag are set, and before the
        // Encoding.Default fallback below, so a null encoding is still null while the file opens.
        OpenFile(filename);

        // Makes the first ValidateProductInfo call pass true to ConnectionLocator.Locate;
        // ValidateProductInfo clears the flag again on every path.
        doNotGetConnection = true;
        SetInitialized(true);

        layoutModified = false;

        if (documentEncoding == null)
            documentEncoding = Encoding.Default;

        // The Code host is added first, so it is InnerViews[0] and becomes the main view when no
        // view name is given.
        this.InnerViews.Add(new DocumentViewHost("Code", GlossaryRes.Text, "Sql", string.Empty, 1800));
        this.InnerViews.Add(new DocumentViewHost("Data", GlossaryRes.Data, "Data",
            string.Empty, 1802));

        // Unknown names become empty. For example, "Grid" initializes no view and leaves Code as
        // the main view, while "text" maps to Code.
        viewName = NormalizeViewName(viewName);

        if (!string.IsNullOrEmpty(viewName))
            InitializeView(this.InnerViews[NormalizeViewName(viewName)]);

        // The ShowDataView option also shows the Data view, except when Data is itself the
        // requested view.
        if ((bool)ServiceManager.Options.GetValue("Document", "ShowDataView") &&
            viewName != "Data")
            ViewsManager["Data"].Visible = true;

        // Opening in Design also shows the code view and gives the main view 75 in place of the
        // default 50 set above.
        if (viewName == "Design")
        {
            ViewsManager["Code"].Visible = true;
            SetMainViewSpace(75);
        }

        if (!string.IsNullOrEmpty(viewName))
        {
            mainView = InnerViews[NormalizeViewName(viewName)];
            lastActivatedView = mainView;
        }
        else
            mainView = InnerViews[0];

        // The list starts with only the main view; it is handed out through
        // ISupportSplittedLayout.VisibleViews and cleared on disposal.
        visibleViews = new List<IDocumentView>(2);
        visibleViews.Add(mainView);

        textDataViewMode = (bool) ServiceManager.Options.GetValue("Document", "TextDataViewMode");

        // A document opened straight into Data hands the executor to the data view here;
        // SetConnection does the same, but only when the connection actually changes.
        if (viewName == "Data")
            ((IDataView) InnerViews["Data"].Control).SqlExecutor = (IAsyncSqlOperation) GetExecutor();

        RegisterUserCommands();

        // Detached again in ReleaseResources.
        ServiceManager.Documents.DocumentSaving += OnSaveDocument;
    }

    protected override void ReleaseResources(bool disposing)
    {
        // Managed cleanup. The document service is looked up with TryGetService, so a missing
        // service is skipped instead of failing during shutdown.
        if (disposing)
        {
            IDocumentService service = ServiceManager.TryGetService<IDocumentService>();
            if (service != null)
                service.DocumentSaving -= OnSaveDocument;

            if (visibleViews != null)
                visibleViews.Clear();

            mainView = null;
            lastActivatedView = null;
        }

        // Executor handlers are detached on both the disposing and the finalizing path, mirroring
        // the subscriptions made in InitializeExecutor.
        if (sqlExecutionWrapper != null)
        {
            ((IExecutionControl) sqlExecutionWrapper).BeforeExecute -= OnBeforeExecute;
            ((IExecutionControl) sqlExecutionWrapper).Completed -= OnExecutionCompleted;
            ((IExecutionControl) sqlExecutionWrapper).Failed -= OnExecutionFailed;

            sqlExecutionWrapper.DatabasesChanged -= OnDatabasesChanged;
            sqlExecutionWrapper.DatabaseChanged -= OnDatabaseChanged;
        }

        base.ReleaseResources(disposing);

        // The buffer is disposed only after base cleanup has run.
        if (parserWrapper != null)
            parserWrapper.Dispose();
    }

    public override void SetFileName(string newFileName)
    {
        // Acts only on a real change of name; with a design view and a live editor, the editor
        // source's moniker follows the new name.
        if (FileName != newFileName)
        {
            FileName = newFileName;

            if (hasDesignView && codeTextEditor != null)
                codeTextEditor.Source.Moniker = newFileName;
        }
    }

    #region ISqlDocument Members

    IAsyncSqlOperation ISqlDocument.AsyncSqlOperation
    {
        get { return GetExecutor(); }
    }

    bool ISqlDocument.AllowChangeConnection
    {
        get { return allowChangeConnection; }
        set { allowChangeConnection = value; }
    }

    public bool IsDatabaseSelectorEnabled()
    {
        return databaseSelectorEnabled;
    }

    public void SetDatabaseSelectorEnabled(bool value)
    {
        databaseSelectorEnabled = value;
    }

    public bool IsTextDataViewMode()
    {
        return textDataViewMode;
    }

    string ISqlDocument.Sql
    {
        get
        {
            // When the buffer carries the dummyText marker, the editor text is pushed into it
            // first, so the result reflects the current editor content in the buffer's inline
            // form.
            if (parserWrapper.LastOperation == "dummyText")
                parserWrapper.UpdateText(((ITextEditor) codeTextEditor).Text);
            return parserWrapper.GetCurrentDisplayAccessor().InlineText;
        }
        set
        {
            // The buffer is updated first and then the editor, if one exists; doUpdateMargin is
            // raised in both cases.
            parserWrapper.UpdateText(value);
            if (codeTextEditor != null)
                SetEditorText(value);
            doUpdateMargin = true;
        }
    }

    #endregion

    public override int GetViewCode()
    {
        // The result depends on mainView, not on whichever view is active: Design gives 1003, Data
        // gives 1005, and any other name gives 1001.
        string activeViewName = mainView.Name;

        if (activeViewName == "Design")
            return 1003;
        if (activeViewName == "Data")
            return 1005;
        else
            return 1001;
    }

    public override bool HasDesignView()
    {
        return hasDesignView;
    }

    public override void SetHasDesignView(bool value)
    {
        // Setting true also clears the supporting design file flag; setting false leaves that flag
        // untouched.
        hasDesignView = value;
        if (hasDesignView)
            SetSupportingDesignFileExists(false);
    }

    public override bool HasPendingChanges()
    {
        // Changed parameters alone make the document count as having pending changes.
        return base.HasPendingChanges() || parametersModified;
    }

    public override bool IsNonPersistent()
    {
        return false;
    }

    public override bool IsHiddenFromRecent()
    {
        return false;
    }

    protected override void InitializeExecutor()
    {
        // The base creates the executor. Synchronization is enabled before any handler is
        // attached, and every subscription made here is undone in ReleaseResources.
        base.InitializeExecutor();

        sqlExecutionWrapper.EnableSynchronization(true);

        ((IExecutionControl) sqlExecutionWrapper).BeforeExecute += OnBeforeExecute;
        ((IExecutionControl) sqlExecutionWrapper).Completed += OnExecutionCompleted;
        ((IExecutionControl) sqlExecutionWrapper).Failed += OnExecutionFailed;

        sqlExecutionWrapper.DatabasesChanged += OnDatabasesChanged;
        sqlExecutionWrapper.DatabaseChanged += OnDatabaseChanged;
    }

    /// <summary>
    /// Matching is case-insensitive, and "Text" is an alias for Code. For example, "DATA" gives
    /// "Data", "text" gives "Code", and null, empty or "Grid" gives an empty string.
    /// </summary>
    public override string NormalizeViewName(string viewName)
    {
        if (string.IsNullOrEmpty(viewName))
            return string.Empty;

        if (viewName.Equals("Code", StringComparison.OrdinalIgnoreCase))
            return "Code";
        if (viewName.Equals("Design", StringComparison.OrdinalIgnoreCase))
            return "Design";
        if (viewName.Equals("Data", StringComparison.OrdinalIgnoreCase))
            return "Data";
        if (viewName.Equals("Profiler", StringComparison.OrdinalIgnoreCase))
            return "Profiler";
        if (viewName.Equals("Text", StringComparison.OrdinalIgnoreCase))
            return "Code";

        return string.Empty;
    }

    public override void AttachView(IDocumentView view)
    {
        // While prefilling with an editable design, the main view share is sized to fit the code
        // text plus four spare lines, capped at 50. Example: control height 400 and TextAreaHeight
        // 380 give textHeight 20; with LineHeight 15 and 6 lines, (15 × 10 + 20) × 100 / 400 =
        // 42.5, truncated to 42. A zero client height keeps 50.
        if (codeTextEditor != null && prefilling &&
            AllowEditDesign())
        {
            IDocumentView codeView = InnerViews["Code"];

            if (codeView.Visible && codeView.Control != null)
            {
                Control codeTextViewControl = (Control) (object) codeView.Control;

                if (codeTextViewControl.Visible)
                {
                    int lineHeight;
                    int paddingHeight;
                    int textHeight;
                    int percent = 50;

                    if (codeTextViewControl.ClientSize.Height > 0)
                    {
                        paddingHeight = (int) ((IPropertyProvider) codeTextEditor).GetProperty("TextAreaHeight");

                        textHeight = codeTextViewControl.Height - paddingHeight;

                        lineHeight = (int) ((IPropertyProvider) codeTextEditor).GetProperty("LineHeight");

                        percent = (int) (((float) lineHeight * (float) (((ITextEditor) codeTextEditor).LinesCount + 4) + textHeight) * 100f /
                                         codeTextViewControl.Height);

                        if (percent > 50)
                            percent = 50;
                    }

                    SetMainViewSpace(percent);
                }
            }
        }

        base.AttachView(view);
    }

    public override void ShowData(DataSet result)
    {
        base.ShowData(result);
    }

    public override void ValidateProductInfo()
    {
        // When there is no connection yet, a connection for the provider is located only to take
        // its connection support. The outer finally clears doNotGetConnection on every path,
        // including the early return, so only the first call after construction passes true to
        // Locate.
        base.ValidateProductInfo();

        try
        {
            if (Connection != null || refreshConnection)
                return;

            try
            {
                refreshConnection = true;
                IDataConnection tmpConnection = null;

                ConnectionLocator locator = new ConnectionLocator(DatabaseProvider.Guid);
                tmpConnection = locator.Locate(doNotGetConnection);

                if (tmpConnection != null)
                    SetDataConnectionSupport(tmpConnection.ConnectionSupport);
            }
            finally
            {
                refreshConnection = false;
            }
        }
        finally
        {
            doNotGetConnection = false;
        }
    }

    public override void OnBeforeViewActivate(IDocumentView newView, ref bool aborted)
    {
        // A nested call made while the guard is set returns at once and skips the base call too.
        if (activatingView)
            return;

        try
        {
            activatingView = true;

            Control activeControl = null;

            if (ActiveWindowForm.ActiveView != null)
                activeControl = (object) ActiveWindowForm.ActiveView.Control as Control;

            // When the data view is the active one, its pending edit is ended before another view
            // takes over.
            if (activeControl != null &&
                (object) activeControl == (object) InnerViews["Data"].Control)
                ((IDataView) InnerViews["Data"].Control).EndEdit();

            // Activating the code editor clears actualizeDataView.
            if ((object) newView.Control == (object) codeTextEditor)
            {
                if (actualizeDataView)
                    actualizeDataView = false;
            }
        }
        finally
        {
            activatingView = false;
        }

        base.OnBeforeViewActivate(newView, ref aborted);
    }

    public override void OnViewActivated(IDocumentView view)
    {
        base.OnViewActivated(view);

        // Returning to the code editor while currentViewName is still Data reloads the editor from
        // SqlText. suppressTextChange is raised around the assignment and lowered in finally, even
        // if the setter throws. lastActivatedView is updated on every call.
        if ((object) view.Control == (object) codeTextEditor &&
            lastActivatedView != null && currentViewName == "Data")
        {
            suppressTextChange = true;
            try {
                ((ITextEditor) codeTextEditor).Text = SqlText;
            } finally {
                suppressTextChange = false;
                lastActivatedView = view;
            }
        }

        lastActivatedView = view;
    }

    public override void ClearDiagnostics()
    {
        base.ClearDiagnostics();
    }

    public override bool CanExecute()
    {
        // Needs a connection, non-empty SQL as judged by IsSqlEmpty, and an idle executor.
        return Connection != null && !IsSqlEmpty && IsOperationIdle();
    }

    public override void ExecuteWithTimeout(int timeout)
    {
        this.ExecuteSql(false, timeout);
    }

    public bool CanExecuteSelection()
    {
        // A selection can run only from the code view. A selection made only of tabs, spaces, CR
        // or LF counts as empty.
        bool canExecute = CanExecute();

        if (canExecute)
        {
            if (ActiveWindowForm != null && ActiveWindowForm.ActiveView == ViewsManager["Code"] && codeTextEditor != null)
            {
                string selectedText = ((ITextEditor) codeTextEditor).SelectedText;
                canExecute = selectedText.Trim('\t', ' ', '\r', '\n').Length != 0;
            }
            else
                canExecute = false;
        }

        return canExecute;
    }

    public void ExecuteSql(bool executeSelection, int timeout)
    {
        try
        {
            // The executor gets its owner, document, SQL and location mode before ExecutePage
            // runs. Text output is used only when text mode is on and the run is not synchronous.
            // The run then uses Invoke while Execute is in progress, and Run otherwise.
            if (CanExecute())
            {
                ((IExecutionControl) GetExecutor()).SetOwner(GetMoniker());
                GetExecutor().SetDocument(Document);
                GetExecutor().SetSql(SqlText);
                GetExecutor().SetLocationMode(false);
                base.ExecutePage(timeout);
                sqlExecutionWrapper.SetTextOutputMode(textDataViewMode & !executingSynchronously);

                if (executingSynchronously)
                    ((IExecutionControl) GetExecutor()).Invoke();
                else
                    ((IExecutionControl) GetExecutor()).Run(executeSelection);
            }
        }
        catch (AlreadyRunningException ex)
        {
            // Only AlreadyRunningException is reported here; any other failure reaches the caller.
            ExceptionHandler.Handle(ex);
        }
    }

    /// <summary>
    /// A location variant of ExecuteSql: it turns location mode on, passes the target rectangle and
    /// text, and always calls ExecutePage with 0. Text output follows textDataViewMode alone, and
    /// the run is begun with Start.
    /// </summary>
    public void ExecuteAtLocation(string text, Rectangle location)
    {
        if (CanExecute())
        {
            ((IExecutionControl) GetExecutor()).SetOwner(GetMoniker());
            GetExecutor().SetDocument(Document);
            GetExecutor().SetSql(SqlText);
            GetExecutor().SetLocationMode(true);
            GetExecutor().SetLocation(location);
            GetExecutor().SetLocationText(text);
            sqlExecutionWrapper.SetTextOutputMode(textDataViewMode);
            base.ExecutePage(0);
            ((IExecutionControl) GetExecutor()).Start();
        }
    }

    public void Execute()
    {
        // Brackets StartExecution with the wait indicator and the executingSynchronously flag;
        // both are reset in finally, even if execution throws.
        if (CanExecute())
        {
            ServiceManager.Wait.Start();
            executingSynchronously = true;
            try
            {
                StartExecution();
            }
            finally
            {
                executingSynchronously = false;
                ServiceManager.Wait.Stop();
            }
        }
    }

    protected bool IsOperationIdle()
    {
        // No executor yet counts as idle, and the short circuit keeps GetExecutor from being
        // called in that case.
        return sqlExecutionWrapper == null || ((IExecutionControl) GetExecutor()).IsIdle();
    }

    protected override bool CanChangeConnection(IDataConnectionSupport connection, bool force)
    {
        // A switch to a different connection is refused with a MessageException while the executor
        // is busy, unless forced; the same connection goes straight to base.
        if (Connection != connection)
        {
            if (!force && !IsOperationIdle())
                throw new MessageException(SR.CannotChangeConnectionWhileOperation);
        }

        return base.CanChangeConnection(connection, force);
    }

    protected override void SetConnection(IDataConnectionSupport connection, bool force)
    {
        // Same busy rule as CanChangeConnection. A real switch moves the ObjectRemoved
        // subscription to the new connection and points the data view and the executor at it.
        if (Connection != connection)
        {
            if (!force && !IsOperationIdle())
                throw new MessageException(SR.CannotChangeConnectionWhileOperation);

            // The document unsubscribes from the current connection's object removal before the
            // switch, and subscribes to the new connection's object removal after it.
            if (Connection != null)
                Connection.DbObjectManager.ObjectRemoved -= OnDbObjectRemoved;

            base.SetConnection(connection, force);

            if (InnerViews["Data"] != null && InnerViews["Data"].Control != null)
            {
                IDataView dataView = (IDataView) InnerViews["Data"].Control;
                ((IConnectable) dataView).ConnectionSupport = connection;
                dataView.SqlExecutor = (IAsyncSqlOperation) sqlExecutionWrapper;
            }

            if (sqlExecutionWrapper != null)
                sqlExecutionWrapper.SetConnectionSupport(connection);

            if (connection != null)
                connection.DbObjectManager.ObjectRemoved += OnDbObjectRemoved;
        }

        // A null document encoding is taken from the connection's Encoding property.
        if (documentEncoding == null)
            documentEncoding = (Encoding) connection.GetProperty("Encoding");

        // Runs on every call, even when the connection is unchanged, and resets the executor to
        // the connection's default database as SwitchDatabase describes.
        SwitchDatabase(string.Empty);
    }

    protected override void InitializeView(IDocumentView view)
    {
        // Does nothing for a view whose control already exists, so a second call adds nothing.
        if (view.Control == null)
        {
            base.InitializeView(view);

            if (view.Name == "Code")
            {
                if ((object) view.Control == (object) codeTextEditor)
                {
                    ((IPropertyProvider) codeTextEditor).SetProperty("AllowNavigationBar", false);

                    string text = SqlText;

                    // DiscardFrom(null) empties the undo stack, so the initial load cannot be
                    // undone back to an empty editor.
                    if (!string.IsNullOrEmpty(text))
                    {
                        ((ITextEditor) codeTextEditor).Text = text;
                        ((IOleUndoManager) ((ITextEditor) codeTextEditor).UndoManager).DiscardFrom(null);
                    }
                }

                if (codeTextEditor != null)
                {
                    // The editor source receives the connection's server information only when
                    // both the editor and a connection exist.
                    if (Connection != null)
                        ((IDbSource) codeTextEditor.Source).ServerInformation = Connection.ServerInformation;
                }
            }
        }
    }

    protected override void OnContentChanged()
    {
        // The buffer gets the marker instead of the text; the Sql getter, IsSqlEmpty, UpdateState
        // and ExecutePrevious all check for it.
        if (codeTextEditor != null)
            parserWrapper.UpdateText("dummyText");
    }

    protected override bool HasEditableContent()
    {
        return !IsSqlEmpty;
    }

    private static PropertyDescriptor GetTypePropertyDescriptor(IDbDataParameter parameter)
    {
        // Picks the first enum-typed property whose type is declared in the same assembly as the
        // parameter's runtime type. Returns null when there is none.
        foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(parameter))
        {
            if (descriptor.PropertyType.IsEnum &&
                descriptor.PropertyType.Assembly == parameter.GetType().Assembly)
                return descriptor;
        }

        return null;
    }

    private void UpdateState(bool succeeded)
    {
        // A run is recorded in the history only when there is a window, a code or design view, a
        // non-silent executor, and no pending dummyText marker. The executor's parameters go with
        // it, or null when there is no executor.
        if (ActiveWindowForm != null && (HasCodeView() || HasDesignView()) &&
            (sqlExecutionWrapper == null || !sqlExecutionWrapper.IsSilentMode()) &&
            parserWrapper.LastOperation != "dummyText")
            parserWrapper.AddToHistory(succeeded, sqlExecutionWrapper == null ? null : GetExecutor().GetParameters());
    }

    /// <summary>
    /// Checks sql document property.
    /// </summary>
    private bool IsSqlEmpty
    {
        get
        {
            // Once the buffer holds real text, emptiness is judged from its inline text. Before
            // that, or while the marker is pending, it is judged from the editor, and a missing
            // editor counts as empty.
            return (this.parserWrapper != null && parserWrapper.LastOperation != null &&
                    parserWrapper.LastOperation != "dummyText") ?
                        string.IsNullOrEmpty(parserWrapper.GetCurrentDisplayAccessor().InlineText) :
                        (codeTextEditor == null || ((ITextEditor) codeTextEditor).IsEmpty);
        }
    }

    private void SwitchDatabase(string database)
    {
        // An empty value means "use the connection default". Example with connection default
        // "db1": a request for "db3" sets "db3", and a request for "db1" sets "". With the
        // executor already on "db1" or "", a request for "db1" also sets "".
        if (Connection != null &&
            (database != Connection.Database || database != GetExecutor().GetDatabase()))
            GetExecutor().SetDatabase(database != Connection.Database ? database : string.Empty);
    }

    private void UpdateSqlText()
    {
        // The helper may replace parserWrapper through ref, so every later read goes through the
        // field.
        SqlSyncResult syncResult = SqlSyncHelper.Synchronize(ref parserWrapper);

        if (syncResult == SqlSyncResult.Unchanged)
            return;

        if (ActiveWindowForm != null)
            ActiveWindowForm.ActiveView = InnerViews["Code"];

        // A cloned result replaces the editor text and the executor's parameters with those of the
        // buffer's current entry.
        if (syncResult == SqlSyncResult.Cloned)
        {
            SetEditorText(parserWrapper.GetCurrentDisplayAccessor().InlineText);

            if (parserWrapper.GetCurrentDisplayAccessor().FormattedParameters != null)
            {
                GetExecutor().GetParameters().Clear();
                int index = 0;
                // Each parameter is added as the result of its Clone, not as the buffer's own
                // object.
                while (index < parserWrapper.GetCurrentDisplayAccessor().FormattedParameters.Count)
                {
                    GetExecutor().GetParameters().Add(((ICloneable) parserWrapper.GetCurrentDisplayAccessor().FormattedParameters[index]).Clone());
                    index++;
                }
            }
        }
        else
            SetEditorText(string.Format(CultureInfo.CurrentCulture, "{0} \n{1}", GetEditorText(),
                                        parserWrapper.GetCurrentDisplayAccessor().InlineText));

        doUpdateMargin = true;

        ((IWindow) ActiveWindowForm).Activate();
        ActiveWindowForm.ActiveView = InnerViews["Code"];
    }

    public override void LoadFromFile(string fileName)
    {
        // The name is set before reading, and isLoading stays true during the read so ReplaceText2
        // takes the base path.
        FileName = fileName;
        DocumentName = Path.GetFileName(FileName);
        isLoading = true;

        try
        {
            int fileSize = FileUtils.GetFileSizeInMegabytes(FileName);

            // Files over 50 megabytes prompt for Open, Execute or Cancel, with results 0, 1 and 2
            // in button order.
            if (fileSize > 50)
            {
                int convertDialogResult = ServiceManager.Messages.ShowCustomMessage(
                    null, ProviderSR.FileOpenOrExecute, ServiceManager.Messages.DefaultCaption,
                    new string[] { GlossaryRes.OpenButton, GlossaryRes.ExecuteButton, GlossaryRes.CancelButton }, 0, 2, MessageBoxIcon.Question);

                if (convertDialogResult == 2)
                    throw new OperationAbortedException();

                // Execute hands the file to the script wizard, with the connection and current
                // database when they exist, and then aborts opening the document.
                if (convertDialogResult == 1)
                {
                    IWizardFactory factory = (IWizardFactory) ((IFactory) ServiceManager.GetService<IDatabaseProviderService>()
                        [this.ProviderType]).CreateObject("WizardFactory");

                    ExecuteScriptWizard wizard = (ExecuteScriptWizard) factory.CreateWizard("ExecuteScriptWizard");
                    if (Connection != null)
                    {
                        ((WizardBase) wizard).SetConnectionSupport(Connection);
                        wizard.SetConnectionName(Connection.DataConnection.Name);
                        wizard.SetDefaultDatabase(string.IsNullOrEmpty(sqlExecutionWrapper.GetDatabase()) ? Connection.Database : sqlExecutionWrapper.GetDatabase());
                    }
                    wizard.SetSourceFile(FileName);
                    ((WizardHost) wizard).Perform();
                    throw new OperationAbortedException();
                }
            }

            ServiceManager.Wait.Start();
            try
            {
                currentViewName = "Code";

                // A null encoding is detected from the file, and the detected value is kept for
                // later saves.
                if (documentEncoding == null)
                    documentEncoding = FileUtils.DetectEncoding(FileName);
                StreamReader streamReader = new StreamReader(FileName, documentEncoding);
                try
                {
                    string text = streamReader.ReadToEnd();

                    // When CheckQueryText rejects the text, opening is aborted.
                    if (!CheckQueryText(text))
                        throw new OperationAbortedException();

                    WriteSqlText(text);
                    text = null;
                }
                finally
                {
                    if (streamReader != null)
                        streamReader.Dispose();
                }

                InitializeView(InnerViews["Code"]);

                // The sidecar shares the script path with ".design" appended, for example
                // "a.sql.design".
                string designFilePath = FileName + ".design";

                if (File.Exists(designFilePath))
                {
                    try {
                        OpenDesign(designFilePath);
                    }
                    catch (Exception e) {
                        // Aborts raised while reading the design file still cancel the load; other
                        // errors there are reported, and the script stays open.
                        if (e is OperationAbortedException) throw;
                        ServiceManager.HandleException(this, e);
                    }
                }
            }
            finally
            {
                ServiceManager.Wait.Stop();
            }
        }
        catch (OutOfMemoryException ex)
        {
            // Running out of memory becomes a file-too-large message. Inside Visual Studio it is
            // reported and turned into an abort; elsewhere it is thrown.
            Exception error = new MessageException(
                string.Format(CultureInfo.InvariantCulture, ErrorsRes.FileSizeTooLarge, FileName), ex);

            if (ServiceManager.Shell.IdeType == IdeType.VisualStudio)
            {
                ServiceManager.HandleException(this, error);
                throw new OperationAbortedException();
            }

            throw error;
        }

        isDirty = false;
        // The document follows the file's read-only attribute; the modified flags are cleared and
        // listeners are notified after a successful load.
        SetReadOnly(File.Exists(FileName) &&
            ((File.GetAttributes(FileName) & FileAttributes.ReadOnly) != 0));

        SetModified(false);
        isLoading = false;
        ServiceManager.Documents.NotifyDocumentChanged(this, true);
    }

    public override void GetFileFilters(IList list, ref int flags)
    {
        // Replaces any filters with the single SQL filter and resets the flags to 0.
        list.Clear();
        flags = 0;
        list.Add(DbStringsRes.SqlFileFilter);
    }

    public override void SaveToFile(string lpszPathName, int nSaveFlags, bool remember)
    {
        // With a design view and an empty path nothing is written, and only the modified state is
        // cleared; in every case the buffer's changed region is reset at the end.
        if (!hasDesignView || !string.IsNullOrEmpty(lpszPathName))
        {
            StreamWriter streamWriter = null;
            int count = 0;
            Exception exception = null;
            try
            {
                do
                {
                    try
                    {
                        // Opens the target in append mode only to check that it can be written,
                        // creating it if absent. Up to three attempts are made, and the last
                        // IOException is rethrown.
                        streamWriter = new StreamWriter(lpszPathName, true);
                        exception = null;
                        break;
                    }
                    catch (IOException e)
                    {
                        count++;
                        exception = e;
                    }
                } while (count < 3);
                if (exception != null)
                    throw exception;
            }
            finally
            {
                if (streamWriter != null)
                    streamWriter.Dispose();
            }

            // The temporary file sits beside the target and is named from the target's name
            // without extension plus ".tmp"; it is marked hidden while being written.
            string tempFile = Path.GetDirectoryName(lpszPathName) + Path.DirectorySeparatorChar + FileUtils.AppendExtension(Path.GetFileNameWithoutExtension(lpszPathName), ".tmp");
            bool written = false;
            try
            {
                streamWriter = new StreamWriter(tempFile, false, GetEncoding());
                File.SetAttributes(tempFile, FileAttributes.Hidden);
                streamWriter.AutoFlush = true;
                // With no editor or an empty editor, SqlText is written with a trailing line
                // break. Otherwise the editor lines are written one by one, and the last line gets
                // no line break.
                if (codeTextEditor == null || string.IsNullOrEmpty(((ITextEditor) codeTextEditor).Text))
                    streamWriter.WriteLine(this.SqlText);
                else
                {
                    int lineCount = ((ITextEditor) codeTextEditor).LinesCount;
                    for (int line = 0; line < lineCount; line++)
                    {
                        if (line == lineCount - 1)
                        {
                            streamWriter.Write(((ITextEditor) codeTextEditor).GetLine(line));
                            continue;
                        }
                        streamWriter.WriteLine(((ITextEditor) codeTextEditor).GetLine(line));
                    }
                }
                written = true;
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Dispose();

                    // After a complete write, when the target exists, the temp file is copied over
                    // it and the original attributes are put back, so a read-only or hidden script
                    // keeps its attributes. A new target simply receives the temp file by a move.
                    if (written && File.Exists(lpszPathName))
                    {
                        FileAttributes fileAttributes = File.GetAttributes(lpszPathName);
                        File.Copy(tempFile, lpszPathName, true);
                        File.SetAttributes(lpszPathName, fileAttributes);
                        File.Delete(tempFile);
                    }
                    else if (written)
                        File.Move(tempFile, lpszPathName);
                }
            }

            // A design file is needed when there are parameters, when the layout changed, or when
            // any non-Code view has data to serialize.
            bool hasDesign = (GetExecutor().GetParameters() != null) && (GetExecutor().GetParameters().Count > 0)
                || layoutModified;

            if (!hasDesign)
                foreach (IDocumentView view in ViewsManager)
                    if (view.Name != "Code" && view.Control != null && view.Control.HasDataToSerialize)
                    {
                        hasDesign = true;
                        break;
                    }

            string fileDesignPath = lpszPathName + ".design";
            if (hasDesign)
                WriteDesign(fileDesignPath);
            else
                File.Delete(fileDesignPath);

            isDirty = false;

            // Saving to a new path renames the document, unless it has a design view.
            if (lpszPathName != FileName && !hasDesignView)
            {
                FileName = lpszPathName;
                DocumentName = Path.GetFileName(lpszPathName);

                if (!HasPendingChanges() && null != ActiveWindowForm)
                    ActiveWindowForm.OnDocumentStateChanged();
            }

            if (!hasDesignView)
                SetModified(false);
        }
        else
            SetModified(false);

        // Runs after every save path, including the design-view branch that writes nothing.
        parserWrapper.ResetChangedRegion();
    }

    private void OpenDesign(string path)
    {
        IDatabaseProvider provider = null;
        XmlTextReader xmlTextReader = null;
        XmlReader viewReader = null;
        Exception viewException = null;

        try
        {
            // The root element must be Document. Properties, Connection and Views are handled in
            // file order, and other elements are skipped.
            xmlTextReader = new XmlTextReader(new StreamReader(path));
            // No resolver is set, so external entities and DTDs in the design file are not
            // fetched.
            xmlTextReader.XmlResolver = null;
            // Do not show whitespace in design file.
            xmlTextReader.WhitespaceHandling = WhitespaceHandling.None;
            xmlTextReader.MoveToContent();

            if (xmlTextReader.Name != "Document")
                ThrowException(path, xmlTextReader, "Document", xmlTextReader.Name);

            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element)
                {
                    switch (xmlTextReader.Name)
                    {
                        case "Properties":
                            if (!xmlTextReader.IsEmptyElement &&
                                (viewReader = xmlTextReader.ReadSubtree()) != null)
                            {
                                while (viewReader.Read())
                                    if (viewReader.NodeType == XmlNodeType.Element &&
                                        viewReader.Name == "DatabaseProvider")
                                    {
                                        try
                                        {
                                            provider = ServiceManager.GetService<IDatabaseProviderService>()
                                                [viewReader.ReadString()];
                                        }
                                        catch (MessageException)
                                        {
                                            throw new MessageException(
                                                string.Format(CultureInfo.CurrentCulture,
                                                              DbErrorsRes.DocumentUnknownProvider,
                                                              path, ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.Name)));
                                        }
                                    }

                                viewReader.Close();
                                viewReader = null;
                            }
                            break;

                        case "Connection":
                            // Connection must come after the DatabaseProvider entry, because it
                            // needs the provider already read.
                            if (provider == null)
                                ThrowException(path, xmlTextReader, "DatabaseProvider", "Connection");
                            ReadConnection(xmlTextReader, path, provider);
                            break;

                        case "Views":
                            // A failure while reading views is held back until the whole file has
                            // been read and is then thrown.
                            viewException = ReadViewsSection(xmlTextReader,
                                                             new DocumentBase.XmlReadHandler(this.OnReadViewContent));
                            break;
                    }
                }
            }
            if (viewException != null)
                throw viewException;
        }
        catch (Exception ex)
        {
            // IO and invalid-operation errors become an invalid-file message with the reader's
            // line number. XML errors become an invalid-format message. Anything else, including
            // MessageException, is rethrown unchanged.
            if (ex is InvalidOperationException || ex is IOException)
                ThrowException(path, xmlTextReader, ex.Message);
            else
                if (ex is XmlException)
                    throw new MessageException(string.Format(CultureInfo.CurrentCulture,
                                                             SR.InvalidSqlFileFormat, path, ex.Message));
            throw;
        }
        finally
        {
            if (viewReader != null)
                viewReader.Close();

            if (xmlTextReader != null)
                xmlTextReader.Close();
        }
    }

    private void ReadConnection(XmlTextReader viewTextReader, string path, IDatabaseProvider provider)
    {
        XmlReader formatReader = null;
        string connectionName;

        // A Connection element without a Name attribute is ignored entirely.
        if (viewTextReader.HasAttributes &&
            viewTextReader.MoveToAttribute("Name"))
        {
            connectionName = viewTextReader.Value;
            viewTextReader.MoveToElement();

            if (!viewTextReader.IsEmptyElement &&
                (formatReader = viewTextReader.ReadSubtree()) != null)
            {
                while (formatReader.Read())
                {
                    if (formatReader.NodeType == XmlNodeType.Element &&
                        formatReader.Name == "ConnectionString")
                    {
                        string connectionString = formatReader.ReadString();
                        try
                        {
                            // Builds an immediate connection from the stored string and name, and
                            // keeps its connection support.
                            SetDataConnectionSupport(ConnectionFactory.GetConnection(provider.Guid,
                                                                                     GetMoniker(),
                                                                                     connectionString,
                                                                                     connectionName,
                                                                                     ConnectionKind.Immediate).
                                                         ConnectionSupport);
                        }
                        catch (MessageException e)
                        {
                            // A MessageException is rewrapped with the file name and line number.
                            // NotSupportedException and ArgumentException report the
                            // ConnectionString node and its value; anything else is rethrown.
                            ThrowException(path, viewTextReader, e.Message);
                        }
                        catch (Exception e)
                        {
                            if (e is NotSupportedException || e is ArgumentException)
                                ThrowException(path, viewTextReader, "ConnectionString", connectionString);
                            throw;
                        }
                    }

                    // Database is read after ConnectionString, in the same order WriteDesign
                    // writes them, and sets the executor's database.
                    if (formatReader.NodeType == XmlNodeType.Element &&
                        formatReader.Name == "Database")
                        GetExecutor().SetDatabase(formatReader.ReadString());
                }

                formatReader.Close();
                formatReader = null;
            }
        }
    }

    private void ReadParametersAndData(XmlReader viewTextReader)
    {
        // The current SQL is given to the executor before any lookups, so names are matched
        // against the executor's parameter collection for this text.
        GetExecutor().SetSql(SqlText);
        try
        {
            while (viewTextReader.Read())
                if (viewTextReader.NodeType == XmlNodeType.Element &&
                    viewTextReader.Name == "Parameter" &&
                    viewTextReader.MoveToAttribute("Name"))
                {
                    // Stored parameters whose name is not found in the collection are skipped.
                    int index = GetExecutor().GetParameters().IndexOf(viewTextReader.Value);

                    if (index > -1)
                    {
                        IDbDataParameter p = (IDbDataParameter) ((IList) GetExecutor().GetParameters())[index];

                        // Nothing is applied without a Direction attribute. DbType is optional,
                        // and the element text, when present, becomes the value as a string.
                        if (p != null && viewTextReader.MoveToAttribute("Direction"))
                        {
                            p.Direction =
                                (ParameterDirection)
                                (Enum.Parse(typeof (ParameterDirection), viewTextReader.Value));

                            if (viewTextReader.MoveToAttribute("DbType"))
                            {
                                PropertyDescriptor pd = GetTypePropertyDescriptor(p);
                                pd.SetValue(p, Enum.Parse(pd.PropertyType, viewTextReader.Value));
                            }

                            viewTextReader.MoveToElement();

                            if (!viewTextReader.IsEmptyElement)
                                p.Value = viewTextReader.ReadString();
                        }
                    }
                }
        }
        finally
        {
            // The subtree reader is closed even if parsing an enum throws.
            viewTextReader.Close();
        }
    }

    private void WriteDesign(string path)
    {
        XmlTextWriter writer = null;

        try
        {
            // Writes the layout that OpenDesign and ReadConnection read: Document, then Properties
            // with Type, DatabaseProvider, ProviderVersion and SchemaVersion 2.0, then an optional
            // Connection, then the Views section.
            writer = new XmlTextWriter(path, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;

            writer.WriteStartDocument();
            writer.WriteComment(" Devart (www.devart.example), SQL document design file ");
            writer.WriteComment(" Modifying this generated file will probably render it invalid ");
            writer.WriteStartElement("Document");
            writer.WriteStartElement("Properties");
            writer.WriteStartElement("Type");
            writer.WriteValue("SQL Document Design");
            writer.WriteEndElement();
            writer.WriteStartElement("DatabaseProvider");
            writer.WriteValue(this.ProviderType.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("ProviderVersion");
            writer.WriteValue(GetType().Assembly.GetName().Version.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("SchemaVersion");
            writer.WriteValue("2.0");
            writer.WriteEndElement();
            writer.WriteEndElement();

            // Without a connection, the Connection element is omitted, and reloading leaves the
            // connection unchanged.
            if (Connection != null)
            {
                writer.WriteStartElement("Connection");
                writer.WriteAttributeString("Name", Connection.DataConnection.Name);
                writer.WriteStartElement("ConnectionString");
                writer.WriteValue(Connection.DataConnection.DisplayConnectionString);
                writer.WriteEndElement();
                writer.WriteStartElement("Database");
                writer.WriteValue(GetExecutor().GetDatabase());
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            this.WriteViewsSection(writer, new DocumentBase.XmlWriteHandler(this.OnWriteViewContent));
        }
        finally
        {
            if (writer != null)
                writer.Close();
        }
    }

    /// <summary>
    /// Always throws; the message carries the file name, the reader's current line number and the
    /// error text.
    /// </summary>
    private static void ThrowException(string fileName, XmlTextReader viewTextReader, string error)
    {
        throw new MessageException(
            string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFileWithMessage, fileName,
                          viewTextReader.LineNumber, error));
    }

    /// <summary>
    /// Always throws; the message names the offending node and its value, along with the file and
    /// line number.
    /// </summary>
    private static void ThrowException(string fileName, XmlTextReader viewTextReader, string nodeName,
                                       string nodeValue)
    {
        throw new MessageException(
            string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFile, fileName,
                          viewTextReader.LineNumber, nodeName, nodeValue));
    }

    protected override void ReplaceText2(string text)
    {
        // During loading or data view actualization, the base replacement is used. Otherwise the
        // whole editor range, from the start to the line and column of the text's end offset, is
        // replaced through the editor.
        if (isLoading || actualizeDataView)
            base.ReplaceText2(text);
        else
            ((ITextEditor) codeTextEditor).ReplaceText(Point.Empty, ((ITextEditor) codeTextEditor).OffsetToLineColumn(((ITextEditor) codeTextEditor).TextLength), text);
    }

    public override void SetModified(bool modified)
    {
        base.SetModified(modified);

        // Clearing the modified state also clears parametersModified, so HasPendingChanges no
        // longer counts the parameters.
        if (!modified)
            parametersModified = false;
    }

    protected override void StopExecutor()
    {
        base.StopExecutor();
    }

    private void OnBeforeExecute(object sender, AsyncOperationEventArgs e)
    {
        // Events can arrive after disposal, so each handler checks IsDisposed first. A start of
        // execution is recorded as a success.
        if (IsDisposed)
            return;
        UpdateState(true);
    }

    private void OnExecutionCompleted(object sender, AsyncOperationEventArgs e)
    {
        if (IsDisposed)
            return;
        UpdateState(true);
    }

    private void OnExecutionFailed(object sender, AsyncExceptionEventArgs e)
    {
        if (IsDisposed)
            return;
        UpdateState(false);
    }

    private void OnDatabaseChanged(object sender, EventArgs e)
    {
        // Both database events only raise the refresh flag; the selector list is rebuilt on its
        // next query.
        actualizeDataBaseCombo = true;
    }

    private void OnDatabasesChanged(object sender, EventArgs e)
    {
        actualizeDataBaseCombo = true;
    }

    private void OnDbObjectRemoved(object sender, DbObjectEventArgs e)
    {
        IDbObject dbObject = e.DbObject;

        // When the executor's current database is dropped (ordinal, case-sensitive name match),
        // the executor falls back to the connection default.
        if (dbObject != null && dbObject.ObjectType == "Database" &&
            string.CompareOrdinal(dbObject.Name, GetExecutor().GetDatabase()) == 0)
            SwitchDatabase(string.Empty);
    }

    /// <summary>
    /// Attached in the constructor and detached in ReleaseResources; it leaves the options, moniker
    /// and cancel flag as they arrive.
    /// </summary>
    private void OnSaveDocument(IDocument document, ref SaveOptions options, ref string moniker,
                                       ref bool cancel)
    {
    }

    private void RegisterUserCommands()
    {
        // Each command in the Document group is paired with an execute handler and a query handler
        // that sets its state.
        RegisterCommandHandlers("StopExecution", "Document",
                                ExecuteStopExecution, QueryStopExecution);
        RegisterCommandHandlers("Parameters", "Document",
                                ExecuteParameters, UpdateExecuteEnabled);
        RegisterCommandHandlers("RedirectDataToOutput", "Document",
                                ExecuteRedirectDataToOutput, QueryRedirectDataToOutput);
        RegisterCommandHandlers("Previous", "Document",
                                ExecutePrevious, QueryPrevious);
        RegisterCommandHandlers("Next", "Document",
                                ExecuteNext, QueryNext);
        RegisterCommandHandlers("History", "Document",
                                ExecuteHistory, QueryHistory);
        RegisterCommandHandlers("DatabaseSelector", "Document",
                                ExecuteDatabaseSelector, QueryDatabaseSelector);
        RegisterCommandHandlers("Options", "Document",
                                ExecuteOptions, QueryOptions);
    }

    private void QueryOptions(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        string activeViewName = null;

        if (ActiveWindowForm != null && ActiveWindowForm.ActiveView != null)
            activeViewName = ActiveWindowForm.ActiveView.Name;

        // Options is shown and enabled only for the Code or Profiler view; for any other view it
        // is reported as unsupported.
        if (activeViewName == "Code" ||
            activeViewName == "Profiler")
        {
            sender.Visible = sender.Enabled = true;
        }
        else queryResult = CommandStatus.Unsupported;
    }

    private void ExecuteOptions(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        string activeViewName = null;

        if (ActiveWindowForm != null && ActiveWindowForm.ActiveView != null)
            activeViewName = ActiveWindowForm.ActiveView.Name;

        // The Profiler view opens the profiler options page; any other view opens the text editor
        // page.
        if (activeViewName == "Profiler")
            ServiceManager.Options.EditOptions("Profiler\\General");
        else
            ServiceManager.Options.EditOptions("TextEditor\\General");
    }

    private void ExecuteStopExecution(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        StopExecutor();
    }

    private void QueryStopExecution(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        // Enabled only while the executor is running and not already stopping. When the debugger
        // service is loaded, it is also disabled while this document is being debugged.
        bool enabled = !((IExecutionControl) GetExecutor()).IsIdle() && !((IExecutionControl) GetExecutor()).IsStopping() &&
                    (!ServiceManager.IsServiceLoaded(typeof(IDebuggerService)) ||
                    !ServiceManager.Debugger.IsDocumentDebugging(Document));

        sender.Enabled = enabled;
    }

    private void ExecuteHistory(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        UpdateSqlText();
    }

    private void QueryHistory(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        // Also disabled after the buffer's history was cleared, which LastOperationHistoryClear
        // reports.
        sender.Enabled = CanExecute() && (HasCodeView() || HasDesignView())
            && !parserWrapper.LastOperationHistoryClear;
    }

    private void ExecuteDatabaseSelector(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        if (!IsDatabaseSelectorEnabled())
            return;

        IListCommand listSender = (IListCommand) sender;

        if (listSender.SelectedIndex < 0)
            return;

        // The refresh item is matched case-sensitively in the UI culture. It reopens the
        // connection and forces a new database list, while any other item switches the database.
        if (string.Compare(listSender.Items[listSender.SelectedIndex], DbStringsRes.RefreshDatabasesItem, false,
                               CultureInfo.CurrentUICulture) == 0)
        {
            Connection.Open();
            actualizeDataBaseCombo = true;
        }
        else
        {
            string currentCommand = listSender.Items[listSender.SelectedIndex];
            SwitchDatabase(currentCommand);
        }
    }

    private void QueryDatabaseSelector(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        // Enabled only with a connection and an idle or missing executor. A disabled selector
        // shows just the connection's database, selected, highlighted and greyed out.
        if ((sqlExecutionWrapper == null || ((IExecutionControl) sqlExecutionWrapper).IsIdle()) && Connection != null)
        {
            sender.Enabled = true;

            IListCommand listSender = (IListCommand) sender;

            if (!IsDatabaseSelectorEnabled())
            {
                listSender.Items.Clear();
                listSender.Items.Add(Connection.Database);
                listSender.SelectedIndex = 0;
                listSender.HighlightItem = Connection.Database;
                listSender.Enabled = false;
                return;
            }

            // Example: connection default "db1", server list [db1, db2], executor on "db2". The
            // items become [refresh, db1, db2]; db2 is selected and switched to, and db1 is
            // highlighted. With the executor on "", no item matches, so db1 at index 1 is
            // selected, and SwitchDatabase("db1") keeps "".
            string[] databases = Connection.GetDatabaseNames(actualizeDataBaseCombo);
            listSender.Items.Clear();
            listSender.SelectedIndex = -1;

            if (databases.Length > 0)
                listSender.SelectedIndex = 0;

            // An empty server list falls back to the connection's own database, if it has one.
            if (databases.Length == 0 && !string.IsNullOrEmpty(Connection.Database))
                databases = new string[1] { Connection.Database };

            bool dataBasePresent = false;
            int currConnIndex = -1;
            string currConnDataBase = Connection.Database;
            listSender.Items.Add(DbStringsRes.RefreshDatabasesItem);
            foreach (string database in databases)
            {
                listSender.Items.Add(database);

                if (string.Compare(database, GetExecutor().GetDatabase(), true, CultureInfo.InvariantCulture) == 0)
                {
                    listSender.SelectedIndex = listSender.Items.Count - 1;
                    SwitchDatabase(database);
                    dataBasePresent = true;
                }

                if (string.Compare(database, currConnDataBase, true, CultureInfo.InvariantCulture) == 0)
                    currConnIndex = listSender.Items.Count - 1;
            }

            if (!dataBasePresent)
            {
                // A database that is not in the list is kept as an extra selected item only while
                // the connection is closed.
                if (!string.IsNullOrEmpty(GetExecutor().GetDatabase()) && !Connection.IsOpen)
                {
                    listSender.Items.Add(GetExecutor().GetDatabase());
                    listSender.SelectedIndex = listSender.Items.Count - 1;
                }
                else
                    if (currConnIndex > -1)
                    {
                        SwitchDatabase(currConnDataBase);
                        listSender.SelectedIndex = currConnIndex;
                    }
                    else
                        if (databases.Length > 0 && listSender.SelectedIndex > -1)
                            SwitchDatabase(databases[0]);
            }

            if (!string.IsNullOrEmpty(Connection.Database))
                listSender.HighlightItem = Connection.Database;

            actualizeDataBaseCombo = false;
        }
        else
            sender.Enabled = false;
    }

    private void ExecuteParameters(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        IDbConnection connection = null;

        try {
            // The raw connection is locked for the duration of parameter discovery. It is unlocked
            // in finally, but only if both it and the document connection are still there.
            connection = Connection.LockIDbConnection();

            GetExecutor().SetSql(SqlText);
            bool parametersParsed = GetExecutor().ObtainParameters(GetExecutor().GetParameters(),
                                                                   connection,
                                                                   ref parametersModified);

            if (parametersParsed)
            {
                // The document is marked modified only when parsing succeeded and the parameters
                // actually changed.
                if (parametersModified)
                    SetModified(true);
            }
        }
        finally
        {
            if (Connection != null && connection != null)
                Connection.UnlockIDbConnection(connection);
        }
    }

    private void ExecuteRedirectDataToOutput(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        // Toggles text output only once an executor exists; ExecuteSql and ExecuteAtLocation read
        // the mode at the next run.
        if (sqlExecutionWrapper != null)
            textDataViewMode = !textDataViewMode;
    }

    private void QueryRedirectDataToOutput(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        // Always enabled, and the check mark mirrors the current text output mode.
        sender.Enabled = true;
        sender.Checked = textDataViewMode;
    }

    private void ExecutePrevious(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        // A pending editor change is pushed into the buffer before stepping back, so the current
        // text takes part in history navigation.
        if (parserWrapper.LastOperation == "dummyText")
            parserWrapper.UpdateText(((ITextEditor) codeTextEditor).Text);
        if (parserWrapper.CanGoPrevious)
        {
            // Shows the previous history entry and replaces the executor's parameters with clones
            // of that entry's parameters when it has any. It then activates the window and its
            // code view.
            SetEditorText(parserWrapper.Previous().InlineText);

            if (parserWrapper.GetCurrentDisplayAccessor().FormattedParameters != null)
            {
                GetExecutor().GetParameters().Clear();
                int index = 0;
                while (
                    index < parserWrapper.GetCurrentDisplayAccessor().FormattedParameters.Count)
                {
                    GetExecutor().GetParameters().Add(((ICloneable)parserWrapper.GetCurrentDisplayAccessor().FormattedParameters[index]).Clone());
                    index++;
                }
            }

            doUpdateMargin = true;

            ((IWindow) ActiveWindowForm).Activate();
            ActiveWindowForm.ActiveView = InnerViews["Code"];
        }
    }

    private void QueryPrevious(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        // Requires an editor, an executable document, a code or design view, and an earlier
        // history entry.
        sender.Enabled = codeTextEditor != null && CanExecute() &&
                   (HasCodeView() || HasDesignView()) && parserWrapper.CanGoPrevious;
    }

    private void ExecuteNext(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        // Mirrors ExecutePrevious, stepping forward through the history.
        if (parserWrapper.CanGoNext)
        {
            SetEditorText(parserWrapper.Next().InlineText);

            if (parserWrapper.GetCurrentDisplayAccessor().FormattedParameters != null)
            {
                GetExecutor().GetParameters().Clear();
                int index = 0;
                while (
                    index < parserWrapper.GetCurrentDisplayAccessor().FormattedParameters.Count)
                {
                    GetExecutor().GetParameters().Add(((ICloneable)
                                        parserWrapper.GetCurrentDisplayAccessor().FormattedParameters[
                                            index]).Clone());
                    index++;
                }
            }

            doUpdateMargin = true;

            ((IWindow) ActiveWindowForm).Activate();
            ActiveWindowForm.ActiveView = InnerViews["Code"];
        }
    }

    private void QueryNext(ICommand sender, ref CommandStatus queryResult, object arg)
    {
        sender.Enabled = codeTextEditor != null && CanExecute() &&
                   (HasCodeView() || HasDesignView()) && parserWrapper.CanGoNext;
    }

    #region IConnectable

    bool IConnectable.AllowChangeConnection
    {
        get { return IsConnectionChangeAllowed(); }
    }

    #endregion

    public override bool CanSaveDocument()
    {
        // Saving is refused while the executor is running.
        return base.CanSaveDocument() &&
            (sqlExecutionWrapper == null || ((IExecutionControl) sqlExecutionWrapper).IsIdle());
    }

    public override bool SupportsSaveAs()
    {
        return true;
    }

    #region ISupportEncoding Members

    Encoding ISupportEncoding.Encoding
    {
        // The getter falls back to Encoding.Default while no encoding is set; the setter accepts
        // null.
        get { return documentEncoding == null ? System.Text.Encoding.Default : documentEncoding; }
        set { documentEncoding = value; }
    }

    #endregion

    #region ISupportSplittedLayout Members

    IDocumentView ISupportSplittedLayout.MainView
    {
        get { return mainView; }
        set
        {
            // Each layout setter raises layoutModified only on a real change, which makes
            // SaveToFile write the design file. Changing the main view also notifies the window.
            if (mainView != value)
            {
                mainView = value;
                layoutModified = true;

                if (ActiveWindowForm != null)
                    ActiveWindowForm.OnDocumentStateChanged();
            }
        }
    }

    bool ISupportSplittedLayout.IsLayoutActive
    {
        get { return splittedDocumentViewLayout; }
        set
        {
            if (splittedDocumentViewLayout != value)
            {
                splittedDocumentViewLayout = value;
                layoutModified = true;
            }
        }
    }

    bool ISupportSplittedLayout.IsMainViewProminent
    {
        get { return mainViewProminent; }
        set
        {
            if (this.mainViewProminent != value)
            {
                mainViewProminent = value;
                layoutModified = true;
            }
        }
    }

    int ISupportSplittedLayout.MainViewSpace
    {
        get { return this.mainViewSpace; }
        set
        {
            if (mainViewSpace != value)
            {
                mainViewSpace = value;
                layoutModified = true;
            }
        }
    }

    IList<IDocumentView> ISupportSplittedLayout.VisibleViews
    {
        get { return this.visibleViews; }
    }
    #endregion

    private bool OnReadViewContent(IDocumentView view, XmlReader viewTextReader)
    {
        // For the Code view, the stored parameters are read, and true is returned; true is
        // returned only for this view.
        if (view.Name == "Code")
        {
            this.ReadParametersAndData(viewTextReader);
            return true;
        }

        if (view.Control == null)
        {
            // Other views get their controls created, with their visibility restored afterwards in
            // case InitializeView changed it.
            bool visible = view.Visible;
            InitializeView(view);
            view.Visible = visible;
        }

        return false;
    }

    private bool OnWriteViewContent(IDocumentView view, XmlTextWriter viewTextWriter)
    {
        if (view.Name == "Code")
        {
            // Writes a Parameters element holding one Parameter per executor parameter. Each
            // carries Name, Direction and DbType attributes and the value as text, the same form
            // ReadParametersAndData reads.
            if (GetExecutor().GetParameters() != null && GetExecutor().GetParameters().Count > 0)
            {
                viewTextWriter.WriteStartElement("Parameters");
                foreach (IDbDataParameter param in GetExecutor().GetParameters())
                {
                    viewTextWriter.WriteStartElement("Parameter");
                    viewTextWriter.WriteAttributeString("Name", param.ParameterName);
                    viewTextWriter.WriteAttributeString("Direction", param.Direction.ToString());
                    viewTextWriter.WriteAttributeString("DbType",
                                                        GetTypePropertyDescriptor(param).GetValue(param).
                                                            ToString());

                    if (param.Value != null)
                        viewTextWriter.WriteValue(param.Value.ToString());

                    viewTextWriter.WriteEndElement();
                }
                viewTextWriter.WriteEndElement();
            }
            return true;
        }

        return false;
    }
}
