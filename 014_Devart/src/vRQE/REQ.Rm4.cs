/*
 * Builds database object models from a connection's items in parallel and returns them as one
 * list. Load opens the connection if needed and steps through its items with KRmH. For each item
 * it resolves a fresh ScriptObjectBuilder and runs Build on a scheduler shared by every mapper
 * instance, merging the results under a lock on the result list. Load closes the connection
 * afterwards only if it opened it. LoadUp and Save throw NotSupportedException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using Devart.ComponentModel;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ScriptSupport;
using Devart.Shell;

namespace vRQE
{
    internal class ScriptFolderMapper : IOutdateableMapper
    {
        private PRm2 connection;
        private IIocContainer container;
        /// <summary>
        /// Static, so all instances share one pool, and concurrency is the processor count minus
        /// one but at least one: 8 cores allow 7 parallel builds, and 1 core allows 1.
        /// </summary>
        private static readonly LimitedConcurrencyLevelTaskScheduler Scheduler = new LimitedConcurrencyLevelTaskScheduler(Math.Max(Environment.ProcessorCount - 1, 1));
        
        public ScriptFolderMapper(IIocContainer container, IDbObjectSourceConnection connection)
        {
            Argument.VerifyNotNull(connection, "connection");
            // The connection must be non-null and have at least one default owner, and the cast
            // below throws InvalidCastException unless it is a PRm2.
            if (connection.DefaultOwners == null || connection.DefaultOwners.Count == 0)
            {
                throw new ArgumentException("Value of connection.DefaultOwners cannot be null or empty!");
            }

            this.container = container;
            this.connection = (PRm2) connection;
        }

        public bool IsOutdated => this.connection.IsOutdated;

        public IList<Devart.SytaTor.IDbObjectModel> Load(IPropertiesCache propertiesCache, RepositoryOptions options, IProgress progress = null)
        {
            var models = new List<Devart.SytaTor.IDbObjectModel>();
            var wasOpened = this.connection.IsOpened;
            if (!wasOpened)
            {
                this.connection.Open();
            }

            try
            {
                if (progress != null)
                {
                    progress.MaxValue = this.connection.wRm8();
                }

                var counter = 1;
                var tasks = new List<Task>();
                while (this.connection.KRmH())
                {
                    if (progress != null)
                    {
                        // Cancellation is checked before each item is scheduled, so no new builds
                        // are queued after a cancel.
                        progress.CancellationToken.ThrowIfCancellationRequested();
                        progress.SetMessage(string.Format(ScriptSupportSR.FolderMapperParsingProcess,
                            this.connection.uRm7()));
                    }

                    var builder = this.container.Resolve<ScriptObjectBuilder>(this.container, options);
                    tasks.Add(Task.Factory.StartNew(() =>
                    {
                        // Tasks that start after cancellation stop here, and tasks not yet started
                        // are cancelled through the token given to StartNew.
                        progress?.CancellationToken.ThrowIfCancellationRequested();
                        var list = builder.Build(propertiesCache);
                        // Merging and the counter increment share one lock, so parallel builds
                        // neither corrupt the list nor lose progress steps.
                        lock (models)
                        {
                            models.AddRange(list);
                            if (progress != null)
                            {
                                progress.CurrentValue = counter++;
                            }
                        }

                        builder.Reset();
                    }, progress?.CancellationToken ?? CancellationToken.None,
                        TaskCreationOptions.None, Scheduler));
                }

                // Waiting inside the try keeps the connection open until every build finishes, and
                // any build failure or cancellation surfaces here as an AggregateException.
                Task.WaitAll(tasks.ToArray());
            }
            finally
            {
                // A connection the caller had already opened is left open.
                if (!wasOpened)
                {
                    this.connection.Close();
                }
            }

            return models;
        }

        public IList<Devart.SytaTor.IDbObjectModel> LoadUp(IList<ModelLoadUpInfo> loadUpInfos, IPropertiesCache propertiesCache,
            RepositoryOptions options, IProgress progress = null)
        {
            throw new NotSupportedException();
        }

        public void Save(IList<Devart.SytaTor.IDbObjectModel> models, IList<Devart.SytaTor.IDbObjectModel> originalModels = null)
        {
            throw new NotSupportedException();
        }
    }
}
