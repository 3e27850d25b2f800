/*
 * Wraps a native IBM DB2 data reader as this library's DataReaderBase, passing each call to the
 * native reader and rethrowing native DB2Exception errors as the exceptions returned by
 * Db2BulkException.Wrap. Read and NextResult also send failures through the connection's error
 * context, error event and completed-transaction release, and NextResult marks the runner's
 * command as active on the connection while the native reader advances. Typed getters mostly take
 * the boxed value from GetValue and convert it with invariant formatting, while the DB2-specific
 * getters take the native provider value and pass it through DB2TypeMapper.WrapValue. A successful
 * Close closes the native reader and notifies the script runner, which is then dropped. Schema
 * tables come from the native reader with an added provider-specific type column and trimmed
 * catalog and schema names.
 */
namespace Devart.Data.DB2
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.Common;
	using System.Globalization;
	using System.Reflection;

	using global::Devart.Common;
	using IBM.Data.DB2;

	/// <summary>
	/// The native reader, runner and connection are set at construction; only the runner is cleared
	/// later, on close, so GetCommandWrapper returns null and NextResult skips setting an active
	/// command after that.
	/// </summary>
	internal class DB2DataReader : DataReaderBase, IDataReader, IDataRecord, IEnumerable, IDisposable
	{
		private const string DirectSpecificTypeName = "DB2DirectSpecificType";

		/// <summary>
		/// Supplies the command and receives OnReaderClosed; set to null once notified so a later
		/// Close cannot notify it again.
		/// </summary>
		private ScriptRunnerBase runner;
		/// <summary>
		/// Connection wrapper taken from the command at construction; Read and NextResult use it
		/// for error evaluation, error events and transaction release.
		/// </summary>
		private DB2Connection connection;

		/// <summary>
		/// Native reader that nearly every member delegates to; when it is null, IsClosed reports
		/// true and Close skips the native close.
		/// </summary>
		private IBM.Data.DB2.DB2DataReader reader = null;
		/// <summary>
		/// Passed unchanged to runner.OnReaderClosed when the reader closes.
		/// </summary>
		private bool closeOption = false;
		/// <summary>
		/// Becomes true only after the native Close returns, so if that call throws, a later Close
		/// or Dispose tries again.
		/// </summary>
		private bool closed = false;
		/// <summary>
		/// When true, GetValue returns the wrapped provider value instead of the native boxed
		/// value; GetValues inherits this because it calls GetValue.
		/// </summary>
		private bool returnProviderSpecificTypes;
		/// <summary>
		/// With hasCurrentRow, lets IsEndOfData tell "not read yet" apart from "last Read returned
		/// false".
		/// </summary>
		private bool readStarted = false;
		private bool hasCurrentRow = false;

		/// <summary>
		/// The base reader is always built with CommandBehavior.Default. The fields are assigned
		/// first, then CommonHelpers.CheckNotNull checks the runner's inner command and that
		/// command's connection.
		/// </summary>
		internal DB2DataReader(IBM.Data.DB2.DB2DataReader nativeReader, ScriptRunnerBase scriptRunner, Db2Command command, bool closeFlag)
			: base(CommandBehavior.Default)
		{
			reader = nativeReader;
			runner = scriptRunner;
			closeOption = closeFlag;
			connection = command.GetDb2Connection();
			CommonHelpers.CheckNotNull(scriptRunner.GetInnerCommand(), "InnerCommand");
			CommonHelpers.CheckNotNull(scriptRunner.GetInnerCommand().Connection, "Connection");
		}

		/// <summary>
		/// Runs Dispose(false), so a native DB2Exception raised while closing from the finalizer is
		/// swallowed rather than thrown.
		/// </summary>
		~DB2DataReader()
		{
			Dispose(false);
		}

		/// <summary>
		/// Disposing explicitly lets a native DB2 error surface wrapped, and suppressing
		/// finalization afterwards stops the finalizer from closing a second time.
		/// </summary>
		void IDisposable.Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// A native DB2Exception is rethrown wrapped only when disposing is true; the bare catch
		/// swallows every other exception on both paths, so Dispose(false) never throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (!closed)
					Close();
				// Reached only when Close returned normally, whether or not it had work to do.
				closed = true;
			}
			catch (IBM.Data.DB2.DB2Exception exception)
			{
				if (disposing)
				{
					throw Db2BulkException.Wrap(exception);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Order matters: the native reader closes first, the flag is set next, then the runner is
		/// notified. If the native Close throws, nothing is marked closed and the runner is not
		/// notified, so Close can be retried. If only the notification throws, the reader already
		/// counts as closed.
		/// </summary>
		public override void Close()
		{
			if (!closed)
			{
				try
				{
					if (reader != null)
						reader.Close();
					closed = true;
					if (runner != null)
					{
						runner.OnReaderClosed(closeOption);
						// Dropping the runner here is what makes GetCommandWrapper return null and
						// keeps NextResult from setting an active command on a closed reader.
						runner = null;
					}
				}
				catch (IBM.Data.DB2.DB2Exception e)
				{
					throw Db2BulkException.Wrap(e);
				}
			}
		}

		/// <summary>
		/// The error context is entered for the whole call. The result of the native Read is kept
		/// for IsEndOfData, and readStarted is set only after it returns. A native failure leaves
		/// both flags as they were.
		/// </summary>
		public override bool Read()
		{
			using (connection.GetErrorContext().Enter())
			{
				try
				{
					hasCurrentRow = reader.Read();
					readStarted = true;
					return hasCurrentRow;
				}
				catch (IBM.Data.DB2.DB2Exception e)
				{
					// On failure the wrapped error is first evaluated by the connection's error
					// context (DataReader scope, Abort action), then raised as a connection error
					// event, then the completed transaction is released, and only then thrown to
					// the caller.
					Exception error = Db2BulkException.Wrap(e);
					connection.GetErrorContext().Evaluate(connection, ErrorScope.DataReader, ErrorAction.Abort, error);
					connection.RaiseErrorEvent(error);
					connection.ReleaseCompletedTransaction();
					throw error;
				}
			}
		}

		public override bool NextResult()
		{
			// Drops the cached schema table before advancing so the next result set's schema is
			// built fresh rather than reused.
			schemaTableCache = null;
			using (connection.GetErrorContext().Enter())
			{
				try
				{
					// The runner's command counts as the connection's active command only while
					// the native reader advances.
					if (runner != null)
						connection.SetActiveCommand(runner.GetCommand());
					try
					{
						return reader.NextResult();
					}
					finally
					{
						// Runs whether NextResult returns or throws, so the connection never keeps
						// this command as active.
						connection.SetActiveCommand(null);
					}
				}
				catch (IBM.Data.DB2.DB2Exception e)
				{
					// Same failure path as Read: evaluate, raise the event, release the completed
					// transaction, then throw.
					Exception error = Db2BulkException.Wrap(e);
					connection.GetErrorContext().Evaluate(connection, ErrorScope.DataReader, ErrorAction.Abort, error);
					connection.RaiseErrorEvent(error);
					connection.ReleaseCompletedTransaction();
					throw error;
				}
			}
		}

		internal DB2Connection GetConnectionWrapper()
		{
			return connection;
		}

		/// <summary>
		/// Returns null once Close has run, because Close clears the runner.
		/// </summary>
		internal Db2Command GetCommandWrapper()
		{
			if (runner != null)
				return runner.GetCommand();
			else
				return null;
		}

		/// <summary>
		/// Builds a new table on each call; when the native reader gives no schema, the result has
		/// no columns and no rows.
		/// </summary>
		public override DataTable GetSchemaTable()
		{
			DataTable table = new DataTable("SchemaTable");
			FillSchemaTable(table);
			return table;
		}

		/// <summary>
		/// Only the target's Columns collection is cleared here. Each native schema column is
		/// cloned with DB2Utils.CloneColumn, because a DataColumn cannot belong to two tables, and
		/// the rows are then copied by DB2Utils.AddRows. For example, a 20-column native schema
		/// yields 20 cloned columns in the same order.
		/// </summary>
		protected void FillSchemaTable(DataTable table)
		{
			table.Columns.Clear();
			DataTable dataTable = GetInnerSchemaTable();
			if (dataTable != null)
			{
				// Columns are copied into an array first so the loop works on a fixed list while
				// new columns are added to the other table.
				DataColumn[] cols = new DataColumn[dataTable.Columns.Count];
				dataTable.Columns.CopyTo(cols, 0);
				for (int x = 0; x < cols.Length; x++)
				{
					DataColumn c = DB2Utils.CloneColumn(cols[x]);
					table.Columns.Add(c);
				}
				DB2Utils.AddRows(table, dataTable.Rows);
			}
		}

		/// <summary>
		/// Edits the native schema table in place: adds the ProviderSpecificDataType column,
		/// unlocks BaseCatalogName and BaseSchemaName, fills and trims each row, then marks the
		/// three base-name columns read-only.
		/// </summary>
		private DataTable GetInnerSchemaTable()
		{
			DataTable schemaTable = reader.GetSchemaTable();
			if (schemaTable != null)
			{
				schemaTable.Columns.Add(SchemaTableOptionalColumn.ProviderSpecificDataType, typeof(Type));
				schemaTable.Columns["BaseCatalogName"].ReadOnly = false;
				schemaTable.Columns["BaseSchemaName"].ReadOnly = false;
				// No rows are removed, so walking backwards gives the same result as walking
				// forwards.
				for (int x = schemaTable.Rows.Count - 1; x >= 0; x--)
				{
					DataRow dataRow = schemaTable.Rows[x];
					// ProviderType is cast to DB2Type and mapped by DB2TypeMapper.ToSystemType;
					// when the mapper returns null, the row's DataType is copied instead, so every
					// row gets a value in the new column.
					Type type = DB2TypeMapper.ToSystemType((DB2Type)dataRow["ProviderType"]);
					if (type != null)
						dataRow[SchemaTableOptionalColumn.ProviderSpecificDataType] = type;
					else
						dataRow[SchemaTableOptionalColumn.ProviderSpecificDataType] = (Type)dataRow["DataType"];
					// The as-cast yields null for DBNull, so null and empty names are left alone;
					// a value such as "MYCAT   " is stored as "MYCAT".
					string catalog = dataRow["BaseCatalogName"] as string;
					if (!String.IsNullOrEmpty(catalog))
						dataRow["BaseCatalogName"] = catalog.Trim();
					string schema = dataRow["BaseSchemaName"] as string;
					if (!String.IsNullOrEmpty(schema))
						dataRow["BaseSchemaName"] = schema = schema.Trim();
				}
				// Relocked after editing so callers cannot change the base names through the
				// returned table.
				schemaTable.Columns["BaseTableName"].ReadOnly = true;
				schemaTable.Columns["BaseCatalogName"].ReadOnly = true;
				schemaTable.Columns["BaseSchemaName"].ReadOnly = true;
			}
			return schemaTable;
		}

		/// <summary>
		/// Returns the nested reader from the native GetData as it is, not wrapped in this class,
		/// so errors it raises later are not converted here.
		/// </summary>
		protected override DbDataReader GetDbDataReader(int ordinal)
		{
			try
			{
				return reader.GetData(ordinal);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override string GetName(int i)
		{
			try
			{
				return reader.GetName(i);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override int GetOrdinal(string name)
		{
			try
			{
				return reader.GetOrdinal(name);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override Type GetFieldType(int i)
		{
			try
			{
				return reader.GetFieldType(i);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override string GetDataTypeName(int i)
		{
			try
			{
				return reader.GetDataTypeName(i);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override bool IsDBNull(int i)
		{
			try
			{
				return reader.IsDBNull(i);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override string GetString(int i)
		{
			try
			{
				// Goes through the boxed value rather than the native GetString, so a numeric
				// column returns its text formatted with the current culture. DBNull converts to
				// an empty string.
				return Convert.ToString(reader.GetValue(i));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		/// <summary>	
		/// Gets the value of the specified column as a <see cref="Int16"/>. 
		/// </summary>
		/// <param name="i">The index of the value to return. </param>
		/// <returns>The value of the specified column.</returns>
		public override Int16 GetInt16(int i)
		{
			try
			{
				// Convert handles any numeric or string source: a decimal 12.5 rounds to even and
				// gives 12, the string "42" gives 42 with invariant parsing, and a value above
				// 32767 throws OverflowException, which passes through unwrapped because it is not
				// a DB2Exception.
				return Convert.ToInt16(reader.GetValue(i), NumberFormatInfo.InvariantInfo);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		/// <summary>	
		/// Gets the value of the specified column as a <see cref="Int32"/>. 
		/// </summary>
		/// <param name="i">The index of the value to return. </param>
		/// <returns>The value of the specified column.</returns>
		public override Int32 GetInt32(int i)
		{
			try
			{
				// A NULL column throws InvalidCastException here, because DBNull cannot convert to
				// Int32.
				return Convert.ToInt32(reader.GetValue(i), NumberFormatInfo.InvariantInfo);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}
		/// <summary>	
		/// Gets the value of the specified column as a <see cref="Int64"/>. 
		/// </summary>
		/// <param name="i">The index of the value to return. </param>
		/// <returns>The value of the specified column.</returns>
		public override Int64 GetInt64(int i)
		{
			try
			{
				return Convert.ToInt64(reader.GetValue(i), NumberFormatInfo.InvariantInfo);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override double GetDouble(int i)
		{
			try
			{
				// Character data such as "1.5" is parsed with '.' as the decimal separator
				// whatever the current culture is.
				return Convert.ToDouble(reader.GetValue(i), NumberFormatInfo.InvariantInfo);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override float GetFloat(int i)
		{
			try
			{
				return Convert.ToSingle(reader.GetValue(i), NumberFormatInfo.InvariantInfo);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		/// <summary>	
		/// Gets the value of the specified column as a <see cref="Decimal"/>. 
		/// </summary>
		/// <param name="i">The index of the value to return. </param>
		/// <returns>The value of the specified column.</returns>
		public override Decimal GetDecimal(int i)
		{
			try
			{
				return Convert.ToDecimal(reader.GetValue(i), NumberFormatInfo.InvariantInfo);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override DateTime GetDateTime(int i)
		{
			try
			{
				// Character data is parsed with the invariant date format rather than the current
				// culture.
				return Convert.ToDateTime(reader.GetValue(i), DateTimeFormatInfo.InvariantInfo);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override DateTimeOffset GetDateTimeOffset(int ordinal)
		{
			try
			{
				// Taken straight from the native reader with no Convert step, unlike the numeric
				// getters.
				return reader.GetDateTimeOffset(ordinal);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public TimeSpan GetTimeSpan(int ordinal)
		{
			try
			{
				return reader.GetTimeSpan(ordinal);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public TimeSpan GetTimeSpan(string name)
		{
			try
			{
				// The name is resolved through this class's GetOrdinal, so an unknown name fails
				// there before any value is read.
				return GetTimeSpan(GetOrdinal(name));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override byte GetByte(int i)
		{
			try
			{
				// No format provider is passed, so string sources are parsed with the current
				// culture.
				return Convert.ToByte(reader.GetValue(i));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override char GetChar(int i)
		{
			try
			{
				// A one-character string gives that character; a longer or empty string throws
				// FormatException.
				return Convert.ToChar(reader.GetValue(i));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override bool GetBoolean(int i)
		{
			try
			{
				// Numeric sources give true for any non-zero value, so a SMALLINT 2 reads as true;
				// strings must read "True" or "False", in any case.
				return Convert.ToBoolean(reader.GetValue(i));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		/// <summary>
		/// Requires an open reader positioned on a row. NULL gives Guid.Empty instead of throwing.
		/// Character and RowId columns are parsed as Guid text, binary columns supply raw bytes,
		/// and any other type falls through to the native GetGuid.
		/// </summary>
		public override Guid GetGuid(int i)
		{
			CheckNotClosed(@"GetGuid");
			CheckHasRow();
			try
			{
				if (reader.IsDBNull(i))
					return Guid.Empty;
				switch (GetDB2Type(i))
				{
					case DB2Type.Char:
					case DB2Type.VarChar:
					case DB2Type.LongVarChar:
					case DB2Type.Clob:
					case DB2Type.DbClob:
					case DB2Type.RowId:
						// new Guid throws FormatException when the text is not in a Guid format.
						return new Guid(reader.GetString(i));
					case DB2Type.Binary:
					case DB2Type.VarBinary:
					case DB2Type.LongVarBinary:
					case DB2Type.Blob:
						// Only the first 16 bytes are read and the count returned is not checked,
						// so a 10-byte value leaves bytes 10 to 15 as zero. Guid(byte[]) treats
						// the first three groups as little-endian.
						byte[] buf = new byte[16];
						reader.GetBytes(i, 0, buf, 0, 16);
						return new Guid(buf);
				}
				return reader.GetGuid(i);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		/// <summary>
		/// Looks up the native reader's non-public GetDB2Type method through reflection on each
		/// call and maps its result with DB2TypeMapper.FromIbmType. When the method is not found,
		/// InvalidOperationException is thrown.
		/// </summary>
		public DB2Type GetDB2Type(int ordinal)
		{
			try
			{
				MethodInfo m = reader.GetType().GetMethod("GetDB2Type", BindingFlags.Instance | BindingFlags.NonPublic);
				if (m != null)
				{
					return DB2TypeMapper.FromIbmType((IBM.Data.DB2.DB2Type)m.Invoke(reader, new object[] { ordinal }));
				}
				throw new InvalidOperationException();
			}
			catch (TargetInvocationException e)
			{
				// Reflection wraps exceptions thrown by the invoked method in
				// TargetInvocationException; a DB2 cause is unwrapped and rewrapped like the other
				// getters, and any other cause is rethrown as it is.
				IBM.Data.DB2.DB2Exception inner = e.InnerException as IBM.Data.DB2.DB2Exception;
				if (inner != null)
					throw Db2BulkException.Wrap(inner);
				throw;
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override long GetBytes(int i, long fieldOffset, byte[] buffer,
			   int bufferOffset, int length)
		{
			try
			{
				// Arguments go to the native reader unchanged, so its offset and length rules
				// apply.
				return reader.GetBytes(i, fieldOffset, buffer, bufferOffset, length);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override long GetChars(int i, long fieldOffset, char[] buffer,
			   int bufferOffset, int length)
		{
			try
			{
				return reader.GetChars(i, fieldOffset, buffer, bufferOffset, length);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override Object GetValue(int i)
		{
			try
			{
				// Set through SetReturnProviderSpecificTypes; while set, callers of GetValue and
				// GetValues get wrapped provider values.
				if (returnProviderSpecificTypes)
					return GetProviderSpecificValue(i);
				return reader.GetValue(i);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		/// <summary>
		/// Gets all of the values for the columns in the 
		/// current row and stores them in an <see cref="Object"/> array.
		/// </summary>
		/// <param name="values">An array of <see cref="Object"/> into which to copy the attribute columns. </param>
		/// <returns>The number of <see cref="Object"/> instances in the array.</returns>
		public override Int32 GetValues(object[] values)
		{
			// The copy stops at the shorter of FieldCount and the array: with 5 columns, an array
			// of 3 gets 3 values and 3 is returned, while an array of 8 gets 5 and slots 5 to 7
			// are left untouched.
			CheckNotClosed("GetValues");
			CheckHasRow();
			if (values == null) throw new ArgumentNullException("values");
			int count = FieldCount;
			if (values.Length < count)
				count = values.Length;
			for (int i = 0; i < count; i++)
				values[i] = GetValue(i);
			return count;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			try
			{
				// Records are enumerated over the native reader directly, so they skip this
				// class's getters and the provider-specific flag.
				return new DbEnumerator(reader);
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		/// <summary>The adapter's ReturnProviderSpecificTypes for a fill: values are read as the provider's types.</summary>
		internal void SetReturnProviderSpecificTypes(bool value)
		{
			returnProviderSpecificTypes = value;
		}

		public override System.Type GetProviderSpecificFieldType(int i)
		{
			// Depends on the reflection-based GetDB2Type; when DB2TypeMapper has no mapping, the
			// ordinary field type is returned.
			Type type = DB2TypeMapper.ToSystemType(GetDB2Type(i));
			if (type != null)
				return type;
			return GetFieldType(i);
		}

		public override Object GetProviderSpecificValue(int i)
		{
			try
			{
				// The native GetDB2Value result is converted into this library's value type by
				// DB2TypeMapper.WrapValue.
				return DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Value(i));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override Int32 GetProviderSpecificValues(object[] values)
		{
			CheckNotClosed("GetProviderSpecificValues");
			CheckHasRow();
			if (values == null) throw new ArgumentNullException("values");
			// Same bounding rule as GetValues, but always fills in provider-specific values.
			int count = FieldCount;
			if (values.Length < count)
				count = values.Length;
			for (int i = 0; i < count; i++)
				values[i] = GetProviderSpecificValue(i);
			return count;
		}

		public object GetProviderValue(int ordinal)
		{
			try
			{
				// Does not look at returnProviderSpecificTypes, so it gives the wrapped value in
				// every mode.
				return DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Value(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public object GetProviderValue(string name)
		{
			try
			{
				return DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Value(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public Int32 GetDB2Values(object[] values)
		{
			CheckNotClosed("GetDB2Values");
			CheckHasRow();
			if (values == null) throw new ArgumentNullException("values");
			// Uses GetProviderValue, so the copied values do not depend on the provider-specific
			// flag; the count is bounded as in GetValues.
			int count = FieldCount;
			if (values.Length < count)
				count = values.Length;
			for (int i = 0; i < count; i++)
				values[i] = GetProviderValue(i);
			return count;
		}

		/// <summary>
		/// Each typed getter in this family takes the matching native DB2 value, wraps it with
		/// DB2TypeMapper.WrapValue and casts it to the expected wrapper type; a different wrapper
		/// type throws InvalidCastException, which is not wrapped.
		/// </summary>
		public DB2Types.BinaryValue GetDB2Binary2(int ordinal)
		{
			try
			{
				return (DB2Types.BinaryValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Binary(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		/// <summary>
		/// Name-based counterpart of GetDB2Binary2: the ordinal comes from GetOrdinal first, so an
		/// unknown name fails before any value is read.
		/// </summary>
		public DB2Types.BinaryValue GetDB2Binary3(string name)
		{
			try
			{
				return (DB2Types.BinaryValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Binary(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.BlobValue GetDB2Blob2(int ordinal)
		{
			try
			{
				return (DB2Types.BlobValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Blob(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.BlobValue GetDB2Blob3(string name)
		{
			try
			{
				return (DB2Types.BlobValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Blob(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.ClobValue GetDB2Clob2(int ordinal)
		{
			try
			{
				return (DB2Types.ClobValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Clob(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.ClobValue GetDB2Clob3(string name)
		{
			try
			{
				return (DB2Types.ClobValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Clob(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.DateValue GetDB2Date2(int ordinal)
		{
			try
			{
				return (DB2Types.DateValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Date(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.DateValue GetDB2Date3(string name)
		{
			try
			{
				return (DB2Types.DateValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Date(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.DecimalValue GetDB2Decimal2(int ordinal)
		{
			try
			{
				return (DB2Types.DecimalValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Decimal(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.DecimalValue GetDB2Decimal3(string name)
		{
			try
			{
				return (DB2Types.DecimalValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Decimal(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.DecimalFloatValue GetDB2DecimalFloat2(int ordinal)
		{
			try
			{
				return (DB2Types.DecimalFloatValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2DecimalFloat(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.DecimalFloatValue GetDB2DecimalFloat3(string name)
		{
			try
			{
				return (DB2Types.DecimalFloatValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2DecimalFloat(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.DoubleValue GetDB2Double2(int ordinal)
		{
			try
			{
				return (DB2Types.DoubleValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Double(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.DoubleValue GetDB2Double3(string name)
		{
			try
			{
				return (DB2Types.DoubleValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Double(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Int16Value GetDB2Int162(int ordinal)
		{
			try
			{
				return (DB2Types.Int16Value)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Int16(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Int16Value GetDB2Int163(string name)
		{
			try
			{
				return (DB2Types.Int16Value)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Int16(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Int32Value GetDB2Int322(int ordinal)
		{
			try
			{
				return (DB2Types.Int32Value)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Int32(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Int32Value GetDB2Int323(string name)
		{
			try
			{
				return (DB2Types.Int32Value)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Int32(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Int64Value GetDB2Int642(int ordinal)
		{
			try
			{
				return (DB2Types.Int64Value)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Int64(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Int64Value GetDB2Int643(string name)
		{
			try
			{
				return (DB2Types.Int64Value)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Int64(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.RealValue GetDB2Real2(int ordinal)
		{
			try
			{
				return (DB2Types.RealValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Real(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.RealValue GetDB2Real3(string name)
		{
			try
			{
				return (DB2Types.RealValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Real(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Real370Value GetDB2Real3702(int ordinal)
		{
			try
			{
				return (DB2Types.Real370Value)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Real370(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Real370Value GetDB2Real3703(string name)
		{
			try
			{
				return (DB2Types.Real370Value)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Real370(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.RowIdValue GetDB2RowId2(int ordinal)
		{
			try
			{
				return (DB2Types.RowIdValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2RowId(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.RowIdValue GetDB2RowId3(string name)
		{
			try
			{
				return (DB2Types.RowIdValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2RowId(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Db2StringValue GetDB2String2(int ordinal)
		{
			try
			{
				return (DB2Types.Db2StringValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2String(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Db2StringValue GetDB2String3(string name)
		{
			try
			{
				return (DB2Types.Db2StringValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2String(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Db2TimeValue GetDB2Time2(int ordinal)
		{
			try
			{
				return (DB2Types.Db2TimeValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Time(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Db2TimeValue GetDB2Time3(string name)
		{
			try
			{
				return (DB2Types.Db2TimeValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Time(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Db2TimeStampValue GetDB2TimeStamp2(int ordinal)
		{
			try
			{
				return (DB2Types.Db2TimeStampValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2TimeStamp(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Db2TimeStampValue GetDB2TimeStamp3(string name)
		{
			try
			{
				return (DB2Types.Db2TimeStampValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2TimeStamp(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Db2TimeStampOffsetValue GetDB2TimeStampOffset2(int ordinal)
		{
			try
			{
				// Same pattern as the other typed getters, here for timestamp values that carry an
				// offset.
				return (DB2Types.Db2TimeStampOffsetValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2TimeStampOffset(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Db2TimeStampOffsetValue GetDB2TimeStampOffset3(string name)
		{
			try
			{
				return (DB2Types.Db2TimeStampOffsetValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2TimeStampOffset(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Db2XmlValue GetDB2Xml2(int ordinal)
		{
			try
			{
				// XML values are wrapped the same way; the ordinal and name variants differ only
				// in how the column is found.
				return (DB2Types.Db2XmlValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Xml(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Db2XmlValue GetDB2Xml3(string name)
		{
			try
			{
				return (DB2Types.Db2XmlValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2Xml(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Db2XsrObjectIdValue GetDB2XsrObjectId2(int ordinal)
		{
			try
			{
				return (DB2Types.Db2XsrObjectIdValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2XsrObjectId(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public DB2Types.Db2XsrObjectIdValue GetDB2XsrObjectId3(string name)
		{
			try
			{
				return (DB2Types.Db2XsrObjectIdValue)DB2TypeMapper.WrapValue(GetInnerReader().GetDB2XsrObjectId(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public override int Depth
		{
			get
			{
				try
				{
					return reader.Depth;
				}
				catch (IBM.Data.DB2.DB2Exception e)
				{
					throw Db2BulkException.Wrap(e);
				}
			}
		}

		/// <summary>
		/// Reports the native reader's own state, not the closed field, and true when there is no
		/// native reader.
		/// </summary>
		public override bool IsClosed
		{
			get
			{
				if (reader == null)
					return true;
				else
				{
					try
					{
						return reader.IsClosed;
					}
					catch (IBM.Data.DB2.DB2Exception e)
					{
						throw Db2BulkException.Wrap(e);
					}
				}
			}
		}

		/// <summary>
		/// Reads the native reader's non-public IsValidRow property through reflection; returns
		/// false when there is no native reader or the property is not found. Reflection delivers
		/// exceptions from the getter inside TargetInvocationException, so those propagate as that
		/// type.
		/// </summary>
		protected override bool HasRecord()
		{
			try
			{
				if (reader != null)
				{
					PropertyInfo p = reader.GetType().GetProperty("IsValidRow", BindingFlags.Instance | BindingFlags.NonPublic);
					if (p != null)
						return (bool)p.GetValue(reader, null);
				}
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
			return false;
		}

		public bool GetCacheData()
		{
			try
			{
				// Caching is controlled by the native reader; these two methods only read and set
				// its CacheData property.
				return reader.CacheData;
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		public void SetCacheData(bool value)
		{
			try
			{
				reader.CacheData = value;
			}
			catch (IBM.Data.DB2.DB2Exception e)
			{
				throw Db2BulkException.Wrap(e);
			}
		}

		/// <summary>	
		/// Gets the number of rows changed, inserted, or deleted 
		/// by execution of the SQL statement.
		/// </summary>
		public override int RecordsAffected
		{
			get
			{
				try
				{
					return reader.RecordsAffected;
				}
				catch (IBM.Data.DB2.DB2Exception e)
				{
					throw Db2BulkException.Wrap(e);
				}
			}
		}

		public override int FieldCount
		{
			get
			{
				try
				{
					// This count bounds the copies made by GetValues, GetProviderSpecificValues
					// and GetDB2Values.
					return reader.FieldCount;
				}
				catch (IBM.Data.DB2.DB2Exception e)
				{
					throw Db2BulkException.Wrap(e);
				}
			}
		}

		public override int VisibleFieldCount
		{
			get
			{
				try
				{
					return reader.VisibleFieldCount;
				}
				catch (IBM.Data.DB2.DB2Exception e)
				{
					throw Db2BulkException.Wrap(e);
				}
			}
		}

		/// <summary>
		/// Gives the provider-value getters the native reader typed as IBM's class, for its GetDB2*
		/// methods.
		/// </summary>
		private IBM.Data.DB2.DB2DataReader GetInnerReader()
		{
			return reader;
		}

		/// <summary>
		/// Before the first Read the answer comes from HasRows; after that it comes from the last
		/// Read. For an empty result it is true both before reading and after Read returns false,
		/// while for a result with rows it is false until the last row has been passed.
		/// </summary>
		public override bool IsEndOfData()
		{
			if (!readStarted) { return !HasRows; }
			return !hasCurrentRow;
		}

		public override bool HasRows
		{
			get
			{
				try
				{
					return reader.HasRows;
				}
				catch (IBM.Data.DB2.DB2Exception e)
				{
					throw Db2BulkException.Wrap(e);
				}
			}
		}
	}
}
