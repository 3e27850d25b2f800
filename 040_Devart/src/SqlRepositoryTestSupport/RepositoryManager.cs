/*
 * Keeps one cached object repository per connection string and uses it to list SQL Server
 * databases, schemas and procedures and to run T-SQL scripts that install, remove or extend the
 * test framework. Public loaders go through SubRepositoryAsync, which fills a repository on first
 * use and reuses it after that. Script methods stream SQL into GetCreateScriptAsync, which runs a
 * SqlUpdateOperation on a worker task and reports progress. After a script changes the server,
 * ForceUpdateSnapshotAsync refreshes the cached repository in the background and raises Updated.
 * Removing a connection disposes its repository, and Dispose releases all of them and unsubscribes
 * from the connection service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor;
//using Devart.SytaTor.Common.AsyncOperations;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.SytaTor.Repository.Describe;
using Devart.SytaTor.Repository.SqlServer;
using Devart.SytaTor.DbObjectModels.Describe;
using Devart.SytaTor.SqlServer;
//using Devart.SytaTor.SqlServer.DatabaseObjects;
//using Devart.SytaTor.TestProject.SchemaObjects;
using Devart.SytaTor.TestSupport.SqlServer;
using Devart.Shell;
using DatabaseModels;
using MetadataServices;
using ReaderProviders;
using SqlTemplates;
using SqlTestGeneration;
using SupportFiles;
 
namespace SqlRepositoryTestSupport
{
    class RepositoryManager : IRepositoryService, IDisposable
    {
        /// <summary>
        /// Container resolved for the SQL provider id; it supplies the sources, repositories, name
        /// converters and UID generators used below.
        /// </summary>
        private IIocContainer _container;
        private IDataConnectionService _connectionService;
        /// <summary>
        /// Cache keyed by connection string, so two connections with the same string share one
        /// repository. Entries are added when a repository is filled and removed when the
        /// connection service drops the connection.
        /// </summary>
        private Dictionary<string, IObjectRepository> subRepositories = new Dictionary<string, IObjectRepository>();
 
        public RepositoryManager()
        {
            _container = ServiceManager.GetContainer(Constants.SqlProviderId);
            _connectionService = ServiceManager.GetService<IDataConnectionService>();
            // This subscription keeps the manager reachable from the connection service until
            // Dispose removes it.
            _connectionService.ConnectionRemoved += OnSubRepositoryRemoved;
        }

        public event Action<IUpdateResult> Updated;

        public event Action<IDataConnectionSupport> SubRepositoryRemoved;

        private void OnSubRepositoryRemoved(object sender, IDataConnection e)
        {
            // The cached repository is disposed before its key is removed, and subscribers are
            // told afterwards, so they never see a live repository for a removed connection.
            IObjectRepository removed;
            if (subRepositories.TryGetValue(e.ConnectionSupport.ConnectionString, out removed))
                (removed as IDisposable)?.Dispose();
            subRepositories.Remove(e.ConnectionSupport.ConnectionString);
            SubRepositoryRemoved?.Invoke(e.ConnectionSupport);
        }

        private async Task<IObjectRepository> SubRepositoryAsync(IDataConnectionSupport connection)
        {
            // Builds a new repository for the connection's current database and waits for
            // FillAsync before caching it. A repository that fails to fill is never stored, so the
            // next call tries again.
            IDbObjectSourceConnection source = _container.Resolve<IDbObjectSourceConnection>("ServerSource",
                connection, connection.Database);
            RepositoryOptions options = new RepositoryOptions(source);
            IObjectRepository subRepository = _container.Resolve<IObjectRepository>(options);
            subRepository.Mapper = new ServerObjectMapper(_container, source);
            ((IServerObjectMapper) subRepository.Mapper).ReaderProvider = new ServerReaderProvider();
            await subRepository.FillAsync();
            subRepositories[connection.ConnectionString] = subRepository;
            return subRepository;
        }

        /// <summary>
        /// Returns the cached repository unless force is set or none exists. Passing only a
        /// connection resolves to the one-parameter overload above, which always rebuilds.
        /// </summary>
        private async Task<IObjectRepository> SubRepositoryAsync(IDataConnectionSupport connection, bool force = false)
        {
            IObjectRepository repository = null;
            if (!force && subRepositories.TryGetValue(connection.ConnectionString, out repository))
            {
            }
            else
            {
                repository = await SubRepositoryAsync(connection);
            }
            return repository;
        }

        public async Task<IList<IDbObjectModel>> LoadDatabases(IDataConnectionSupport connection, bool force)
        {
            IObjectRepository repository = await SubRepositoryAsync(connection, force);
            return repository.GetRootObjects(DbObjectType.Database);
        }

        /// <summary>
        /// Linear scan with exact, case-sensitive string equality. Returns null when no database
        /// matches or when the match is not a TestDatabaseModel.
        /// </summary>
        public async Task<TestDatabaseModel> LoadDatabase(IDataConnectionSupport connection, string database)
        {
            IList<IDbObjectModel> objectModels = await LoadDatabases(connection, false);
            foreach (IDbObjectModel model in objectModels)
            {
                if (model.Name == database)
                    return model as TestDatabaseModel;
            }
            return null;
        }

        public async Task<IList<IDbObjectModel>> LoadSchemas(IDataConnectionSupport connection, string database)
        {
            // A bare database reference with no parent identifies the database at the top level of
            // the repository.
            DbObjectReference reference = new DbObjectReference()
            {
                Name = database,
                Type = DbObjectType.Database
            };
           
           return await GetMembersAsync(connection, reference, DbObjectType.Schema);            
        }

        public async Task<IList<IDbObjectModel>> LoadChildObjects(IDataConnectionSupport connection, string database, string testClass)
        {
			// The schema reference is nested under its database so the repository can resolve
			// procedures within that one schema.
			DbObjectReference reference = new DbObjectReference()
            {
                Name = testClass,
			    Type = DbObjectType.Schema,
			    Parent = new DbObjectReference()
			    {
				    Name = database,
				    Type = DbObjectType.Database
			    }
            };
			return await GetMembersAsync(connection, reference, DbObjectType.Procedure);
        }

		/// <summary>
		/// Schemas are visited one after another, each with its own repository query. A schema
		/// whose members fail with a cancellation contributes an empty list rather than stopping
		/// the loop.
		/// </summary>
		public async Task<IList<IDbObjectModel>> LoadChildObjects(IDataConnectionSupport connection, string database)
		{
			IList<IDbObjectModel> schemas = await LoadSchemas(connection, database);
			List<IDbObjectModel> result = new List<IDbObjectModel>();
			foreach (var schema in schemas)
			{
				var procedures = await this.LoadChildObjects(connection, database, schema.Name);
				result.AddRange(procedures);
			}
			return result;
		}
		
		public async Task<RepositoryResult> ExecuteScript(IDataConnectionSupport connection, string database, IProgress progressTarget)
        {
            using (Stream stream = SupportResources.GetTSQLtScript())
            {
                RepositoryResult result = await GetCreateScriptAsync(stream, connection, database, progressTarget);
                // The snapshot refresh is not awaited, so the result can return before the
                // repository reflects the script.
                ForceUpdateSnapshotAsync(connection);
                return result;
            }
        }

        private static async Task<RepositoryResult> AppendScriptAsync(IDataConnectionSupport connection, string script,
            string database, IProgress progressTarget)
        {
            // The initial capacity is only a hint and the stream grows as needed. StreamWriter
            // writes UTF-8 without a byte order mark, which matches the Encoding.UTF8 the update
            // operation reads with.
            using (MemoryStream stream = new MemoryStream(script.Length))
            {
                StreamWriter writer = new StreamWriter(stream);
                writer.Write(script);
                writer.Flush();
                // Rewinds after writing so the operation reads the script from the start rather
                // than from its end.
                stream.Position = 0;
                return await GetCreateScriptAsync(stream, connection, database, progressTarget);
            }
        }

        public async Task<RepositoryResult> InstallTestFramework(IDataConnectionSupport connection, string database, IProgress progressTarget)
        {
            // The name is normalised by the name converter before it is placed in the example
            // script.
            database = _container.Resolve<ISchemaObjectNameConverter>().Validate(database, ValidateOptions.Default);
            using (Stream stream = SupportResources.BuildExampleScript(database))
            {
                ServiceManager.Output.OutputString("General", TestSupportSR.InstallingSampleDatabase, false);
                // Runs against the connection's own database, not the database argument, because
                // the script itself carries the target name.
                RepositoryResult result = await GetCreateScriptAsync(stream, connection, connection.Database, progressTarget);
                if (result.IsError)
                {
                    // Errors are shown to the user here as well as returned. The snapshot is
                    // refreshed only after success.
                    ServiceManager.Messages.ShowError(null, result.ErrorText);
                }
                else
                {
                    ServiceManager.Output.OutputString("General", TestSupportSR.SampleDatabaseInstalled, true);
                    ForceUpdateSnapshotAsync(connection);
                }
                return result;
            }
        }

        public async Task<RepositoryResult> UninstallTestFramework(IDataConnectionSupport connection, string database, IProgress progressTarget)
        {
            using (Stream stream = SupportResources.GetUninstallScript())
            {
                RepositoryResult result = await GetCreateScriptAsync(stream, connection, database, progressTarget);
                ForceUpdateSnapshotAsync(connection);
                return result;
            }
        }
        
        public async Task<RepositoryResult> ExecuteScriptForDatabase(IDataConnectionSupport connection, string database,
            string testClass, IProgress progressTarget)
        {
            // Database and test class are the first and second format arguments. Invariant culture
            // keeps the formatting independent of the user's locale.
            string command = string.Format(CultureInfo.InvariantCulture,
                ScriptTemplates.NewTestClassTemplate, database, testClass);
            RepositoryResult result = await AppendScriptAsync(connection, command, database, progressTarget);
            return result;
        }

        public async Task<RepositoryResult<IDbObjectModel>> CreateTestObject(IDataConnectionSupport connection, 
            string database,
            string testClass,
            string testName,
            IProgress progressTarget)
        {
            string creationScript = TestSupportHelpers.BuildTestProcedureScript(
                true, database, testClass, testName);

            // The script result is not checked here. The model is built either way and returned
            // with the result, so the caller must check IsError.
            var scriptResult = await AppendScriptAsync(connection, creationScript, database, progressTarget);

            var model = await GetProcedureAsync(connection, database, testClass, testName);
            return new RepositoryResult<IDbObjectModel>(model, scriptResult);
        }

        /// <summary>
        /// Builds an in-memory schema model for a schema the repository does not hold yet, such as
        /// one just created by a script. It depends on LoadDatabase finding the database, and its
        /// parent links and UIDs point at that database model.
        /// </summary>
        private async Task<IDbObjectModel> CreateSchemaModelAsync(IDataConnectionSupport connection, string database, string testClass)
        {
            TestDatabaseModel databaseModel = await LoadDatabase(connection, database);
            SqlSchemaModel schema = new SqlSchemaModel(databaseModel.Location)
            {
                Name = testClass,
                Parent = new DbObjectReference()
                {
                    Name = database,
                    Type = DbObjectType.Database,
                    Object = databaseModel,
                    Parent = databaseModel.Parent
                },
                ParentUID = databaseModel.UID,
                RootUID = databaseModel.UID
            };
            // The UID is generated after Name and parents are set, since the generator is given
            // the finished model.
            schema.UID = _container.Resolve<IDbObjectUIDGenerator>().Generate(schema, null);
            return schema;
        }

        private async Task<IDbObjectModel> GetProcedureAsync(IDataConnectionSupport connection, string database,
            string testClass, string testName)
        {
            ISchemaObjectNameConverter nameConverter = _container.Resolve<ISchemaObjectNameConverter>();
            IList<IDbObjectModel> schemas = await LoadSchemas(connection, database);
            // Uses the name converter's comparison rather than string equality, so the match
            // follows its rules. A missing schema falls back to a synthesized model.
            IDbObjectModel schema = schemas.FirstOrDefault(m => nameConverter.Compare(m.Name, testClass) == 0);
            if (schema == null)
            {
                schema = await CreateSchemaModelAsync(connection, database, testClass);
            }
            SqlProcedureModel procedure = new SqlProcedureModel(new ObjectModelName(nameConverter), schema.Location)
            {
                Name = TestSupportHelpers.EnsureTestPrefix(testName),
                Parent = new DbObjectReference()
                {
                    Name = testClass,
                    Type = DbObjectType.Schema,
                    Object = schema,
                    Parent = schema.Parent
                },
                ParentUID = schema.UID,
                RootUID = schema.UID
            };
            procedure.UID = _container.Resolve<IDbObjectUIDGenerator>().Generate(procedure, null);
            return procedure;
        }

        private static async Task<RepositoryResult> GetCreateScriptAsync(Stream stream, IDataConnectionSupport connection,
            string database, IProgress progressTarget)
        {
            // Progress handlers are attached only when a target is given. Failed is always
            // attached, because the operation can report errors through that event instead of
            // throwing.
            SqlUpdateOperation operation = new SqlUpdateOperation(connection, database, stream, Encoding.UTF8);
            if (progressTarget != null)
            {
                operation.ProgressChanged += delegate(int value)
                {
                    progressTarget.CurrentValue = value;
                };
                operation.StartOperation += delegate(object sender, CancelEventArgs args)
                {
                    progressTarget.StartProgress(null);
                };
                operation.Done += delegate(object sender, AsyncOperationEventArgs args)
                {
                    progressTarget.FinishProgress();
                };
            }

            Exception exception = null;
            operation.Failed += delegate(object sender, AsyncExceptionEventArgs args)
            {
                exception = args.Exception;
            };

            // Start(true) blocks, so it runs on a separate task to keep the caller free. An error
            // from either the event or a thrown exception becomes an error result with its
            // message. If the token is already cancelled before the task starts, awaiting it
            // throws instead of returning a result.
            return await Task.Factory.StartNew(delegate
            {
                try
                {
                    operation.Start(true);
                }
                catch (Exception exc)
                {
                    exception = exc;
                }
                if (exception != null)
                    return new RepositoryResult(true, exception.Message, exception);
                else
                    return new RepositoryResult(false);
            }, progressTarget != null ? progressTarget.CancellationToken : Task.Factory.CancellationToken);
        }
        
        /// <summary>
        /// Declared async void so callers can start it without awaiting. Because no caller observes
        /// it, every failure is caught and traced here. It updates from the first root Server
        /// object of the cached repository and passes the update result to Updated subscribers.
        /// </summary>
        private async void ForceUpdateSnapshotAsync(IDataConnectionSupport connection)
        {
            try
            {
                IObjectRepository repository = await SubRepositoryAsync(connection, false);
                IUpdateResult result = await repository.UpdateAsync(repository.GetRootObjects(DbObjectType.Server)[0]);
                Updated?.Invoke(result);
            }
            catch (Exception exc)
            {
                ServiceManager.TraceException(null, exc);
            }
        }

		public async Task<bool> HasTestFramework(IDbObjectModel test)
		{
			// The test's location must be a server location. Its connection selects the cached
			// repository.
			IObjectRepository repository = await SubRepositoryAsync(((IServerLocation)test.Location).Connection, false);
			try
			{
				// Asks the repository to load the test's scripts. Success means the framework
				// objects it depends on resolve, and a handled dependency failure means they do
				// not.
				ModelLoadUpInfo loadInfo = new ModelLoadUpInfo(test);
				loadInfo.Add(
					new ModelLoadUpCriteria() { ContentType = ModelContentType.Scripts, Content = (byte)ScriptGenerator.Alter }
				);
				IList<ModelLoadUpInfo> toUpdate = new List<ModelLoadUpInfo>() { loadInfo };
				await repository.LoadUpAsync(toUpdate);

				return true;
			}
			catch (RepositoryException exc)
			{
				if (this.HandleDependencyException(exc))
				{
					return false;
				}
				else
				{
					throw;
				}
			}
		}

        /// <summary>
        /// A cancellation wrapped in a RepositoryException yields an empty list. Any other
        /// repository error is rethrown after tracing.
        /// </summary>
        private async Task<IList<IDbObjectModel>> GetMembersAsync(IDataConnectionSupport connection,
            IDbObjectReference reference, DbObjectType type)
        {
            IObjectRepository repository = await SubRepositoryAsync(connection, false);
            try
            {
                return await repository.GetMembersAsync(reference, type);
            }
            catch (RepositoryException exc)
            {
                if (this.HandleDependencyException(exc))
                {
                    return new List<IDbObjectModel>();
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns true only when the inner exception is an OperationCanceledException. A database
        /// error nested inside that is shown to the user. Every other case, including a
        /// cancellation without a database error, is traced instead.
        /// </summary>
        private bool HandleDependencyException(Exception exc)
        {
            bool cancelled = exc.InnerException is OperationCanceledException;
            if (cancelled && exc.InnerException.InnerException is DbException)
            {
                ServiceManager.Messages.ShowError(null, exc.InnerException.InnerException);
                return cancelled;
            }
            ServiceManager.TraceException(null, exc);
            return cancelled;
        }

        public void Dispose()
        {
            // Each cached repository is cast straight to IDisposable, so every entry is expected
            // to implement it.
            foreach (KeyValuePair<string, IObjectRepository> pair in subRepositories)
            {
                ((IDisposable)pair.Value).Dispose();
            }
            _connectionService.ConnectionRemoved -= OnSubRepositoryRemoved;
        }
	}
}
