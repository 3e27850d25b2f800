/*
 * Defines an abstract document that hosts one SQL code editor and an optional data view, runs SQL
 * through an executor, and shows the results either in its own data view or in a separate data
 * window. The constructor registers command handlers and calls InitializeCode last. InitializeCode
 * creates the editor, its parsed source and the adapter helper. The SqlExecutor property creates
 * the executor on first use and subscribes to its events, so ShowData, ExecuteDone and the
 * statement events run when an execution progresses. Errors from the global error list become text
 * markers in the editor through CreateErrorMarker. The loading counter keeps programmatic text
 * loads from counting as user edits. Dispose unhooks the options, editor, data-view and executor
 * handlers and releases the helper and the executor.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Collections;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Devart.Shell.Common.Utils;
using Devart.Shell.Debugger;
using Devart.Shell.LanguageService;
using Devart.SytaTor.Projects;
using Devart.Shell.UI;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.Repository.Obsolete;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell.Resources;
using Devart.SytaTor.Resources;

#endregion

namespace Devart.SytaTor
{
    public abstract class ExecutableDocument : ConnectableDocument, IDebugDocument, IErrorProvider, IFilterCommands, IZalbeLiaEnvironmentDescriptorEx, IExecutableDocument, IErrorMarkerProvider, ICodeSnippetTarget, IAboutInfo, IOutlinedDocument
	{
		#region Private & protected fields

		/// <summary>
		/// Extension that SaveText passes to FileUtils.GetUniqueFileName when it names the hidden
		/// temporary file written next to the target.
		/// </summary>
		protected const string TempFileExtension = ".tmp";

		/// <summary>
		/// Created once in InitializeCode and set to null in Dispose, which is why most members
		/// check it for null before using it.
		/// </summary>
		protected ICodeEditor codeEditor;

		/// <summary>
		/// Set by Code_TextChanged only outside a load, and cleared by the Text setter after it
		/// replaces the editor contents.
		/// </summary>
		protected bool textModifiedByUser = false;
		/// <summary>
		/// Starts equal to isProjectLinked in InitializeCode; the first Text assignment replays the
		/// whole error list as markers and then clears it, so that replay runs once.
		/// </summary>
		protected bool createErrorMarkers;
		/// <summary>
		/// Backing field for SqlExecutor; it stays null until that property is first read and is
		/// set back to null in Dispose.
		/// </summary>
		protected ISqlExecutor sqlExecutor;

		/// <summary>
		/// True only while ShowData is running InternalShowData; the finally block resets it even
		/// when showing the data throws.
		/// </summary>
		protected bool showingDataAfterExecute;
		/// <summary>
		/// Cleared after the first ShowData call, including the ShowData(null) raised by
		/// BeforeShowData; GetPaginalOptions applies a page length only while it is still true.
		/// </summary>
		protected bool neverHasData = true;

		/// <summary>
		/// Set by OpenView when the control it has just created for a view is the code editor.
		/// </summary>
		protected bool firstTextViewOpen = false;
		/// <summary>
		/// When true, RedirectToDataWindow returns false, so results stay in the document's own
		/// data view.
		/// </summary>
		protected bool textMode;
        /// <summary>
        /// Resolved from the container in CreateAdapterHelper, and only when that service is
        /// registered; disposed and cleared in Dispose.
        /// </summary>
        protected IZalbeLiaWindowMultiHostHelper adapterMultiHelper;

        /// <summary>
        /// Nesting counter for BeginLoading and EndLoading; IsLoading is true while it is above
        /// zero, so nested loads stay in loading mode until the outermost load ends.
        /// </summary>
        private int loading;
        /// <summary>
        /// Created in the constructor with this document; this class only keeps the reference.
        /// </summary>
        DocumentCategoryObserver categoryObserver;
        /// <summary>
        /// Rebuilt in place by UpdateLegalScopes; LegalScopes returns this same list instance, so
        /// callers see later rebuilds.
        /// </summary>
        List<String> legalScopes = new List<String>();   
        /// <summary>
        /// Read from the Language options only when the advanced editor feature is available,
        /// otherwise it stays false; Options_OptionsChanged keeps it current, and AddError
        /// underlines errors only while it is true.
        /// </summary>
        bool underlineErrorsMode;

        /// <summary>
        /// Stores the command targets passed to AddCommandsFilter and RemoveCommandsFilter.
        /// </summary>
        readonly CommandTargetHelper commandTargetHelper = new CommandTargetHelper();
        #endregion Private & protected fields

        #region Events

        /// <summary>
        /// Re-raised from the executor's StatementExecuting event through
        /// SqlExecutor_StatementExecuting.
        /// </summary>
        public event EventHandler<StatementExecutingEventArgs> StatementExecuting;

        /// <summary>
        /// Re-raised from the executor's StatementExecutingSync event through
        /// SqlExecutor_StatementExecutingSync.
        /// </summary>
        public event EventHandler<StatementExecutingEventArgs> StatementExecutingSync;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Runs the base constructor, reads the underline option, registers the command handlers,
        /// subscribes to option changes, and only then builds the editor, so codeEditor is still
        /// null during the earlier steps.
        /// </summary>
        protected ExecutableDocument(IIocContainer container, IHierarchy hierarchy, INode item, string initialView)
			: base(container, hierarchy, item, initialView)
		{
            // When the feature is missing the option is never read, underlineErrorsMode stays
            // false and AddError only adds errors to the list.
            if (ServiceManager.Features.IsAvailable("ZalbeLiaTextEditorAdvanced"))
            {
                underlineErrorsMode = (bool)ServiceManager.Options.GetValue("Language", "UnderlineSyntaxErrors");
            }
            categoryObserver = new DocumentCategoryObserver(this);

            // Each registration pairs a command name and group with an invoke and an update
            // handler; ClearSuggestions is registered without an update handler.
            RegisterCommandHandlers("ExecuteSelection", "Document", ExecuteSelection_Invoke, ExecuteSelection_Update);
            RegisterCommandHandlers("Refresh", "ZalbeLia", RefreshSuggestions_Invoke, RefreshSuggestions_Update);
            RegisterCommandHandlers("ClearSuggestions", "ZalbeLia", ClearSuggestions_Invoke, null);
            RegisterCommandHandlers("CodeCompletionInDocument", "ZalbeLia", CodeCompletion_Invoke, CodeCompletion_Update);
            // ExecuteCurrent and ExecuteToCursor share ExecuteCurrentUpdate, so subclasses can
            // override their enabled state in one place.
            RegisterCommandHandlers("ExecuteCurrent", "Document", ExecuteCurrent_Invoke, ExecuteCurrentUpdate);
            RegisterCommandHandlers("ExecuteToCursor", "Document", ExecuteToCursor_Invoke, ExecuteCurrentUpdate);
            RegisterCommandHandlers("Execute", "Document", Execute_Invoke, Execute_Update);
            // Design and InsertSql both invoke QueryBuilder_Invoke, which branches on the command
            // name.
            if (ServiceManager.Features.IsAvailable("QueryBuilder"))
            {
                RegisterCommandHandlers("Design", "Document", QueryBuilder_Invoke, Design_Update);
                RegisterCommandHandlers("InsertSql", "Document", QueryBuilder_Invoke, InsertSql_Update);
            }
            if (ServiceManager.Features.IsAvailable("Debugger"))
            {
                // Run, StepInto and StepOver share both handlers; LaunchRun_Invoked reads the
                // command name to choose the initial step kind.
                RegisterCommandHandlers("Run", "Debugger", LaunchRun_Invoked, LaunchRun_Update);
                RegisterCommandHandlers("StepInto", "Debugger", LaunchRun_Invoked, LaunchRun_Update);
                RegisterCommandHandlers("StepOver", "Debugger", LaunchRun_Invoked, LaunchRun_Update);
                RegisterCommandHandlers("RunToCursor", "Debugger", RunToCursor_Invoked, RunToCursor_Update);
                RegisterCommandHandlers("ToggleBreakpoint", "Debugger", ToggleBreakpoint_Invoked, ToggleBreakpoint_Update);
                RegisterCommandHandlers("InsertBreakpoint", "Debugger", InsertBreakpoint_Invoked, InsertBreakpoint_Update);
            }

            // This subscription is removed in Dispose; otherwise the options service keeps a
            // reference to the document and keeps calling into it after disposal.
            ServiceManager.Options.OptionsChanged += Options_OptionsChanged;

			// Creates the editor and its source last, after every handler is registered.
			InitializeCode();
		}

		#endregion Constructors

		#region Overriden methods

		/// <summary>
		/// Does its cleanup only when disposing is true, then always calls the base implementation.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                ServiceManager.Options.OptionsChanged -= Options_OptionsChanged;

                // Editor handlers are detached before the reference is dropped; the Parsed handler
                // is removed only when the Projects module is registered and the source exists.
                if (codeEditor != null)
                {
                    ((Control)codeEditor).Enter -= Code_Enter;
                    if (ServiceManager.Modules.IsModuleRegistered(CommonModules.ProjectsGuid) && codeEditor.Source != null)
                    {
                        codeEditor.Source.Parsed -= Code_Parsed;
                    }
                    // The helper is disposed while codeEditor is still set, because it was
                    // resolved with the editor as an argument.
                    if (adapterMultiHelper != null)
                    {
                        ((IDisposable)adapterMultiHelper).Dispose();
                        adapterMultiHelper = null;
                    }
                    // Once this is null, OnClose, OnRemoveError and the command handlers skip
                    // their editor work.
                    codeEditor = null;
                }

                // The data view control exists only if CreateViewControl built it, which is where
                // Data_Enter was attached.
                var viewData = this.Views["Data"];
                if (viewData != null && viewData.Control != null)
                {
                    ((Control)viewData.Control).Enter -= Data_Enter;
                }

                // Detaches the five handlers added in OnSqlExecutorCreated, then disposes the
                // executor and clears the field.
                if (sqlExecutor != null)
                {
                    sqlExecutor.ShowData -= ShowData;
                    sqlExecutor.BeforeShowData -= SqlExecutor_BeforeShowData;
                    sqlExecutor.Done -= ExecuteDone;
                    sqlExecutor.StatementExecuting -= SqlExecutor_StatementExecuting;
                    sqlExecutor.StatementExecutingSync -= SqlExecutor_StatementExecutingSync;
                    ((IDisposable)sqlExecutor).Dispose();
                    sqlExecutor = null;
                }
            }

			base.Dispose(disposing);
		}

		#endregion Overriden methods

		#region Properties

		/// <summary>
		/// Gets or sets contents of text editor. If set code editor is cleared and contents are reloaded.
		/// If document is has ErrorProvider - ExecutableDocument will check and restore error marks for affected texts
		/// </summary>
		public string Text
		{
			// Reads straight from the editor, so the getter needs codeEditor to exist and cannot
			// be used after Dispose.
			get { return codeEditor.Text; }
			set
			{
				// Raises the loading counter so the TextChanged events caused by replacing the
				// text are not counted as user edits; the finally block keeps the counter balanced
				// if loading throws.
				BeginLoading();
				try
				{
					UpdateTextEditor(value);

					// The error list is locked while it is walked, so its count and indexes stay
					// consistent during the replay; each error goes through CreateErrorMarker,
					// which filters out errors that belong to other documents.
					if (createErrorMarkers)
						lock (ServiceManager.ErrorList.SyncRoot)
						{
							for (int i = 0; i < ServiceManager.ErrorList.Count; i++)
							{
								IError error = ServiceManager.ErrorList[i];
								CreateErrorMarker(error);
							}
							createErrorMarkers = false;
						}

					// A programmatic load leaves the text counted as unmodified by the user.
					textModifiedByUser = false;
				}
				finally
				{
					EndLoading();
				}
			}
		}

		public override Guid CategoryId
		{
			// With no connection the null-conditional chain yields null and the base category is
			// used; otherwise the category comes from the connection's data connection.
			get { return ConnectionSupport?.DataConnection.CategoryId ?? base.CategoryId; }
		}

		public override object UndoManager
		{
			get
			{
                // Undo goes to the editor only while the Code view is active; for any other view
                // or no window, the base undo manager is used.
                if (Window != null && Window.ActiveView != null && Window.ActiveView.Name == "Code")
                {
                    return codeEditor.UndoManager;
                }
                return base.UndoManager;
			}
		}

		public override IHierarchy Hierarchy
		{
			set
			{
				// The base hierarchy must be set first, because the adapter helper, the legal
				// scopes and the server information all read Hierarchy to find a project.
				base.Hierarchy = value;
				CreateAdapterHelper();
				UpdateLegalScopes();
				SetEditorServerInformation(codeEditor);
			}
		}

		public IAsyncSqlOperation AsyncSqlOperation
		{
			// Reading this property creates the executor if it does not exist yet.
			get { return SqlExecutor; }
		}

		public override string DatabaseName
		{
			get
			{
				// With no connection the name is empty; otherwise a database chosen on the
				// executor takes priority over the connection's current database.
				if (ConnectionSupport == null)
					return string.Empty;
				if (sqlExecutor != null && !string.IsNullOrEmpty(sqlExecutor.Database))
					return sqlExecutor.Database;
				return ConnectionSupport.Database;
			}
			// The setter always throws, so the database can only be changed through the executor
			// or the connection.
			set { throw new InvalidOperationException(); }
		}

		/// <summary>
		/// InternalShowData reads this to decide whether to open the Data view and make it active;
		/// subclasses can return false to keep results from opening it.
		/// </summary>
		protected virtual bool CanAutoOpenData
		{
			get { return true; }
		}

        /// <summary>
        /// Implemented by subclasses; pageOffset is the first page to fetch, and StartExecution()
        /// passes 0.
        /// </summary>
        public abstract void StartExecution(int pageOffset);

		/// <summary>
		/// Only a connected document can execute; subclasses can add more conditions.
		/// </summary>
		public virtual bool CanExecute()
		{	
			return ConnectionSupport != null;
		}

        /// <summary>
        /// Declared for subclasses to decide whether data can be shown.
        /// </summary>
        protected abstract bool CanShowData();

		/// <summary>
		/// True while any BeginLoading call is still waiting for its matching EndLoading.
		/// </summary>
		protected bool IsLoading
		{
			get { return loading > 0; }
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Builds the control only for a view that has none: the Code view reuses the existing
		/// editor, and the Data view gets a new data view from the data view service that shares
		/// this document's connection.
		/// </summary>
		protected override void CreateViewControl(IDocumentView view)
		{
            DocumentView docView = ((DocumentView)view);
			if (docView.Control == null)
			{
                if (view.Name == "Code")
                {
                    docView.Control = codeEditor as IDocumentViewControl;
                }
                else if (view.Name == "Data")
				{
					// Data_Enter is attached here and detached in Dispose, and the new data view
					// starts with the document's current connection.
					var dataViewServ = ServiceManager.GetService<IDataViewService>();
					IDataView dataView = dataViewServ.CreateDataView();
					var docViewControl = dataView as IDocumentViewControl;
					docViewControl.Document = this;
					((Control)dataView).Enter += Data_Enter;
					dataView.ConnectionSupport = ConnectionSupport;
					docView.Control = docViewControl;
				}
			}
			// The view is made visible even when it already had a control.
			view.Visible = true;
		}

		/// <summary>
		/// Marking the source dirty after replacing the text makes the language service treat the
		/// new text as unparsed.
		/// </summary>
		protected virtual void UpdateTextEditor(string text)
		{
			codeEditor.Text = text;
			codeEditor.Source.IsDirty = true;
		}

		/// <summary>
		/// Creates the control on first open and records when that control is the code editor, then
		/// lets the base class open the view.
		/// </summary>
		public override void OpenView(IDocumentView view)
		{
			if (view.Control == null)
			{
				CreateViewControl(view);
				if (view.Control == codeEditor)
					firstTextViewOpen = true;
			}

			base.OpenView(view);
		}

		/// <summary>
		/// Starts from the first page.
		/// </summary>
		public void StartExecution()
		{
			StartExecution(0);
		}

		public void ProcessBatchExecutionResults(IDbCommand command, int recordsAffected, IDataReader newResultSet)
		{
		}

		/// <summary>
		/// Sets the flag for the duration of the display; the finally block always clears
		/// neverHasData, so paging defaults are applied only before the first result.
		/// </summary>
		public void ShowData(IList<DataTable> dataTables)
		{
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
			ShowData(e.Tables);
		}

		/// <summary>
		/// Passing null makes InternalShowData return at once, so the net effect of this call is
		/// that ShowData clears neverHasData before the real tables arrive.
		/// </summary>
		private void SqlExecutor_BeforeShowData(object sender, EventArgs e)
		{
			ShowData(null);
		}

		/// <summary>
		/// A read-only editor can have its modified flag cleared but never set; the base document
		/// flag is updated either way.
		/// </summary>
		public override void SetModified(bool modified)
		{
			if (codeEditor != null)
				if (!codeEditor.ReadOnly || !modified)
                {
                    codeEditor.Modified = modified;
                }
			base.SetModified(modified);
		}

		/// <summary>
		/// Reads the Document option that decides whether the data view becomes the active view
		/// after execution.
		/// </summary>
		protected virtual bool CanActivateData()
		{
			return (bool)ServiceManager.Options.GetValue("Document", "ActivateDataEditor");
		}
		 
		/// <summary>
		/// Same as the two-argument overload with the option-based default page length allowed.
		/// </summary>
		protected void GetPaginalOptions(int pageOffset)
		{
			GetPaginalOptions(pageOffset, true);
		}

		/// <summary>
		/// Always sets the page offset; the page length is changed only while the main window is
		/// enabled and no result has been shown yet.
		/// </summary>
		protected void GetPaginalOptions(int pageOffset, bool takeDefaultPageLength)
		{
			SqlExecutor.PageOffset = pageOffset;
            // IsWindowEnabled is the Win32 check on the main window handle; when it reports false,
            // only the offset has been set.
            if (!UnsafeNativeMethods.IsWindowEnabled(ServiceManager.MainWindow.Handle)) return;
			
            if (neverHasData)
            {
				// Before the first result the page length comes from one of two sources: the Data
				// view control, if it exists, or the options when it does not.
				var dataControl = (Views["Data"].Control as IDataView);
				if (dataControl == null)
                {
                    // Without a data control, redirected output with a paginal default data window
                    // uses that window's page length; otherwise, when allowed, the DataEditor
                    // options give it, but only if their paginal mode is on.
                    if ((bool)ServiceManager.Options.GetValue("Document", "RedirectToDataWindow") &&
                        ServiceManager.GetService<IDataViewService>().DefaultDataView.PaginalMode)
                    {
                        SqlExecutor.PageLength = ServiceManager.GetService<IDataViewService>().DefaultDataView.PageLength;
                    }
                    else if (takeDefaultPageLength && (bool)ServiceManager.Options.GetValue("DataEditor", "PaginalMode") == true)
                    {
                        SqlExecutor.PageLength = (int)ServiceManager.Options.GetValue("DataEditor", "PageLength");
                    }
				}
                else if(dataControl.PaginalMode)
				{
					SqlExecutor.PageLength = dataControl.PageLength;
				}
			}
		}

	    /// <summary>
	    /// Sends the result tables to this document's Data view unless they go to the separate data
	    /// window; null or empty input shows nothing.
	    /// </summary>
	    protected virtual void InternalShowData(IList<DataTable> dataTables)
		{
			if (dataTables == null || dataTables.Count < 1)
				return;

			IDocumentView view = Views["Data"];

			// The first table's connection is used for the whole result, and the data view is
			// bound to it.
			IDataConnectionSupport connectionSupport = dataTables[0].GetInfo().DataConnectionSupport;
            // RedirectToDataWindow already returns false for text mode, a visible Data view, or a
            // document opened on its Data view.
            bool outputToDataWindow = RedirectToDataWindow;

		    // Results go to the separate data window only if the option allows it and SytaTorUtils
		    // agrees for these tables. Otherwise they go to the document's own data view.
		    if (outputToDataWindow)
            {
                outputToDataWindow = SytaTorUtils.OutputToDataWindow(dataTables, connectionSupport, !CanActivateData(), CanAutoOpenData);
            }

			// Results stay here when they are not redirected and the document has a Data view.
			if (!outputToDataWindow && view != null)
			{

				// Opening and activating the view is skipped when the subclass turns off
				// auto-open, and activation also needs a window and the ActivateDataEditor option.
				if (CanAutoOpenData)
				{
					OpenView(view);

					if (Window != null && CanActivateData())
						Window.ActiveView = view;
				}

				// When the view was not opened above, its control is still created, but
				// CreateViewControl forces Visible to true, so the earlier visibility is saved and
				// restored.
				if (view.Control == null)
				{
					bool viewVisible = view.Visible;
					CreateViewControl(view);
					view.Visible = viewVisible;
				}

				// The data view is bound to the result's connection before it receives the tables.
				var dataView = view.Control as IDataView;
				dataView.ConnectionSupport = connectionSupport;

				if (dataTables != null)
					dataView.ViewData(dataTables);
				else
					dataView.WaitingForExternalData = true;
			}
		}

		/// <summary>
		/// After the base class stores the connection, the editor's source gets the new database
		/// and server information.
		/// </summary>
		protected override void AssignConnectionSupport(IDataConnectionSupport value, bool force)
		{
			base.AssignConnectionSupport(value, force);
			if (codeEditor != null)
			{
				IDbSource source = (IDbSource)codeEditor.Source;

				InitCodeEditorSource(source);

				IDbDeclarationRepository repository = source.Repository;
                // Since && binds tighter than ||, the repository is updated and a reparse started
                // when: the Projects module is missing, or the repository exists without a
                // connection, or the hierarchy is not a project, or the item is not a file item.
                if (!ServiceManager.Modules.IsModuleRegistered(CommonModules.ProjectsGuid) || (repository != null && repository.ConnectionSupport == null || !(this.Hierarchy is IProject) || !(this.Item is FileItem)))
                {
                    // A null value clears the repository's connection; otherwise it gets the
                    // document's current connection.
                    if (repository != null) repository.ConnectionSupport = value == null ? null : ConnectionSupport;
                    source.ParseAsync();
                }
			}
		}


		/// <summary>
		/// Copies the script state and server information from the connection, or clears the server
		/// information when there is none.
		/// </summary>
		private void InitCodeEditorSource(IDbSource source)
		{
			if (ConnectionSupport != null)
			{
				UpdateSourceScriptState(source, DatabaseName);
				source.ServerInformation = ConnectionSupport.ServerInformation;
			}
			else
			{
				source.ServerInformation = null;
			}
		}

		/// <summary>
		/// Called from Code_TextChanged after each user edit; it does nothing here, so subclasses
		/// can override it.
		/// </summary>
		protected virtual void OnUserTextChange()
		{
		}

		/// <summary>
		/// Saves text to the specified file using Canonical Save technique.
		/// </summary>
		/// <param name="targetFilePath">Path to the file where text should be saved.</param>
		/// <param name="writeText">Code that writes text to the text stream.</param>
        protected void SaveText(string targetFilePath, Action<TextWriter> writeText, Encoding encoding)
		{
            // The first phase checks that the target can be opened for append, trying up to three
            // times with no delay; three IOExceptions rethrow the last one, and other exceptions
            // propagate at once.
            TextWriter streamWriter = null;
            int counter = 0;
            Exception lastException = null;
            try
            {
                while (counter < 3)
                {
                    try
                    {
                        // Check whether the specified file is in use.
                        streamWriter = new StreamWriter(targetFilePath, true);
                        // A successful open clears the earlier failure so no exception is
                        // rethrown, and the writer is disposed at once in the finally block
                        // without writing anything.
                        lastException = null;
                        break;
                    }
                    catch (IOException ioEx)
                    {
                        counter++;
                        lastException = ioEx;
                    }
                }
                if (lastException != null)
                    throw lastException;
            }
            finally
            {
                if (streamWriter != null)
                    streamWriter.Dispose();
            }


            // The text is first written to a hidden temporary file with a unique name in the
            // target's folder, so a failed write leaves the target unchanged.
            string dir = Path.GetDirectoryName(targetFilePath);
            string writeFilePath = dir + Path.DirectorySeparatorChar + FileUtils.GetUniqueFileName(Path.GetFileNameWithoutExtension(targetFilePath), ExecutableDocument.TempFileExtension);
            bool written = false;
            try
            {
                streamWriter = new StreamWriter(writeFilePath, false, encoding);
                File.SetAttributes(writeFilePath, System.IO.FileAttributes.Hidden);

                // The caller's delegate writes the text; written becomes true only if it returns
                // without throwing, and only then is the target replaced.
                writeText(streamWriter);
                written = true;
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Dispose();
                    // An existing target is overwritten by copying, and its saved attributes are
                    // put back so the temporary file's Hidden attribute does not carry over; a
                    // missing target is created by moving the temporary file.
                    if (written && File.Exists(targetFilePath))
                    {
                        FileAttributes targetFileFileAttributes = File.GetAttributes(targetFilePath);
                        File.Copy(writeFilePath, targetFilePath, true);
                        File.SetAttributes(targetFilePath, targetFileFileAttributes);
                        File.Delete(writeFilePath);
                    }
                    else if (written)
                        File.Move(writeFilePath, targetFilePath);
                }
            }
		}

        #region ZalbeLiaEnvironmentDescriptor

		/// <summary>
		/// Brings the source's script state in line with the connection or project and returns true
		/// only when the database or server version changed, which tells callers to reparse.
		/// </summary>
		protected bool UpdateSourceScriptState(IDbSource source, string newDb)
		{
            // AnsiQuotes is copied only from an open connection whose server reports that
            // property.
            if (ConnectionSupport != null && ConnectionSupport.IsOpen && ConnectionSupport.ServerInformation.IsPropertySupported("AnsiQuotes"))
            {
                source.ScriptState.AnsiQuotes = (bool)ConnectionSupport.ServerInformation.GetProperty("AnsiQuotes");
            }
            // For a database project, the active configuration's TargetDatabaseName replaces the
            // passed name, and the connection's database is used when that target name is empty.
            IDbProject project = this.Hierarchy as IDbProject;
            if (project != null)
            {
                newDb = (string)project.Configurations.ActiveConfiguration.GetProperty("TargetDatabaseName");
                if (string.IsNullOrEmpty(newDb))
                {
                    newDb = ConnectionSupport.Database;
                }
            }

            // Example: script state database A, newDb A and the same server version returns false;
            // newDb B marks the source dirty, stores B and returns true.
            if (source.ScriptState.Database == newDb)
            {
                if (ConnectionSupport == null || source.ScriptState.ServerVersion == ConnectionSupport.ServerVersion)
                {
                    return false;
                }
            }
			source.IsDirty = true;
			source.ScriptState.Database = newDb;
            if (ConnectionSupport != null) source.ScriptState.ServerVersion = ConnectionSupport.ServerVersion;
			// The repository is taken from the editor's own source rather than from the source
			// parameter.
			var repository = ((IDbSource)this.codeEditor.Source).Repository;
			if (repository != null) repository.CurrentDatabase = newDb;

			return true;
		}

		#endregion ZalbeLiaEnvironmentDescriptor

		/// <summary>
		/// Acts only when the connection is open and the editor has a source; if the script state
		/// changes, the source is reparsed for the current owner.
		/// </summary>
		protected override void OnConnectionSupportStateChange()
		{
			if (codeEditor != null && codeEditor.Source != null && ConnectionSupport.IsOpen)
			{
				IDbSource source = (IDbSource)codeEditor.Source;
				if (source != null)
				{
					if (UpdateSourceScriptState(source, ConnectionSupport.Database))
					{
						source.ParseAsync(new ParseOptions(ParseRequest.CurrentOwner), source.ScriptState);
					}
				}
				// With code completion set up, the server scope for the open connection's database
				// is added again.
				if (adapterMultiHelper != null)
				{
					ZalbeLiaUtils.AddServerScope(ConnectionSupport, ConnectionSupport.Database, true);
					
				}
			}
		}

		/// <summary>
		/// Entering the editor clears the window's selected object; subclasses can override this.
		/// </summary>
		protected virtual void OnCodeEditorEnter()
		{
            if (Window != null)
			    Window.SelectedObject = null;
		}

		protected virtual void OnDataViewEnter()
		{
            if (Window != null)
			    Window.SelectedObject = null;
		}


		/// <summary>
		/// Builds the advanced SQL editor, hooks its Enter and TextChanged events, and connects it
		/// to a new parsed source from the language service.
		/// </summary>
		private void InitializeCode()
		{
			// The rest of this method assumes the editor service returns an ICodeEditor.
			codeEditor = ServiceManager.TextEditors.CreateEditor(TextEditorType.AdvancedSqlCodeEditor) as ICodeEditor;

            codeEditor.SetProperty("Inplaced", false);
            
			((Control)codeEditor).Enter += Code_Enter;
			codeEditor.TextChanged += Code_TextChanged;
			codeEditor.Document = this;

			bool isProjectLinked = false;
			// The source is project-linked only when the hierarchy is a database project and the
			// document has an item.
			var localProject = this.Hierarchy as IDbProject;
			isProjectLinked = localProject != null && base.Item != null;


			ILanguageService langService = ServiceManager.GetService<ILanguageService>();
			var source = (IDbSource)langService.CreateSource();

			// The source is assigned to the editor before InitCodeEditorSource sets its database
			// and server information.
			codeEditor.Source = source;
			InitCodeEditorSource(source);
            
			// The editor now exists, so the adapter helper can be resolved if its service is
			// registered.
			CreateAdapterHelper();

			createErrorMarkers = isProjectLinked;

			// A project-linked source shares the project's repository and reports to the project,
			// and its Parsed event updates the project node.
			if (isProjectLinked)
			{
				source.Repository = localProject.Repository;
				source.ErrorProvider = localProject;
				source.Parsed += Code_Parsed;
			}

			// Runs after the project branch, so the default override sets this document as the
			// error provider even for project-linked sources.
			SetErrorProvider(source);
			
			// A standalone document gives its own connection to the source's repository.
			if (!isProjectLinked && ConnectionSupport != null && source.Repository != null)
			{
				source.Repository.ConnectionSupport = ConnectionSupport;
			}
		}

		/// <summary>
		/// Subclasses can override this to choose a different error provider.
		/// </summary>
		protected virtual void SetErrorProvider(IDbSource source)
		{
			source.ErrorProvider = this;
		}

		/// <summary>
		/// Used by LaunchDebug to fail with InvalidOperationException when the editor is missing.
		/// </summary>
		private void CheckCodeEditor()
		{
			if (codeEditor == null)
				throw new InvalidOperationException("Text editor is not created.");
		}

        /// <summary>
        /// Does nothing before the editor exists or once a helper is set, so repeated calls from
        /// the Hierarchy setter create only one helper.
        /// </summary>
        private void CreateAdapterHelper()
        {
			if (codeEditor == null) return;
			if (adapterMultiHelper == null && this.container.IsRegistered<IZalbeLiaWindowMultiHostHelper>())
			{
				adapterMultiHelper = this.container.Resolve<IZalbeLiaWindowMultiHostHelper>(codeEditor, this);
				CreateAdapterHelpers();
				UpdateLegalScopes();
			}
        }

        /// <summary>
        /// A database project supplies its scope provider to the helpers; any other hierarchy
        /// passes null.
        /// </summary>
        private void CreateAdapterHelpers()
        {
            if (adapterMultiHelper != null)
            {
                var project = this.Hierarchy as IDbProject;
                if (project != null)
                {
                    adapterMultiHelper.CreateAdapterHelpers(project.ScopeProvider);
                }
                else
                {
                    adapterMultiHelper.CreateAdapterHelpers(null);
                }
            }
        }

        /// <summary>
        /// A file in a database project takes its server information from the active project
        /// configuration; otherwise it comes from the connection, and with neither the source is
        /// left as it is.
        /// </summary>
        protected void SetEditorServerInformation(ICodeEditor editor)
        {
            if (editor != null)
            {
                var project = this.Hierarchy as IDbProject;
                if (project != null && this.Item is FileItem)
                {
                    ((IDbSource)editor.Source).ServerInformation = (IServerInformation)project.Configurations.ActiveConfiguration;
                }
				else if (ConnectionSupport != null)
				{
					((IDbSource)editor.Source).ServerInformation = ConnectionSupport.ServerInformation;
				}
            }
        }

        /// <summary>
        /// After the base close, a running execution is cancelled unless this document is being
        /// debugged, and the executor is detached from the document.
        /// </summary>
        public override void OnClose()
		{
			base.OnClose();
            if (sqlExecutor != null)
			{
				if (!sqlExecutor.IsDone && !IsDocumentDebugging(Moniker))
				{
					CancelExecution();
					// A cancelled execution gets no error navigation and an empty moniker, so
					// later results cannot refer to the closed document.
					sqlExecutor.NavigateToError = false;
					sqlExecutor.Moniker = string.Empty;
				}
				sqlExecutor.ErrorProvider = null;
			}

			// Removes every marker from the editor and every error this document added to the
			// error list service, when that service is loaded.
			if (codeEditor != null)
				codeEditor.Markers.RemoveAll();

			var errorsList = ServiceManager.TryGetService<IErrorListService>();
			if (errorsList != null)
				errorsList.RemoveErrors(this);
        }

		/// <summary>
		/// Asks the user before closing while an execution is running and not already cancelled,
		/// unless the debugger owns this document; a negative answer throws
		/// OperationCanceledException to stop the close.
		/// </summary>
		public override void OnClosing(ref SaveOptions saveOptions)
		{
			base.OnClosing(ref saveOptions);
            if (sqlExecutor != null && !sqlExecutor.IsDone && !sqlExecutor.CancelRequested)
			{
				if (!ServiceManager.IsServiceLoaded<IDebuggerService>() || !ServiceManager.Debugger.IsDocumentDebugging(Moniker))
				{
					if (!ServiceManager.Messages.AskQuestion(SR.SqlDocument_CloseExecuting))
						throw new OperationCanceledException();
				}
			}
        }

		#region IErrorProvider Members

		/// <summary>
		/// Puts the error's markers in this document's own editor.
		/// </summary>
		public virtual void CreateErrorMarker(IError error)
		{
			CreateErrorMarker(error, codeEditor);
		}

		#endregion IErrorProvider Members

		
		/// <summary>
		/// Cancels the executor, then any busy view control that supports cancellation, such as a
		/// data view still loading.
		/// </summary>
		protected virtual void CancelExecution()
		{
			SqlExecutor.Cancel();
			foreach (IDocumentView view in Views)
			{
				ICancellable cancellable = view.Control as ICancellable;
				if (cancellable != null && cancellable.IsBusy)
					cancellable.Cancel();
			}
		}

		/// <summary>
		/// Pair with EndLoading in try/finally, as the Text setter does, so the counter cannot stay
		/// raised.
		/// </summary>
		protected void BeginLoading()
		{
			loading++;
		}

		protected void EndLoading()
		{
			loading--;
		}

		/// <summary>
		/// Creates markers for the error in the text editor.
		/// </summary>
		/// <param name="userError">This error receives the created markers.</param>
		/// <param name="textEditor">Editor that receives marker.</param>
		protected void CreateErrorMarker(IError userError, ITextEditor textEditor)
		{
			// When called off the UI thread, marker creation is queued to the dispatcher with
			// BeginInvoke and this call returns before the markers exist.
			IDispatcher syncInvoke = ServiceManager.SyncInvoke;
			if (syncInvoke != null && syncInvoke.InvokeRequired)
			{
				syncInvoke.BeginInvoke(new Action<IError, ITextEditor>(CreateErrorMarkerCore), new object[] { userError, textEditor });
				return;
			}
			CreateErrorMarkerCore(userError, textEditor);
		}

		void CreateErrorMarkerCore(IError userError, ITextEditor textEditor)
		{
			// An error with no provider whose moniker matches this document is claimed by this
			// document.
			if (userError.ErrorProvider == null && userError.Moniker == this.Moniker)
				userError.ErrorProvider = this;

			IError error = userError;

			if (textEditor == null || error.Category == ErrorCategory.Task || error.Line <= 0 ||
				error.Line > textEditor.LinesCount || error.Column <= 0 ||
				!MiscUtils.CompareMonikers(error.Moniker, Moniker))
				return;

			List<ITextMarker> newMarkers = new List<ITextMarker>();
			ITextMarker txtMarker = null;
			TextMarkerType markerType;

			// With no span, the marker covers the name that starts at the error column on that
			// line.
			if (error.Span.IsEmpty)
			{
				string strLine = textEditor.GetLine(error.Line - 1);

				// Error.Column is 1-based; a column past the line end falls back to the start of
				// the line. Example: column 40 on a 20-character line gives startPos 0.
				int startPos = error.Column > strLine.Length ? 0 : error.Column - 1;
				string newStrLine = strLine.Substring(startPos);
				int substringStart = startPos;

				// Tokens are read from the substring with blanks omitted, so their positions are
				// relative to substringStart.
				Lexer lexer = new Lexer(newStrLine, LexerBehavior.OmitBlank);
				Token t = lexer.GetNextToken();

				// Only in the fallback case is the start moved forward to the first token, so
				// leading spaces are not marked.
				if (startPos == 0 && startPos < t.StartPosition)
					startPos = t.StartPosition;

				Token currentToken = t;
				// Example: on the line "FROM dbo.Tbl, t2" with column 6, startPos is 5 and the
				// loop reads dbo, the dot and Tbl, then stops at the comma.
				while (currentToken.Type == TokenType.Identifier || (currentToken.Type == TokenType.Symbol && ((char)currentToken.Value) == '.'))
				{
					currentToken = lexer.GetNextToken();
				}
				currentToken = lexer.PeekPreviousToken();
				// A span-less error is marked as an error only for the Error category; every other
				// category becomes a warning.
				markerType = error.Category == ErrorCategory.Error ? TextMarkerType.Error : TextMarkerType.Warning;
				// The end is the substring's start plus the token's end. Token positions are
				// relative to the substring.
				txtMarker = textEditor.Markers.Add(markerType, new TextSpan(startPos, error.Line - 1, substringStart + currentToken.EndPosition, error.Line - 1));
				if (txtMarker != null)
					newMarkers.Add(txtMarker);
			}
			else
			{
				// With a span, Error stays an error, Performance and Informational become
				// warnings, and other categories are highlights.
				markerType = TextMarkerType.Highlight;
				if (error.Category == ErrorCategory.Error)
					markerType = TextMarkerType.Error;
				else if (error.Category == ErrorCategory.Performance || error.Category == ErrorCategory.Informational)
					markerType = TextMarkerType.Warning;

				Point pos;
				Size size;
				// Shifting by minus one converts the 1-based error span into the editor's 0-based
				// lines and columns.
				TextSpan errorSpan = error.Span.Shift(-1, -1);
				// A span of height zero lies on one line and becomes a single marker.
				if (errorSpan.Size.Height == 0)
				{
					txtMarker = textEditor.Markers.Add(markerType, errorSpan);
					if (txtMarker != null)
						newMarkers.Add(txtMarker);
				}
				else
				{
					// Each line of a multi-line span gets its own marker. Example: height 2 gives
					// three markers: the first line from Left to its end, the middle line whole,
					// and the last line from 0 to Left plus Width.
					for (int j = 0; j <= errorSpan.Size.Height; j++)
					{
						if (j == 0)
						{
							pos = new Point(errorSpan.Left, errorSpan.Top);
							size = new Size(textEditor.GetLine(errorSpan.Top).Length - errorSpan.Left, 0);
						}
						else if (j == errorSpan.Size.Height)
						{
							pos = new Point(0, errorSpan.Top + j);
							size = new Size(errorSpan.Left + errorSpan.Size.Width, 0);
						}
						else
						{
							pos = new Point(0, errorSpan.Top + j);
							size = new Size(textEditor.GetLine(errorSpan.Top + j).Length, 0);
						}

						var txtMarker2 = textEditor.Markers.Add(markerType, new TextSpan(pos.X, pos.Y, pos.X + size.Width, pos.Y + size.Height));
						if (txtMarker2 != null)
							newMarkers.Add(txtMarker2);
					}
				}
			}

			// Each new marker shows the error description as its tooltip.
			foreach (ITextMarker txtMark in newMarkers)
			{
				txtMark.ToolTip = userError.Description;
			}

			// The markers are stored on the error, so OnRemoveError and
			// UpdateErrorsUnderliningMode can delete them later.
			userError.Markers.AddRange(newMarkers);
		}

        #region Document IDL implementation

        /// <summary>
        /// Resolves the executor from the container on first access and wires it to the document,
        /// so later reads return the same instance until Dispose.
        /// </summary>
        public ISqlExecutor SqlExecutor
        {
            get
            {
                if (sqlExecutor == null)
                {
                    sqlExecutor = container.Resolve<ISqlExecutor>();
                    OnSqlExecutorCreated();
                }

                return sqlExecutor;
            }
        }

        protected virtual void OnSqlExecutorCreated()
        {
            // The executor takes the document's name, moniker, connection and error provider at
            // creation; later changes to these are not copied here.
            sqlExecutor.Name = Name;
            sqlExecutor.Moniker = Moniker;
            sqlExecutor.ConnectionSupport = ConnectionSupport;
            sqlExecutor.ErrorProvider = this;

            // These five handlers are detached again in Dispose.
            sqlExecutor.ShowData += ShowData;
            sqlExecutor.BeforeShowData += SqlExecutor_BeforeShowData;
            sqlExecutor.Done += ExecuteDone;

            sqlExecutor.StatementExecuting += SqlExecutor_StatementExecuting;
            sqlExecutor.StatementExecutingSync += SqlExecutor_StatementExecutingSync;
        }

		/// <summary>
		/// Gets whether executing script redirects results to data window.
		/// </summary>
		protected virtual bool RedirectToDataWindow
		{
			// Redirecting is off in text mode, when the Data view is visible, or when the document
			// was opened on its Data view; otherwise the Document option decides.
			get
			{
				IDocumentView dataView = Views["Data"];
				if (textMode || (dataView != null && dataView.Visible) || initialView == "Data")
					return false;
                return (bool)ServiceManager.Options.GetValue("Document", "RedirectToDataWindow");
			}
		}

		/// <summary>
		/// Gets whether debugger manages debug process.
		/// </summary>
		protected static bool IsDebugging
		{
			// True only when the debugger service is loaded and has started.
			get { return ServiceManager.IsServiceLoaded<IDebuggerService>() && ServiceManager.Debugger.IsStarted(); }
		}

		/// <summary>
		/// Once the debugger has started, this counts as debugging when this moniker is the
		/// debugged document or when the debugger is paused or pausing.
		/// </summary>
		protected static bool IsDocumentDebugging(string moniker)
		{
			return ExecutableDocument.IsDebugging && (ServiceManager.Debugger.IsDocumentDebugging(moniker) ||
				ServiceManager.Debugger.Status == DebugStatus.Paused || ServiceManager.Debugger.Status == DebugStatus.Pausing);
		}

        #endregion Document IDL implementation

		#region Command handlers
		// universal
		public static void ExecuteSelection_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// For a SQL document the check needs a connection and an executable selection; for any
			// other document a non-blank selection is enough. The editor check goes to Visible and
			// the document check to Enabled.
			bool visible = false, enabled = false;
			var editor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
			if (editor != null)
			{
				enabled = !IsHostedOutsideMainWindow(editor) && editor.Source != null;
				if (enabled)
				{
					var document = editor.Document as ISqlDocument;
					if (document != null)
					{
						visible = document.ConnectionSupport != null && ((ExecutableDocument)document).CanExecuteSelection();
					}
					else
					{
						visible = editor.SelectedText.Trim('\t', ' ', '\r', '\n') != string.Empty;
					}
				}
			}
			command.Enabled = visible;
			command.Visible = enabled;
		}

		/// <summary>
		/// Needs an executable, non-debugged document whose active view is Code and whose selection
		/// is not only tabs, spaces and line breaks.
		/// </summary>
		private bool CanExecuteSelection()
		{
			bool result = CanExecute() && !IsDocumentDebugging(Moniker);
			if (result)
			{
				result = Window != null && Window.ActiveView == Views["Code"] && codeEditor != null
					&& codeEditor.SelectedText.Trim('\t', ' ', '\r', '\n').Length != 0;
			}
			return result;
		}

        /// <summary>
        /// When code completion is set up, an open connection's database is added as a server scope
        /// and the scope list is rebuilt.
        /// </summary>
        protected override void OnConnectionChanged(IDataConnectionSupport oldConnection)
        {
            if (adapterMultiHelper != null)
            {
                if (this.ConnectionSupport != null && ConnectionSupport.IsOpen && codeEditor != null)
                {
                    ZalbeLiaUtils.AddServerScope(ConnectionSupport, ConnectionSupport.Database, true);
                }

                UpdateLegalScopes();

            }
        }

        /// <summary>
        /// True only for a debuggable, connected document whose source yields a non-empty debug id
        /// from the language service.
        /// </summary>
        public virtual bool CanLaunchDebug
        {
            get 
            {
                if (Debuggable && ConnectionSupport != null && codeEditor != null)
			    {
                    IDbSource source = codeEditor.Source as IDbSource;
                    return source != null && ServiceManager.GetService<ILanguageService>().GetDebugId(codeEditor.Source, PointExtensions.InvalidPoint) != Guid.Empty;
                }
                return false;
            }
        }
 
        /// <summary>
        /// False here, which keeps debugging off unless a subclass overrides it.
        /// </summary>
        public virtual bool Debuggable
        {
            get 
            {
                return false;
            }
        }

        #endregion


        #region IErrorProvider Members

		/// <summary>Add custom error to error window.</summary>
		/// <param name="category">Error category.</param>
		/// <param name="description">Error description.</param>
		/// <param name="moniker">Error source identifier.</param>
		/// <param name="value">Text span of the error.</param>
		public virtual IError AddError(ErrorCategory category, string description, string moniker, object value)
		{
			// A null moniker means the error belongs to this document; value must be a TextSpan
			// because it is cast directly.
			if (moniker == null)
				moniker = this.Moniker;
			HtmlError error = new HtmlError(this, category, description, moniker, (TextSpan)value);

			// The error always goes to the list; underlining happens only while
			// underlineErrorsMode is on.
			ServiceManager.ErrorList.Add(error);

            if (underlineErrorsMode)
            {
                // An error of this document with a valid position is marked here; an error for
                // another moniker is marked by that document if it is open and is an
                // ExecutableDocument.
                if (codeEditor != null && error.Line > 0 && error.Column > 0 && moniker == Moniker)
                {
                    CreateErrorMarker(error);
                }
                else if (moniker != Moniker)
                {
                    var document = ServiceManager.Documents.FindDocument(moniker) as ExecutableDocument;
                    if (document != null)
                        document.CreateErrorMarker(error);
                }
            }
			return error;
		}

		/// <summary>Handles navigation to error.</summary>
		/// <param name="error">Error to navigate to.</param>
		public virtual void NavigateToError(IError error)
		{
			// MiscUtils.CompareMonikers decides whether the error is in this document or must be
			// opened elsewhere.
			if (MiscUtils.CompareMonikers(Moniker, error.Moniker))
				NavigateToErrorInActiveDocument(error);
			else
				NavigateToErrorInDocument(error);
		}

		private void NavigateToErrorInActiveDocument(IError error)
		{
			if (Window != null)
			{
				IDocumentView codeView = Views["Code"];
				if (Window.ActiveView != codeView)
					Window.ActiveView = codeView;

				// The caret goes to the end of the span, converted from 1-based to 0-based; a span
				// whose start and end are both empty leaves the caret where it is.
				if (error.Span.Start != Point.Empty || error.Span.End != Point.Empty)
					codeEditor.CaretPosition = new Point(error.Span.Right - 1, error.Span.Bottom - 1);
			}
		}

		private void NavigateToErrorInDocument(IError error)
		{
			// Opens the other document in its Code view, throws a MessageException if it cannot be
			// opened, and lets that document navigate.
			IDocumentWindow window = ServiceManager.UIShell.OpenEditor(error.Moniker, "Code");
			if (window == null)
				throw new MessageException(SR.ErrorNavigationFailedExists);

			window.Activate();
			IErrorProvider document = window.Document as IErrorProvider;
			if (document != null)
				document.NavigateToError(error);
		}

		/// <summary>
		/// This member is called by the error list when the error is removed.
		/// It allows the errror provider to remove any associated IHighlightElement,
		/// IErrorHighlightMarker, etc.
		/// </summary>
		/// <param name="error">IError instance passed when the error was originally added.</param>
		public void OnRemoveError(IError error)
		{
			// Deletes the markers that CreateErrorMarkerCore attached to the error; without an
			// editor nothing is deleted.
			if (codeEditor != null)
			{
				var markers = error.Markers;
				if (markers != null)
					foreach (ITextMarker marker in markers)
						if (marker != null)
							marker.Delete();
			}
		}

		/// <summary>
		/// Returns whether the errors from this provider can be navigated to.
		/// </summary>
		/// <param name="error">IError whose ability to be navigated should be determined.</param>
		/// <returns>Errors from this provider can always be navigated.</returns>
		public bool CanNavigate(IError error)
		{
			// Always true, so every error from this provider can be navigated to.
			return true;
		}

		#endregion IErrorProvider Members

		#region ICommandsFilter Members

		/// <summary>
		/// Filters are kept by commandTargetHelper.
		/// </summary>
		public void AddCommandsFilter(ICommandTarget target)
		{
            commandTargetHelper.AddCommandsFilter(target);
		}

		public void RemoveCommandsFilter(ICommandTarget target)
		{
            commandTargetHelper.RemoveCommandsFilter(target);
		}

		#endregion ICommandsFilter Members

		#region Command Update/Invoke Handling

		public static void ExecuteSelection_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			var editor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
			if (editor != null)
			{
				IDbSource source = (IDbSource)editor.Source;
				// The delimiter statement in effect at the selection is put in front of the
				// selected text, so the fragment runs with the same delimiter.
				string result = source.GetDelimiterStatement(editor.Selection.Location) + editor.SelectedText;
				ExecuteScriptInNewDocument(editor.Document, result, editor.Selection);
			}
		}

		public static void ExecuteCurrent_Update(ICommand command, ref CommandStatus status, object instance)
		{
			bool enabled = false, visible = false;
			var editor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
			if (editor != null)
			{
				// Visible only when the editor is in the main window and its source allows
				// editing; enabled only with an empty selection and, for a SQL document, a
				// connected, executable document that is not being debugged.
				visible = !IsHostedOutsideMainWindow(editor) && editor.Source != null && (editor.Source.Options & SourceOptions.EditingAvailable) == SourceOptions.EditingAvailable;
				if (visible)
				{
					ISqlDocument document = editor.Document as ISqlDocument;
					if (visible)
					{
						enabled = editor.Selection.Size == Size.Empty && (document == null || document.ConnectionSupport != null && document.CanExecute()
							&& !IsDocumentDebugging(editor.Document.Moniker));
					}
				}
			}
			command.Enabled = enabled;
			command.Visible = visible;
		}

		/// <summary>
		/// Runs the statement under the caret; nothing happens without a source, a script context,
		/// or statement text.
		/// </summary>
		public static void ExecuteCurrent_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
			var editor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
			if (editor == null || editor.Source == null)
				return;

			var dbSource = editor.Source as IDbSource;
			IScriptContext scriptContext = dbSource.TryGetScriptContext(editor.CaretPosition, TextAction.Select);
			if (scriptContext != null)
			{
				string result = dbSource.GetText(scriptContext, false);
				if (!string.IsNullOrEmpty(result))
				{
					// The statement's span is passed on so the executing document can focus that
					// region.
					ExecuteScriptInNewDocument(editor.Document, result, scriptContext.TextSpan.ToRect());
				}
			}
        }
		
		/// <summary>
		/// Runs everything from the start of the text through the end of the statement under the
		/// caret, or up to the caret when no statement is found there.
		/// </summary>
		void ExecuteToCursor_Invoke(ICommand c, ref CommandStatus e, object f)
        {
            var editor = ServiceManager.TextEditors.ActiveEditor  as ICodeEditor;

            if (editor != null)
            {
                var handlerSource = editor.Source as IDbSource;

                var scriptContext = handlerSource.TryGetScriptContext(editor.CaretPosition, TextAction.Select);

                var documentEnd = editor.CaretPosition;

                if (scriptContext != null)
                {
                    documentEnd = scriptContext.TextSpan.End;
                }
                // Example: with the caret inside the third statement, the span runs from (0,0) to
                // that statement's end, so all three statements run.
                var selectSpan = new TextSpan(new Point(0), documentEnd);
                string result = editor.GetSpanText(selectSpan);

                ExecuteScriptInNewDocument(editor.Document, result, selectSpan.ToRect());
            }
        }

		/// <summary>
		/// Forwards the command to the service when it is enabled, reloads the server scope as a
		/// database change, and marks the source dirty so it is processed again.
		/// </summary>
		void RefreshSuggestions_Invoke(ICommand c, ref CommandStatus e, object f)
		{
            var service = ServiceManager.GetService<IZalbeLiaService>();
            if (service.Enabled)
            {
                ((ICommandTarget)service).InvokeCommand(c, f);
            }
            ZalbeLiaUtils.UpdateServerScope(ConnectionSupport, DatabaseName, DeclarationUpdateType.DatabaseChanged);

            if (codeEditor != null)
            {
                codeEditor.Source.IsDirty = true;
            }
		}

        void RefreshSuggestions_Update(ICommand c, ref CommandStatus e, object f)
        {
            c.Enabled = (ConnectionSupport != null);
        }

		/// <summary>
		/// Only marks the source dirty and reports the command as handled.
		/// </summary>
		void ClearSuggestions_Invoke(ICommand c, ref CommandStatus e, object f)
		{
            if (codeEditor != null)
            {
			    codeEditor.Source.IsDirty = true;
            }
			e = CommandStatus.Handled;
		}

		void ChangeTextEditorsState()
		{
			// Every view control that supports code completion switches state, not just the code
			// editor.
			Views.OfType<IDocumentView>().Select(v => v.Control).OfType<ICodeComplitionSupport>().ToList().ForEach(c => c.ChangeState());
		}

		void CodeCompletion_Invoke(ICommand c, ref CommandStatus e, object f)
		{
			ChangeTextEditorsState();

            // Acts as a toggle: hosted helpers are removed, otherwise helpers are created and the
            // source marked dirty; each direction is tracked as an analytics feature.
            if (adapterMultiHelper != null && adapterMultiHelper.IsHosted)
			{
				adapterMultiHelper.RemoveAdapterHelpers();
				ServiceManager.Analytics.TrackFeature("DocumentCodeCompletion.Disable");
			}
			else
			{
				CreateAdapterHelpers();

				if (codeEditor != null && codeEditor.Source != null)
                    codeEditor.Source.IsDirty = true; // force code completion

				ServiceManager.Analytics.TrackFeature("DocumentCodeCompletion.Enable");
			}
		}

		/// <summary>
		/// The command is checked while the helpers are hosted, and its text and tooltip change
		/// between enable and disable.
		/// </summary>
		void CodeCompletion_Update(ICommand c, ref CommandStatus e, object f)
		{
			IZalbeLiaService sqlcs = ServiceManager.TryGetService<IZalbeLiaService>();

			c.Visible = sqlcs != null;

			c.Enabled = c.Visible && sqlcs.Enabled;
            c.Checked = c.Enabled && adapterMultiHelper != null && adapterMultiHelper.IsHosted;

			if (c.Checked)
			{
				c.Text = ZalbeLiaSR.DisableCodeCompletionCmdText;
				c.ToolTip = ZalbeLiaSR.DisableCodeCompletionCmdToolTip;
			}
			else
			{
				c.Text = ZalbeLiaSR.EnableCodeCompletionCmdText;
				c.ToolTip = ZalbeLiaSR.EnableCodeCompletionCmdToolTip;
			}
		}

        void Execute_Invoke(ICommand c, ref CommandStatus status, object f)
        {
            // This local variable hides the codeEditor field and refers to whatever editor is
            // active.
            ICodeEditor codeEditor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
            if (codeEditor != null)
            {
                // A non-empty selection runs only the selection; otherwise the whole document runs
                // from page 0.
                if (!codeEditor.Selection.IsEmpty)
                {
                    ExecuteSelection_Invoke(null, ref status, f);
                    return;
                }
            }
            StartExecution();
        }

		protected void Execute_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Visible = true;
			// Always visible; enabled only when the document can execute and is not being
			// debugged, with a tooltip that depends on whether text is selected.
			command.Enabled = this.CanExecute() && !IsDocumentDebugging(this.Moniker);
			if (command.Enabled)
			{
				var editor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
				if (editor != null)
				{
					if (!editor.Selection.IsEmpty)
					{
						command.ToolTip = CommonServicesSR.ExecuteSelectionCmdToolTip;
						return;
					}
				}
				command.ToolTip = CommonServicesSR.ExecuteCmdToolTip;
			}
		}
		
		#region Misc methods for command handlers

		/// <summary>
		/// A SQL document runs the fragment itself; for any other document a new SQL document is
		/// created on the active connectable document's connection and runs the text.
		/// </summary>
		static void ExecuteScriptInNewDocument(IDocument document, string sql, Rectangle focusedRect)
		{
			try
			{
				var sqlDocument = document as ISqlDocument;
				if (sqlDocument != null)
				{
					sqlDocument.StartFragmentExecution(sql, focusedRect);
				}
				else
				{
					// Without an active connectable document nothing is run.
					var documentActive = SytaTorUtils.GetConnectable(false);
					if (documentActive != null)
					{
						// The new document gets a generated Code moniker and the editor factory of
						// the connection; if it is not a SQL document the method returns.
						sqlDocument = ServiceManager.Documents.CreateDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Code"), "Code",
							documentActive.ConnectionSupport.Factory.EditorFactoryId, true) as ISqlDocument;
						if (sqlDocument == null)
							return;
						sqlDocument.ConnectionSupport = documentActive.ConnectionSupport;
						var documentInfo = documentActive as ISqlDocument;
						// Reading SqlExecutor creates the executor, which then takes the source
						// document's database name so the fragment runs against the same database.
						if (documentInfo != null && ((ExecutableDocument)sqlDocument).SqlExecutor != null)
							((ExecutableDocument)sqlDocument).SqlExecutor.Database = documentInfo.DatabaseName;
						// The text is set, a window is created, and the document is marked
						// modified before execution starts.
						sqlDocument.Sql = sql;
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

		#endregion Misc methods for command handlers

		/// <summary>
		/// Walks from the editor's window up through its parents to the first window with a system
		/// menu and reports whether that window is not the main window; with no such window it
		/// returns false.
		/// </summary>
		private static bool IsHostedOutsideMainWindow(ITextEditor textEditor)
		{
			const int GWL_STYLE = -16;
			const int WS_SYSMENU = 0x80000;
			for (IntPtr h = ((Control)textEditor).Handle; h != IntPtr.Zero; h = UnsafeNativeMethods.GetParent(h))
			{
				int wndStyle = UnsafeNativeMethods.GetWindowLong(h, GWL_STYLE);
				if ((wndStyle & WS_SYSMENU) != 0)
					return h != ServiceManager.MainWindow.Handle;
			}
			return false;
		}

		private void Design_Update(ICommand c, ref CommandStatus e, object f)
		{
			var editor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
			// The active editor is preferred, with this document's editor as a fallback.
			if (editor == null) editor = codeEditor;
			c.Visible = c.Enabled = ServiceManager.IsServiceRegistered<IQueryBuilderService>()
				&& editor != null && !editor.ReadOnly && editor.Source != null && this.ConnectionSupport != null;
		}

		/// <summary>
		/// Opens the connection first; the command name picks design or insert, and any exception
		/// is passed to HandleException.
		/// </summary>
		private void QueryBuilder_Invoke(ICommand c, ref CommandStatus e, object f)
		{
			var editor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
			if (editor == null) editor = codeEditor;

			var service = ServiceManager.GetService<IQueryBuilderService>();
			if (editor == null) return;
			try
			{
				ConnectionSupport.Open();
				if (c.Name == "Design")
					service.DesignQuery(ConnectionSupport, editor, false);
				else
					service.InsertQuery(ConnectionSupport, editor);
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
		}

		/// <summary>
		/// Enabled and visible only when the query builder service is registered and an editable
		/// editor with a source has a connection.
		/// </summary>
		private void InsertSql_Update(ICommand c, ref CommandStatus e, object f)
		{
			ICodeEditor editor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
			if (editor == null) editor = codeEditor;

            bool enabled = ServiceManager.IsServiceRegistered<IQueryBuilderService>() &&
                editor != null && !editor.ReadOnly && ConnectionSupport != null && editor.Source != null;
			c.Enabled = enabled;
			c.Visible = enabled;
		}

        /// <summary>
        /// While debugging, the command is marked handled and its state left unchanged; otherwise
        /// CanLaunchDebug sets both flags.
        /// </summary>
        private void LaunchRun_Update(ICommand c, ref CommandStatus e, object f)
        {
            if (IsDebugging)
            {
                e = CommandStatus.Handled;
                return;
            }
            c.Visible = c.Enabled = CanLaunchDebug;
        }

		private void LaunchRun_Invoked(ICommand c, ref CommandStatus e, object f)
		{
			if (IsDebugging)
			{
				e = CommandStatus.Handled;
				return;
			}

			// Run and StepOver map to their own step kinds; any other name, here StepInto, starts
			// with StepInto.
			StepKind initialStepKind = (c.Name == "Run") ? StepKind.Run :
				(c.Name == "StepOver" ? StepKind.StepOver : StepKind.StepInto);

			LaunchDebug(this, initialStepKind, PointExtensions.InvalidPoint);
		}

		/// <summary>
		/// Uses the given document's editor and debug id; runToPoint is InvalidPoint for a plain
		/// launch and the caret position for run-to-cursor.
		/// </summary>
		protected virtual void LaunchDebug(ExecutableDocument document, StepKind initialStepKind, Point runToPoint)
		{
			document.CheckCodeEditor();
			if (document.codeEditor != null)
			{
				DebugTarget target = new DebugTarget(container, GetDebuggerId(document), initialStepKind, 
					runToPoint, DebugTargetType.QueryResultDocument, document);
				ServiceManager.Debugger.StartDebug(target);
			}
		}

		/// <summary>
		/// Asks the language service for the debug id of the whole source, with no position.
		/// </summary>
		public Guid GetDebuggerId(ExecutableDocument document)
		{
			return ServiceManager.GetService<ILanguageService>().GetDebugId(document.codeEditor.Source, PointExtensions.InvalidPoint);
		}

		private static void RunToCursor_Update(ICommand c, ref CommandStatus e, object f)
		{
			var editor = ServiceManager.TextEditors.ActiveEditor;
			bool isDebugging = ExecutableDocument.IsDebugging;
			// Inside Visual Studio, an active debug session is left to the host by marking the
			// command handled.
			if (ServiceManager.Shell.IdeType == IdeType.VisualStudio && isDebugging)
			{
				e = CommandStatus.Handled;
				return;
			}
			c.Visible = editor != null && editor.Document != null && editor.Document is IDebugDocument
				&& ((IDebugDocument)editor.Document).Debuggable;
			// Enabled before debugging when the document can launch, or during debugging while the
			// debugger is waiting.
			c.Enabled = c.Visible && editor.Document is IDebugDocument && (!isDebugging && ((IDebugDocument)editor.Document).CanLaunchDebug
				|| isDebugging && ServiceManager.Debugger.IsWaiting());
		}

		private void RunToCursor_Invoked(ICommand c, ref CommandStatus e, object f)
		{
			var debuggerService = ServiceManager.Debugger;
			if (ServiceManager.Shell.IdeType == IdeType.VisualStudio && debuggerService.IsStarted())
			{
				e = CommandStatus.Handled;
				return;
			}

			var editor = ServiceManager.TextEditors.ActiveEditor;
			if (editor == null)
				return;
			var document = editor.Document as ExecutableDocument;
			if (document == null)
				return;

			// A running debugger runs to the caret; otherwise a new session starts with Run and
			// stops at the caret.
			if (debuggerService.IsStarted())
			{
				debuggerService.RunToCursor(document, editor.CaretPosition);
			}
			else
			{
				LaunchDebug(document, StepKind.Run, editor.CaretPosition);
			}
		}

		private void ToggleBreakpoint_Update(ICommand c, ref CommandStatus e, object f)
		{
			// Enabled whenever the active document supports debugging.
			c.Enabled = ServiceManager.Documents.ActiveDocument is IDebugDocument;
		}

		/// <summary>
		/// Toggles a breakpoint at the caret of this document's Code view editor.
		/// </summary>
		private void ToggleBreakpoint_Invoked(ICommand c, ref CommandStatus e, object f)
		{
			if (Views["Code"] != null)
			{
				ICodeEditor editor = Views["Code"].Control as ICodeEditor;
				if (editor != null)
				{
					editor.AddRemoveBreakpoint(container, editor.CaretPosition);
				}
			}
		}

		private void InsertBreakpoint_Update(ICommand c, ref CommandStatus e, object f)
		{
			ITextEditor editor = ServiceManager.TextEditors.ActiveEditor;
			// Only this document's own editor counts, so the command is hidden when another editor
			// is active.
			if (editor != codeEditor)
				editor = null;
			c.Visible = editor != null && Debuggable;
			c.Enabled = c.Visible;

			if (c.Enabled)
			{
				ITextMarker marker = GetBreakpointMarker(editor, TextMarkerType.Breakpoint);

				// A breakpoint marker on the caret line changes the command text to deletion.
				if (marker != null && marker.MarkerType == TextMarkerType.Breakpoint)
				{
					c.Text = SR.DeleteBreakpointCmdText;
					c.ToolTip = SR.DeleteBreakpointCmdToolTip;
				}
			}
		}

		/// <summary>
		/// Looks for Breakpoint, then EnabledBreakpoint, then DisabledBreakpoint markers on the
		/// caret line and deletes the first one found; if none exists, a zero-width Breakpoint
		/// marker is added at the caret.
		/// </summary>
		private void InsertBreakpoint_Invoked(ICommand c, ref CommandStatus e, object f)
		{
			ITextEditor editor = codeEditor;
			if (editor != null)
			{
				ITextMarker marker = GetBreakpointMarker(editor, TextMarkerType.Breakpoint);
				if (marker == null)
					marker = GetBreakpointMarker(editor, TextMarkerType.EnabledBreakpoint);
				if (marker == null)
					marker = GetBreakpointMarker(editor, TextMarkerType.DisabledBreakpoint);
				if (marker != null)
				{
					marker.Delete();
					return;
				}
				marker = editor.Markers.Add(TextMarkerType.Breakpoint, new TextSpan(editor.CaretPosition, editor.CaretPosition));
			}
		}

		private static ITextMarker GetBreakpointMarker(ITextEditor editor, TextMarkerType markerType)
		{
			// Only markers on the caret's line are searched, and the first one of the requested
			// type is returned.
			IList<ITextMarker> markers = editor.Markers.GetMarkers(editor.CaretPosition.Y);
			if (markers != null)
				foreach (ITextMarker marker in markers)
					if (marker.MarkerType == markerType)
						return marker;
			return null;
		}

		#endregion Command Update/Invoke Handling

        #region ZalbeLiaEnvironmentDescriptorEx

        /// <summary>
        /// Returns the document's Provider.
        /// </summary>
        public Guid FactoryId
        {
            get { return this.Provider; }
        }

        /// <summary>
        /// A project document uses its project path as its scope; any other document uses its
        /// moniker.
        /// </summary>
        public string ActiveScope
        {
            get
            {
                var project = this.Hierarchy as IProject;
                if (project != null)
                {
                    return project.ProjectPath;
                }
                return Moniker;
            }
        }

        public IList<String> LegalScopes
        {
            get { return legalScopes; }
        }

        /// <summary>
        /// The database comes from the script state at the position with quotes cleared, or from an
        /// open connection when that is empty, and becomes the default database owner.
        /// </summary>
        public IDefaultNameMap GetDefaultOwners(Point position)
        {
            ISqlScriptState scriptState = GetScriptState(position);
            var nameConverter = container.Resolve<ISchemaObjectNameConverter>();
            string db = (scriptState != null) ? nameConverter.ClearQuotes(scriptState.Database) : null;

            if (string.IsNullOrEmpty(db) && ConnectionSupport != null && ConnectionSupport.IsOpen)
            {
                db = ConnectionSupport.Database;
            }
            DefaultNameMap result = new DefaultNameMap(false);
            result.SetCurrentOwner(DeclarationType.Database, db);
            return result;
        }

        /// <summary>
        /// Reads the parse-time script state at the position from the editor's source.
        /// </summary>
        public ISqlScriptState GetScriptState(Point position)
        {
			return ((IDbSource)this.codeEditor.Source).GetScriptState(position, TextAction.Parse);
        }

        #endregion
        #region IZalbeLiaCodeSnippetTarget Members

        /// <summary>
        /// Inserts code snippet
        /// </summary>
        /// <param name="snippet">A text fragment.</param>
        public void InsertSnippet(ICodeFragment snippet)
        {
            ((ICodeSnippetTarget)adapterMultiHelper).InsertSnippet(snippet);
        }

#endregion
        #region IAboutInfoProvider Members

        /// <summary>
        /// The connection description comes from SytaTorUtils.
        /// </summary>
        public string GetAboutInfo()
        {
            return SytaTorUtils.GetConnectionAboutInfo(ConnectionSupport);
        }

        #endregion

        #region IOutlinedDocument Members

        /// <summary>
        /// The active view's own outline comes first; otherwise a SourceOutline is resolved for the
        /// editor, and null is returned when there is no editor source.
        /// </summary>
        public virtual IOutline GetOutline()
        {
            if (Window != null && Window.ActiveView != null && Window.ActiveView.Control != null)
            {
                IOutlineSupport outlinedView = Window.ActiveView.Control as IOutlineSupport;
	            if (outlinedView != null && outlinedView.Outline != null)
	            {
		            return outlinedView.Outline;
	            }
            }
            if (codeEditor != null && codeEditor.Source != null)
            {
                return container.Resolve<IOutline>("SourceOutline", codeEditor);
            }
            return null;
        }

        #endregion

        #region ZalbeLiaEnvironmentDescriptor

        protected void UpdateLegalScopes()
        {
            // Example: a project at path P with a connection scope moniker M gives the list P, M,
            // then the container id, which is always added last.
            legalScopes.Clear();

            if (!String.IsNullOrEmpty(ActiveScope))
            {
                legalScopes.Add(ActiveScope);
            }
            if (ConnectionSupport != null && ZalbeLiaUtils.CanGetConnectionScopeMoniker(ConnectionSupport.Provider))
            {
                legalScopes.Add(ZalbeLiaUtils.GetConnectionScopeMoniker(ConnectionSupport));
            }
            legalScopes.Add(this.container.Id.ToString());
        }
       
        #endregion

      
        #region SqlExecutor event handlers

        /// <summary>
        /// Ignored while disposing; outside the normal IDE the window is told that the state
        /// changed, and a finished execution stops the data view from waiting for external data.
        /// </summary>
        protected virtual void ExecuteDone(object sender, AsyncOperationEventArgs e)
        {
            if (IsDisposing)
                return;

            if (ServiceManager.Shell.IdeType != IdeType.Normal)
            {
                if (this.Window != null)
                {
                    this.Window.OnDocumentStateChanged();
                }
            }
            if (this.Views["Data"] != null
                && this.Views["Data"].Control != null
                && sqlExecutor.IsDone)
            {
                (Views["Data"].Control as IDataView).WaitingForExternalData = false;		
            }
        }

        private void SqlExecutor_StatementExecuting(object sender, StatementExecutingEventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var h = StatementExecuting;
            if (h != null)
                h(sender, e);
        }

        private void SqlExecutor_StatementExecutingSync(object sender, StatementExecutingEventArgs e)
        {
            var h = StatementExecutingSync;
            if (h != null)
                h(sender, e);
        }

        #endregion

        #region Code Editor, document and document view event handlers

        /// <summary>
        /// Forwards to the virtual OnCodeEditorEnter.
        /// </summary>
        private void Code_Enter(object sender, EventArgs e)
        {
            OnCodeEditorEnter();
        }

        private void Data_Enter(object sender, EventArgs e)
        {
            OnDataViewEnter();
        }

        /// <summary>
        /// Edits made while loading are ignored; other changes mark the text as user-modified and
        /// call OnUserTextChange.
        /// </summary>
        private void Code_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsLoading)
            {
                textModifiedByUser = true;
                OnUserTextChange();
            }
        }

    #endregion Code Editor, document and document view event handlers

		#region ErrorList event handlers

		#region Parser

		/// <summary>
		/// After each parse of a project-linked source, the project updates this item's status and
		/// is told that it reparsed.
		/// </summary>
		private void Code_Parsed(object sender, EventArgs e)
		{
		    var project = this.Hierarchy as IDbProject;
		    if (project != null && this.Item != null)
		    {
		        project.UpdateNodeStatus(this.Item);
		        project.OnReparsed();
		    }
		}

	    #endregion Parser

		#region Options

		/// <summary>
		/// A changed underline option in the Language group is stored and applied at once; a change
		/// to the code-completion factory options re-adds the server scope for an open connection.
		/// </summary>
		private void Options_OptionsChanged(object sender, OptionsChangedEventArgs e)
		{
			if (ServiceManager.Features.IsAvailable("ZalbeLiaTextEditorAdvanced") && e.OptionGroupId == "Language")
			{
				bool newValue = e.OptionGroup.GetValue<bool>("UnderlineSyntaxErrors");
				if (newValue != underlineErrorsMode)
				{
					UpdateErrorsUnderliningMode(underlineErrorsMode = newValue);
				}
			}

			if (codeEditor != null && ConnectionSupport != null && ConnectionSupport.IsOpen && adapterMultiHelper != null
				&& container.Resolve<IZalbeLiaFactory>().Options == e.OptionGroup)
			{
				ZalbeLiaUtils.AddServerScope(ConnectionSupport, DatabaseName, true);
			}
		}

		/// <summary>
		/// The error list stays locked for the whole pass; enabling creates markers for every
		/// listed error, and disabling deletes the markers of every listed error, including those
		/// of other documents.
		/// </summary>
		private void UpdateErrorsUnderliningMode(bool enabled)
		{
			IError error = null;
			lock (ServiceManager.ErrorList.SyncRoot)
			for (int i = 0; i < ServiceManager.ErrorList.Count; i++)
			{
				error = ServiceManager.ErrorList[i];
				if (enabled)
				{
					CreateErrorMarker(error);
				}
				else
				{
					var markers = error.Markers;
					if (markers != null)
						foreach (var marker in markers)
						{
							if (marker != null) marker.Delete();
						}
				}
			}
		}

		#endregion Options

        #region IZalbeLiaEnvironmentDescriptor Members

        /// <summary>
        /// Adapts the state-change handler to the EventHandler signature.
        /// </summary>
        private void OnConnectionSupportStateChange(object sender, EventArgs e)
        {
            OnConnectionSupportStateChange();
        }

#endregion IZalbeLiaEnvironmentDescriptor Members

		#endregion ErrorList event handlers

        #region CodeEditoEvents


		/// <summary>
		/// Instance wrapper around the static ExecuteCurrent_Update so subclasses can override the
		/// enabled state of ExecuteCurrent and ExecuteToCursor.
		/// </summary>
		virtual protected void ExecuteCurrentUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			ExecuteCurrent_Update(command, ref status, instance);
		}

#endregion
		#endregion Methods
    }
}
