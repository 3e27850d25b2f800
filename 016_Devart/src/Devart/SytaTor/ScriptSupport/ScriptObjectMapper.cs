/*
 * Builds object models from a single script connection in one pass. The builder comes from the
 * container, and each Load resets it before building.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.ScriptSupport
{
	public class ScriptObjectMapper : IObjectMapper
	{
		private ScriptObjectBuilder objectBuilder;
		private IDbObjectSourceConnection connection;

		public ScriptObjectMapper(IIocContainer container, IDbObjectSourceConnection connection)
		{
			Guard.ArgumentNotNull(connection, "connection");
			this.connection = connection;
			// The container is passed as a resolve argument, unlike the folder mapper, which
			// resolves the builder with no arguments.
			objectBuilder = container.Resolve<ScriptObjectBuilder>(container);
		}

		public IList<IDbObjectModel> Load(IPropertiesCache cache, RepositoryOptions options, IProgress progress = null)
		{
			// Resetting first keeps state from an earlier Load out of this result.
			objectBuilder.Reset();
			return objectBuilder.Build(connection, cache, options);
		}

		public IList<IDbObjectModel> LoadUp(IList<ModelLoadUpInfo> loadUpList, IPropertiesCache cache, RepositoryOptions options, IProgress progress = null)
		{
			throw new NotImplementedException();
		}

		public void Save(IList<IDbObjectModel> originalObjects,
			IList<IDbObjectModel> modifiedObjects = null)
		{
			throw new NotImplementedException();
		}
	}
}
