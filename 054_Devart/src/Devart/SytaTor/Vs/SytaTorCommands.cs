/*
 * Declares the package's commands and binds them to handlers. AddCommands registers each name with
 * its group, menu category, text and behaviour flags, and RegisterHandlers attaches execute and
 * query-status delegates under the same name and group, so the two lists have to agree. The
 * execute handlers open new documents, forward to commands in other groups, switch document views,
 * create database objects through a connection, or start schema and data comparison wizards. Most
 * query-status handlers enable commands according to how many database providers are installed.
 */
using System;
using Microsoft.VisualStudio;

using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.SytaTor.CompareNew;
using Devart.Shell;

namespace Devart.SytaTor.Vs {
	internal sealed class SytaTorCommands {

		public static void AddCommands() {
			ICommandService commandService = ServiceManager.Commands;
      
			// The new-document commands carry display text, a tooltip and a numeric argument.
			commandService.AddCommand("NewSql", "SytaTorVs", "File", SR.NewSqlEditorCmdText, SR.NewSqlEditorCmdToolTip, 1000);
			commandService.AddCommand("NewQuery", "SytaTorVs", "File", SR.NewQueryBuilderCmdText, SR.NewQueryBuilderCmdToolTip, 1002);
			commandService.AddCommand("NewDatabaseDiagram", "SytaTorVs", "File", DatabaseDiagramSR.NewDatabaseDiagramCmdText, DatabaseDiagramSR.NewDatabaseDiagramCmdToolTip, 1019);
			commandService.AddCommand("NewObject", "SytaTorVs", "File", SR.NewObjectNewCmdText, SR.NewObjectNewCmdToolTip, 1004, CommandBehaviour.Dynamic);
			// NewObjectNew repeats NewObject's text in the Standard group; both are Dynamic and
			// share handlers in RegisterHandlers.
			commandService.AddCommand("NewObjectNew", "Standard", "File", SR.NewObjectNewCmdText, SR.NewObjectNewCmdToolTip, 1004, CommandBehaviour.Dynamic);
			// NewReport, FindObject and SnippetManager are added with only a name, group and
			// category.
			commandService.AddCommand("NewReport", "SytaTorVs", "File");
			commandService.AddCommand("FindObject", "SytaTorVs", "File");
			commandService.AddCommand("SnippetManager", "SytaTorVs", "File");

			// The view commands pass -1 as the numeric argument and are Hidden or DesignOnly;
			// several share the Data caption, and some have empty text.
			commandService.AddCommand("General", "SytaTorVs", "View", Devart.Shell.GlossaryRes.General, string.Empty, -1, CommandBehaviour.Hidden);
			commandService.AddCommand("PageTriggerOptions", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Event, string.Empty, -1, CommandBehaviour.DesignOnly);
			commandService.AddCommand("Merge", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Data, string.Empty, -1, CommandBehaviour.DesignOnly);
			commandService.AddCommand("Constraints", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Data, string.Empty, -1, CommandBehaviour.DesignOnly);
			commandService.AddCommand("Indexes", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Data, string.Empty, -1, CommandBehaviour.DesignOnly);
			commandService.AddCommand("Code", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Code, string.Empty, -1, CommandBehaviour.Hidden);
			commandService.AddCommand("Design", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Design, string.Empty, -1, CommandBehaviour.Hidden);
			commandService.AddCommand("Data", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Data, string.Empty, -1, CommandBehaviour.DesignOnly);
			commandService.AddCommand("Profiler", "SytaTorVs", "View", string.Empty, string.Empty, -1, CommandBehaviour.DesignOnly);
			commandService.AddCommand("PageOptions", "SytaTorVs", "View", string.Empty, string.Empty, -1, CommandBehaviour.Hidden);
			commandService.AddCommand("PartitionClause", "SytaTorVs", "View", string.Empty, string.Empty, -1, CommandBehaviour.DesignOnly);
			commandService.AddCommand("Columns", "SytaTorVs", "View", string.Empty, string.Empty, -1, CommandBehaviour.DesignOnly);
			commandService.AddCommand("PivotGrid", "SytaTorVs", "View", Devart.SytaTor.PivotGridSR.PivotGridCaption, string.Empty, -1, CommandBehaviour.DesignOnly);

			// Both comparison commands start DefaultInvisible; ComparisonQueryStatus makes them
			// visible only when exactly one provider is installed.
			commandService.AddCommand("DataComparison", "SytaTorVs", "Compare", string.Empty, string.Empty, -1, CommandBehaviour.DefaultInvisible);
			commandService.AddCommand("SchemaComparison", "SytaTorVs", "Compare", string.Empty, string.Empty, -1, CommandBehaviour.DefaultInvisible);
		}

		public static void RegisterHandlers(ICommandTarget target) {
			// Each call binds the execute delegate and then the query-status delegate to a name
			// and group declared in AddCommands.
			target.RegisterCommandHandlers("NewSql", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.NewSqlExecute), new CommandHandler(SytaTorCommands.NewSqlQueryStatus));
			target.RegisterCommandHandlers("NewQuery", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.NewQueryExecute), new CommandHandler(SytaTorCommands.ProvidersAvailableQueryStatus));
			target.RegisterCommandHandlers("NewDatabaseDiagram", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.NewDatabaseDiagramExecute), new CommandHandler(SytaTorCommands.ProvidersAvailableQueryStatus));

			// FindObject, SnippetManager and NewReport get no query-status handler.
			target.RegisterCommandHandlers("FindObject", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.FindObjectExecute), null);
			target.RegisterCommandHandlers("SnippetManager", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.SnippetManagerExecute), null);

			// All view-switch commands share one pair of handlers, which receive the command
			// itself.
			target.RegisterCommandHandlers("General", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));
			target.RegisterCommandHandlers("PageTriggerOptions", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));
			target.RegisterCommandHandlers("Merge", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));
			target.RegisterCommandHandlers("Constraints", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));
			target.RegisterCommandHandlers("Indexes", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));
			target.RegisterCommandHandlers("PageOptions", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));
			target.RegisterCommandHandlers("Code", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));
			target.RegisterCommandHandlers("Design", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));
			target.RegisterCommandHandlers("Data", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));
			target.RegisterCommandHandlers("Profiler", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));
			target.RegisterCommandHandlers("PartitionClause", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));
			target.RegisterCommandHandlers("Columns", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));
			target.RegisterCommandHandlers("PivotGrid", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DocumentViewExecute), new CommandHandler(SytaTorCommands.DocumentViewQueryStatus));

			target.RegisterCommandHandlers("NewReport", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.NewReportExecute), null);

			target.RegisterCommandHandlers("NewObject", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.NewObjectExecute), new CommandHandler(SytaTorCommands.NewObjectQueryStatus));
			target.RegisterCommandHandlers("NewObjectNew", "Standard", 
				new CommandHandler(SytaTorCommands.NewObjectExecute), new CommandHandler(SytaTorCommands.NewObjectQueryStatus));

			target.RegisterCommandHandlers("DataComparison", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.DataComparisonExecute), new CommandHandler(SytaTorCommands.ComparisonQueryStatus));

			target.RegisterCommandHandlers("SchemaComparison", "SytaTorVs", 
				new CommandHandler(SytaTorCommands.SchemaComparisonExecute), new CommandHandler(SytaTorCommands.ComparisonQueryStatus));

			// Adds handlers from CommandRegistration to the same target after the ones above.
			CommandRegistration.RegisterHandlers(target);
		}

		private static void NewReportExecute(ICommand command, ref CommandStatus status, object parameter) {
			// An empty name plus the .rdb extension yields a moniker for a new report, which opens
			// in its Code view.
			SytaTorCommands.OpenNewDocument(DocumentUtils.GenerateMoniker(string.Empty, ".rdb"), "Code");
		}

		private static void FindObjectExecute(ICommand command, ref CommandStatus status, object parameter) {
			// Forwards to a command of the same name in the SytaTor group; SnippetManager below
			// forwards to CodeSnippets the same way.
			ServiceManager.Commands.InvokeCommand(command.Name, "SytaTor", Guid.Empty);
		}

		private static void SnippetManagerExecute(ICommand command, ref CommandStatus status, object parameter) {
			ServiceManager.Commands.InvokeCommand(command.Name, "CodeSnippets", Guid.Empty);
		}

		private static void DocumentViewExecute(ICommand command, ref CommandStatus status, object parameter) {
			DocumentViewCommands.ActivateView(command, ref status);
		}

		private static void DocumentViewQueryStatus(ICommand command, ref CommandStatus status, object parameter) {
			DocumentViewCommands.UpdateViewCommandStatus(command, ref status);
		}

		/// <summary>
		/// The SQL editor and the query builder both get a moniker from an empty name; they differ
		/// only in starting in the Code view or the Design view.
		/// </summary>
		private static void NewSqlExecute(ICommand command, ref CommandStatus status, object parameter) {
			SytaTorCommands.OpenNewDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Code"), "Code");
			status = CommandStatus.Result;
		}

		/// <summary>
		/// The command is always visible, and enabled only while at least one provider is
		/// installed, the same rule as ProvidersAvailableQueryStatus.
		/// </summary>
		private static void NewSqlQueryStatus(ICommand command, ref CommandStatus status, object parameter) {
			command.Visible = true;
			command.Enabled = ServiceManager.GetService<IDatabaseProviderService>().Count != 0;
			status = CommandStatus.Result;
		}

		private static void NewQueryExecute(ICommand command, ref CommandStatus status, object parameter) {
			SytaTorCommands.OpenNewDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Design"), "Design");
		}

		private static void ProvidersAvailableQueryStatus(ICommand command, ref CommandStatus status, object parameter) {
			command.Visible = true;
			command.Enabled = ServiceManager.GetService<IDatabaseProviderService>().Count != 0;
			status = CommandStatus.Result;
		}
	
		private static void NewDatabaseDiagramExecute(ICommand command, ref CommandStatus status, object parameter) {
			SytaTorCommands.OpenNewDocument(DocumentUtils.GenerateMoniker(string.Empty, ".dbd"), "Design");
		}

		/// <summary>
		/// Shared by the new-document commands. With no providers it shows a message with a single
		/// OK button and opens nothing; other failures go to the shell's exception handler instead
		/// of the caller.
		/// </summary>
		private static void OpenNewDocument(string moniker, string view) {
			try {
				IDocument document = null;
				if (ServiceManager.GetService<IDatabaseProviderService>().Count == 0) {
					ServiceManager.Messages.ShowCustomMessage(null, CommonServicesSR.IdeDataConnectionService_NoProviders, 
						null, new string[]{ GlossaryRes.OkButton }, 0, 0, System.Windows.Forms.MessageBoxIcon.Asterisk);
					return;
				}
				// A window is created only if the document service returns a document.
				document = ServiceManager.Documents.CreateDocument(moniker, view, Guid.Empty, true, null, null, null);
				if (document != null) {
					ServiceManager.Windows.CreateDocumentWindow(document);
				}
			} catch (Exception ex) {
				ServiceManager.HandleException(ServiceManager.Shell, ex);
			}
		}	

		/// <summary>
		/// A Guid parameter names the provider for the new object; any other parameter leaves it
		/// empty, meaning any provider.
		/// </summary>
		private static void NewObjectExecute(ICommand command, ref CommandStatus status, object parameter) {
			Guid providerGuid = Guid.Empty;
			if (parameter is Guid) {
				providerGuid = (Guid)parameter;
			}
			IDataConnectionService connectionService = ServiceManager.GetService<IDataConnectionService>();
			IDataConnection currentConnection = SytaTorUtils.GetCurrentConnection(true);
			// The current connection is kept unless there is none, or a provider was requested and
			// the connection's provider differs. Example: a parameter naming provider P while the
			// current connection uses Q falls back to P's default connection.
			if ((currentConnection == null) || 
					(providerGuid != Guid.Empty && currentConnection.Provider != providerGuid))
				currentConnection = connectionService.GetDefaultConnection(providerGuid);
			// With no connection, the user is asked whether to add one; declining, or cancelling
			// the prompt, returns without changing status.
			if (currentConnection == null) {
				if (ServiceManager.Messages.AskQuestion(null, StudioSR.ConnectionRequired)) {
					currentConnection = connectionService.PromptAndAddConnection(providerGuid, true);
				}
				if (currentConnection == null) {
					return;
				}
			}
			currentConnection.ConnectionSupport.CreateDatabaseObject();
			status = CommandStatus.Result;
		}

		private static void NewObjectQueryStatus(ICommand command, ref CommandStatus status, object parameter) {
			command.Visible = true;
			command.Enabled = true;
			status = CommandStatus.Result;
		}

		private static void SchemaComparisonExecute(ICommand command, ref CommandStatus status, object parameter) {
			// Index 0 is the only provider whenever the command is enabled, since
			// ComparisonQueryStatus requires exactly one.
			Guid providerId = ServiceManager.GetService<IDatabaseProviderService>()[0].Guid;
			// Uses the CompareNew schema comparison if this provider's comparison container
			// registers it, and otherwise the Compare one; both use the same wizard type.
			if (ServiceManager.GetContainer(providerId).Resolve<IComparisonService>().Container.IsRegistered<CompareNew.ISchemaComparison>()) {
				ShowComparisonWizard<ISchemaComparisonWizard, CompareNew.ISchemaComparison>(providerId);
			} else {
				ShowComparisonWizard<ISchemaComparisonWizard, Compare.ISchemaComparison>(providerId);
			}
		}

		private static void DataComparisonExecute(ICommand command, ref CommandStatus status, object parameter) {
			ShowComparisonWizard<IDataComparisonWizard, IDataComparison>(ServiceManager.GetService<IDatabaseProviderService>()[0].Guid);
		}

		private static void ComparisonQueryStatus(ICommand command, ref CommandStatus status, object parameter) {
			IDatabaseProviderService databaseProviderService = ServiceManager.GetService<IDatabaseProviderService>();
			// Enabled and visible only with exactly one provider; with zero or two providers the
			// commands stay hidden. Status is left as it was passed in.
			command.Enabled = command.Visible = databaseProviderService.Count == 1;
		}

		/// <summary>
		/// Resolves the wizard and the comparison from the provider's comparison container, fills
		/// in source details from the current connection, then runs the wizard.
		/// </summary>
		private static void ShowComparisonWizard<TWizard, TComparison>(Guid providerId) {
			IWizard wizard = null;
			IIocContainer iocContainer = ServiceManager.GetContainer(providerId).Resolve<IComparisonService>().Container;
			try {
				wizard = (IWizard)iocContainer.Resolve<TWizard>();
			}
			catch (Exception ex) {
				// If resolving the wizard throws an exception whose inner exception is an
				// OperationAbortedException, the command ends quietly; anything else is rethrown
				// with its stack intact.
				if (ex.InnerException is OperationAbortedException) {
					return;
				}
				throw;
			}
			// The comparison object is set before the source properties and before Execute.
			wizard.SetProperty("Comparison", iocContainer.Resolve<TComparison>());
			IDataConnection connection = SytaTorUtils.GetCurrentConnection(false);
			// The source connection and schema are filled in only when the current connection
			// belongs to the same provider; the schema is skipped when the database name is null
			// or empty.
			if (connection != null && connection.Provider == providerId) {
				wizard.SetProperty("SourceDataConnectionSupport", connection.ConnectionSupport);
				if (!string.IsNullOrEmpty(connection.ConnectionSupport.Database)) {
					wizard.SetProperty("SourceSchema", connection.ConnectionSupport.Database);
				}
			}
			wizard.Execute();
		}

	}
}
