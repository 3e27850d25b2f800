/*
 * Provides the base for documents whose text is a script that can be run, debugged and shown with
 * its results. The constructor registers command handlers and creates a code editor whose language
 * source gets server information, a repository and an error provider from the open project or the
 * connection. Running the script goes through a lazily created SQL executor, whose ShowData,
 * BeforeShowData and Done events send result tables either to a shared data window or to this
 * document's own "Data" view. Errors in the shared error list become text markers, but only while
 * the underline option is on, and they are marshalled to the UI thread when needed. A loading
 * counter separates text set by code from user edits. Connection, option and hierarchy changes
 * feed back into script state, code completion scopes and reparsing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Devart.Common;

using Devart.Shell;
using Devart.Shell.Commands;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Devart.Shell.Common.Environment;
using Devart.Shell.Common.Events;
using Devart.Shell.Common.Providers;
using Devart.Shell.Common.Utils;
using Devart.Shell.Debugger;
using Devart.Shell.LanguageService;

using Devart.SytaTor.Common;
using Devart.SytaTor.Common.Commands.Handlers;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Repository;
using Devart.SytaTor.Repository.Obsolete;

namespace Devart.SytaTor
{
    /// <summary>
    /// Represents a base class for the documents that can be executed.
    /// </summary>
    public abstract class ExecutableDocument : ConnectableDocument, IDebugDocument, IDocument, IErrorProvider, IFilterCommands,
        IZalbeLiaEnvironmentDescriptorEx, IZalbeLiaEnvironmentDescriptor, IExecutableDocument, Projects.IErrorMarkerProvider,
        ICodeSnippetTarget, IAboutInfo, IOutlinedDocument
    {
        #region Fields

        /// <summary>
        /// Extension of the hidden temporary file that SaveText writes before it replaces the
        /// target file.
        /// </summary>
        protected const string TempFileExtension = ".tmp";
        /// <summary>
        /// Win32 index passed to GetWindowLong to read a window's style bits, used by
        /// IsProbablyOuterControl.
        /// </summary>
        private const int GWL_STYLE = -16;
        /// <summary>
        /// Win32 style bit for windows that have a system menu. IsProbablyOuterControl treats the
        /// first ancestor window with this bit as the frame that hosts the editor.
        /// </summary>
        private const int WS_SYSMENU = 0x00080000;
        /// <summary>
        /// Rebuilt by UpdateLegalScopes and returned live by LegalScopes. Its order is the active
        /// scope, then the connection scope moniker when the provider supports one, then the
        /// container id, which is always added last.
        /// </summary>
        private readonly List<string> legalScopes = new List<string>();
        /// <summary>
        /// Holds the command filters added and removed through AddCommandsFilter and
        /// RemoveCommandsFilter.
        /// </summary>
        private readonly CommandTargetHelper commandsFilterHelper = new CommandTargetHelper();
        /// <summary>
        /// The "Code" view made in the constructor. CreateCodeEditor passes it to the editor
        /// factory, and the code looks views up by that name in NavigateToError and FindSqlEditor.
        /// </summary>
        protected readonly IDocumentView codeView;
        /// <summary>
        /// Nesting counter for BeginLoading and EndLoading. Any value above zero makes
        /// OnTextChanged ignore edits, so two Begin calls followed by one End still count as
        /// loading.
        /// </summary>
        private int loadingLock;
        protected ICodeEditor codeEditor;
        /// <summary>
        /// Set by OnTextChanged for edits made outside loading, and cleared again each time the
        /// Text setter loads new text.
        /// </summary>
        protected bool textModifiedByUser;
        /// <summary>
        /// True when the editor was created for an item of a database project. The first Text
        /// assignment then turns every error already in the list into markers and clears the flag.
        /// </summary>
        protected bool createErrorMarkers;
        /// <summary>
        /// Backing field for SqlExecutor, which creates it on first access. Dispose unhooks its
        /// events and disposes it.
        /// </summary>
        protected ISqlExecutor sqlExecutor;
        /// <summary>
        /// True only while ShowData runs InternalShowData, so overrides can tell results delivered
        /// by an execution apart from other calls.
        /// </summary>
        protected bool showingDataAfterExecute;
        /// <summary>
        /// Starts true and becomes false after the first ShowData call of any kind.
        /// GetPaginalOptions chooses a page length only while it is still true.
        /// </summary>
        protected bool neverHasData = true;
        /// <summary>
        /// Set when CreateViewControl hands out the editor for the "Code" view.
        /// </summary>
        protected bool firstTextViewOpen;
        /// <summary>
        /// When true, RedirectToDataWindow returns false, so results stay in this document.
        /// </summary>
        protected bool textMode;

        #region Compilation fields

        /// <summary>
        /// Gate for every text marker built from an error. It is read from the
        /// Language/UnderlineSyntaxErrors option only when the advanced editor feature is
        /// available, otherwise it stays false. Options_OptionsChanged updates it and Dispose
        /// resets it.
        /// </summary>
        private bool compileSyntaxCheck;

        #endregion Compilation fields
        #region ZalbeLia fields

        /// <summary>
        /// Code completion host resolved once in UpdateCodeEditor with the editor and this
        /// document. Its IsHosted state drives the completion toggle command, and Dispose releases
        /// it.
        /// </summary>
        protected IZalbeLiaWindowMultiHostHelper adapterMultiHelper;

        #endregion ZalbeLia fields

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableDocument"/> class.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="docData"></param>
        /// <param name="codeViewCaption"></param>
        /// <param name="codeViewToolTip"></param>
        /// <param name="codeViewUIContext"></param>
        protected ExecutableDocument(IIocContainer container, IDocumentData docData, string codeViewCaption, string codeViewToolTip,
            string codeViewUIContext)
            : base(container, docData)
        {
            // The view is named "Code", and other members find it by that name.
            // ViewSelectorVisibility is left on Auto.
            codeView = new DocumentView(this, "Code", codeViewCaption, codeViewToolTip, codeViewUIContext, String.Empty, 1600)
            {
                ViewSelectorVisibility = ViewSelectorVisibility.Auto
            };
                        
            // Without this feature compileSyntaxCheck stays false, so CreateErrorMarkerInternal
            // returns at once and no errors are underlined.
            if (ServiceManager.Features.IsAvailable("ZalbeLiaTextEditorAdvanced"))
            {
                this.compileSyntaxCheck = (bool)ServiceManager.Options.GetValue("Language", "UnderlineSyntaxErrors");
            }

            // Each registration pairs an invoke handler with an update handler that sets the
            // command's enabled, visible and checked state.
            RegisterCommandHandlers("CodeCompletionInDocument", "ZalbeLia", ZalbeLiaHandler, ZalbeLiaUpdate);

            // ExecuteCurrent and ExecuteToCursor share ExecuteCurrentUpdate, so both are offered
            // under the same conditions.
            RegisterCommandHandlers("ExecuteCurrent", "Document", ExecuteCurrent_Invoke, ExecuteCurrentUpdate);
            RegisterCommandHandlers("ExecuteToCursor", "Document", ExecuteToCursor_Invoke, ExecuteCurrentUpdate);
            RegisterCommandHandlers("Execute", "Document", Execute_Invoke, Execute_Update);

            // Debugger commands exist only when the Debugger feature is available. Run, StepInto
            // and StepOver share one handler that chooses the step kind from the command name.
            if (ServiceManager.Features.IsAvailable("Debugger"))
            {
                RegisterCommandHandlers("Run", "Debugger", Debug_Invoke, Debug_Update);
                RegisterCommandHandlers("StepInto", "Debugger", Debug_Invoke, Debug_Update);
                RegisterCommandHandlers("StepOver", "Debugger", Debug_Invoke, Debug_Update);
                RegisterCommandHandlers("RunToCursor", "Debugger", RunToCursor_Invoke, RunToCursor_Update);
                // The breakpoint handlers get a lambda rather than the editor itself, so the
                // editor is looked up when the command runs. FindSqlEditor returns null unless the
                // Code view is active.
                RegisterCommandHandler("ToggleBreakpoint", "Debugger", new ToggleBreakpointHandler(this.Container, this, () => this.FindSqlEditor()));
                RegisterCommandHandler("InsertBreakpoint", "Debugger", new InsertBreakpointHandler(this.Container, this, () => this.FindSqlEditor()));
            }

            // Unsubscribed in Dispose, so the global options service does not keep a disposed
            // document alive.
            ServiceManager.Options.OptionsChanged += Options_OptionsChanged; 
            // Runs after the handlers are registered. It needs codeView, which was assigned above.
            CreateCodeEditor();
        }

        public abstract void StartExecution(int pageOffset);

        protected abstract bool CanShowData();

        /// <summary>
        /// Unhooks every handler this class attached, to the editor, the data view control, the
        /// options service, the editor source and the executor, before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Any CreateErrorMarkerInternal call still queued through BeginInvoke checks this
                // flag and returns without touching the released editor.
                this.compileSyntaxCheck = false;
                ServiceManager.Options.OptionsChanged -= Options_OptionsChanged;
                if (codeEditor != null)
                {
                    ((Control)codeEditor).Enter -= OnEnterCodeEditor;

                    // The Parsed handler is attached in CreateCodeEditor only for project items,
                    // so removal is tried only when the projects module is registered. Removing a
                    // handler that was never added has no effect.
                    if (ServiceManager.Modules.IsModuleRegistered(CommonModules.ProjectsGuid) &&
                        codeEditor.EditorSource != null)                    
                        codeEditor.EditorSource.Parsed -= new EventHandler(EditorSource_Parsed);
                    
                    if (this.adapterMultiHelper != null)
                    {
                        this.adapterMultiHelper.Dispose();
                        this.adapterMultiHelper = null;
                    }
                    codeEditor = null;
                }

                // The Enter handler was attached in CreateViewControl when the Data view control
                // was created.
                IDocumentView dataView = Views.Find("Data");
                if (dataView != null && dataView.Control != null)
                {
                    ((Control)dataView.Control).Enter -= OnEnterDataView;
                }
                // Detaching the events before disposing means results or completion raised late by
                // the executor no longer reach this document.
                if (sqlExecutor != null)
                {
                    sqlExecutor.ShowData -= ShowData;
                    sqlExecutor.BeforeShowData -= sqlExecutor_BeforeShowData;
                    sqlExecutor.Done -= ExecuteDone;
                    sqlExecutor.Dispose();
                    sqlExecutor = null;
                }
            }

            base.Dispose(disposing);
        }

        #region ICodeEditorDocument Members

        /// <summary>
        /// Gets or sets the code editor text.
        /// </summary>
        public string Text
        {
            // Reads straight from the editor, which holds the only copy of the text.
            get { return codeEditor.Text; }
            set
            {
                // Loading is marked so that OnTextChanged does not treat this assignment as a user
                // edit. The finally block lowers the counter even if UpdateTextEditor throws.
                BeginLoading();
                try
                {
                    UpdateTextEditor(value);

                    // Markers are replayed only after the text is in place, because
                    // CreateErrorMarkerInternal drops errors whose line is beyond the editor's
                    // line count.
                    if (createErrorMarkers)
                    {
                        // The error list is shared, so it is locked through its SyncRoot while it
                        // is walked by index.
                        lock (ServiceManager.ErrorList.SyncRoot)
                        {
                            for (int i = 0; i < ServiceManager.ErrorList.Count; i++)
                            {
                                IError error = ServiceManager.ErrorList[i];
                                CreateErrorMarker(error);
                            }
                        }
                        createErrorMarkers = false;
                    }

                    // The editor now holds exactly the loaded text, so no user change is pending.
                    textModifiedByUser = false;
                }
                finally
                {
                    EndLoading();
                }
            }
        }

        #endregion

        /// <summary>
        /// The base property is assigned first so that the three updates below see the new project:
        /// the completion helper, the scopes and the editor's server information.
        /// </summary>
        public override IHierarchy Hierarchy
        {
            set
            {
                base.Hierarchy = value;
                UpdateCodeEditor();
                UpdateLegalScopes();
                SetEditorServerInformation(codeEditor);
            }
        }

        /// <summary>
        /// Reading this property creates the executor if none exists yet.
        /// </summary>
        public IAsyncSqlOperation AsyncSqlOperation
        {
            get { return SqlExecutor; }
        }

        /// <summary>
        /// Gets or sets the database name.
        /// </summary>
        /// <value>The database name.</value>
        public override string DatabaseName
        {
            // The executor's database overrides the connection's. With connection database "A" and
            // executor database "B" the result is "B", with an empty executor database it is "A",
            // and without a connection it is empty. Reading it can create the executor, and the
            // setter always throws.
            get
            {
                if (ConnectionSupport == null)
                    return String.Empty;
                else if (String.IsNullOrEmpty(SqlExecutor.Database))
                    return ConnectionSupport.Database;
                else
                    return SqlExecutor.Database;
            }
            set { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// Fallback that UpdateSourceScriptState uses when neither the argument nor the project
        /// configuration supplies a database name. Subclasses can override it.
        /// </summary>
        protected virtual string DefaultDatabase => "FC7E87D4-D48E-47A1-B2DE-5F801EFB786B";
        

        /// <summary>
        /// Used by GetDataWindow both to decide whether the Data view is shown and as an argument
        /// to the shared data window lookup.
        /// </summary>
        protected virtual bool CanAutoOpenData
        {
            get { return true; }
        }

        protected bool IsLoading
        {
            get { return loadingLock > 0; }
        }

        /// <summary>
        /// Last fallback in GetDefaultOwners when neither the script state nor an open connection
        /// gives a database.
        /// </summary>
        protected virtual string GetDefaultOwnerName()
        {
            return "FC7E87D4-D48E-47A1-B2DE-5F801EFB786B";
        }


        /// <summary>
        /// Clearing first keeps repeated calls from adding duplicates. Without a connection scope
        /// moniker the list is just the project path or moniker, then the container id.
        /// </summary>
        protected void UpdateLegalScopes()
        {
            legalScopes.Clear();

            if (!String.IsNullOrEmpty(ActiveScope))
                legalScopes.Add(ActiveScope);

            if (ConnectionSupport != null)
            {
                if (ZalbeLiaUtils.CanGetConnectionScopeMoniker(ConnectionSupport.Provider))
                    legalScopes.Add(ZalbeLiaUtils.GetConnectionScopeMoniker(this.ConnectionSupport));
            }

            legalScopes.Add(Container.Id.ToString());
        }

        /// <summary>
        /// The helper is created at most once, and only if the container can resolve it. Later
        /// calls from the Hierarchy setter do nothing once it exists.
        /// </summary>
        private void UpdateCodeEditor()
        {
            if (codeEditor == null)
                return;

            if (adapterMultiHelper == null && Container.IsRegistered<IZalbeLiaWindowMultiHostHelper>())
            {
                // The resolved helper receives the editor and this document. Its adapters are
                // built next, and the scopes are rebuilt after that.
                adapterMultiHelper = Container.Resolve<IZalbeLiaWindowMultiHostHelper>(codeEditor, this);
                this.getMultiHelperHelpers();
                UpdateLegalScopes();
            }
        }

        /// <summary>
        /// Gives the helper the project's scope provider when the document belongs to a database
        /// project, and null otherwise.
        /// </summary>
        private void getMultiHelperHelpers()
        {
            if (this.adapterMultiHelper != null)
            {
                var project = this.Hierarchy as IDbProject;
                if (project != null)
                {
                    this.adapterMultiHelper.CreateAdapterHelpers(project.ScopeProvider);
                }
                else
                {
                    this.adapterMultiHelper.CreateAdapterHelpers(null);
                }
            }
        }

        /// <summary>
        /// A file item of a database project takes its server information from the project's active
        /// configuration. Any other document takes it from its connection, and with neither the
        /// editor is left unchanged.
        /// </summary>
        protected void SetEditorServerInformation(ICodeEditor editor)
        {
            if (editor != null)
            {
                var project = this.Hierarchy as IDbProject;
                if (project != null && this.Item is FileItem)
                {
                    (editor.EditorSource as IDbEditorSource)
                        .ServerInformation = (IServerInformation)project.Configurations.ActiveConfiguration;
                }
                else if (ConnectionSupport != null)
                {
                    (editor.EditorSource as IDbEditorSource).ServerInformation = ConnectionSupport.ServerInformation;
                }
            }
        }
 
        #region IDocument Members

        /// <summary>
        /// A running execution is cancelled on close unless this document is being debugged. The
        /// executor's navigation flag and moniker are then cleared so it no longer refers to this
        /// document.
        /// </summary>
        public override void OnClosing()
        {
            base.OnClosing();
            
            if (sqlExecutor != null)
            {
                if (!sqlExecutor.IsDone && !IsDocumentDebugging(Moniker))
                {
                    CancelExecution();
                    sqlExecutor.NavigateToError = false;
                    sqlExecutor.Moniker = String.Empty;
                }
                // The error provider is detached even when execution has already finished.
                sqlExecutor.ErrorProvider = null;
            }

            if (codeEditor != null)
            {
                // Markers go with the document, and its entries are removed from the error list
                // service when that service is loaded.
                codeEditor.Markers.RemoveAll();
            }

            ServiceManager.TryGetService<IErrorListService>()?.RemoveErrors(this);
        }

        /// <summary>
        /// Saving while a script still runs needs the user's consent unless the document is being
        /// debugged. A "no" answer throws OperationCanceledException, which aborts the save.
        /// </summary>
        public override void OnSaving(ref SaveOptions saveOptions)
        {
            base.OnSaving(ref saveOptions);
            if ((sqlExecutor != null) &&
                !sqlExecutor.IsDone && !sqlExecutor.CancelRequested)
            {
                if (!ServiceManager.IsServiceLoaded<IDebuggerService>() || !ServiceManager.Debugger.IsDocumentDebugging(this.Moniker))
                {
                    if (!ServiceManager.Messages.AskQuestion(null, SR.SqlDocument_CloseExecuting))
                        throw new OperationCanceledException();
                }
            }
        }

        #endregion

        /// <summary>
        /// Uses this document's own editor. AddError forwards errors for other monikers to the
        /// owning document's override.
        /// </summary>
        public virtual void CreateErrorMarker(IError error)
        {
            CreateErrorMarker(error, codeEditor);
        }

        /// <summary>
        /// The executor is cancelled first, then every view control that is still busy, such as a
        /// data view still fetching rows.
        /// </summary>
        protected virtual void CancelExecution()
        {
            this.SqlExecutor.Cancel();
            foreach (IDocumentView view in this.Views)
            {
                ICancellable control = view.Control as ICancellable;
                if ((control != null) && control.IsBusy)
                {
                    control.Cancel();
                }
            }
        }

        protected void BeginLoading()
        {
            // Each call must be matched by EndLoading, usually in a finally block, or IsLoading
            // stays true and user edits are no longer noticed.
            loadingLock++;
        }

        protected void EndLoading()
        {
            loadingLock--;
        }

        /// <summary>
        /// A null error is reported to analytics with the current stack trace and dropped.
        /// Otherwise the work moves to the UI thread when required. BeginInvoke returns at once, so
        /// the marker appears later.
        /// </summary>
        protected void CreateErrorMarker(IError userError, ITextEditor textEditor)
        {
            var dispatcher = ServiceManager.SyncInvoke;

            if (userError == null)
            {
                ServiceManager.Analytics.Track("EmptyUserError", new object[] { System.Environment.StackTrace });
                return;
            }

            if (dispatcher != null &&
                dispatcher.InvokeRequired)
            {
                dispatcher.BeginInvoke(new Action<IError, ITextEditor>(CreateErrorMarkerInternal), new object[] { userError, textEditor });
            }
            else
            {
                CreateErrorMarkerInternal(userError, textEditor);
            }
        }

        private void CreateErrorMarkerInternal(IError userError, ITextEditor textEditor)
        {
            // With underlining switched off no marker is ever built, whoever the caller is.
            if (!this.compileSyntaxCheck)
            {
                return;
            }

            // An error that has no provider and carries this document's moniker is adopted, so its
            // navigation and removal reach this document.
            if (userError.ErrorProvider == null && userError.Moniker == Moniker)
                userError.ErrorProvider = this;
            // Error lines and columns are 1-based. Messages, lines outside 1 through the editor's
            // line count, columns below 1 and errors for another moniker are all skipped.
            if (textEditor == null ||
                userError.Category == ErrorCategory.Message ||
                userError.Line <= 0 || userError.Line > textEditor.LinesCount ||
                userError.Column <= 0 ||
                !MiscUtils.CompareMonikers(userError.Moniker, Moniker))
                return;

            List<ITextMarker> markersToShow = new List<ITextMarker>();
            ITextMarker marker = null;
            // With no span, the underline covers the dotted identifier that starts at the error's
            // column.
            if (userError.Span.IsEmpty)
            {
                // GetLine takes a 0-based index, hence the minus one.
                string line = textEditor.GetLine(userError.Line - 1);
                if (line == null)
                {
                    Devart.Shell.ServiceManager.Analytics.Track("ErrorMonikerNullTextLine", "userError.Span.IsEmpty");
                    return;
                }

                // A column past the end of the line falls back to lexing the whole line from
                // position 0. For example, column 30 on a 20-character line gives a start of 0.
                int startPositionInner = userError.Column > line.Length ? 0 : userError.Column - 1;
                int substringStart = startPositionInner;
                // Blanks are omitted, so the first token may start after leading spaces of the
                // substring.
                Lexer lex = new Lexer(line.Substring(startPositionInner), LexerBehavior.OmitBlank);
                Token token = lex.GetNextToken();
                // When lexing starts at column 0, the underline start moves to the first token.
                // For "   foo" with column 1 the start becomes 3. substringStart stays 0, so the
                // end offset is unaffected.
                if (startPositionInner == 0 && startPositionInner < token.StartPosition)
                    startPositionInner = token.StartPosition;

                // go to the end of identificator
                while (token.Type == TokenType.Identifier ||
                    ((token.Type == TokenType.Symbol) && ((char)token.Value == '.')))
                    token = lex.GetNextToken();

                // The loop stops on the first token after the dotted name. Stepping back one token
                // gives the last identifier or dot, whose end closes the underline; for "dbo.tbl
                // x" that is the end of "tbl".
                token = lex.PeekPreviousToken();
                TextMarkerType markerType = TextMarkerType.Error;
                // Warning and Information keep their kind. Every other category, including Error
                // and CriticalError, is drawn as an error.
                switch (userError.Category)
                {
                    case ErrorCategory.Warning:
                        markerType = TextMarkerType.Warning;
                        break;
                    case ErrorCategory.Information:
                        markerType = TextMarkerType.Information;
                        break;
                    default:
                        markerType = TextMarkerType.Error;
                        break;
                }

                // Token positions are relative to the substring, so adding the substring's start maps
                // the end back to the line. For example, column 5 gives a start of 4, and a token
                // ending at 7 gives an underline from 4 to 11 on that line.
                marker = textEditor.Markers.Add(markerType, new TextSpan(startPositionInner, userError.Line - 1,
                    substringStart + token.EndPosition, userError.Line - 1));
                if (marker != null)
                    markersToShow.Add(marker);
            }
            else
            {
                // In this branch the default is Information: only Error and CriticalError become
                // error markers, unlike the empty-span branch, where unknown categories become
                // errors.
                TextMarkerType markerType = TextMarkerType.Information;
                if (userError.Category == ErrorCategory.Warning)
                {
                    markerType = TextMarkerType.Warning;
                }
                else if (userError.Category == ErrorCategory.Error || userError.Category == ErrorCategory.CriticalError)
                {
                    markerType = TextMarkerType.Error;
                }

                // Moves the 1-based span one line and one column back to the editor's 0-based
                // coordinates.
                TextSpan normSpan = userError.Span.Shift(-1, -1);
                // A span with height 0 lies on one line and needs a single marker.
                if (normSpan.Size.Height == 0)
                {
                    marker = textEditor.Markers.Add(markerType, normSpan);
                    if (marker != null)
                        markersToShow.Add(marker);
                }
                else
                {
                    for (int i = 0; i <= normSpan.Size.Height; i++)
                    {
                        Point startPos;
                        Size size;
                        marker = null;
                        if (i == 0)
                        {
                            // The first line is marked from the span's left column to the end of
                            // that line.
                            startPos = new Point(normSpan.Left, normSpan.Top);
                            string line = textEditor.GetLine(normSpan.Top);
                            if (line == null)
                            {
                                Devart.Shell.ServiceManager.Analytics.Track("ErrorMonikerNullTextLine", string.Format("line number: {0}", i));
                            }
                            else
                            {
                                size = new Size(line.Length - normSpan.Left, 0);
                                marker = textEditor.Markers.Add(markerType, new TextSpan(startPos.X, startPos.Y, startPos.X + size.Width, startPos.Y + size.Height));
                            }
                        }
                        else if (i == normSpan.Size.Height)
                        {
                            // The last line is marked from column 0 up to Left plus Width. With
                            // Left 5 and Width 3 it ends at column 8.
                            startPos = new Point(0, normSpan.Top + i);
                            size = new Size(normSpan.Left + normSpan.Size.Width, 0);
                            marker = textEditor.Markers.Add(markerType, new TextSpan(startPos.X, startPos.Y, startPos.X + size.Width, startPos.Y + size.Height));
                        }
                        else
                        {
                            // Lines between the first and the last are marked in full.
                            startPos = new Point(0, normSpan.Top + i);
                            string line = textEditor.GetLine(normSpan.Top + i);
                            if (line == null)
                            {
                                Devart.Shell.ServiceManager.Analytics.Track("ErrorMonikerNullTextLine", string.Format("line number: {0}", i));
                            }
                            else
                            {
                                size = new Size(line.Length, 0);
                                marker = textEditor.Markers.Add(markerType, new TextSpan(startPos.X, startPos.Y, startPos.X + size.Width, startPos.Y + size.Height));
                            }
                        }

                        // When a line cannot be read, marker is null, so nothing is added on this
                        // pass.
                        if (marker != null)
                            markersToShow.Add(marker);
                    }
                }
            }

            // Every marker built for the error shows the error's description as its tooltip.
            foreach (var iterMarker in markersToShow)
            {
                iterMarker.ToolTip = userError.Description;
            }

            // Stored on the error so that OnRemoveError and ChangeTxtErrorListState can later
            // delete exactly these markers.
            userError.Markers.AddRange(markersToShow);
        }
        #region ISqlDocument Members

        /// <summary>
        /// Created on first access through the container, then wired by OnSqlExecutorCreated.
        /// Getters such as DatabaseName and AsyncSqlOperation therefore create it too.
        /// </summary>
        public ISqlExecutor SqlExecutor
        {
            get
            {
                if (sqlExecutor == null)
                {
                    sqlExecutor = Container.Resolve<ISqlExecutor>();
                    OnSqlExecutorCreated();
                }
                return sqlExecutor;
            }
        }

        /// <summary>
        /// Copies name, moniker and connection into the executor, makes this document its error
        /// provider and subscribes to the three events that Dispose later detaches. Overrides
        /// should call the base method to keep that wiring.
        /// </summary>
        protected virtual void OnSqlExecutorCreated()
        {
            sqlExecutor.Name = Name;
            sqlExecutor.Moniker = Moniker;
            sqlExecutor.ConnectionSupport = ConnectionSupport;
            sqlExecutor.ErrorProvider = this;
            sqlExecutor.ShowData += ShowData;
            sqlExecutor.BeforeShowData += sqlExecutor_BeforeShowData;
            sqlExecutor.Done += ExecuteDone;
        }

        /// <summary>
        /// Results go to the shared data window only when all four hold: not text mode, no visible
        /// Data view, a starting view other than Data, and the RedirectToDataWindow option on.
        /// </summary>
        protected virtual bool RedirectToDataWindow
        {
            get
            {
                IDocumentView dataView = Views.Find("Data");
                bool redirect = (bool)ServiceManager.Options.GetValue("Document", "RedirectToDataWindow");
                if (!textMode && (dataView == null || !dataView.Visible) && (InitialView != "Data") && redirect)
                    return true;

                return false;
            }
        }

        protected static bool IsDebugging
        {
            get { return ServiceManager.IsServiceLoaded<IDebuggerService>() && ServiceManager.Debugger.IsStarted(); }
        }

        /// <summary>
        /// True for this moniker's debug session, and also for any data break or suspended
        /// execution, whichever document is being debugged.
        /// </summary>
        protected static bool IsDocumentDebugging(string moniker)
        {
            return IsDebugging &&
                (ServiceManager.Debugger.IsDocumentDebugging(moniker) ||
                    ServiceManager.Debugger.Status == DebugStatus.DataBreak ||
                    ServiceManager.Debugger.Status == DebugStatus.ExecutionSuspended);
        }

        /// <summary>
        /// Execution needs only a connection here. Subclasses can add conditions.
        /// </summary>
        public virtual bool CanExecute()
        {
            return ConnectionSupport != null;
        }

        /// <summary>
        /// Create a controls that is shown on a specified view.
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public override IDocumentViewControl CreateViewControl(IDocumentView view)
        {
            // The Code view reuses the editor made in the constructor instead of making a new
            // control. The Data view gets a fresh data view from the service with an Enter
            // handler, and any other view name gets null.
            if (view.Name == "Code")
            {
                firstTextViewOpen = true;
                return codeEditor as IDocumentViewControl;
            }
            else if (view.Name == "Data")
            {
                IDataViewService service = ServiceManager.GetService<IDataViewService>();
                IDataView dataViewControl = service.CreateDataView(view);
                IDocumentViewControl control = dataViewControl as IDocumentViewControl;
                ((Control)dataViewControl).Enter += OnEnterDataView;
                return control;
            }
            return null;
        }

        /// <summary>
        /// Main method for text updating. 
        /// </summary>
        /// <param name="text">Set to codeEditor</param>
        protected virtual void UpdateTextEditor(string text)
        {
            // Virtual so subclasses can change how text reaches the editor. The Text setter calls
            // it while loading is marked.
            codeEditor.Text = text;
        }

        /// <summary>
        /// Starts a query execution.
        /// </summary>
        public void StartExecution()
        {
            // Runs from the first page, with page offset 0.
            StartExecution(0);
        }

        /// <summary>
        /// Presents the execution results.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="recordsAffected">The total number of the records that are affected by command execution.</param>
        /// <param name="newResultSet">The new result set.</param>
        public void ProcessBatchExecutionResults(IDbCommand command, int recordsAffected, IDataReader newResultSet)
        {
            // A data window is requested as if data is present. Without one the method returns and
            // the reader is left unread.
            IDataView dataWindow = GetDataWindow(true, false);
            if (dataWindow == null)
                return;

            IDbDataTable data = Container.Resolve<IDbDataTable>();
            // The command is cloned so the data table holds its own copy as its select command.
            data.SelectCommand = (IDbCommandExtension)((ICloneable)command).Clone();
            data.GetInfo().Schema = newResultSet.GetSchemaTable();
            // Refresh is off because the rows come from a reader that has already been produced
            // and cannot be run again.
            data.GetInfo().CanRefreshData = false;
            data.GetInfo().DataConnectionSupport = ConnectionSupport;
            data.GetInfo().InitialEditorMode = DataEditorInitialMode.ViewData;
            data.RetrieveAutoIncrementSeed = false;
            // The reader must be opened before Fill. The filled table is then added to the window
            // as another result set.
            data.Open(newResultSet);
            data.Fill();
            dataWindow.AddResultSet((DataTable)data);
        }

        /// <summary>
        /// Shows the data obtained after queries execution.
        /// </summary>
        /// <param name="dataTables">Data to be shown.</param>
        public void ShowData(IList<DataTable> dataTables)
        {
            // The flag is cleared in finally even if showing fails. Any call, including the null
            // one before data arrives, marks the document as having had data.
            try
            {
                showingDataAfterExecute = true;
                InternalShowData(dataTables);
            }
            finally
            {
                neverHasData = false;
                showingDataAfterExecute = false;
            }
        }

        public void ShowData(object sender, ShowDataEventArgs e)
        {
            // Adapts the executor's ShowData event to the list overload.
            ShowData(e.Tables);
        }

        private void sqlExecutor_BeforeShowData(object sender, EventArgs e)
        {
            // Passing null makes InternalShowData put the Data view into its waiting state until
            // ExecuteDone clears it. When results are redirected, GetDataWindow returns null and
            // nothing happens.
            ShowData(null);
        }

        /// <summary>
        /// A read-only editor is never marked modified, but clearing the flag always reaches it.
        /// The base method is called in every case.
        /// </summary>
        public override void SetModified(bool modified)
        {
            if (codeEditor != null)
            {
                if (!(codeEditor.ReadOnly && modified))
                    codeEditor.Modified = modified;
            }
            base.SetModified(modified);
        }

        protected virtual bool CanActivateData()
        {
            // Reads the option that decides whether showing results also gives the data view
            // focus.
            return ((bool)ServiceManager.Options.GetValue("Document", "ActivateDataEditor"));
        }

        /// <summary>
        /// Takes paginal options from options tree.
        /// </summary>
        protected void GetPaginalOptions(int pageOffset)
        {
            // Uses the configured default page length as the fallback.
            GetPaginalOptions(pageOffset, true);
        }

        protected void GetPaginalOptions(int pageOffset, bool takeDefaultPageLength)
        {
            // The page offset is always stored, even when no page length is chosen below.
            SqlExecutor.PageOffset = pageOffset;

            // No page length is chosen while the main window is disabled.
            if (!UnsafeNativeMethods.IsWindowEnabled(ServiceManager.MainWindow.Handle))
            {
                return;
            }

            // A page length is chosen only before the first data is shown. After that the executor
            // keeps whatever length it already has.
            if (neverHasData)
            {
                IDataView dataView = Views.Find("Data").Control as IDataView;
                if (dataView == null)
                {
                    IDataViewService service = ServiceManager.GetService<IDataViewService>();
                    // Without a Data view control, a redirected shared data window in paginal mode
                    // supplies the length first.
                    if ((bool)ServiceManager.Options.GetValue("Document", "RedirectToDataWindow") && service.DefaultDataView != null && service.DefaultDataView.PaginalMode)
                    {
                        SqlExecutor.PageLength = service.DefaultDataView.PageLength;
                        return;
                    }

                    // Otherwise the data editor's default length applies when paginal mode is on
                    // and the caller asked for it.
                    if (takeDefaultPageLength &&
                        ((bool)ServiceManager.Options.GetValue("DataEditor", "PaginalMode")))
                    {
                        SqlExecutor.PageLength = (int)ServiceManager.Options.GetValue("DataEditor", "PageLength");
                        return;
                    }
                }
                else if (dataView.PaginalMode)
                {
                    SqlExecutor.PageLength = dataView.PageLength;
                }
            }
        }

        /// <summary>
        /// Shows the data obtained after queries execution.
        /// </summary>
        /// <param name="dataTables">Data to be shown.</param>
        protected virtual void InternalShowData(IList<DataTable> dataTables)
        {
            // A non-null list counts as data only when none of its entries is null, and an empty
            // list counts as data. [t1, null] gives hasData false and noTables false, while null
            // gives noTables true.
            bool hasData = dataTables != null && dataTables.All(t => t != null);
            bool noTables = dataTables == null;
            IDataView dataWindow = GetDataWindow(hasData, noTables);
            if (dataWindow == null)
                return;

            // A null list marks the window as waiting for data that will arrive later, and a list
            // is displayed at once.
            if (dataTables != null)
                dataWindow.ViewData(dataTables);
            else
                dataWindow.WaitingForExternalData = true;
        }
        #endregion

        protected override void AssignConnectionSupport(IDataConnectionSupport value, bool force)
        {
            // The base method assigns the connection first, so the server information and
            // repository updates below use the new value.
            base.AssignConnectionSupport(value, force);

            if (codeEditor != null)
            {
                IDbEditorSource source = codeEditor.EditorSource as IDbEditorSource;

                // Replacing ServerInformation
                UpdateSourceServerInformation(source);
                // Assigning ConnecionSupport to parser
                IDbDeclarationRepository repository = source?.Obsolete?.Repository;

                // Parsing is done here unless the projects module owns it, which means the module
                // is registered, the repository already has a connection, and the document is a
                // file item of a project. In every other case the repository gets the connection
                // and the source is reparsed.
                if (!ServiceManager.Modules.IsModuleRegistered(CommonModules.ProjectsGuid) ||
                    (repository != null && repository.ConnectionSupport == null) ||
                        !(Hierarchy is IProject) || !(Item is FileItem))
                {
                    if ( repository != null )
                        repository.ConnectionSupport = value != null ? ConnectionSupport : null;

                    source.ParseAsync();
                }
            }
        }

        /// <summary>
        /// With a connection the script state is brought up to date using DatabaseName as well.
        /// Without one the server information is cleared.
        /// </summary>
        private void UpdateSourceServerInformation(IDbEditorSource source)
        {
            if (ConnectionSupport != null)
            {
                UpdateSourceScriptState(source, this.DatabaseName);
                source.ServerInformation = ConnectionSupport.ServerInformation;
            }
            else
            {
                source.ServerInformation = null;
            }
        }

        private IDataView GetDataWindow(bool hasData, bool noTables)
        {
            //don't use BringToFront() and Show() methods because they needs one more call to show the window
            // and data grid with resultset won't be shown in correct size for the first time
            IDataView result = null;
            // Redirection applies only to real tables. A null list gets no window, so nothing
            // waits, and a list containing nulls falls through to this document's own Data view.
            if (RedirectToDataWindow)
            {
                if (noTables)
                    return null;

                if (hasData)
                    result = SytaTorUtils.TryGetDataWindow(!CanActivateData(), CanAutoOpenData);
            }

            if (result != null)
                return result;

            IDocumentView view = Views.Find("Data");
            if (view == null)
            {
                return null;
            }
            // The view's control is created on demand. If the document has no window, the control
            // stays null and so does the result.
            if (view.Control == null)
            {
                Window?.CreateView(view);
            }

            // The view is shown only when auto-opening is allowed, and it gets focus only when the
            // activate option is on.
            if (CanAutoOpenData && Window != null)
                Window.ShowView(view, CanActivateData());

            return (IDataView)view.Control;
        }

        /// <summary>
        /// Called when the source code was modified by user.
        /// </summary>
        protected virtual void OnUserTextChange()
        {
        }

        /// <summary>
        /// Writes the text to a hidden temporary file in the target's directory, then copies it
        /// over the target, so a failure during writing leaves the target's old content in place.
        /// </summary>
        protected void SaveText(string targetFilePath, Action<TextWriter> writeText, Encoding encoding)
        {
            StreamWriter writer = null;
            int attempts = 0;
            Exception exception = null;

            try
            {
                // The target is first opened in append mode, up to three times, only to check that
                // it can be written. This changes no content but creates an empty target if none
                // exists. After three IOExceptions the last one is rethrown.
                while (attempts < 3)
                {
                    try
                    {
                        writer = new StreamWriter(targetFilePath, true);
                        exception = null;
                        break;
                    }
                    catch (IOException exc)
                    {
                        attempts++;
                        exception = exc;
                    }
                }

                if (exception != null)
                    throw exception;
            }
            finally
            {
                if (writer != null)
                    writer.Dispose();
            }

            // The temporary name is built from the target's base name with the .tmp extension and
            // made unique within the directory.
            string directoryPath = Path.GetDirectoryName(targetFilePath);
            string tempFile = directoryPath + Path.DirectorySeparatorChar +
                FileUtils.GetUniqueFileName(Path.GetFileNameWithoutExtension(targetFilePath), TempFileExtension);

            bool written = false;
            try
            {
                writer = new StreamWriter(tempFile, false, encoding);
                File.SetAttributes(tempFile, FileAttributes.Hidden);
                writeText(writer);
                written = true;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Dispose();
                    // The target's original attributes are read before the copy and restored after
                    // it, so the temporary file's Hidden flag does not carry over. The temporary
                    // file is then deleted.
                    if (written && File.Exists(targetFilePath))
                    {
                        FileAttributes attributes = File.GetAttributes(targetFilePath);
                        File.Copy(tempFile, targetFilePath, true);
                        File.SetAttributes(targetFilePath, attributes);
                        File.Delete(tempFile);
                    }
                    else if (written)
                    {
                        // Taken when the target does not exist at this point, in which case the
                        // temporary file simply becomes the target.
                        File.Move(tempFile, targetFilePath);
                    }
                }
            }
        }

        /// <summary>
        /// Brings the parser's script state up to date and reports whether a reparse is needed.
        /// True means the state changed, and the source is then marked dirty.
        /// </summary>
        protected bool UpdateSourceScriptState(IDbEditorSource source, string newDb )
        {
            // AnsiQuotes is copied from the server only while the connection is open and the
            // server supports that property.
            if (ConnectionSupport != null && ConnectionSupport.IsOpen &&
                ConnectionSupport.ServerInformation.IsPropertySupported("AnsiQuotes"))
                source.ScriptState.AnsiQuotes = (bool)ConnectionSupport.ServerInformation.GetProperty("AnsiQuotes");

            var project = Hierarchy as IDbProject;
            // In a database project the argument is ignored. The configuration's
            // TargetDatabaseName wins, then DatabaseName, and DefaultDatabase if both are empty.
            if (project != null)
            {
                newDb = (string)project.Configurations.ActiveConfiguration.GetProperty("TargetDatabaseName");
                if (string.IsNullOrEmpty(newDb) && !string.IsNullOrEmpty(this.DatabaseName))
                    newDb = this.DatabaseName;
            }

            if (string.IsNullOrEmpty(newDb))
                newDb = DefaultDatabase;

            // Nothing changes when both the database and the server version match. For example,
            // state "A" with newDb "A" and the same version returns false. Without a connection
            // only the database is compared.
            if (source.ScriptState.Database == newDb &&
                (ConnectionSupport == null || source.ScriptState.ServerVersion == ConnectionSupport.ServerVersion))
                return false;

            codeEditor.EditorSource.IsDirty = true;

            source.ScriptState.Database = newDb;
            if (ConnectionSupport != null)
                source.ScriptState.ServerVersion = ConnectionSupport.ServerVersion;

            // The repository's current database follows the script state so lookups resolve names
            // in the same database.
            IDbDeclarationRepository repository = (codeEditor.EditorSource as IDbEditorSource)?.Obsolete?.Repository;

            if (repository != null)
                repository.CurrentDatabase = newDb;

            return true;
        }

        protected override void OnConnectionSupportStateChanged(object sender, EventArgs e)
        {
            base.OnConnectionSupportStateChanged(sender, e);


            // Runs only once the connection is open. The database comes from the executor when one
            // exists and from the connection otherwise, and the source is reparsed only if the
            // script state changed.
            if ((this.codeEditor != null) &&
                (this.codeEditor.EditorSource != null) &&
                ConnectionSupport.IsOpen)
            {
                IDbEditorSource source = this.codeEditor.EditorSource as IDbEditorSource;

                if (source != null && UpdateSourceScriptState(source,
                    sqlExecutor == null ? ConnectionSupport.Database : sqlExecutor.Database))
                    source.ParseAsync();

                // While code completion is attached, the server scope is registered for that same
                // database.
                if (this.adapterMultiHelper != null)
                    ZalbeLiaUtils.AddServerScope(this.ConnectionSupport, this.sqlExecutor == null ? this.ConnectionSupport.Database : this.sqlExecutor.Database);
            }
        }

        protected virtual void OnCodeEditorEnter()
        {
        }

        protected virtual void OnDataViewEnter()
        {
        }

        private void CreateCodeEditor()
        {
            // The editor is created inside codeView. The code below treats it as a code editor
            // without checking for null.
            codeEditor = ServiceManager.TextEditors.CreateEditor(TextEditorType.Xml, codeView) as ICodeEditor;

            codeEditor.SetProperty("Inplaced", false);
            codeEditor.SetProperty("BorderVisible", false);

            codeEditor.SetProperty("AllowBraceMatching", false);
            ((Control)codeEditor).Enter += OnEnterCodeEditor;
            codeEditor.TextChanged += OnTextChanged;
            bool eventsHandlerCreated = false;
            var project = Hierarchy as IDbProject;
            // The editor is wired to a project only when the hierarchy is a database project and
            // the document has an item.
            eventsHandlerCreated = (project != null && Item != null);

            ILanguageService service = ServiceManager.GetService<ILanguageService>();
            // The language service attaches the editor source, which is read back as a database
            // source below.
            service.CreateEditorSource(codeEditor);
            IDbEditorSource source = codeEditor.EditorSource as IDbEditorSource;
            UpdateSourceServerInformation(source);
            UpdateCodeEditor();

            // For project items, the first Text assignment later replays the error list into
            // markers.
            createErrorMarkers = eventsHandlerCreated;
            if (eventsHandlerCreated && source.Obsolete != null)
            {
                // The project's repository and parse notifications are used, so
                // EditorSource_Parsed can refresh the project node after each parse.
                source.Obsolete.Repository = project.Repository;
                source.ErrorProvider = project;
                source.Parsed += new EventHandler(EditorSource_Parsed);
            }

            // Runs after the project was made error provider. The default implementation replaces
            // it with this document, and an override can keep the project.
            SetErrorProvider(source);

            // Outside a project the repository takes the document's own connection.
            if (!eventsHandlerCreated && ConnectionSupport != null)
            {
                if (source != null && source.Obsolete.Repository != null)
                    source.Obsolete.Repository.ConnectionSupport = ConnectionSupport;
            }
        }

        /// <summary>
        /// Virtual hook that chooses who receives the parser's errors. By default that is this
        /// document.
        /// </summary>
        protected virtual void SetErrorProvider(IDbEditorSource source)
        {
            source.ErrorProvider = this;
        }

        private void EnsureEditorCreated()
        {
            // Keeps debugging from starting on a document whose editor was never created or has
            // already been released.
            if (codeEditor == null)
                throw new InvalidOperationException("Text editor is not created.");
        }

        private void OnEnterCodeEditor(object sender, EventArgs e)
        {
            OnCodeEditorEnter();
        }

        private void OnEnterDataView(object sender, EventArgs e)
        {
            OnDataViewEnter();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Edits made while text is being loaded by code are not reported as user changes.
            if (!IsLoading)
            {
                textModifiedByUser = true;
                OnUserTextChange();
            }
        }

        protected virtual void ExecuteDone(object sender, AsyncOperationEventArgs e)
        {
            // Ignored while the document is being disposed.
            if (IsDisposing)
                return;
            IDocumentView dataView = Views.Find("Data");
            // Clears the waiting state set through BeforeShowData, but only once the executor
            // reports it is done.
            if (dataView != null && dataView.Control != null && sqlExecutor.IsDone)
            {
                ((IDataView)dataView.Control).WaitingForExternalData = false;
            }
        }

        private void EditorSource_Parsed(object sender, EventArgs e)
        {
            // After each parse the project updates this item's node status and is told that
            // reparsing happened.
            if (this.Hierarchy is IDbProject project && Item != null )
            {
                project.UpdateNodeStatus(Item);
                project.OnReparsed();
            }
        }

        private void Options_OptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            // Only the Language group can switch underlining. The new value is stored, then passed
            // on so markers are built or deleted to match.
            if (ServiceManager.Features.IsAvailable("ZalbeLiaTextEditorAdvanced") && e.OptionGroupId == "Language")
            {
                bool isCompilerUnderliningValue = e.OptionGroup.GetValue<bool>("UnderlineSyntaxErrors");
                if (isCompilerUnderliningValue != this.compileSyntaxCheck)
                {
                    this.ChangeTxtErrorListState(this.compileSyntaxCheck = isCompilerUnderliningValue);
                }
            }

            // When the code completion options change, the server scope is registered again for
            // the current database, provided the connection is open and completion is attached.
            if (codeEditor != null && ConnectionSupport != null && ConnectionSupport.IsOpen && this.adapterMultiHelper != null && e.OptionGroup == ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions"))
            {
                ZalbeLiaUtils.AddServerScope(this.ConnectionSupport, this.DatabaseName);
            }

        }

        /// <summary>
        /// True builds markers for every error in the list, and CreateErrorMarker skips errors of
        /// other documents. False deletes the markers of every error in the list, not only this
        /// document's.
        /// </summary>
        private void ChangeTxtErrorListState(bool takesErrorsFromCompiler)
        {
            // The shared error list is locked for the whole walk.
            lock (ServiceManager.ErrorList.SyncRoot)
            {
            for (int i = 0; i < ServiceManager.ErrorList.Count; i++)
            {
                IError error = ServiceManager.ErrorList[i];
                if (takesErrorsFromCompiler)
                {
                    CreateErrorMarker(error);
                }
                else
                {
                    IList<ITextMarker> markers = error.Markers;
                    if (markers != null)
                    {
                        foreach (ITextMarker marker in markers)
                        {
                            if (marker != null)
                            {
                                marker.Delete();
                            }
                        }
                    }
                }
            }
            }
        }

        protected override void OnConnectionChanged(IDataConnectionSupport oldConnection)
        {
            // Server scope and legal scopes are refreshed only while a code completion helper
            // exists.
            if (adapterMultiHelper != null)
            {
                if (ConnectionSupport != null && ConnectionSupport.IsOpen && codeEditor != null)
                {
                    ZalbeLiaUtils.AddServerScope(ConnectionSupport, ConnectionSupport.Database);
                }

                UpdateLegalScopes();
            }

            // The editor's server information always follows the current connection and becomes
            // null without one.
            IDbEditorSource source = codeEditor?.EditorSource as IDbEditorSource;
            if (source != null)
                source.ServerInformation = ConnectionSupport?.ServerInformation;
        }

        #region Commands management

        public virtual bool CanLaunchDebug
        {
            // Needs Debuggable, which is false unless overridden, plus a connection, an editor
            // source and a non-empty debug id from the language service.
            get { return Debuggable && ConnectionSupport != null && codeEditor != null && codeEditor.EditorSource != null && ServiceManager.GetService<ILanguageService>().GetDebugId((IDbEditorSource)codeEditor.EditorSource, PointExtensions.InvalidPoint) != Guid.Empty; }
        }

        #region IDebugDocument Members


        /// <summary>
        /// Gets the debuggable value.
        /// </summary>
        public virtual bool Debuggable => false;
        #endregion


        #endregion Commands managemen

        #region IErrorProvider Members
     
        public virtual IError AddError(ErrorCategory category, string description, string moniker, object value)
        {
            // A null moniker means the error belongs to this document.
            if (moniker == null)
                moniker = Moniker;

            // The value must be a TextSpan, because it is cast directly.
            HtmlError error = new HtmlError(this, category, description, moniker, (TextSpan)value);
            // Every error goes into the global list. Markers are added only while underlining is
            // on.
            ServiceManager.ErrorList.Add(error);
            if (compileSyntaxCheck)
            {
                if (codeEditor != null && error.Line > 0 && error.Column > 0 &&
                    moniker == Moniker)
                {
                    CreateErrorMarker(error);
                }
                else if (moniker != Moniker)
                {
                    // to mark objects in DB repositories
                    ExecutableDocument document = ServiceManager.Documents.FindDocument(moniker) as ExecutableDocument;
                    if (document != null)
                        document.CreateErrorMarker(error);
                }
            }
            return error;
        }

        public virtual void NavigateToError(IError error)
        {
            if (MiscUtils.CompareMonikers(Moniker, error.Moniker))
            {
                if (Window != null)
                {
                    IDocumentView view = Views.Find("Code");
                    Window.ShowView(view, true);
                    if ((error.Span.Start != Point.Empty) || (error.Span.End != Point.Empty))
                        codeEditor.CaretPosition = new Point(error.Span.Right - 1, error.Span.Bottom - 1);
                }
            }
            else
            {
                // Other documents are opened in their Code view. If no window can be opened a
                // MessageException is thrown, and otherwise that document navigates itself.
                DocumentData data = new DocumentData { View = "Code" };
                IDocumentWindow window = ServiceManager.UIShell.OpenEditor(error.Moniker, Guid.Empty, data, true);
                if (window == null)
                    throw new MessageException(SR.ErrorNavigationFailedExists);

                window.Show();
                if (window.Document is IErrorProvider)
                {
                    ((IErrorProvider)window.Document).NavigateToError(error);
                }
            }
        }

        /// <summary>
        /// Deletes the markers stored on the error, but only while the editor still exists.
        /// </summary>
        public void OnRemoveError(IError error)
        {
            // to mark inner parser errors
            if (codeEditor != null )
            {
                IList<ITextMarker> markers = error.Markers;
                if (markers != null)
                {
                    foreach (var marker in markers)
                    {
                        if (marker != null)
                        {                            
                            marker.Delete();
                        }
                    }
                }
            }
        }

        public bool CanNavigate(IError error)
        {
            // Errors are always navigable; NavigateToError opens the owning document when needed.
            return true;
        }

        #endregion

        #region ICommandTargetHost Members


        public void AddCommandsFilter(ICommandTarget target)
        {
            commandsFilterHelper.AddCommandsFilter(target);
        }

        public void RemoveCommandsFilter(ICommandTarget target)
        {
            commandsFilterHelper.RemoveCommandsFilter(target);
        }

        #endregion

        #region Command Handlers

        protected virtual void ExecuteCurrentUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            // Virtual so subclasses can add conditions to the ExecuteCurrent and ExecuteToCursor
            // update.
            ExecuteCurrent_Update(command, ref status, instance);
        }

        /// <summary>
        /// An update method for the ExecuteCurrent command.
        /// </summary>
        /// <param name="command">The command that is being updated.</param>
        /// <param name="status">The command state.</param>
        /// <param name="instance"></param>
        public void ExecuteCurrent_Update(ICommand command, ref CommandStatus status, object instance)
        {
            // Works on the active editor, which may belong to another document. The command shows
            // only for sources with multiple scripts that are hosted by the main window, and it is
            // enabled only with an empty selection and an owning document that passes
            // QueryDocumentHandleUpdate.
            bool enabled = false;
            bool visible = false;

            if (ServiceManager.TextEditors.ActiveEditor is ICodeEditor editor)
            {
                // prohibit ExecuteCurrent if we suspect the editor is added to GUI by OLE
                visible = !IsProbablyOuterControl(editor) && editor.EditorSource != null && editor.EditorSource.Options.HasFlag(TextEditorOptions.MultipleScripts);

                if (visible)
                    enabled = editor.Selection.IsEmpty &&
                        QueryDocumentHandleUpdate(((IDocumentViewControl)editor)?.DocumentView?.Document as ExecutableDocument);
            }
            else
            {
                visible = false;
            }

            command.Enabled = enabled;
            command.Visible = visible;
        }

        /// <summary>
        /// An execute method for the ExecuteCurrent command.
        /// </summary>
        /// <param name="command">The command that is being executes.</param>
        /// <param name="status"></param>
        /// <param name="instance"></param>
        public static void ExecuteCurrent_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // Finds the script context at the caret for the current statement and runs its text in
            // the document that owns the active editor. An empty or missing context does nothing.
            if (!(ServiceManager.TextEditors.ActiveEditor is ICodeEditor editor) || editor.EditorSource == null)
                return;

            IDbEditorSource source = editor.EditorSource as IDbEditorSource;
            IScriptContext context = source.TryGetScriptContext(editor.CaretPosition, TextAction.ExecuteCurrentStatement);
            if (context != null)
            {
                string text = source.GetText(context, false);
                if (!string.IsNullOrEmpty(text))
                {
                    StartExecutionInCurrentDocument(((IDocumentViewControl)editor)?.DocumentView?.Document, text, context.TextSpan);
                }
            }
        }

        /// <summary>
        /// Runs from the start of the text to the end of the script context at the caret, or to the
        /// caret when there is no context.
        /// </summary>
        private void ExecuteToCursor_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            if (!(ServiceManager.TextEditors.ActiveEditor is ICodeEditor editor))
                return;

            IDbEditorSource source = editor.EditorSource as IDbEditorSource;
            IScriptContext context = source.TryGetScriptContext(editor.CaretPosition, TextAction.ExecuteToCursor);

            Point point = editor.CaretPosition;
            if (context != null)
                point = context.TextSpan.End;

            // Point(0) is the start of the text, so everything before the end point is executed,
            // including earlier statements.
            TextSpan span = new TextSpan(new Point(0), point);
            string sql = editor.GetSpanText(span);

            if (string.IsNullOrEmpty(sql))
                return;

            StartExecutionInCurrentDocument(((IDocumentViewControl)editor)?.DocumentView?.Document, sql, span);
        }

        /// <summary>
        /// Switches code completion on every view control that supports it, along with the helper
        /// change made by the caller.
        /// </summary>
        private void ChangeViewsCodeCompletionState()
        {
            Views.OfType<IDocumentView>()
                .Select(v => v.Control)
                .OfType<ICodeComplitionSupport>()
                .ToList()
                .ForEach(c => c.ChangeState());
        }

        /// <summary>
        /// Works as a toggle. A hosted helper is removed. Otherwise adapters are created, which
        /// does nothing without a helper, and the source is marked dirty.
        /// </summary>
        private void ZalbeLiaHandler(ICommand command, ref CommandStatus status, object instance)
        {
            ChangeViewsCodeCompletionState();

            //handler for ExecutableDocument only
            if (this.adapterMultiHelper != null && this.adapterMultiHelper.IsHosted)
            {
                this.adapterMultiHelper.RemoveAdapterHelpers();
                ServiceManager.Analytics.TrackFeature("DocumentCodeCompletion.Disable");
            }
            else
            {
                this.getMultiHelperHelpers();
                if (this.codeEditor != null && this.codeEditor.EditorSource != null)
                    this.codeEditor.EditorSource.IsDirty = true;

                ServiceManager.Analytics.TrackFeature("DocumentCodeCompletion.Enable");
            }
        }

        /// <summary>
        /// Always visible. It is enabled when the EnableZalbeLia option is on, checked while the
        /// helper is hosted, and its text and tooltip switch between the enable and disable
        /// wording.
        /// </summary>
        private void ZalbeLiaUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            IOptionGroup options = ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions");

            command.Visible = true;
            command.Enabled = command.Visible && options.GetValue<bool>("EnableZalbeLia");
            command.Checked = command.Enabled && this.adapterMultiHelper != null && adapterMultiHelper.IsHosted;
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

        private void Execute_Invoke(ICommand command, ref CommandStatus status, object instance)
        {

            // A selection in the active editor runs just that fragment in the editor's own
            // document. Otherwise this whole document runs from page 0.
            if (ServiceManager.TextEditors.ActiveEditor is ICodeEditor editor &&  !editor.Selection.IsEmpty)
            {
                StartExecutionInCurrentDocument(((IDocumentViewControl)editor)?.DocumentView?.Document, editor.SelectedText, editor.Selection);
            }
            else
                StartExecution();
        }

        protected void Execute_Update(ICommand command, ref CommandStatus status, object instance)
        {
            // Disabled without a connection or while this document is being debugged. The tooltip
            // changes only while the command is enabled.
            bool enabled = CanExecute() && !IsDocumentDebugging(Moniker);
            if (enabled)
            {
                if (ServiceManager.TextEditors.ActiveEditor is ICodeEditor editor && !editor.Selection.IsEmpty)
                {
                    command.ToolTip = CommonServicesSR.ExecuteSelectionCmdToolTip;
                }
                else
                {
                    command.ToolTip = CommonServicesSR.ExecuteCmdToolTip;
                }
            }

            command.Enabled = enabled;
            command.Visible = true;
        }
        private static bool QueryDocumentHandleUpdate(ExecutableDocument document)
        {
            // A null document passes, because StartExecutionInCurrentDocument can then open a new
            // SQL document for the fragment.
            return document == null || (((IExecutableDocument)document).ConnectionSupport != null && document.CanExecute()
                    && !IsDocumentDebugging(document.Moniker));
        }

        /// <summary>
        /// A SQL document runs the fragment itself. Otherwise a new SQL document is created with
        /// the current connectable's provider and connection, filled with the text, shown, marked
        /// modified and started.
        /// </summary>
        private static void StartExecutionInCurrentDocument(IDocument document, string text, TextSpan span)
        {
            try
            {
                ISqlDocument sqlDocument = document as ISqlDocument;
                if (sqlDocument != null)
                {
                    sqlDocument.StartFragmentExecution(text, span);
                }
                else
                {
                    IConnectable connectable = SytaTorUtils.GetConnectable(false);
                    if (connectable != null)
                    {
                        sqlDocument = ServiceManager.Documents.CreateDocument(
                            DocumentUtils.GenerateSqlMoniker(String.Empty, "Code"),
                            new DocumentData {View = "Code"},
                            connectable.ConnectionSupport.Provider) as ISqlDocument;
                        if (sqlDocument == null)
                            return;

                        ((IConnectable)sqlDocument).ConnectionSupport = connectable.ConnectionSupport;
                        // When the connectable is itself a SQL document, its database name is
                        // carried over to the new executor.
                        ISqlDocument connSqlDocument = connectable as ISqlDocument;
                        if (connSqlDocument != null )
                            if (((ExecutableDocument)sqlDocument).SqlExecutor != null)
                                ((ExecutableDocument)sqlDocument).SqlExecutor.Database = ((IConnectable)connSqlDocument).DatabaseName;
                        
                        sqlDocument.Sql = text;
                        ServiceManager.Windows.CreateDocumentWindow(sqlDocument);
                        ((ExecutableDocument)sqlDocument).SetModified(true);
                        ((IQueryExecutableDocument)sqlDocument).StartExecution();
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        private static bool IsProbablyOuterControl(ICodeEditor editor)
        {
            // Walks up the parent chain from the editor's window. The first window with a system
            // menu is taken as its frame, and the editor counts as outer when that frame is not
            // the main window. No such window gives false.
            for (IntPtr hWnd = ((Control)editor).Handle; hWnd != IntPtr.Zero; hWnd = Devart.Common.UnsafeNativeMethods.GetParent(hWnd))
            {
                int style = Devart.Common.UnsafeNativeMethods.GetWindowLong(hWnd, GWL_STYLE);
                if ((style & WS_SYSMENU) != 0)
                {
                    return hWnd != ServiceManager.MainWindow.Handle;
                }
            }
            return false;
        }

        private void Debug_Update(ICommand c, ref CommandStatus s, object e)
        {
            if (IsDebugging)
            {
                // While any debug session runs, the command is disabled through its status, and
                // Visible and Enabled are left as they are.
                s = CommandStatus.Disabled;
            }
            else
            {
                c.Visible = c.Enabled = CanLaunchDebug;
            }
        }

        private void Debug_Invoke(ICommand c, ref CommandStatus s, object e)
        {
            if (IsDebugging)
            {
                s = CommandStatus.Disabled;
            }
            else
            {
                StepKind kind;
                // "Run" maps to Run and "StepOver" to StepOver. Any other registered name, here
                // StepInto, maps to StepIn.
                if (c.Name == "Run")
                    kind = StepKind.Run;
                else
                    kind = c.Name == "StepOver" ? StepKind.StepOver : StepKind.StepIn;
                LaunchDebug(this, kind, PointExtensions.InvalidPoint);
            }
        }

        protected virtual void LaunchDebug(ExecutableDocument document, StepKind initialStepKind, Point runToPoint)
        {
            // The editor check applies to the document passed in, while the open reader check
            // below uses this instance's Data view.
            document.EnsureEditorCreated();
            EnsureNoOpenReader(true);

            if (document.codeEditor != null)
            {
                // A run-to point of InvalidPoint means no cursor target. RunToCursor_Invoke passes
                // the caret instead.
                DebugTarget target = new DebugTarget(Container, GetDebuggerId(document), initialStepKind, runToPoint, DebugTargetType.Document, document);
                ServiceManager.Debugger.StartDebug(target);
            }
        }

        protected void EnsureNoOpenReader(bool clearView = false)
        {
            // Pending edits in the data view are checked, its hold on the connection is released,
            // and the view is cleared on request, before the debugger uses the connection.
            IDataView dataView = Views.Find("Data")?.Control as IDataView;
            if (dataView != null)
            {
                dataView.CheckChanges();
                dataView.EnsureClearConnection();
                if (clearView)
                    dataView.Clear(false);
            }
        }

        public Guid GetDebuggerId(ExecutableDocument document)
        {
            ILanguageService service = ServiceManager.GetService<ILanguageService>();
            // The id is taken for the whole source, with InvalidPoint as the position. An empty
            // Guid means the text cannot be debugged.
            return service.GetDebugId((IDbEditorSource)document.codeEditor.EditorSource, PointExtensions.InvalidPoint);
        }

        private static void RunToCursor_Update(ICommand c, ref CommandStatus s, object e)
        {
            ICodeEditor editor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
            bool isDebugging = IsDebugging;

            // In the BdsComShell IDE the command is disabled during debugging. Elsewhere it is
            // enabled before debugging when a launch is possible, or during debugging while the
            // debugger waits.
            if (ServiceManager.Shell.IdeType == IdeType.BdsComShell && isDebugging)
            {
                s = CommandStatus.Disabled;
            }
            else
            {
                IDebugDocument document = ((IDocumentViewControl)editor)?.DocumentView?.Document as IDebugDocument;
                c.Visible = document != null && document.Debuggable;
                c.Enabled = c.Visible && ((!isDebugging && document.CanLaunchDebug) ||
                    (isDebugging && ServiceManager.Debugger.IsWaiting()));
            }
        }

        private void RunToCursor_Invoke(ICommand c, ref CommandStatus s, object e)
        {
            IDebuggerService service = ServiceManager.Debugger;

            if (ServiceManager.Shell.IdeType == IdeType.BdsComShell && service.IsStarted())
            {
                s = CommandStatus.Disabled;
            }
            else
            {
                ICodeEditor editor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
                if (editor == null)
                    return;

                ExecutableDocument document = ((IDocumentViewControl)editor)?.DocumentView?.Document as ExecutableDocument;
                if (document == null)
                    return;

                // A running session continues to the caret. Otherwise a new session starts with
                // Run and stops at the caret.
                if (service.IsStarted())
                {
                    service.RunToCursor(document, editor.CaretPosition);
                }
                else
                {
                    LaunchDebug(document, StepKind.Run, editor.CaretPosition);
                }
            }
        }
        #endregion

        #region ICodeSnippetTarget Members

        public Guid FactoryId
        {
            // The code snippet factory id is the document's provider id.
            get { return Provider; }
        }

        public string ActiveScope
        {
            get
            {
                // Project documents are scoped by project path and other documents by moniker.
                // UpdateLegalScopes puts this value first.
                IProject project = Hierarchy as IProject;
                if (project != null)
                    return project.ProjectPath;

                return Moniker;
            }
        }

        public IList<string> LegalScopes
        {
            // Returns the live list, which UpdateLegalScopes clears and refills.
            get { return legalScopes; }
        }

        public IDefaultNameMap GetDefaultOwners(Point position)
        {
            // The database comes from the script state at the position with quotes removed, then
            // from an open connection, then from GetDefaultOwnerName.
            ISqlScriptState info = GetScriptState(position);
            ISchemaObjectNameConverter converter = Container.Resolve<ISchemaObjectNameConverter>();
            string database = info != null ? converter.ClearQuotes(info.Database) : null;

            if ((String.IsNullOrEmpty(database)) && (ConnectionSupport != null) && ConnectionSupport.IsOpen)
                database = ConnectionSupport.Database;

            if (String.IsNullOrEmpty(database))
                database = GetDefaultOwnerName();

            IDefaultNameMap map = Container.Resolve<IDefaultNameMap>();
            map.SetCurrentOwner(DeclarationType.Database, database);

            return map;
        }

        public ISqlScriptState GetScriptState(Point position)
        {
            // Null when there is no editor or its source is not a database source.
            IDbEditorSource source = codeEditor != null ? (codeEditor.EditorSource as IDbEditorSource) : null;
            if (source == null)
                return null;

            return source.GetScriptState(position, TextAction.Definition);
        }

        /// <summary>
        /// Insert a snippet in document
        /// </summary>
        /// <param name="snippet"></param>
        public void InsertSnippet(ICodeFragment snippet)
        {
            ((ICodeSnippetTarget)adapterMultiHelper).InsertSnippet(snippet);
        }
        #endregion


        #region IAboutInfo Members

        /// <summary>
        /// Gets information about a document.
        /// </summary>
        /// <returns></returns>
        public string GetAboutInfo()
        {
            // Describes the current connection through the shared utility.
            return SytaTorUtils.GetConnectionAboutInfo(ConnectionSupport);
        }

        #endregion

        #region IOutlinedDocument Members

        /// <summary>
        /// Gets the outline.
        /// </summary>
        /// <value>The outline.</value>
        public virtual IOutline  GetOutline()
        {
            // The active view's own outline is preferred. Otherwise a source outline is resolved
            // for the editor, and the result is null when neither exists.
            if (Window != null && Window.ActiveView != null && Window.ActiveView.Control != null)
            {
                IOutlineSupport outlineView = Window.ActiveView.Control as IOutlineSupport;
                if ((outlineView != null) && (outlineView.Outline != null))
                {
                    return outlineView.Outline;
                }
            }
            if (codeEditor != null && codeEditor.EditorSource != null)
            {
                return Container.Resolve<IOutline>("SourceOutline", new object[] { codeEditor });
            }
            
            return null;
        }

        #endregion

        private ICodeEditor FindSqlEditor()
        {
            // The breakpoint handlers get the editor only while the Code view is active, and null
            // otherwise.
            if (Window?.ActiveView?.Name != "Code")
                return null;

            return codeEditor;
        }
    }
}
