/*
 * Builds database object models from every script file of a folder-backed source, parsing files in
 * parallel on one scheduler that all instances share. Load walks the source's file cursor on the
 * calling thread and resolves a builder from the container for each file. It queues that builder's
 * Build call as a task and then waits for all tasks, merging their models into one list under a
 * lock. The source is opened and closed by Load only when it was not already open. Only loading is
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;

using Devart;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ScriptSupport;
using Devart.Shell;

using Wintellect.PowerCollections;

namespace SoA2 {
	internal class FolderObjectMapper : IObjectMapper {
		FolderScriptSource source;

		IIocContainer container;

		/// <summary>
		/// Shared by every mapper so that concurrent loads together never use more workers than its
		/// limit allows.
		/// </summary>
		static readonly LimitedConcurrencyLevelTaskScheduler scheduler;

		static FolderObjectMapper() {
			// Leaves one core free, but never goes below one: 8 processors give 7 workers, and 1
			// processor gives 1.
			scheduler = new LimitedConcurrencyLevelTaskScheduler(Math.Max(Environment.ProcessorCount - 1, 1));
		}

		public FolderObjectMapper(IIocContainer f, IDbObjectSourceConnection n) {
			Guard.ArgumentNotNull(n, "connection");
			if (n.DefaultOwners == null || n.DefaultOwners.Count == 0) {
				throw new ArgumentException("Value of connection.DefaultOwners cannot be null or empty!");
			}
			container = f;
			// The cast throws InvalidCastException for any connection that is not a
			// FolderScriptSource.
			source = (FolderScriptSource)n;
		}

		public IList<IDbObjectModel> Load(IPropertiesCache f, RepositoryOptions n, IProgress o = null) {
			BigList<IDbObjectModel> results = new BigList<IDbObjectModel>();
			// Remembers whether the caller opened the source, so that the finally block closes it
			// only if Load opened it here.
			bool isOpened = source.IsOpened;
			if (!isOpened) {
				source.Open();
			}
			try {
				if (o != null) {
					o.MaxValue = source.GetFileCount();
				}
				// Shared by every task closure and only incremented inside the lock on results, so
				// progress values stay sequential even though tasks finish in any order.
				int counter = 1;
				List<Task> list = new List<Task>();
				while (source.MoveNextFile()) {
					if (o != null) {
						o.CancellationToken.ThrowIfCancellationRequested();
						o.SetMessage(string.Format(ScriptSupportSR.FolderMapperParsingProcess, source.GetCurrentRelativePath()));
					}
					ScriptObjectBuilder builder = container.Resolve<ScriptObjectBuilder>(container, n);
					list.Add(Task.Factory.StartNew(delegate {
						if (o != null) {
							o.CancellationToken.ThrowIfCancellationRequested();
						}
						IList<IDbObjectModel> collection = builder.Build(f);
						// Tasks finish in any order, so the models are grouped per file but the
						// files need not appear in cursor order.
						lock (results) {
							results.AddRange(collection);
							if (o != null) {
								o.CurrentValue = counter++;
							}
						}
					}, o?.CancellationToken ?? CancellationToken.None, TaskCreationOptions.None, scheduler));
				}
				// A faulted task, or one cancelled through the token, makes WaitAll throw an
				// AggregateException before the results are returned.
				Task.WaitAll(list.ToArray());
			}
			finally {
				if (!isOpened) {
					source.Close();
				}
			}
			return results;
		}

		public IList<IDbObjectModel> LoadUp(IList<ModelLoadUpInfo> f, IPropertiesCache n, RepositoryOptions o, IProgress p = null) {
			throw new NotSupportedException();
		}

		public void Save(IList<IDbObjectModel> f, IList<IDbObjectModel> n = null) {
			throw new NotSupportedException();
		}
	}
}
