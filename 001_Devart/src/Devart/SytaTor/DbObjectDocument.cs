using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Devart.SytaTor.DbObjects;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.AsyncOperation;
using Devart.Shell.Common.Controls;
using Devart.Shell.Common.Document;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Debugger;
using CommandStatus = Devart.Shell.CommandStatus;
using System.Drawing;
using Devart.Ole.UndoManager;
using System.Globalization;
using System.Threading;
using Devart.SytaTor.Utils;
using Devart.SytaTor.CodeDom;
using Devart.SytaTor.ScriptSupport;
using ArgumentException = System.ArgumentException;

namespace Devart.SytaTor
{
    public partial class DbObjectDocument : ConnectedDocument, IDbObjectDocument, IDocument, IConnectable, ISupportSplittedLayout, IPersistProjectOptions, IPropertyProvider, INavigable, ILocation, IErrorTarget
	{
		#region Fields

		/// <summary>
		/// Manager whose modify, remove and rename events the document handles; it is replaced in
		/// InitDatabaseObject and when the connection support reports that its manager was
		/// invalidated.
		/// </summary>
		private DbObjectManager dbObjectManager;
		/// <summary>
		/// Key of the object in dbObjectManager, built from the object's type and full name with no
		/// owner type. IsNodeSuitable and the DbObject getter compare against it, so it is
		/// recomputed after a first save, a rename or a reload.
		/// </summary>
		private string objectId;
		/// <summary>
		/// Set from DocumentUtils.GenerateObjectMoniker; error entries, debugger checks and the
		/// duplicate-document check in CheckObjectChangesAllowed all match on it.
		/// </summary>
		private string moniker;
		/// <summary>
		/// The document's own instance of the object. The DbObject property returns the manager's
		/// instance instead while this one exists in the database.
		/// </summary>
		private Devart.SytaTor.DbObjects.DbObject dbObject;
		private IDocumentView activeDocumentView;
		/// <summary>
		/// Set in CreateVisualEditor only; null means the document is text-only, and most code
		/// tests it before touching editor.
		/// </summary>
		private IDbObjectEditor visualEditor;
		/// <summary>
		/// Same instance as visualEditor seen through its extended interface; both are set
		/// together, so a null visualEditor also means editor must not be used.
		/// </summary>
		private IDbObjectEditorEx editor;
		private HierarchyBase hierarchy;
		/// <summary>
		/// Mirror of the last value passed to SetModified; it is ORed into Modified and read by
		/// Undo to decide whether to notify the document service.
		/// </summary>
		private bool lastModified;
		/// <summary>
		/// Set by LoadProjectOptions when the document is restored from a project. While it is true
		/// Initialize skips describing and editor initialization and leaves dbObjectCheckDone
		/// false, so CheckObjectValid runs Initialize again on the next activation or window
		/// change.
		/// </summary>
		private bool invalid;
		/// <summary>
		/// Once true, CheckObjectValid does nothing; Initialize sets it only for a document that is
		/// not invalid.
		/// </summary>
		private bool dbObjectCheckDone;
		private bool isPinned;
		/// <summary>
		/// True while Initialize runs for an object already bound and while Reload runs; view
		/// helpers then reuse the registered views instead of creating and registering new ones,
		/// and UpdateDocumentProperties skips notifying the document service.
		/// </summary>
		private bool isReloading;
		private ProcedureExecutor procedureExecutor;
		/// <summary>
		/// When true, activating the Data view calls TryExecuteProcedure to clear and refresh it.
		/// TryExecuteProcedure sets it false after refreshing the active Data view and true
		/// whenever it cannot.
		/// </summary>
		private bool lockDataViewClear;
		/// <summary>
		/// True only inside Save. IsNeedReload and OnDbObjectRemoved ignore manager events while it
		/// is set, and PrepareObject resets the stored object's describe state.
		/// </summary>
		protected bool saving;
		protected ICodeFormatter sqlFormatter;
		/// <summary>
		/// Created on first use by DelayedInvokeTimer and detached and dropped in Dispose.
		/// </summary>
		private System.Windows.Forms.Timer delayedInvokeTimer;
		private IObjectRepository repository;
		private IDbObjectSourceConnection sourceConnection;
		/// <summary>
		/// Set by ProcessException when the repository reports a problem while filling;
		/// UpdateRepository resets it before each fill, and PrepareObject reads it to block the
		/// editor and skip the model.
		/// </summary>
		private bool repositoryProblemExist;
		/// <summary>
		/// Backs VisibleViews; ShowView and HideView only raise ViewChanged and do not change this
		/// list themselves.
		/// </summary>
		private IList<IDocumentView> visibleViews;
		/// <summary>
		/// Main view used only when there is no visual editor; with one, MainView always returns
		/// the Code view.
		/// </summary>
		private IDocumentView mainView;
		private bool isLayoutActive;
		private ISchemaComparisonOptions synchronizationOptions;
		private ISchemaComparisonOptions minimalSynchronizationOptions;
		private ISchemaObjectNameConverter cNameConverter;
		private bool showDataViewPref;
		/// <summary>
		/// True after Initialize when the code editor exists and is writable; OnUserTextChange
		/// starts the parse timer only while it is set.
		/// </summary>
		private bool isArtificalEditabilityEnabled;
		/// <summary>
		/// Snapshot kept between Undo and Redo: Undo stores a clone of the editor's local object
		/// after reloading, and Reload restores from it on Redo.
		/// </summary>
		private IDbObject undoDbObject;
		private bool isMainViewProminent;
		private int optionsMainViewSpace;
		protected bool allowDataViewForTable = true;
		/// <summary>
		/// When true, the code text is regenerated from the visual editor before the Code view is
		/// shown; RefreshCodeEditor and RefreshEditorNotModifyingDbObject clear it.
		/// </summary>
		private bool refreshEditorRequired = true;
		/// <summary>
		/// Held true while Undo runs so UpdateDocumentProperties does not call the window's
		/// OnDocumentStateChanged in the middle of the reload.
		/// </summary>
		private bool LockWindowUpdate { get; set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Resolves the name converter and SQL formatter and maps each command name to its execute
		/// and update handlers; the two compile commands go through the virtual
		/// RegisterCompileHandlers, which derived classes can override.
		/// </summary>
		public DbObjectDocument(IIocContainer container, IHierarchy hierarchy, INode item, string initialView)
			: base(container, hierarchy, item, initialView)
		{
			// An empty initial view means the General page; CreateVisualEditor changes it to Code
			// when no visual editor can be created.
			if (string.IsNullOrEmpty(initialView))
				this.initialView = "General";

			this.cNameConverter = container.Resolve<ISchemaObjectNameConverter>();
			this.sqlFormatter = IocContainerExtensions.ResolveDbLanguage(container).CreateFormatter();

			this.RegisterCommandHandlers("Print", "Standard", this.OnPrint, this.OnUpdatePrint);
			this.RegisterCommandHandlers("StopExecution", "Document", this.OnStopExecution, this.OnUpdateStopExecution);
			this.RegisterCommandHandlers("RefreshDbObject", "Document", this.OnRefreshDbObject, this.OnUpdateRefreshDbObject);
			this.RegisterCommandHandlers("UpdateDatabase", "Document", this.OnUpdateDatabaseCommand, this.OnUpdateUpdateDatabaseCommand);
			this.RegisterCommandHandlers("ScriptChanges", "Document", this.OnScriptChangesCommand, this.OnUpdateScriptChangesCommand);
			this.RegisterCommandHandlers("ScriptChangesToClipboard", "Document", this.OnScriptChangesToClipboard, this.OnUpdateUpdateDatabaseCommand);
			this.RegisterCommandHandlers("ScriptChangesToQuery", "Document", this.OnScriptChangesToQuery, this.OnUpdateScriptChangesToQuery);
			this.RegisterCommandHandlers("SaveAs", "Standard", this.OnSaveAs, this.OnUpdateSaveAs);
			RegisterCompileHandlers();
			// Stop in the Debugger group shares OnStopExecution with StopExecution, but
			// OnUpdateStop hides it unless a procedure runs outside the debugger.
			this.RegisterCommandHandlers("Stop", "Debugger", this.OnStopExecution, this.OnUpdateStop);

            this.visibleViews = new List<IDocumentView>(2);
            // Read once here; the ShowOutParams property then returns and sets this cached value.
            this.showDataViewPref = (bool)ServiceManager.Options.GetValue("Document", "ShowOutputParams");
        }

		/// <summary>
		/// Removes the manager handlers, cancels an unfinished procedure run, stops the parse timer
		/// and disposes the code-completion helper before the base class disposes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                this.dbObject = null;

				if (this.ConnectionSupport != null)
				{
					this.ConnectionSupport.DbObjectManager.ObjectModified -= this.OnDbObjectModified;
					this.ConnectionSupport.DbObjectManager.ObjectRemoved -= this.OnDbObjectRemoved;
					this.ConnectionSupport.DbObjectManager.ObjectRenamed -= this.OnDbObjectRenamed;
				}

                // Only a started run that has not finished is cancelled; a completed executor is
                // left as is.
                if (this.procedureExecutor != null && !this.procedureExecutor.IsDone)
					this.procedureExecutor.Cancel();

				if (this.delayedInvokeTimer != null)
				{
					// The Tick handler is detached before stopping so a pending tick cannot parse
					// text into an editor being torn down.
					this.delayedInvokeTimer.Tick -= OnDelayedInvokeTimerTick;
					this.delayedInvokeTimer.Stop();
					this.delayedInvokeTimer = null;
				}

				if (this.adapterMultiHelper != null)
				{
					this.adapterMultiHelper.Dispose();
					this.adapterMultiHelper = null;
				}

                this.visibleViews.Clear();
			}

			base.Dispose(disposing);
		}

		#endregion

		#region DocumentCommand handlers

		/// <summary>
		/// Both commands share OnUpdateCompileObject and differ only in the debug flag they pass to
		/// Compile.
		/// </summary>
		protected virtual void RegisterCompileHandlers()
		{
			this.RegisterCommandHandlers("CompileObject", "Debugger", this.OnCompileObject, this.OnUpdateCompileObject);
			this.RegisterCommandHandlers("CompileObjectDebug", "Debugger", this.OnCompileObjectDebug, this.OnUpdateCompileObject);
		}

        #endregion

        #region Protected Properties

		/// <summary>
		/// A bound object's Owner is taken as its database name; RegisterScopes and
		/// SourceConnection use the same Owner value.
		/// </summary>
		public override string DatabaseName
		{
			get
			{
				if (this.DbObject != null)
					return this.DbObject.Owner;
				else
					return base.DatabaseName;
			}
		}

		/// <summary>
		/// Moves the DbObjectManagerInvalidated subscription from the old connection support to the
		/// new one so only one is subscribed at a time; both casts require a DataConnectionSupport.
		/// </summary>
		protected override void AssignConnectionSupport(IDataConnectionSupport value, bool force)
		{
            if (this.ConnectionSupport != null)
                ((DataConnectionSupport)this.ConnectionSupport).DbObjectManagerInvalidated -= OnConnectionSupportObjectManagerInvalidated;

			base.AssignConnectionSupport(value, force);

            if (this.ConnectionSupport != null)
                ((DataConnectionSupport)this.ConnectionSupport).DbObjectManagerInvalidated += OnConnectionSupportObjectManagerInvalidated;
		}

		#endregion

		#region IDbObjectDocument Members

        public IHierarchy DbObjectHierarchy
		{
			get { return this.hierarchy as IHierarchy; }
		}

		public override string Moniker
		{
			get { return this.moniker; }
		}

		public bool Invalid
		{
            get { return this.invalid; }
            set { this.invalid = value; }
		}

		/// <summary>
		/// Assigning a different window first runs CheckObjectValid, which can finish a deferred
		/// Initialize or ask the user about a missing object before the window is attached.
		/// </summary>
		public override IDocumentWindow Window
		{
			set
			{
				if (base.Window != value) {
                    this.CheckObjectValid();

					base.Window = value;
				}
			}
		}

		public override bool Modified
		{
			get
			{
				return base.Modified || this.lastModified;
			}
		}

        /// <summary>
        /// Undo is off on the Data view. On a visual editor page it is on when the focused text box
        /// has an undo entry, or when the document is modified and the object already exists, since
        /// Undo then reloads from the stored object. Other views use the base rule.
        /// </summary>
        public override bool CanUndo
        {
            get
            {
                if (this.Window == null || this.Window.ActiveView == null)
                    return false;

                string viewName = this.Window.ActiveView.Name;

                if (viewName == "Data")
                    return false;

                if (this.IsVisualEditorPage(viewName))
                {
                    bool lastModified = false;
                    if (this.editor.TextEditor != null && ((Control)this.editor.TextEditor).Focused)
                    {
                        IOleUndoManager undomanager = (IOleUndoManager)(this.editor.TextEditor.UndoManager);
                        String str;
                        // S_OK from GetLastUndoDescription means the undo stack holds at least one
                        // entry.
                        lastModified = undomanager.GetLastUndoDescription(out str) == Devart.Common.NativeMethods.S_OK;
                    }
                    return lastModified || (this.Modified && this.dbObject != null && !this.dbObject.IsNotCreated);
                }

                return base.CanUndo;
            }
        }

        /// <summary>
        /// A focused text box on a visual page answers from its own redo stack; otherwise a stored
        /// undo snapshot, or the base rule, enables Redo.
        /// </summary>
        public override bool CanRedo
        {
            get
            {
                if (this.Window != null && this.Window.ActiveView != null &&
                    this.IsVisualEditorPage(this.Window.ActiveView.Name) && this.editor.TextEditor != null
                    && ((Control)this.editor.TextEditor).Focused)
                {
                    IOleUndoManager undomanager = (IOleUndoManager)(this.editor.TextEditor.UndoManager);
                    String str;
                    return undomanager.GetLastRedoDescription(out str) == Devart.Common.NativeMethods.S_OK;
                }
                else
                    return this.GetUndoDbObject() != null || base.CanRedo;
            }
        }

        #endregion

		#region Private Properties

		/// <summary>
		/// True while the procedure executor has unfinished work or the debugger runs this
		/// document's moniker. Testing the field for null first keeps the lazy ProcedureExecutor
		/// property from creating an executor just for this check.
		/// </summary>
		public bool IsRunning
		{
			get
			{
                return (this.procedureExecutor != null && !this.ProcedureExecutor.IsDone) || (IsDocumentDebugging(this.Moniker));
			}
		}

        protected IDbObjectEditor VisualEditor
        {
            get
            {
                return this.visualEditor;
            }
        }

		protected ISchemaObjectNameConverter NameConverter
		{
			get { return this.cNameConverter; }

		}
		#endregion
		#region Protected Properties

		/// <summary>
		/// When true, the Code view of source objects and of objects without a visual editor is
		/// editable.
		/// </summary>
		protected virtual bool CanParseStandAloneCode 
		{
			get { return true; }		
		}

        /// <summary>
        /// The default false keeps the Code view read-only while a visual editor owns the object.
        /// </summary>
        protected virtual bool CanParseDbObjectCode
        {
            get { return false; }
        }

		protected virtual string TextViewDefaultUIContext
		{
			get { return null; }
		}

        /// <summary>
        /// Created on first use from the container of the connection's provider, so
        /// ConnectionSupport must be set. The start and done handlers track showingDataAfterExecute
        /// and copy parameter values back into the editor.
        /// </summary>
        internal ProcedureExecutor ProcedureExecutor
		{
			get
			{
				if (this.procedureExecutor == null) {
                    this.procedureExecutor = (ProcedureExecutor)ServiceManager.GetContainer((this.ConnectionSupport).Provider)
                        .Resolve<IProcedureExecutor>();

                    this.procedureExecutor.Document = this;

					this.procedureExecutor.StartOperation += this.OnProcedureExecutorStartOperation;
					this.procedureExecutor.Done += this.OnProcedureExecutorDone;
				}

                return this.procedureExecutor;
			}
		}

		/// <summary>
		/// Source objects are pinned when either option is on; other objects follow
		/// PinDocumentByDefault alone.
		/// </summary>
		private bool PinDocumentByDefault
		{
			get
			{
				bool pinDocumentByDefault = (bool)ServiceManager.Options.GetValue("Document", "PinDocumentByDefault");

				if (dbObject is DbSourceObject)
					return pinDocumentByDefault || (bool)ServiceManager.Options.GetValue("Document", "PinDocumentDbSourceObject");

				return pinDocumentByDefault;
			}
		}

		/// <summary>
		/// Shared 500 ms timer: OnUserTextChange restarts it on each keystroke and its tick stops
		/// it and parses the text, so parsing happens only after typing pauses for half a second.
		/// </summary>
		private System.Windows.Forms.Timer DelayedInvokeTimer
		{
			get
			{
				if (this.delayedInvokeTimer == null) {
					this.delayedInvokeTimer = new System.Windows.Forms.Timer();
					this.delayedInvokeTimer.Interval = 500;
					this.delayedInvokeTimer.Tick += OnDelayedInvokeTimerTick;
				}

				return this.delayedInvokeTimer;
			}
		}

		#endregion

		#region CodeEditor initialization

		protected virtual bool CanParseText
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Built lazily only when text parsing is allowed and an IObjectRepository is registered;
		/// otherwise null. The document is its ErrorTarget so ProcessException records problems
		/// found while filling, and setting the field to null forces a fresh repository on the next
		/// read.
		/// </summary>
		protected IObjectRepository Repository
		{
			get
			{
				if (this.CanParseText && this.repository == null && this.container.IsRegistered<IObjectRepository>()) {
					RepositoryOptions repositoryOptions = new RepositoryOptions(this.SourceConnection);
					repositoryOptions.ErrorTarget = this;
					this.repository = this.container.Resolve<IObjectRepository>(repositoryOptions);
                    this.repository.Mapper = container.Resolve<IObjectMapper>("ScriptMapper", this.SourceConnection);
				}

				return repository;
			}
		}

        /// <summary>
        /// Resolved once over the code editor's source, so codeEditor and DbObject must exist. The
        /// default database is the object's own name when it is a Database, else its Owner; the
        /// default schema is the fixed string dbo.
        /// </summary>
        protected IDbObjectSourceConnection SourceConnection
        {
            get
            {
                if (this.sourceConnection == null)
                {
                    this.sourceConnection = this.container.Resolve<IDbObjectSourceConnection>("ScriptSource", this.codeEditor.Source, this);

                    this.sourceConnection.DefaultOwners.Add(DbObjectType.Database, this.DbObject.ObjectType == "Database" ? this.DbObject.Name : this.DbObject.Owner);
                    this.sourceConnection.DefaultOwners.Add(DbObjectType.Schema, "dbo");
                }

                return sourceConnection;
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// With a visual editor the editor's options are used; otherwise options are resolved
        /// through IComparisonService once and tuned.
        /// </summary>
        protected ISchemaComparisonOptions SynchronizationOptions
        {
            get
            {
                if (this.visualEditor != null)
                    return this.editor.SynchronizationOptions;

                if (this.synchronizationOptions == null)
                    UpdateSynchronizationOptions();

                return this.synchronizationOptions;
            }
        }

        /// <summary>
        /// Created once, but tuned on every read so ExecuteAsSingleTransaction follows the current
        /// UseTransactions option.
        /// </summary>
        protected ISchemaComparisonOptions MinimalSynchronizationOptions
        {
            get
            {
                if (this.visualEditor != null)
                    return this.editor.MinimalSynchronizationOptions;

                if (this.minimalSynchronizationOptions == null)
                {
                    IDbObjectScriptGenerationHelper helper = container.Resolve<IDbObjectScriptGenerationHelper>();
                    this.minimalSynchronizationOptions = helper.CreateMinimalSynchronizationOptions();
                }

                this.TuneMinimalSynchronizationOptions(this.minimalSynchronizationOptions);

                return this.minimalSynchronizationOptions;
            }
        }

        protected virtual bool IsCodeCompletionEnabled
        {
            get { return true; }
        }

        protected virtual string TextViewCaption
        {
            get { return GlossaryRes.Sql; }
        }

		/// <summary>
		/// True when there is no visual editor, or for a source object whose active view is the
		/// code editor (&amp;&amp; binds before ||). Save, GetScriptChanges and HasZalbeLiaErrors
		/// choose between the text path and the visual-editor path with it.
		/// </summary>
		protected bool SaveAsText
        {
            get
			{
                return this.visualEditor == null || dbObject is DbSourceObject && this.activeDocumentView.Control == this.codeEditor;
			}
		}

		private IDbObject GetUndoDbObject()
		{
			return this.undoDbObject;
		}

		private void SetUndoDbObject(IDbObject value)
		{
            this.undoDbObject = value;
		}
		#endregion

        #region Protected Methods

        /// <summary>
        /// Binds the document to dbObject and builds its views; it runs at first open and again
        /// from CheckObjectValid, and when objectId is already set it runs as a reload that reuses
        /// registered views. Order matters: the connection and manager are set before the editor,
        /// the editor before the views, and manager subscriptions come last.
        /// </summary>
        public virtual void Initialize(IHierarchy dbObjectHierarchy, IDbObject dbObject)
		{
			if (!this.invalid)
                this.dbObjectCheckDone = true;

            // objectId is only set by an earlier run, so its presence marks this call as a reload.
            this.IsReloading = this.objectId != null;
            SetUndoDbObject(null);
			try {
				this.firstTextViewOpen = true;

				// On a reload of a modified document the user may cancel or fail to save; the
				// method then returns and the document keeps its current state.
				if (this.CheckForSavingModifiedDbObjectDocument())
					return;

				this.hierarchy = (HierarchyBase)dbObjectHierarchy;
				this.InitDatabaseObject(dbObject as Devart.SytaTor.DbObjects.DbObject);

				this.UpdateDocumentProperties(dbObject as Devart.SytaTor.DbObjects.DbObject);
				this.OnReload();

                this.ApplyDbObjectProperties();

                // Objects not yet created in the database are not described, since there is
                // nothing on the server to read.
                if (!this.invalid && !(dbObject as Devart.SytaTor.DbObjects.DbObject).IsNotCreated)
                    this.DescribeObject(dbObject, this.Debuggable);

				this.OnVisualEditorInitializing(dbObject);
				this.CreateVisualEditor();
                // Layout is chosen only at first initialization; a reload keeps the user's current
                // layout.
                if (!this.IsReloading)
                    InitLayout();

				DocumentView originalView = CreateOriginalDocumentView();
				DocumentView dataView = TryCreateDataView();

                // Source objects and text-only objects edit as text and get the Code view
                // activated; editability follows CanParseStandAloneCode. Other objects get text
                // that is read-only unless CanParseDbObjectCode.
                if (dbObject is Devart.SytaTor.DbObjects.DbSourceObject || this.visualEditor == null)
				{
					this.codeEditor.ReadOnly = !this.CanParseStandAloneCode;

                    this.textModifiedByUser = Modified;

					this.CreateViewsForSqlObjects(originalView, dataView, true);
				}
				else
				{
					this.codeEditor.ReadOnly = !this.CanParseDbObjectCode;

					ICodeEditor actualEditor = this.editor != null && !this.invalid ? this.editor.TextEditor as ICodeEditor : null;

					// When the editor has a text box of its own, the code source's error provider
					// is cleared.
					if (actualEditor != null)
						((IDbSource)this.codeEditor.Source).ErrorProvider = null;

					this.CreateViewsForSqlObjects(originalView, dataView, false);
				}

                if (this.IsReloading && this.codeEditor != null)
                    ServiceManager.Documents.NotifyDocumentChanged(this, true);

				// Setting the text while building views can mark the document modified, so the
				// flag is cleared once the views exist.
				this.SetModified(false);

                // Subscribed last; InitDatabaseObject removes the handlers from the previous
                // manager first, so a reload does not add them twice.
                this.dbObjectManager.ObjectModified += this.OnDbObjectModified;
				this.dbObjectManager.ObjectRemoved += this.OnDbObjectRemoved;
				this.dbObjectManager.ObjectRenamed += this.OnDbObjectRenamed;
			}
            finally
			{
                // Reset in finally so an exception during a reload does not leave view helpers in
                // reuse mode.
                this.IsReloading = false;
			}

			// Source objects and triggers give the Code view its own UI context; other types keep
			// the one set at creation.
			if (dbObject is Devart.SytaTor.DbObjects.DbSourceObject)
				(this.Views["Code"] as DocumentView).UIContext = "Code";
			else if (dbObject is Devart.SytaTor.DbObjects.DbTrigger)
				(this.Views["Code"] as DocumentView).UIContext = "CodeObject";

			if (this.codeEditor != null)
				this.RegisterScopes();

			this.OnViewsCreated();
            // Computed after the views exist because Initialize and CreateVisualEditor decide the
            // code editor's ReadOnly state.
            this.isArtificalEditabilityEnabled = this.codeEditor != null && !this.codeEditor.ReadOnly;
		}

		protected virtual void OnVisualEditorInitializing(IDbObject dbObject)
		{ }

		protected virtual IOptionGroup GetDescriberOptions(IDbObject dbObject)
		{
			return null;
		}

        /// <summary>
        /// Reads the object's details from the server through IDbObjectDescriber; force asks it to
        /// refresh. Initialize passes Debuggable, so procedures and triggers are described with
        /// force.
        /// </summary>
        private void DescribeObject(IDbObject dbObject, bool force)
        {
            IDbObjectDescriber helper = this.container.Resolve<IDbObjectDescriber>();
            helper.Options = GetDescriberOptions(dbObject);
            helper.ForceRefresh = force;
            helper.DescribeSingleObject(dbObject);
        }

		/// <summary>
		/// Runs only on a reload of a modified document and returns true to abort the reload.
		/// Outside debugging, Cancel (index 2) aborts, and Yes (index 0) aborts when the save
		/// fails. While debugging only Yes and No are shown and a failed save does not abort. No
		/// (index 1) returns false, so the reload discards the edits.
		/// </summary>
		private bool CheckForSavingModifiedDbObjectDocument()
		{
            if (!this.IsReloading || !this.Modified)
                return false;

			int modalResult = 0;
			bool isDebugging = false;

			if (ServiceManager.IsServiceLoaded<IDebuggerService>())
			{
				isDebugging = ServiceManager.Debugger.IsDocumentDebugging(this.moniker);
			}

			if (isDebugging)
			{
				modalResult = ServiceManager.Messages.ShowCustomMessage(null,
					string.Format(SR.ObjectModification, this.Name),
					ServiceManager.Messages.DefaultCaption,
					new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton },
					0, 1, MessageBoxIcon.Question);
			}
			else
			{
				modalResult = ServiceManager.Messages.ShowCustomMessage(null,
					string.Format(SR.ObjectModification, this.Name),
					ServiceManager.Messages.DefaultCaption,
					new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton },
					0, 2, MessageBoxIcon.Question);
			}

			return modalResult == 2 || (modalResult == 0 &&
				!ServiceManager.Documents.SaveDocument(this, SaveOptions.From, null) && !isDebugging);
		}

		/// <summary>
		/// The ConnectionSupport assignment goes through AssignConnectionSupport, which moves the
		/// invalidation subscription. Handlers are removed from the previous manager before
		/// switching, and objectId is computed with no owner type.
		/// </summary>
		private void InitDatabaseObject(DbObject dbObject)
		{
            this.dbObject = dbObject;
			DataConnectionSupport cs = (DataConnectionSupport)dbObject.ConnectionSupport;
			ConnectionSupport = cs;

            if (this.dbObjectManager != null)
			{
				this.dbObjectManager.ObjectModified -= this.OnDbObjectModified;
				this.dbObjectManager.ObjectRemoved -= this.OnDbObjectRemoved;
				this.dbObjectManager.ObjectRenamed -= this.OnDbObjectRenamed;
			}

            this.dbObjectManager = (DbObjectManager)cs.DbObjectManager;
            this.objectId = dbObjectManager.GetObjectId(dbObject.GetType(), dbObject.FullName, null);
		}

        /// <summary>
        /// IsNew follows IsNotCreated on every call; pinning and the tab image are set only at
        /// first initialization. An object not yet created has no node, so its image comes from its
        /// object type.
        /// </summary>
        private void ApplyDbObjectProperties()
        {
            base.IsNew = this.dbObject.IsNotCreated;

            if (!this.IsReloading)
            {
                this.IsPinned = this.PinDocumentByDefault;

                INodeFactory nodeFactory = this.dbObject.ConnectionSupport.DbObjectNodeFactory;
                if (this.dbObject.IsNotCreated)
                    this.ImageId = nodeFactory.GetNodeImageIndex(this.dbObject.ObjectType);
                else
                {
                    INode node = nodeFactory.CreateNode(this.dbObject);
                    this.ImageId = node.IconIndex;
                }
            }
        }

		/// <summary>
		/// Creates the editor once through the connection's ObjectEditorFactory; later calls only
		/// detach DbObjectChanged here and attach it again at the end, so the handler is never
		/// attached twice. A null editor makes the document text-only and turns a General initial
		/// view into Code.
		/// </summary>
		private void CreateVisualEditor()
		{
			if (this.visualEditor == null) {
				IDbObjectEditorFactory factory = (IDbObjectEditorFactory)this.dbObject.ConnectionSupport.Factory.CreateObject("ObjectEditorFactory");

				this.visualEditor = factory.CreateEditor(this.dbObject);

				if (this.visualEditor != null) {
					this.editor = (IDbObjectEditorEx)this.visualEditor;
					this.editor.SelectedObjectChanged += this.OnEditorSelectedObjectChanged;
				}
				else {
					if (this.InitialView == "General")
						this.initialView = "Code";

					return;
				}
			}
			else
				this.visualEditor.DbObjectChanged -= this.OnDbObjectChanged;

			// Read before Initialize: an editor without a local object has not been loaded yet,
			// and then, with a window attached, the initial view is opened and activated right
			// away.
			bool isArtificalDatabaseObject = !this.invalid && this.editor.LocalObject == null;
			if (!this.invalid)
                this.visualEditor.Initialize(this.dbObject, this);

			if (!this.IsReloading)
			{
				foreach (IDocumentView view in this.CreateViewsFromEditorPages())
					this.RegisterView(view);
			}

			if (!this.invalid)
				this.CreateViewControl(this.Views["General"]);

			if (isArtificalDatabaseObject && this.Window != null)
			{
				IDocumentView initialView = this.Views[this.InitialView];

				// The initial view must be one of the registered views, including editor pages; an
				// unknown name stops initialization here.
				if (initialView == null)
					throw new InvalidOperationException("InitialView cannot be found: " + this.InitialView);

				this.CreateViewControl(initialView);
				this.Window.OpenView(initialView);
				this.Window.ActiveView = initialView;
			}

			if (!this.invalid) 
			{
				ICodeEditor codeEditor = this.editor.TextEditor as ICodeEditor;

				// The code-completion helper is created once, for the editor's own code editor,
				// and disposed in Dispose.
				if (codeEditor != null && this.IsCodeCompletionEnabled && this.adapterMultiHelper == null)
				{
					this.adapterMultiHelper = this.container.Resolve<IZalbeLiaWindowMultiHostHelper>(this.container, codeEditor, this);
					this.adapterMultiHelper.CreateAdapterHelpers(null);
				}
			}

			this.visualEditor.DbObjectChanged += this.OnDbObjectChanged;
		}

		/// <summary>
		/// The Code view is created once and reused on reload. With the split layout active and a
		/// visual editor on a non-source object, its text is generated at once because both views
		/// show together.
		/// </summary>
		private DocumentView CreateOriginalDocumentView()
		{
			DocumentView originalView;

            if (this.IsReloading)
				originalView = (DocumentView)this.Views["Code"];
			else
                originalView = new DocumentView("Code", this.TextViewCaption, this.TextViewDefaultUIContext, string.Empty, 1800);

			this.CreateViewControl(originalView);

			if (!this.invalid && this.IsLayoutActive && this.visualEditor != null
				&& !(this.editor.LocalObject is Devart.SytaTor.DbObjects.DbSourceObject))
				this.DescribeAndRefreshCodeEditor();

			return originalView;
		}

		/// <summary>
		/// Only procedures and, when allowed, tables get a Data view; other objects get null. On
		/// first creation a table's Data view is visible when ShowTableDataView is on, and any Data
		/// view is visible when it is the initial view; a visible one sets lockDataViewClear so its
		/// first activation fills it.
		/// </summary>
		private DocumentView TryCreateDataView()
		{
			DocumentView dataView = null;
			bool isStoredProcedure = this.DbObject is IDbProcedure;

			if (isStoredProcedure || (this.DbObject is IDbTable && this.allowDataViewForTable))
			{
				if (this.IsReloading)
					dataView = (DocumentView)this.Views["Data"];
				else
				{
					dataView = new DocumentView("Data", GlossaryRes.Data, "Data", string.Empty, 1802);
					dataView.Visible = !isStoredProcedure && (bool)ServiceManager.Options.GetValue("Document", "ShowTableDataView") || this.initialView == "Data";

					if (dataView.Visible)
						this.lockDataViewClear = true;
				}
			}

			return dataView;
		}

        /// <summary>
        /// setActiveView is true on the text path: the DDL text is written and, at first run, the
        /// Code and Data views are registered and the main view is taken from InitialView or the
        /// first view. On reload neither path registers views; both refresh the Data view through
        /// TryExecuteProcedure.
        /// </summary>
        private void CreateViewsForSqlObjects(DocumentView originalView, DocumentView dataView, bool setActiveView)
		{
			if (setActiveView)
			{
				this.UpdateTextAsAltered(this.dbObject, false);

				if (!this.IsReloading)
				{
					this.RegisterView(originalView);

					if (dataView != null)
						this.RegisterView(dataView);

					if (!string.IsNullOrEmpty(this.InitialView))
						this.mainView = this.Views[this.InitialView];
                    else
                        this.mainView = this.Views[0];
				}
				else
					this.TryExecuteProcedure(this.dbObject);
			}
			else
			{
				if (!this.IsReloading)
				{
					this.RegisterView(originalView);

					if (dataView != null)
						this.RegisterView(dataView);
				}
				else
				{
					// On reload of the visual path the text is regenerated only while Code is the
					// active view; without the split layout other views leave the text empty.
					if (this.activeDocumentView == originalView)
						this.UpdateTextAsAltered(this.dbObject, false);
					else if (!this.IsLayoutActive)
						this.Text = string.Empty;

					this.TryExecuteProcedure(this.dbObject);
				}
			}
		}

		/// <summary>
		/// Sets ANSI quotes and the database on the code source's script state, then adds the
		/// server scope when the text is editable, the object is a source object, or its type is
		/// one of the listed code-bearing types.
		/// </summary>
		private void RegisterScopes()
		{
			IDbSource source = (IDbSource)this.codeEditor.Source;
			IAnsiQuotesSettingProvider provider = this.dbObject as IAnsiQuotesSettingProvider;
			if (provider != null)
			{
				source.ScriptState.AnsiQuotes = provider.AnsiQuotes;
			}
			source.ScriptState.Database = this.dbObject.Owner;

			if (!this.codeEditor.ReadOnly ||
				this.dbObject is DbSourceObject ||
				(this.dbObject != null && (this.dbObject.ObjectType == "View" ||
                                           this.dbObject.ObjectType == "Trigger" ||
                                           this.dbObject.ObjectType == "DdlTrigger" ||
                                           this.dbObject.ObjectType == "Event" ||
                                           this.dbObject.ObjectType == "MaterializedView"))
			)
			{
				ZalbeLiaUtils.AddServerScope(this.ConnectionSupport, this.DatabaseName, false, true);
			}
		}

		/// <summary>
		/// Wraps each editor page in a view using the page's own name, title, contexts, image and
		/// default visibility; the page itself becomes the view's control.
		/// </summary>
		private IList<IDocumentView> CreateViewsFromEditorPages()
		{
			IList<IDocumentView> views = new List<IDocumentView>();

            foreach (IEditorPageInfo info in this.editor.GetEditorPages())
			{
				DocumentView view = new DocumentView(info.Name, info.Title, info.UIContext, info.ShortcutContext, info.ImageId, false);

				view.Control = (IDocumentViewControl)info.EditorPage;
				view.Visible = info.VisibleByDefault;

				views.Add(view);
			}

			return views;
		}

		/// <summary>
		/// Visual editor pages get their control from LoadEditorPage only when none exists yet. For
		/// the Code view the ANSI quotes mode is applied at the start of the text, F1 help points
		/// to the code editor keyword, and splitting is turned off.
		/// </summary>
		protected override void CreateViewControl(IDocumentView view)
		{
            if (view.Control == null && this.IsVisualEditorPage(view.Name))
			{
				((DocumentView)view).Control = this.editor.LoadEditorPage(null, view.Name) as IDocumentViewControl;
			}

			base.CreateViewControl(view);

			if (view.Name == "Code" && this.dbObject != null)
			{
				IAnsiQuotesSettingProvider provider = this.dbObject as IAnsiQuotesSettingProvider;
				if (provider != null)
				{
					((IDbSource)this.codeEditor.Source).GetScriptState(Point.Empty, TextAction.Paste).AnsiQuotes = provider.AnsiQuotes;
				}
                this.codeEditor.HelpContext.Keywords[0] = new HelpKeyword(CommonHelpKeywords.CodeEditor, HelpKeywordUsage.F1);
                this.codeEditor.SetProperty("AllowSplit", false);
			}
		}

		/// <summary>
		/// While a visual page is active, markers go to the editor's text box when it has one, else
		/// to the code editor; other views use the base behavior.
		/// </summary>
		public override void CreateErrorMarker(IError error)
		{
			if (this.activeDocumentView != null && this.IsVisualEditorPage(this.activeDocumentView.Name))
			{
				ITextEditor textEditor = null;
				
				if (this.editor != null)
					textEditor = this.editor.TextEditor;

				if (textEditor != null)
					CreateErrorMarker(error, textEditor);
				else
					CreateErrorMarker(error, this.codeEditor);
			}
			else
				base.CreateErrorMarker(error);
		}

		/// <summary>
		/// Parser errors go to the code editor whenever one exists. Other errors go to the editor's
		/// text box when the code editor is missing, read-only or hidden behind a visual page, and
		/// only when the error's moniker matches this document.
		/// </summary>
		public override void NavigateToError(IError error)
		{
			ITextEditor targetEditor = null;
            bool isStandAlone = this.codeEditor != null && error.Category == ErrorCategory.Parser;

			if (!isStandAlone && this.visualEditor != null)
			{
				if (this.codeEditor == null || this.IsVisualEditorPage(this.activeDocumentView.Name) || this.codeEditor.ReadOnly)
					targetEditor = this.editor.TextEditor;
			}

			if (targetEditor != null && MiscUtils.CompareMonikers(Moniker, error.Moniker))
			{
				this.editor.ActivatePage("General");

				if (ServiceManager.Windows.ActiveWindow != this.Window)
					(this.Window).Activate();

				((Control)targetEditor).Focus();
				Rectangle nr = error.Span.Shift(-1, -1).ToRect();
				(targetEditor).CaretPosition = new Point(nr.Right, nr.Bottom);
			}
			else
				base.NavigateToError(error);
		}

		/// <summary>
		/// Shows the editor's active page again on activation after CheckObjectValid has finished
		/// any deferred initialization.
		/// </summary>
		public override void OnActivate()
		{
            this.CheckObjectValid();

            base.OnActivate();

			if (this.visualEditor != null && !this.invalid && this.editor.ActiveEditorPage != null)
			{
                this.ShowView(this.editor.ActiveEditorPage.Id);
				this.editor.ActiveEditorPage.Activate();
			}
		}

		/// <summary>
		/// The first switch to Code on an existing object fully describes it once. Leaving a visual
		/// page for Code saves the page's control state and regenerates the text when stale, unless
		/// the editor is blocked by a text error. Switching to a visual page loads it, and a
		/// failure cancels the switch.
		/// </summary>
		public override void OnActiveViewChanging(IDocumentView view, ref bool cancel)
		{
			if (this.invalid)
				return;

            this.CheckObjectValid();

			if (!this.IsNew && this.visualEditor != null && view.Control == this.codeEditor && this.firstTextViewOpen)
			{
				this.editor.FullDescribeObject();
				firstTextViewOpen = false;
				this.refreshEditorRequired = true;
			}

			if (view.Control == codeEditor && this.visualEditor != null) 
			{
				if (this.editor.ActiveEditorPage != null)
					this.editor.ActiveEditorPage.SaveControlsState();

				if (this.refreshEditorRequired && !this.editor.IsBlockedByTextError)
					RefreshCodeEditor();
			}

			if (IsVisualEditorPage(view.Name))
			{
				this.CreateViewControl(view);

				try {
					this.editor.LoadEditorPage(null, view.Name);
				}
				catch (Exception exc) {
					ServiceManager.HandleException(this, exc);
					cancel = true;
				}
			}
		}

		/// <summary>
		/// Parses the current text and reloads the visual editor with the result without marking
		/// the stored object changed. Invalid text returns false and leaves the editor as it was.
		/// </summary>
		private bool RefreshEditorNotModifyingDbObject()
		{
			DbObject currentDbObject;
			try {
				currentDbObject = GetCurrentParsedObject();
			}
			catch (MessageException) {
				return false;
			}
			if (currentDbObject == null)
				return false;

			// set state to not created
			currentDbObject.IsNotCreated = this.dbObject.IsNotCreated;

			BeginLoading();
			try {
				visualEditor.Reload(currentDbObject, false);
			}
			finally {
				EndLoading();
				this.refreshEditorRequired = false;
			}
			return true;
		}

		/// <summary>
		/// Existing objects are fully described before the text is generated so the DDL contains
		/// every detail.
		/// </summary>
		private void DescribeAndRefreshCodeEditor()
		{
			if (!this.IsNew)
				this.editor.FullDescribeObject();
			firstTextViewOpen = false;

			RefreshCodeEditor();
		}

		/// <summary>
		/// Text comes from the visual editor's DDL, formatted unless CanFormatObjectText refuses.
		/// For an editable source object whose text differs, an unmodified document reinitializes
		/// the text and a modified one replaces everything from 0,0 to the end of the last line.
		/// </summary>
		private void RefreshCodeEditor()
		{
			string ddlText = visualEditor.GetCurrentDdlText(false);
            if (this.CanFormatObjectText(this.dbObject))
                ddlText = this.sqlFormatter.FormatText(ddlText);

			this.BeginLoading();
			try {
                if (this.editor.LocalObject is Devart.SytaTor.DbObjects.DbSourceObject && !codeEditor.ReadOnly && ddlText != codeEditor.Text)
				{
					if (this.Modified == false)
						this.codeEditor.InitializeText(ddlText);
					else
						this.codeEditor.ReplaceText(new Point(0, 0), new Point((this.codeEditor).GetLineLength(this.codeEditor.LinesCount - 1), this.codeEditor.LinesCount - 1), ddlText);
				}
				else
				{
					// If setting Text turned an unmodified document modified, the flag is cleared
					// and the title refreshed, since regenerated text is not a user edit; a
					// document already modified keeps its flag.
					bool firstTime = this.Modified == false;

					this.Text = ddlText;
                    this.UpdateRepository();

					if (this.Modified)
					{
						if (firstTime)
						{
							this.SetModified(false);
							this.UpdateDocumentProperties(this.dbObject, true);
						}
					}
				}
			}
			finally {
				this.EndLoading();
				this.refreshEditorRequired = false;
			}
		}

		protected virtual void TuneSynchronizationOptions(IOptionGroup options)
		{
			IDbObjectScriptGenerationHelper helper = this.container.Resolve<IDbObjectScriptGenerationHelper>();
			helper.TuneSynchronizationOptions(options);
		}

		/// <summary>
		/// Only the transaction setting is copied from the Document options; the rest comes from
		/// CreateMinimalSynchronizationOptions.
		/// </summary>
		protected virtual void TuneMinimalSynchronizationOptions(IOptionGroup options)
		{
			options.SetValue("ExecuteAsSingleTransaction", ServiceManager.Options.GetValue("Document", "UseTransactions"));
		}

		private void UpdateSynchronizationOptions()
		{
			IComparisonService service = this.container.Resolve<IComparisonService>();

			this.synchronizationOptions = service.Container.Resolve<ISchemaComparisonOptions>();
			this.TuneSynchronizationOptions(this.synchronizationOptions);
		}

		/// <summary>
		/// Takes the first root database model and returns its first member of the document's
		/// object type, or null when there is none; PrepareObject treats null as unresolved text.
		/// </summary>
		protected virtual IDbObjectModel GetModelFromRepository()
		{
			IDbObjectModel model = this.Repository.GetRootObjects(DbObjectType.Database)[0];
			IList<IDbObjectModel> list = model.Members.GetMembersOfType(DbObjectType.FromString(this.DbObject.ObjectType));
			return list.Count > 0 ? list[0] : null;
		}

		/// <summary>
		/// Drops the cached repository so the Repository getter builds one over the current text.
		/// Fill may set repositoryProblemExist through ProcessException, and the editor gets the
		/// repository only when no problem arose.
		/// </summary>
		private void UpdateRepository()
		{
            this.repository = null;
			this.repositoryProblemExist = false;

			if (this.Repository == null || !this.CanParseText)
				return;

			this.Repository.Fill();

            if (this.visualEditor != null && !this.repositoryProblemExist)
                this.editor.Repository = this.Repository;
        }

		/// <summary>
		/// Turns the current text into a DbObject or null, recording parser errors for this
		/// document. With a repository the text is parsed into a model and transformed onto a clone
		/// of DbObject; without one the language service reads objects straight from the text; when
		/// parsing is off only source objects are handled, as a clone with replaced SourceText.
		/// </summary>
		private DbObject PrepareObject()
		{
            DbObject dbo = null;

			ServiceManager.ErrorList.RemoveErrors(this);
			string exceptionMessage = string.Empty;
            this.repository = null;

            this.UpdateRepository();

			if (this.CanParseText)
			{
				if (this.Repository != null)
				{
					IDbObjectModel model = null;

					if (this.visualEditor != null)
						this.editor.IsBlockedByTextError = this.repositoryProblemExist;

					if (!this.repositoryProblemExist)
						model = this.GetModelFromRepository();

					// A null model counts as undefined types, and so does any unresolved
					// reference; each reference adds an error located at its object or at itself,
					// shifted to one-based positions.
					bool hasUndefinedTypes = model == null;

					if (!hasUndefinedTypes)
					{
						foreach (IDbObjectReference reference in model.UnresolvedReferences)
						{
							hasUndefinedTypes = true;
							ScriptLocation location = (reference.Object == null ? this.GetScriptLocation(reference) : reference.Object.Location as ScriptLocation);
							TextSpan textSpan = (location != null && location.Span != null) ? location.Span.Shift(1, 1) : TextSpan.Empty;
							this.AddError(ErrorCategory.Parser, string.Format(ProviderSR.ParseUnknownIdentifier, reference.Name),
								this.Moniker, textSpan);
						}
					}

					if (hasUndefinedTypes)
						exceptionMessage = DbErrorsRes.ParseObjectErrorMessage;
					else
					{
						IDbObject currentDbObject = this.DbObject;
						
						DbObject dbObject = (DbObject)currentDbObject.CloneTo(null);
						IDbObjectTransformer transformer = this.container.Resolve<IDbObjectTransformer>();
						transformer.ToDbObjectFromModel(container, dbObject, model);

						dbo = dbObject;
					}
				}
				else
				{
					IDbLanguageService service = IocContainerExtensions.ResolveDbLanguage(container);
					DbObjectsInfo info = new DbObjectsInfo();

					info.ConnectionSupport = this.ConnectionSupport;
					info.ServerInformation = this.dbObject.ServerInformation;
					info.Owner = this.visualEditor == null ? this.dbObject.Owner : this.editor.LocalObject.Owner;
                	IAnsiQuotesSettingProvider provider = this.dbObject as IAnsiQuotesSettingProvider;
					if (provider != null)
						info.AnsiQuotes = provider.AnsiQuotes;

					using (StringReader reader = new StringReader(this.Text))
					{
						service.GetDatabaseObjects(reader, info);
					}

					// No objects or a syntax error in the text produces the switch-to-design
					// message.
					if (info.DbObjects.Count == 0 || info.HasSyntaxErrors) 
					{
						exceptionMessage = DbErrorsRes.DbObjectDocument_SwitchToDesign;
					}
					else 
					{
						// When the text holds no object of the document's type the message names
						// that type in upper case; a present type with an empty list leaves the
						// result null without a message.
						if (info.DbObjects.ContainsKey(this.dbObject.ObjectType)){
							if (info.DbObjects[this.dbObject.ObjectType].Count > 0)
								dbo = (DbObject)info.DbObjects[this.dbObject.ObjectType][0];
						} 
						else
						{
							exceptionMessage = string.Format(CultureInfo.CurrentCulture, DbErrorsRes.DbObjectSource_OnlyTypeName, this.dbObject.ObjectType.ToUpperInvariant());
						}
					}

					// The editor is blocked exactly when a message was produced on this path.
					if (this.visualEditor != null)
						this.editor.IsBlockedByTextError = !string.IsNullOrEmpty(exceptionMessage);
				}
			}
			else if (this.dbObject is DbSourceObject)
			{
				DbSourceObject sourceObject = (DbSourceObject)this.dbObject.CloneTo(null);
				// While saving, the stored object's describe state is reset; the clone is
				// described from the server unless the object does not exist yet.
				if (this.saving)
					this.dbObject.ResetDescribe();

				if (!this.dbObject.IsNotCreated)
					this.DescribeObject(sourceObject, !this.Debuggable);

				sourceObject.SourceText = this.Text;
				dbo = sourceObject;
			}
			else
				dbo = null;

			if (!string.IsNullOrEmpty(exceptionMessage))
			{
                this.AddError(ErrorCategory.Parser, exceptionMessage, this.Moniker, new TextSpan());
			}

			if (dbo != null)
			{
				// Parameter values entered for execution are carried from the stored procedure or
				// function to the parsed one.
				if (this.dbObject.ObjectType == "Procedure" ||
					this.dbObject.ObjectType == "Function") {
					this.DeriveProcedureParameters((DbStoredProcedure)dbo, (DbStoredProcedure)this.dbObject);
				}

				if (!this.dbObject.IsNotCreated) {
					// For an existing object, text that moves it to another database, or to
					// another schema where the server supports schema names, is refused with an
					// error and a null result; names are compared through the name converter, not
					// plain string equality.
					if (this.cNameConverter.Compare(this.dbObject.Owner, dbo.Owner, ValidateOptions.All) != 0) {
                        this.AddError(ErrorCategory.Parser, DbErrorsRes.DbObjectSource_NoChangeDatabase, this.Moniker, new TextSpan());
						dbo = null;
					}
                    else if (((IPropertyProvider)ConnectionSupport.ServerInformation).IsPropertySupported("SupportsSchemaName") && this.cNameConverter.Compare(this.dbObject.SchemaName, dbo.SchemaName, ValidateOptions.All) != 0)
                    {
                        this.AddError(ErrorCategory.Parser, DbErrorsRes.DbObjectSource_NoChangeSchema, this.Moniker, new TextSpan());
                        dbo = null;
                    }
				}
			}

			return dbo;
		}

		private ScriptLocation GetScriptLocation(IDbObjectReference reference)
		{
			IDbObjectReference _reference = reference;
			return _reference != null ? _reference.Location as ScriptLocation : null;
		}

		/// <summary>
		/// For each parsed parameter, copies the value of the first stored parameter with an equal
		/// name under the name converter; parsed parameters with no match keep their own values.
		/// </summary>
		private void DeriveProcedureParameters(DbStoredProcedure lhsProcedure, DbStoredProcedure rhsProcedure)
		{
			foreach (DbParameter lhsParameter in lhsProcedure.Parameters)
			{
				foreach (DbParameter rhsParameter in rhsProcedure.Parameters)
				{
					if (this.cNameConverter.Compare(lhsParameter.Name, rhsParameter.Name, ValidateOptions.All) == 0)
					{
						lhsParameter.Value = rhsParameter.Value;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Records the active view and refreshes it. A visual page becomes the editor's active
		/// page, its selection is updated and its text box reparsed; the Data view gets its control
		/// and, when lockDataViewClear is set, new data; the Code view is reparsed. The Data and
		/// Code work runs between BeginLoading and EndLoading.
		/// </summary>
		public override void OnActiveViewChanged(IDocumentView view)
		{
			base.OnActiveViewChanged(view);
			this.activeDocumentView = view;

            if (this.invalid)
				return;

            bool viewIsDataOrCode = view.Name == "Data" || view.Name == "Code";

			if (!viewIsDataOrCode) 
			{
				if (view.Control is IEditorPage) {
					this.editor.ActiveEditorPage = (IEditorPage)view.Control;
                    this.editor.UpdateSelectedObject();
					ICodeEditor textEditor = this.editor.TextEditor as ICodeEditor;
					if (textEditor != null)
						textEditor.Source.Parse();
				}
			}
			else
			{
				BeginLoading();
				try
				{
					if (view.Name == "Data")
					{
						this.CreateViewControl(view);

						if (lockDataViewClear)
						{
							TryExecuteProcedure(this.dbObject);
						}
					}
					else if (view.Name == "Code")
					{
						ICodeEditor viewEditor = view.Control as ICodeEditor;

						if (viewEditor != null)
							viewEditor.Source.Parse();
					}
				}
				finally
				{
					EndLoading();
				}
			}
		}

         /// <summary>
         /// Maps logical names case-insensitively: Design and Data only when such a view is
         /// registered, Text and Code both to Code, anything else to an empty string. For example
         /// text gives Code, and Design with no Design view gives an empty string.
         /// </summary>
         public override string MapLogicalView(string viewName)
        {
            if (string.Equals(viewName, "Design", StringComparison.OrdinalIgnoreCase) && this.Views["Design"] != null)
                return "Design";
            if (string.Equals(viewName, "Data", StringComparison.OrdinalIgnoreCase) && this.Views["Data"] != null)
                return "Data";

            if (string.Equals(viewName, "Text", StringComparison.OrdinalIgnoreCase) 
                || string.Equals(viewName, "Code", StringComparison.OrdinalIgnoreCase))
                return "Code";

            return string.Empty;
        }

        
		/// <summary>
		/// Returns at once when nothing changed, refuses while the hierarchy refreshes, and stops
		/// with a message when this document has parser or schema errors. The text path runs
		/// SaveCode; the visual path runs SaveDbObject, where Complete and Cancel end early.
		/// Remaining cases register a new object, apply a rename and refresh the views.
		/// </summary>
		public override void Save()
		{
            if (!this.Modified)
				return;

			if (ConnectionSupport.Hierarchy.IsRefreshing)
				throw new MessageException(SR.OperationsConflict);

			if (HasZalbeLiaErrors(true))
				return;

			this.saving = true;
			try {
				Exception exception = null;
				ApplyChangesResult changesResult = ApplyChangesResult.Error;
				Devart.SytaTor.DbObjects.DbObject oldItem = (Devart.SytaTor.DbObjects.DbObject)this.DbObject;
				string oldFullName = oldItem.FullName;
				string newName = oldItem.Name;
				bool isNotCreated = oldItem.IsNotCreated;

				bool saveAsText = this.SaveAsText;
                if (saveAsText)
                    this.SaveCode(newName);
				else {
					Devart.SytaTor.DbObjects.DbObject newItem = (Devart.SytaTor.DbObjects.DbObject)this.editor.LocalObject;

					IDbObjectEditHelper editorHelper = this.container.Resolve<IDbObjectEditHelper>();
					
					// A not-yet-created object whose editor copy is no longer in the Unchanged
					// state is refused with the name-in-use message before anything runs.
					if (isNotCreated && newItem.GetObjectState() != DbObjectState.Unchanged)
						throw new MessageException(string.Format(DbErrorsRes.NameAlreadyUsed, newItem.Name));

                    // The rebuild check runs only when a comparison service is registered; when a
                    // rebuild is needed, the helper's AskCheckNeedRebuild is called before the
                    // changes are applied.
                    bool rebuildRequired = container.IsRegistered<IComparisonService>() && editorHelper.CheckNeedRebuild(oldItem, newItem, this.MinimalSynchronizationOptions);
					if (rebuildRequired)
						editorHelper.AskCheckNeedRebuild();

					try {
						changesResult = this.SaveDbObject(newName);
					}
					catch (MessageException) {
						throw;
					}
					catch (Exception exc) {
						exception = exc;

						// A new object already changed on the server counts as Partial: the
						// exception is kept and rethrown only after the registry and document
						// state are updated.
						if (isNotCreated && newItem.GetObjectState() != DbObjectState.Unchanged)
							changesResult = ApplyChangesResult.Partial;
						else {
							// Other failures after a rebuild mark an existing object still
							// Unchanged as not created in both copies and call
							// TryDropTemporaryTable before rethrowing.
							if (rebuildRequired) {
								if (!isNotCreated && newItem.GetObjectState() == DbObjectState.Unchanged) {
                                    isNotCreated = oldItem.IsNotCreated = newItem.IsNotCreated = true;
                                    oldItem.ObjectState = newItem.ObjectState = DbObjectState.Unchanged;
								}
                                this.TryDropTemporaryTable(oldItem);
							}
							throw;
						}
					}

					if (changesResult == ApplyChangesResult.Complete) {
						this.SetModified(false);
                        this.UpdateDocumentProperties(oldItem, true);
						return;
					}
					if (changesResult == ApplyChangesResult.Cancel)
						return;
				}

				// object was created or renamed
				if (isNotCreated)
					this.UpdateModelStruct();

				// Partial results, and existing objects whose result is not Complete, which
				// includes every text save since the text path leaves the result at Error, go
				// through RenameObject.
				if (changesResult == ApplyChangesResult.Partial || (!isNotCreated && changesResult != ApplyChangesResult.Complete))
					this.RenameObject(oldFullName);

                DbObjectManager objectManager = (DbObjectManager)ConnectionSupport.DbObjectManager;
                string oldItemId = objectManager.GetObjectId(oldItem.GetType(), oldItem.FullName, null);
                IDbObject existingObject = objectManager.GetObject(oldItemId);
                if (existingObject != null && !object.ReferenceEquals(oldItem, existingObject))
                    oldItem = (DbObject)existingObject;

                this.IsNew = false;

				if (exception != null)
					throw exception;

                // Error is also the text path's result, so text saves refresh the Code text and
                // the Data view here.
                if (changesResult == ApplyChangesResult.Error)
					this.UpdateOriginalView(saveAsText);

				if (procedureExecutor != null && procedureExecutor.Parameters != null)
					procedureExecutor.Parameters.Clear();
			}
			finally {
				// Cleared in finally so a failed save does not leave manager events suppressed or
				// an old undo snapshot behind.
				this.saving = false;
                SetUndoDbObject(null);
			}
		}

		protected virtual void TryDropTemporaryTable(IDbObject dbObject)
		{ }

		/// <summary>
		/// Wraps PrepareObject: an InvalidOperationException or a null result reparses the code
		/// editor and throws MessageException with the invalid-source-text message, so callers get
		/// either an object or an exception.
		/// </summary>
		protected Devart.SytaTor.DbObjects.DbObject GetCurrentParsedObject(bool saving = false)
		{
            Devart.SytaTor.DbObjects.DbObject dbo = null;

			bool error = false;
			try {
                dbo = this.PrepareObject();
			}
			catch (InvalidOperationException) {
				error = true;
			}

			if (error || dbo == null) {
                if (this.codeEditor != null)
                    this.codeEditor.Source.Parse();
                throw new MessageException(DbErrorsRes.DbObjectDocument_InvalidSourceText);
			}
			return dbo;
		}

		protected virtual string GetObjectSpecificFilter()
		{
			return null;
		}

		/// <summary>
		/// Output is not activated and errors are reported through this document.
		/// </summary>
		protected virtual SqlExecutor CreateSqlExecutor()
		{
			SqlExecutor executor = (SqlExecutor)this.container.Resolve<ISqlExecutor>();

			executor.ActivateOutput = false;
			executor.ErrorProvider = this;

			return executor;
		}

		/// <summary>
		/// Builds a filter of any file, SQL files and an optional extra filter; FilterIndex is
		/// one-based, so 2 preselects SQL files. The overwrite prompt is handled in FileOk: a
		/// read-only file is refused and the dialog stays open, and an existing file asks before
		/// overwriting. fileName and encoding change only when the user confirms.
		/// </summary>
		private bool ShowSaveFileDialog(ref string fileName, string additionalFilter, ref Encoding encoding)
		{
			string filter = Devart.Shell.GlossaryRes.AnyFileFilter + "|" + DbStringsRes.SqlFileFilter;
			if (!string.IsNullOrEmpty(additionalFilter))
				filter += "|" + additionalFilter;

            FileDialogWithEncoding saveDialog = new FileDialogWithEncoding();

            saveDialog.AllowChangeEncoding = true;
			saveDialog.OverwritePrompt = false;

			saveDialog.FileOk += delegate(object sender, System.ComponentModel.CancelEventArgs e)
			{
				bool fileExists = File.Exists(saveDialog.FileName);

				if (fileExists) {
					System.IO.FileAttributes attrs = System.IO.File.GetAttributes(saveDialog.FileName);

					if ((attrs & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly) {
						ServiceManager.Messages.ShowWarning(null, Devart.Shell.ShellSR.CannotSaveReadOnlyFile, saveDialog.FileName);
						e.Cancel = true;
						return;
					}
				}

				e.Cancel = fileExists &&
					!ServiceManager.Messages.AskQuestionFormatted(null, Devart.Shell.ShellSR.AskFileOverwrite, saveDialog.FileName);
			};
			saveDialog.Filter = filter;
			saveDialog.InitialDirectory = Path.GetDirectoryName(RegUtils.DefaultFileDirectory);
			saveDialog.AddExtension = true;
			saveDialog.FilterIndex = 2;
			saveDialog.FileName = fileName;
			saveDialog.DefaultExt = string.Empty;
			saveDialog.RestoreDirectory = true;
			saveDialog.Encoding = encoding;

			DialogResult result;
			IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
			// Modal mode is entered around the dialog and left in finally, so a throwing dialog
			// still releases it.
			if (windowService != null)
				windowService.EnterModalMode(IntPtr.Zero);

            try
            {
                result = saveDialog.ShowDialog(windowService != null ? windowService.DialogOwner : ServiceManager.MainWindow);
            }
            finally
            {
                if (windowService != null)
                    windowService.LeaveModalMode();
            }

			if (result != DialogResult.OK)
				return false;

			fileName = saveDialog.FileName;
			encoding = saveDialog.Encoding;

			return true;
		}

		/// <summary>
		/// Parses the text, refuses a result whose moniker another open document already edits, and
		/// runs the change script through a SqlExecutor under the wait cursor, logging completion
		/// even when it fails. On success the parsed object is copied into dbObject and the views
		/// are refreshed.
		/// </summary>
		private void SaveCode(string name)
		{
			SqlExecutor executor;
            IComparisonService service;
			bool createTemporaryTable;

			Func<ISchemaComparisonOptions, string> scriptGetter = null;

			ServiceManager.ErrorList.RemoveErrors(this);
            // The connection is opened before parsing because describing and the rebuild check
            // read the server.
            ConnectionSupport.Open();

			Devart.SytaTor.DbObjects.DbObject currentObject = this.GetCurrentParsedObject(true);
			CheckObjectChangesAllowed(currentObject);

			executor = CreateSqlExecutor();

            if (ServiceManager.Shell.IdeType == IdeType.DevStudio)
                executor.Name = currentObject.FullName;
            else
                executor.Name = currentObject.ObjectType + " : " + currentObject.FullName;

            executor.Moniker = this.Moniker;

            executor.ConnectionSupport = this.ConnectionSupport;
            SytaTorUtils.AddSqlToOutput(currentObject.ConnectionSupport, currentObject, string.Empty, false);

            IDbObjectEditHelper helper = this.container.Resolve<IDbObjectEditHelper>();
            service = container.Resolve<IComparisonService>();
            createTemporaryTable = service != null && helper.CheckNeedRebuild(dbObject, currentObject, this.MinimalSynchronizationOptions);
            if (createTemporaryTable)
                helper.AskCheckNeedRebuild();

            ServiceManager.Wait.Start();
            try
            {
                // The script is built only when the executor calls scriptGetter with its options;
                // a not-yet-created object passes no original, so full DDL runs instead of an
                // alter script.
                executor.SaveSourceObject(scriptGetter ?? (scriptGetter = (options) => this.GetScriptChangesInternal(currentObject,
                    helper.CustomSaveSourceObjects, true, helper.AskRefactorDependentObjects(this.dbObject, currentObject), options)),
                    dbObject.IsNotCreated ? null : dbObject, this.MinimalSynchronizationOptions);

            }
            finally
            {
                ServiceManager.Wait.Stop();
                QueryHelper.OutputTextToSqlLog(OutputMessageType.Info,
                                               string.Format(DbStringsRes.DbObjectDocument_SavingObjectDone,
                                                             currentObject.FullName), false,
                                               currentObject.ServerInformation);
            }

            if (currentObject is Devart.SytaTor.DbObjects.DbSourceObject)
				((Devart.SytaTor.DbObjects.DbSourceObject)currentObject).OnSave();

            // When a rebuild was needed, ObjectId is set to -1 before the parsed object's state is
            // copied over.
            if (createTemporaryTable)
                this.dbObject.ObjectId = -1;

            currentObject.CopyTo(this.dbObject, true);

			this.UpdateOriginalView(this.dbObject, ApplyChangesResult.Error, name, true);
		}

		/// <summary>
		/// Saves the page's control state, refuses a moniker held by another document and asks for
		/// confirmation; declining returns Cancel. lockDataViewClear is set so the Data view
		/// refreshes on its next activation.
		/// </summary>
		private ApplyChangesResult SaveDbObject(string name)
		{
            if (this.editor.ActiveEditorPage != null)
				this.editor.ActiveEditorPage.SaveControlsState();

			CheckObjectChangesAllowed(this.editor.LocalObject);

            if (this.visualEditor.ConfirmApplyChanges())
            {
				this.lockDataViewClear = true;
				ApplyChangesResult result = visualEditor.ApplyChanges();

				this.UpdateOriginalView(this.dbObject, result, name, false);
				return result;
            }
			return ApplyChangesResult.Cancel;
		}

		/// <summary>
		/// After a first creation marks both copies created, replaces any manager entry under
		/// objectId and adds the object. For a trigger the owning table's name is built, with the
		/// schema only when non-empty, and the manager is told that table was modified.
		/// </summary>
		private void UpdateModelStruct()
		{
            this.dbObject.IsNotCreated = false;
            this.dbObject.ObjectState = DbObjectState.Created;
			if (this.visualEditor != null)
				this.editor.LocalObject.IsNotCreated = false;

            IDbObject obsolete = this.dbObjectManager.GetObject(this.objectId);
			if (obsolete != null)
                this.dbObjectManager.RemoveObject(obsolete);
			
            this.dbObjectManager.AddObject(this.dbObject);

			Devart.SytaTor.DbObjects.DbTrigger trigger = this.dbObject as Devart.SytaTor.DbObjects.DbTrigger;
			if (trigger != null && !string.IsNullOrEmpty(trigger.TableName))
			{
				ISchemaObjectNameConverter converter = this.container.Resolve<ISchemaObjectNameConverter>();
				string schemaName = converter.Validate(trigger.SchemaName, ValidateOptions.All);
				string tableOwner = converter.Validate(trigger.TableOwner, ValidateOptions.All);
				string tableName = converter.Validate(trigger.TableName, ValidateOptions.All);

				string objectNameBuildResult = string.IsNullOrEmpty(schemaName)
					? converter.Build(tableOwner, tableName)
					: converter.Build(tableOwner, schemaName, tableName);

				Devart.SytaTor.DbObjects.DbTable table = this.ConnectionSupport.CreateObjectByType(objectNameBuildResult,
					true, false, false, null, "Table") as Devart.SytaTor.DbObjects.DbTable;

                this.dbObjectManager.ModifyObject(table);
			}
		}

		/// <summary>
		/// On a first save with a visual editor, name and owner come from the editor's copy and
		/// objectId is recomputed. The manager is told of a rename only when the full name changed,
		/// and ModifyObject runs between BeginLoading and EndLoading; OnDbObjectModified skips
		/// events while IsLoading is true.
		/// </summary>
		private void RenameObject(string previousName)
		{
            if (this.IsNew && this.VisualEditor != null)
			{
				// first time save
				this.dbObject.Name = this.editor.LocalObject.Name;
                this.dbObject.Owner = this.editor.LocalObject.Owner;
                this.objectId = this.dbObjectManager.GetObjectId(this.dbObject.GetType(), this.dbObject.FullName, null);
				
				this.editor.LocalObject.SetGroupDescribed("ObjectGeneralInfo", true);
                this.editor.UpdateSelectedObject();
			}
			
            if (previousName != this.dbObject.FullName)
                this.dbObjectManager.RenameObject(this.dbObject, this.dbObject.FullName, previousName);

			BeginLoading();
			try {
                this.dbObjectManager.ModifyObject(this.dbObject);
			}
			finally {
				this.EndLoading();
                this.UpdateDocumentProperties(this.dbObject, true);
			}
		}

		/// <summary>
		/// Recomputes objectId, reloads edit pages, regenerates the text on the text path or when
		/// Code is visible, refreshes the Data view, clears the modified flag, retitles and calls
		/// OnReload.
		/// </summary>
		private void UpdateOriginalView(bool saveAsText)
		{
            this.objectId = this.dbObjectManager.GetObjectId(this.dbObject.GetType(), this.dbObject.FullName, null);
			InitProcedureEditPages(this.dbObject);
			this.createErrorMarkers = true;

			if (saveAsText || this.VisibleViews.Contains(this.Views["Code"])) 
				this.UpdateTextAsAltered(this.dbObject, false);

			this.TryExecuteProcedure(this.dbObject);

			this.SetModified(false);
            this.UpdateDocumentProperties(this.dbObject, true);
			this.OnReload();
		}

		/// <summary>
		/// Complete results need no reread; otherwise the object is fully described when forced or
		/// when Code is visible, else only its General group is reread.
		/// </summary>
		private void UpdateOriginalView(IDbObject dbObject, ApplyChangesResult result, string previousName, bool forceTextUpdate)
		{
			if (result != ApplyChangesResult.Complete) {
				if (forceTextUpdate || this.VisibleViews.Contains(this.Views["Code"])) 
                    this.DescribeObject(dbObject, true);
                else
                    dbObject.PartialDescribe(true, "General");
			}
		}

		/// <summary>
		/// Prepends the helper's script header to the change script. The text path parses the text,
		/// which throws on invalid text, and keeps the stored creation state; the visual path uses
		/// the editor's local object.
		/// </summary>
		private string GetScriptChanges(bool toUpdateDatabase)
		{
            IDbObject localDbObject = null;
            if (this.SaveAsText)
            {
                localDbObject = this.GetCurrentParsedObject(false);
                localDbObject.IsNotCreated = this.dbObject.IsNotCreated;
            }
            else
                localDbObject = this.editor.LocalObject;

            IDbObjectEditHelper helper = this.container.Resolve<IDbObjectEditHelper>();
            StringBuilder script = new StringBuilder(helper.GenerateScriptHeader(localDbObject.ConnectionSupport, ScriptHeaderExtensions.All));
            script.AppendLine();
            script.Append(this.GetScriptChanges((DbObject)this.DbObject, (DbObject)localDbObject, helper.AskRefactorDependentObjects(this.dbObject, localDbObject), toUpdateDatabase));
            return script.ToString();
        }

        protected virtual string GetScriptChanges(DbObject dbObject, DbObject localDbObject, bool withRefactoring, bool toUpdateDatabase)
        {
            if (this.SaveAsText)
                return this.GetScriptChangesInternal(localDbObject, false, true, withRefactoring, null);
            else
                return this.editor.GetScriptChanges(toUpdateDatabase, withRefactoring);             
        }

        /// <summary>
        /// ddlOnly or an object not yet created gives no original, so the script is full DDL;
        /// otherwise it alters from the stored object. With refactoring this object's diff is
        /// deferred into possibleDiffs and the helper builds a script that also covers dependent
        /// objects.
        /// </summary>
        protected string GetScriptChangesInternal(IDbObject localDbObject, bool ddlOnly, bool toUpdateDatabase, bool withRefactoring, ISchemaComparisonOptions options)
        {
            IDbObject originalDbObject = ddlOnly || this.dbObject.IsNotCreated ? null : this.dbObject;
            IComparisonService comparisonService = this.container.Resolve<IComparisonService>();

            IDbObjectEditHelper editHelper = null;

            if (withRefactoring)
            {
                editHelper = this.container.Resolve<IDbObjectEditHelper>();

                Dictionary<IDbObject, GetScriptAction> possibleDiffs = new Dictionary<IDbObject, GetScriptAction>();
                possibleDiffs[this.dbObject] = () =>
                {
                    return this.GetScriptChangesInternal(localDbObject, originalDbObject, toUpdateDatabase, ref options);
                };

                return editHelper.GetRefactorScript(this.dbObject, localDbObject, null, false, false, false, possibleDiffs);
            }
            else
                return this.GetScriptChangesInternal(localDbObject, originalDbObject, toUpdateDatabase, ref options);
        }

        /// <summary>
        /// Without a comparison service the object supplies plain DDL or alter text. With one,
        /// options left null become the minimal set for database updates or the full set otherwise,
        /// and the choice is written back through ref.
        /// </summary>
        private string GetScriptChangesInternal(IDbObject dbObject, IDbObject originalDbObject, bool toUpdateDatabase, ref ISchemaComparisonOptions options)
        {
            IComparisonService comparisonService = this.container.Resolve<IComparisonService>();

            if (comparisonService == null)
            {
                if (originalDbObject == null)
                    return dbObject.GetDdlText(null);
                else
                    return dbObject.GetAlterText(originalDbObject, null);
            }
            else
            {
                if (options == null)
                    options = toUpdateDatabase ? this.MinimalSynchronizationOptions : this.SynchronizationOptions;
                return comparisonService.GetAlterScript(dbObject, originalDbObject, options, true, false);
            }
        }

		public override void Undo()
		{
			Undo(false);
		}

        /// <summary>
        /// A focused text box on a visual page redoes in place. Otherwise a stored snapshot is
        /// reloaded by Reload, then the base Redo runs and the snapshot is dropped.
        /// </summary>
        public override void Redo()
        {
            if (this.Window != null && this.Window.ActiveView != null && this.IsVisualEditorPage(this.Window.ActiveView.Name))
            {
                if (this.editor.TextEditor != null && ((Control)this.editor.TextEditor).Focused)
                {
                    IOleUndoManager undomanager = (IOleUndoManager)(this.editor.TextEditor.UndoManager);
                    undomanager.RedoTo(null);
                    return;
                }
                else if (this.GetUndoDbObject() != null)
                {
                    Reload();
                }
            }

            base.Redo();
            SetUndoDbObject(null);
        }

		/// <summary>
		/// Reloads from the undo snapshot when one exists, else from DbObject. With a visual editor
		/// it reruns CreateVisualEditor in reload mode, makes sure the General page exists, reloads
		/// edit pages when the editor had no object or a snapshot is restored, and replays the
		/// view-change handlers for the active view to refresh it.
		/// </summary>
		public void Reload()
		{
            bool useUndoDbObject = this.GetUndoDbObject() != null;
            DbObject dbObject = (DbObject)(useUndoDbObject ? this.GetUndoDbObject() : this.DbObject);

			if (this.visualEditor != null) {
				this.BeginLoading();
                this.IsReloading = true;
                bool createNewPageEditors = this.editor.LocalObject == null || useUndoDbObject;

				try {
					this.CreateVisualEditor();

					if (this.editor.ActiveEditorPage == null) {
						this.CreateViewControl(this.Views["General"]);
						this.editor.ActivatePage("General");
					}

					if (createNewPageEditors == true)
						InitProcedureEditPages(dbObject);

					if (!this.IsNew && !useUndoDbObject && this.activeDocumentView != null && this.activeDocumentView.Control == codeEditor)
						this.editor.FullDescribeObject();

					// Tables get lockDataViewClear so their Data view reruns its query when
					// activated; procedures do not.
					lockDataViewClear = !(dbObject is IDbProcedure);

					refreshEditorRequired = true;

					bool cancel = false;
					OnActiveViewChanging(activeDocumentView, ref cancel);
					OnActiveViewChanged(activeDocumentView);

					ICodeEditor sourceEditor = this.editor.TextEditor as ICodeEditor;
					if (sourceEditor != null && this.IsCodeCompletionEnabled && this.adapterMultiHelper == null) {
						this.adapterMultiHelper = this.container.Resolve<IZalbeLiaWindowMultiHostHelper>(this.container, sourceEditor, this);
						this.adapterMultiHelper.CreateAdapterHelpers(null);
					}
				}
				finally {
                    this.IsReloading = false;

					this.EndLoading();

					if (createNewPageEditors == true && this.editor.ActiveEditorPage != null)
						this.editor.ActiveEditorPage.Visible = true;
				}
			}

			// Text is regenerated when there is no editor or Code is visible, with describing only
			// when not restoring a snapshot. A restored snapshot leaves the document modified
			// since it differs from the stored object.
			if (this.visualEditor == null || VisibleViews.Contains(Views["Code"]))
				this.UpdateTextAsAltered(dbObject, !useUndoDbObject);

			this.SetModified(useUndoDbObject);
			this.OnReload();
		}

		public override void SetModified(bool modified)
		{
			this.lastModified = modified;
			base.SetModified(modified);
		}

		/// <summary>
		/// For any object other than a procedure, an idle executor runs the SELECT query for the
		/// Data view with paging from pageOffset. For an existing procedure, a modified document
		/// offers Save, No or Cancel, and Cancel throws OperationCanceledException; the run starts
		/// only when data is not already showing and Prepare returns true.
		/// </summary>
		public override void StartExecution(int pageOffset)
		{
			if (this.invalid)
				return;

			DbStoredProcedure temp = this.dbObject as DbStoredProcedure;

            if (temp == null)
            {
                try
                {
                    if (this.SqlExecutor.IsDone)
                    {
                        this.SqlExecutor.Name = this.Name;
                        this.SqlExecutor.Moniker = this.Moniker;
                        this.SqlExecutor.Sql = this.GetSelectQueryText(this.dbObject);
						this.SqlExecutor.IsFragmentaryExecute = false;
						this.GetPaginalOptions(pageOffset);
                        this.SqlExecutor.Start(false);
                    }
                }
                catch (Exception)
                { }
            }
            else if (!temp.IsNotCreated)
            {
                if (this.Modified)
                {
                    int modalResult = ServiceManager.Messages.ShowCustomMessage(null, SR.ExecuteSaveSuggestion, Application.SafeTopLevelCaptionFormat,
                            new string[] { GlossaryRes.SaveButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 0, 2, MessageBoxIcon.Asterisk);

                    if (modalResult == 0)
                        ServiceManager.Documents.SaveDocument(this, SaveOptions.From, null);
                    else if (modalResult == 2)
                        throw new OperationCanceledException();
                }

                if (!this.showingDataAfterExecute)
                {
                    this.ProcedureExecutor.Procedure = temp;

                    if (this.ProcedureExecutor.Prepare())
                    {
                        showingDataAfterExecute = true;
                        this.ProcedureExecutor.Start(false);
                    }
                }
            }
		}

		/// <summary>
		/// Outside the stand-alone shell, closing while a procedure runs with no cancel requested
		/// asks first; No throws OperationCanceledException so the document stays open.
		/// </summary>
		public override void OnClosing(ref SaveOptions saveOptions)
		{
			base.OnClosing(ref saveOptions);

			if (ServiceManager.Shell.IdeType != IdeType.StandAlone)
			{
				bool isRunning = this.procedureExecutor != null && !this.procedureExecutor.IsDone && !this.procedureExecutor.CancelRequested;
				if (isRunning && !ServiceManager.Messages.AskQuestion(null, SR.SqlDocument_CloseExecuting))
					throw new OperationCanceledException();
			}
		}

		protected override bool CanShowData()
		{
			return !this.dbObject.IsNotCreated;
		}

		public override bool CanExecute()
		{
			// Only saved stored procedures that are not running and not under debugging can
			// execute.
			return !this.IsNew && this.DbObject is DbStoredProcedure && !this.IsRunning && !ConnectedDocument.IsDebugging;
		}

        /// <summary>
        /// Returns false only when the user chooses Close; the close is queued with BeginInvoke so
        /// the document is not closed inside the current call. Without a window a warning is shown
        /// and OperationCanceledException thrown. Choosing New marks the object not created so
        /// saving recreates it.
        /// </summary>
        internal bool DbObject_CheckValid()
        {
            try {
                this.dbObject.CheckObjectValid();
            }
            catch (NotExistedException e) {
                if (this.Window == null) {
                    ServiceManager.Messages.ShowWarning(null, string.Format(CultureInfo.CurrentCulture, DbErrorsRes.ObjectNotExists, this.dbObject.FullName));
                    throw new OperationCanceledException();
                }
                else {
                    string message = string.Format(CultureInfo.CurrentCulture, ProviderSR.ProjectCloseEditorOrNew, e.Message);
                    int result = ServiceManager.Messages.ShowCustomMessage(null, message, ServiceManager.Messages.DefaultCaption,
                        new string[] { GlossaryRes.CloseButton, GlossaryRes.New }, 0, 0, MessageBoxIcon.Exclamation);
                    if (result == 0) {
                        ServiceManager.AsyncOperations.Target.BeginInvoke(new MethodInvoker(delegate { ServiceManager.Documents.CloseDocument(this, SaveOptions.Discard); }), null);
                        return false;
                    }
                    else
                        ((Devart.SytaTor.DbObjects.DbObject)this.DbObject).IsNotCreated = true;
                }
            }

            return true;
        }

        /// <summary>
        /// The document's executor reports no errors through an error provider, and it runs in the
        /// object's Owner database.
        /// </summary>
        protected override void OnSqlExecutorCreated()
        {
            base.OnSqlExecutorCreated();
            this.SqlExecutor.ErrorProvider = null;
            this.SqlExecutor.SchemaTableAcquired += this.OnDataAcquired;

            if (this.DbObject != null)
            {
                this.SqlExecutor.Database = this.DbObject.Owner;
            }
        }

		/// <summary>
		/// The executor has read the result's schema: the Data view takes the document's connection, so that the
		/// rows it shows are edited through it.
		/// </summary>
		private void OnDataAcquired(object sender, SchemaTableAcquiredEventArgs e)
		{
			IDocumentView dataView = this.Views["Data"];
			IDataView view = dataView != null ? dataView.Control as IDataView : null;
			if (view != null)
				view.ConnectionSupport = this.ConnectionSupport;
		}

		/// <summary>
		/// Builds the Data view query from the object's full name as it is, for example a full name
		/// X gives SELECT * FROM X.
		/// </summary>
		protected virtual string GetSelectQueryText(DbObject dbObject)
		{
			return string.Format("SELECT * FROM {0}", dbObject.FullName);
		}

		protected virtual bool CanFormatObjectText(IDbObject dbObject)
		{
			return !(dbObject is DbSourceObject);
		}

		protected virtual void UpdateDocumentProperties(Devart.SytaTor.DbObjects.DbObject dbObject)
		{
            this.UpdateDocumentProperties(dbObject, false);
        }

        protected virtual void OnReload()
        { }

        /// <summary>
        /// Names the document from the full name, prefixed with the object type depending on the
        /// shell's IdeType, and regenerates the moniker. When the moniker changed or forceUpdate is
        /// set, the window is refreshed unless LockWindowUpdate is on and the document service is
        /// notified unless reloading; legal scopes are updated every time.
        /// </summary>
        private void UpdateDocumentProperties(Devart.SytaTor.DbObjects.DbObject dbObject, bool forceUpdate)
        {
            if (ServiceManager.Shell.IdeType == IdeType.DevStudio)
                this.Name = dbObject.FullName;
            else
                this.Name = dbObject.ObjectType + " : " + dbObject.FullName;

            string currentMoniker = this.moniker;
			this.moniker = DocumentUtils.GenerateObjectMoniker(dbObject);

            if (currentMoniker != this.moniker || forceUpdate)
            {
                if (!this.LockWindowUpdate && this.Window != null)
                    this.Window.OnDocumentStateChanged();

                if (!this.IsReloading)
                    ServiceManager.Documents.NotifyDocumentChanged(this, true);
            }

			this.UpdateLegalScopes();
        }

		/// <summary>
		/// Outside Save an unmodified document reloads without asking and a modified one asks;
		/// during Save it returns false so the document's own changes do not trigger a reload.
		/// </summary>
		protected virtual bool IsNeedReload()
		{
			if (!this.saving)
			{
				if (this.Modified)
					return ServiceManager.Messages.AskQuestionFormatted(null, SR.OutsideObjectModification, this.Name);
				else
					return true;
			}

			return false;
		}	

		/// <summary>
		/// Stop then Start restarts the full 500 ms wait on each change; only text-editable
		/// documents with a visual editor parse their text back.
		/// </summary>
		protected override void OnUserTextChange()
		{
			base.OnUserTextChange();

			if (this.isArtificalEditabilityEnabled && this.visualEditor != null)
			{
				if (this.DelayedInvokeTimer.Enabled)
					this.DelayedInvokeTimer.Stop();

				this.DelayedInvokeTimer.Start();
			}
		}

	    /// <summary>
	    /// The split layout needs a visual editor, the option on, a valid document, and an editor
	    /// without its own text box.
	    /// </summary>
	    protected virtual void InitLayout()
		{
            this.isLayoutActive = (this.visualEditor != null &&
                (bool)ServiceManager.Options.GetValue("Document", "SplittedDbObjectDocumentViewLayout") &&
                !this.invalid && this.editor.TextEditor == null);
        }
        #endregion

        /// <summary>
        /// Refuses the change when another open document has the target object's moniker, as when
        /// renaming onto an object already open; a warning is shown and OperationCanceledException
        /// thrown.
        /// </summary>
        private void CheckObjectChangesAllowed(IDbObject item)
		{
			string moniker = DocumentUtils.GenerateObjectMoniker(item);
			IDocumentService service = ServiceManager.Documents;
			IDocument previousDocument = service.FindDocument(moniker);
			if (previousDocument != null && previousDocument != this) {
                ServiceManager.Messages.ShowWarning(null, ProviderSR.ObjectEditorOpenedYet, item.Name);
				throw new OperationCanceledException();
			}
		}

		private bool IsVisualEditorPage(string name)
		{
			return this.visualEditor != null && this.editor.GetPageNames().Contains(name);
		}

		/// <summary>
		/// Called with true from OnDbObjectModified to reload after an outside change without a
		/// snapshot. A user undo first tries the focused text box and stops if it undid something;
		/// otherwise it clones the editor's local object, reloads from the stored object and keeps
		/// the clone for Redo. Exceptions are reported, not thrown, and the document service is
		/// notified afterwards unless it is still modified.
		/// </summary>
		private void Undo(bool undoCurrentVisualEditorInput)
		{
			bool modified = false;

            this.LockWindowUpdate = true;
            try
            {
                if (this.Window != null && this.Window.ActiveView != null 
                    && (undoCurrentVisualEditorInput || this.IsVisualEditorPage(this.Window.ActiveView.Name)))
                {
                    if (!undoCurrentVisualEditorInput && this.editor.TextEditor != null && ((Control)this.editor.TextEditor).Focused)
                    {
                        IOleUndoManager undomanager = (IOleUndoManager)(this.editor.TextEditor.UndoManager);
                        String str;
                        modified = undomanager.GetLastUndoDescription(out str) == Devart.Common.NativeMethods.S_OK;
                        if (modified)
                            undomanager.UndoTo(null);
                    }

                    if (modified)
                        return;

					IDbObject originalDbObject = null;

                    SetUndoDbObject(null);

					if (!undoCurrentVisualEditorInput)
						originalDbObject = (IDbObject)this.editor.LocalObject.CloneTo(null);

					this.Reload();

					this.SetUndoDbObject(originalDbObject);
				}
				else
					base.Undo();
            }
            catch (Exception e)
            {
                ServiceManager.HandleException(this, e);
            }
            finally
            {
                this.LockWindowUpdate = false;

                if (!this.lastModified)
                    ServiceManager.Documents.NotifyDocumentChanged(this, modified == false);
            }
		}

		/// <summary>
		/// When an existing object's Data view is visible, has a control and is active, it is
		/// cleared and lockDataViewClear reset, and objects other than procedures rerun their
		/// query. Otherwise the flag is set so the next activation refreshes, and any existing Data
		/// view is cleared.
		/// </summary>
		private void TryExecuteProcedure(Devart.SytaTor.DbObjects.DbObject dbObject)
		{
			if (this.invalid)
				return;

			IDocumentView dataView = this.Views["Data"];

			if (!dbObject.IsNotCreated && dataView != null && dataView.Visible && dataView.Control != null && this.Window.ActiveView == dataView)
			{
                (dataView.Control as IDataView).Clear();
                this.lockDataViewClear = false;

				if (!(dbObject is DbStoredProcedure))
					this.StartExecution();
			}
			else
			{
				this.lockDataViewClear = true;

				if (dataView != null && dataView.Control != null)
					(dataView.Control as IDataView).Clear();
			}
		}

        /// <summary>
        /// Reloads the editor pages from dbObject inside the editor's loading state, then discards
        /// the text box's undo history so undo cannot step back into the reloaded text.
        /// </summary>
        private void InitProcedureEditPages(IDbObject dbObject)
		{
			if (this.visualEditor == null)
				return;

			this.editor.BeginLoading();
			try {
				visualEditor.Reload(dbObject, true);

				if (this.editor.TextEditor != null)
				{
					IOleUndoManager manager = (IOleUndoManager)this.editor.TextEditor.UndoManager;
					manager.DiscardFrom(null);
				}
			}
			finally {
				this.editor.EndLoading();
			}
		}

		/// <summary>
		/// Runs until dbObjectCheckDone is set. A document that is not invalid first checks that
		/// the object still exists and stops when the user chose Close; then Initialize completes
		/// the setup.
		/// </summary>
		private void CheckObjectValid()
		{
			if (this.dbObject != null && !this.dbObjectCheckDone)
			{
				if (!this.Invalid && !DbObject_CheckValid())
					return;

				this.Initialize(this.dbObject.ConnectionSupport.Hierarchy, this.dbObject);
			}
		}

		private void UpdateOriginalViewNothing()
		{
		}

		/// <summary>
		/// Builds an id the same way as objectId but with the owner object's type, and matches only
		/// when the two ids are equal; null never matches.
		/// </summary>
		private bool IsNodeSuitable(IDbObject dbObject)
		{
			if (dbObject != null)
			{
				Type ownerType = null;
				if (dbObject.OwnerObject != null)
					ownerType = dbObject.OwnerObject.GetType();

				string id = this.dbObjectManager.GetObjectId(dbObject.GetType(), dbObject.FullName, ownerType);
				return id == this.objectId;
			}

			return false;
		}

		/// <summary>
		/// Generates full DDL for item with no original, optionally describing it first, formats it
		/// when allowed and sets Text between BeginLoading and EndLoading.
		/// </summary>
		private void UpdateTextAsAltered(IDbObject item, bool check)
		{
            if (this.invalid)
                return;

			this.BeginLoading();
			try {

                if (check && !((DbObject)item).IsNotCreated)
                    this.DescribeObject(item, this.Debuggable);

				string ddlText = this.GetScriptChangesInternal(item, true, false, false, null);
				if (this.CanFormatObjectText(item))
                    ddlText = this.sqlFormatter.FormatText(ddlText);
				this.Text = ddlText;
			}
			finally {
				this.EndLoading();
			}
		}

		#region	 private

		/// <summary>
		/// When the connection is open and its manager is now a different instance, the document
		/// switches to it and re-adds its object.
		/// </summary>
		private void OnConnectionSupportObjectManagerInvalidated(object sender, EventArgs e)
		{
            if (this.dbObject != null && this.dbObjectManager != ConnectionSupport.DbObjectManager && ConnectionSupport.IsOpen)
			{
                this.dbObjectManager = (DbObjectManager)ConnectionSupport.DbObjectManager;
                this.dbObjectManager.AddObject(this.dbObject, false);
			}
		}

		/// <summary>
		/// A visual edit clears this document's errors, marks it modified and the text stale; with
		/// the split layout active and Code visible the text is regenerated at once.
		/// </summary>
		private void OnDbObjectChanged(object sender, EventArgs e)
		{
			ServiceManager.ErrorList.RemoveErrors(this);
			this.SetModified(true);
			this.refreshEditorRequired = true;

            if (this.IsLayoutActive && this.VisibleViews.Contains(Views["Code"]))
			{
				this.RefreshCodeEditor();
				this.editor.UpdateSelectedObject();
			}
		}

		/// <summary>
		/// Acts only while the active page has focus and a repository exists; the code editor
		/// selects the span the editor reports for the selected element, when it reports one.
		/// </summary>
		private void OnEditorSelectedObjectChanged(object sender, EventArgs<object> e)
		{
            if (this.visualEditor != null && this.editor.ActiveEditorPage != null && ((Control)this.editor.ActiveEditorPage).ContainsFocus)
			{
				IDbObject dbObject = e.Value as IDbObject;

				if (dbObject == null)
					return;

                if (this.repository != null && dbObject != null)
				{
					TextSpan nodeSpan;
                    if ((nodeSpan = this.editor.GetLocation(dbObject)) != null)
                        this.codeEditor.Selection = nodeSpan.ToRect();
				}
			}
		}

		/// <summary>
		/// An outside change to the same object, outside the document's own loading, reloads
		/// through Undo(true) once IsNeedReload agrees.
		/// </summary>
		private void OnDbObjectModified(object sender, DbObjectEventArgs e)
		{
			if (!this.IsLoading && this.IsNodeSuitable(e.DbObject) && this.IsNeedReload())
				this.Undo(true);
		}

		/// <summary>
		/// An object dropped elsewhere asks to close the document. Otherwise the document becomes a
		/// new unsaved one: the removed object's state is cloned into dbObject, marked not created,
		/// overwritten with the editor's copy, reloaded and marked modified so saving recreates it.
		/// </summary>
		private void OnDbObjectRemoved(object sender, DbObjectEventArgs e)
		{
			if (this.IsNodeSuitable(e.DbObject) && !this.saving)
			{
				if (ServiceManager.Messages.AskQuestionFormatted(null, SR.AskCloseOnDelete, this.Name))
                    ServiceManager.Documents.CloseDocument(this, SaveOptions.Discard);
				else
				{
                    this.invalid = false;
                    this.CheckObjectValid();
					this.IsNew = true;

                    this.dbObject = e.DbObject.CloneTo(this.dbObject) as Devart.SytaTor.DbObjects.DbObject;
					this.dbObject.IsNotCreated = true;
					this.dbObject.ObjectState = DbObjectState.Unchanged;

					if (this.visualEditor != null)
					{
						this.editor.LocalObject.IsNotCreated = true;
						this.editor.LocalObject.ObjectState = DbObjectState.Unchanged;
						((Devart.SytaTor.DbObjects.DbObject)this.editor.LocalObject).CopyTo(this.dbObject, true);
					}

					this.Reload();
					this.SetModified(true);
					this.Window.OnDocumentStateChanged();
				}
			}
		}

		/// <summary>
		/// Follows a rename by id: objectId moves to the new id and the name and moniker are
		/// rebuilt from the renamed object.
		/// </summary>
		private void OnDbObjectRenamed(object sender, DbObjectRenamedEventArgs e)
		{
            if (this.objectId == (string)e.OldId)
			{
                this.objectId = (string)e.NewId;
				this.UpdateDocumentProperties((Devart.SytaTor.DbObjects.DbObject)e.DbObject);
			}
		}

		#region Execute procedures

        /// <summary>
        /// Marks data as showing so StartExecution does not start a second run, and brings the
        /// window forward.
        /// </summary>
        private void OnProcedureExecutorStartOperation(object sender, CancelEventArgs e) 
		{
			showingDataAfterExecute = true;
			if (this.Window != null)
				this.Window.Activate();
		}

		/// <summary>
		/// Copies the procedure's parameter values after a run into the editor's copy, matching by
		/// name; parameters missing there are skipped.
		/// </summary>
		private void OnProcedureExecutorDone(object sender, AsyncOperationEventArgs e)
		{
			showingDataAfterExecute = false;

			if (this.visualEditor == null)
				return;

			DbStoredProcedure dbStoredProc = (DbStoredProcedure)this.DbObject;
			DbStoredProcedure editedDbStoredProc = (DbStoredProcedure)this.editor.LocalObject;

			for	(int i = 0; i < dbStoredProc.Parameters.Count; i++) 
			{
				DbParameter param = (DbParameter)dbStoredProc.Parameters[i];
				int cParamIndex = editedDbStoredProc.Parameters.IndexOf(param.Name);
				if (cParamIndex != -1)
					((DbParameter)editedDbStoredProc.Parameters[cParamIndex]).Value = param.Value;
			}
		}
		#endregion

		#region DocumentCommand handlers
        #region Print Command

        /// <summary>
        /// On a visual page printing goes through the code editor, whose text is first filled with
        /// the object's DDL when empty.
        /// </summary>
        private void OnPrint(ICommand command, ref CommandStatus status, object parameter)
        {
            if (this.activeDocumentView != null && this.IsVisualEditorPage(this.activeDocumentView.Name))
            {
                if (string.IsNullOrEmpty(this.Text))
                    this.UpdateTextAsAltered(this.dbObject, false);

                ((ICommandTarget)this.codeEditor).InvokeCommand(command, parameter);
            }
        }

        /// <summary>
        /// On visual pages Print follows whether a Code view exists; other views hide the command.
        /// </summary>
        private void OnUpdatePrint(ICommand command, ref CommandStatus status, object parameter)
        {
            if (this.activeDocumentView != null && this.IsVisualEditorPage(this.activeDocumentView.Name))
            {
                command.Visible = this.Views["Code"] != null;
                command.Enabled = command.Visible;
            }
            else
                status = CommandStatus.HideMenu;
        }
        #endregion

        #region Consol command group

        private void OnStopExecution(ICommand command, ref CommandStatus status, object parameter)
        {
            this.ProcedureExecutor.Cancel();
        }

        private void OnUpdateStopExecution(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Enabled = !IsDocumentDebugging(Moniker) && IsRunning;
        }
        #endregion

        #region Editing command group

        /// <summary>
        /// Hidden unless a procedure runs outside the debugger; then it takes the stop-execution
        /// text and tooltip.
        /// </summary>
        private void OnUpdateStop(ICommand command, ref CommandStatus status, object parameter)
        {
            status = CommandStatus.HideMenu;
            if (!IsDocumentDebugging(Moniker) && IsRunning)
            {
                command.Visible = command.Enabled = true;
                command.Text = CommonServicesSR.StopExecutionCmdText;
                command.ToolTip = CommonServicesSR.StopExecutionCmdToolTip;
                status = CommandStatus.Supported;
            }
		}

        private void OnUpdateUpdateDatabaseCommand(ICommand command, ref CommandStatus status, object parameter)
        {
			// Update Database and Script Changes To Clipboard share this rule: only a modified
			// document that is not running.
			command.Enabled = this.Modified && !IsRunning;
        }

        private void OnUpdateDatabaseCommand(ICommand command, ref CommandStatus status, object parameter)
        {
            if (HasZalbeLiaErrors(true))
                return;

			ServiceManager.Documents.SaveDocument(this, SaveOptions.From, null);
        }

        private void OnScriptChangesToClipboard(ICommand command, ref CommandStatus status, object parameter)
        {
            if (this.HasZalbeLiaErrors(false))
                return;

            string script = this.GetScriptChanges(true);
            MiscUtils.SetDataToClipboard(script, DataFormats.Text);
        }

        /// <summary>
        /// The text path never reports errors here. The visual path looks for parser or schema
        /// errors from this document; once one is found hasErrors stays true, and the message
        /// depends on whether the caller saves or scripts.
        /// </summary>
        private bool HasZalbeLiaErrors(bool backgroundJobsSupported)
        {
            if (this.SaveAsText)
                return false;

            bool hasErrors = false;

            ServiceManager.ErrorList.ForEach(delegate(IError error)
                                                 {
                                                     return hasErrors = hasErrors ||
                                                                        (error.ErrorProvider == this &&
                                                                         (error.Category == ErrorCategory.Parser ||
                                                                          error.Category == ErrorCategory.Schema));
                                                 });

            if (hasErrors)
                ServiceManager.Messages.ShowError(null, string.Format(CultureInfo.InvariantCulture, backgroundJobsSupported ? DbErrorsRes.DbObjectDocument_SaveWithErrors : DbErrorsRes.DbObjectDocument_ScriptChangesWithErrors, this.Name));

            return hasErrors;
        }

        private void OnUpdateScriptChangesToQuery(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Enabled = this.Modified;
        }

        private void OnScriptChangesToQuery(ICommand command, ref CommandStatus status, object parameter)
        {
            if (this.HasZalbeLiaErrors(false))
                return;

            string script = this.GetScriptChanges(true);
            DocumentUtils.OpenNewSqlDocument(script, ConnectionSupport);
        }

        private void OnUpdateScriptChangesCommand(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Enabled = this.Modified;
        }

        private void OnScriptChangesCommand(ICommand command, ref CommandStatus status, object parameter)
        {
            if (this.HasZalbeLiaErrors(false))
                return;

            this.OnScriptChangesToQuery(command, ref status, parameter);
        }

        private void OnUpdateRefreshDbObject(ICommand command, ref CommandStatus status, object parameter)
        {
            // Refresh needs an existing object and no running execution.
            command.Enabled = !this.dbObject.IsNotCreated && !IsRunning;
        }

        /// <summary>
        /// Rereads the object from the server under the wait cursor; a changed object is passed to
        /// ModifyObject, one that no longer exists to RemoveObject, and other failures are
        /// reported.
        /// </summary>
        private void OnRefreshDbObject(ICommand command, ref CommandStatus status, object parameter)
        {
            ServiceManager.Wait.Start();
            try {
                if (this.DbObject.Describe(true, null)) {
                    this.dbObjectManager.ModifyObject(this.DbObject);
                }
            }
            catch (NotExistedException) {
                this.dbObjectManager.RemoveObject(this.DbObject);
            }
            catch (Exception exc) {
                ServiceManager.HandleException(this, exc);
            }
            finally {
                ServiceManager.Wait.Stop();
            }
        }
		#endregion
		#region Compile(F7, F8)
		private void OnCompileObject(ICommand command, ref CommandStatus status, object parameter)
		{
			this.Compile(false, true);
		}
		private void OnCompileObjectDebug(ICommand command, ref CommandStatus status, object parameter)
		{
			this.Compile(true, true);
		}
		/// <summary>
		/// Visible and enabled share one value: not running, debuggable, debugger not started, and
		/// either an existing object or a modified one. When the document is unmodified trailing
		/// periods are trimmed from the command text.
		/// </summary>
		private void OnUpdateCompileObject(ICommand command, ref CommandStatus status, object parameter)
		{
			bool enabled, visible = (enabled = !IsRunning && Debuggable && (!ServiceManager.IsServiceLoaded<IDebuggerService>() || !ServiceManager.Debugger.IsStarted()) &&
				(!this.IsNew || this.Modified));
			command.Visible = visible;
			command.Enabled = enabled;

            if (command.Visible && !this.Modified)
				command.Text = command.Text.TrimEnd('.');
		}
		#endregion
		#endregion

		#region Timer

		/// <summary>
		/// Stopped first so the tick parses once per typing pause; invalid text leaves the visual
		/// editor unchanged.
		/// </summary>
		private void OnDelayedInvokeTimerTick(object sender, EventArgs args)
		{
			this.delayedInvokeTimer.Stop();

            this.RefreshEditorNotModifyingDbObject();
		}

		#endregion

        #region Save As Command

        /// <summary>
        /// The caption names the file the object's full name maps to, and the command is always
        /// available.
        /// </summary>
        private void OnUpdateSaveAs(ICommand command, ref CommandStatus status, object parameter)
        {
            string text = ShellSR.SelectedItem;

            text = FileUtils.ValidateDocumentName(this.dbObject.FullName);

            command.Text = string.Format(CultureInfo.CurrentCulture, ShellSR.SaveAsCmdText, text);
            command.Enabled = command.Visible = true;
        }

        /// <summary>
        /// Suggests a file name from the full name with UTF-8 as the default encoding. On a visual
        /// page the editor's DDL, formatted when allowed, is written; on other views the current
        /// text is.
        /// </summary>
        private void OnSaveAs(ICommand command, ref CommandStatus status, object parameter)
        {
            if (this.HasZalbeLiaErrors(true))
                return;

            IDocumentService service = ServiceManager.Documents;
            string saveamename = FileUtils.ValidateDocumentName(this.dbObject.FullName);
            Encoding encoding = Encoding.UTF8;
            if (this.ShowSaveFileDialog(ref saveamename, this.GetObjectSpecificFilter(), ref encoding))
            {
                string ddlText;
                if (this.visualEditor != null && this.Window != null && this.IsVisualEditorPage(this.Window.ActiveView.Name))
                {
                    ddlText = this.visualEditor.GetCurrentDdlText(false);
                    if (this.CanFormatObjectText(this.dbObject))
                        ddlText = this.sqlFormatter.FormatText(ddlText);
                }
                else
                    ddlText = this.Text;

                this.SaveText(saveamename, writer => writer.Write(ddlText), encoding);
            }
        }

        #endregion

        #endregion

        #region Compile the procedure for debugging

		/// <summary>
		/// Procedures and triggers can be compiled and debugged; CanLaunchDebug narrows launching
		/// to procedures.
		/// </summary>
		public override bool Debuggable
		{
			get { return this.dbObject is DbStoredProcedure || this.DbObject is DbTrigger; }
		}

		public override bool CanLaunchDebug
		{
			get { return base.CanLaunchDebug && this.dbObject is DbStoredProcedure && !IsRunning; }
		}

		/// <summary>
		/// A modified document is saved first and stops on errors; a plain compile then ends with
		/// the compile message. An unmodified document clears its errors and the overload saves it
		/// again. Afterwards the manager is told of the change between BeginLoading and EndLoading.
		/// </summary>
		public virtual void Compile(bool debug, bool showMessage)
		{
            bool wasModified = this.Modified;

            if (wasModified)
			{
				if (!SaveAsCompile())
					return;

				if (!debug)
				{
					if (showMessage)
					{
						IDbObjectCompiler compileHelper = this.container.Resolve<IDbObjectCompiler>();
						ServiceManager.Messages.ShowMessage(null, compileHelper.GetCompileMessage(this.dbObject, CompilerMessageType.Close));
					}
					return;
				}
			}
			else
				ServiceManager.ErrorList.RemoveErrors(this.Moniker);

            this.Compile(debug, showMessage, wasModified);

			this.BeginLoading();
			
			try {
                this.DbObject.ConnectionSupport.DbObjectManager.ModifyObject(this.dbObject);
			}
			finally {
				this.EndLoading();
			}
		}

		/// <summary>
		/// The server compiles the object when its DDL runs: an object not modified (so not saved just before) is
		/// saved again. Without errors and with showMessage the compile message is shown.
		/// </summary>
		protected virtual void Compile(bool debug, bool showMessage, bool wasModified)
		{
			if (!wasModified && !SaveAsCompile())
				return;

			if (showMessage && GetErrors(this.Moniker).Count == 0)
			{
				IDbObjectCompiler compileHelper = this.container.Resolve<IDbObjectCompiler>();
				ServiceManager.Messages.ShowMessage(null, compileHelper.GetCompileMessage(this.dbObject, CompilerMessageType.Close));
			}
		}

		/// <summary>
		/// Saving is what compiles the object; success means no error entries remain under this
		/// moniker.
		/// </summary>
		protected virtual bool SaveAsCompile()
		{
			ServiceManager.Documents.SaveDocument(this, SaveOptions.From, null);
			return GetErrors(this.Moniker).Count == 0;
		}

		/// <summary>
		/// Collects every error whose moniker equals the given one by plain string equality; the
		/// callback returns false for each entry.
		/// </summary>
		protected static IList<IError> GetErrors(string moniker)
		{
			List<IError> errors = new List<IError>();
			
			ServiceManager.ErrorList.ForEach(delegate(IError error)
				{
					if (error.Moniker == moniker)
						errors.Add(error);
					return false;
				});

			return errors;
		}
		#endregion

        #region Multiview support

        /// <summary>
        /// When no object is bound or the object exists, the manager's instance under objectId is
        /// preferred; objects not yet created and missing entries fall back to the local instance.
        /// The setter works only while no object is bound, and later assignments are ignored.
        /// </summary>
        public IDbObject DbObject
        {
            get 
            {
                DbObject foundObject = null;
                
                if (this.dbObject == null || !this.dbObject.IsNotCreated)
                {
                    if (this.dbObjectManager != null)
                        foundObject = (DbObject)this.dbObjectManager.GetObject(this.objectId);
                }

                if (foundObject == null)
                    foundObject = this.dbObject;

                return foundObject;
            }
            set
            {
                if (this.dbObject == null)
                {
                    this.dbObject = (Devart.SytaTor.DbObjects.DbObject)value;
                    this.moniker = DocumentUtils.GenerateObjectMoniker(this.dbObject);

                    this.CheckObjectValid();
                    this.UpdateLegalScopes();
                    
                }
            }
        }

        public bool IsPinned
        {
            get { return this.isPinned; }
            set { this.isPinned = value; }
        }

        public bool IsReloading
        {
            get { return this.isReloading; }
            private set { this.isReloading = value; }
        }

        /// <summary>
        /// After the base opens the view it is activated, unless views can swap, or the split
        /// layout is active while the main view is active.
        /// </summary>
        public void OpenView(string viewName)
		{
			IDocumentView view = this.Views[viewName];

            base.OpenView(view);

            if (this.Window != null && !this.CanSwapViews)
			{
				if (!this.IsLayoutActive || this.Window.ActiveView != this.MainView)
					this.Window.ActiveView = view;
			}
		}

        /// <summary>
        /// Only sets visibility and raises ViewChanged; handlers of that event update the layout.
        /// </summary>
        public void ShowView(string viewName)
        {
            IDocumentView view = this.Views[viewName];
            view.Visible = true;
            this.OnVisibleViewsChanged(view);
        }

        public void HideView(string viewName)
        {
            IDocumentView view = this.Views[viewName];
            view.Visible = false;
            this.OnVisibleViewsChanged(view);
        }

        private event EventHandler viewsCreated;
        public event EventHandler ViewsCreated
        {
            add { this.viewsCreated = (EventHandler)Delegate.Combine(this.viewsCreated, value); }
            remove { this.viewsCreated = (EventHandler)Delegate.Remove(this.viewsCreated , value ); }
        }

        /// <summary>
        /// Raised once at the end of Initialize, after the views exist and scopes are registered.
        /// </summary>
        private void OnViewsCreated()
        {
            if (this.viewsCreated != null)
                this.viewsCreated(this, EventArgs.Empty);
        }

        private event EventHandler<EventArgs<IDocumentView>> viewChanged;
        public event EventHandler<EventArgs<IDocumentView>> ViewChanged
        {
            add { this.viewChanged = (EventHandler<EventArgs<IDocumentView>>)Delegate.Combine(this.viewChanged, value); }
            remove { this.viewChanged = (EventHandler<EventArgs<IDocumentView>>)Delegate.Remove(this.viewChanged , value ); }
        }

        private void OnVisibleViewsChanged(IDocumentView view)
        {
            if (this.viewChanged != null)
                this.viewChanged(this, new EventArgs<IDocumentView>(view));
        }
        #endregion
        #region IPersistProjectOptions Members
        /// <summary>
        /// Marks the document Invalid so its full setup waits for CheckObjectValid, then reads the
        /// Pinned element as a Boolean.
        /// </summary>
        public bool LoadProjectOptions(XmlTextReader reader)
        {
            this.Invalid = true;
            reader.ReadStartElement();
            XmlHelper.CheckTag(reader, "Pinned", false);
            this.IsPinned = Convert.ToBoolean(reader.ReadString());
            XmlHelper.CheckTag(reader, "Pinned", true);
            
            return true;
        }

        /// <summary>
        /// Writes the single Pinned element that LoadProjectOptions reads back.
        /// </summary>
        public bool SaveProjectOptions(XmlTextWriter writer)
        {
            writer.WriteStartElement("Pinned");
            writer.WriteString(this.IsPinned.ToString());
            writer.WriteEndElement();

            return true;
        }

        #endregion
		#region IPropertyProvider Members

		/// <summary>
		/// Supports three names; any other name throws ArgumentException.
		/// </summary>
		public object GetProperty(string propertyName)
		{
			switch (propertyName) {
                case "IsRunningProcedure":
                    return this.IsRunning;
                case "ProcedureExecutor":
                    return this.ProcedureExecutor;
                case "ShowOutParams":
                    return this.showDataViewPref;
                default:
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", "propertyName", "GetProperty"));
			}
		}

		/// <summary>
		/// An unsupported name throws ArgumentException instead of returning false.
		/// </summary>
		public bool IsPropertySupported(string propertyName)
		{
			switch (propertyName) {
				case "IsRunningProcedure":
				case "ProcedureExecutor":
                case "ShowOutParams":
					return true;
				default:
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", "propertyName", "IsPropertySupported"));
			}
		}

		/// <summary>
		/// Only ShowOutParams is writable, and its value must be a Boolean.
		/// </summary>
		public void SetProperty(string propertyName, object value)
		{
			switch (propertyName) {
                case "ShowOutParams":
                    this.showDataViewPref = (bool)value;
					break;
				default:
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", "propertyName", "SetProperty"));
			}
		}

		#endregion
		#region INavigation Members

		/// <summary>
		/// Navigation is supported only through a visual editor; text-only documents report no
		/// supported paths.
		/// </summary>
		public virtual bool IsPathSupported(NavigationPath path)
		{
			return this.visualEditor != null ? this.editor.IsPathSupported(path) : false;
		}

		public virtual NavigationResult Navigate(NavigationPath path, EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback)
		{
			return ((INavigable)this.visualEditor).Navigate(path, navigationCompletedAsyncCallback);
		}
		#endregion

        #region ISupportSplittedLayout Members

        public bool CanChangeViewVisibility
        {
            get { return false; }
        }

        public bool CanHideAdditionalViews
        {
            get { return false; }
        }

        /// <summary>
        /// Swapping is allowed only for text-only documents with more than one view.
        /// </summary>
        public bool CanSwapViews
        {
            get { return this.visualEditor == null && this.Views.Count > 1; }
        }

        /// <summary>
        /// Turning the layout on while a visual editor is loaded and the text is stale regenerates
        /// the text so the visible Code view is current.
        /// </summary>
        public bool IsLayoutActive
        {
            get { return this.isLayoutActive; }
            set
            {
                if (this.isLayoutActive != value)
                {
                    this.isLayoutActive = value;
                    if (this.isLayoutActive && this.visualEditor != null && !this.editor.Loading && this.refreshEditorRequired)
                        this.RefreshCodeEditor();
                }
            }
        }

        public bool IsMainViewButtonIsolated
        {
            get
            {
                return this.visualEditor == null;
            }
        }

        public bool IsMainViewButtonVisible
        {
            get { return !this.IsLayoutActive; }
        }

        public bool IsMainViewProminent
        {
            get { return isMainViewProminent; }
            set { isMainViewProminent = value; }
        }

        /// <summary>
        /// With a visual editor the main view is always Code, and assigning another view throws
        /// InvalidOperationException.
        /// </summary>
        public IDocumentView MainView
        {
            get
            {
                if (this.visualEditor == null)
                    return this.mainView;
                else
                    return this.Views["Code"];
            }
            set
            {
                if (this.visualEditor == null)
                    this.mainView = value;
                else if (this.MainView != value)
                    throw new InvalidOperationException();
            }
        }

        public int MainViewSpace
        {
            get { return optionsMainViewSpace; }
            set { optionsMainViewSpace = value; }
        }

        /// <summary>Specifies alignment of layout control.</summary>
        public Alignment ViewButtonsPosition
        {
            get { return Alignment.Right; }
        }

        /// <summary>Collection of views which are currently available in layout control.</summary>
        public System.Collections.Generic.IList<IDocumentView> VisibleViews
        {
            get { return visibleViews; }
        }

        #endregion ISupportSplittedLayout Members

		#region ICommandCollection Members

		/// <summary>
		/// At top level lists Refresh, Update Database and the Script Changes split button; under
		/// Script Changes lists its query and clipboard targets. Other parents get an empty list.
		/// </summary>
		public ICollection<CommandInfo> GetCommands(ICommand parentCommand)
		{
			List<CommandInfo> commands = new List<CommandInfo>();

			if (parentCommand == null)
			{
				ICommand temp;

                temp = ServiceManager.Commands.FindCommand("RefreshDbObject", "Document");
				commands.Add(new CommandInfo(temp, 5, CommandBarControlType.Button));

                temp = ServiceManager.Commands.FindCommand("UpdateDatabase", "Document");
				commands.Add(new CommandInfo(temp, 10, CommandBarControlType.Button));

                temp = ServiceManager.Commands.FindCommand("ScriptChanges", "Document");
				commands.Add(new CommandInfo(temp, 20, CommandBarControlType.SplitButton));
			}
            else if (parentCommand.Name == "ScriptChanges")
            {
                ICommand temp = ServiceManager.Commands.FindCommand("ScriptChangesToQuery", "Document");
                commands.Add(new CommandInfo(temp, 10, CommandBarControlType.Button));

                temp = ServiceManager.Commands.FindCommand("ScriptChangesToClipboard", "Document");
                commands.Add(new CommandInfo(temp, 20, CommandBarControlType.Button));
            }

			return commands;
		}

		/// <summary>
		/// Dialog windows get only the Script Changes split button and its two targets.
		/// </summary>
		public ICollection<CommandInfo> GetCommandsForDialogWindow(ICommand parentCommand)
		{
			List<CommandInfo> commands = new List<CommandInfo>();

			if (parentCommand == null)
			{
                ICommand temp = ServiceManager.Commands.FindCommand("ScriptChanges", "Document");
				commands.Add(new CommandInfo(temp, 20, CommandBarControlType.SplitButton));
			}
			else if (parentCommand.Name == "ScriptChanges")
			{
				ICommand temp = ServiceManager.Commands.FindCommand("ScriptChangesToQuery", "Document");
				commands.Add(new CommandInfo(temp, 10, CommandBarControlType.Button));

				temp = ServiceManager.Commands.FindCommand("ScriptChangesToClipboard", "Document");
				commands.Add(new CommandInfo(temp, 20, CommandBarControlType.Button));
			}
			return commands;
		}

		#endregion

        #region ILocation Members

        public LocationType Type
        {
            get
            {
                return LocationType.ProviderSpecific;
            }
        }

        public Guid ProviderId
        {
            get { return Provider; }
        }

        /// <summary>
        /// Called by the repository as its error target: every exception flags a repository
        /// problem, which blocks handing the repository to the editor, and a
        /// ScriptObjectBuilderException also adds its error with its location. It returns true for
        /// every exception.
        /// </summary>
        public bool ProcessException(Exception ex, ErrorCategory category)
        {
            this.repositoryProblemExist = true;

            ScriptObjectBuilderException scriptBuilderException = ex as ScriptObjectBuilderException;

            if (scriptBuilderException != null)
                this.AddError(category, scriptBuilderException.Error.Description, scriptBuilderException.Error.Moniker, scriptBuilderException.Error.Span);

            return true;
        }
        #endregion
    }
}
