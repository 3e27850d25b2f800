/*
 * Reloads one of three object repositories, chosen by RepositorySourceType: database, database
 * folder or source folder. The repository is created on first use and stored on Properties. After
 * each fill, the matching cached dependency set on SourceControlModel is cleared so it is rebuilt
 * later. Errors collected during the fill abort the run with OperationCanceledException. Folder
 * repositories read from a directory and are given default database and schema owners plus the
 * live database's collation. Each source has its own progress handler and error target, and the
 * target is reset on every run.
 */
using System;
using System.IO;
using System.Threading;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Describe;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
    internal class RefreshRepositoryAlgorithmItem : AlgorithmItem
    {
        /// <summary>
        /// The progress handlers only carry the cancellation token into Fill; their message methods
        /// do nothing.
        /// </summary>
        private readonly ProgressHandler progressHandlerDatabaseObjects = new ProgressHandler();
        private readonly ProgressHandler progressHandlerDatabaseFolderObjects = new ProgressHandler();
        private readonly ProgressHandler progressHandlerSourceFolderObjects = new ProgressHandler();
        private SourceControlErrorTarget errorsDatabaseObjects = new SourceControlErrorTarget();
        private SourceControlErrorTarget errorsDatabaseFolderObjects = new SourceControlErrorTarget();
        private SourceControlErrorTarget errorsSourceFolderObjects = new SourceControlErrorTarget();

        public RefreshRepositoryAlgorithmItem(SourceControlModel sourceControlModel, SourceControlProperties properties)
			: base(sourceControlModel, properties)
		{
		}

		/// <summary>
		/// Must be Database, DatabaseFolder or SourceFolder. Any other value throws
		/// NotImplementedException.
		/// </summary>
		public DataSourceType RepositorySourceType { get; set; }

		protected override void ExecuteInternal(CancellationToken cancellationToken)
		{
			// Passed to any repository created below.
			IServerInformation serverInformation = SourceControlModel.Link.GetConnection().ServerInformation;

			switch (RepositorySourceType)
			{
				case DataSourceType.Database:

					progressHandlerDatabaseObjects.CancellationToken = cancellationToken;
					// Resets the error target before filling, so errors from a previous run are
					// not counted again.
					PrepareErrorProvider(errorsDatabaseObjects, cancellationToken);

					// The repository is built once and reused; later runs only call Fill again.
					if (Properties.DatabaseRepository == null)
					{
						Properties.DatabaseRepository = CreateDatabaseRepository(Properties.Container, serverInformation, errorsDatabaseObjects);
					}
					Properties.DatabaseRepository.Fill(progressHandlerDatabaseObjects);
					// Clearing the cached dependencies makes GetDependentObjectsAlgorithm rebuild
					// them against the freshly filled objects.
					SourceControlModel.DatabaseDependencies = null;

					// Cancellation is checked before collected errors, so a cancelled fill stops
					// here first.
					cancellationToken.ThrowIfCancellationRequested();
					CheckForErrors(errorsDatabaseObjects);
					
					break;

				case DataSourceType.DatabaseFolder:

					progressHandlerDatabaseFolderObjects.CancellationToken = cancellationToken;
					PrepareErrorProvider(errorsDatabaseFolderObjects, cancellationToken);

					if (Properties.DatabaseFolderRepository == null)
					{
						// Passing RepositorySourceType makes the helper read
						// Options.DatabaseFolderPath rather than the source-folder path.
						Properties.DatabaseFolderRepository = CreateDatabaseFolderOrSourceFolderRepository(Properties.Container, serverInformation, RepositorySourceType, errorsDatabaseFolderObjects);
					}
					Properties.DatabaseFolderRepository.Fill(progressHandlerDatabaseFolderObjects);
					SourceControlModel.DatabaseFolderDependencies = null;

					cancellationToken.ThrowIfCancellationRequested();
					CheckForErrors(errorsDatabaseFolderObjects);

					break;

				case DataSourceType.SourceFolder:

					progressHandlerSourceFolderObjects.CancellationToken = cancellationToken;
					PrepareErrorProvider(errorsSourceFolderObjects, cancellationToken);

					if (Properties.SourceFolderRepository == null)
					{
						Properties.SourceFolderRepository = CreateDatabaseFolderOrSourceFolderRepository(Properties.Container, serverInformation, RepositorySourceType, errorsSourceFolderObjects);
					}
					Properties.SourceFolderRepository.Fill(progressHandlerSourceFolderObjects);

					SourceControlModel.SourceFolderDependencies = null;

					cancellationToken.ThrowIfCancellationRequested();
					CheckForErrors(errorsSourceFolderObjects);

					break;

				default:
					throw new NotImplementedException("Repository is not supported");
			} 

			// Final cancellation check after whichever repository was refreshed.
			cancellationToken.ThrowIfCancellationRequested();
		}

		/// <summary>
		/// Connects the target to the shared ErrorProvider and clears its earlier errors.
		/// </summary>
		private void PrepareErrorProvider(SourceControlErrorTarget errorTarget, CancellationToken cancellationToken)
		{
			errorTarget.ErrorProvider = Properties.ErrorProvider;
			errorTarget.CancellationToken = cancellationToken;
			errorTarget.ResetErrors();
		}

		/// <summary>
		/// Fill errors are reported as OperationCanceledException, so callers see the same
		/// exception type as a user cancellation.
		/// </summary>
		private void CheckForErrors(SourceControlErrorTarget errorTarget)
		{
			if (errorTarget.HasErrors)
				throw new OperationCanceledException();
		}

		/// <summary>
		/// Builds a repository that reads objects from the server through a "ServerSource"
		/// connection to the linked database. Dependency detection is on. The mapper's reader
		/// provider is replaced by the "SourceControlServerReaderProvider" registration. Unlike the
		/// folder variant, no database name is passed to SourceControlRepository.
		/// </summary>
		private ISourceControlRepository CreateDatabaseRepository(IIocContainer container, IServerInformation information, SourceControlErrorTarget errorTarget)
		{
			IDbObjectSourceConnection sourceConnection = Properties.Container.Resolve<IDbObjectSourceConnection>("ServerSource",
				SourceControlModel.Link.GetConnection(), SourceControlModel.Link.Database);

			RepositoryOptions repositoryOptions = new RepositoryOptions(sourceConnection)
			{
				DetectDependencies = true,
				ErrorHandler = errorTarget
			};

			IObjectRepository repository = container.Resolve<IObjectRepository>(repositoryOptions);

			IServerObjectMapper mapper = container.Resolve<IServerObjectMapper>(sourceConnection);
			mapper.ReaderProvider = container.Resolve<IServerReaderProvider>("SourceControlServerReaderProvider");
			repository.Mapper = mapper;

			return new SourceControlRepository(container, repository, information, null);
		}

		private ISourceControlRepository CreateDatabaseFolderOrSourceFolderRepository(IIocContainer container, IServerInformation information, DataSourceType sourceType, SourceControlErrorTarget errorTarget)
		{
			string databaseName = SourceControlModel.Link.Database;
			// DatabaseFolder uses Options.DatabaseFolderPath; every other source type uses the
			// link's SourceFolderPath.
			string folderName = sourceType == DataSourceType.DatabaseFolder ? SourceControlModel.Options.DatabaseFolderPath : SourceControlModel.Link.SourceFolderPath;

			IDbObjectSourceConnection sourceConnection = Properties.Container.Resolve<IDbObjectSourceConnection>("FolderSource", new DirectoryInfo(folderName));

			// Owners and the initial server model must be set on the connection before the
			// repository reads from it.
			PrepareSourceConnection(container, sourceConnection, folderName, databaseName);

			RepositoryOptions repositoryOptions = new RepositoryOptions(sourceConnection)
			{
				DetectDependencies = true,
				ErrorHandler = errorTarget
			};

			IObjectRepository repository = container.Resolve<IObjectRepository>(repositoryOptions);
			repository.Mapper = container.Resolve<IObjectMapper>("FolderMapper", sourceConnection);

			return new SourceControlRepository(container, repository, information, databaseName);
		}

		private void PrepareSourceConnection(IIocContainer container, IDbObjectSourceConnection sourceConnection, string folderName, string databaseName)
		{
			IDataConnectionSupport connection = SourceControlModel.Link.GetConnection();

			// Scripts without an explicit owner are attributed to the linked database and, below,
			// to the server's default schema when it reports one.
			sourceConnection.DefaultOwners.Add(DbObjectType.Database, databaseName);

			if (connection.ServerInformation.IsPropertySupported("DefaultSchema"))
			{
				sourceConnection.DefaultOwners.Add(DbObjectType.Schema, (string)connection.ServerInformation.GetProperty("DefaultSchema"));
			}

			ISchemaObjectNameConverter converter = ServiceManager.GetContainer(connection.Provider).Resolve<ISchemaObjectNameConverter>();
			// The name is uppercased and unquoted before lookup.
			string validatedName = converter.Validate(databaseName, ValidateOptions.Uppercase | ValidateOptions.Unquote);
			// Loads the live database object so its collation can be copied onto the folder's
			// server model.
			IDatabase sourceDatabase = (IDatabase)connection.CreateObjectByType(validatedName, true, true, true, null, new[] { "Database" });

			// The folder objects receive a server model carrying the real database collation, so
			// they are read under the same collation as the server objects.
			var serverModel = (DbObjectModels.ServerModel)container.Resolve<IServerReaderProvider>("ServerReaderProvider").GetServerModel(null);
			serverModel.CollationName = sourceDatabase.CollationName;
			sourceConnection.InitialServer = serverModel;
		}

		/// <summary>
		/// A minimal IProgress: it stores values and the cancellation token, and its messaging and
		/// start or finish calls do nothing.
		/// </summary>
		private class ProgressHandler : IProgress
		{
			public int CurrentValue { get; set; }

			public int MaxValue { get; set; }

			public int StartValue { get; set; }

			public CancellationToken CancellationToken { get; set; }

			public void FinishProgress()
			{
			}

			public void SetMessage(string message)
			{
			}

			public void SetMessage(Exception exception)
			{
			}

			public void StartProgress(string message)
			{
			}
		}
	}
}
