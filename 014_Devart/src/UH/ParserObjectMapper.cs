/*
 * Builds models from the jN Parser in parallel. ScriptBuilderCore lazily opens it and yields a new
 * ScriptObjectBuilder each time eT returns true. Load runs each builder's Build on up to processor
 * count minus one threads and merges the results under a lock. LoadUp and Save throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ScriptSupport;
using Devart.Shell;
using System.Threading.Tasks;

namespace UH
{
    internal class ParserObjectMapper : IObjectMapper
    {
        private readonly IIocContainer container;
        private readonly jN Parser;

        public ParserObjectMapper(IIocContainer container, jN Parser)
        {
            this.container=container;
            this.Parser=Parser;
        }

        public IList<IDbObjectModel> Load(IPropertiesCache properties, RepositoryOptions options, IProgress progress = null)
        {
            List<IDbObjectModel> result = new List<IDbObjectModel>();
            // Parallel.ForEach pulls from the lazy iterator as workers free up. When it ends,
            // normally or through an exception, it disposes the iterator, and that runs the
            // finally which closes Parser.
            Parallel.ForEach(ScriptBuilderCore(options), new ParallelOptions
            {
                MaxDegreeOfParallelism = Math.Max(Environment.ProcessorCount - 1, 1)
            }, builder =>
            {
                // Cancellation is checked only before each build; a throw here or in Build reaches
                // the caller wrapped in an AggregateException.
                if (progress != null)
                    progress.CancellationToken.ThrowIfCancellationRequested();


                lock (result)
                {
                    result.AddRange(builder.Build(properties));
                }

                builder.Reset();
            });
            List<IDbObjectModel> objs = new List<IDbObjectModel>();
            objs.AddRange(result);
            return objs;
        }

        private IEnumerable<ScriptObjectBuilder> ScriptBuilderCore(RepositoryOptions options)
        {
            // Runs on the first MoveNext of the returned sequence, not when this method is called.
            Parser.Open();

            try
            {
                while (Parser.eT())
                {
                    yield return container.Resolve<ScriptObjectBuilder>(container, options);
                }
            }
            finally
            {
                Parser.Close();
            }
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
