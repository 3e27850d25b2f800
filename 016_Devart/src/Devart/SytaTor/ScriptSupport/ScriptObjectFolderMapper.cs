/*
 * Builds object models from every SQL file in a folder connection by running the shared script
 * builder once per file. It opens the connection only if it was closed and closes only what it
 * opened. It reports progress per file when a progress sink is given.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.ScriptSupport
{
	internal class ScriptObjectFolderMapper : IObjectMapper
	{
		private ScriptObjectBuilder objectBuilder;
		private ScriptFolderSourceConnection connection;

		public ScriptObjectFolderMapper(IIocContainer container,
			IDbObjectSourceConnection connection)
		{
			Guard.ArgumentNotNull(connection, "connection");

			// The base connection creates DefaultOwners empty, so the caller must fill it before
			// constructing this mapper.
			if ((connection.DefaultOwners == null) || (connection.DefaultOwners.Count == 0))
				throw new ArgumentException("Value of connection.DefaultOwners cannot be null or empty!");

			// Only the folder connection works here; any other connection type makes this cast
			// throw InvalidCastException.
			this.connection = (ScriptFolderSourceConnection)connection;
			objectBuilder = container.Resolve<ScriptObjectBuilder>();
		}

		public IList<IDbObjectModel> Load(IPropertiesCache cache, RepositoryOptions options, IProgress progress = null)
		{
			var result = new Wintellect.PowerCollections.BigList<IDbObjectModel>();
			// Remembering the earlier state lets the finally block leave a connection that the
			// caller opened still open.
			var oldIsOpen = connection.IsOpened;
			if (!oldIsOpen)
			{
				connection.Open();
			}

			try
			{
				if (progress != null)
				{
					progress.MaxValue = connection.Count;
				}

				int i = 1;
				// Reset runs once before the loop, not once per file, so the builder carries its
				// state from one file to the next.
				objectBuilder.Reset();

				while (connection.MoveNext())
				{
					if (progress != null)
					{
						progress.SetMessage(string.Format(ScriptSupportSR.FolderMapperParsingProcess,
							connection.CurrentFile));
					}

					var tmpList = objectBuilder.Build(connection, cache, options);
					result.AddRange(tmpList);

					// Post-increment makes the value 1 after the first file and Count after the
					// last one, which matches MaxValue.
					if (progress != null)
						progress.CurrentValue = i++;
				}
			}
			finally 
			{
				if (!oldIsOpen) 
				{
					connection.Close();
				}
			}

			return result;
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
