
/*
 * Picks a version-specific query for the server's default data and log folders, then stores each
 * row's folder columns in two privately set properties.
 */
using System.Data;

using Devart.SytaTor;

namespace Devart.SytaTor.Wizards.SqlServer
{
	internal class DefaultDatabaseFoldersStatement : NamedStatement
	{
		public DefaultDatabaseFoldersStatement(string name, IDataConnectionSupport connectionSupport)
			: base(name, connectionSupport)
		{

		}

		public string DefaultDataFolder
		{
			get;
			private set;
		}

		public string DefaultLogFolder
		{
			get;
			private set;
		}

		public override string GetQuery(IServerInformation serverInformation)
		{
			int version = serverInformation.ServerVersionNumber;
			// Only 8000000 up to below 9000000 picks the 2000 query; any other version below
			// 11000000, such as 10500000 or 7000000, gets the 2005 query.
			if (version >= 11000000)
			{
				return RestoreQueries.DefaultDatabaseFilesFoldes2012;
			}
			else if (version < 9000000 &&
				version >= 8000000)
			{
				return RestoreQueries.DefaultDatabaseFilesFoldes2000;
			}
			else
			{
				return RestoreQueries.DefaultDatabaseFilesFoldes2005;
			}
		}

		public override void ReadRow(IDataReader reader, IServerInformation serverInformation)
		{
			// Each call overwrites both properties, so the last row read wins.
			DefaultDataFolder = GetValue(reader, "DefaultFile", reader.GetString, null);
			DefaultLogFolder = GetValue(reader, "DefaultLog", reader.GetString, null);
		}
	}
}
