using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ScriptSupport;
using Devart.Shell;

namespace ScriptSupport.Repository
{
	/// <summary>
	/// Represents Object Repository object mapper.
	/// </summary>
	class ClientObjectMapper : IObjectMapper
	{
		readonly IIocContainer container;
		readonly ProjectConnection connection;

		/// <summary>
		/// Initializes a new instance of the <see cref="ClientObjectMapper"/> class.
		/// </summary>
		/// <param name="container">
		/// The <see cref="IIocContainer"/> container.
		/// </param>		
		/// <param name="connection">
		/// The <see cref="ProjectConnection"/> connection.
		/// </param>
		public ClientObjectMapper(IIocContainer container, ProjectConnection connection)
		{
			this.container = container;
			this.connection = connection;
		}

		/// <summary>
		/// Loads new database object models.
		/// </summary>
		/// <param name="cache">
		/// The properties cache.
		/// </param>
		/// <param name="options">
		/// The object options.
		/// </param>
		/// <param name="progress">
		/// The progress instance.
		/// </param>
		public IList<IDbObjectModel> Load(IPropertiesCache cache, RepositoryOptions options, IProgress progress = null)
		{
			var models = new List<IDbObjectModel>();
			// One thread is left free for the caller: on 8 processors up to 7 builders run at
			// once, and on a single processor the limit is still 1.
			Parallel.ForEach(GetBuilders(options), new ParallelOptions { MaxDegreeOfParallelism = Math.Max(Environment.ProcessorCount - 1, 1) }, builder =>
			{
				// A cancelled token throws out of ForEach, so Load gives no partial result.
				progress?.CancellationToken.ThrowIfCancellationRequested();
				// The lock is needed because List is not thread-safe; models therefore arrive in
				// completion order, not in file order.
				lock (models)
				{
					models.AddRange(builder.Build(cache));
				}
				// Reset runs after the models are copied, outside the lock, so a builder can free
				// its state without holding up the other workers.
				builder.Reset();
			});
			var res = new List<IDbObjectModel>();
			res.AddRange(models);
			return res;
		}

		IEnumerable<ScriptObjectBuilder> GetBuilders(RepositoryOptions options)
		{
			// Open runs only when ForEach starts enumerating, not when GetBuilders is called. A
			// second Load while the first is still running throws, because the connection is
			// already open.
			connection.Open();
			try
			{
				while (connection.NextSource())
				{
					// The builder is resolved after NextSource, so the connection's parser already
					// points at the file that builder will read.
					var builder = container.Resolve<ScriptObjectBuilder>(container, options);
					yield return builder;
				}
			}
			finally
			{
				// The finally block runs when ForEach stops enumerating, also on cancellation or a
				// failed build, so the connection is always closed again.
				connection.Close();
			}
		}

		/// <summary>
		/// Loads up database object models.
		/// </summary>
		/// <param name="items">
		/// Models from loading.
		/// </param>
		/// <param name="cache">
		/// The properties cache.
		/// </param>
		/// <param name="options">
		/// The object options.
		/// </param>
		/// <param name="progress">
		/// The progress instance.
		/// </param>
		public IList<IDbObjectModel> LoadUp(IList<ModelLoadUpInfo> items, IPropertiesCache cache, RepositoryOptions options, IProgress progress = null)
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Saves model.
		/// </summary>
		/// <param name="models">
		/// Saved models.
		/// </param>
		/// <param name="createdFromModels">
		/// Models db objects associated with.
		/// </param>
		public void Save(IList<IDbObjectModel> models, IList<IDbObjectModel> createdFromModels = null)
		{
			throw new NotSupportedException();
		}
	}
}
