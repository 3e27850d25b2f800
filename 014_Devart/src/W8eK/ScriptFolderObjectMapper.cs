/*
 * Loads database object models from a u8ef source by creating one ScriptObjectBuilder per step of
 * the source and collecting what each builder builds. A lazy iterator opens and closes the source,
 * so it stays open only while Load consumes builders in a parallel loop. Only loading is
 * supported; LoadUp and Save throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ScriptSupport;
using Devart.Shell;
using Devart.SytaTor.Utils;

namespace W8eK
{
    internal class ScriptFolderObjectMapper : IObjectMapper
    {
        private readonly IIocContainer container;
        private readonly u8ef source;

        public ScriptFolderObjectMapper(IIocContainer container, u8ef source)
        {
            this.container = container;
            this.source = source;
        }

        public IList<IDbObjectModel> Load(IPropertiesCache propertiesCache, RepositoryOptions options, IProgress progress = null)
        {
            return Load(Get(options), progress, propertiesCache);
        }

        /// <summary>
        /// As an iterator, Open runs when enumeration starts and the finally closes the source when
        /// enumeration finishes or its enumerator is disposed.
        /// </summary>
        private IEnumerable<ScriptObjectBuilder> Get(RepositoryOptions options)
        {
            source.Open();
            try
            {
                // One builder is resolved, with the container and options as arguments, for each
                // true result of E8ec.
                while (source.E8ec())
                    yield return container.Resolve<ScriptObjectBuilder>(container, options);
            }
            finally
            {
                source.Close();
            }
        }

        public IList<IDbObjectModel> LoadUp(IList<ModelLoadUpInfo> infos, IPropertiesCache propertiesCache,
            RepositoryOptions options, IProgress progress = null)
        {
            throw new NotSupportedException();
        }

        public void Save(IList<IDbObjectModel> models, IList<IDbObjectModel> modelsOld = null)
        {
            throw new NotSupportedException();
        }
        private IList<IDbObjectModel> Load(IEnumerable<ScriptObjectBuilder> builders, IProgress progress, IPropertiesCache cache)
        {
            List<IDbObjectModel> list = new List<IDbObjectModel>();
            // Uses all processors but one, and at least one: 8 give 7 workers, 1 gives 1. Build is
            // called inside the lock, so builds run one at a time; only Reset runs outside it.
            Parallel.ForEach(builders, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(Environment.ProcessorCount - 1, 1) }, delegate (ScriptObjectBuilder builder)
            {
                // Cancellation throws from the loop body and ends the loop; no list is returned.
                progress?.CancellationToken.ThrowIfCancellationRequested();
                lock (list)
                {
                    list.AddRange(builder.Build(cache));
                }
                builder.Reset();
            });
            // The order of the models follows the order in which workers took the lock.
            List<IDbObjectModel> list2 = new List<IDbObjectModel>();
            list2.AddRange(list);
            return list2;
        }
    }
}
