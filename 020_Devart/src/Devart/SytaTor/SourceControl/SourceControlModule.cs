#define SOURCE_CONTROL_DOCUMENT // 020 builds whole: the source control document is in
namespace Devart.SytaTor.SourceControl
{
    using Devart.SytaTor;
    using Devart.SytaTor.VersionControl;
    using Devart.Shell;
    using Devart.Shell.Common;
    using IocContainerExtentions = Devart.Shell.IocContainerExtentions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
#if BACKGROUND_TASKS
    using BackgroundTasks;
#endif

    /// <summary>
    /// Module that registers the source-control commands, document factory, error handler and
    /// option providers, and reuses documents looked up by moniker.
    /// </summary>
    [System.Runtime.InteropServices.Guid("34BD8EB2-686C-481D-8573-1B6BCCF7CD74")]
    public class SourceControlModule : CommandTargetHelper, IModule, IOptionProvider
    {
        private SourceControlShellExceptionHandler errorHandler;

        public SourceControlModule()
        {
            this.errorHandler = new SourceControlShellExceptionHandler();
        }

        /// <summary>
        /// Steps run in order: background worker, dependent module, command handlers, error
        /// handler, then the document factory under two GUIDs so documents created by either id
        /// resolve to the same factory.
        /// </summary>
        public void Attach()
        {
#if BACKGROUND_TASKS
            ServiceBootstrapper.StartWorkerThread();
#endif
            ServiceManager.Modules.LoadModule(new Guid("C6FF565A-796B-4463-B8C5-266769FED4B0"));
            this.RegisterCommandHandlers();
            ServiceManager.GetService<IErrorReportService>().AddErrorHandler(this.errorHandler);
            IDocumentFactory factory = new SourceControlDocumentFactory();
            ServiceManager.Documents.RegisterDocumentFactory(typeof(SourceControlDocumentFactory).GUID, factory);
            ServiceManager.Documents.RegisterDocumentFactory(base.GetType().GUID, factory);
        }

        public IToolWindowControl CreateToolWindowControl(Guid windowId)
        {
            return null;
        }

        /// <summary>
        /// Throws when link is null; the moniker builders below rely on this check before reading
        /// ConnectionName.
        /// </summary>
        static string GenerateSourceControlDocumentName(IDatabaseToVersionControlLink link)
        {
            Guard.ArgumentNotNull(link, "link");
            return "Source Control" + ": " + link.Database;
        }

        /// <summary>
        /// The moniker adds the connection name, so the same database name on two connections gives
        /// two separate documents, e.g. "Source Control: Sales(Server1)".
        /// </summary>
        internal static string GenerateSourceControlDocumentMoniker(IDatabaseToVersionControlLink link)
        {
            return GenerateSourceControlDocumentName(link) + "(" + link.ConnectionName + ")";
        }

        string GenerateHistoryDocumentMoniker(IDatabaseToVersionControlLink link, List<IDbObject> dbObjects)
        {
            return GenerateHistoryDocumentName(link, dbObjects) + "(" + link.ConnectionName + ")";
        }

        string GenerateHistoryDocumentName(IDatabaseToVersionControlLink link, List<IDbObject> dbObjects)
        {
            Guard.ArgumentNotNull(link, "link");
            List<string> names = new List<string>();
            // A null or empty object list means history for the whole database.
            if (dbObjects == null || dbObjects.Count == 0)
            {
                names.Add(link.Database);
            }
            else
            {
                names.AddRange(dbObjects.Select(dbObject => dbObject.FullName));
            }
            // Sorting makes the name independent of selection order, so selecting A,B or B,A
            // reopens the same history document.
            names.Sort();
            return "History" + ": " + string.Join(";", names);
        }

        /// <summary>
        /// Throws ArgumentException on null or empty input; the cast throws if instance is another
        /// type.
        /// </summary>
        List<IDbObject> GetDbObjects(object instance)
        {
            List<IDbObject> dbObjects = (List<IDbObject>)instance;
            if (dbObjects == null || dbObjects.Count == 0)
                throw new ArgumentException("DbObjects does not specified");
            return dbObjects;
        }

        /// <summary>
        /// Accepts a link, a link/objects pair, a single object or an object list; any other input
        /// yields null, which callers treat as no link.
        /// </summary>
        static IDatabaseToVersionControlLink GetLinkToVersionControl(object instance)
        {
            IDatabaseToVersionControlLink link = instance as IDatabaseToVersionControlLink;
            if (link != null)
                return link;
            KeyValuePair<IDatabaseToVersionControlLink, List<IDbObject>>? pair = instance as KeyValuePair<IDatabaseToVersionControlLink, List<IDbObject>>?;
            if (pair != null)
            {
                link = pair.Value.Key;
                return link;
            }
            IDbObject dbObject = instance as IDbObject;
            if (dbObject != null)
                return PopupProviderUtils.GetLinkToVersionControl(dbObject);
            List<IDbObject> dbObjects = instance as List<IDbObject>;
            if (dbObjects != null)
                return PopupProviderUtils.GetLinkToVersionControl(dbObjects);
            return null;
        }

        private void LinkDatabase_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDatabase database = instance as IDatabase;
            IDataConnectionSupport connectionSupport = null;
            if (database != null)
                connectionSupport = database.ConnectionSupport;
            else
            {
                IDataConnection currentConnection = SytaTorUtils.GetCurrentConnection(true);
                if (currentConnection != null)
                    connectionSupport = currentConnection.ConnectionSupport;                
            }

            LinkWizard wizard = new LinkWizard(connectionSupport);
            if (database != null)
                wizard.ViewModel.Database = database.Name;
            wizard.SetProperty("InitialObject", database);
            wizard.Execute();
        }

#if UNLINK_DIALOG
        private void UnlinkDatabase_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // The cast throws if instance is not an IDatabase, and Guard throws if the database
            // has no link.
            IDatabaseToVersionControlLink link = PopupProviderUtils.GetLinkToVersionControl((IDatabase)instance);
            Guard.ArgumentNotNull(link, "link");
            using (UnlinkDialogForm form = new UnlinkDialogForm(link))
            {
                // The link is removed only on an explicit Yes from the dialog.
                if (form.ShowDialog() == DialogResult.Yes)
                {
                    ISourceControlService service = IocContainerExtentions.Resolve<ISourceControlService>(ServiceManager.Container);
                    service.RemoveLink(link);
                }
            }
        }

#endif

        private void ChangesHistory_Update(ICommand command, ref CommandStatus status, object instance)
        {
            IDatabaseToVersionControlLink link = GetLinkToVersionControl(instance);
            // Hidden and disabled for Conversation and ScriptsArchive repositories.
            command.Visible = command.Enabled = link != null &&
                link.RepositoryInfo.VersionControl != VersionControlType.Conversation &&
                link.RepositoryInfo.VersionControl != VersionControlType.ScriptsArchive;
            // Enabled is then reset using IsHistorySupported, so a visible command can still be
            // disabled.
            command.Enabled = link != null && VersionControlUtils.IsHistorySupported(link.RepositoryInfo.VersionControl);
        }

        private void ChangesHistory_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            ILaysenseInfo info = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
            if (info != null)
                info.ValidateLaysense(10);

            List<IDbObject> dbObjects = null;
            IDatabaseToVersionControlLink link = null;
            // A pair supplies both link and objects; a bare link leaves dbObjects null, which
            // opens history for the whole database.
            KeyValuePair<IDatabaseToVersionControlLink, List<IDbObject>>? pair = instance as KeyValuePair<IDatabaseToVersionControlLink, List<IDbObject>>?;
            if (pair != null)
            {
                link = pair.Value.Key;
                dbObjects = pair.Value.Value;
            }
            if (link == null)
                link = instance as IDatabaseToVersionControlLink;
            // Otherwise instance must be a non-empty object list, or GetDbObjects throws.
            if (link == null)
            {
                dbObjects = GetDbObjects(instance);
                link = PopupProviderUtils.GetLinkToVersionControl(dbObjects);
            }
            this.OpenOrCreateHistoryDocument(link, dbObjects);
        }

#if SOURCE_CONTROL_DOCUMENT
        internal void CommitChanges_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            ILaysenseInfo info = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
            if (info != null)
                info.ValidateLaysense(10);

            List<IDbObject> dbObjects = GetDbObjects(instance);
            IDatabaseToVersionControlLink link = PopupProviderUtils.GetLinkToVersionControl(dbObjects);
            // Commit and get-latest are forwarded to the database's shared source-control
            // document, creating it first if needed.
            SourceControlDocument document = OpenOrCreateSourceControlDocument(link);
            document.InvokeCommand(command, dbObjects);
        }

        /// <summary>
        /// Status is only updated while that document is open; otherwise the command keeps its
        /// current state.
        /// </summary>
        internal void CommitChanges_Update(ICommand command, ref CommandStatus status, object instance)
        {
            SourceControlDocument document = TryFindSourceControlDocument(instance);
            if (document != null)
            {
                document.UpdateCommand(command, instance);
            }
        }

        internal void GetLatestChanges_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            ILaysenseInfo info = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
            if (info != null)
                info.ValidateLaysense(10);

            List<IDbObject> dbObjects = GetDbObjects(instance);
            IDatabaseToVersionControlLink link = PopupProviderUtils.GetLinkToVersionControl(dbObjects);
            SourceControlDocument document = OpenOrCreateSourceControlDocument(link);
            document.InvokeCommand(command, dbObjects);
        }

        internal void GetLatestChanges_Update(ICommand command, ref CommandStatus status, object instance)
        {
            SourceControlDocument document = TryFindSourceControlDocument(instance);
            if (document != null)
            {
                document.UpdateCommand(command, instance);
            }
        }

        private void NewSourceControlDocument_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDatabaseToVersionControlLink link = GetLinkToVersionControl(instance);
            OpenOrCreateSourceControlDocument(link);
        }

        SourceControlDocument TryFindSourceControlDocument(object instance)
        {
            IDatabaseToVersionControlLink link = GetLinkToVersionControl(instance);
            if (link == null)
            {
                return null;
            }
            string moniker = GenerateSourceControlDocumentMoniker(link);
            return (SourceControlDocument)ServiceManager.Documents.FindDocument(moniker);

        }

        SourceControlDocument OpenOrCreateSourceControlDocument(IDatabaseToVersionControlLink link)
        {
            bool isNewDocument = false;
            SourceControlDocument d = (SourceControlDocument)OpenOrCreateDocument(
                GenerateSourceControlDocumentMoniker(link), GenerateSourceControlDocumentName(link), out isNewDocument);
            // Initialize runs only on creation, so reopening keeps the document's existing state.
            if (isNewDocument)
                d.SetLink(link); // the document's Initialize is its SetLink
            return d;
        }

#endif

        HistoryDocument OpenOrCreateHistoryDocument(IDatabaseToVersionControlLink link, List<IDbObject> dbObjects)
        {
            bool isNewDocument = false;
            HistoryDocument historyDocument = (HistoryDocument)OpenOrCreateDocument(
                GenerateHistoryDocumentMoniker(link, dbObjects), GenerateHistoryDocumentName(link, dbObjects), out isNewDocument);
            if (isNewDocument)
                historyDocument.Initialize(link, dbObjects);
            return historyDocument;
        }

        IDocument OpenOrCreateDocument(string moniker, string name, out bool isNewDocument)
        {
            IDocument document = ServiceManager.Documents.FindDocument(moniker);
            isNewDocument = document == null;
            if (isNewDocument)
            {
                // Every document, history included, is created through
                // SourceControlDocumentFactory.
                document = ServiceManager.Documents.CreateDocument(moniker, "Design", typeof(SourceControlDocumentFactory).GUID, true, System.Text.Encoding.Default, null, null);
                // The name is the visible title; the moniker stays the lookup key.
                document.Name = name;
                try
                {                    
                    var window = (IWindow)ServiceManager.Windows.CreateDocumentWindow(document); 
                    window.Activate();
                }
                catch
                {
                    ServiceManager.Documents.CloseDocument(document, SaveOptions.None);
                    document.TryDispose();
                    throw;
                }
            }                       
            else
            {
                ((IWindow)document.Window).Activate();
            }
            return document;
        }

        public object GetService(Guid serviceId)
        {
            return null;
        }

        public void SetupUI()
        {
            SourceControlUI.SetupUI(base.GetType().GUID);
        }

        private void RegisterCommandHandlers()
        {
            base.RegisterCommandHandlers("LinkDatabase", "SourceControl", new CommandHandler(this.LinkDatabase_Invoke), null);
            base.RegisterCommandHandlers("LinkDatabaseMenu", "SourceControl", new CommandHandler(this.LinkDatabase_Invoke), null);
#if UNLINK_DIALOG
            base.RegisterCommandHandlers("UnlinkDatabase", "SourceControl", new CommandHandler(this.UnlinkDatabase_Invoke), null);
#endif
            base.RegisterCommandHandlers("ChangesHistory", "SourceControl", new CommandHandler(this.ChangesHistory_Invoke), new CommandHandler(this.ChangesHistory_Update));
#if SOURCE_CONTROL_DOCUMENT
            base.RegisterCommandHandlers("NewSourceControlDocument", "SourceControl", new CommandHandler(this.NewSourceControlDocument_Invoke), null);
            base.RegisterCommandHandlers("CommitChanges", "SourceControl", new CommandHandler(this.CommitChanges_Invoke), new CommandHandler(this.CommitChanges_Update));
            base.RegisterCommandHandlers("GetLatestChanges", "SourceControl", new CommandHandler(this.GetLatestChanges_Invoke), new CommandHandler(this.GetLatestChanges_Update));
#endif
        }

        public void Detach()
        {
            IErrorReportService service = ServiceManager.TryGetService<IErrorReportService>();
            if (service != null)
                service.RemoveErrorHandler(this.errorHandler);
        }

        public IOptionGroup CreateOptionGroup(string id)
        {
            // Only the "SourceControl" id is known; any other throws ArgumentException.
            if (id == "SourceControl")
                return new GlobalSourceControlOptions();
            else
                throw new ArgumentException(id);
        }

        public IOptionPage CreateOptionPage(string id)
        {
            // Only "SourceControlGeneralPage" is supported; other ids throw.
#if SOURCE_CONTROL_OPTIONS_PAGE // SourceControlOptionsPage is in no file
            if (id == "SourceControlGeneralPage")
                return new SourceControlOptionsPage();
#endif
            throw new ArgumentException(id);
        }
    } 
    
}
