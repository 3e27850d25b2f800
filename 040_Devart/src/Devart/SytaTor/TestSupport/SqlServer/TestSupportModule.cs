/*
 * Plugs SQL unit-testing support into the host shell as a module that also acts as a command
 * target. Attach registers the command handlers with a shared helper and creates the test runner
 * and repository objects that GetService later hands out by interface GUID. SetupUI adds the
 * matching menu commands under the same group name, so command names in both places must agree.
 * Each handler works out a database, schema or procedure from the command context, either the
 * object itself or an Object Explorer node walked toward the root, and passes its connection and
 * names to wizards or test helpers. In SSMS, closing the IDE also closes the two test tool
 * windows.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.TestSupport.SqlServer.UI.Views;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.Wizards;
using InstallSampleDatabase2;
using InstallTestFramework.Wizards;
using MetadataServices;
using SqlRepositoryTestSupport;
using SqlServerTestWizards;
using SqlTestGeneration;
using TestRunner;
using TestRunnerContracts;

namespace Devart.SytaTor.TestSupport.SqlServer
{
	/// <summary>
	/// Module.
	/// </summary>
	[Guid("DBF94667-B96B-4D63-9919-187D05CBF4B8")]
	public class TestSupportModule : IModule, ICommandTarget
	{
		#region Private Fields

		/// <summary>
		/// Created in Attach and null before it. GetService returns it for ITestRunner, and
		/// RunTest_Invoke calls it directly.
		/// </summary>
		private TestExecutor testExecutorService;
		/// <summary>
		/// Created in Attach, returned by GetService for IRepositoryService, and disposed in
		/// Detach.
		/// </summary>
		private RepositoryManager testRepository;
        /// <summary>
        /// Holds the handlers keyed by command name and group. InvokeCommand, UpdateCommand and
        /// ShortcutContext all forward to it.
        /// </summary>
        private CommandTargetHelper commandTargetHelper= new CommandTargetHelper();

		#endregion

		#region Public Methods

		/// <summary>
		/// Attaches the module to a hypervisor.
		/// </summary>
		public void Attach()
		{
			// Each name registered here is added as a menu command by SetupUI. The handlers only
			// run when a command is invoked, not during this call.
			RegisterCommandHandlers();
			testExecutorService = new TestExecutor();
			testRepository = new RepositoryManager();

			// The IdeClosing hook is attached only under SSMS. Detach tests the same condition, so
			// subscribing and unsubscribing stay paired.
			if (ServiceManager.Shell.IdeType == IdeType.SSMS)
			{
				ServiceManager.Shell.IdeClosing += Shell_IdeClosing;
			}
		}

		/// <summary>
		/// Creates a window content by its identifier.
		/// </summary>
		/// <param name="windowId">Window identifier.</param>
		/// <returns>Window content.</returns>
		public IToolWindowControl CreateToolWindowControl(Guid windowId)
		{
			// Each call builds a new view for one of the two known window ids. Any other id
			// returns null.
			if (windowId == ToolWindows.TestManager)
			{
				return new TestManagerView();
			}

			if (windowId == ToolWindows.TestResults)
			{
				return new TestResultsView();
			}

			return null;
		}

		/// <summary>
		/// Detaches the module from a hypervisor.
		/// </summary>
		public void Detach()
		{
			// Mirrors the condition in Attach, so the handler is removed only where it was added.
			if (ServiceManager.Shell.IdeType == IdeType.SSMS)
			{
				ServiceManager.Shell.IdeClosing -= Shell_IdeClosing;
			}

			// Requires that Attach has run first, because testRepository is null until then.
			testRepository.Dispose();
		}

		/// <summary>
		/// Получить сервис.
		/// </summary>
		/// <param name="serviceId">Идентификатор сервиса.</param>
		/// <returns>Сервис.</returns>
		public object GetService(Guid serviceId)
		{
			// Services are looked up by the GUID of the interface type. Before Attach, both
			// branches return null fields. Any other id also gets null.
			if (serviceId == typeof(ITestRunner).GUID)
			{
				return testExecutorService;
			}
			else if (serviceId == typeof(IRepositoryService).GUID)
			{
				return testRepository;
			}

			return null;
		}

		/// <summary>
		/// Setups UI components.
		/// </summary>
		public void SetupUI()
		{
			ICommandService commandService = ServiceManager.Commands;
			// This group GUID is the same value as the Guid attribute on this class.
			commandService.RegisterCommandGroup("SqlUnitTest", new Guid("DBF94667-B96B-4D63-9919-187D05CBF4B8"));

			// The "UnitTests" handlers are registered as null, so choosing this entry runs nothing
			// in this class.
			commandService.AddCommand(
				"UnitTests",
				"SqlUnitTest",
				"Tools",
				TestSupportSR.UnitTests,
				TestSupportSR.UnitTests,
				-1,
                CommandBehaviour.None);

			// Commands tagged CommandBehaviour.Database have handlers that try to cast their
			// instance to IDatabase.
			commandService.AddCommand(
				"InstallTestingFramework",
				"SqlUnitTest",
				"Tools",
				TestSupportSR.InstallTestFramework,
				TestSupportSR.InstallTestFramework,
				4400,
				CommandBehaviour.Database);

			commandService.AddCommand(
				"UninstallTestingFramework",
				"SqlUnitTest",
				"Tools",
				TestSupportSR.UninstallTestFramework,
				TestSupportSR.UninstallTestFramework,
                4405,
				CommandBehaviour.Database);

			commandService.AddCommand(
				"InstallSampleDatabase",
				"SqlUnitTest",
				"Tools",
				TestSupportSR.InstallSampleDatabase,
				TestSupportSR.InstallSampleDatabase,
				4412,
				CommandBehaviour.None);

            commandService.AddCommand(
                "ManageTests",
                "SqlUnitTest",
                "Tools",
                TestSupportSR.ManageTests,
                TestSupportSR.ManageTests,
                4401,
                CommandBehaviour.None);

			commandService.AddCommand(
				"AddTest",
				"SqlUnitTest",
				"Tools",
				TestSupportSR.AddTest,
				TestSupportSR.AddTest,
				4402,
				CommandBehaviour.None);

			// RunTest_Invoke accepts only an IDbProcedure as its instance.
			commandService.AddCommand(
				"RunTest",
				"SqlUnitTest",
				"Tools",
				TestSupportSR.RunTest,
				TestSupportSR.RunTest,
				4403,
				CommandBehaviour.ObjectExplorerSelection);

			commandService.AddCommand(
				"RunTestClass",
				"SqlUnitTest",
				"Tools",
				TestSupportSR.RunTestClass,
				TestSupportSR.RunTestClass,
				4404,
				CommandBehaviour.ObjectExplorerSelection);

			// RunAllTests is the only command that also has an update handler.
			commandService.AddCommand(
				"RunAllTests",
				"SqlUnitTest",
				"Tools",
				TestSupportSR.RunAllTests,
				TestSupportSR.RunAllTests,
				4404,
				CommandBehaviour.ObjectExplorerSelection);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Регистрация обработчиков команд.
		/// </summary>
		private void RegisterCommandHandlers()
		{
			// Each name and group pair must match a command added in SetupUI for the helper to
			// dispatch to it.
			RegisterCommandHandlers("UnitTests", "SqlUnitTest", null, null);
			RegisterCommandHandlers("InstallTestingFramework", "SqlUnitTest", Install_Invoke, null);
			RegisterCommandHandlers("UninstallTestingFramework", "SqlUnitTest", Uninstall_Invoke, null);
			RegisterCommandHandlers("InstallSampleDatabase", "SqlUnitTest", InstallSampleDatabase_Invoke, null);
			RegisterCommandHandlers("ManageTests", "SqlUnitTest", ManageTests_Invoke, null);
			RegisterCommandHandlers("AddTest", "SqlUnitTest", AddTest_Invoke, null);
			RegisterCommandHandlers("RunTest", "SqlUnitTest", RunTest_Invoke, null);
			// RunAll_Update always makes the command enabled and visible, whatever the context.
			RegisterCommandHandlers("RunAllTests", "SqlUnitTest", RunAll_Invoke, RunAll_Update);
			RegisterCommandHandlers("RunTestClass", "SqlUnitTest", RunTestClass_Invoke, null);
		}

        private void InstallSampleDatabase_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // The ValidateLaysense check runs only when the product info implements ILaysenseInfo.
            // Otherwise the wizard opens without it.
            var trialInfo = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
            if (trialInfo != null)
            {
                trialInfo.ValidateLaysense(ProductSafetyFeature.Full);
            }

            // The wizard takes no connection from the command context, which fits this command's
            // CommandBehaviour.None.
            InstallSampleDatabaseWizard wizard = new InstallSampleDatabaseWizard();
            wizard.Execute();
        }

        /// <summary>
        /// Invokes a command.
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="instance">Command context.</param>
        /// <returns>Command status.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502"), SuppressMessage("Microsoft.Maintainability", "CA1506")]
        public CommandStatus InvokeCommand(ICommand command, object instance)
        {
            // The helper finds the invoke handler registered for this command and returns the
            // resulting status.
            return commandTargetHelper.InvokeCommand(command, instance);
        }

        /// <summary>
        /// Updates a command.
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="instance">Command context.</param>
        /// <returns>Command status.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502"), SuppressMessage("Microsoft.Maintainability", "CA1506")]
        public CommandStatus UpdateCommand(ICommand command, object instance)
        {
            // Same dispatch as InvokeCommand, but it uses the update handler. RunAllTests is the
            // only command that registers one.
            return commandTargetHelper.UpdateCommand(command, instance);
        }

        /// <summary>
        /// Регистрация обработчиков комманд.
        /// </summary>
        /// <param name="commandName">Имя комманды.</param>
        /// <param name="commandGroup">Группа комманд.</param>
        /// <param name="invoke">Обработчик комманды.</param>
        /// <param name="update">Обработчик обновления комманды.</param>
        public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
        {
            // Public entry point. The private overload with no parameters registers this module's
            // own commands through it.
            commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
        }

        /// <summary>
        /// Gets shortcut context.
        /// </summary>
        public string ShortcutContext
        {
            get
            {
                return commandTargetHelper.ShortcutContext;
            }
        }

	    private async void UninstallFramework(IDatabase database)
	    {
	        // This method is async void, so Uninstall_Invoke does not wait for the uninstall to
	        // finish before it sets its status.
	        await TestSupportHelpers.UninstallTestFrameworkAsync(database.ConnectionSupport, database.Name);
	    }

        /// <summary>
        /// Uninstall command handler.
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="status">Command status.</param>
        /// <param name="instance">Command context.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502"), SuppressMessage("Microsoft.Maintainability", "CA1506")]
        private void Uninstall_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDatabase database = instance as IDatabase;
            if (database != null)
			{
				// When the instance is not an IDatabase, nothing is uninstalled, but the status
				// below is still set.
				UninstallFramework(database);
			}

            // Status is reported as SupportedEnabled whether or not a database was found.
            status = CommandStatus.SupportedEnabled;
        }

        /// <summary>
        /// Install command handler.
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="status">Command status.</param>
        /// <param name="instance">Command context.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502"), SuppressMessage("Microsoft.Maintainability", "CA1506")]
        private void Install_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDatabase database = instance as IDatabase;
            if (database != null)
            {
				// Passes the selected database's connection and name so the wizard is aimed at
				// that database.
				InstallTestFrameworkWizard.RunInstall(database.ConnectionSupport, database.Name);
            }
            else
            {
				// With no database in context, the wizard gets null for both the connection and
				// the name.
				InstallTestFrameworkWizard.RunInstall(null, null);
            }

            status = CommandStatus.SupportedEnabled;
        }

        /// <summary>
        /// Manage tests command handler.
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="status">Command status.</param>
        /// <param name="instance">Command context.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502"), SuppressMessage("Microsoft.Maintainability", "CA1506")]
        private void ManageTests_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // If the Test Manager window is not found, the command does nothing. The cast assumes
            // the window implements ISelectedObjectsContainer.
            IToolWindow window = ServiceManager.Windows.FindToolWindow(ToolWindows.TestManager);
            if (window != null)
            {
                ((ISelectedObjectsContainer)window).SelectedObject = instance;
                window.Activate();
            }
        }

		/// <summary>
		/// Add test Command handler.
		/// </summary>
		/// <param name="command">Command.</param>
		/// <param name="status">Command status.</param>
		/// <param name="instance">Command context.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502"), SuppressMessage("Microsoft.Maintainability", "CA1506")]
		private void AddTest_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// Example walk: for a node under schema "dbo" under database "Db1", the schema node
			// sets schemaName to "dbo", and the database node sets database, which ends the loop.
			// Nodes with other object types are skipped.
			IDatabase database = instance as IDatabase;
			string schemaName = null;
			if (database == null)
			{
				var node = instance as INode;
				// The loop stops at the first database ancestor or at the root. A schema found
				// above the database would never be reached.
				while (node != null && database == null)
				{
					var dbObject = node.NodeObject as IDbObject;
					if (dbObject != null)
					{
                        // ObjectType is a string, so it is parsed with DbObjectType.FromString
                        // before each comparison.
                        if (DbObjectType.FromString(dbObject.ObjectType) == DbObjectType.Schema)
						{
							schemaName = dbObject.Name;
						}
                        else if (DbObjectType.FromString(dbObject.ObjectType) == DbObjectType.Database)
						{
							database = dbObject as IDatabase;
						}
					}

					node = node.ParentNode;
				}
			}

			string databaseName = null;
			IDataConnectionSupport connectionSupport = null;
			// A database found directly or in the node chain takes priority over the default
			// connection.
			if (database != null)
			{
				databaseName = database.Name;
				connectionSupport = database.ConnectionSupport;
			}
			else
			{
				// Fallback: the default SQL connection supplies both the connection and its
				// Database property as the name. If either the service or the connection is
				// missing, both stay null.
				var dataConnectionService = ServiceManager.TryGetService<IDataConnectionService>();
				if (dataConnectionService != null)
				{
					var connection = dataConnectionService.GetDefaultConnection(Constants.SqlProviderId);
					if (connection != null)
					{
						connectionSupport = connection.ConnectionSupport;
						databaseName = connectionSupport.Database;
					}
				}
			}

			// schemaName is set only when a schema node was crossed before reaching the database.
			// Otherwise it is null.
			AddNewTestWizard.ShowAddTestWizard(connectionSupport, databaseName, schemaName);
		}

		/// <summary>
		/// Обработчик RunAll комманды.
		/// </summary>
		/// <param name="command">Команда.</param>
		/// <param name="status">Состояние комманды.</param>
		/// <param name="instance">Контекст комманды.</param>
		private void RunAll_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// Both properties are set to true on every update, so context never disables or hides
			// RunAllTests.
			command.Enabled = command.Visible = true;
		}

        /// <summary>
        /// Run all tests command handler.
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="status">Command status.</param>
        /// <param name="instance">Command context.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502"), SuppressMessage("Microsoft.Maintainability", "CA1506")]
        private void RunAll_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDatabase database = instance as IDatabase;
            if (database == null)
            {
                var node = instance as INode;
                if (node != null)
                {
                    // This climbs to the nearest node whose object is an IDatabase. Tests run only
                    // if one is found; otherwise the command silently does nothing.
                    while (node.ParentNode != null && !(node.NodeObject is IDatabase))
                    {
                        node = node.ParentNode;
                    }

                    // The loop also stops at the root, so this check is still needed: the top
                    // node's object may not be a database.
                    IDatabase d = node.NodeObject as IDatabase;
                    if (d != null)
                    {
                        database = d;
                    }
                }
            }

            if (database != null)
            {
                // The returned task is not awaited, so the handler returns before the tests
                // finish.
                TestSupportHelpers.ShowTestsAsync(database.ConnectionSupport, database.Name);
            }
        }

        /// <summary>
        /// Run test command handler.
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="status">Command status.</param>
        /// <param name="instance">Command context.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502"), SuppressMessage("Microsoft.Maintainability", "CA1506")]
        private void RunTest_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // The instance must be an IDbProcedure. Any other type is ignored.
            IDbProcedure procedure = instance as IDbProcedure;
            if (procedure == null)
            {
                // Any other instance type, including null, returns without running anything.
                return;
            }

            // The name converter comes from the SQL provider's container and is used to build the
            // model's ObjectModelName.
            ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<ISchemaObjectNameConverter>();

            // A single ServerLocation is shared by the procedure model and both parent references,
            // so all three point at the same server and connection.
            var location = new ServerLocation(procedure.ConnectionSupport.ConnectionString, procedure.ConnectionSupport);
            // Builds a one-element chain: procedure.Name, then a schema reference named
            // procedure.SchemaName, then a database reference named procedure.Owner. For example,
            // a procedure in schema "MyTests" whose Owner is "Db1" is sent as Db1 > MyTests >
            // procedure.
            testExecutorService.RunTests(new IDbObjectModel[]
                                  {
                                      new SqlProcedureModel(new ObjectModelName(nameConverter), location)
									  {
                                          Name = procedure.Name,
                                          Parent = new DbObjectReference()
                                          {
                                              Type = DbObjectType.Schema,
                                              Name = procedure.SchemaName,
                                              Location = location,
                                              Parent = new DbObjectReference()
                                              {
                                                  Type = DbObjectType.Database,
                                                  Name = procedure.Owner,
                                                  Location = location,
                                              }
                                          },
                                      }
                                  });
        }

        /// <summary>
        /// Run test class command handler.
        /// </summary>
        /// <param name="command">Commandn.</param>
        /// <param name="status">Command status.</param>
        /// <param name="instance">Command context.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502"), SuppressMessage("Microsoft.Maintainability", "CA1506")]
        private void RunTestClass_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // Any IDbObject is accepted here, whatever its type. Its connection, Owner and Name go
            // to RunTestClassAsync, whose returned task is not awaited.
            IDbObject schema = instance as IDbObject;
            if (schema != null)
            {
                TestSupportHelpers.RunTestClassAsync(schema.ConnectionSupport, schema.Owner, schema.Name);
            }
        }

		/// <summary>
		/// Handles IdeClosing event.
		/// </summary>
		/// <param name="cancel">Whether IDE closing is canceled.</param>
		private void Shell_IdeClosing(ref bool cancel)
		{
			// Closes the Test Manager and Test Results windows when they exist. The cancel flag is
			// never changed, so closing the IDE is never blocked.
			IToolWindow window = ServiceManager.Windows.FindToolWindow(ToolWindows.TestManager);
			if (window != null)
			{
				window.Close();
			}

			window = ServiceManager.Windows.FindToolWindow(ToolWindows.TestResults);
			if (window != null)
			{
				window.Close();
			}
		}

		#endregion
	}
}
