/*
 * Restore source backed by a database that already exists on the connected server. Load checks the
 * server's database names case-insensitively, then finds and describes the matching database.
 * Chain is always null for this source. Database stays null if the name is absent or the object
 * found is not a SqlDatabase.
 */
using System;
using System.Linq;
using Devart.SytaTor.DbObjects.SqlServer;

namespace Devart.SytaTor.Wizards
{
	internal class SqlDatabaseRestoreSource : SqlRestoreSource, ISqlRestoreSource
	{
		private string _databaseName;
		private IDataConnectionSupport _connectionSupport;
		private SqlDatabase _database;
		private string _name;
		private SqlRestoreSourceState _state;

		public SqlDatabaseRestoreSource(string name, string databaseName, IDataConnectionSupport connectionSupport)
		{
			Name = name;
			_databaseName = databaseName;
			_connectionSupport = connectionSupport;
		}

		public SqlDatabase Database
		{
			get { return _database; }
			private set { _database = value; }
		}

		public string Name
		{
			get { return _name; }
			private set { _name = value; }
		}

		public SqlRestoreSourceState State
		{
			get { return _state; }
			set { _state = value; }
		}

		public SqlRestoreChain Chain
		{
			get { return null; }
		}

		public void Load()
		{
			if (_connectionSupport.GetDatabaseNames(true).Contains(_databaseName, StringComparer.InvariantCultureIgnoreCase))
			{
				Database = _connectionSupport.FindDatabase(_databaseName, null) as SqlDatabase;
				// Describe is called only when a SqlDatabase was actually found.
				if (Database != null)
					Database.Describe(true, null);
			}
		}
	}
}
