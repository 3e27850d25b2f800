/*
 * Delays creating an OracleDataReader for a statement until a reader member is first used, then
 * forwards every IDataReader and IDataRecord call to that reader. EnsureReader builds it from the
 * held statement, connection, position, result offset and number mappings, and registers it with
 * the connection. Until then the wrapper owns the statement and disposes it itself; after that,
 * disposal closes the reader instead. Instances built without a statement report IsNull as true,
 * the shared Empty instance among them.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;
using Devart.Common;

namespace Devart.Data.Oracle
{
	/// <summary>
	/// Wraps a statement and creates the underlying <see cref="OracleDataReader"/> on first use,
	/// forwarding all <see cref="IDataReader"/> and <see cref="IDataRecord"/> calls to it.
	/// </summary>
	internal class LazyDataReader : MarshalByRefObject, IDataReader, IDataRecord, INullable
	{
		/// <summary>
		/// Shared instance with no connection and no statement; its IsNull is true.
		/// </summary>
		public static readonly LazyDataReader Empty = new LazyDataReader((OracleConnection) null, 0);

		readonly private OracleConnection connection;
		readonly private IOciStatement statement;
		private OracleDataReader reader;
		private int position;
		/// <summary>
		/// Passed to the reader as its result offset when the reader is created, so SetResultOffset
		/// must come before the first forwarded call to have any effect.
		/// </summary>
		private int resultOffset;
		private OracleNumberMappingCollection numberMappings;

		/// <summary>
		/// Initializes a new instance of the LazyDataReader.
		/// </summary>
		/// <param name="cmd">The source command</param>
		/// <param name="sql">Currect statement executed in the source open command</param>
		internal LazyDataReader(OracleCommand cmd, string sql)
		{
			connection = cmd.p();
			position = cmd.u();
			numberMappings = cmd.y();
			statement = null;
		}

		internal LazyDataReader(OracleConnection con, int domainType)
		{
			connection = con;
			position = domainType;
			this.statement = null;
			if (con != null)
				this.numberMappings = con.ak();
		}

		internal LazyDataReader(OracleCommand cmd)
			: this(cmd.p(), cmd.u()) {
			this.numberMappings = cmd.y();
		}

		/// <summary>
		/// Wraps a reader that already exists. The position comes from reader.o(), and because the
		/// reader is stored, EnsureReader returns it unchanged and Dispose closes it instead of the
		/// statement.
		/// </summary>
		internal LazyDataReader(OracleConnection connection, OracleDataReader reader, IOciStatement statement, OracleNumberMappingCollection numberMappings)
			: this(connection, statement, reader.o()) {
			this.numberMappings = numberMappings;
			this.reader = reader;
		}

		internal LazyDataReader(OracleConnection connection, IOciStatement statement, int domainType)
		{
			this.connection = connection;
			this.position = domainType;
			this.statement = statement;
			if (connection != null)
				this.numberMappings = connection.ak();
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		~LazyDataReader()
		{
			// Exceptions are swallowed because an unhandled exception thrown on the finalizer
			// thread ends the process.
			try
			{
				Dispose(false);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Releases the statement used by this <see cref="LazyDataReader"/>
		/// when no reader has taken it over, or closes the reader that owns it.
		/// </summary>
		/// <param name="disposing">True when called from Dispose or Close.</param>
		private void Dispose(bool disposing)
		{
			// Once a reader exists it owns the statement, so the statement is released directly only
			// if no reader was ever created; otherwise the reader is closed.
			if (statement != null && reader == null)
				statement.Dispose();
			else if (disposing && reader != null)
				reader.Close();
			// Once Dispose has run, suppressing finalization stops the finalizer from disposing
			// the statement again.
			GC.SuppressFinalize(this);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		public void Close()
		{
			// Close releases an unused statement, or closes the reader that owns it.
			Dispose(true);
		}

		/// <summary>
		/// Creates the reader on the first call only, with CommandBehavior.Default over a
		/// one-element statement array, and registers it through the ConnectionRegistry cast; later
		/// calls return the same reader.
		/// </summary>
		public OracleDataReader EnsureReader()
		{
			if (reader == null)
			{
				reader = new OracleDataReader(statement, new IOciStatement[] { statement }, connection, CommandBehavior.Default, position, 0, resultOffset, numberMappings);
				((ConnectionRegistry)connection).a((DbDataReader)reader);
			}
			return reader;
		}

		/// <summary>
		/// Replaces the reader without registering it. The reader set here is the one that
		/// forwarded calls use and that Dispose closes.
		/// </summary>
		internal void SetReader(OracleDataReader oraDataReader)
		{
			reader = oraDataReader;
		}

		#region IDataReader Members

		/// <summary>
		/// Unlike the public Close, this interface method creates the reader if needed and closes
		/// it, instead of disposing the statement directly.
		/// </summary>
		void IDataReader.Close()
		{
			EnsureReader().Close();
		}

		int IDataReader.Depth
		{
			get { return EnsureReader().Depth; }
		}

		DataTable IDataReader.GetSchemaTable()
		{
			return EnsureReader().GetSchemaTable();
		}

		bool IDataReader.IsClosed
		{
			get { return EnsureReader().IsClosed; }
		}

		bool IDataReader.NextResult()
		{
			return EnsureReader().NextResult();
		}

		bool IDataReader.Read()
		{
			return EnsureReader().Read();
		}

		int IDataReader.RecordsAffected
		{
			get { return EnsureReader().RecordsAffected; }
		}

		#endregion

		#region IDataRecord Members

		int IDataRecord.FieldCount
		{
			get { return EnsureReader().FieldCount; }
		}

		bool IDataRecord.GetBoolean(int i)
		{
			return EnsureReader().GetBoolean(i);
		}

		byte IDataRecord.GetByte(int i)
		{
			return EnsureReader().GetByte(i);
		}

		long IDataRecord.GetBytes(int i, long dataIndex, byte[] buffer, int bufferIndex, int length)
		{
			return EnsureReader().GetBytes(i, dataIndex, buffer, bufferIndex, length);
		}

		char IDataRecord.GetChar(int i)
		{
			return EnsureReader().GetChar(i);
		}

		long IDataRecord.GetChars(int i, long dataIndex, char[] buffer, int bufferIndex, int length)
		{
			return EnsureReader().GetChars(i, dataIndex, buffer, bufferIndex, length);
		}

		IDataReader IDataRecord.GetData(int i)
		{
			return EnsureReader().GetData(i);
		}

		string IDataRecord.GetDataTypeName(int i)
		{
			return EnsureReader().GetDataTypeName(i);
		}

		DateTime IDataRecord.GetDateTime(int i)
		{
			return EnsureReader().GetDateTime(i);
		}

		decimal IDataRecord.GetDecimal(int i)
		{
			return EnsureReader().GetDecimal(i);
		}

		double IDataRecord.GetDouble(int i)
		{
			return EnsureReader().GetDouble(i);
		}

		Type IDataRecord.GetFieldType(int i)
		{
			return EnsureReader().GetFieldType(i);
		}

		float IDataRecord.GetFloat(int i)
		{
			return EnsureReader().GetFloat(i);
		}

		Guid IDataRecord.GetGuid(int i)
		{
			return EnsureReader().GetGuid(i);
		}

		short IDataRecord.GetInt16(int i)
		{
			return EnsureReader().GetInt16(i);
		}

		int IDataRecord.GetInt32(int i)
		{
			return EnsureReader().GetInt32(i);
		}

		long IDataRecord.GetInt64(int i)
		{
			return EnsureReader().GetInt64(i);
		}

		string IDataRecord.GetName(int i)
		{
			return EnsureReader().GetName(i);
		}

		int IDataRecord.GetOrdinal(string name)
		{
			return EnsureReader().GetOrdinal(name);
		}

		string IDataRecord.GetString(int i)
		{
			return EnsureReader().GetString(i);
		}

		object IDataRecord.GetValue(int i)
		{
			return EnsureReader().GetValue(i);
		}

		int IDataRecord.GetValues(object[] values)
		{
			return EnsureReader().GetValues(values);
		}

		bool IDataRecord.IsDBNull(int i)
		{
			return EnsureReader().IsDBNull(i);
		}

		object IDataRecord.this[string name]
		{
			get { return EnsureReader()[name]; }
		}

		object IDataRecord.this[int i]
		{
			get { return EnsureReader()[i]; }
		}

		#endregion

		#region INullable Members

		/// <summary>
		/// True when no statement is held, whether or not a reader exists.
		/// </summary>
		public bool IsNull
		{
			get { return statement == null; }
		}

		#endregion

		/// <summary>
		/// Unlike IsNull, this reads from the statement, so a statement must be present.
		/// </summary>
		public bool IsValueNull()
		{
			return statement.o8();
		}

		internal IOciStatement GetStatementHandle()
		{
			return statement;
		}

		internal int GetResultOffset() { return resultOffset; }

		internal void SetResultOffset(int value) { resultOffset = value; }

		public OracleConnection GetContext() { return connection; }

		public int GetPosition() { return position; }

		/// <summary>
		/// The position is used only when EnsureReader creates the reader, so changing it later has
		/// no effect on an existing reader.
		/// </summary>
		public void SetPosition(int value) { position = value; }
	}
}
