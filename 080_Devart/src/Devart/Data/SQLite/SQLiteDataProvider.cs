/*
 * Supplies the ADO.NET factory that creates this provider's commands, connections, adapters,
 * parameters and builders, plus a script runner that splits one SQL text into native statements.
 * ScriptExecutor prepares each statement from the tail left by the one before, keeps them in
 * order, binds a shared parameter list, steps them and totals their row changes. Callers either
 * use Prepare or PrepareBytes, which prepare and run in one pass, or call PrepareUnbound, then
 * BindParameters, then Execute. Reset and MoveNext then walk the statements that return results.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Collections.Generic;

namespace Devart.Data.SQLite
{
	#region SQLiteProviderFactory

	internal class SQLiteProviderFactory : DbProviderFactory, IServiceProvider
	{
		public SQLiteProviderFactory() {}

		public override DbCommand CreateCommand()
		{
			return new SQLiteCommand();
		}
		public override DbConnection CreateConnection()
		{
			return new SQLiteConnection();
		}
		public override DbDataAdapter CreateDataAdapter()
		{
			return new SQLiteDataAdapter();
		}
		public override DbParameter CreateParameter()
		{
			return new SQLiteParameter();
		}

		public override bool CanCreateDataSourceEnumerator
		{
			get {return false;}
		} // of property CanCreateDataSourceEnumerator

		public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
			return new SQLiteConnectionStringBuilder();
		}
		
		/// <summary>
		/// The builder is switched to DML-only generation before it is handed out.
		/// </summary>
		public override DbCommandBuilder CreateCommandBuilder()
		{
			SQLiteCommandBuilder builder = new SQLiteCommandBuilder();
			builder.EnableOnlyDMLGeneration(true);
			return builder;
		}

		#region IServiceProvider Members

		private static object serv = null;
		// Entity Services
		object IServiceProvider.GetService(Type serviceType) {
			if (serv != null)
				return serv;
			string pref = Environment.Version.Major >= 4 ? "EF4" : "EF1";
			string srv = "SQLiteEntityProviderServices";
			string srvTypeName = "Devart.Data.SQLite.Entity." + srv;					
			string srvTypeName2 = "Devart.Data.SQLite.Entity." + pref + ", Version=5.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701";
			string srvSignature = srvTypeName + ", " + srvTypeName2;
			Type type = System.Type.GetType(srvSignature, false);
			if (type == null) { //try to load .Entity library
				// Assembly.Load throws if the assembly cannot be found, so a missing entity
				// library is caught here and yields a null result.
				System.Reflection.Assembly asm = null;
				try {
					asm = System.Reflection.Assembly.Load(srvTypeName2);
				}
				catch (System.IO.FileNotFoundException) {
				}
				if (asm != null)
					type = asm.GetType("Devart.Data.SQLite.Entity.SQLiteEntityProviderServices");
			}
			if (type != null && serv == null) {
				// The service object is read from a public static field named Instance on the type
				// that was found. Without that field the result stays null.
				System.Reflection.FieldInfo pinfo = type.GetField("Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
				if (pinfo != null)
					serv = pinfo.GetValue(null);
			}
			return serv;
		}

		#endregion

		public static SQLiteProviderFactory Instance = new SQLiteProviderFactory();
	}

	#endregion

	#region ScriptExecutor
	internal class ScriptExecutor : IDisposable
	{
		private List<SqlStatement> list;
		private InternalConnection connection;
		private string sql;
		private ArrayList parameters;
		/// <summary>
		/// Set by Invalidate; makes the next DisposeStatements call keep the statements and clear
		/// this flag instead.
		/// </summary>
		private bool invalidated;
		private bool isPrepared;

		private int parameterOffset = 0;
		private bool autoCommit = true;
		private int currentIndex = 0;
		/// <summary>
		/// Stays -1 until some statement reports a non-negative change count; see AddExecutedRows.
		/// </summary>
		private int executedRows = -1;

		public ScriptExecutor(InternalConnection internalConnection)
			: this(internalConnection, null)
		{
		} // of Constructor ScriptExecutor

		public ScriptExecutor(InternalConnection internalConnection, string sql)
		{
			if (internalConnection == null)
				throw new ArgumentNullException("internalConnection");

			this.list = new List<SqlStatement>(3);
			this.connection = internalConnection;
			this.sql = sql;
		} // of Constructor ScriptExecutor

		public void Invalidate()
		{
			invalidated = true;
		} // of Method Invalidate

		public void Dispose()
		{
			DisposeStatements(true);
		} // of Method Dispose

		/// <summary>
		/// When invalidated, this call only resets the flag, so the statements survive one dispose
		/// request and are disposed on the following one.
		/// </summary>
		public void DisposeStatements(bool disposing)
		{
			if (!invalidated)
			{
				foreach (SqlStatement e in list)
				{
					e.Dispose();
				}
				list.Clear();
			}
			else
				invalidated = false;
		} // of Method DisposeStatements

		/// <summary>
		/// Prepares and at once runs each statement in turn. The native prepare returns the
		/// unparsed tail, which feeds the next pass until it is empty. ScriptText must be set,
		/// because Trim on null throws.
		/// </summary>
		public void Prepare()
		{
			string remainingSql = sql.Trim();

			while (!String.IsNullOrEmpty(remainingSql))
			{
				SqlStatement statement = new SqlStatement(connection, remainingSql);
				statement.ParameterOffset = parameterOffset;

				remainingSql = statement.PrepareAndGetTail();

				// A prepare that yields no handle adds nothing to the list, but the loop still
				// goes on with the returned tail.
				if (!statement.HasHandle)
					continue;

				list.Add(statement);

				if (parameters != null && parameters.Count > 0)
				{
					// Cuts the statement's Sql back to its own text by removing everything from
					// the last occurrence of the tail. For example, "A; B" with tail "B" leaves
					// "A; ".
					if (!String.IsNullOrEmpty(remainingSql))
						statement.Sql = statement.Sql.Remove(statement.Sql.LastIndexOf(remainingSql));

					statement.Parameters = parameters;
					statement.BindParameters();
				}

				statement.Step();

				AddExecutedRows(statement.Changes);
			}
		} // of Method Prepare

		/// <summary>
		/// Negative counts are ignored; Step reports these for statements that return columns. The
		/// first non-negative count lifts the total from -1 to 0. Example: counts 3, -1, 2 give 5,
		/// while only -1 counts leave -1.
		/// </summary>
		private void AddExecutedRows(int count)
		{
			if (count < 0)
				return;

			if (executedRows < 0)
				executedRows = 0;
			executedRows += count;
		} // of Method AddExecutedRows

		/// <summary>
		/// The same prepare-and-run loop, but over UTF-8 bytes and with no parameter binding.
		/// </summary>
		public void PrepareBytes()
		{
			byte[] remainingSql = SQLiteConverter.ToUtf8Bytes(sql.Trim());

			while (remainingSql != null && remainingSql.Length > 0)
			{
				SqlStatement statement = new SqlStatement(connection);
				statement.ParameterOffset = parameterOffset;

				remainingSql = statement.PrepareBytesAndGetTail(remainingSql);

				if (!statement.HasHandle)
					continue;

				list.Add(statement);

				statement.Step();

				AddExecutedRows(statement.Changes);
			}
		} // of Method PrepareBytes

		/// <summary>
		/// Prepares every statement without running it, so callers follow with BindParameters and
		/// then Execute.
		/// </summary>
		public void PrepareUnbound()
		{
			string remainingSql = sql.Trim();

			while (!String.IsNullOrEmpty(remainingSql))
			{
				SqlStatement statement = new SqlStatement(connection, remainingSql);
				statement.ParameterOffset = parameterOffset;

				remainingSql = statement.PrepareAndGetTail();

				if (!statement.HasHandle)
					continue;

				if (!String.IsNullOrEmpty(remainingSql))
					statement.Sql = statement.Sql.Remove(statement.Sql.LastIndexOf(remainingSql));

				list.Add(statement);
			}
		} // of Method PrepareUnbound

		public void BindParameters()
		{
			if (parameters == null || parameters.Count == 0)
				return;

			foreach (SqlStatement statement in list)
			{
				statement.Parameters = parameters;
				statement.BindParameters();
			}
		} // of Method BindParameters

		public void Execute()
		{
			foreach (SqlStatement statement in list)
			{
				statement.Step();
				AddExecutedRows(statement.Changes);
			}
		} // of Method Execute

		/// <summary>
		/// Resets each native statement and rewinds the cursor, so CurrentStatement is the first
		/// statement again.
		/// </summary>
		public void Reset()
		{
			if (list != null)
			{
				foreach (SqlStatement statement in list)
					statement.NativeApi.Reset(statement);
			}
			currentIndex = 0;
		} // of Method Reset

		public SqlStatement CurrentStatement
		{
			get
			{
				if (currentIndex < list.Count)
					return list[currentIndex];
				else
					return null;
			}
		} // of Property CurrentStatement

		/// <summary>
		/// Skips past statements that have neither rows nor columns, recursing until one qualifies
		/// or the list ends. Example: with three statements at index 0, if statement 1 has no
		/// columns or rows it checks statement 2. On a false result the index stays on the last
		/// statement examined.
		/// </summary>
		public bool MoveNext()
		{
			if (currentIndex < list.Count - 1)
			{
				currentIndex++;

				if (CurrentStatement.HasRows || CurrentStatement.ColumnCount != 0)
					return true;
				else
					return MoveNext();
			}
			return false;
		} // of Method MoveNext

		public int RowsAffected
		{
			get
			{
				return executedRows;
			}
		} // of Property RowsAffected

		public int ParameterOffset
		{
			get
			{
				return parameterOffset;
			}
			// Pushes the new offset into statements already in the list and keeps it for
			// statements prepared later.
			set
			{
				foreach (SqlStatement statement in list)
					statement.ParameterOffset = value;
				parameterOffset = value;
			}
		} // of Property ParameterOffset

		public bool IsPrepared
		{
			get
			{
				return isPrepared;
			}
			set
			{
				isPrepared = value;
			}
		} // of Property IsPrepared

		public string ScriptText
		{
			get
			{
				return sql;
			}
			set
			{
				sql = value;
			}
		} // of Property ScriptText

		public ArrayList Parameters
		{
			get
			{
				return parameters;
			}
			set
			{
				parameters = value;
			}
		} // of Property Parameters

		internal InternalConnection Connection
		{
			get
			{
				return connection;
			}
			set
			{
				connection = value;
			}
		} // of Property Connection

		public bool AutoCommit
		{
			get
			{
				return autoCommit;
			}
			set
			{
				autoCommit = value;
			}
		} // of Property AutoCommit
	} // of Class ScriptExecutor
	#endregion
} // of Namespace Devart.Data.SQLite
