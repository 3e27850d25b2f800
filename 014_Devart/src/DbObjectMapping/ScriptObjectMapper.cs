/*
 * Loads database object models from a script source. The connection serves as the session, and a
 * builder comes from the container. Load walks the session item by item and gathers whatever the
 * builder produces. It opens the session only if it was closed, and closes it afterwards even on
 * failure, so a session the caller opened stays open.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Devart.SytaTor;
using Devart.SytaTor.ScriptSupport;
using Devart.SytaTor.Resources;
using Devart.SytaTor.Utils;
using Devart.Shell;

using Devart;

using Wintellect.PowerCollections;

namespace DbObjectMapping
{
internal partial class ScriptObjectMapper : IDbObjectMapper
{
#region Members
private ScriptObjectBuilder builder;

private ObjectSourceSession session;
#endregion

#region Constructor
[MethodImpl(MethodImplOptions.NoInlining)]
public ScriptObjectMapper(IIocContainer container, IDbObjectSourceConnection connection)
{
	{
		Guard.ArgumentNotNull(connection, "connection");
	}

	if (connection.DefaultOwners == null || connection.DefaultOwners.Count == 0)
	{
		throw new ArgumentException(@"Value of connection.DefaultOwners cannot be null or empty!");
	}
	// The double cast throws InvalidCastException if the connection is not an ObjectSourceSession.
	session = (ObjectSourceSession)(object)connection;
	builder = container.Resolve<ScriptObjectBuilder>();
}
#endregion

#region Methods: public

[MethodImpl(MethodImplOptions.NoInlining)]
public IList<IDbObjectModel> Load(IPropertiesCache propertiesCache, RepositoryOptions repOptions)
{
	BigList<IDbObjectModel> ret = new BigList<IDbObjectModel>();

	bool isOpened = session.IsOpened;
	if (!isOpened)
	{
		session.Open();
	}

	try
	{
		if (repOptions.ProgressTarget != null)
			repOptions.ProgressTarget.MaxValue = session.GetItemCount();

		int counter = 1;
		// Reset runs once per Load, before the first item is built.
		builder.Reset();

		while (session.MoveNext())
		{
			if (repOptions.ProgressTarget != null)
				repOptions.ProgressTarget.SetMessage(
					string.Format(Devart.SytaTor.ScriptSupportSR.FolderMapperParsingProcess,
						session.GetCurrentItemName()));

			var objects = builder.Build(session, propertiesCache, repOptions);
			ret.AddRange(objects);

			if (repOptions.ProgressTarget != null)
				repOptions.ProgressTarget.CurrentValue = counter++;
		}
	}
	finally
	{
		if (!isOpened)
		{
			session.Close();
		}
	}

	return ret;
}
#endregion
}
}
