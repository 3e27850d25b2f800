/*
 * Adapts ADO.NET data classes to MySQL. It has an event-args type that returns the typed command,
 * an abstract result-set base that serves column values out of one shared byte buffer, a DataSet
 * that creates the typed table, and a DataTable that fills itself through a MySqlDataAdapter.
 * Result sets locate each column by an offset and a length into the buffer, and an offset of -1
 * marks NULL. The table rebuilds its adapter and command builder in InitializeCommands and relays
 * the adapter's internal row-update events to handlers added through its Add/Remove methods. It
 * flags identity columns from schema rows, and SyncAutoIncrement later rewinds each column's
 * hidden counter.
 */
namespace Devart.Data.MySql {
	using System;
	using System.Data;
	using System.Reflection;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Data.Common;

	internal class MySqlRowUpdatedEventArgs : System.Data.Common.RowUpdatedEventArgs {
	public MySqlRowUpdatedEventArgs(System.Data.DataRow row, System.Data.IDbCommand command, System.Data.StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping) {
		}

	/// <summary>
	/// Casts the base Command, so a non-null command of another type given to the constructor
	/// throws InvalidCastException here.
	/// </summary>
	public MySqlCommand GetCommand() {
			return (MySqlCommand)Command;
		}
	}
}
namespace Devart.Data.MySql
{
	using System;
	using System.Text;
	using System.Data;
	using System.Data.Common;


	/// <summary>
	/// offsets[i] and lengths[i] give where column i starts in buffer and how many bytes it spans;
	/// subclasses supply row navigation and the data these arrays describe.
	/// </summary>
	internal abstract class ResultSetBaseType : IDisposable {
		protected ColumnMetadata[] columns;
		protected int[] offsets;
		protected int[] lengths;

		/// <summary>
		/// Fixed at construction as the array length (0 for a null array) or as numfields;
		/// reassigning Columns later does not change it.
		/// </summary>
		public readonly int ColumnCount;

		protected MySqlConnectionBase session;

		protected bool isLoaded;
		protected byte[] buffer;

		protected ResultSetBaseType(ColumnMetadata[] arr, MySqlConnectionBase con) {
			columns = arr;
			this.ColumnCount = (columns == null) ? 0 : columns.Length;
			session = con;
		}

		/// <summary>
		/// Leaves columns null, so Columns must be assigned before GetBytes or GetChars2, which
		/// read Columns[i].FieldType.
		/// </summary>
		protected ResultSetBaseType(int numfields, MySqlConnectionBase con) {
			this.ColumnCount = numfields;
			session = con;
		}

		public virtual void Reset() { }

		/// <summary>
		/// Returns the whole row buffer, not a copy; the caller reads column i from offset for
		/// length bytes, and a NULL column reports offset -1.
		/// </summary>
		public virtual byte[] GetBuffer(int i, out int offset, out int length) {
			offset = offsets[i];
			length = lengths[i];

			return buffer;
		}

		public virtual long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) {
			int datalen = lengths[i];
			int offset = offsets[i];

			// For Geometry fields the first 4 bytes are skipped: a 25-byte field is read as 21
			// bytes starting 4 bytes later. Fields of 4 bytes or less are read whole.
			if (Columns[i].FieldType == MySqlFieldType.Geometry && datalen > 4) {
				offset += 4;
				datalen -= 4;
			}

			// A null destination asks only for the field length, following the
			// IDataRecord.GetBytes convention.
			if (buffer == null)
				return datalen;

			// Clips the copy at the end of the field: with datalen 10, fieldOffset 6 and length 8,
			// only 4 bytes are copied and 4 is returned.
			if (fieldOffset + length > datalen)
				length = datalen - (int)fieldOffset;

			// A fieldOffset at or past the end gives a zero or negative length, so nothing is
			// copied and 0 is returned.
			if (length <= 0)
				return 0;

			Buffer.BlockCopy(this.buffer, offset + (int)fieldOffset, buffer, bufferoffset, length);

			return length;
		}

		/// <summary>
		/// Uses the same Geometry skip and clipping as GetBytes, but counts in bytes of the field
		/// and returns that byte count.
		/// </summary>
		public virtual long GetChars2(int i, long fieldOffset, char[] buffer, int bufferoffset, int length) {
			int datalen = lengths[i];
			int offset = offsets[i];

			if (Columns[i].FieldType == MySqlFieldType.Geometry && datalen > 4) {
				offset += 4;
				datalen -= 4;
			}

			if (buffer == null) {
				return datalen;
			}

			if (fieldOffset + length > datalen)
				length = datalen - (int)fieldOffset;

			if (length <= 0)
				return 0;

			// Decodes the clipped byte range with the connection's encoding; with a multibyte
			// encoding, fewer chars than bytes may be written.
			session.GetEncoding().GetChars(this.buffer, offset + (int)fieldOffset, length, buffer, bufferoffset);

			return length;
		}

		/// <summary>
		/// NULL is marked by offset -1 rather than by a zero length, so an empty value and NULL
		/// stay distinct.
		/// </summary>
		public virtual bool IsNull(int i) {
			return offsets[i] == -1;
		}

		public ColumnMetadata[] Columns
		{
			get { return columns; }
			set { columns = value; }
		}
		public virtual bool IsReadOnly() {
			return false;
		}
		public virtual void SetReadOnly(bool value) { }
		#region IDisposable Members

		public abstract void Dispose();

		#endregion
		/// <summary>
		/// The reading methods above only see whatever buffer, offsets and lengths hold when they
		/// are called.
		/// </summary>
		public abstract void SeekRow(int row);

		public abstract bool MoveNext();

		public abstract int FieldCount();

		public abstract bool IsOpen();

		public abstract int RowCount();
	}
}
namespace Devart.Data.MySql
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Data;
	using System.Data.Common;
	using System.Security.Permissions;
	using System.Runtime.Serialization;
	using global::Devart.Common;
	using System.Drawing.Design;

	/// <summary>
	/// DataSet whose CreateTable yields MySqlDataTable and whose base connection is exposed as a
	/// MySqlConnection.
	/// </summary>
	[DesignerSerializer("Devart.Data.MySql.Design.MySqlDataSetSerializer, Devart.Data.MySql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[ToolboxItem(typeof(MySqlDataSetToolboxItem))]
	[Designer("Devart.Data.MySql.Design.MySqlDataSetDesigner, Devart.Data.MySql.Design")]
	[DesignTimeVisible(true)]
	[LocalizedDescription("DbDataSet_Description")]
	internal class MySqlDataSet : DbDataSet {
		bool robust = false;

		public MySqlDataSet()
			: base() {
		}

		public MySqlDataSet(SerializationInfo si, StreamingContext context, bool remoting)
			: base(si, context, remoting) {
		}
		/// <summary>
		/// Design-time serialization writes CurrentConnection when robust is true or a connection
		/// is set; robust starts false.
		/// </summary>
		private bool ShouldSerializeCurrentConnection() {
			return robust || CurrentConnection != null;
		}
		public override DbDataTable CreateTable() {
			return new MySqlDataTable();
		}
		public DataTableCollection TableCollection { get { return Tables; } }
		public DataRelationCollection RelationCollection { get { return Relations; } }
		/// <summary>
		/// The getter casts BaseConnection, so a stored connection of another type throws
		/// InvalidCastException here.
		/// </summary>
		public MySqlConnection CurrentConnection { get { return (MySqlConnection)base.BaseConnection; } set { base.BaseConnection = value; } }

	}
}
namespace Devart.Data.MySql {
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Data;
	using System.Data.Common;
	using System.Reflection;
	using global::Devart.Common;

	/// <summary>
	/// Self-filling table: its select command and connection feed FillRows, and the adapter and
	/// command builder recreated in InitializeCommands apply changes back.
	/// </summary>
	[Serializable]
	[LocalizedDescription("DbDataTable_Description")]
	[ToolboxItem(true)]
	[DesignTimeVisible(true)]
	[Designer("Devart.Data.MySql.Design.MySqlDataTableDesigner, Devart.Data.MySql.Design")]
	[DesignerSerializer("Devart.Data.MySql.Design.MySqlDataTableSerializer, Devart.Data.MySql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	internal class MySqlDataTable : MySqlDataTableBase {
		/// <summary>
		/// Shared by every instance through the static AutoMapping property; when false,
		/// ConfigureIdentity and ApplySchemaColumn do nothing.
		/// </summary>
		private static bool ECustomUpdatesEnabled = true;

		private MySqlRowUpdatedEventHandler miRowUpdatedHandler;
		private MySqlRowUpdatingEventHandler miRowUpdatingHandler;
		/// <summary>
		/// Set by ApplySchemaColumn once any column is flagged auto-increment; SyncAutoIncrement
		/// returns at once while it is false.
		/// </summary>
		private bool hasAutoIncrement;
		/// <summary>
		/// Cached reflection handle to DataColumn's non-public current auto-increment counter,
		/// either a field or a property, whichever GetAutoincField finds.
		/// </summary>
		private MemberInfo autoincCurrent;
		/// <summary>
		/// Read by the ShouldSerialize methods together with the matching properties; each flag
		/// lets a value be serialized even when its property is null.
		/// </summary>
		private bool connectionSet;
		private bool selectCommandSet;
		private bool insertCommandSet;
		private bool updateCommandSet;
		private bool deleteCommandSet;

		/// <summary>
		/// Every constructor ends by suppressing events, so each table starts with event raising
		/// off.
		/// </summary>
		public MySqlDataTable()
			: base() {
			base.SuppressEvents(true);
		}

		public MySqlDataTable(string name)
			: base() {
			TableName = name;
			base.SuppressEvents(true);
		}

		public MySqlDataTable(MySqlCommand cmd)
			: base() {
			SelectCommand = cmd;
			base.SuppressEvents(true);
		}

		public MySqlDataTable(MySqlCommand cmd, MySqlConnection connection)
			: base() {
			SelectCommand = cmd;
			DataConnection = connection;
			base.SuppressEvents(true);
		}

		/// <summary>
		/// tableName becomes the select command's text, and the same connection is set on both the
		/// command and the table.
		/// </summary>
		public MySqlDataTable(string tableName, MySqlConnection connection)
			: base() {
			SelectCommand = new MySqlCommand(tableName, connection);
			DataConnection = connection;
			base.SuppressEvents(true);
		}

		/// <summary>
		/// The connection is created first so that the new command can be bound to it through
		/// DataConnection.
		/// </summary>
		public MySqlDataTable(string tableName, string connectionString)
			: base() {
			DataConnection = new MySqlConnection(connectionString);
			SelectCommand = new MySqlCommand(tableName, DataConnection);
			base.SuppressEvents(true);
		}

		/// <summary>
		/// A disposed table ignores the fill; otherwise CreateUniqueConstraint runs before the base
		/// loads rows.
		/// </summary>
		protected override void FillFromReader(IDataReader idr) {
			if (Disposed)
				return;

			CreateUniqueConstraint();
			base.FillFromReader(idr);
		}

		/// <summary>
		/// Joins the provider's existing filter and the new one with AND in parentheses, so a=1 and
		/// b=2 give (a=1) AND (b=2). An empty existing filter is simply replaced, and any failure
		/// returns provider unchanged, which drops the new filter.
		/// </summary>
		protected override string BuildFilter(string provider, string filter) {
			try {
				CommandFilterInfo info = CommandFilterInfo.Create(provider, CommandFilterInfoType.Table);
				info.Filter = (info.Filter == string.Empty) ? filter : "(" + info.Filter + ") AND (" + filter + ")";
				return info.ToString();
			} catch {
				return provider;
			}
		}

		protected MySqlDataTable(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext context)
			: base(si, context) {
			base.SuppressEvents(true);
		}

		/// <summary>
		/// Clears and disposes any previous adapter, then builds a fresh adapter and command
		/// builder and hooks its internal row events. base.InitializeCommands runs last, after
		/// DataAdapter already holds the new adapter.
		/// </summary>
		protected override void InitializeCommands() {
			if (DataAdapter != null) {
				DataAdapter.TableMappings.Clear();
				DataAdapter.Dispose();
			}
			DataAdapter = new MySqlDataAdapter();
			CommandBuilder = new MySqlCommandBuilder((MySqlDataAdapter)DataAdapter);
			((MySqlDataAdapter)DataAdapter).AddInternalRowUpdatedHandler(new MySqlRowUpdatedEventHandler(HandleRowUpdated));
			((MySqlDataAdapter)DataAdapter).AddInternalRowUpdatingHandler(new MySqlRowUpdatingEventHandler(HandleRowUpdating));

			base.InitializeCommands();
		}

		protected override void ApplyRowValue(object obj) {
			base.ApplyValue(obj);
		}

		/// <summary>
		/// Relays the adapter's event to subscribers added through AddRowUpdating; with none,
		/// nothing happens.
		/// </summary>
		private void HandleRowUpdating(object source, MySqlRowUpdatingEventArgs args) {
			if (miRowUpdatingHandler != null)
				miRowUpdatingHandler(source, args);
		}

		private void HandleRowUpdated(object source, MySqlRowUpdatedEventArgs args) {
			if (miRowUpdatedHandler != null)
				miRowUpdatedHandler(source, args);
		}

		private bool ShouldSerializeSelectCommand() {
			return selectCommandSet || SelectCommand != null;
		}
		private bool ShouldSerializeDeleteCommand() {
			return deleteCommandSet || DeleteCommand != null;
		}
		private bool ShouldSerializeUpdateCommand() {
			return updateCommandSet || UpdateCommand != null;
		}
		private bool ShouldSerializeInsertCommand() {
			return insertCommandSet || InsertCommand != null;
		}
		private bool ShouldSerializeDataConnection() {
			return connectionSet || DataConnection != null;
		}
		private bool ShouldSerializeTableMapping() {
			// The mapping is serialized only when it differs from an empty one: it has column
			// mappings, a non-empty DataSetTable, or a non-empty SourceTable.
			return TableMapping != null && (TableMapping.ColumnMappings.Count > 0 || TableMapping.DataSetTable != "" || !string.IsNullOrEmpty(TableMapping.SourceTable));
		}

		/// <summary>
		/// Each getter casts the base value, so a connection or command of another type throws
		/// InvalidCastException on read.
		/// </summary>
		public MySqlConnection DataConnection { get { return (MySqlConnection)Connector; } set { base.SetConnector(value); } }
		public MySqlCommand SelectCommand { get { return (MySqlCommand)GetSelect(); } set { base.SetSelect(value); } }
		public MySqlCommand DeleteCommand { get { return (MySqlCommand)GetDelete(); } set { SetDelete(value); } }
		public MySqlCommand InsertCommand { get { return (MySqlCommand)GetInsert(); } set { SetInsert(value); } }
		public MySqlCommand UpdateCommand { get { return (MySqlCommand)GetUpdate(); } set { SetUpdate(value); } }

		/// <summary>
		/// Reads at most maxRecords rows from startRecord through ExecuteReaderWithLimits and
		/// returns FillFromReader's count.
		/// </summary>
		protected override int FillRows(DbCommand command, int startRecord, int maxRecords) {
			CommandBehavior behavior = ReaderBehavior;
			bool opened = false;
			// A connection opened here is closed again when the reader is disposed. This happens
			// because CloseConnection is added to ReaderBehavior.
			if (command.Connection != null && command.Connection.State == ConnectionState.Closed) {
				command.Connection.Open();
				opened = true;
				behavior |= CommandBehavior.CloseConnection;
			}
			try {
				using (MySqlDataReader reader = ((MySqlCommand)command).ExecuteReaderWithLimits(behavior, startRecord, maxRecords)) {
					return FillFromReader(reader, startRecord, maxRecords);
				}
			} catch {
				// On failure, a connection opened here is closed before rethrowing, since the
				// reader that would have closed it may never have been created.
				if (opened)
					command.Connection.Close();
				throw;
			}
		}

		/// <summary>
		/// Acts only once the data reader has closed. It takes the first AutoIncrement column and,
		/// if every schema row names the same base table and schema, passes them to CollationHelper
		/// to configure that column.
		/// </summary>
		protected override void ConfigureIdentity(DataTable dt) {
			if (HasIdentitySupport() && ECustomUpdatesEnabled && DataReader != null && DataReader.IsClosed) {
				DataColumn identity = null;
				foreach (DataColumn col in Columns) {
					if (col.AutoIncrement) {
						identity = col;
						break;
					}
				}

				if (identity != null) {
					string schema = null;
					string table = null;

					// Schema and table start from the first row, and any row naming a different
					// table or schema clears both. A join over two tables, or an empty schema
					// table, therefore configures nothing.
					if (dt.Rows.Count > 0) {
						schema = dt.Rows[0][SchemaTableColumn.BaseSchemaName] as string;
						table = dt.Rows[0][SchemaTableColumn.BaseTableName] as string;
					}
					foreach (DataRow dr in dt.Rows) {
						if (		table != dr[SchemaTableColumn.BaseTableName] as string ||
									schema != dr[SchemaTableColumn.BaseSchemaName] as string) {						
							schema = null;
							table = null;
							break;
						}
					}

					// Only the schema is quoted here; the table name is passed as it is.
					if (QuoteIdentifiersInSqlText && !string.IsNullOrEmpty(schema))
						schema = Driver.QuoteIdentifier(schema);

					// When the table has no connection of its own, the select command's connection
					// is used.
					if (table != null)
						global::Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper.ConfigureAutoIncrementColumn(identity, (DataConnection == null) ? SelectCommand.GetConnection() : DataConnection, schema, table);
				}
			}
		}

		/// <summary>
		/// A column is flagged only when its schema row marks it both auto-increment and not
		/// nullable. MySqlDecimal columns become decimal and record count as IdentityColumn, byte
		/// columns keep their type, and other types only get AutoIncrement set.
		/// </summary>
		protected override void ApplySchemaColumn(DataColumn col, DataRow dr, int count) {
			if (HasIdentitySupport() && ECustomUpdatesEnabled && dr.Table.Columns.Contains(SchemaTableOptionalColumn.IsAutoIncrement) && dr[SchemaTableOptionalColumn.IsAutoIncrement] != null && Convert.ToBoolean(dr[SchemaTableOptionalColumn.IsAutoIncrement]) && !Convert.ToBoolean(dr[SchemaTableColumn.AllowDBNull])) {
				if (col.DataType == typeof(MySqlDecimal) || col.DataType == typeof(byte)) {
					Type type = col.DataType;
					if (type == typeof(MySqlDecimal)) {
						type = typeof(decimal);
						IdentityColumn = count;
					}
					col.AutoIncrement = true;
					col.DataType = type;
				}
				else {
					col.AutoIncrement = true;
				}
				hasAutoIncrement = true;
			}
		}

		protected override void SyncAutoIncrement(DataRow row) {
			if (!hasAutoIncrement)
				return;

			// LAMESPEC: DataColumn has no public property to work with
			// autoincrement, hack is used to workaround this case
			// currently we store row AI info and then the original number is recovered
			GetAutoincField(ref autoincCurrent);
			// Neither member was found by reflection, so the counter cannot be adjusted.
			if (autoincCurrent == null)
				return;

			long value1, value2;
			foreach (DataColumn col in Columns) {
				if (col.AutoIncrement) {
					if (autoincCurrent.MemberType == MemberTypes.Field)
						value1 = (long)((FieldInfo)autoincCurrent).GetValue(col);
					else
						value1 = (long)((PropertyInfo)autoincCurrent).GetValue(col, null);

					value2 = Convert.ToInt64(row[col]);
					// Rewinds only when the counter is exactly one step ahead of the row's value:
					// with step 1, row value 7 and counter 8, the counter becomes 7.
					if (value1 == value2 + col.AutoIncrementStep) {
						// A field is written directly. A property is written only when the seed
						// differs from the target; otherwise the seed is set to value1 and then
						// back to the target.
						if (autoincCurrent.MemberType == MemberTypes.Field)
							((FieldInfo)autoincCurrent).SetValue(col, value1 - col.AutoIncrementStep);
						else if (col.AutoIncrementSeed != value1 - col.AutoIncrementStep)
							((PropertyInfo)autoincCurrent).SetValue(col, value1 - col.AutoIncrementStep, null);
						else {
							// Workaround for .NET 2.0 bug with AutoIncrementSeed property
							col.AutoIncrementSeed = value1;
							col.AutoIncrementSeed = value1 - col.AutoIncrementStep;
						}
					}
				}
			}
		}

		/// <summary>
		/// Tries the private field first and the property only if no field exists; once a member is
		/// cached, later calls do no reflection.
		/// </summary>
		private void GetAutoincField(ref MemberInfo autoincCurrent) {
			if (autoincCurrent == null) {
				autoincCurrent = typeof(DataColumn).GetField("autoIncrementCurrent", BindingFlags.NonPublic | BindingFlags.Instance);
				if (autoincCurrent == null)
					autoincCurrent = typeof(DataColumn).GetProperty("AutoIncrementCurrent", BindingFlags.NonPublic | BindingFlags.Instance);
			}
		}

		public override bool IsSuppressingEvents() {
			return base.IsSuppressingEvents();
		}

		public override void SuppressEvents(bool value) {
			base.SuppressEvents(value);
		}

		/// <summary>
		/// Combines into the delegate that HandleRowUpdated invokes, so a handler added twice runs
		/// twice.
		/// </summary>
		public void AddRowUpdated(MySqlRowUpdatedEventHandler value) {
			miRowUpdatedHandler += value;
		}

		public void RemoveRowUpdated(MySqlRowUpdatedEventHandler value) {
			miRowUpdatedHandler -= value;
		}

		public void AddRowUpdating(MySqlRowUpdatingEventHandler value) {
			miRowUpdatingHandler += value;
		}

		public void RemoveRowUpdating(MySqlRowUpdatingEventHandler value) {
			miRowUpdatingHandler -= value;
		}

		public DataTableMapping TableMapping {
			get { return base.GetDataAdapterTableMapping(); }
		}
		public string MappedTableName {
			get { return base.GetMappedTableName(); }
			set { SetMappedTableName(value); }
		}
		public string DataSetTableName {
			get { return base.GetDataSetTableName(); }
			set { SetDataSetTableName(value); }
		}
		public string SourceTableName {
			get { return base.GetSourceTableName(); }
			set { SetSourceTableName(value); }
		}
		public string ColumnMappingKey {
			get { return base.GetColumnMappingKey(); }
			set { SetColumnMappingKey(value); }
		}

		/// <summary>
		/// Static: changing it alters identity handling for every MySqlDataTable.
		/// </summary>
		public static bool AutoMapping {
			get { return ECustomUpdatesEnabled; }
			set { ECustomUpdatesEnabled = value; }
		}

		/// <summary>
		/// Empties the mapping, after which ShouldSerializeTableMapping returns false.
		/// </summary>
		private void InvalidateMapping() {
			TableMapping.DataSetTable = "";
			TableMapping.SourceTable = "";
			TableMapping.ColumnMappings.Clear();
		}

	}
}
