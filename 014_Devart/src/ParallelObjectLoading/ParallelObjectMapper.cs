/*
 * Builds database object models from the text buffers of an object-source session, running one
 * build per buffer in parallel. Load opens the session if needed and walks its buffers. For each
 * buffer it resolves a builder on the calling thread and queues that builder's Build on a
 * scheduler shared by every instance. Results are appended under a lock into one list, and Load
 * blocks until every task ends before closing a session it opened itself. LoadUp and Save are not
 * supported.
 */
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ScriptSupport;
using Devart.Shell;
using ObjectSourceModels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using Wintellect.PowerCollections;

namespace ParallelObjectLoading {
	internal class ParallelObjectMapper : IObjectMapper {
		ObjectSourceSession source;

		IIocContainer container;

		/// <summary>
		/// Static, so all Load calls in the process share one cap of ProcessorCount - 1 concurrent
		/// builds, with a minimum of 1: 8 cores allow 7 builds, 1 core allows 1.
		/// </summary>
		static readonly LimitedConcurrencyLevelTaskScheduler lcts;

		static ParallelObjectMapper() {
			lcts = new LimitedConcurrencyLevelTaskScheduler(Math.Max(Environment.ProcessorCount - 1, 1));
		}

		public ParallelObjectMapper(IIocContainer container, IDbObjectSourceConnection connection) {
			Guard.ArgumentNotNull(connection, "connection");

			// The direct cast below throws InvalidCastException for any connection that is not an
			// ObjectSourceSession.
			if (connection.DefaultOwners == null || connection.DefaultOwners.Count == 0) {
				throw new ArgumentException("Value of connection.DefaultOwners cannot be null or empty!");
			}

			this.container = container;
			this.source = (ObjectSourceSession) connection;
		}

		public IList<IDbObjectModel> Load(IPropertiesCache cache, RepositoryOptions options, IProgress progress = null) {
			BigList<IDbObjectModel> result = new BigList<IDbObjectModel>();
			// Lets the finally block close the session only when this call opened it.
			bool isOpened = source.IsOpened;
			if (!isOpened) {
				source.Open();
			}
			try {
				if (progress != null) {
					progress.MaxValue = source.GetTextBufferCount();
				}

				int index = 1;
				var tasks = new List<Task>();
				while (source.MoveNextTextBuffer()) {
					if (progress != null) {
						progress.CancellationToken.ThrowIfCancellationRequested();
						progress.SetMessage(string.Format(ScriptSupportSR.FolderMapperParsingProcess, source.GetCurrentPath()));
					}

					// Resolved before the task is queued, while the session is positioned on the
					// current buffer.
					ScriptObjectBuilder objectBuilder = container.Resolve<ScriptObjectBuilder>(container, options);
					tasks.Add(Task.Factory.StartNew(() => {
						if (progress != null) {
							progress.CancellationToken.ThrowIfCancellationRequested();
						}
						IList<IDbObjectModel> models = objectBuilder.Build(cache);
						// Tasks run concurrently, so the list is only touched under this lock;
						// models land in completion order, not buffer order.
						lock (result) {
							result.AddRange(models);
							if (progress != null) {
								// The closure shares one counter, and it is advanced only under
								// the lock, so three buffers report 1, 2 and 3 in completion
								// order.
								progress.CurrentValue = index++;
							}
						}
					},
						progress == null ? CancellationToken.None : progress.CancellationToken,
						TaskCreationOptions.None,
						lcts
					));
				}
				// A cancellation or a failed build surfaces here as an AggregateException, and the
				// finally block still runs.
				Task.WaitAll(tasks.ToArray());
			}
			finally {
				if (!isOpened) {
					source.Close();
				}
			}
			return result;
		}

		public IList<IDbObjectModel> LoadUp(IList<ModelLoadUpInfo> forLoad, IPropertiesCache cache, RepositoryOptions options, IProgress progress = null)
		{
			throw new NotSupportedException();
		}

		public void Save(IList<IDbObjectModel> forSave, IList<IDbObjectModel> forRemove = null)
		{
			throw new NotSupportedException();
		}
	}
}
