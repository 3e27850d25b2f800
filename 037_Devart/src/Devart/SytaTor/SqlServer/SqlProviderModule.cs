/*
 * Adds SQL Server support to the shell's database provider framework. The overridden properties
 * and factory methods give the base module its identifiers, document factory and monitor, and
 * GetService adds the language service and an object document factory. SetupUI adds the profiler
 * diagram commands and the database commands, some only when a feature is registered in the
 * container. RegisterCommandHandlers binds Invoke and Update handlers to those command names in
 * CommandGroup, so each name must match in both places. Several handlers take their target from
 * the instance argument and otherwise fall back to a current or default connection before opening
 * a wizard or dialog.
 */
namespace Devart.SytaTor.SqlServer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Devart.Data.SqlServer;
    using Devart.SytaTor.SqlServer.Profiler;
    using Devart.Shell;
    using Microsoft.Win32;
    using Devart.SytaTor;
    using Devart.SytaTor.Data;
    using Devart.SytaTor.DbObjects.SqlServer;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.SqlServer.AttachDatabase;
    using Devart.SytaTor.SqlServer.DatabaseEncryption;
    using Devart.SytaTor.SqlServer.DatabaseTransfer;
    using ProviderUI = Devart.SytaTor.DatabaseProviderUI;

    /// <summary>
    /// The attribute fixes the type's Type.GUID, so the value stays the same from build to build.
    /// </summary>
    [Guid("ee080012-cd49-43c9-8c94-a8fafaa1525e")]
    public class SqlProviderModule : DatabaseProviderModule
    {
        /// <summary>
        /// Passes the SQL Server provider id to the base; the ProviderId override returns the same
        /// constant, so the two agree.
        /// </summary>
        public SqlProviderModule()
            : base(Constants.SqlProviderId)
        {
        }

        protected override Guid DbEditorsModuleGuid
        {
            get { return Modules.SqlServerEditorsGuid; }
        }

        protected override Guid LanguageServiceId
        {
            get { return Constants.LanguageServiceIdSql; }
        }

        protected override Guid ModuleId
        {
            get { return Constants.ModuleIdSqlProvider; }
        }

        protected override Guid ProviderId
        {
            get { return Constants.SqlProviderId; }
        }

        protected override Guid EditorFactoryId
        {
            get { return DocumentFactories.SqlServerCommonDocumentIdGuid; }
        }

        protected override IDocumentFactory CreateEditorFactory()
        {
            return new SqlDocumentFactory();
        }

        /// <summary>
        /// A name equal to ContextPrefix plus "Sessions" is refused whatever group is passed; every
        /// other name is decided by the base rule.
        /// </summary>
        protected override bool IsCommandAllowed(string commandName, string commandGroup)
        {
            if (commandName == ContextPrefix + "Sessions")
            {
                return false;
            }

            return base.IsCommandAllowed(commandName, CommandGroup);
        }

        /// <summary>
        /// Returns a new SQL Server monitor on each call.
        /// </summary>
        protected override IDbMonitor CreateSqlMonitor()
        {
            return new SqlMonitor();
        }
        
        /// <summary>
        /// Two ids are answered here before the base sees them: the language service id and the SQL
        /// Server object document factory id. Any other id goes to the base unchanged.
        /// </summary>
        public override object GetService(Guid serviceId)
        {
            // The language is resolved from the SQL provider's own container, not the module's
            // Container, and is handed to Instantiate as a delegate, so resolution happens when
            // Instantiate calls it.
            if (serviceId == LanguageServiceId)
                return Instantiate(() => ServiceManager.GetContainer(Constants.SqlProviderId).ResolveLanguage());
            if (serviceId == DocumentFactories.SqlServerObjectDocumentIdGuid) // the object document factory, once the provider (with its licence check) is made, as for the SQL document's
                return base.GetService(ProviderId) != null ? new SqlObjectDocumentFactory() : null;

            return base.GetService(serviceId);
        }

        /// <summary>
        /// Calls the base setup first, then adds this provider's commands to the shell's command
        /// service. Each AddCommand takes a name, a group, a sub-group string, caption and tooltip
        /// texts, a number and an optional behaviour. Handlers for these names are attached
        /// separately in RegisterCommandHandlers.
        /// </summary>
        public override void SetupUI()
        {
            base.SetupUI();

            var commands = ServiceManager.Commands;
            commands.RegisterCommandGroup("Diagram", ModuleId); // the plan diagram's commands below; no other built module registers the group
            if (!ServiceManager.Modules.IsModuleRegistered(CommonModules.ObjectExplorerGuid)) // ProviderUI is 002's DatabaseProviderUI (the SQL Server one is in no file): base.SetupUI made its commands when the explorer is in
                ProviderUI.SetupUI(CommandGroup);

            // The formatter command is added only when the AdvancedFormatting feature is
            // registered. RegisterCommandHandlers checks the same feature before binding
            // SqlFormatter_Invoke, so the command and its handler appear together.
            if (ServiceManager.Container.IsRegistered<IFeature>("AdvancedFormatting"))
            {
                commands.AddCommand("SQLFormatter", "Language", "Tools", MsSqlSR.SqlFormatterCmdText, MsSqlSR.SqlFormatterCmdToolTip, 3205);
            }

            // Live profile mode goes into the Document group with the Sql sub-group, not into
            // Diagram or CommandGroup.
            commands.AddCommand("LiveProfileMode", "Document", "Sql", MsSqlProfilerSR.SqlLiveProfilingModeCmdText,
                MsSqlProfilerSR.SqlLiveProfilingModeCmdToolTip, 2108, CommandBehaviour.FlatWithCaption);

            // The cost choices (none, CPU, IO and total) share the ProfilerCost sub-group with
            // ProfilerCostByMenu. All of them use -1 as the number and the Menu behaviour, and
            // CostTotal takes its texts from the operator-cost strings.
            commands.AddCommand("ProfilerCostByMenu", "Diagram", "ProfilerCost", MsSqlProfilerSR.ProfilerCostByCmdText,
                MsSqlProfilerSR.ProfilerCostByCmdToolTip, -1, CommandBehaviour.Menu);
            commands.AddCommand("CostNone", "Diagram", "ProfilerCost", MsSqlProfilerSR.ProfilerCostNoneCmdText,
                MsSqlProfilerSR.ProfilerCostNoneCmdToolTip, -1, CommandBehaviour.Menu);
            commands.AddCommand("CostCPU", "Diagram", "ProfilerCost", MsSqlProfilerSR.ProfilerCostCPUCmdText,
                MsSqlProfilerSR.ProfilerCostCPUCmdToolTip, -1, CommandBehaviour.Menu);
            commands.AddCommand("CostIO", "Diagram", "ProfilerCost", MsSqlProfilerSR.ProfilerCostIOCmdText,
                MsSqlProfilerSR.ProfilerCostIOCmdToolTip, -1, CommandBehaviour.Menu);
            commands.AddCommand("CostTotal", "Diagram", "ProfilerCost", MsSqlProfilerSR.ProfilerCostOperatorCmdText,
                MsSqlProfilerSR.ProfilerCostOperatorCmdToolTip, -1, CommandBehaviour.Menu);

            // The line-width choices, rows or data size, share the ProfilerLineWidth sub-group
            // with ProfilerLineWidthesByMenu.
            commands.AddCommand("ProfilerLineWidthesByMenu", "Diagram", "ProfilerLineWidth", MsSqlProfilerSR.ProfilerLineWidthesByCmdText,
                MsSqlProfilerSR.ProfilerLineWidthesByCmdToolTip, -1, CommandBehaviour.Menu);
            commands.AddCommand("ProfilerLineWidthRows", "Diagram", "ProfilerLineWidth", MsSqlProfilerSR.ProfilerLineWidthRowsCmdText,
                MsSqlProfilerSR.ProfilerLineWidthRowsCmdToolTip, -1, CommandBehaviour.Menu);
            commands.AddCommand("ProfilerLineWidthDataSize", "Diagram", "ProfilerLineWidth", MsSqlProfilerSR.ProfilerLineWidthDataSizeCmdText,
                MsSqlProfilerSR.ProfilerLineWidthDataSizeCmdToolTip, -1, CommandBehaviour.Menu);
            // MissingIndexDetails uses its command text for the tooltip too;
            // ProfilerSaveExecutionPlan below does the same.
            commands.AddCommand("MissingIndexDetails", "Diagram", "Profiler", MsSqlProfilerSR.MissingIndexDetailsCmdText,
                MsSqlProfilerSR.MissingIndexDetailsCmdText, -1, CommandBehaviour.Menu);

            // Properties and Print reuse the shell's and the diagramming library's general strings
            // rather than profiler-specific ones.
            commands.AddCommand("PlanNodeProperties", "Diagram", "Profiler", ShellSR.PropertiesCmdText,
                ShellSR.PropertiesCmdTooltip, 19, CommandBehaviour.Flat);
            commands.AddCommand("Print", "Diagram", "Profiler", DiagrammingSR.PrintCmdText,
                DiagrammingSR.PrintCmdToolTip, 4, CommandBehaviour.FlatWithCaption);
            commands.AddCommand("ProfilerSaveExecutionPlan", "Diagram", "Profiler", MsSqlProfilerSR.SaveExecutionPlanCmdText,
                MsSqlProfilerSR.SaveExecutionPlanCmdText, 1, CommandBehaviour.Menu);

            // The new-database and encryption commands are added only with the ObjectEditors
            // feature; NewDatabaseMenu's handler is bound under the same check.
            if (ServiceManager.Container.IsRegistered<IFeature>("ObjectEditors"))
            {
                commands.AddCommand("NewDatabaseMenu", CommandGroup, "Database", MsSqlSR.NewDatabase,
                    MsSqlSR.NewDatabaseToolTip, 1300, CommandBehaviour.FlatWithCaption);
                commands.AddCommand("ShowEncryptDatabaseForm", CommandGroup, "Database", MsSqlSR.ManageDatabaseEncryption,
                    MsSqlSR.ManageDatabaseEncryptionToolTip, -1, CommandBehaviour.FlatWithCaption);
            }
            // Attach, detach and transfer are added whatever features are present.
            // ShowDetachDatabaseForm gets an empty caption and tooltip. TransferDatabase and
            // TransferDatabaseMenu share texts and the number 10002, and only the Menu name gets a
            // handler in this class.
            commands.AddCommand("ShowAttachDatabaseForm", CommandGroup, "Database", MsSqlSR.AttachDatabaseCmdText,
                MsSqlSR.AttachDatabaseCmdToolTip, 10000, CommandBehaviour.FlatWithCaptionAndHandler);
            commands.AddCommand("ShowDetachDatabaseForm", CommandGroup, "Database", string.Empty,
                string.Empty, 10001);
            commands.AddCommand("TransferDatabase", CommandGroup, "Database", ProviderSR.CopyDatabaseCmdText,
                ProviderSR.CopyDatabaseCmdToolTip, 10002);
            commands.AddCommand("TransferDatabaseMenu", CommandGroup, "Database", ProviderSR.CopyDatabaseCmdText,
                ProviderSR.CopyDatabaseCmdToolTip, 10002);

            // Backup, restore and snapshot come as pairs of a plain and a Menu-suffixed name with
            // the same texts and number. Of the backup and restore pairs, only BackupDatabaseMenu
            // and RestoreDatabaseManu are bound in RegisterCommandHandlers, and the names there
            // must match these exactly.
            commands.AddCommand("BackupDatabase", CommandGroup, "Database", MsSqlSR.BackupDatabaseCmdText, MsSqlSR.BackupDatabaseCmdTooltip, 1301);
            commands.AddCommand("BackupDatabaseMenu", CommandGroup, "Database", MsSqlSR.BackupDatabaseCmdText, MsSqlSR.BackupDatabaseCmdTooltip, 1301);
            commands.AddCommand("RestoreDatabase", CommandGroup, "Database", MsSqlSR.RestoreBackupCmdText, MsSqlSR.RestoreBackupCmdToolTip, 1302);
            commands.AddCommand("RestoreDatabaseManu", CommandGroup, "Database", MsSqlSR.RestoreBackupCmdText, MsSqlSR.RestoreBackupCmdToolTip, 1302);
            commands.AddCommand("NewSchemaSnapshot", CommandGroup, "Database", SR.NewSchemaSnapshotCmdText, SR.NewSchemaSnapshotCmdToolTip, 1307);
            commands.AddCommand("NewSchemaSnapshotMenu", CommandGroup, "Database", SR.NewSchemaSnapshotCmdText, SR.NewSchemaSnapshotCmdToolTip, 1307);
            commands.AddCommand("CreateScriptsFolderOrSnapshot", CommandGroup, "Database", SR.CreateScriptsFolderOrSnapshotCmdText, SR.CreateScriptsFolderOrSnapshotCmdToolTip, 1307, CommandBehaviour.FlatWithCaptionAndHandler);
            commands.AddCommand("CreateScriptsFolderOrSnapshotMenu", CommandGroup, "Database", SR.CreateScriptsFolderOrSnapshotCmdText, SR.CreateScriptsFolderOrSnapshotCmdToolTip, 1307, CommandBehaviour.FlatWithCaptionAndHandler);
            // The start-page generate-script entry goes into the Database group. It is added only
            // if a SchemaExport command already exists in the SchemaExport group at this point, so
            // it depends on what was registered earlier.
            if (ServiceManager.Commands.FindCommand("SchemaExport", "SchemaExport") != null)
                commands.AddCommand("SchemaExportStartPage", "Database", "Database", MsSqlSR.GenerateScriptMenuText, 
                    MsSqlSR.GenerateScriptMenuTooltip, 1306);
        }
        
        protected override void RegisterHelpKeywords()
        {
            HelpKeywordRegistrator.Register();
        }

        /// <summary>
        /// The base handlers are registered first. Each call binds a command name in CommandGroup
        /// to an invoke delegate and, optionally, an update delegate that sets Enabled, Visible or
        /// the caption before the command is shown.
        /// </summary>
        protected override void RegisterCommandHandlers()
        {
            base.RegisterCommandHandlers();
            
            if (ServiceManager.Container.IsRegistered<IFeature>("AdvancedFormatting"))
                RegisterCommandHandlers("SQLFormatter", CommandGroup, SqlFormatter_Invoke);

            // Attach is enabled only when IsEnableDatabaseCmd allows it, and its invoke checks
            // Azure again after opening the connection.
            RegisterCommandHandlers("ShowAttachDatabaseForm", CommandGroup, ShowAttachDbForm_Invoke, AttachMenu_Update);
            RegisterCommandHandlers("ShowDetachDatabaseForm", CommandGroup, ShowDetachDbForm_Invoke, DetachMenu_Update);
            RegisterCommandHandlers("ShowEncryptDatabaseForm", CommandGroup, ShowEncryptDatabaseForm_Invoke, ShowEncryptDatabaseForm_Update);
            RegisterCommandHandlers("TransferDatabaseMenu", CommandGroup, TransferDatabase_Invoke, TransferDatabase_Update);

            if (ServiceManager.Container.IsRegistered<IFeature>("ObjectEditors"))
            {
                RegisterCommandHandlers("NewDatabaseMenu", CommandGroup, NewDatabase_Click, NewDatabase_Update);
            }

            // Backup and restore use the base's shared Database_Update to decide enabling.
            RegisterCommandHandlers("BackupDatabaseMenu", CommandGroup, BackupDatabase_Invoke, DatabaseProviderModule.Database_Update);
            RegisterCommandHandlers("RestoreDatabaseManu", CommandGroup, RestoreBackup_Invoke, DatabaseProviderModule.Database_Update);

            // 002's DatabaseProviderUI adds these to the group; no file held their handlers.
            foreach (string name in new[] { "GenerateScriptAsCreate", "GenerateScriptAsAlter", "GenerateScriptAsDropAndCreate", "GenerateScriptAsDrop" })
                RegisterCommandHandlers(name, CommandGroup, GenerateScriptAs_Invoke, GenerateScriptAs_Update);
        }

        /// <summary>
        /// The objects a Generate Script As command runs on: the object or explorer node it is given, or each of a selection.
        /// </summary>
        private static List<IDbObject> GetScriptedObjects(object instance)
        {
            // A single object or node is taken before the enumerable check, so an instance that is
            // both is scripted as one object.
            IDbObject dbObject = instance.GetDbObject();
            if (dbObject != null)
                return new List<IDbObject> { dbObject };
            var items = instance as IEnumerable;
            // Items that yield no object are dropped. A non-enumerable instance with no object
            // gives an empty list, which both callers treat as nothing to script.
            return items == null ? new List<IDbObject>() : items.Cast<object>().Select(item => item.GetDbObject()).Where(item => item != null).ToList();
        }

        /// <summary>
        /// Enabled for a selection of objects; ALTER only where each is a source object (its ALTER is its own text).
        /// </summary>
        private void GenerateScriptAs_Update(ICommand command, ref CommandStatus status, object instance)
        {
            List<IDbObject> objects = GetScriptedObjects(instance);
            // Example: with a selection of two objects, one of them not a SqlSourceObject, ALTER
            // is disabled but CREATE, DROP and DROP-and-CREATE stay enabled. An empty selection
            // disables all four.
            command.Enabled = objects.Count > 0 && (command.Name != "GenerateScriptAsAlter" || objects.All(o => o is SqlSourceObject));
            // Status is SupportedEnabled even when Enabled is false, so the Enabled flag alone
            // carries the decision.
            status = CommandStatus.SupportedEnabled;
        }

        /// <summary>
        /// The objects' scripts from their models (CREATE, ALTER, DROP, or DROP then CREATE), one batch each, in a new
        /// SQL document on the first object's connection.
        /// </summary>
        private void GenerateScriptAs_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            List<IDbObject> objects = GetScriptedObjects(instance);
            if (objects.Count == 0)
                return;
            // Any name other than the three tested falls through to the DDL text, which is how
            // GenerateScriptAsCreate is served. The query is deferred and runs inside string.Join.
            var script = objects.Select(o => command.Name == "GenerateScriptAsAlter" ? o.GetAlterText(null, null)
                : command.Name == "GenerateScriptAsDrop" ? o.GetDropText(null)
                : command.Name == "GenerateScriptAsDropAndCreate" ? o.GetDropText(null) + "\r\nGO\r\n" + o.GetDdlText(null)
                : o.GetDdlText(null));
            // Scripts are joined with GO lines, so objects A and B give A, GO, B. With DROP and
            // CREATE, each object also carries its own GO between its drop and its DDL. The
            // document opens on the first object's ConnectionSupport only.
            DocumentUtils.OpenNewSqlDocument(string.Join("\r\nGO\r\n", script), objects[0].ConnectionSupport);
            status = CommandStatus.SupportedEnabled;
        }

        /// <summary>
        /// Prefers the explorer's current connection, but only when an explorer service is
        /// registered and that connection has this provider's id. Otherwise it asks the connection
        /// service for the provider's default connection, which may still be null. Example: if the
        /// current connection belongs to another provider, the default SQL Server connection is
        /// returned.
        /// </summary>
        private IDataConnection GetDefaultOrCurrentConnection()
        {
            IDataConnection instance = Container.IsRegistered<IExplorerService>() ? Container.Resolve<IExplorerService>().CurrentConnection : null;
            if (instance == null || instance.Provider != ProviderId)
            {
                 instance = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(ProviderId);
            }
            return instance;
        }

        /// <summary>
        /// Runs the base logic, then overrides whatever status the base set with SupportedEnabled.
        /// </summary>
        protected override void NewSnapshotMenu_Update(ICommand command, ref CommandStatus status, object instance)
        {
            base.NewSnapshotMenu_Update(command, ref status, instance);
            status = CommandStatus.SupportedEnabled;
        }

        /// <summary>
        /// Besides forcing the status, it replaces the base's caption with the create-snapshot
        /// text.
        /// </summary>
        protected override void CreateScriptsFolderMenu_Update(ICommand command, ref CommandStatus status, object instance)
        {
            base.CreateScriptsFolderMenu_Update(command, ref status, instance);
            status = CommandStatus.SupportedEnabled;
            command.Text = SR.CreateSnapshotCmdText;
        }

        /// <summary>
        /// The status the base set is kept here; only the caption is replaced with the
        /// create-snapshot text.
        /// </summary>
        protected override void CreateScriptsFolderOrSnapshot_Update(ICommand command, ref CommandStatus status, object instance)
        {
            base.CreateScriptsFolderOrSnapshot_Update(command, ref status, instance);
            command.Text = SR.CreateSnapshotCmdText;
        }

        /// <summary>
        /// A database given as the instance supplies both the connection and the name. Otherwise
        /// the current connection supplies them, and either can end up null. The wizard comes from
        /// the SQL provider container's wizard factory, and each property is set only when known,
        /// so with no connection it opens with neither.
        /// </summary>
        private void BackupDatabase_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDataConnectionSupport dataConnectionSupport = null;
            string database = string.Empty;
            var instanceDB = instance.GetDbObject() as IDatabase;

            if (instanceDB != null)
            {
                dataConnectionSupport = instanceDB.ConnectionSupport;
                database = instanceDB.Name;
            }
            else
            {
                var currentConnection = SytaTorUtils.GetCurrentConnection();
                dataConnectionSupport = currentConnection != null ? currentConnection.ConnectionSupport : null;
                // The name may become null here; the IsNullOrEmpty check below treats null like
                // empty.
                database = dataConnectionSupport != null ? dataConnectionSupport.Database : null;
            }
            
            var wizard = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IWizardFactory>().CreateWizard("BackupWizard");
            if (dataConnectionSupport != null)
                wizard.SetProperty("ConnectionSupport", dataConnectionSupport);
            if (!string.IsNullOrEmpty(database))
                wizard.SetProperty("InitialObject", database);

            wizard.Execute();
        }

        /// <summary>
        /// Uses the same source rule as backup, but the database name goes into the restore
        /// wizard's source-database property instead of InitialObject.
        /// </summary>
        private void RestoreBackup_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDataConnectionSupport dataConnectionSupport = null;
            string database = string.Empty;
            var instanceDB = instance.GetDbObject() as IDatabase;
            
            if (instanceDB != null)
            {
                dataConnectionSupport = instanceDB.ConnectionSupport;
                database = instanceDB.Name;
            }
            else
            {
                var currentConnection = SytaTorUtils.GetCurrentConnection();
                dataConnectionSupport = currentConnection != null ? currentConnection.ConnectionSupport : null;
                database = dataConnectionSupport != null ? dataConnectionSupport.Database : null;
            }

            var wizard = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IWizardFactory>().CreateWizard("RestoreDatabaseWizard");
            if (dataConnectionSupport != null)
                wizard.SetProperty("ConnectionSupport", dataConnectionSupport);
            if (!string.IsNullOrEmpty(database))
                wizard.SetProperty("WizardPropertySourceDatabaseName", database);

            wizard.Execute();
        }

        /// <summary>
        /// The instance is ignored, and the formatting wizard runs with no properties set.
        /// </summary>
        private void SqlFormatter_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            var wizard = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IWizardFactory>().CreateWizard("SqlFormattingWizard");
            wizard.Execute();
        }

        /// <summary>
        /// Uses the connection passed in or GetDefaultOrCurrentConnection's result, and opens it
        /// when closed so that its server information can be read. Azure servers are refused before
        /// any presenter or dialog is built. The dialog is registered with the window service, then
        /// activated and shown.
        /// </summary>
        private void ShowAttachDbForm_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            var dataConnection = instance as IDataConnection;
            if (dataConnection == null)
                dataConnection = this.GetDefaultOrCurrentConnection();

            if (!dataConnection.IsOpen)
            {
                dataConnection.Open();
            }

            // The server information is cast to SqlServerInformation. For Azure, a
            // MessageException with the not-supported text stops the command, so no dialog is
            // created.
            if (((SqlServerInformation) dataConnection.ConnectionSupport.ServerInformation).IsAzure)
            {
                throw new MessageException(MsSqlSR.AttachDatabaseServerVersionNotSupported);
            }

            AttachDatabasePresenter presenter = new AttachDatabasePresenter();
            presenter.ConnectionSupport = dataConnection.ConnectionSupport;
            var dialog = new AttachActionDialog();
            dialog.Presenter = presenter;
            ServiceManager.GetService<IWindowService>().RegisterWindow(dialog);
            dialog.Activate();
            dialog.Show();
            status = CommandStatus.SupportedEnabled;
        }

        /// <summary>
        /// There are three outcomes. No SqlDatabase, or a server version number below 10000000,
        /// hides and disables the command. A system database shows it disabled. Any other database
        /// shows it enabled. Example: a non-system database on a server reporting 9000000 is
        /// hidden, while one reporting 10500000 is enabled.
        /// </summary>
        private void ShowEncryptDatabaseForm_Update(ICommand command, ref CommandStatus status, object instance)
        {
            var database = instance.GetDbObject() as SqlDatabase;
            if (database == null || database.ServerInformation.ServerVersionNumber < 10000000)
            {
                command.Visible = command.Enabled = false;
            }
            else if (database.IsSystem)
            {
                command.Visible = true;
                command.Enabled = false;
            }
            else command.Visible = command.Enabled = true;

            status = CommandStatus.SupportedEnabled;
        }

        private void ShowEncryptDatabaseForm_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // The instance must yield a SqlDatabase for the cast. The instance also goes to the
            // presenter as an INode when it is one, and as null otherwise.
            var encryptionPresenter = new EncryptionPresenter((SqlDatabase) instance.GetDbObject(), instance as INode);
            var dialog = new EncryptionDialog();
            dialog.Presenter = encryptionPresenter;
            ServiceManager.GetService<IWindowService>().RegisterWindow(dialog);
            dialog.Activate();
            dialog.Show();
            status = CommandStatus.SupportedEnabled;
        }

        private void AttachMenu_Update(ICommand command, ref CommandStatus status, object instance)
        {
            // Example: when the instance is not a connection and no current or default SQL Server
            // connection exists, dataConnection is null and the command is disabled.
            var dataConnection = instance as IDataConnection ?? GetDefaultOrCurrentConnection();
            command.Enabled = dataConnection != null && IsEnableDatabaseCmd(dataConnection.ConnectionSupport);
            status = CommandStatus.SupportedEnabled;
        }

        private void DetachMenu_Update(ICommand command, ref CommandStatus status, object instance)
        {
            bool enabled = true;
            // A selection of objects enables detach; any other instance enables it only when it is
            // an IDatabase.
            if (!(instance is IEnumerable<IDbObject>))
                enabled = instance as IDatabase != null;

            command.Enabled = enabled;
            status = CommandStatus.SupportedEnabled;
        }

        private void ShowDetachDbForm_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // A single database is wrapped in a one-item array. A selection is cast item by item
            // to IDatabase, and the first item's connection serves the whole presenter.
            var databases = instance as IEnumerable<IDbObject>;
            Devart.SytaTor.SqlServer.DetachDatabase.DetachDatabasePresenter presenter = null;

            if(databases == null)
            {
                IDatabase database = (IDatabase)instance;
                presenter = new Devart.SytaTor.SqlServer.DetachDatabase.DetachDatabasePresenter(new[] { database });
                presenter.ConnectionSupport = database.ConnectionSupport;
            }
            else
            {
                IDatabase database = (IDatabase)databases.First();
                presenter = new Devart.SytaTor.SqlServer.DetachDatabase.DetachDatabasePresenter(databases.Cast<IDatabase>());
                presenter.ConnectionSupport = database.ConnectionSupport;
            }
            
            var dialog = new Devart.SytaTor.SqlServer.DetachDatabase.DetachActionDialog();
            dialog.Presenter = presenter;
            ServiceManager.GetService<IWindowService>().RegisterWindow(dialog);
            dialog.Activate();
            dialog.Show();
            status = CommandStatus.SupportedEnabled;
        }

        /// <summary>
        /// Gives false only for an open connection whose IsSqlAzure property is true. A null or
        /// closed connection gives true, and because the || stops early, server information is not
        /// read for it.
        /// </summary>
        private bool IsEnableDatabaseCmd(IDataConnectionSupport dataConnectionSupport)
        {
            return dataConnectionSupport == null || (!dataConnectionSupport.IsOpen || !((bool) dataConnectionSupport.ServerInformation.GetProperty("IsSqlAzure")));
        }

        private void TransferDatabase_Update(ICommand command, ref CommandStatus status, object instance)
        {
            var enumerable = instance as IEnumerable<IDbObject>;
            // For a selection, only the first item is examined, and only if it is itself a
            // connection.
            IDataConnection dataConnection = enumerable == null ? instance as IDataConnection : enumerable.FirstOrDefault() as IDataConnection;

            if (dataConnection == null)
            {
                dataConnection = GetDefaultOrCurrentConnection();
            }

            // Enabled changes only when the server information supports IsSqlAzure: Azure disables
            // the command and any other server enables it. Otherwise the earlier Enabled value
            // stays.
            if (dataConnection != null && dataConnection.ConnectionSupport != null && dataConnection.ConnectionSupport.ServerInformation.IsPropertySupported("IsSqlAzure"))
            {
                command.Enabled = !(bool)dataConnection.ConnectionSupport.ServerInformation.GetProperty("IsSqlAzure");
            }

            status = CommandStatus.SupportedEnabled;
        }

        /// <summary>
        /// Fills the transfer wizard from the instance. A connection sets the source. A database
        /// sets the source and a one-name database list. Anything else falls back to the current or
        /// default connection. For a list, if the first item is a database, every item's name
        /// becomes a selected database on the first item's connection; otherwise the first two
        /// items are the source and target connections.
        /// </summary>
        private void TransferDatabase_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            var transferWizard = new TransferWizard();
            var selectedItems = instance as IList;

            if (selectedItems == null)
            {
                var dataConnection = instance as IDataConnection;
                if (dataConnection != null)
                {
                    transferWizard.SourceConnectionSupport = dataConnection.ConnectionSupport;
                }
                else
                {
                    var database = instance as IDatabase;
                    if (database != null)
                    {
                        transferWizard.SelectedDatabases = new List<string>();
                        transferWizard.SourceConnectionSupport = database.ConnectionSupport;
                        transferWizard.SelectedDatabases.Add(database.Name);
                    }
                    else
                    {
                        var defaultConnection = GetDefaultOrCurrentConnection();
                        if (defaultConnection != null)
                        {
                            transferWizard.SourceConnectionSupport = defaultConnection.ConnectionSupport;
                        }
                    }
                }
            }
            else
            {
                var firstDatabase = selectedItems[0] as IDatabase;
                if (firstDatabase != null)
                {
                    transferWizard.SelectedDatabases = new List<string>();
                    transferWizard.SourceConnectionSupport = firstDatabase.ConnectionSupport;
                    foreach (IDbObject database in selectedItems)
                    {
                        transferWizard.SelectedDatabases.Add(database.Name);
                    }
                }
                else
                {
                    transferWizard.SourceConnectionSupport = ((IDataConnection)selectedItems[0]).ConnectionSupport;
                    transferWizard.TargetConnectionSupport = ((IDataConnection)selectedItems[1]).ConnectionSupport;
                }
            }

            transferWizard.Execute();
            status = CommandStatus.SupportedEnabled;
        }

        private void NewDatabase_Click(ICommand command, ref CommandStatus status, object instance)
        {
            // Passing true asks GetCurrentConnection for a connection. A new database model is
            // built on that connection's support and opened for editing.
            var connectionSupport = SytaTorUtils.GetCurrentConnection(true).ConnectionSupport;
            DocumentUtils.EditObject(null, DbObjectFactory.CreateDatabase(connectionSupport), false);
        }

        private void NewDatabase_Update(ICommand command, ref CommandStatus status, object instance)
        {
            var dataConnection = SytaTorUtils.GetCurrentConnection();
            // Enabled only for an open, valid, native-schema connection whose server version
            // number is at least 9000000 and whose IsSqlAzure property is false. The && chain
            // stops at the first failing test, so the later reads run only on an existing, open
            // connection. Example: an open connection reporting 8000000 disables the command.
            command.Enabled = dataConnection != null && dataConnection.IsOpen && dataConnection.IsValid &&
                              dataConnection.ConnectionSupport.SchemaType == SchemaType.Native &&
                              dataConnection.ConnectionSupport.ServerInformation.ServerVersionNumber >= 9000000 &&
                              !(bool)(dataConnection.ConnectionSupport.ServerInformation.GetProperty("IsSqlAzure"));
        }

        /// <summary>
        /// Each id gets a new group object; ProfilerPageSettings yields the diagramming options
        /// group. Unknown ids go to the base.
        /// </summary>
        public override IOptionGroup CreateOptionGroup(string id)
        {
            switch (id)
            {
                case "SqlProfiler":
                    return new SqlProfilerOptionGroup();
                case "ProfilerPageSettings":
                    return new global::Devart.SytaTor.Diagramming.DiagrammingOptionsGroup();
                case "SqlServerQueryExecution":
                    return new SqlServerQueryExecOptionGroup();
                default:
                    return base.CreateOptionGroup(id);
            }
        }

        /// <summary>
        /// Each page is built with the id of its group, and those ids match the ones
        /// CreateOptionGroup handles. Page and Print both use ProfilerPageSettings, ProfilerGeneral
        /// uses SqlProfiler, and QueryExecutionGeneral uses SqlServerQueryExecution.
        /// </summary>
        public override IOptionPage CreateOptionPage(string id)
        {
            switch (id)
            {
                case "ProfilerGeneral":
                    return new SqlProfilerOptionsControl("SqlProfiler");
                case "Page":
                    return new global::Devart.SytaTor.Diagramming.OptionsPagePage("ProfilerPageSettings");
                case "Print":
                    return new global::Devart.SytaTor.Diagramming.OptionsPagePrint("ProfilerPageSettings");
                case "QueryExecutionGeneral":
                    return new QueryExecutionOptionsControl("SqlServerQueryExecution");
                default:
                    return base.CreateOptionPage(id);
            }
        }
    }
}
