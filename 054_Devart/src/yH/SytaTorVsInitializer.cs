/*
 * Registers the add-in's shell commands and binds them to execute and status callbacks.
 * RegisterCommands creates each command by name and category. RegisterHandlers attaches callbacks
 * by the same name and category pair, so the two lists must stay in step. Commands that open new
 * documents build a moniker and go through CreateDocument, which shows a message and stops when no
 * database provider is registered. The comparison commands take the first registered provider.
 * They resolve a wizard and a comparison object from that provider's container, then prefill the
 * wizard from the current connection when it uses the same provider.
 */
namespace yH {
    using Devart.SytaTor;
    using Devart.SytaTor.Compare;
    using Devart.Shell;
    using System;
    using System.Collections;
    using System.Windows.Forms;
    
    /// <summary>
    /// Holds only static members apart from the empty public constructor.
    /// </summary>
    internal sealed class SytaTorVsInitializer {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RegisterCommands() {
            // All registrations below go through this single command service instance.
            ICommandService commands = ServiceManager.Commands;
            commands.AddCommand("NewSql", "SytaTorVs", "File", global::Devart.SytaTor.SR.NewSqlEditorCmdText, global::Devart.SytaTor.SR.NewSqlEditorCmdToolTip, 1000);
            commands.AddCommand("NewQuery", "SytaTorVs", "File", global::Devart.SytaTor.SR.NewQueryBuilderCmdText, global::Devart.SytaTor.SR.NewQueryBuilderCmdToolTip, 1002);
            commands.AddCommand("NewDatabaseDiagram", "SytaTorVs", "File", global::Devart.SytaTor.DatabaseDiagramSR.NewDatabaseDiagramCmdText, global::Devart.SytaTor.DatabaseDiagramSR.NewDatabaseDiagramCmdToolTip, 1019);
            // NewObject and NewObjectNew share the text, the tooltip and the value 1004. They
            // differ only in category ("SytaTorVs" vs "Standard"), and both run OnNewObject.
            commands.AddCommand("NewObject", "SytaTorVs", "File", global::Devart.SytaTor.SR.NewObjectNewCmdText, global::Devart.SytaTor.SR.NewObjectNewCmdToolTip, 1004, CommandBehaviour.AlwaysAvailable);
            commands.AddCommand("NewObjectNew", "Standard", "File", global::Devart.SytaTor.SR.NewObjectNewCmdText, global::Devart.SytaTor.SR.NewObjectNewCmdToolTip, 1004, CommandBehaviour.AlwaysAvailable);
            // These three get empty text and tooltip and no extra arguments, unlike the File
            // commands above.
            commands.AddCommand("NewReport", "SytaTorVs", "File", string.Empty, string.Empty);
            commands.AddCommand("FindObject", "SytaTorVs", "File", string.Empty, string.Empty);
            commands.AddCommand("SnippetManager", "SytaTorVs", "File", string.Empty, string.Empty);
            // Of the View commands, only General, Code, Design and PageOptions add the Selectable
            // flag.
            commands.AddCommand("General", "SytaTorVs", "View", GlossaryRes.General, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible | CommandBehaviour.Selectable);
            commands.AddCommand("PageTriggerOptions", "SytaTorVs", "View", GlossaryRes.Event, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible);
            commands.AddCommand("Merge", "SytaTorVs", "View", GlossaryRes.Data, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible);
            commands.AddCommand("Constraints", "SytaTorVs", "View", GlossaryRes.Data, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible);
            commands.AddCommand("Indexes", "SytaTorVs", "View", GlossaryRes.Data, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible);
            commands.AddCommand("Code", "SytaTorVs", "View", GlossaryRes.Code, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible | CommandBehaviour.Selectable);
            commands.AddCommand("Design", "SytaTorVs", "View", GlossaryRes.Design, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible | CommandBehaviour.Selectable);
            commands.AddCommand("Data", "SytaTorVs", "View", GlossaryRes.Data, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible);
            commands.AddCommand("Profiler", "SytaTorVs", "View", string.Empty, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible);
            commands.AddCommand("PageOptions", "SytaTorVs", "View", string.Empty, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible | CommandBehaviour.Selectable);
            commands.AddCommand("PartitionClause", "SytaTorVs", "View", string.Empty, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible);
            commands.AddCommand("Columns", "SytaTorVs", "View", string.Empty, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible);
            commands.AddCommand("PivotGrid", "SytaTorVs", "View", Devart.SytaTor.PivotGridSR.PivotGridCaption, string.Empty, -1, CommandBehaviour.AlwaysAvailable | CommandBehaviour.Visible);
            // The comparison commands get Visible without AlwaysAvailable; their visible and
            // enabled state is set by OnComparisonStatus.
            commands.AddCommand("DataComparison", "SytaTorVs", "Compare", string.Empty, string.Empty, -1, CommandBehaviour.Visible);
            commands.AddCommand("SchemaComparison", "SytaTorVs", "Compare", string.Empty, string.Empty, -1, CommandBehaviour.Visible);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RegisterHandlers(ICommandTarget target) {
            // Every name and category pair here must match one used in RegisterCommands, including
            // "Standard" for NewObjectNew.
            target.RegisterCommandHandlers("NewSql", "SytaTorVs", OnNewSql, OnNewSqlStatus);
            target.RegisterCommandHandlers("NewQuery", "SytaTorVs", OnNewQuery, OnNewDocumentStatus);
            target.RegisterCommandHandlers("NewDatabaseDiagram", "SytaTorVs", OnNewDatabaseDiagram, OnNewDocumentStatus);
            // FindObject, SnippetManager and NewReport are registered without a status callback.
            target.RegisterCommandHandlers("FindObject", "SytaTorVs", OnFindObject);
            target.RegisterCommandHandlers("SnippetManager", "SytaTorVs", OnSnippetManager);
            // All view commands share one execute and one status callback, which pass the command
            // and status to vHa.
            target.RegisterCommandHandlers("General", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("PageTriggerOptions", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("Merge", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("Constraints", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("Indexes", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("PageOptions", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("Code", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("Design", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("Data", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("Profiler", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("PartitionClause", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("Columns", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("PivotGrid", "SytaTorVs", OnViewCommand, OnViewCommandStatus);
            target.RegisterCommandHandlers("NewReport", "SytaTorVs", OnNewReport);
            target.RegisterCommandHandlers("NewObject", "SytaTorVs", OnNewObject, OnNewObjectStatus);
            target.RegisterCommandHandlers("NewObjectNew", "Standard", OnNewObject, OnNewObjectStatus);
            target.RegisterCommandHandlers("DataComparison", "SytaTorVs", OnDataComparison, OnComparisonStatus);
            target.RegisterCommandHandlers("SchemaComparison", "SytaTorVs", OnSchemaComparison, OnComparisonStatus);
            // Called last, after all the callbacks above are bound on the same target.
            NL.xsb(target);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnNewReport(ICommand command, ref CommandStatus status, object parameter) {
            // A report document is created from an empty base name with the ".rdb" extension and
            // opened in the "Code" view.
            CreateDocument(DocumentUtils.GenerateMoniker(string.Empty, ".rdb"), "Code");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnFindObject(ICommand command, ref CommandStatus status, object parameter) {
            // Forwards to the command of the same name in the "SytaTor" category, so renaming this
            // command breaks the forward.
            ServiceManager.Commands.InvokeCommand(command.Name, "SytaTor", Guid.Empty);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnSnippetManager(ICommand command, ref CommandStatus status, object parameter) {
            // Forwards in the same way as OnFindObject, but to the "CodeSnippets" category.
            ServiceManager.Commands.InvokeCommand(command.Name, "CodeSnippets", Guid.Empty);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnViewCommand(ICommand command, ref CommandStatus status, object parameter) {
            vHa.v0A(command, ref status);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnViewCommandStatus(ICommand command, ref CommandStatus status, object parameter) {
            vHa.v07(command, ref status);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnNewSql(ICommand command, ref CommandStatus status, object parameter) {
            // Status is set to Supported even when CreateDocument returns early with its
            // no-provider message.
            CreateDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Code"), "Code");
            status = CommandStatus.Supported;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnNewSqlStatus(ICommand command, ref CommandStatus status, object parameter) {
            command.Visible = true;
            // Enabled only while at least one database provider is registered. The service is read
            // through its ICollection count.
            command.Enabled = ((ICollection)ServiceManager.GetService<IDatabaseProviderService>()).Count != 0;
            status = CommandStatus.Supported;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnNewQuery(ICommand command, ref CommandStatus status, object parameter) {
            // Same SQL moniker as OnNewSql, but built and opened with the "Design" view instead of
            // "Code".
            CreateDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Design"), "Design");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnNewDocumentStatus(ICommand command, ref CommandStatus status, object parameter) {
            command.Visible = true;
            // Same rule as OnNewSqlStatus; it is shared by NewQuery and NewDatabaseDiagram.
            command.Enabled = ((ICollection)ServiceManager.GetService<IDatabaseProviderService>()).Count != 0;
            status = CommandStatus.Supported;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnNewDatabaseDiagram(ICommand command, ref CommandStatus status, object parameter) {
            // A diagram document gets the ".dbd" extension and opens in the "Design" view.
            CreateDocument(DocumentUtils.GenerateMoniker(string.Empty, ".dbd"), "Design");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void CreateDocument(string moniker, string view) {
            try {
                IDocument document = null;
                // Checked again at execution time: with zero providers the user gets an
                // information box with one OK button, and nothing is created.
                if
                (((ICollection)ServiceManager.GetService<IDatabaseProviderService>()).Count == 0) {
                    ServiceManager.Messages.ShowCustomMessage(null, CommonServicesSR.
                    IdeDataConnectionService_NoProviders, null, new[] { GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Information);
                    return;
                }
                // Creation can return null; a window is opened only for a non-null document.
                document = ServiceManager.Documents.CreateDocument(moniker, view);
                if (document != null) {
                    ServiceManager.Windows.CreateDocumentWindow(document);
                }
            } catch (Exception y) {
                // Any failure is passed to the shell's exception handler and does not propagate
                // out of the command callback.
                ServiceManager.HandleException(ServiceManager.Shell, y);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnNewObject(ICommand command, ref CommandStatus status, object parameter) {
            // A Guid parameter selects a provider. Any other parameter leaves Guid.Empty, which
            // accepts any provider.
            Guid providerGuid = Guid.Empty;
            if (parameter is Guid) {
                providerGuid = (Guid)parameter;
            }
            IDataConnectionService connectionService = ServiceManager.GetService<IDataConnectionService>();
            IDataConnection currentConnection = SytaTorUtils.GetCurrentConnection(true);
            // Example: the current connection uses provider A and the parameter is provider B, so
            // the default connection for B is used. With Guid.Empty, any current connection is
            // kept.
            if (currentConnection == null || providerGuid != Guid.Empty && currentConnection.Provider != providerGuid) {
                currentConnection = connectionService.GetDefaultConnection(providerGuid);
            }
            if (currentConnection == null) {
                // If the user declines, or the prompt returns no connection, the method returns
                // without setting status.
                if (ServiceManager.Messages.AskQuestion(null, StudioSR.ConnectionRequired)) {
                    currentConnection = connectionService.PromptAndAddConnection(providerGuid, true);
                }
                if (currentConnection == null) {
                    return;
                }
            }
            currentConnection.ConnectionSupport.CreateDatabaseObject();
            status = CommandStatus.Supported;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnNewObjectStatus(ICommand command, ref CommandStatus status, object parameter) {
            command.Visible = true;
            // Always enabled, unlike the new-document commands, because OnNewObject handles a
            // missing connection by prompting.
            command.Enabled = true;
            status = CommandStatus.Supported;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnSchemaComparison(ICommand command, ref CommandStatus status, object parameter) {
            // Takes the provider at index 0; OnComparisonStatus only enables the command when
            // exactly one provider exists.
            Guid provider = ServiceManager.GetService<IDatabaseProviderService>()[0].Guid;
            // Uses the CompareNew schema comparison when the provider's container has it
            // registered, and otherwise the ISchemaComparison from Devart.SytaTor.Compare.
            if (((IIocContainerBuilder)ServiceManager.GetContainer(provider).Resolve<IComparisonService>().Container).IsRegistered<Devart.SytaTor.CompareNew.ISchemaComparison>()) {
                CompareWizard<ISchemaComparisonWizard, Devart.SytaTor.CompareNew.ISchemaComparison>(provider);
            } else CompareWizard<ISchemaComparisonWizard, ISchemaComparison>(provider);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnDataComparison(ICommand command, ref CommandStatus status, object parameter) {
            CompareWizard<IDataComparisonWizard, IDataComparison>(ServiceManager.GetService<IDatabaseProviderService>()[0].Guid);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnComparisonStatus(ICommand command, ref CommandStatus status, object parameter) {
            IDatabaseProviderService providers = ServiceManager.GetService<IDatabaseProviderService>();
            // Visible and enabled only with exactly one provider; with zero or two or more
            // providers the command is hidden.
            command.Enabled = command.Visible = ((ICollection)providers).Count == 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void CompareWizard<TW, TC>(Guid providerGuid) {
            IWizard wizard = null;
            // The wizard and the comparison object both come from this one provider-specific
            // container.
            IIocContainer container = ServiceManager.GetContainer(providerGuid).Resolve<IComparisonService>().Container;
            try {
                // The cast goes through object because TW has no constraint.
                wizard = (IWizard)(object)container.Resolve<TW>();
            } catch (Exception exception) {
                // An OperationAbortedException wrapped as the inner exception ends the command
                // quietly. Anything else is rethrown with its original stack.
                if ((exception.InnerException is OperationAbortedException)) {
                    return;
                }
                throw;
            }
            ((IPropertyProvider)wizard).SetProperty("Comparison", container.Resolve<TC>());
            IDataConnection currentConnection = SytaTorUtils.GetCurrentConnection(false);
            // The source side is prefilled only when the current connection uses the same provider
            // as the wizard.
            if ((currentConnection != null && currentConnection.Provider == providerGuid)) {
                ((IPropertyProvider)wizard).SetProperty("SourceDataConnectionSupport", currentConnection.ConnectionSupport);
                // SourceSchema is set only for a non-empty database name; otherwise the wizard
                // gets only the connection support.
                if (!string.IsNullOrEmpty(currentConnection.ConnectionSupport.Database)) {
                    ((IPropertyProvider)wizard).SetProperty("SourceSchema", currentConnection.ConnectionSupport.Database);
                }
            }
            // Execute runs only after all properties are set.
            wizard.Execute();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SytaTorVsInitializer() {
        }
    }
}
