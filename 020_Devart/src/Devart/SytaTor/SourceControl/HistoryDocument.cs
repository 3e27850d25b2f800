using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using App.ErrorHandling;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Repository;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Views.Grid;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Controls;
#if SCHEMA_COMPARE
using MetadataFactories;
#endif
using VersionControlHelp;

namespace Devart.SytaTor.SourceControl
{
    public class HistoryDocument : Document, IErrorProvider
    {
        #region 'SourceControl'

        /// <summary>
        /// Set once in the constructor and returned as the document moniker and as the location of
        /// every error this document reports.
        /// </summary>
        private string moniker;
        private IDatabaseToVersionControlLink link;

        private HistoryDocumentControl control;

        #endregion 'SourceControl'

        #region Properties

        /// <summary>
        /// Gets Modified state.
        /// </summary>
        public override bool Modified
        {
            get
            {
                // The history view is read-only, so the document never reports unsaved changes.
                return false;
            }
        }

        public override string Moniker
        {
            get { return this.moniker; }
        }

        public IDatabaseToVersionControlLink Link
        {
            get { return link; }
            private set { link = value; }
        }

        /// <summary>
        /// Overrides for Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The view control is disposed here even when the base class does not dispose it, and
            // the field is cleared so a second call does nothing.
            base.Dispose(disposing);

            if (this.control != null)
            {
                control.Dispose();
                control = null;
            }
        }

        public override void OnClose()
        {
            base.OnClose();

            // Errors this document added to the shared error list are removed when it closes.
            ServiceManager.ErrorList.RemoveErrors(this);
        }

        #endregion Properties

        #region Methods

        private class HistoryDocumentControl : ToolWindowControl, IDocumentViewControl
        {
            #region 'SourceControl'
            private HistoryPanel history;
            private IDocument document;

            public HistoryDocumentControl()
            {
                history = new HistoryPanel();
                history.Dock = DockStyle.Fill;
                Controls.Add(history);

                this.HelpKeyword = VersionControlHelpKeywords.ChangesHistoryName;
            }

            public void Initialize(IDatabaseToVersionControlLink link, IEnumerable<IDbObject> historyObjects)
            {
                this.history.LoadObjects(link, historyObjects);
                // The owning document must already be assigned and must be an IErrorProvider, or
                // this cast fails.
                this.history.SetErrorProvider((IErrorProvider)this.Document);
            }

            protected override void OnDefaultStyleChanged(IVisualStyleService service)
            {
                this.history.OnDefaultStyleChanged(service);
                base.OnDefaultStyleChanged(service);
            }

            #endregion

            #region IDocumentViewControl Members

            public IDocument Document
            {
                get { return document; }
                set { document = value; }
            }

            public IDocumentView DocumentView { get; set; }

            public bool HasDataToSerialize
            {
                get
                {
                    // The view holds no state of its own to save, so the shell is never asked to
                    // serialize it. The XML methods below are therefore not reached through this
                    // path.
                    return false;
                }
            }

            public bool Modified
			{
				get
				{
					return false; 
				}
				set
				{
				}
			}

			public event EventHandler Changed;

            public void LoadFromXml(XmlReader reader)
            {
                throw new NotImplementedException();
            }

            public void SaveToXml(XmlWriter writer, bool isUndo = false)
            {
                throw new NotImplementedException();
            }

            public override string ShortcutContext
            {
                get { return history.ShortcutContext; }
            }

            public override CommandStatus UpdateCommand(ICommand command, object args)
            {
                return history.UpdateCommand(command, args);
            }

            public override CommandStatus InvokeCommand(ICommand command, object args)
            {
                return history.InvokeCommand(command, args);
            }

            #endregion

            private void RaiseChanged()
            {
                if (Changed != null)
                {
                    Changed(this, EventArgs.Empty);
                }
            }
        }

        private class HistoryPanel : HistoryView
        {
            #region "SourceControl"

            IIocContainer container;

            IDataConnectionSupport support;
            IRepositoryInfo repositoryInfo;
            IObjectRepository repository;

            string CurrentCatalogName;
            string CollationName;
            CancellationTokenSource cancellationSource;

            public HistoryPanel()
            {
                #region обработчики событий
#if SCHEMA_COMPARE
                this.gvRevisions.PopupMenuShowing += this.gvRevisions_PopupMenuShowing;
#endif
                #endregion
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);

                // Cancels a folder scan that may still be running, so its continuation skips
                // initialization.
                if (cancellationSource != null)
                {
                    cancellationSource.Cancel();
                }

                if (disposing)
                {
                    if (this.repository != null)
                    {
                        this.repository.Dispose();
                        this.repository = null;
                    }
                }
            }

            public void LoadObjects(IDatabaseToVersionControlLink link, IEnumerable<IDbObject> dbObjects)
            {
                Guard.ArgumentNotNull(link, "link");
                Guard.ArgumentNotNull(link.RepositoryInfo, "link.RepositoryInfo");

                // A repeated load releases the repository left by the previous call before
                // building a new one in the background task.
                if (this.repository != null)
                {
                    ((IDisposable)this.repository).Dispose();
                    this.repository = null;
                }

                this.container = ServiceManager.GetContainer(link.Provider);

                this.repositoryInfo = link.RepositoryInfo;
                this.support = link.GetConnection();

#if SCHEMA_COMPARE // the catalog's name and collation serve the schema compare alone
                var catalog = (IDatabase)support.CreateObjectByType(link.Database, true, true, true, null, new[] { "Database" });

                this.CurrentCatalogName = catalog.Name;
                this.CollationName = catalog.CollationName;
#endif

                // An empty, null or Database-level selection skips the repository scan and
                // initializes with a one-element array holding a single null entry, not with an
                // empty list.
                if (dbObjects == null || dbObjects.Count() == 0 || dbObjects.FirstOrDefault(dbObject => dbObject.ObjectType == "Database") != null)
                {
                    base.Initialize(this.container, this.repositoryInfo); // 052's view asks for the whole repository with no files (053's took one empty path)
                    return;
                }

                this.wcGetRevisions = Devart.Windows.Forms.Utils.WaitOverlayControl.Show(this);

                var files = new List<string>();
                // Created before the task starts, so Dispose can cancel it at any time and the
                // token handed to the progress object is the one Dispose cancels.
                cancellationSource = new CancellationTokenSource();
                var getFilesTask = new Task(
                    () =>
                    {
                        // This runs on a thread-pool thread. It reads script files from the linked
                        // source folder and assigns the link database, and the server default
                        // schema where supported, as default owners for objects in scripts that
                        // name none.
                        var source = this.container.Resolve<IDbObjectSourceConnection>("FolderSource", new DirectoryInfo(link.SourceFolderPath));
                        source.DefaultOwners.Add(DbObjectType.Database, link.Database);
                        var serverInformation = this.support.ServerInformation;
                        if (serverInformation.IsPropertySupported("DefaultSchema"))
                        {
                            source.DefaultOwners.Add(DbObjectType.Schema, (string)serverInformation.GetProperty("DefaultSchema"));
                        }

                        var options = new RepositoryOptions(source)
                        {
                            ErrorHandler = new ErrorHandler()
                        };

                        var progress = new RepositoryProgress { CancellationToken = cancellationSource.Token };
                        this.repository = this.container.Resolve<IObjectRepository>(options);
                        this.repository.Mapper = this.container.Resolve<IObjectMapper>("FolderMapper", source);
                        this.repository.Fill(progress);
                        var manager = this.container.Resolve<IDbObjectTransformer>();

                        var sourcePath = VersionControlFactory.CreatePath(this.repositoryInfo, link.SourceFolderPath);

                        foreach (var dbObject in dbObjects)
                        {
                            var uid = manager.GenerateUid(this.container, dbObject);
                            var objectModel = this.repository.GetObject(uid);
                            // Objects that have no script in the source folder are skipped and add
                            // no file to the history.
                            if (objectModel == null)
                            {
                                continue;
                            }
                            
                            var moniker = sourcePath.TranslatePath(objectModel.Location.Moniker, RepositoryPathType.File);
                            // Several selected objects can map to the same script file. Paths are
                            // compared without regard to case, so each file is listed once.
                            if (files.FirstOrDefault(file => string.Equals(file, moniker, StringComparison.OrdinalIgnoreCase)) == null)
                            {
                                files.Add(moniker);
                            }
                        }
                    });

                // The continuation runs on the UI synchronization context captured here, so
                // LoadObjects must be called on the UI thread. The wait indicator and Initialize
                // are then touched on the thread that owns the controls.
                getFilesTask.ContinueWith(
                    task =>
                    {
                        if (!this.IsDisposed)
                        {
                            Devart.Windows.Forms.Utils.WaitOverlayControl.Close(ref this.wcGetRevisions);
                        }

                        if (task.IsFaulted)
                        {
                            var exception = task.Exception.GetBaseException();
                            if (!cancellationSource.IsCancellationRequested)
                            {
                                ServiceManager.HandleExceptionThreadSafe(this, exception);
                            }

                            return;
                        }

                        // When the panel was disposed, Dispose cancels this source, so this throws
                        // and the continuation ends as canceled before Initialize can touch a
                        // disposed view. The source is created before the background task starts.
                        cancellationSource.Token.ThrowIfCancellationRequested();

                        this.Initialize(this.container, this.repositoryInfo, files);
                    }, TaskScheduler.FromCurrentSynchronizationContext());

                getFilesTask.Start();
            }

            /// <summary>
            /// Registered as the repository error handler while the folder is read. Only exceptions
            /// the error report service treats as message exceptions go to the document error list,
            /// and only if an error provider is set. All others go to the thread-safe global
            /// handler. A null exception is ignored.
            /// </summary>
            private void ErrorHandler(object sender, Exception exception)
            {
                if (exception == null)
                {
                    return;
                }

                if (this.ErrorProvider == null || !ServiceManager.GetService<IErrorReportService>().IsMessageException(sender, exception))
                {
                    ServiceManager.HandleExceptionThreadSafe(sender, exception);
                }
                else
                {
                    this.ErrorProvider.AddError(ErrorCategory.Error, exception.Message, null,
                        TextSpan.Empty);
                }
            }

#if SCHEMA_COMPARE // comparing two revisions as schemas needs 020/021's schema compare (MetadataProviderFactory, ISchemaComparison), not in yet
            #region обработчики событий

            private void gvRevisions_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
            {
                // Compare commands are not offered when the IDE runs as a web site.
                bool enableCompareCommands = !(ServiceManager.Shell.IdeType == IdeType.WebSite);

                if (e.Menu == null || !enableCompareCommands)
                {
                    return;
                }

                // The selection is captured once when the menu opens, and the click handlers use
                // this snapshot.
                var revisions = this.GetSelectedRevisions(false).ToList();

                var compareRevisionsItem = new DXMenuItem(SourceControlSR.CompareRevisions, (s, ea) =>
                {
                    // The item is visible only when exactly two revisions are selected. The second
                    // selected revision becomes the comparison source and the first becomes the
                    // target.
                    var newRevision = revisions[1].RevisionId;
                    var oldRevision = revisions[0].RevisionId;

                    var newSourceMetadataProvider = MetadataProviderFactory.CreateSourceControlMetadataProvider(this.container, this.repositoryInfo, newRevision, this.CollationName, this.support.ServerInformation);
                    var oldSourceMetadataProvider = MetadataProviderFactory.CreateSourceControlMetadataProvider(this.container, this.repositoryInfo, oldRevision, this.CollationName, this.support.ServerInformation);
                    this.CreateCompareDocument(newSourceMetadataProvider, oldSourceMetadataProvider, newRevision, oldRevision);
                }, ServiceManager.Images.GetImage(1508));

                var compareRevisionsToDatabaseItem = new DXMenuItem(SourceControlSR.CompareWithDatabase, (s, ea) =>
                {
                    var newRevision = revisions.First().RevisionId;
                    var newSourceMetadataProvider = MetadataProviderFactory.CreateSourceControlMetadataProvider(this.container, this.repositoryInfo, newRevision, this.CollationName, this.support.ServerInformation);
                    var databaseProvider = MetadataProviderFactory.CreateDatabaseMetadataProvider(this.container, this.support, this.CurrentCatalogName);
                    this.CreateCompareDocument(newSourceMetadataProvider, databaseProvider, newRevision, this.CurrentCatalogName);
                }, ServiceManager.Images.GetImage(1508));
                
                // The items are built for every menu and only hidden, so each handler can rely on
                // the revision count shown here.
                compareRevisionsToDatabaseItem.Visible = revisions.Count == 1;
                compareRevisionsItem.Visible = revisions.Count == 2;

                var menu = (DXSubMenuItem)e.Menu;
                menu.Items.Add(compareRevisionsItem);
                menu.Items.Add(compareRevisionsToDatabaseItem);
            }

            #endregion

            #region private methods

            void CreateCompareDocument(IMetadataProvider originalMetadataProvider, IMetadataProvider modifedMetadataProvider, string originalName, string modifedName)
            {
                var compare = container.Resolve<IComparisonService>();
                var comparison = compare.Container.Resolve<ISchemaComparison>();
                comparison.SourceProvider = originalMetadataProvider;
                comparison.TargetProvider = modifedMetadataProvider;

                var mode = "Compare";
                var name = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} vs {1}",
                    originalName, modifedName);

                var factory = compare.Container.Resolve<IDocumentFactory>();
                var document = (IComparisonDocument)factory.CreateDocument(
                    DocumentUtils.GetDefaultFileName(null, name, ".scomp", true),
                    ref mode, true, null, null, null, factory.CreateDocData());

                document.Comparison = comparison;

                ((Shell.Common.Document.Document)document).SetModified(true);

                ServiceManager.Windows.CreateDocumentWindow(document);

                // The window is created before the comparison starts, so the comparison runs in a
                // document that is already shown.
                document.StartComparison(true);
            }

            #endregion private methods
#endif
            #endregion
        }

        /// <summary>
        /// The repository fill receives only cancellation from this object. Progress values and
        /// messages are discarded.
        /// </summary>
        private class RepositoryProgress : IProgress
        {
            #region Implementation of IProgress

            /// <summary>Gets &lt;c&gt;CancellationToken&lt;/c&gt; that can be canceled.</summary>
            public CancellationToken CancellationToken { get; set; }

            /// <summary>Gets or sets the current step value in the progress operation.</summary>
            public int CurrentValue { get; set; }

            /// <summary>Gets or sets the maximum step value in the progress operation.</summary>
            public int MaxValue { get; set; }

            /// <summary>Gets or sets the initial step value in the progress operation.</summary>
            public int StartValue { get; set; }

            public void FinishProgress()
            {

            }

            public void SetMessage(string message)
            {
                // do nothing
            }

            public void SetMessage(Exception ex)
            {
                // do nothing
            }

            public void StartProgress(string message)
            {
                // do nothing
            }
            #endregion Implementation of IProgress
        }

        #region IErrorProvider Members

        public IError AddError(ErrorCategory category, string description, string moniker, object value)
        {
            // The moniker argument is ignored and the error always carries this document's
            // moniker. The value must be a TextSpan, or the cast throws.
            var error = new Error(this, category, description, this.Moniker, (TextSpan)value);
            ServiceManager.ErrorList.Add(error);

            var synchronize = ServiceManager.SyncInvoke;

            Action showErrorList = () => ServiceManager.ErrorList.Window.Activate();

            // Adding an error from a background thread blocks until the UI thread has activated
            // the error list window.
            if (synchronize.InvokeRequired)
            {
                var result = synchronize.BeginInvoke(showErrorList, null);
                synchronize.EndInvoke(result);
            }
            else
            {
                showErrorList.Invoke();
            }

            return error;
        }

        public bool CanNavigate(IError error)
        {
            return false;
        }

        public void NavigateToError(IError error)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IErrorProvider Members

        public void OnRemoveError(IError error)
        {
        }

        #endregion

        #endregion Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HistoryDocument(string moniker)
            : base(null, null, "Design")
        {
            this.moniker = moniker;
            ImageId = 4305;
            // The document is assigned to the control before any Initialize call, because
            // Initialize casts it to IErrorProvider.
            this.control = new HistoryDocumentControl { Padding = new Padding(8), Document = this };
            var doc = new Shell.Common.Document.DocumentView("Design", string.Empty, "SourceControl", "SourceControl", -1);
            doc.Control = this.control;
            this.control.DocumentView = doc;
            this.RegisterView(doc);
        }

        /// <summary>
        /// Initialize <c>HistoryDocument</c>.
        /// </summary>
        /// <param name="link">A <see cref="IDatabaseToVersionControlLink"/> item.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(IDatabaseToVersionControlLink link, IEnumerable<IDbObject> historyObjects)
        {
            this.Link = link;
            // Loading starts here and finishes asynchronously. The revision grid fills after the
            // background scan completes.
            this.control.Initialize(link, historyObjects);
        }
    }
}
