/*
 * Builds database object models from a folder of SQL scripts by walking a SqlFileSource file by
 * file and parsing each file on a shared, size-limited scheduler. The constructor accepts only a
 * connection that is a SqlFileSource with at least one default owner. Load advances the source on
 * the calling thread, queues one ScriptObjectBuilder.Build task per file, waits for all of them
 * and merges their models. LoadUp and Save are not supported.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using SqlScriptFolders;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ScriptSupport;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace FolderMapping
{
	internal class FolderObjectMapper : IObjectMapper
	{
		private SqlFileSource source;

		private IIocContainer container;

		/// <summary>
		/// Shared by all instances, so concurrent Load calls together never run more parse tasks
		/// than this limit.
		/// </summary>
		private static readonly LimitedConcurrencyLevelTaskScheduler Scheduler;

		static FolderObjectMapper()
		{
			// One core is left free, with a floor of one: 8 processors give 7 workers, and 1
			// processor gives 1.
			FolderObjectMapper.Scheduler = new LimitedConcurrencyLevelTaskScheduler(Math.Max(Environment.ProcessorCount - 1, 1));
		}

		public FolderObjectMapper(IIocContainer container, IDbObjectSourceConnection connection)
		{
			Guard.ArgumentNotNull(connection, "connection");
			if (connection.DefaultOwners == null || connection.DefaultOwners.Count == 0)
			{
				throw new ArgumentException("Value of connection.DefaultOwners cannot be null or empty!");
			}
			this.container = container;
			// Any other connection type throws InvalidCastException here.
			this.source = (SqlFileSource)connection;
		}

		public IList<IDbObjectModel> Load(IPropertiesCache propertiesCache, RepositoryOptions options, IProgress progress = null)
		{
			BigList<IDbObjectModel> results = new BigList<IDbObjectModel>();
			// Remembers whether the caller had already opened the source, so the finally block
			// closes it only when Load opened it itself.
			bool isOpened = this.source.IsOpened;
			if (!isOpened)
			{
				this.source.Open();
			}
			try
			{
				if (progress != null)
				{
					progress.MaxValue = this.source.FileCount();
				}
				int fileIndex = 1;
				List<Task> list = new List<Task>();
				while (this.source.MoveToNextFile())
				{
					if (progress != null)
					{
						progress.CancellationToken.ThrowIfCancellationRequested();
						progress.SetMessage(string.Format(ScriptSupportSR.FolderMapperParsingProcess, this.source.CurrentRelativePath()));
					}
					ScriptObjectBuilder scriptObjectBuilder = this.container.Resolve<ScriptObjectBuilder>(new object[2]
					{
						this.container,
						options
					});
					list.Add(Task.Factory.StartNew(delegate
					{
						progress?.CancellationToken.ThrowIfCancellationRequested();
						IList<IDbObjectModel> models = scriptObjectBuilder.Build(propertiesCache);
						// BigList is not thread-safe and fileIndex is shared by all tasks, so both
						// are updated only under this lock. CurrentValue counts finished files, so
						// the first task to complete reports 1.
						lock (results)
						{
							results.AddRange(models);
							if (progress != null)
							{
								int num = fileIndex;
								fileIndex = num + 1;
								progress.CurrentValue = num;
							}
						}
					}, progress?.CancellationToken ?? CancellationToken.None, TaskCreationOptions.None, FolderObjectMapper.Scheduler));
				}
				// Task exceptions, including cancellation inside a task, surface here as an
				// AggregateException.
				Task.WaitAll(list.ToArray());
			}
			finally
			{
				if (!isOpened)
				{
					this.source.Close();
				}
			}
			return results;
		}

		public IList<IDbObjectModel> LoadUp(IList<ModelLoadUpInfo> infos, IPropertiesCache propertiesCache, RepositoryOptions options, IProgress progress = null)
		{
			throw new NotSupportedException();
		}

		public void Save(IList<IDbObjectModel> models, IList<IDbObjectModel> originalModels = null)
		{
			throw new NotSupportedException();
		}
	}
}
