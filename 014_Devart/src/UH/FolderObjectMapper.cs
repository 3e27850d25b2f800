/*
 * Loads database object models from a folder connection by walking its files and building each
 * file's models in parallel. Load opens the connection only if it was closed and resolves a
 * ScriptObjectBuilder on the calling thread after each MoveNext. It queues each build on one
 * static scheduler that every instance shares, merges the results under a lock, and closes the
 * connection in finally. IsOutdated reports the connection's watcher state, and LoadUp and Save
 * throw NotSupportedException.
 */
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ScriptSupport;
using Devart.ComponentModel;
using System;
using System.Collections.Generic;
using Devart.Shell;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;

namespace UH
{
    internal class FolderObjectMapper : IOutdateableMapper
    {
        private readonly FolderScriptSourceConnection connection;
        private readonly IIocContainer container;

        static FolderObjectMapper()
        {
            // Leaves one core free but never drops to zero: 8 processors allow 7 concurrent
            // builds, and 1 processor allows 1.
            scheduler = new LimitedConcurrencyLevelTaskScheduler(Math.Max(Environment.ProcessorCount - 1, 1));
        }
        private static readonly LimitedConcurrencyLevelTaskScheduler scheduler;

        public FolderObjectMapper(IIocContainer container, IDbObjectSourceConnection connection)
        {
            Argument.VerifyNotNull(connection, "connection");
            // A FolderScriptSourceConnection starts with an empty DefaultOwners, so owners must be
            // added before it is passed in. A connection of any other type fails the cast below
            // with InvalidCastException.
            if ((connection.DefaultOwners == null) || (connection.DefaultOwners.Count == 0))
                throw new ArgumentException("Value of connection.DefaultOwners cannot be null or empty!");
            this.container=container;
            this.connection=(FolderScriptSourceConnection)connection;
        }

        public bool IsOutdated
        {
            get
            {
                return connection.IsOutdated;
            }
        }

        public IList<IDbObjectModel> Load(IPropertiesCache properties, RepositoryOptions options,
            IProgress progress = null)
        {
            var result = new List<IDbObjectModel>();

            // Keeping the prior state lets a caller's already open connection stay open; only a
            // connection opened here is closed in finally.
            var isOpened = connection.IsOpened;
            if (!isOpened) connection.Open();

            try
            {
                if (progress != null)
                    progress.MaxValue = connection.Count;

                int step = 1;
                List<Task> _tasks = new List<Task>();

                while (connection.MoveNext())
                {
                    if (progress != null)
                    {
                        progress.CancellationToken.ThrowIfCancellationRequested();
                        progress.SetMessage(string.Format(ScriptSupportSR.FolderMapperParsingProcess, connection.Name));
                    }
                    // The builder is resolved before MoveNext advances again and is captured per
                    // iteration, so each task works on its own builder.
                    var builder = container.Resolve<ScriptObjectBuilder>(container, options);

                    _tasks.Add(Task.Factory.StartNew(() =>
                    {
                        if (progress != null)
                            progress.CancellationToken.ThrowIfCancellationRequested();

                        IList<IDbObjectModel> mims = builder.Build(properties);
                        lock (result)
                        {
                            result.AddRange(mims);
                            // step is shared and only incremented under the lock, so progress
                            // counts finished builds in completion order: three files report 1, 2
                            // and 3, whichever file finishes first.
                            if (progress != null)
                                progress.CurrentValue = step++;
                        }

                        builder.Reset();

                    }, progress?.CancellationToken ?? System.Threading.CancellationToken.None,
                    TaskCreationOptions.None, scheduler));
                }

                // Blocks until every build ends. A cancellation or a build failure then surfaces
                // as an AggregateException, and the finally still closes the connection.
                Task.WaitAll(_tasks.ToArray());
            }
            finally
            {
                if (!isOpened) connection.Close();
            }
            return result;
        }

        #region IMapper Members

        public IList<IDbObjectModel> LoadUp(IList<ModelLoadUpInfo> parents, IPropertiesCache properties, RepositoryOptions options, IProgress progress = null)
        {
            throw new NotSupportedException();
        }

        public void Save(IList<IDbObjectModel> models, IList<IDbObjectModel> imports = null)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
