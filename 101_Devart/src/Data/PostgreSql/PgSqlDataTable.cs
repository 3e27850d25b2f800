/*
 * Fills a DataTable from a PgSqlCommand through the PgSqlDataAdapter that kb creates, and passes
 * the adapter's row update events on to handlers added on the table. Composite values (PgSqlRow)
 * are handled in three modes. With FlatColumns true, the default, a composite column keeps the
 * PgSqlRow itself. With FlatColumns false and NestedRows true, kf copies each value's fields into
 * columns named like "addr.city", kh rebuilds the PgSqlRow from them for added or modified rows,
 * and ki clears it again. With both false, ko exposes the fields as extra binding properties. kd
 * refills CompositeTypes and the ordinal map cwp from the reader.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using Devart.Common;
using Devart.Data;

namespace Devart.Data.PostgreSql
{
	[Serializable]
	[DesignerSerializer("Devart.Data.PostgreSql.Design.PgSqlDataTableSerializer, Devart.Data.PostgreSql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[ToolboxItem(true)]
	[DesignTimeVisible(true)]
	[Designer("Devart.Data.PostgreSql.Design.PgSqlDataTableDesigner, Devart.Data.PostgreSql.Design")]
	[ResourceKey("DbDataTable_Description")]
	internal class PgSqlDataTable : PgSqlDataTableBase, ISupportInitialize
	{
		/// <summary>
		/// FlatColumns starts true and NestedRows keeps the bool default false, so composite values
		/// are stored whole unless a caller changes the modes.
		/// </summary>
		public PgSqlDataTable()
		{
			this.flatColumns = true;
			this.CompositeTypes = ConnectionStringHelper.a(true);
			this.connectionSet = false;
			this.selectCommandSet = false;
			this.updateCommandSet = false;
			this.insertCommandSet = false;
			this.deleteCommandSet = false;
		}

		/// <summary>
		/// Each Has method is true when its set flag is on or the matching property is non-null.
		/// </summary>
		private bool HasConnection()
		{
			return this.connectionSet || this.Connection != null;
		}

		private bool HasSelectCommand()
		{
			return this.selectCommandSet || this.SelectCommand != null;
		}

		private bool HasUpdateCommand()
		{
			return this.updateCommandSet || this.UpdateCommand != null;
		}

		private bool HasInsertCommand()
		{
			return this.insertCommandSet || this.InsertCommand != null;
		}

		private bool HasDeleteCommand()
		{
			return this.deleteCommandSet || this.DeleteCommand != null;
		}

		/// <summary>
		/// True when the mapping has any column mappings, a DataSetTable other than the empty
		/// string, or a non-null SourceTable.
		/// </summary>
		private bool HasTableMapping()
		{
			return this.TableMapping != null && (this.TableMapping.ColumnMappings.Count > 0 || !("" == this.TableMapping.DataSetTable) || this.TableMapping.SourceTable != null);
		}

		public PgSqlDataTable(string tableName) : this()
		{
			// base.TableName sets DataTable's own property, not the hiding TableName below that
			// goes through i.
			base.TableName = tableName;
		}

		public PgSqlDataTable(PgSqlCommand selectCommand) : this()
		{
			this.SelectCommand = selectCommand;
		}

		public PgSqlDataTable(PgSqlCommand selectCommand, PgSqlConnection connection) : this()
		{
			this.SelectCommand = selectCommand;
			this.Connection = connection;
		}

		public PgSqlDataTable(string selectCommandText, PgSqlConnection connection) : this()
		{
			this.SelectCommand = new PgSqlCommand(selectCommandText, connection);
			this.Connection = connection;
		}

		public PgSqlDataTable(string selectCommandText, string connectionString) : this()
		{
			// The table creates its own connection here, and the select command is built on that
			// same instance.
			this.Connection = new PgSqlConnection(connectionString);
			this.SelectCommand = new PgSqlCommand(selectCommandText, this.Connection);
		}

		/// <summary>
		/// Deserialization resets the same defaults as the public constructor; FlatColumns and
		/// NestedRows are not read from info here.
		/// </summary>
		protected PgSqlDataTable(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			this.flatColumns = true;
			this.CompositeTypes = ConnectionStringHelper.a(true);
			this.connectionSet = false;
			this.selectCommandSet = false;
			this.updateCommandSet = false;
			this.insertCommandSet = false;
			this.deleteCommandSet = false;
		}

		protected override void kb()
		{
			// Each call replaces the adapter: the old one's table mappings are cleared, a new
			// PgSqlDataAdapter takes cvo as its select command, a PgSqlCommandBuilder is attached,
			// and its internal RowUpdating and RowUpdated handlers forward to this table's
			// subscribers.
			if (this.cxq != null)
			{
				this.cxq.TableMappings.Clear();
			}
			this.cxq = new PgSqlDataAdapter();
			this.cxq.SelectCommand = this.cvo;
			this.cxr = new PgSqlCommandBuilder((PgSqlDataAdapter)this.cxq);
			((PgSqlDataAdapter)this.cxq).AddInternalRowUpdatedHandler(new PgSqlRowUpdatedEventHandler2(this.OnRowUpdated));
			((PgSqlDataAdapter)this.cxq).AddInternalRowUpdatingHandler(new PgSqlRowUpdatedEventHandler(this.OnRowUpdating));
			base.kb();
		}

		/// <summary>
		/// Raises the table's RowUpdated delegate with the adapter's sender and args; nothing
		/// happens when no handler was added through AddRowUpdated.
		/// </summary>
		private void OnRowUpdated(object sender, PgSqlRowUpdatedEventArgs2 e)
		{
			if (this.rowUpdated != null)
			{
				this.rowUpdated(sender, e);
			}
		}

		private void OnRowUpdating(object sender, PgSqlRowUpdatedEventArgs e)
		{
			if (this.rowUpdating != null)
			{
				this.rowUpdating(sender, e);
			}
		}

		protected override void kc(object value)
		{
			base.b(value);
		}

		protected override void kd(bool required)
		{
			this.ai();
			DataTable kr = this.kr();
			PgSqlDataReader reader = this.cvt as PgSqlDataReader;
			// Without a schema table, a build that is not required just returns, while a required
			// one throws ArgumentNullException.
			if (kr == null)
			{
				if (!required)
				{
					return;
				}
				throw new ArgumentNullException("schemaTable");
			}
			else
			{
				if (reader != null)
				{
					// A fresh ordinal map is made for every build; AddColumnsFromReader fills it
					// and replaces CompositeTypes through its out parameter.
					this.cwp = new Hashtable();
					PgSqlDataAdapter.AddColumnsFromReader(this, reader, this.TableMapping, this.bx(), this.cwp, out this.CompositeTypes);
					if (kr == null)
					{
						return;
					}
					int count = kr.Rows.Count;
					ArrayList arrayList = new ArrayList();
					string text = null;
					bool flag = false;
					// Each schema row whose ordinal maps to a column index of 0 or more is applied
					// to that column; a negative index means the field has no column.
					for (int i = 0; i < count; i++)
					{
						int num = (int)this.cwp[i];
						if (num >= 0)
						{
							DataRow dataRow = kr.Rows[i];
							DataColumn dataColumn = this.bl()[num];
							string text2 = dataRow[SchemaColumnNames.BaseTableName] as string;
							// Key columns are collected only while all mapped rows share one base
							// table: if the first mapped row has no base table, or a later row
							// names a different one, the list is dropped. Rows from orders,
							// orders, customers, for example, end with no key.
							if (text == null)
							{
								if (string.IsNullOrEmpty(text2))
								{
									text = "";
									arrayList = null;
								}
								else
								{
									text = text2;
								}
							}
							else if (!string.IsNullOrEmpty(text2) && text != text2)
							{
								text = "";
								arrayList = null;
							}
							object obj = dataRow[SchemaColumnNames.IsKey];
							// A key column is collected only under MissingSchemaAction.AddWithKey,
							// and a single nullable key column is enough to set flag.
							if (arrayList != null && this.b0() == MissingSchemaAction.AddWithKey && obj is bool && (bool)obj)
							{
								arrayList.Add(dataColumn);
								if (!flag)
								{
									object obj2 = dataRow[SchemaColumnNames.AllowDBNull];
									if (obj2 is bool && (bool)obj2)
									{
										flag = true;
									}
								}
							}
							object obj3 = dataRow[SchemaColumnNames.IsUnique];
							// Unique columns that are not keys get DataColumn.Unique, again only
							// under AddWithKey.
							if (this.b0() == MissingSchemaAction.AddWithKey && obj3 is bool && (bool)obj3 && (!(obj is bool) || !(bool)obj))
							{
								dataColumn.Unique = true;
							}
							// ReadOnly and AllowDBNull are copied for every mapped column,
							// whatever the schema action.
							dataColumn.ReadOnly = (bool)dataRow[SchemaOptionalColumnNames.IsReadOnly];
							dataColumn.AllowDBNull = (bool)dataRow[SchemaColumnNames.AllowDBNull];
						}
					}
					if (arrayList != null && arrayList.Count > 0)
					{
						// Keys that are all non-nullable go to this.a; if any key column allows
						// nulls, a UniqueConstraint over the same columns is added instead, unless
						// an equal constraint already exists.
						if (!flag)
						{
							this.a((DataColumn[])arrayList.ToArray(typeof(DataColumn)));
						}
						else
						{
							UniqueConstraint uniqueConstraint = new UniqueConstraint("", (DataColumn[])arrayList.ToArray(typeof(DataColumn)));
							ConstraintCollection constraints = this.bm();
							for (int j = 0; j < constraints.Count; j++)
							{
								if (uniqueConstraint.Equals(constraints[j]))
								{
									uniqueConstraint = null;
									break;
								}
							}
							if (uniqueConstraint != null)
							{
								constraints.Add(uniqueConstraint);
							}
						}
					}
				}
				else
				{
					// Readers other than PgSqlDataReader get their schema from the adapter's
					// FillSchema with SchemaType.Mapped.
					this.DataAdapter.FillSchema(this, SchemaType.Mapped);
				}
				return;
			}
		}

		protected override string ke(string sql, string limit)
		{
			// The SQL is parsed as a select statement, given the limit through statement.c and
			// turned back into text.
			SelectStatement statement = SelectStatement.Parse(sql, SqlDialect.h);
			statement.c(limit);
			return statement.ToString();
		}

		/// <summary>
		/// Recursive: field columns are named by prefix plus field name, so field city of column
		/// addr lands in "addr.city" and a nested geo.lat in "addr.geo.lat".
		/// </summary>
		private void CopyRowToDataRow(string prefix, PgSqlRow row, DataRow dataRow, ColumnCollection columns)
		{
			for (int i = 0; i < columns.Count; i++)
			{
				PgSqlColumn column = columns[i];
				int num = this.bl().IndexOf(prefix + column.Name);
				// A leaf field is written only when a column of that name exists; bx() chooses
				// between the row indexer and GetValueOrNull.
				if (num >= 0 && column.CompositeType == null)
				{
					if (!this.bx())
					{
						dataRow[num] = row[column];
					}
					else
					{
						dataRow[num] = row.GetValueOrNull(column);
					}
				}
				if (column.CompositeType != null)
				{
					PgSqlType type = column.Type;
					// Only composite fields of type Row holding a PgSqlRow are descended into; a
					// null nested row leaves its columns unchanged.
					if (type == PgSqlType.Row)
					{
						PgSqlRow nestedRow = row[column] as PgSqlRow;
						if (nestedRow != null)
						{
							this.CopyRowToDataRow(prefix + column.Name + ".", nestedRow, dataRow, column.CompositeType.Columns);
						}
					}
				}
			}
		}

		protected override void kf(DataRow dataRow, int columnIndex, IDataReader reader, int ordinal)
		{
			PgSqlDataReader dataReader = (PgSqlDataReader)reader;
			PgSqlType pgSqlType = dataReader.GetColumnType(ordinal);
			object obj;
			// cwx selects GetProviderSpecificValue over GetValue.
			if (this.cwx)
			{
				obj = dataReader.GetProviderSpecificValue(ordinal);
			}
			else
			{
				obj = dataReader.GetValue(ordinal);
			}
			// In expanded mode a Row value is not stored in its own column; its fields go to the
			// dotted columns, prefixed with the name of the column that cwp maps this ordinal to.
			// A value that is not a PgSqlRow, such as DBNull, writes nothing.
			if (pgSqlType == PgSqlType.Row && !this.flatColumns && this.nestedRows)
			{
				PgSqlRow row = obj as PgSqlRow;
				if (row != null)
				{
					this.CopyRowToDataRow(this.bl()[(int)this.cwp[ordinal]].ColumnName + ".", row, dataRow, row.Descriptor.Columns);
				}
			}
			else
			{
				dataRow[columnIndex] = obj;
			}
		}

		/// <summary>
		/// In expanded mode each reader field is handled here; a field missing from cwp is skipped.
		/// </summary>
		protected override void kg(DataRow dataRow)
		{
			if (!this.flatColumns && this.nestedRows)
			{
				int fieldCount = this.cvt.FieldCount;
				for (int i = 0; i < fieldCount; i++)
				{
					object obj = this.cwp[i];
					int num = -1;
					if (obj != null)
					{
						num = (int)obj;
					}
					if (num >= 0)
						this.kf(dataRow, num, this.cvt, i);
				}
			}
			else
			{
				base.kg(dataRow);
			}
		}

		/// <summary>
		/// Inverse of CopyRowToDataRow: each field is read from the column named prefix plus field
		/// name, and nested composites get a new PgSqlRow filled the same way. Every such column
		/// must exist, since the DataRow indexer throws on an unknown name.
		/// </summary>
		private void CopyDataRowToRow(string prefix, PgSqlRow row, DataRow dataRow)
		{
			ColumnCollection columns = row.Descriptor.Columns;
			for (int i = 0; i < columns.Count; i++)
			{
				PgSqlColumn column = columns[i];
				string text = prefix + column.ColumnName;
				if (column.CompositeType == null)
				{
					row[column] = dataRow[text];
				}
				else
				{
					PgSqlRow nestedRow = new PgSqlRow(column.CompositeType);
					this.CopyDataRowToRow(text + ".", nestedRow, dataRow);
					row[column] = nestedRow;
				}
			}
		}

		protected override void kh(DataRow dataRow)
		{
			if (!this.flatColumns && this.nestedRows)
			{
				DataRowState rowState = dataRow.RowState;
				// Only added and modified rows are rebuilt, and only composite columns that are
				// DBNull; a column already holding a PgSqlRow, or one with no entry in
				// CompositeTypes, is left as it is.
				if (rowState == DataRowState.Added || rowState == DataRowState.Modified)
				{
					for (int i = 0; i < this.bl().Count; i++)
					{
						DataColumn dataColumn = this.bl()[i];
						if (dataColumn.DataType == typeof(PgSqlRow) && dataRow[dataColumn] == DBNull.Value)
						{
							PgSqlCompositeType compositeType = this.CompositeTypes[dataColumn.ColumnName] as PgSqlCompositeType;
							if (compositeType != null)
							{
								PgSqlRow row = new PgSqlRow(compositeType);
								this.CopyDataRowToRow(dataColumn.ColumnName + ".", row, dataRow);
								dataRow[dataColumn] = row;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Counterpart of kh: in expanded mode composite columns are reset to DBNull, so the next
		/// kh call, which only fills DBNull composite columns, rebuilds them from the dotted
		/// columns.
		/// </summary>
		protected override void ki(DataRow dataRow)
		{
			if (!this.flatColumns && this.nestedRows)
			{
				for (int i = 0; i < this.bl().Count; i++)
				{
					DataColumn dataColumn = this.bl()[i];
					if (dataColumn.DataType == typeof(PgSqlRow) && dataRow[dataColumn] != DBNull.Value)
					{
						dataRow[dataColumn] = DBNull.Value;
					}
				}
			}
		}

		/// <summary>
		/// NestedRows and FlatColumns are copied by hand.
		/// </summary>
		public override DataTable Clone()
		{
			PgSqlDataTable table = (PgSqlDataTable)base.Clone();
			table.NestedRows = this.NestedRows;
			table.FlatColumns = this.FlatColumns;
			return table;
		}

		protected override PropertyDescriptorCollection kj(PropertyDescriptor[] listAccessors)
		{
			PropertyDescriptorCollection result;
			// Applies when the first list accessor names a column of this table: its fields are
			// described from the PgSqlRow in the first row that is not deleted. An empty table, a
			// table of only deleted rows, or a first live value that is not a PgSqlRow gives an
			// empty collection.
			if (listAccessors != null && listAccessors.Length != 0 && this.bl().IndexOf(listAccessors[0].Name) >= 0)
			{
				PropertyDescriptorCollection propertyDescriptorCollection = new PropertyDescriptorCollection(null);
				PropertyDescriptor propertyDescriptor = listAccessors[0];
				DataRow dataRow = null;
				for (int i = 0; i < this.Rows.Count; i++)
				{
					DataRow dataRow2 = this.Rows[i];
					if (dataRow2.RowState != DataRowState.Deleted)
					{
						dataRow = dataRow2;
						break;
					}
				}
				if (dataRow == null)
				{
					result = propertyDescriptorCollection;
				}
				else
				{
					object obj = dataRow[propertyDescriptor.Name];
					if (obj is PgSqlRow)
					{
						PgSqlRowView.GetProperties(propertyDescriptorCollection, ((PgSqlRow)obj).Descriptor, listAccessors, 1);
					}
					else
					{
						propertyDescriptorCollection.Clear();
					}
					result = propertyDescriptorCollection;
				}
			}
			else
			{
				result = base.kj(listAccessors);
			}
			return result;
		}

		protected override object kk(object value, Type type, IEditableObject owner, PropertyDescriptor descriptor)
		{
			object result;
			// PgSqlRow values are wrapped in a PgSqlRowView bound to the owning row and
			// descriptor; kl reports the matching view type, so the two must change together.
			if (type == typeof(PgSqlRow))
			{
				PgSqlRowView pgSqlRowView = new PgSqlRowView((PgSqlRow)value, owner, descriptor);
				result = pgSqlRowView;
			}
			else
			{
				result = base.kk(value, type, owner, descriptor);
			}
			return result;
		}

		protected override Type kl(Type type)
		{
			Type result;
			if (type == typeof(PgSqlRow))
			{
				result = typeof(PgSqlRowView);
			}
			else
			{
				result = type;
			}
			return result;
		}

		protected override void km(DataRow dataRow)
		{
			// After the base step, each cvj column that is DBNull in this row and has PgSqlRow as
			// its type gets an empty PgSqlRow of the type in CompositeTypes, except in expanded
			// mode, where kh builds those values.
			base.km(dataRow);
			foreach (DataColumn dataColumn in this.cvj.Columns)
			{
				if (dataRow[dataColumn.ColumnName] == DBNull.Value)
				{
					PgSqlCompositeType dataType = (PgSqlCompositeType)this.CompositeTypes[dataColumn.ColumnName];
					if (dataColumn.DataType == typeof(PgSqlRow) && (this.flatColumns || !this.nestedRows))
					{
						dataRow[dataColumn.ColumnName] = new PgSqlRow(dataType);
					}
				}
			}
		}

		/// <summary>
		/// Opens a closed connection and adds CloseConnection so that closing the reader
		/// also closes the connection. The reader is closed even if filling fails, and the
		/// connection opened here is closed when the query itself fails.
		/// </summary>
		protected override int kn(DbCommand command, int startRecord, int maxRecords)
		{
			CommandBehavior commandBehavior = this.b3();
			bool opened = command.Connection != null && command.Connection.State == ConnectionState.Closed;
			if (opened)
			{
				command.Connection.Open();
				commandBehavior |= CommandBehavior.CloseConnection;
			}
			PgSqlDataReader dataReader;
			try
			{
				// kq runs before execution; it is empty in this class.
				this.kq();
				dataReader = ((PgSqlCommand)command).ExecuteDataReaderPaged(commandBehavior, startRecord, maxRecords);
			}
			catch
			{
				if (opened)
					command.Connection.Close();
				throw;
			}
			int result;
			try
			{
				// A connection already open on entry stays open, since CloseConnection is only
				// added when this method opened it.
				result = ((PgSqlDataAdapter)this.DataAdapter).FillTable(this, dataReader);
			}
			finally
			{
				dataReader.Close();
			}
			return result;
		}

		/// <summary>
		/// Recursive like CopyRowToDataRow: one descriptor per leaf field, named prefix plus field
		/// name, skipped when a property of that name already exists. A descriptor found in cwo by
		/// exact name is reused; otherwise a PgSqlFieldDescriptor is made. Composite fields are
		/// followed only when their type is Row.
		/// </summary>
		private void AddColumnProperties(string prefix, PropertyDescriptorCollection properties, ColumnCollection columns)
		{
			for (int i = 0; i < columns.Count; i++)
			{
				PgSqlColumn column = columns[i];
				string text = prefix + column.Name;
				if (column.CompositeType == null)
				{
					if (properties[text] == null)
					{
						Type type;
						// A Row field without a composite type is exposed as int when FlatColumns
						// is false; other fields get the CLR type for their PgSqlType and array
						// flag.
						if (!this.flatColumns && column.Type == PgSqlType.Row)
						{
							type = typeof(int);
						}
						else
						{
							type = PgSqlUtils.PgSqlTypeToType((int)column.Type, column.IsArray);
						}
						PropertyDescriptor propertyDescriptor = null;
						if (this.cwo != null)
						{
							propertyDescriptor = this.cwo.Find(text, false);
						}
						if (propertyDescriptor == null)
						{
							propertyDescriptor = new PgSqlFieldDescriptor(type, text);
						}
						properties.Add(propertyDescriptor);
					}
				}
				else if (column.Type == PgSqlType.Row)
				{
					this.AddColumnProperties(text + ".", properties, column.CompositeType.Columns);
				}
			}
		}

		protected override void ko(PropertyDescriptorCollection properties, DataColumn column)
		{
			// With both flags false, a composite column is replaced by properties for its fields
			// and is not exposed itself.
			if (!this.flatColumns && !this.nestedRows)
			{
				PgSqlCompositeType compositeType = (PgSqlCompositeType)this.CompositeTypes[column.ColumnName];
				if (compositeType != null)
				{
					this.AddColumnProperties(column.ColumnName + ".", properties, compositeType.Columns);
					return;
				}
			}
			// In expanded mode composite columns are hidden from binding, leaving their dotted
			// field columns; other columns go to base.ko.
			if (this.flatColumns || !this.nestedRows || !(column.DataType == typeof(PgSqlRow)))
			{
				base.ko(properties, column);
			}
		}

		internal DataCommand DataAdapter
		{
			get
			{
				this.@as();
				return this.cxq;
			}
		}

		private void ClearTableMapping()
		{
			this.TableMapping.DataSetTable = "";
			this.TableMapping.SourceTable = "";
			this.TableMapping.ColumnMappings.Clear();
		}

		internal object GetCellValue(DataRowView row, object component, PropertyDescriptor descriptor)
		{
			return this.b(row, component, descriptor);
		}

		public PgSqlConnection Connection
		{
			get
			{
				return (PgSqlConnection)this.a6();
			}
			set
			{
				this.b(value);
			}
		}

		public PgSqlCommand SelectCommand
		{
			get
			{
				return (PgSqlCommand)this.a7();
			}
			set
			{
				base.b(value);
			}
		}

		public PgSqlCommand InsertCommand
		{
			get
			{
				return (PgSqlCommand)this.a8();
			}
			set
			{
				base.c(value);
			}
		}

		public PgSqlCommand UpdateCommand
		{
			get
			{
				return (PgSqlCommand)this.a9();
			}
			set
			{
				base.d(value);
			}
		}

		public PgSqlCommand DeleteCommand
		{
			get
			{
				return (PgSqlCommand)this.ba();
			}
			set
			{
				this.e(value);
			}
		}

		public System.Data.Common.DataTableMapping TableMapping
		{
			get
			{
				return this.a5();
			}
		}

		/// <summary>
		/// The setter only stores the flag; it takes effect wherever fill, update and binding code
		/// next reads it.
		/// </summary>
		public bool FlatColumns
		{
			get
			{
				return this.flatColumns;
			}
			set
			{
				this.flatColumns = value;
			}
		}

		public bool NestedRows
		{
			get
			{
				return this.nestedRows;
			}
			set
			{
				this.nestedRows = value;
			}
		}

		public void AddRowUpdated(PgSqlRowUpdatedEventHandler2 handler)
		{
			// Handlers are combined into one multicast delegate; removing a handler that was never
			// added leaves it unchanged.
			this.rowUpdated = (PgSqlRowUpdatedEventHandler2)System.Delegate.Combine(this.rowUpdated, handler);
		}

		public void RemoveRowUpdated(PgSqlRowUpdatedEventHandler2 handler)
		{
			this.rowUpdated = (PgSqlRowUpdatedEventHandler2)System.Delegate.Remove(this.rowUpdated, handler);
		}

		public void AddRowUpdating(PgSqlRowUpdatedEventHandler handler)
		{
			this.rowUpdating = (PgSqlRowUpdatedEventHandler)System.Delegate.Combine(this.rowUpdating, handler);
		}

		public void RemoveRowUpdating(PgSqlRowUpdatedEventHandler handler)
		{
			this.rowUpdating = (PgSqlRowUpdatedEventHandler)System.Delegate.Remove(this.rowUpdating, handler);
		}

		internal bool InternalMode
		{
			set
			{
				this.cww = value;
			}
		}

		/// <summary>
		/// Replaced by a new Hashtable each time kd builds the schema from a PgSqlDataReader.
		/// </summary>
		internal Hashtable ColumnIndexMap
		{
			get
			{
				return this.cwp;
			}
		}

		protected override void kp()
		{
			// kq is empty here, so this only defers to base.kp.
			this.kq();
			base.kp();
		}

		protected override void kq()
		{
		}

		/// <summary>
		/// The schema is cached in cxk. Without a reader, a schema-only query runs, but only when
		/// KeyInfo behaviour is requested. A connection that was opened here is closed afterwards,
		/// and on failure before rethrowing.
		/// </summary>
		protected override DataTable kr()
		{
			if (this.cxk == null)
			{
				if (this.cvt != null)
				{
					this.cxk = this.cvt.GetSchemaTable();
				}
				else if (this.SelectCommand != null && this.SelectCommand.Connection != null)
				{
					// With no reader and no KeyInfo nothing is queried and null is returned, which
					// makes kd return early or throw, depending on its argument.
					if ((this.b3() & CommandBehavior.KeyInfo) == CommandBehavior.KeyInfo)
					{
						bool flag = this.SelectCommand.Connection.State == ConnectionState.Closed;
						if (flag)
						{
							this.SelectCommand.Connection.Open();
						}
						try
						{
							using (PgSqlDataReader reader = this.SelectCommand.ExecuteDataReader(this.b3() | CommandBehavior.SchemaOnly | CommandBehavior.SequentialAccess))
							{
								this.cxk = reader.GetSchemaTable();
							}
							if (flag)
							{
								this.SelectCommand.Connection.Close();
							}
						}
						catch
						{
							if (flag)
							{
								this.cvo.Connection.Close();
							}
							throw;
						}
					}
				}
			}
			return this.cxk;
		}

		public string SchemaName
		{
			get
			{
				return this.br();
			}
			set
			{
				this.k(value);
			}
		}

		/// <summary>
		/// Hides DataTable.TableName; code holding a plain DataTable reference still reaches the
		/// base property, not bp and i.
		/// </summary>
		public new string TableName
		{
			get
			{
				return this.bp();
			}
			set
			{
				this.i(value);
			}
		}

		public string ColumnName
		{
			get
			{
				return this.bq();
			}
			set
			{
				this.j(value);
			}
		}

		public Devart.Common.PgSqlDataTableOptions Options
		{
			get
			{
				return this.bt();
			}
			set
			{
				base.b(value);
			}
		}

		public string DatabaseName
		{
			get
			{
				return this.bu();
			}
			set
			{
				this.l(value);
			}
		}

		private bool flatColumns;

		private bool nestedRows;

		/// <summary>
		/// Maps a column name to its PgSqlCompositeType; kd fills it, and kh, km and ko read it to
		/// build or expose composite values.
		/// </summary>
		internal Hashtable CompositeTypes;

		private PgSqlRowUpdatedEventHandler rowUpdating;

		private PgSqlRowUpdatedEventHandler2 rowUpdated;

		private bool connectionSet;

		private bool selectCommandSet;

		private bool updateCommandSet;

		private bool insertCommandSet;

		private bool deleteCommandSet;
	}
}
