/*
 * An abstract document base that pairs an SQL code editor with a database connection, runs SQL
 * through a lazily created executor, and shows the returned tables either in its own data view or
 * in a separate data window. The constructor registers command handlers and builds the editor with
 * its language source. Connection changes go through the ConnectionSupport setter into
 * AssignConnectionSupport, which moves the state-change subscription, refreshes the source's
 * server information and database, and reparses. Errors reported for the document go to the shared
 * error list and become text markers. Static execution handlers act on whichever editor is active
 * and may create a new connected document to run the SQL. Dispose removes the subscriptions made
 * here and drops the connection last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Projects;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Devart.Shell.Common.Utils;
using Devart.Shell.Debugger;
using Devart.Shell.LanguageService;
using Wintellect.PowerCollections;
using TextSpan = Devart.Shell.TextSpan;

namespace Devart.SytaTor
{
    /// <summary>
    /// Subclasses must supply StartExecution(int) and CanShowData. CanExecute, Debuggable and
    /// AllowChangeConnection return false here, so execution, debugging and connection switching
    /// stay disabled unless a subclass overrides them.
    /// </summary>
    public abstract class ConnectedDocument : Document, IConnectable, IDebugDocument, Devart.Shell.IDocument, IErrorProvider,
        ICommandTarget, IFilterCommands, IZalbeLiaEnvironmentDescriptorEx, IZalbeLiaEnvironmentDescriptor, IExecutableDocument,
        IErrorMarkerProvider, ICodeSnippetTarget, Devart.Shell.IPropertyProvider, Devart.Shell.IAboutInfo, IOutlinedDocument
    {
        #region Fields
        /// <summary>
        /// Extension of the hidden temporary file that SaveText writes before it replaces the
        /// target file.
        /// </summary>
        protected const string TempFileExtension = ".tmp";
        /// <summary>
        /// Connection-string keys that GenerateTooltipOverride reads to build the "server.database"
        /// part of the tooltip.
        /// </summary>
        protected const string ServerParameterName = "server";
        protected const string DatabaseParameterName = "database";
        protected const string IntegratedSecurityParameterName = "Integrated Security";

        /// <summary>
        /// Current connection. Only AssignConnectionSupport sets it, and that method also moves the
        /// StateChange subscription, so writing the field anywhere else would leave the handler
        /// attached to the old connection.
        /// </summary>
        private IDataConnectionSupport dataConnectionSupport;
        protected IIocContainer container;
        protected ICodeEditor codeEditor;
        /// <summary>
        /// Set by CodeEditor_TextChanged when text changes outside a load. Cleared by the Text
        /// setter after text is loaded programmatically.
        /// </summary>
        protected bool textModifiedByUser;
        /// <summary>
        /// True when the document is an item of an IDbProject. The first Text assignment uses it
        /// once to replay the global error list as markers, then clears it.
        /// </summary>
        protected bool createErrorMarkers;
        protected ISqlExecutor sqlExecutor;
        /// <summary>
        /// True only while ShowData is running InternalShowData. The finally block in ShowData
        /// resets it even if that call throws.
        /// </summary>
        protected bool showingDataAfterExecute;
        /// <summary>
        /// Set by OpenView when the control it has just created is the code editor.
        /// </summary>
        protected bool firstTextViewOpen;
        /// <summary>
        /// When true, RedirectToDataWindow is false, so results stay in this document's data view.
        /// </summary>
        protected bool textMode;
        /// <summary>
        /// Created at most once by TryAddAdapterMultiHelper. A non-null value gates the
        /// server-scope updates in OnConnectionChanged, OnConnectionSupportStateChange and
        /// OptionPages_OptionsChanged.
        /// </summary>
        protected IZalbeLiaWindowMultiHostHelper adapterMultiHelper;
        /// <summary>
        /// Nesting depth of BeginLoading/EndLoading. A value above zero means text changes are
        /// programmatic.
        /// </summary>
        private int loadingCount;
        /// <summary>
        /// Language service id from the database provider's object factory. It is also the last
        /// entry of the legal scopes.
        /// </summary>
        private Guid factoryId;
        /// <summary>
        /// Id of the IoC container. Both Provider and FactoryId return it.
        /// </summary>
        private Guid provider;
        private DocumentCategoryObserver categoryObserver;
        /// <summary>
        /// Tooltip cache. First holds the connection string with the current database appended, and
        /// Second holds the text generated for that key.
        /// </summary>
        private Pair<string, string> tooltipCache;
        /// <summary>
        /// Mirrors the "UnderlineSyntaxErrors" language option. It stays false unless the
        /// "ZalbeLiaTextEditorAdvanced" feature is available, and it decides whether AddError draws
        /// markers.
        /// </summary>
        private bool parseOnSemanticForSyntaxErrorsChanged;
        /// <summary>
        /// Rebuilt in place by UpdateLegalScopes. LegalScopes returns this same instance, so
        /// callers holding it see later rebuilds.
        /// </summary>
        private List<string> legalScopes = new List<string>();
        /// <summary>
        /// Holds the registered invoke/update handler pairs and filters. Every ICommandTarget
        /// member of this class delegates to it.
        /// </summary>
        private CommandTargetHelper commandTargetHelper = new CommandTargetHelper();
        /// <summary>
        /// Cleared only when OnActivate finds license information to validate.
        /// </summary>
        private bool firstActivate = true;
        #endregion

        #region .ctor
        /// <summary>
        /// The container is stored before AddCodeEditorView runs, because creating the editor
        /// resolves the language service and the multi-host helper from the container. For that
        /// reason the editor is built as the last step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ConnectedDocument(IIocContainer container, IHierarchy hierarchy, INode item, string initialView) :
            base(hierarchy, item, initialView)
        {
            // The underlining option is read only when the advanced editor feature exists;
            // otherwise the field keeps its default false.
            if (ServiceManager.Features.IsAvailable("ZalbeLiaTextEditorAdvanced"))
                this.parseOnSemanticForSyntaxErrorsChanged = (bool)ServiceManager.Options.GetValue("Language", "UnderlineSyntaxErrors");

            this.container = container;
            this.provider = container.Id;
            this.factoryId = container.Resolve<IDatabaseProviderObjectFactory>().LanguageServiceId;

            this.categoryObserver = new DocumentCategoryObserver(this);

            // ExecuteSelection and ExecuteCurrent use static handlers that act on the active
            // editor, which may belong to a different document.
            this.RegisterCommandHandlers("ExecuteSelection", "Document", ExecuteSelection_Invoke, ExecuteSelection_Update);
            this.RegisterCommandHandlers("Refresh", "ZalbeLia", this.Refresh_Invoke, this.Refresh_Update);
            this.RegisterCommandHandlers("ClearSuggestions", "ZalbeLia", this.ClearSuggestions_Invoke, null);
            this.RegisterCommandHandlers("CodeCompletionInDocument", "ZalbeLia", this.CodeCompletionInDocument_Invoke, this.CodeCompletionInDocument_Update);
            this.RegisterCommandHandlers("ExecuteCurrent", "Document", ExecuteCurrent_Invoke, this.ExecuteCurrentUpdate);
            this.RegisterCommandHandlers("ExecuteToCursor", "Document", this.ExecuteToCursor_Invoke, this.ExecuteCurrentUpdate);
            this.RegisterCommandHandlers("Execute", "Document", this.Execute_Invoke, this.Execute_Update);

            // Design and InsertSql share one invoke handler, which chooses the action by command
            // name.
            if (ServiceManager.Features.IsAvailable("QueryBuilder"))
            {
                this.RegisterCommandHandlers("Design", "Document", this.DesignAndInsert_Invoke, this.Design_Update);
                this.RegisterCommandHandlers("InsertSql", "Document", this.DesignAndInsert_Invoke, this.InsertSql_Update);
            }

            // Run, StepInto and StepOver all go to LaunchDebug_Invoke, which derives the step kind
            // from the command name.
            if (ServiceManager.Features.IsAvailable("Debugger"))
            {
                this.RegisterCommandHandlers("Run", "Debugger", this.LaunchDebug_Invoke, this.LaunchDebug_Update);
                this.RegisterCommandHandlers("StepInto", "Debugger", this.LaunchDebug_Invoke, this.LaunchDebug_Update);
                this.RegisterCommandHandlers("StepOver", "Debugger", this.LaunchDebug_Invoke, this.LaunchDebug_Update);
                this.RegisterCommandHandlers("RunToCursor", "Debugger", this.RunToCursor_Invoke, RunToCursor_Update);
                this.RegisterCommandHandlers("ToggleBreakpoint", "Debugger", this.ToggleBreakpoint_Invoke, this.ToggleBreakpoint_Update);
                this.RegisterCommandHandlers("InsertBreakpoint", "Debugger", this.InsertBreakpoint_Invoke, this.InsertBreakpoint_Update);
            }

            // Both connection command names use the same pair of handlers.
            this.RegisterCommandHandlers("NewConnection", "SytaTor", this.NewConnection_Invoke, this.NewConnection_Update);
            this.RegisterCommandHandlers("NewConnectionNew", "SytaTor", this.NewConnection_Invoke, this.NewConnection_Update);

            // Removed again in Dispose, so the options service keeps no reference to a disposed
            // document.
            ServiceManager.Options.OptionsChanged += this.OptionPages_OptionsChanged;

            this.AddCodeEditorView();
        }
        #endregion

        #region Overrides
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup undoes the subscriptions made in the constructor, AddCodeEditorView,
            // CreateViewControl and OnSqlExecutorCreated. Without disposing, only base.Dispose
            // runs.
            if (disposing)
            {
                this.commandTargetHelper.Dispose();
                ServiceManager.Options.OptionsChanged -= this.OptionPages_OptionsChanged;
                if (this.dataConnectionSupport != null)
                    this.dataConnectionSupport.StateChange -= this.OnConnectionSupport_StateChange;
                this.categoryObserver.Dispose();

                if (this.codeEditor != null)
                {
                    ((Control)this.codeEditor).Enter -= this.CodeEditor_Enter;
                    // Parsed is subscribed only for project items; removing a handler that was
                    // never added has no effect.
                    if (ServiceManager.Modules.IsModuleRegistered(CommonModules.ProjectsGuid) && this.codeEditor.EditorSource != null)
                        this.codeEditor.EditorSource.Parsed -= this.Source_Parsed;

                    if (this.adapterMultiHelper != null)
                    {
                        ((IDisposable)this.adapterMultiHelper).Dispose();
                        this.adapterMultiHelper = null;
                    }
                    this.codeEditor = null;
                }

                // The Enter handler was attached in CreateViewControl when the data view control
                // was built.
                var dataView = this.Views["Data"];
                if (dataView != null && dataView.Control != null)
                    ((Control)dataView.Control).Enter -= this.DataViewControl_Enter;

                // Executor events are detached before the executor is disposed and the field is
                // nulled. Any later SqlExecutor read would therefore create a new executor.
                if (this.sqlExecutor != null)
                {
                    this.sqlExecutor.ShowData -= this.ShowData;
                    this.sqlExecutor.BeforeShowData -= this.BeforeShowData;
                    this.sqlExecutor.Done -= this.ExecuteDone;
                    this.sqlExecutor.StatementExecuting -= this.OnStatementExecuting;
                    this.sqlExecutor.StatementExecutingSync -= this.OnStatementExecutingSync;

                    ((IDisposable)this.sqlExecutor).Dispose();
                    this.sqlExecutor = null;
                }
            }

            // Dropping the connection (on Dispose, not from the finalizer) happens after base.Dispose and goes through the
            // ConnectionSupport setter. Overrides of CheckIfCanChangeConnection and
            // AssignConnectionSupport therefore still run, and codeEditor is already null by then.
            base.Dispose(disposing);

            if (disposing && this.dataConnectionSupport != null)
                this.ConnectionSupport = null;
        }
        #endregion

        #region Protected internal features
        /// <summary>
        /// True until the first ShowData call finishes, including the null call from
        /// BeforeShowData. GetPaginalOptions picks a page length only while it is true.
        /// </summary>
        protected bool neverHasData = true;

        /// <summary>
        /// The parameterless StartExecution overload calls this with offset 0.
        /// </summary>
        public abstract void StartExecution(int pageOffset);

        protected abstract bool CanShowData();
        #endregion

        #region IDocument
        public string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reads straight from the editor, which Dispose sets to null.
                return this.codeEditor.Text;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Loading mode makes TextChanged, raised by UpdateTextEditor, not count as a user
                // edit. EndLoading in finally keeps the counter balanced if the update throws.
                this.BeginLoading();
                try
                {
                    this.UpdateTextEditor(value);

                    // The one-time replay runs after the text is in place, so line and column
                    // checks in CreateErrorMarker are made against the loaded text.
                    // CreateErrorMarker skips errors whose moniker is not this document's.
                    if (this.createErrorMarkers)
                    {
                        // The list is walked by index under its SyncRoot so other threads cannot
                        // change it during the loop.
                        lock (ServiceManager.ErrorList.SyncRoot)
                        {
                            for (int i = 0; i < ServiceManager.ErrorList.Count; i++)
                            {
                                IError error = ServiceManager.ErrorList[i];
                                this.CreateErrorMarker(error);
                            }
                        }
                        this.createErrorMarkers = false;
                    }

                    // A freshly loaded text counts as unmodified by the user.
                    this.textModifiedByUser = false;
                }
                finally
                {
                    this.EndLoading();
                }
            }
        }

        public override Guid CategoryId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Falls back to the base category when there is no connection.
                return dataConnectionSupport?.DataConnection.CategoryId ?? base.CategoryId;
            }
        }

        public override object UndoManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The editor's undo stack is used only while the "Code" view is active; any other
                // view, or no window, uses the base manager.
                if (this.Window != null && this.Window.ActiveView != null && this.Window.ActiveView.Name == "Code")
                    return this.codeEditor.UndoManager;
                return base.UndoManager;
            }
        }

        public override IHierarchy Hierarchy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The adapter helper, legal scopes and editor server information all depend on the
                // hierarchy, so each is refreshed after it changes.
                base.Hierarchy = value;

                this.TryAddAdapterMultiHelper();
                this.UpdateLegalScopes();
                this.SetEditorServerInformation(this.codeEditor);
            }
        }
        #endregion

        #region IExecutableDocument
        public IAsyncSqlOperation AsyncSqlOperation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Goes through the SqlExecutor property, so reading this creates the executor on
                // first use.
                return this.SqlExecutor;
            }
        }

        public virtual string DatabaseName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // With no connection this returns an empty string. Otherwise the executor's
                // database wins when it is set: a connection on "master" with the executor
                // switched to "sales" yields "sales".
                if (this.ConnectionSupport == null)
                    return string.Empty;

                return this.sqlExecutor == null || string.IsNullOrEmpty(this.sqlExecutor.Database)
                    ? this.ConnectionSupport.Database
                    : this.sqlExecutor.Database;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { throw new InvalidOperationException(); }
        }
        #endregion

        #region Internal computed properties
        /// <summary>
        /// When false, InternalShowData fills the data view without opening it.
        /// </summary>
        protected virtual bool CanAutoOpenData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
        }

        protected bool IsLoading
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.loadingCount > 0; }
        }

        protected Guid LanguageServiceId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.factoryId; }
        }

        /// <summary>
        /// Adds "Connected" after the base contexts.
        /// </summary>
        public override IEnumerable<string> DocumentContexts
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.DocumentContexts.Concat(new[] { "Connected" }); }
        }

        #region Events
        /// <summary>
        /// Both events re-raise the executor's events of the same names, passing the executor's
        /// sender through.
        /// </summary>
        public event EventHandler<StatementExecutingEventArgs> StatementExecuting;

        public event EventHandler<StatementExecutingEventArgs> StatementExecutingSync;
        #endregion
        #endregion

        #region Overrides
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnActivate()
        {
            // On the first activation with license information, the license is validated and the
            // method returns without calling base.OnActivate. Activations with no license
            // information call the base every time and leave firstActivate set.
            if (firstActivate && this.container != null)
            {
                IProductInfo productInfo = this.container.Resolve<IProductInfo>();
                if (productInfo != null)
                {
                    ILicenseInfo licenseInfo = productInfo as ILicenseInfo;
                    if (licenseInfo != null)
                    {
                        firstActivate = false;
                        licenseInfo.ValidateLicense(true);
                        return;
                    }
                }
            }
            base.OnActivate();
        }
        #endregion

        #region Legal scopes implementation

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void UpdateLegalScopes()
        {
            // Clearing first keeps repeated calls from piling up duplicates. The resulting order
            // is active scope, connection scope moniker, then language service id.
            this.legalScopes.Clear();

            if (!string.IsNullOrEmpty(this.ActiveScope))
                this.legalScopes.Add(this.ActiveScope);

            // The connection scope is added only when a connection exists and its provider
            // supports a scope moniker.
            if (this.dataConnectionSupport != null && ZalbeLiaUtils.CanGetConnectionScopeMoniker(this.dataConnectionSupport.Provider))
                this.legalScopes.Add(ZalbeLiaUtils.GetConnectionScopeMoniker(this.dataConnectionSupport));

            this.legalScopes.Add(this.factoryId.ToString());
        }
        #endregion

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void BeginLoading()
        {
            // Each BeginLoading must be matched by an EndLoading; IsLoading is true while the
            // count is above zero.
            this.loadingCount++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void EndLoading()
        {
            this.loadingCount--;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TryAddAdapterMultiHelper()
        {
            // Without an editor no helper can be built, because the helper is resolved with the
            // editor as an argument.
            if (this.codeEditor == null)
            {
                return;
            }
            // A helper is resolved only once, and only when the container has one registered.
            if (this.adapterMultiHelper == null && ((IIocContainerBuilder)this.container).IsRegistered<IZalbeLiaWindowMultiHostHelper>())
            {
                // Adapter helpers are then created for the project's scope provider, and the
                // scopes are rebuilt now that a helper exists.
                this.adapterMultiHelper = this.container.Resolve<IZalbeLiaWindowMultiHostHelper>(this.codeEditor, this);
                this.CreateAdapterMultiHelpers();
                this.UpdateLegalScopes();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateAdapterMultiHelpers()
        {
            if (this.adapterMultiHelper != null)
            {
                // Documents outside an IDbProject get adapter helpers with a null scope provider.
                IDbProject project = this.Hierarchy as IDbProject;
                if (project != null)
                    this.adapterMultiHelper.CreateAdapterHelpers((IScriptScopeProvider)project.ScopeProvider);
                else
                    this.adapterMultiHelper.CreateAdapterHelpers((IScriptScopeProvider)null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SetEditorServerInformation(ICodeEditor editor)
        {
            if (editor != null)
            {
                IDbProject project = this.Hierarchy as IDbProject;
                // A project file item takes its server information from the project's active
                // configuration. Otherwise the connection's server information is used. With
                // neither, the source is left unchanged.
                if (project != null && this.Item is FileItem)
                    ((IDbSource)editor.EditorSource).ServerInformation = (IServerInformation)((IProject)project).Configurations.ActiveConfiguration;
                else if (this.ConnectionSupport != null)
                    ((IDbSource)editor.EditorSource).ServerInformation = this.ConnectionSupport.ServerInformation;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClose()
        {
            // Base close logic runs first. After it, a running execution is stopped unless a debug
            // session has hold of this document.
            base.OnClose();

            if (this.sqlExecutor != null)
            {
                if (!this.sqlExecutor.IsDone && !IsDocumentDebugging(this.Moniker))
                {
                    // After cancelling, navigation and the moniker are cleared so that errors the
                    // executor still reports don't lead back to the closed document.
                    this.CancelExecution();

                    this.sqlExecutor.NavigateToError = false;
                    this.sqlExecutor.Moniker = string.Empty;
                }

                // The executor no longer reports errors to this document even when it keeps
                // running under the debugger.
                this.sqlExecutor.ErrorProvider = null;
            }
            if (this.codeEditor != null)
            {
                // Markers are removed from the editor, and the document's entries are removed from
                // the error list service when that service is present.
                this.codeEditor.Markers.RemoveAll();
            }

            IErrorListService service = ServiceManager.TryGetService<IErrorListService>();
            if (service != null)
            {
                service.RemoveErrors(this);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClosing(ref SaveOptions saveOptions)
        {
            // A running execution that hasn't been asked to cancel needs the user's confirmation,
            // unless the debugger holds this document.
            base.OnClosing(ref saveOptions);

            // SQL Debugger doesn't postpone document closing:
            if (this.sqlExecutor != null && !this.sqlExecutor.IsDone && !this.sqlExecutor.CancelRequested)
            {
                if (!ServiceManager.IsServiceLoaded<IDebuggerService>() || !ServiceManager.Debugger.IsDocumentDebugging(this.Moniker))
                {
                    // Throwing OperationCanceledException is how a declined prompt stops the
                    // close.
                    if (
                        !ServiceManager.Messages.AskQuestion(
                            null, SR.SqlDocument_CloseExecuting))
                        throw new OperationCanceledException();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void CreateErrorMarker(IError error)
        {
            // Uses this document's own editor; subclasses can redirect markers to another editor.
            this.CreateErrorMarker(error, this.codeEditor);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void CancelExecution()
        {
            // Goes through the SqlExecutor property, which creates an executor if none exists.
            this.SqlExecutor.Cancel();
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CreateErrorMarker(IError userError, ITextEditor textEditor)
        {
            // An error that has no provider but carries exactly this document's moniker is claimed
            // by this document, so its removal and navigation come back here.
            if (userError.ErrorProvider == null && userError.Moniker == this.Moniker)
                userError.ErrorProvider = this;

            // Nothing is drawn without an editor, for diagnostic errors, for lines outside
            // 1..LinesCount, for non-positive columns, or for an error that belongs to another
            // document.
            if (textEditor == null || userError.Category == ErrorCategory.Diagnostic || userError.Line <= 0 || userError.Line > textEditor.LinesCount || userError.Column <= 0
                || !MiscUtils.CompareMonikers(userError.Moniker, this.Moniker))
            {
                return;
            }

            List<ITextMarker> markersToAdd = new List<ITextMarker>();
            ITextMarker createdMarker = null;

            if (userError.Span.IsEmpty)
            {
                string text = textEditor.GetLine(userError.Line - 1);
                // A column past the end of the line falls back to the start of the line.
                int startPos = userError.Column > text.Length ? 0 : userError.Column - 1;
                int scanOffset = startPos;

                // Blanks are omitted, so the first token is the first non-blank text after the
                // start position.
                Lexer lexer = new Lexer(text.Substring(startPos), LexerBehavior.OmitBlank);
                Token next = lexer.GetNextToken();
                // Only a start of 0, from column 1 or from the fallback, is moved forward past
                // leading blanks. scanOffset keeps the substring's own origin for the end
                // calculation.
                if (startPos == 0 && startPos < next.StartPosition)
                    startPos = next.StartPosition;

                Token token = next;
                // Identifiers and tokens with type value 0 whose value is a dot are consumed, so a
                // multi-part name such as a.b.c becomes one marker.
                while (token.Type == TokenType.Identifier ||
                  ((int)token.Type == 0 && (char)token.Value == '.'))
                {
                    token = lexer.GetNextToken();
                }

                // The loop always ends one token past the name, so the marker's end comes from the
                // token before it. Its EndPosition is relative to the substring, which is why
                // the substring's offset is added back.
                token = lexer.PeekPreviousToken();

                // Syntax errors get a syntax marker; every other category in this branch gets a
                // runtime marker.
                createdMarker = textEditor.Markers.Add((userError.Category == ErrorCategory.Syntax)
                  ? TextMarkerType.SyntaxError
                  : TextMarkerType.RuntimeError,
                  new TextSpan(startPos, userError.Line - 1, scanOffset + token.EndPosition, userError.Line - 1));
                if (createdMarker != null)
                    markersToAdd.Add(createdMarker);
            }
            else
            {
                // Errors that are neither syntax, server exception nor runtime are shown as
                // semantic markers.
                TextMarkerType markerType = TextMarkerType.Semantic;
                if (userError.Category == ErrorCategory.Syntax)
                    markerType = TextMarkerType.SyntaxError;
                else if (userError.Category == ErrorCategory.ServerException || userError.Category == ErrorCategory.Runtime)
                    markerType = TextMarkerType.RuntimeError;

                Point location;
                Size size;
                // The error span is 1-based; shifting by -1 in both directions gives the editor's
                // 0-based coordinates.
                TextSpan span = userError.Span.Shift(-1, -1);
                // A span on a single line becomes one marker.
                if (span.Size.Height == 0)
                {
                    createdMarker = textEditor.Markers.Add(markerType, span);
                    if (createdMarker != null)
                        markersToAdd.Add(createdMarker);
                }
                else
                {
                    // A multi-line span becomes one marker per line. For Left 4, Top 2, Width 3
                    // and Height 2, this gives row 2 from column 4 to the end of the line, all of
                    // row 3, and row 4 from column 0 to column 7 (Left + Width).
                    for (int i = 0; i <= span.Size.Height; i++)
                    {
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
                        createdMarker = textEditor.Markers.Add(markerType,
                          new TextSpan(location.X, location.Y, location.X + size.Width, location.Y + size.Height));
                        if (createdMarker != null)
                            markersToAdd.Add(createdMarker);
                    }
                }
            }
            // Every marker shows the error description as its tooltip.
            foreach (var marker in markersToAdd)
                marker.ToolTip = userError.Description;
            // Markers are stored on the error so that OnRemoveError and
            // OnSemanticsErrorUnderliningChanged can delete them later.
            userError.Markers.AddRange(markersToAdd);
        }

        #region ISqlDocument
        #region Properties
        public ISqlExecutor SqlExecutor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Created on first access and wired up once in OnSqlExecutorCreated.
                if (this.sqlExecutor == null)
                {
                    this.sqlExecutor = this.container.Resolve<ISqlExecutor>();
                    this.OnSqlExecutorCreated();
                }
                return this.sqlExecutor;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnSqlExecutorCreated()
        {
            // Name, moniker, connection and error provider are taken from the document at the
            // moment the executor is created.
            this.sqlExecutor.Name = this.Name;
            this.sqlExecutor.Moniker = this.Moniker;
            this.sqlExecutor.ConnectionSupport = this.ConnectionSupport;
            this.sqlExecutor.ErrorProvider = this;

            // Each subscription here is matched by a removal in Dispose.
            this.sqlExecutor.ShowData += new EventHandler<ShowDataEventArgs>(this.ShowData);
            this.sqlExecutor.BeforeShowData += this.BeforeShowData;
            this.sqlExecutor.Done += new EventHandler<AsyncOperationEventArgs>(this.ExecuteDone);
            this.sqlExecutor.StatementExecuting += new EventHandler<StatementExecutingEventArgs>(this.OnStatementExecuting);
            this.sqlExecutor.StatementExecutingSync += new EventHandler<StatementExecutingEventArgs>(this.OnStatementExecutingSync);
        }

        protected virtual bool RedirectToDataWindow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var dataView = this.Views["Data"];
                // Results go to the separate data window only when not in text mode, the data view
                // is absent or hidden, the document didn't open on "Data", and the
                // "RedirectToDataWindow" option is set.
                return !this.textMode &&
                       (dataView == null || !dataView.Visible) &&
                       this.initialView != "Data" &&
                       (bool)ServiceManager.Options.GetValue("Document", "RedirectToDataWindow");
            }
        }

        protected static bool IsDebugging
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ServiceManager.IsServiceLoaded<IDebuggerService>() && ServiceManager.Debugger.IsStarted(); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static bool IsDocumentDebugging(string moniker)
        {
            // True when debugging has started and either this moniker is being debugged or the
            // debugger is in the Debugging or Step state, whichever document that concerns.
            return ConnectedDocument.IsDebugging && (ServiceManager.Debugger.IsDocumentDebugging(moniker) || ServiceManager.Debugger.Status == DebugStatus.Debugging || ServiceManager.Debugger.Status == DebugStatus.Step);
        }
        #endregion

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool CanExecute()
        {
            // The execution update handlers use this result, so all of them stay disabled until a
            // subclass allows execution.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CreateViewControl(IDocumentView view)
        {
            // Only views without a control get one. The "Code" view reuses the editor built in the
            // constructor, while the "Data" view gets a new data view bound to this document and
            // its connection.
            if (view.Control == null)
            {
                if (view.Name == "Code")
                {
                    ((DocumentView)view).Control = this.codeEditor as IDocumentViewControl;
                }
                else if (view.Name == "Data")
                {
                    IDataView dataView = ServiceManager.GetService<IDataViewService>().CreateDataView();
                    var documentViewControl = dataView as IDocumentViewControl;
                    documentViewControl.Document = this;

                    ((Control)dataView).Enter += this.DataViewControl_Enter;

                    ((IConnectable)dataView).ConnectionSupport = this.ConnectionSupport;

                    ((DocumentView)view).Control = documentViewControl;
                }
            }
            // Both branches, and an existing control, end with the view made visible;
            // InternalShowData restores the old visibility where that matters.
            view.Visible = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void UpdateTextEditor(string text)
        {
            // Marking the source dirty makes the new text get parsed again.
            this.codeEditor.Text = text;
            this.codeEditor.EditorSource.IsDirty = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OpenView(IDocumentView view)
        {
            if (view.Control == null)
            {
                // firstTextViewOpen is set only when the control was created here and is the code
                // editor.
                this.CreateViewControl(view);

                if (view.Control == this.codeEditor)
                    this.firstTextViewOpen = true;
            }

            base.OpenView(view);
        }
        #endregion

        #region Show results of SQL Execution
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartExecution()
        {
            // Starts from page offset 0.
            this.StartExecution(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowData(IList<DataTable> dataTables)
        {
            try
            {
                // The flags are reset in finally, so a failure while showing data still clears
                // showingDataAfterExecute and marks data as having been shown.
                this.showingDataAfterExecute = true;
                this.InternalShowData(dataTables);
            }
            finally
            {
                this.neverHasData = false;
                this.showingDataAfterExecute = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowData(object sender, ShowDataEventArgs e)
        {
            this.ShowData(e.Tables);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeforeShowData(object s, System.EventArgs e)
        {
            // A null list makes InternalShowData return at once, but ShowData still clears
            // neverHasData.
            this.ShowData((IList<DataTable>)null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetModified(bool modified)
        {
            if (this.codeEditor != null)
            {
                // A read-only editor can have its modified flag cleared but not set; the
                // document's own flag is updated either way.
                if (!this.codeEditor.ReadOnly || !modified)
                    this.codeEditor.Modified = modified;
            }
            base.SetModified(modified);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanActivateData()
        {
            // Read on each call, so option changes take effect on the next result set.
            return (bool)ServiceManager.Options.GetValue("Document", "ActivateDataEditor");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void GetPaginalOptions(int pageOffset)
        {
            // Passes true so the DataEditor default page length can be used.
            this.GetPaginalOptions(pageOffset, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void GetPaginalOptions(int pageOffset, bool takeDefaultPageLength)
        {
            // The offset is always stored, even when the main window is disabled and the page
            // length is left alone.
            this.SqlExecutor.PageOffset = pageOffset;

            // When the main window isn't enabled, no page length is chosen.
            if (!UnsafeNativeMethods.IsWindowEnabled(ServiceManager.MainWindow.Handle))
                return;

            // The page length is chosen only before the first result set; after that the executor
            // keeps its current length.
            if (this.neverHasData)
            {
                IDataView dataView = this.Views["Data"].Control as IDataView;
                if (dataView == null)
                {
                    // Without a data view control, a redirect to a paginal default data window
                    // takes that window's page length. Otherwise the DataEditor option's page
                    // length is used if takeDefaultPageLength is set and paginal mode is on.
                    if ((bool)ServiceManager.Options.GetValue("Document", "RedirectToDataWindow") &&
                      ServiceManager.GetService<IDataViewService>().DefaultDataView.PaginalMode)
                    {
                        this.SqlExecutor.PageLength = ServiceManager.GetService<IDataViewService>().DefaultDataView.PageLength;
                    }
                    else if (takeDefaultPageLength && (bool)ServiceManager.Options.GetValue("DataEditor", "PaginalMode"))
                    {
                        this.SqlExecutor.PageLength = (int)ServiceManager.Options.GetValue("DataEditor", "PageLength");
                    }
                }
                else if (dataView.PaginalMode)
                {
                    // An existing data view in paginal mode supplies its own page length.
                    SqlExecutor.PageLength = dataView.PageLength;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void InternalShowData(IList<DataTable> dataTables)
        {
            // Null or empty results, including the BeforeShowData call, change nothing.
            if (dataTables == null || dataTables.Count < 1)
                return;

            IDocumentView dataEditorView = this.Views["Data"];

            bool redirect = this.RedirectToDataWindow;
            if (redirect && dataTables != null)
            {
                // OutputToDataWindow reports whether the tables went to the data window; when it
                // returns false they are shown in this document instead.
                redirect = SytaTorUtils.OutputToDataWindow(dataTables, this.dataConnectionSupport, !this.CanActivateData(), this.CanAutoOpenData);
            }

            if (!redirect && dataEditorView != null)
            {
                // The activation option is read once here and used below, after the view is
                // opened.
                bool canActivateData = this.CanActivateData();

                if (this.CanAutoOpenData)
                {
                    this.OpenView(dataEditorView);
                    if (this.Window != null && canActivateData)
                    {
                        this.Window.ActiveView = dataEditorView;
                    }
                }

                // When the view wasn't opened, its control is still created so it can hold the
                // data. Visibility is saved and restored because CreateViewControl makes the view
                // visible.
                if (dataEditorView.Control == null)
                {
                    bool isVisible = dataEditorView.Visible;
                    this.CreateViewControl(dataEditorView);
                    dataEditorView.Visible = isVisible;
                }

                IDataView dataView = dataEditorView.Control as IDataView;
                ((IConnectable)dataView).ConnectionSupport = this.ConnectionSupport;

                if (dataTables != null)
                {
                    dataView.ViewData(dataTables);
                }
                else
                {
                    dataView.WaitingForExternalData = true;
                }
            }
        }
        #endregion
        #endregion

        #region IConnectable
        #region Virtual members
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CheckIfCanChangeConnection(IDataConnectionSupport newConnectionSupport, bool force)
        {
            // The setter passes force = false; subclasses can veto a connection change here.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void AssignConnectionSupport(IDataConnectionSupport value, bool force)
        {
            // The handler is moved from the old connection to the new one, so only the current
            // connection reports state changes.
            if (this.dataConnectionSupport != null)
                this.dataConnectionSupport.StateChange -= this.OnConnectionSupport_StateChange;

            IDataConnectionSupport oldConnection = this.dataConnectionSupport;
            this.dataConnectionSupport = value;

            // The category observer follows the new connection's DataConnection, or stops
            // observing when the connection is removed.
            if (this.dataConnectionSupport == null)
                this.categoryObserver.Unsubscribe();
            else
                this.categoryObserver.Subscribe(this.dataConnectionSupport.DataConnection);

            if (this.dataConnectionSupport != null)
                this.dataConnectionSupport.StateChange += this.OnConnectionSupport_StateChange;

            // Subclasses and scope handling see the new connection before the editor source is
            // updated.
            this.OnConnectionChanged(oldConnection);

            if (this.codeEditor != null)
            {
                IDbSource source = (IDbSource)this.codeEditor.EditorSource;
                // Sets the source's script database and server information from the new
                // connection, or clears the server information when the connection is null.
                this.UpdateSourceServerInformation(source);

                IDbDeclarationRepository repository = source.Repository;

                // Change connection support only if the document is not in a project or if the document is in a project but isn't added to the project.
                // In this case the source's repository isn't a project's repository.
                if (!ServiceManager.Modules.IsModuleRegistered(CommonModules.ProjectsGuid) ||
                    (repository != null && repository.ConnectionSupport == null) ||
                    !(this.Hierarchy is IProject) || !(this.Item is FileItem)) // isn't added to the project
                {
                    // Project-owned repositories keep their own connection. In the other cases the
                    // repository takes the new connection, or null, and the source is reparsed.
                    if (repository != null)
                    {
                        repository.ConnectionSupport = value == null ? null : this.dataConnectionSupport;
                    }

                    source.ParseAsync();
                }
            }
            // Lets the window refresh anything that depends on the document state.
            if (this.Window != null)
            {
                this.Window.OnDocumentStateChanged();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSourceServerInformation(IDbSource source)
        {
            if (this.dataConnectionSupport != null)
            {
                // The script state's database is refreshed before the server information is set.
                UpdateSourceScriptState(source, this.DatabaseName);
                source.ServerInformation = this.dataConnectionSupport.ServerInformation;
            }
            else
                source.ServerInformation = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnUserTextChange()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SaveText(string targetFilePath, Action<TextWriter> writeText, Encoding encoding)
        {
            StreamWriter writer = null;
            int attempts = 0;
            Exception lastError = null;
            try
            {
                // Each IOException counts as one attempt. A successful open clears lastError and
                // ends the loop.
                while (attempts < 3)
                {
                    try
                    {
                        writer = new StreamWriter(targetFilePath, true);
                        lastError = null;
                        break;
                    }
                    catch (IOException ex)
                    {
                        attempts++;
                        lastError = ex;
                    }
                }

                // After three failed opens, the last IOException is rethrown and no temp file is
                // written.
                if (lastError != null)
                    throw lastError;
            }
            finally
            {
                if (writer != null)
                    writer.Dispose();
            }

            // The temp file sits in the target's directory under a unique name with
            // TempFileExtension.
            string tempFilePath = Path.GetDirectoryName(targetFilePath) + Path.DirectorySeparatorChar.ToString() +
                FileUtils.GetUniqueFileName(Path.GetFileNameWithoutExtension(targetFilePath), TempFileExtension);
            bool written = false;
            try
            {
                writer = new StreamWriter(tempFilePath, false, encoding);
                // The temp file is hidden while it exists.
                File.SetAttributes(tempFilePath, FileAttributes.Hidden);
                writeText(writer);
                written = true;
            }
            finally
            {
                // The replace step runs in finally only after writeText has completed. If it
                // throws, the temp file is deleted and the target is left untouched.
                if (writer != null)
                {
                    writer.Dispose();
                    if (!written)
                        File.Delete(tempFilePath);
                    else if (File.Exists(targetFilePath))
                    {
                        // The target's attributes are saved and restored around the copy, so the
                        // replacement keeps them instead of the temp file's hidden attribute.
                        FileAttributes attributes = File.GetAttributes(targetFilePath);
                        File.Copy(tempFilePath, targetFilePath, true);
                        File.SetAttributes(targetFilePath, attributes);
                        File.Delete(tempFilePath);
                    }
                    else
                        File.Move(tempFilePath, targetFilePath);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool UpdateSourceScriptState(IDbSource source, string newDb)
        {
            // The ANSI quotes flag is copied from the server when the server exposes that
            // property.
            if (this.dataConnectionSupport != null && ((Devart.Shell.IPropertyProvider)this.dataConnectionSupport.ServerInformation).IsPropertySupported("AnsiQuotes"))
                source.ScriptState.AnsiQuotes = (bool)this.dataConnectionSupport.ServerInformation.GetProperty("AnsiQuotes");

            IDbProject project = this.Hierarchy as IDbProject;
            // In a project, the active configuration's "TargetDatabaseName" replaces newDb, and an
            // empty value falls back to the connection's database.
            if (project != null)
            {
                newDb = (string)((Devart.Shell.IPropertyProvider)((IProject)project).Configurations.ActiveConfiguration).GetProperty("TargetDatabaseName");
                if (string.IsNullOrEmpty(newDb))
                    newDb = this.ConnectionSupport.Database;
            }

            // Returns false when the database is unchanged, which tells callers that no reparse is
            // needed.
            if (source.ScriptState.Database == newDb)
                return false;

            ((ICodeSource)source).IsDirty = true;
            source.ScriptState.Database = newDb;

            IDbDeclarationRepository repository = (this.codeEditor.EditorSource as IDbSource).Repository;
            if (repository != null)
                repository.CurrentDatabase = newDb;

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnConnectionSupportStateChange()
        {
            // Nothing happens unless the editor has a source and the connection is open.
            if (this.codeEditor != null && this.codeEditor.EditorSource != null && this.ConnectionSupport.IsOpen)
            {
                IDbSource source = (IDbSource)this.codeEditor.EditorSource;
                // Reparses only when the database actually changed.
                if (source != null && this.UpdateSourceScriptState(source, this.dataConnectionSupport.Database))
                    source.ParseAsync();

                // With an adapter helper, the server scope is registered for the connection's
                // current database.
                if (this.adapterMultiHelper != null)
                    ZalbeLiaUtils.AddServerScope(this.ConnectionSupport, this.dataConnectionSupport.Database, false, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnCodeEditorEnter()
        {
            // Focusing the editor clears the window's selected object.
            if (this.Window != null)
                ((ISelectedObjectsContainer)this.Window).SelectedObject = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnDataViewEnter()
        {
            if (this.Window != null)
                ((ISelectedObjectsContainer)this.Window).SelectedObject = null;
        }
        #endregion

        /// <summary>
        /// Connection switching is off by default, which disables the NewConnection commands;
        /// setting this throws.
        /// </summary>
        public virtual bool AllowChangeConnection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Always false here; assignments are ignored.
        /// </summary>
        public bool ConnectOnActivate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {}
        }

        public IDataConnectionSupport ConnectionSupport
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.dataConnectionSupport;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A vetoed change leaves the current connection and all its subscriptions as they
                // were.
                if (this.CheckIfCanChangeConnection(value, false))
                {
                    this.AssignConnectionSupport(value, false);
                }
            }
        }

        public Guid Provider
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.provider;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnConnectionChanged(IDataConnectionSupport oldConnection)
        {
            // Only documents with an adapter helper react. An open connection registers its server
            // scope, and legal scopes are rebuilt because the connection scope moniker may have
            // changed.
            IDataConnectionSupport connectionSupport = this.ConnectionSupport;
            if (this.adapterMultiHelper != null)
            {
                if (connectionSupport != null && connectionSupport.IsOpen && this.codeEditor != null)
                {
                    ZalbeLiaUtils.AddServerScope(connectionSupport, connectionSupport.Database,
                      false, true);
                }
                this.UpdateLegalScopes();
            }
        }
        #endregion

        #region Debugger related
        public virtual bool CanLaunchDebug
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Debugging needs a debuggable document, a connection, an editor and a source that
                // reports a non-empty language id for the whole text, queried with (-1, -1).
                if (!this.Debuggable)
                    return false;

                if (this.dataConnectionSupport == null)
                    return false;

                if (this.codeEditor == null)
                    return false;

                var source = this.codeEditor.EditorSource as IDbSource;
                return source != null && source.GetLanguageId(new Point(-1, -1)) != Guid.Empty;
            }
        }

        public virtual bool Debuggable
        {
            // False by default, which hides the breakpoint and debug commands.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }
        #endregion

        #region IErrorProvider
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IError AddError(ErrorCategory category, string description, string moniker, object value)
        {
            // A null moniker attributes the error to this document.
            if (moniker == null)
            {
                moniker = this.Moniker;
            }

            // value is cast to TextSpan, so callers must pass a TextSpan.
            HtmlError error = new HtmlError(this, category, description, moniker, (TextSpan)value);

            ServiceManager.ErrorList.Add(error);

            // The error is always listed, but markers are drawn only while underlining is enabled.
            if (this.parseOnSemanticForSyntaxErrorsChanged)
            {
                // Errors in this document get markers directly. For errors in another open
                // document, that document is obtained through CreateDocument and draws the markers
                // itself.
                if (this.codeEditor != null && error.Line > 0 && error.Column > 0 && moniker == this.Moniker)
                {
                    this.CreateErrorMarker(error);
                }
                else if (moniker != Moniker
                  && ServiceManager.Documents.FindDocument(moniker) != null)
                {
                    ConnectedDocument document = (ConnectedDocument)ServiceManager.Documents.CreateDocument(error.Moniker,
                      "Code", this.EditorFactoryId, false, null, null, null);

                    document.CreateErrorMarker(error);
                }
            }
            return error;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void NavigateToError(IError error)
        {
            // Monikers are compared with CompareMonikers, not string equality.
            if (MiscUtils.CompareMonikers(this.Moniker, error.Moniker))
            {
                if (this.Window != null)
                {
                    IDocumentView codeView = this.Views["Code"];
                    if (this.Window.ActiveView != codeView)
                    {
                        this.Window.ActiveView = codeView;
                    }
                    if (ServiceManager.Windows.ActiveWindow != this.Window)
                    {
                        this.Window.Activate();
                    }
                    // A span with zero start and zero end leaves the caret where it is. Otherwise
                    // the caret goes to the bottom-right corner of the 0-based span, which is the
                    // end of the error.
                    if (error.Span.Start != Point.Empty || error.Span.End != Point.Empty)
                    {
                        Rectangle rect = error.Span.Shift(-1, -1).ToRect();
                        this.codeEditor.CaretPosition = new Point(rect.Right, rect.Bottom);
                    }
                }
            }
            else
            {
                // Errors in other documents open that document's "Code" editor and hand navigation
                // to it. MessageException is thrown when no window opens.
                IDocumentWindow window = ServiceManager.UIShell.OpenEditor(error.Moniker, "Code", this.EditorFactoryId, null, null, null, true);
                if (window == null)
                {
                    throw new MessageException(SR.ErrorNavigationFailedExists);
                }
                window.Activate();
                IErrorProvider errorProvider = window.Document as IErrorProvider;
                if (errorProvider != null)
                {
                    errorProvider.NavigateToError(error);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnRemoveError(IError error)
        {
            // Markers are deleted only while this document still has an editor.
            if (this.codeEditor != null)
            {
                IList<ITextMarker> markers = error.Markers;
                if (markers != null)
                {
                    foreach (ITextMarker marker in markers)
                    {
                        if (marker != null)
                            marker.Delete();
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanNavigate(IError error)
        {
            // Every error is treated as navigable.
            return true;
        }
        #endregion

        #region ICommandTarget members

        public string ShortcutContext
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Empty when no view is active.
                if (this.Window == null || this.Window.ActiveView == null)
                    return string.Empty;
                return ((DocumentView)this.Window.ActiveView).ShortcutContext;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
        {
            this.commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommandStatus UpdateCommand(ICommand command, object instance)
        {
            return this.commandTargetHelper.UpdateCommand(command, instance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommandStatus InvokeCommand(ICommand command, object instance)
        {
            return this.commandTargetHelper.InvokeCommand(command, instance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCommandsFilter(ICommandTarget target)
        {
            this.commandTargetHelper.AddCommandsFilter(target);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCommandsFilter(ICommandTarget target)
        {
            this.commandTargetHelper.RemoveCommandsFilter(target);
        }

        #endregion

        #region Execution command handlers
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExecuteSelection_Update(ICommand command, ref CommandStatus status, object instance)
        {
            // Acts on the globally active editor. Editors hosted in modal dialogs and editors
            // without a source hide the command.
            ICodeEditor codeEditor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;

            bool visible = false;
            bool enabled = false;

            if (codeEditor != null)
            {
                visible = !IsModalDialogHost(codeEditor) && codeEditor.EditorSource != null;
                if (visible)
                {
                    ISqlDocument document = codeEditor.Document as ISqlDocument;
                    if (document != null)
                    {
                        // SQL documents need a connection and must pass IsExecutionEnabled. Other
                        // documents only need a selection that isn't blank.
                        enabled = ((IConnectable)document).ConnectionSupport != null && ((ConnectedDocument)document).IsExecutionEnabled();
                    }
                    else
                    {
                        enabled = codeEditor.SelectedText.Trim('\t', ' ', '\r', '\n') != string.Empty;
                    }
                }
            }

            command.Enabled = enabled;
            command.Visible = visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsExecutionEnabled()
        {
            // Execution must be allowed, the document must not be under the debugger, the "Code"
            // view must be active, and the selection must contain more than tabs, spaces and line
            // breaks.
            bool result = this.CanExecute() && !IsDocumentDebugging(this.Moniker);

            if (result)
            {
                result = this.Window != null && this.Window.ActiveView == this.Views["Code"]
                         && this.codeEditor != null && this.codeEditor.SelectedText.Trim('\t', ' ', '\r', '\n').Length != 0;
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ExecuteCurrentUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            // Subclasses can replace the ExecuteCurrent and ExecuteToCursor state logic, which
            // otherwise follows the static handler.
            ConnectedDocument.ExecuteCurrent_Update(command, ref status, instance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExecuteSelection_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            ICodeEditor codeEditor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
            if (codeEditor != null)
            {
                // The text returned by GetDelimiterStatement for the selection start is placed
                // before the selected text.
                string sql = ((IDbSource)codeEditor.EditorSource).GetDelimiterStatement(codeEditor.Selection.Location) + codeEditor.SelectedText;
                CreateAndExecDocumentWithSql(codeEditor.Document, sql, codeEditor.Selection);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExecuteCurrent_Update(ICommand command, ref CommandStatus status, object instance)
        {
            ICodeEditor codeEditor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
            bool visible = false;
            bool enabled = false;

            if (codeEditor != null)
            {
                // The command is shown only for editors whose source has the FragmentParsing
                // option.
                visible = !IsModalDialogHost(codeEditor) && codeEditor.EditorSource != null &&
                          ((codeEditor.EditorSource.Options & EditorSourceOptions.FragmentParsing) == EditorSourceOptions.FragmentParsing);
                if (visible)
                {
                    ISqlDocument document = codeEditor.Document as ISqlDocument;
                    if (visible)
                    {
                        // It needs an empty selection. For SQL documents it also needs a
                        // connection, CanExecute and no debugging of that document; other
                        // documents skip these checks.
                        enabled = codeEditor.Selection.Size == Size.Empty
                                  && (document == null || (((IConnectable)document).ConnectionSupport != null && document.CanExecute()) && !ConnectedDocument.IsDocumentDebugging(codeEditor.Document.Moniker));
                    }
                }
            }

            command.Enabled = enabled;
            command.Visible = visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExecuteCurrent_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            ICodeEditor codeEditor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;

            if (codeEditor == null || codeEditor.EditorSource == null) return;

            IDbSource source = codeEditor.EditorSource as IDbSource;
            // Finds the statement around the caret; if there is none, nothing runs.
            IScriptContext scriptContext = source.TryGetScriptContext(codeEditor.CaretPosition, TextAction.Execute);
            if (scriptContext != null)
            {
                // Empty statement text is not executed.
                string sql = source.GetText(scriptContext, false);
                if (!string.IsNullOrEmpty(sql))
                    CreateAndExecDocumentWithSql(codeEditor.Document, sql, scriptContext.TextSpan.ToRect());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteToCursor_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            ICodeEditor codeEditor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;

            if (codeEditor != null)
            {
                IDbSource source = codeEditor.EditorSource as IDbSource;
                IScriptContext scriptContext = source.TryGetScriptContext(codeEditor.CaretPosition, TextAction.Execute);
                // The range ends at the end of the statement containing the caret, or at the caret
                // when no statement is found.
                Point end = codeEditor.CaretPosition;
                if (scriptContext != null)
                {
                    end = scriptContext.TextSpan.End;
                }

                // The range starts at the document origin, so every statement before the caret
                // also runs.
                TextSpan textSpan = new TextSpan(new Point(0), end);
                string sql = codeEditor.GetSpanText(textSpan);

                CreateAndExecDocumentWithSql(codeEditor.Document, sql, textSpan.ToRect());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Refresh_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IZalbeLiaService service = ServiceManager.GetService<IZalbeLiaService>();
            // The command goes on to the ZalbeLia service only while that service is enabled.
            if (service.Enabled)
                ((ICommandTarget)service).InvokeCommand(command, instance);

            // The server scope is then refreshed for the current database, and the source is
            // marked dirty so it is parsed again.
            ZalbeLiaUtils.UpdateServerScope(this.dataConnectionSupport, this.DatabaseName, true);

            if (this.codeEditor != null)
                this.codeEditor.EditorSource.IsDirty = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Refresh_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = this.ConnectionSupport != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearSuggestions_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            if (this.codeEditor != null)
                this.codeEditor.EditorSource.IsDirty = true;
            // Reports the command as handled.
            status = CommandStatus.Supported;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeCompletionInDocument_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // Every view control that supports code completion changes its state. ToList takes a
            // snapshot before the loop starts.
            foreach (var codeComplitionSupport in this.Views
                .OfType<IDocumentView>().Select(v => v.Control).OfType<ICodeComplitionSupport>().ToList())
            {
                codeComplitionSupport.ChangeState();
            }

            // Hosted helpers are removed. Otherwise helpers are recreated and the source is marked
            // dirty so suggestions come back after a reparse.
            if (this.adapterMultiHelper != null && this.adapterMultiHelper.IsHosted)
            {
                this.adapterMultiHelper.RemoveAdapterHelpers();
            }
            else
            {
                this.CreateAdapterMultiHelpers();

                if (this.codeEditor != null && this.codeEditor.EditorSource != null)
                    this.codeEditor.EditorSource.IsDirty = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeCompletionInDocument_Update(ICommand command, ref CommandStatus status, object instance)
        {
            var service = ServiceManager.TryGetService<IZalbeLiaService>();
            command.Visible = service != null;
            // Enabled only when the service exists and is enabled. Checked means helpers are
            // currently hosted, and the text and tooltip then offer to disable completion.
            command.Enabled = command.Visible && service.Enabled;
            command.Checked = command.Enabled && this.adapterMultiHelper != null && this.adapterMultiHelper.IsHosted;
            if (command.Checked)
            {
                command.Text = ZalbeLiaSR.DisableCodeCompletionCmdText;
                command.ToolTip = ZalbeLiaSR.DisableCodeCompletionCmdToolTip;
            }
            else
            {
                command.Text = ZalbeLiaSR.EnableCodeCompletionCmdText;
                command.ToolTip = ZalbeLiaSR.EnableCodeCompletionCmdToolTip;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Execute_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            ICodeEditor codeEditor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
            if (codeEditor != null)
            {
                // A non-empty selection in the active editor runs only the selection, through the
                // static handler.
                if (!codeEditor.Selection.IsEmpty)
                {
                    ExecuteSelection_Invoke(null, ref status, instance);
                    return;
                }
            }

            // With no selection, the whole document runs from page offset 0.
            this.StartExecution();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Execute_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Visible = true;
            // When enabled, the tooltip says whether the selection or the whole document will run.
            command.Enabled = this.CanExecute() && !IsDocumentDebugging(this.Moniker);

            if (command.Enabled)
            {
                ICodeEditor codeEditor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
                if (codeEditor != null)
                {
                    if (!codeEditor.Selection.IsEmpty)
                    {
                        command.ToolTip = CommonServicesSR.ExecuteSelectionCmdToolTip;
                        return;
                    }
                }
                command.ToolTip = CommonServicesSR.ExecuteCmdToolTip;
            }
        }

        #endregion

        #region Query Builder command handlers
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DesignAndInsert_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            ICodeEditor codeEditor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
            // Falls back to this document's editor when the active editor isn't a code editor.
            if (codeEditor == null)
                codeEditor = this.codeEditor;

            IQueryBuilderService service = ServiceManager.GetService<IQueryBuilderService>();
            if (codeEditor == null)
                return;

            try
            {
                // The connection is opened before the query builder uses it. Failures here or in
                // the builder go to the shell's exception handler.
                this.ConnectionSupport.Open();
                if (command.Name == "Design")
                    service.DesignQuery(this.dataConnectionSupport, codeEditor, false);
                else
                    service.InsertQuery(this.dataConnectionSupport, codeEditor);
            }
            catch (Exception ex)
            {
                ServiceManager.HandleException(this, ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Design_Update(ICommand command, ref CommandStatus status, object instance)
        {
            ICodeEditor codeEditor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
            if (codeEditor == null)
                codeEditor = this.codeEditor;

            // Shown only with a registered query builder, a writable editor with a source, and a
            // connection.
            bool visible = ServiceManager.IsServiceRegistered<IQueryBuilderService>() && codeEditor != null &&
              !codeEditor.ReadOnly && codeEditor.EditorSource != null && this.ConnectionSupport != null;
            command.Visible = visible;
            if (visible)
            {
                // Enabled for any selection, or when the source allows the Design action at the
                // caret.
                command.Enabled = !codeEditor.Selection.IsEmpty ||
                  ((IDbSource)codeEditor.EditorSource).IsActionEnabled(codeEditor.CaretPosition, TextAction.Design);
            }
            else
                command.Enabled = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertSql_Update(ICommand command, ref CommandStatus status, object instance)
        {
            ICodeEditor codeEditor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
            if (codeEditor == null)
                codeEditor = this.codeEditor;

            // The same conditions decide both visibility and enablement.
            bool enabled = ServiceManager.IsServiceRegistered<IQueryBuilderService>() && codeEditor != null &&
              !codeEditor.ReadOnly && this.ConnectionSupport != null && codeEditor.EditorSource != null;
            command.Enabled = enabled;
            command.Visible = enabled;
        }
        #endregion Query Builder command handlers

        #region Debugger command handlers
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LaunchDebug_Update(ICommand command, ref CommandStatus status, object instance)
        {
            // While debugging, only Supported is reported and the command's visibility and
            // enablement are left unchanged.
            if (ConnectedDocument.IsDebugging)
            {
                status = CommandStatus.Supported;
            }
            else
                command.Visible = command.Enabled = this.CanLaunchDebug;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LaunchDebug_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            if (ConnectedDocument.IsDebugging)
            {
                status = CommandStatus.Supported;
                return;
            }

            // Only StepOver gets its own step kind; Run and StepInto both start with Into.
            StepKind stepKind = command.Name == "StepOver" ? StepKind.StepOver : StepKind.Into;
            LaunchDebug(this, stepKind, PointExtensions.InvalidPoint);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LaunchDebug(ConnectedDocument document, StepKind initialStepKind, Point runToPoint)
        {
            // Throws InvalidOperationException when the target document has no editor.
            document.CheckEditor();
            if (document.codeEditor != null)
            {
                // The language id for the whole source, queried with (-1, -1), picks the debug
                // engine language. The target uses this document's container even when another
                // document is passed in.
                Guid languageId = ((IDbSource)document.codeEditor.EditorSource).GetLanguageId(new Point(-1, -1));
                DebugTarget target = new DebugTarget(this.container, languageId, initialStepKind, runToPoint, DebugTargetType.Project, document);
                ServiceManager.Debugger.StartDebug(target);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunToCursor_Update(ICommand command, ref CommandStatus status, object instance)
        {
            ITextEditor editor = ServiceManager.TextEditors.ActiveEditor;
            bool isDebugging = ConnectedDocument.IsDebugging;

            // Under Visual Studio with debugging active, only Supported is reported and the
            // command state is left unchanged.
            if (ServiceManager.Shell.IdeType == IdeType.VisualStudio && isDebugging)
            {
                status = CommandStatus.Supported;
                return;
            }

            // Visible for debuggable documents. Enabled when not debugging and the document can
            // launch, or when debugging and the debugger is waiting.
            command.Visible = editor != null && editor.Document != null &&
              editor.Document is IDebugDocument && ((IDebugDocument)editor.Document).Debuggable;
            command.Enabled = command.Visible && ((editor.Document is IDebugDocument) &&
              ((!isDebugging && ((IDebugDocument)editor.Document).CanLaunchDebug) ||
                (isDebugging && ServiceManager.Debugger.IsWaiting())));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunToCursor_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDebuggerService service = ServiceManager.Debugger;
            if (ServiceManager.Shell.IdeType == IdeType.VisualStudio && service.IsStarted())
            {
                status = CommandStatus.Supported;
                return;
            }

            ITextEditor editor = ServiceManager.TextEditors.ActiveEditor;
            if (editor == null)
                return;

            // Acts on the active editor's document, which need not be this one; nothing happens
            // for other document types.
            ConnectedDocument document = editor.Document as ConnectedDocument;
            if (document == null)
                return;

            // A running session runs to the caret. Otherwise a new session starts with RunToCursor
            // and the caret as target.
            if (service.IsStarted())
            {
                service.RunToCursor(document, editor.CaretPosition);
                return;
            }

            this.LaunchDebug(document, StepKind.RunToCursor, editor.CaretPosition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToggleBreakpoint_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = ServiceManager.Documents.ActiveDocument is IDebugDocument;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToggleBreakpoint_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            if (this.Views["Code"] != null)
            {
                // Toggles a breakpoint at the caret of the "Code" view's editor.
                ICodeEditor codeEditor = this.Views["Code"].Control as ICodeEditor;
                if (codeEditor != null)
                    codeEditor.AddRemoveBreakpoint(this.container, codeEditor.CaretPosition, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertBreakpoint_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            ITextEditor editor = this.codeEditor;

            if (editor != null)
            {
                // The three breakpoint marker types are checked in order on the caret line. The
                // first one found is deleted; if none is found, a zero-length breakpoint marker is
                // added at the caret.
                ITextMarker breakpointMarker = GetMarkerTypeFromCurrentLine(editor, TextMarkerType.Breakpoint);
                if (breakpointMarker == null)
                    breakpointMarker = GetMarkerTypeFromCurrentLine(editor, TextMarkerType.BreakpointToConfigure);
                if (breakpointMarker == null)
                    breakpointMarker = GetMarkerTypeFromCurrentLine(editor, TextMarkerType.BreakpointToRemove);

                if (breakpointMarker != null)
                {
                    breakpointMarker.Delete();
                    return;
                }

                breakpointMarker = editor.Markers.Add(
                    TextMarkerType.Breakpoint, new TextSpan(editor.CaretPosition, editor.CaretPosition));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertBreakpoint_Update(ICommand command, ref CommandStatus status, object instance)
        {
            ITextEditor editor = this.codeEditor;

            // Only this document's editor counts, and only while it is the active editor.
            if (editor != ServiceManager.TextEditors.ActiveEditor)
                editor = null;

            command.Visible = editor != null && this.Debuggable;
            command.Enabled = command.Visible;
            if (command.Enabled)
            {
                ITextMarker breakpointMarker =
                  GetMarkerTypeFromCurrentLine(editor, TextMarkerType.Breakpoint);
                // An existing breakpoint on the caret line switches the text and tooltip to the
                // delete variants.
                if (breakpointMarker != null && breakpointMarker.MarkerType == TextMarkerType.Breakpoint)
                {
                    command.Text = SR.DeleteBreakpointCmdText;
                    command.ToolTip = SR.DeleteBreakpointCmdToolTip;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ITextMarker GetMarkerTypeFromCurrentLine(ITextEditor editor, TextMarkerType markerType)
        {
            var markers = editor.Markers;
            // Searches the markers on the caret's row and returns the first of the requested type,
            // or null.
            IList<ITextMarker> breakpointMarker =
              markers.GetMarkers(editor.CaretPosition.Y);
            if (breakpointMarker != null)
            {
                foreach (ITextMarker marker in breakpointMarker)
                {
                    if (marker.MarkerType == markerType)
                        return marker;
                }
            }
            return null;
        }

        #endregion

        #region SytaTor command handlers
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewConnection_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            var dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
            // Prompts for a connection of this document's provider. The result goes through the
            // setter, so CheckIfCanChangeConnection can still reject it.
            var connection = dataConnectionService.PromptAndAddConnection(this.Provider, false);
            if (connection != null)
            {
                this.ConnectionSupport = connection.ConnectionSupport;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewConnection_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = this.AllowChangeConnection;
        }

        #endregion

        #region Utility methods
        #region Execution's commands

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CreateAndExecDocumentWithSql(Devart.Shell.IDocument document, string sql, Rectangle textSpan)
        {
            try
            {
                // SQL documents run the fragment in place with its span. For other documents, the
                // SQL goes into a new SQL document on the connection returned by GetConnectable,
                // and a cancellation thrown anywhere in this path is dropped.
                ISqlDocument sqlDocument = document as ISqlDocument;
                if (sqlDocument != null)
                {
                    sqlDocument.StartFragmentExecution(sql, textSpan);
                }
                else
                {
                    IConnectable connectable = SytaTorUtils.GetConnectable(false);
                    if (connectable != null)
                    {
                        // The new document gets a generated moniker and uses the editor factory of
                        // the connection's provider.
                        sqlDocument = ServiceManager.Documents.CreateDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Code"), "Code", connectable.ConnectionSupport.Factory.EditorFactoryId, true, null, null, null) as ISqlDocument;

                        if (sqlDocument == null)
                            return;

                        ((IConnectable)sqlDocument).ConnectionSupport = connectable.ConnectionSupport;
                        ISqlDocument sourceDocument = connectable as ISqlDocument;
                        // When the connection source is itself an SQL document, its current
                        // database is copied so the new script runs in the same database.
                        if (sourceDocument != null && ((ConnectedDocument)sqlDocument).SqlExecutor != null)
                            ((ConnectedDocument)sqlDocument).SqlExecutor.Database = ((ConnectedDocument)sourceDocument).DatabaseName;

                        sqlDocument.Sql = sql;
                        ServiceManager.Windows.CreateDocumentWindow((Devart.Shell.IDocument)sqlDocument);
                        ((ConnectedDocument)sqlDocument).SetModified(true);

                        // The document is given a window and marked modified before execution
                        // starts.
                        sqlDocument.StartExecution();
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsModalDialogHost(ITextEditor textEditor)
        {
            // Walks from the editor's window up through its parents. The first window whose style
            // value has the tested bit set decides the result, which is true unless that window is
            // the main window.
            for (IntPtr handle = ((Control)textEditor).Handle; handle != IntPtr.Zero; handle = UnsafeNativeMethods.GetParent(handle))
            {
                int wl = UnsafeNativeMethods.GetWindowLong(handle, -16);
                if ((wl & 0x00080000) != 0)
                    return handle != ServiceManager.MainWindow.Handle;
            }
            return false;
        }
        #endregion
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddCodeEditorView()
        {
            // Called from the constructor; the editor is a SQL text editor that belongs to this
            // document.
            this.codeEditor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.SQL);
            ((Devart.Shell.IPropertyProvider)this.codeEditor).SetProperty("Inplaced", false);

            ((Control)this.codeEditor).Enter += this.CodeEditor_Enter;
            this.codeEditor.TextChanged += this.CodeEditor_TextChanged;
            // TextChanged feeds CodeEditor_TextChanged, which marks user edits.
            this.codeEditor.Document = this;

            bool createErrorMarkers = false;
            IDbProject project = this.Hierarchy as IDbProject;
            // Only an item of an IDbProject uses the project's repository and error provider.
            createErrorMarkers = project != null && this.Item != null;

            IDbLanguageService languageService = this.container.ResolveDbLanguage();
            IDbSource source = (IDbSource)languageService.CreateSource();
            this.codeEditor.EditorSource = source;

            this.UpdateSourceServerInformation(source);

            // The helper is tried here as well as in the Hierarchy setter, because it needs both
            // an editor and the container.
            this.TryAddAdapterMultiHelper();

            this.createErrorMarkers = createErrorMarkers;
            // Project items parse against the project repository and report errors to the project,
            // and each parse updates the project node. Other documents report errors to
            // themselves.
            if (createErrorMarkers)
            {
                source.Repository = project.Repository;
                source.ErrorProvider = (IErrorProvider)project;
                source.Parsed += new EventHandler(this.Source_Parsed);
            }
            else
                source.ErrorProvider = this;

            // Outside projects, an existing connection is passed to the source's repository.
            if (!createErrorMarkers && this.ConnectionSupport != null && source.Repository != null)
                source.Repository.ConnectionSupport = this.ConnectionSupport;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckEditor()
        {
            // Guards debugger launch, which needs the editor's source.
            if (this.codeEditor == null)
                throw new InvalidOperationException("Text editor is not created.");
        }

        #region Events and handlers
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeEditor_Enter(object sender, System.EventArgs e)
        {
           OnCodeEditorEnter();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DataViewControl_Enter(object sender, System.EventArgs e)
        {
            OnDataViewEnter();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Changes made inside BeginLoading/EndLoading are not treated as user edits.
            if (!this.IsLoading)
            {
                this.textModifiedByUser = true;
                this.OnUserTextChange();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ExecuteDone(object sender, AsyncOperationEventArgs e)
        {
            // Outside the standalone IDE, the window is told the document state changed.
            if (ServiceManager.Shell.IdeType != IdeType.Standalone && this.Window != null)
                this.Window.OnDocumentStateChanged();

            // Once the executor has finished, the data view stops waiting for external data.
            if (this.Views["Data"] != null && this.Views["Data"].Control != null && this.sqlExecutor.IsDone)
                ((IDataView)this.Views["Data"].Control).WaitingForExternalData = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStatementExecuting(object sender, StatementExecutingEventArgs e)
        {
            // Re-raised only when there are subscribers.
            if (this.StatementExecuting != null)
                this.StatementExecuting(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStatementExecutingSync(object sender, StatementExecutingEventArgs e)
        {
            if (this.StatementExecutingSync != null)
                this.StatementExecutingSync(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Source_Parsed(object sender, EventArgs e)
        {
            // A parse of a project item refreshes its node status and tells the project it was
            // reparsed.
            IDbProject project = this.Hierarchy as IDbProject;
            if (project != null && this.Item != null)
            {
                ((IHierarchy)project).UpdateNodeStatus(this.Item);
                project.OnReparsed();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OptionPages_OptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            // Only changes to the "Language" group with the advanced feature available affect
            // underlining. Markers are rebuilt only when the value actually flipped.
            if (ServiceManager.Features.IsAvailable("ZalbeLiaTextEditorAdvanced")
              && e.OptionGroupId == "Language")
            {
                bool paserOnSemanticErrors = e.OptionGroup.GetValue<bool>("UnderlineSyntaxErrors");
                if (this.parseOnSemanticForSyntaxErrorsChanged != paserOnSemanticErrors)
                    this.OnSemanticsErrorUnderliningChanged(this.parseOnSemanticForSyntaxErrorsChanged = paserOnSemanticErrors);
            }

            // A change to the ZalbeLia factory's own options group, compared by reference,
            // re-registers the server scope for an open connection.
            if (this.codeEditor != null && this.ConnectionSupport != null && this.ConnectionSupport.IsOpen &&
                this.adapterMultiHelper != null && this.container.Resolve<IZalbeLiaFactory>().Options == e.OptionGroup)
            {
                ZalbeLiaUtils.AddServerScope(this.ConnectionSupport, this.DatabaseName, false, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSemanticsErrorUnderliningChanged(bool newValue)
        {
            IError error;
            // Runs under the error list's SyncRoot. Turning underlining off deletes the markers of
            // every listed error; turning it on redraws markers, and CreateErrorMarker keeps only
            // this document's errors.
            lock (ServiceManager.ErrorList.SyncRoot)
            for (int i = 0; i < ServiceManager.ErrorList.Count; i++)
            {
                error = ServiceManager.ErrorList[i];
                if (!newValue)
                {
                    IList<ITextMarker> markers = error.Markers;
                    if (markers != null)
                    {
                        foreach (ITextMarker marker in markers)
                        {
                            if (marker != null)
                                marker.Delete();
                        }
                    }
                }
                else
                    this.CreateErrorMarker(error);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConnectionSupport_StateChange(object sender, System.EventArgs e)
        {
            this.OnConnectionSupportStateChange();
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual string GenerateTooltip(IDataConnectionSupport connectionSupport, string currentDatabase)
        {
            // The provider factory supplies a connection-string builder, and the
            // "ConnectionString" object it creates must be a DbConnectionStringBuilder.
            return this.GenerateTooltipOverride((DbConnectionStringBuilder)((IFactory)connectionSupport.Factory).CreateObject("ConnectionString"),
                                                connectionSupport.ConnectionString, currentDatabase, connectionSupport.ServerInformation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateTooltipOverride(DbConnectionStringBuilder builder, string connectionString, string currentDatabase, IServerInformation serverInformation)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                // Builds "server.database (user)". For server "srv1", database "sales" and uid
                // "admin" the result is "srv1.sales (admin)"; an empty database falls back to the
                // connection string's database.
                builder.ConnectionString = connectionString;
                string server = builder[ConnectedDocument.ServerParameterName] as string;
                if (!string.IsNullOrEmpty(server))
                {
                    sb.Append(server);
                }

                if (string.IsNullOrEmpty(currentDatabase) && builder.ContainsKey(ConnectedDocument.DatabaseParameterName))
                {
                    currentDatabase = builder[ConnectedDocument.DatabaseParameterName] as string;
                }

                if (!string.IsNullOrEmpty(currentDatabase))
                {
                    if (sb.Length > 0)
                        sb.Append(".");
                    sb.Append(currentDatabase);
                }

                // A user is appended only after a server or database, taken from "uid" or else
                // from the server's "Login" property.
                if (sb.Length > 0)
                {
                    string uid = builder["uid"] as string;
                    if (string.IsNullOrEmpty(uid) && ((Devart.Shell.IPropertyProvider)serverInformation).IsPropertySupported("Login"))
                        uid = (string)serverInformation.GetProperty("Login");

                    if (!string.IsNullOrEmpty(uid))
                        sb.Append(" (").Append(uid).Append(')');
                }
            }
            catch (ArgumentException ex)
            {
                // An ArgumentException from parsing or reading a key is traced, and whatever text
                // was built before it is returned.
                Tracer.WriteException(ex);
            }
            return sb.ToString();
        }

        #region IZalbeLiaSource
        public string ActiveScope
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Project documents share the project path as their scope; other documents use
                // their own moniker.
                IProject project = this.Hierarchy as IProject;
                if (project != null)
                    return project.ProjectPath;
                return Moniker;
            }
        }

        public IList<string> LegalScopes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.legalScopes; }
        }
        #endregion

        #region IConnectable
        public Guid FactoryId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the container id, the same value as Provider.
                return this.provider;
            }
        }
        #endregion

        #region IZalbeLiaEnvironmentDescriptor
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDefaultNameMap GetDefaultOwners(Point position)
        {
            // The database comes from the script state at the position with its quotes removed, or
            // from the open connection when that is empty.
            ISqlScriptState scriptState = this.GetScriptState(position);
            ISchemaObjectNameConverter nameConverter =
              this.container.Resolve<ISchemaObjectNameConverter>();

            string activeDatabase = scriptState != null
                ? nameConverter.ClearQuotes(scriptState.Database)
                : null;

            if (string.IsNullOrEmpty(activeDatabase) && this.ConnectionSupport != null && this.ConnectionSupport.IsOpen)
                activeDatabase = this.ConnectionSupport.Database;

            ZalbeLia.Core.Features.DefaultNameMap defaultNames = new ZalbeLia.Core.Features.DefaultNameMap(this.container);
            // The database found above becomes the current owner for unqualified names.
            defaultNames.SetCurrentOwner(DeclarationRepository.DeclarationType.Database, activeDatabase);
            return defaultNames;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ISqlScriptState GetScriptState(Point position)
        {
            // Script state is taken for the code completion action.
            return ((IDbSource)this.codeEditor.EditorSource).GetScriptState(position, TextAction.SqlCodeCompletion);
        }
        #endregion

        #region ICodeSnippetTarget Members

        /// <summary>
        /// Forwarded to the adapter helper, which must implement ICodeSnippetTarget.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InsertSnippet(ICodeFragment snippet)
        {
            ((ICodeSnippetTarget)this.adapterMultiHelper).InsertSnippet(snippet);
        }
        #endregion
        #region IPropertyProvider Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object GetProperty(string propertyName)
        {
            // "DocumentTooltipSuffix" is the only property supported; any other name throws
            // ArgumentException.
            if (propertyName == "DocumentTooltipSuffix")
            {
                if (this.dataConnectionSupport != null && this.dataConnectionSupport.DataConnection != null)
                {
                    string currentDatabase = this.SqlExecutor == null ? null : this.SqlExecutor.Database;
                    // The cache key combines the connection string and the executor's database, so
                    // switching databases regenerates the tooltip.
                    string connString = this.dataConnectionSupport.ConnectionString + currentDatabase;
                    if (this.tooltipCache.First != connString)
                    {
                        this.tooltipCache.First = connString;
                        this.tooltipCache.Second = this.GenerateTooltip(this.dataConnectionSupport, currentDatabase);
                    }
                    return this.tooltipCache.Second;
                }
                // No connection means an empty suffix.
                return string.Empty;
            }
            throw new ArgumentException(string.Format(
              CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", new object[] { "propertyName", "GetProperty" }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsPropertySupported(string propertyName)
        {
            return propertyName == "DocumentTooltipSuffix";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void SetProperty(string propertyName, object value)
        {
            // No properties can be set.
            throw new ArgumentException(string.Format(
              CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", new object[] { "propertyName", "SetProperty" }));
        }
        #endregion

        #region IAboutInfo Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAboutInfo()
        {
            // Describes the current connection.
            return SytaTorUtils.GetConnectionAboutInfo(this.ConnectionSupport);
        }

        #endregion

        #region IOutlined Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IOutline GetOutline()
        {
            // The active view's outline is used first. Otherwise the editor source is used if it
            // supports IOutline, and the result is null when there is no editor.
            if (this.Window != null && this.Window.ActiveView != null && this.Window.ActiveView.Control != null)
            {
                var outlineSupport = this.Window.ActiveView.Control as IOutlineSupport;
                if (outlineSupport != null && outlineSupport.Outline != null)
                    return outlineSupport.Outline;
            }
            if (this.codeEditor == null)
                return null;
            return this.codeEditor.EditorSource as IOutline;
        }
        #endregion
    }
}
