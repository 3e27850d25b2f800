/*
 * Loads database objects from one source (the live server, the local project folder or the remote
 * source folder) into a loader kept in the task scope, and reuses that loader on later runs.
 * Execute connects a shared error handler to the scope's error provider and the cancellation
 * token, then finds or builds the loader for the chosen side and runs it with that side's progress
 * tracker. It then clears the matching cached data in the context. Both factory methods build
 * repositories that report to the same error handler, which is how Execute learns about load
 * errors afterwards.
 */
using App.ErrorHandling;
using App.Services;
using App.SourceControl;
using App.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.Shell;
using System;
using System.IO;
using System.Threading;
namespace RepositorySourceLoading
{
	internal class RepositorySourceTask : TaskBase
	{
		/// <summary>
		/// Carries progress values and the cancellation token into a loader. Its message, start and
		/// finish calls do nothing, so no progress text is produced.
		/// </summary>
		private class ProgressTracker : IProgress
		{
			private int m_currentValue;

			private int m_maxValue;

			private int m_startValue;

			private CancellationToken m_cancellationToken;

			public int CurrentValue
			{
				get
				{
					return this.m_currentValue;
				}
				set
				{
					this.m_currentValue = value;
				}
			}

			public int MaxValue
			{
				get
				{
					return this.m_maxValue;
				}
				set
				{
					this.m_maxValue = value;
				}
			}

			public int StartValue
			{
				get
				{
					return this.m_startValue;
				}
				set
				{
					this.m_startValue = value;
				}
			}

			public CancellationToken CancellationToken
			{
				get
				{
					return this.m_cancellationToken;
				}
				set
				{
					this.m_cancellationToken = value;
				}
			}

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

		/// <summary>
		/// There is one tracker per side, so each loader keeps its own tracker. Only the token is
		/// refreshed before each run.
		/// </summary>
		private RepositorySourceTask.ProgressTracker m_sessionProgress;

		private RepositorySourceTask.ProgressTracker m_localProgress;

		private RepositorySourceTask.ProgressTracker m_remoteProgress;

		/// <summary>
		/// Passed into every repository's options, so errors raised while loading are collected
		/// here and checked at the end of Execute.
		/// </summary>
		private ErrorHandler m_errorHandler;

		private ComparisonSide m_sourceKind;

		public RepositorySourceTask(TaskContext context, ServiceContext services) : base(context, services)
		{
			this.m_sessionProgress = new RepositorySourceTask.ProgressTracker();
			this.m_localProgress = new RepositorySourceTask.ProgressTracker();
			this.m_remoteProgress = new RepositorySourceTask.ProgressTracker();
			this.m_errorHandler = new ErrorHandler();
		}

		public ComparisonSide GetSourceKind()
		{
			return this.m_sourceKind;
		}

		public void SetSourceKind(ComparisonSide value)
		{
			this.m_sourceKind = value;
		}

		protected override void Execute(CancellationToken cancellationToken)
		{
			IServerInformation serverInformation = this.GetContext().GetDatabaseFolderInfo().GetConnection().ServerInformation;
			this.m_errorHandler.SetErrorProvider(this.GetScope().GetErrorProvider());
			this.m_errorHandler.SetCancelToken(cancellationToken);
			// Clears errors from a previous run; without this, an earlier failure would make this
			// run throw as well.
			this.m_errorHandler.ResetErrors();
			switch (this.GetSourceKind())
			{
				case ComparisonSide.Server:
					this.m_sessionProgress.CancellationToken = cancellationToken;
					// The Server loader is built only when the scope has none, so later runs reuse
					// it and its repository.
					if (this.GetScope().GetReader() == null)
					{
						this.GetScope().SetReader(this.CreateLocalProjectRepository(this.GetScope().GetContainer(), serverInformation));
					}
					this.GetScope().GetReader().Execute(this.m_sessionProgress);
					// Each side clears a different context entry after loading: local objects for
					// Server, local dependencies for LocalFolder and remote dependencies for
					// RemoteFolder.
					this.GetContext().SetLocalObjectCollection(null);
					cancellationToken.ThrowIfCancellationRequested();
					break;
				case ComparisonSide.LocalFolder:
					this.m_localProgress.CancellationToken = cancellationToken;
					if (this.GetScope().GetWriter() == null)
					{
						this.GetScope().SetWriter(this.CreateDatabaseProjectFolderRepository(this.GetScope().GetContainer(), serverInformation, this.GetSourceKind()));
					}
					this.GetScope().GetWriter().Execute(this.m_localProgress);
					this.GetContext().SetLocalDependencies(null);
					cancellationToken.ThrowIfCancellationRequested();
					break;
				case ComparisonSide.RemoteFolder:
					this.m_remoteProgress.CancellationToken = cancellationToken;
					if (this.GetScope().GetComparer() == null)
					{
						this.GetScope().SetComparer(this.CreateDatabaseProjectFolderRepository(this.GetScope().GetContainer(), serverInformation, this.GetSourceKind()));
					}
					this.GetScope().GetComparer().Execute(this.m_remoteProgress);
					this.GetContext().SetRemoteDependencies(null);
					cancellationToken.ThrowIfCancellationRequested();
					break;
				default:
					throw new NotImplementedException("Repository is not supported");
			}
			// Load errors collected by the handler end the task as a cancellation rather than a
			// failure, and only after the side's loader has returned.
			if (this.m_errorHandler.GetHasErrors())
			{
				throw new OperationCanceledException();
			}
			cancellationToken.ThrowIfCancellationRequested();
		}

		/// <summary>
		/// The "ServerSource" connection wraps the folder info's connection and database name. The
		/// mapper reads through the source-control reader provider, and the repository is wrapped
		/// in a DbObjectSource with no database name.
		/// </summary>
		private IObjectLoader CreateLocalProjectRepository(IIocContainer container, IServerInformation serverInformation)
		{
			IDbObjectSourceConnection connection = this.GetScope().GetContainer().Resolve<IDbObjectSourceConnection>("ServerSource", new object[]
			{
				this.GetContext().GetDatabaseFolderInfo().GetConnection(),
				this.GetContext().GetDatabaseFolderInfo().Database
			});
			RepositoryOptions options = new RepositoryOptions(connection)
			{
				DetectDependencies = true,
				ErrorHandler = this.m_errorHandler
			};
			IObjectRepository objectRepository = container.Resolve<IObjectRepository>(new object[]
			{
				options
			});
			IServerObjectMapper serverObjectMapper = container.Resolve<IServerObjectMapper>(new object[]
			{
				connection
			});
			serverObjectMapper.ReaderProvider = container.Resolve<IServerReaderProvider>("SourceControlServerReaderProvider", new object[0]);
			objectRepository.Mapper = serverObjectMapper;
			return new DbObjectSource(container, objectRepository, serverInformation, null);
		}

		private IObjectLoader CreateDatabaseProjectFolderRepository(IIocContainer container, IServerInformation serverInformation, ComparisonSide sourceKind)
		{
			string database = this.GetContext().GetDatabaseFolderInfo().Database;
			// LocalFolder reads from the options' DatabaseFolderPath. Every other side, here
			// RemoteFolder, reads from the folder info's SourceFolderPath.
			string path = (sourceKind == ComparisonSide.LocalFolder) ? this.GetContext().Options.DatabaseFolderPath : this.GetContext().GetDatabaseFolderInfo().SourceFolderPath;
			IDbObjectSourceConnection dbObjectSourceConnection = this.GetScope().GetContainer().Resolve<IDbObjectSourceConnection>("FolderSource", new object[]
			{
				new DirectoryInfo(path)
			});
			// Default owners and the initial server must be on the connection before the
			// repository options are built from it.
			this.SetConnectionDefaultOwners(dbObjectSourceConnection, path, database);
			RepositoryOptions options = new RepositoryOptions(dbObjectSourceConnection)
			{
				DetectDependencies = true,
				ErrorHandler = this.m_errorHandler
			};
			IObjectRepository objectRepository = container.Resolve<IObjectRepository>(new object[]
			{
				options
			});
			objectRepository.Mapper = container.Resolve<IObjectMapper>("FolderMapper", new object[]
			{
				dbObjectSourceConnection
			});
			return new DbObjectSource(container, objectRepository, serverInformation, database);
		}

		/// <summary>
		/// Adds what the script folder cannot supply. The database name becomes the default
		/// database owner. The server's default schema becomes the default schema owner when the
		/// server reports one. The collation comes from the real database, whose object is created
		/// over the live connection.
		/// </summary>
		private void SetConnectionDefaultOwners(IDbObjectSourceConnection connection, string rootDir, string dbName)
		{
			IDataConnectionSupport dataConnection = this.GetContext().GetDatabaseFolderInfo().GetConnection();
			connection.DefaultOwners.Add(DbObjectType.Database, dbName);
			// A server without the DefaultSchema property gets no schema owner.
			if (dataConnection.ServerInformation.IsPropertySupported("DefaultSchema"))
			{
				connection.DefaultOwners.Add(DbObjectType.Schema, (string)dataConnection.ServerInformation.GetProperty("DefaultSchema", new object[0]));
			}
			ISchemaObjectNameConverter schemaObjectNameConverter = ServiceManager.GetContainer(dataConnection.Provider).Resolve<ISchemaObjectNameConverter>();
			IDatabase database = (IDatabase)dataConnection.CreateObjectByType(schemaObjectNameConverter.Validate(dbName, (ValidateOptions)40), true, true, true, null, new string[]
			{
				"Database"
			});
			Devart.SytaTor.DbObjectModels.ServerModel initialServer = new Devart.SytaTor.DbObjectModels.ServerModel(null)
			{
				CollationName = database.CollationName
			};
			connection.InitialServer = initialServer;
		}
	}
}
