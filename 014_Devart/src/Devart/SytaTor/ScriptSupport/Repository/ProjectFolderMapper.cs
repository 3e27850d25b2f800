/*
 * Builds object models from every file of a folder repository in parallel. Load opens the
 * repository only if it is closed, and creates a builder per file on the calling thread. Each
 * build runs on a shared scheduler, and results merge under a lock. The caller waits for all
 * builds, and the repository is closed again only if Load opened it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using Devart.Common;
using Devart.SytaTor.Repository;
using Devart.Shell;
using Devart.SytaTor.ScriptSupport.Parsing;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.ScriptSupport.Repository
{
	internal class ProjectFolderMapper : IOutdateableMapper
	{
		private readonly FolderRepository repository;
		private IIocContainer container;
		/// <summary>
		/// Shared by all instances, allowing one fewer task than processors but at least one: eight
		/// cores allow seven.
		/// </summary>
		private static readonly LimitedConcurrencyLevelTaskScheduler scheduler = 
			new LimitedConcurrencyLevelTaskScheduler(Math.Max(Environment.ProcessorCount - 1, 1));

		public ProjectFolderMapper(IIocContainer container, IDbObjectSourceConnection connection)
		{
			Guard.ArgumentNotNull(connection, "connection");
			if (connection.DefaultOwners == null || connection.DefaultOwners.Count == 0)
			{
				throw new ArgumentException("Value of connection.DefaultOwners cannot be null or empty!");
			}
			
			this.container = container;
			// The connection must actually be a FolderRepository; otherwise the cast throws.
			this.repository = (FolderRepository)connection;
		}

		public bool IsOutdated
		{
			get { return repository.IsOutdated; }
		}

		public IList<IDbObjectModel> Load(IPropertiesCache properties, RepositoryOptions options, IProgress progress = null)
		{
			List<IDbObjectModel> models = new List<IDbObjectModel>();
			bool repositoryOpened = this.repository.IsOpened;
			if (!repositoryOpened)
				this.repository.Open();
			try
			{
				if(progress != null)
					progress.MaxValue = repository.Count();

				// Shared by all tasks and incremented only under the lock, so progress counts
				// builds in completion order.
				int index = 1;
				List<Task> tasks = new List<Task>();
				while (this.repository.Next())
				{
					if (progress != null)
					{
						progress.CancellationToken.ThrowIfCancellationRequested();
						progress.SetMessage(string.Format(ScriptSupportSR.FolderMapperParsingProcess, this.repository.CurrentTitle()));
					}
					ScriptObjectBuilder builder = container.Resolve<ScriptObjectBuilder>(container, options);
					tasks.Add(Task.Factory.StartNew(() =>
					{
						if(progress != null)
							progress.CancellationToken.ThrowIfCancellationRequested();
	
						IList<IDbObjectModel> builtModels = builder.Build(properties);
						lock (models)
						{
							models.AddRange(builtModels);
							if (progress != null) progress.CurrentValue = index++;
						}
						builder.Reset();
					}, progress != null ? progress.CancellationToken : CancellationToken.None, TaskCreationOptions.None, scheduler));
				}

				// Failures or cancellation in any task surface here as an AggregateException.
				Task.WaitAll(tasks.ToArray());
			}
			finally
			{
				if (!repositoryOpened)
				{
					repository.Close();
				}
			}
			return models;
		}

		public IList<IDbObjectModel> LoadUp(IList<ModelLoadUpInfo> models, IPropertiesCache properties, RepositoryOptions options, IProgress progress = null)
		{
			throw new NotSupportedException();
		}

		public void Save(IList<IDbObjectModel> models, IList<IDbObjectModel> oldModels = null)
		{
			throw new NotSupportedException();
		}
	}
}
