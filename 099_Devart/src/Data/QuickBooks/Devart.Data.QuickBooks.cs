/*
 * Loads rows into a QuickBooks table in batches, in Insert, Update or Delete mode. PrepareInsert
 * must run first: it resolves the target table's fields, fixes the layout of each row's value
 * slots, builds a parameterized command for the mode and marks the loader as prepared through
 * ReadOnly. Callers then fill a row with SetParameterValue and commit it with ExecuteRow, which
 * keeps it in a pending dictionary and calls ExecuteImpl once BatchSize rows have gathered. For
 * Update and Delete, ExecuteImpl first selects the server's Id, SyncToken and other
 * update-required values for the batched keys and copies them into each row before sending.
 * CloseCommand sends the remainder and turns per-row failures into a BulkLoadException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Linq;
using Devart.Common.Devart.Data.SqlShim1296743;
using ResourceMessages = Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages;
using Devart.Data.Expressions;

namespace Devart.Data.QuickBooks
{
	[ToolboxBitmap(typeof(QuickBooksLoader), "Images.QuickBooksLoader.bmp")]
	[DesignerSerializer("Devart.Data.QuickBooks.Design.QuickBooksLoaderSerializer, Devart.Data.QuickBooks.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[Devart.Common.ResourceKey("DbLoader_Description")]
	[Designer("Devart.Data.QuickBooks.Design.QuickBooksLoaderDesigner, Devart.Data.QuickBooks.Design")]
	internal sealed class QuickBooksLoader : BulkLoader
	{
		private QuickBooksConnection _connection;
		/// <summary>
		/// Current row buffer: slots 0 to _mappedColumns.Count - 1 hold mapped column values, and
		/// any further slots hold the _mappedNonKeyColumns values in the same order. A fresh array
		/// is allocated per row because _rowsForUpdate keeps a reference to it.
		/// </summary>
		private object[] _mappedRow;
		/// <summary>
		/// Rows counted toward the current batch. Duplicate keys in Update/Delete still count, so a
		/// batch can hold fewer distinct rows than this value.
		/// </summary>
		private int _mappedRowCount;
		/// <summary>
		/// Taken from the table's Filterable flag; in Delete mode it makes the operation "update"
		/// instead of "delete".
		/// </summary>
		private bool _isListTable;
		/// <summary>
		/// User columns in Columns order, followed by any fields appended by AddRequiredFields.
		/// </summary>
		private List<ApiField> _mappedColumns;
		/// <summary>
		/// Fields fetched from the server before Update/Delete: Id first, then SyncToken, then
		/// update-required fields the user did not map. ExecuteImpl relies on Id being at position
		/// 0.
		/// </summary>
		private List<ColumnMetadata> _mappedNonKeyColumns;
		/// <summary>
		/// Pending rows. Keyed by the key column value in Update/Delete and by the batch ordinal in
		/// Insert; cleared after each batch.
		/// </summary>
		private Dictionary<object, object[]> _rowsForUpdate;
		/// <summary>
		/// Distinct key values of the pending rows, used as the IN list when ExecuteImpl selects
		/// the current server values.
		/// </summary>
		private List<SqlNode> _queryKeyValues;
		private QbCommandExecutor _qbwRequestBuilder;
		private ParameterCollection2 _qbCommand;
		private QuickBooksLoaderObjectReader _loaderObjectReader;
		/// <summary>
		/// Maps a row slot index to its command parameter name: p{i} for mapped columns,
		/// p_{FieldName} for slots beyond _mappedColumns.Count.
		/// </summary>
		private Dictionary<int, string> _parameters;
		/// <summary>
		/// Operation name passed to the executor with each batch.
		/// </summary>
		private string _operation;
		/// <summary>
		/// Length of each row buffer.
		/// </summary>
		private int _columnCount;
		/// <summary>
		/// Index in Columns of the last mapped primary-key field; stays -1 if none is mapped, which
		/// PrepareInsert rejects outside Insert mode.
		/// </summary>
		private int _keyColumnIndex = -1;

		/// <summary>
		/// Initializes a new instance of the <see cref="QuickBooksLoader"/> class.
		/// </summary>
		public QuickBooksLoader()
			: this(string.Empty)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="QuickBooksLoader"/> class with the specified TableName.
		/// </summary>
		/// <param name="tableName">The name of the target table.</param>
		public QuickBooksLoader(string tableName)
			: this(tableName, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="QuickBooksLoader"/> class with the specified TableName and connection.
		/// </summary>
		/// <param name="tableName">The name of the target table.</param>
		/// <param name="connection">The connection, that will be used for inserting data.</param>
		public QuickBooksLoader(string tableName, QuickBooksConnection2 connection)
			: base(tableName, connection)
		{
			// Default batch size; ExecuteRow sends a batch once this many rows are committed.
			BatchSize = 25;
		}

		/// <summary>
		/// Gets the connection.
		/// </summary>
		public QuickBooksConnection2 GetConnection()
		{
			return (QuickBooksConnection2)base.Connection;
		}

		/// <summary>
		/// Sets the connection.
		/// </summary>
		public void SetConnection(QuickBooksConnection2 connection)
		{
			// Rejects the change while the loader is running.
			EnsureNotRunning("Connection");
			base.Connection = connection;
		}

		/// <summary>
		/// Gets the table name.
		/// </summary>
		public string GetTableName()
		{
			return base.TableName;
		}

		/// <summary>
		/// Sets the table name.
		/// </summary>
		public void SetTableName(string tableName)
		{
			EnsureNotRunning("TableName");
			base.TableName = tableName;
		}
		
		#region Public methods

		/// <summary>
		/// Prepares the loader; it returns at once if already prepared (ReadOnly). Steps run in a
		/// fixed order: _mappedColumns must be final, including fields from AddRequiredFields,
		/// before _columnCount, InitValues and GetWhereExpression use its count as the offset of
		/// the non-key slots.
		/// </summary>
		public override void PrepareInsert()
		{
			if (ReadOnly)
				return;
			CheckConnection();
			InitColumnOptions();
			// Works on the inner connection, which later supplies table metadata, the select
			// builder and the command executor.
			_connection = (QuickBooksConnection)GetConnection().OpenConnection().GetInnerConnection();
			targetTable = _connection.Parameters.GetColumn(GetTableName());
			_isListTable = ((ColumnInfo)targetTable).Filterable;
			_mappedRowCount = 0;

			ValidateTableForMode(targetTable, Mode);
			if (Columns.Count == 0)
				LoadSchema();
			else
				ValidateColumns();

			_mappedColumns = new List<ApiField>(Columns.Count);
			_rowsForUpdate = new Dictionary<object, object[]>();
			_parameters = new Dictionary<int, string>();
			_queryKeyValues = new List<SqlNode>();
			List<ColumnMetadata> columns = null;
			// Update and Delete locate rows by Id and need the record's current SyncToken, so
			// these fields are always fetched for those modes.
			if (Mode != LoaderMode.Insert)
			{
				_mappedNonKeyColumns = new List<ColumnMetadata>();
				_mappedNonKeyColumns.Add(targetTable.GetTable("Id"));
				_mappedNonKeyColumns.Add(targetTable.GetTable("SyncToken"));
				// Starts with every field marked RequiredForUpdate; the loop below drops those the
				// user maps, leaving only the ones to fetch from the server.
				columns = targetTable.Fields.Where((ColumnMetadata c) => ((ApiField)c).RequiredForUpdate).ToList();
			}

			for (int i = 0; i < Columns.Count; i++)
			{
				_mappedColumns.Add((ApiField)targetTable.GetTable(Columns[i].ParameterName));
				if (Mode != LoaderMode.Insert)
				{
					if (columns.Contains((ColumnMetadata)_mappedColumns[i]))
						columns.Remove((ColumnMetadata)_mappedColumns[i]);
					// Only mapped primary-key columns set the index; with several, the last one
					// wins.
					if (_mappedColumns[i].IsPrimaryKey)
						_keyColumnIndex = i;
				}
			}

			AddRequiredFields();
			if (Mode != LoaderMode.Insert)
			{
				_mappedNonKeyColumns.AddRange(columns);
				// Example: three mapped columns plus Id and SyncToken give rows of five slots,
				// with Id in slot 3.
				_columnCount = _mappedColumns.Count + _mappedNonKeyColumns.Count;
				if (_keyColumnIndex == -1)
					throw new InvalidOperationException("Id field is required for update and delete operations.");
			}
			else
				_columnCount = _mappedColumns.Count;

			if (Mode == LoaderMode.Update)
			{
				// A SET clause built only from key columns would be empty, so such a mapping is
				// refused.
				if (_mappedColumns.All((ApiField c) => c.IsPrimaryKey))
					throw new InvalidOperationException(string.Format("There are no columns to update for the '{0}' table - all the specified columns are non-updatable columns.", targetTable.Name));
			}

			// Allocates the first row buffer now that _columnCount is known.
			InitValues();
			if (Mode == LoaderMode.Update)
			{
				_operation = "update";
				SqlUpdate sqlUpdate = new SqlUpdate();
				sqlUpdate.Table = new SqlTable(GetTableName());
				for (int i = 0; i < _mappedColumns.Count; i++)
				{
					// Mapped fields equal to Id, SyncToken or a fetched required field stay out of
					// the SET list; they are supplied through the WHERE parameters instead.
					if (!_mappedNonKeyColumns.Contains((ColumnMetadata)_mappedColumns[i]))
					{
						SqlColumn sqlColumn = new SqlColumn();
						sqlColumn.Name = _mappedColumns[i].Name;
						sqlColumn.TableName = _mappedColumns[i].Table.Name;
						sqlUpdate.AddColumn(sqlColumn);
						// The parameter name embeds the slot index, e.g. column 2 becomes p2, and
						// _parameters records that pair for the object reader.
						SqlParameter sqlParameter = new SqlParameter(string.Format("p{0}", i), TypeMapper.ToSqlDataType(_mappedColumns[i].DbType));
						sqlUpdate.AddValue(sqlParameter);
						_parameters.Add(i, sqlParameter.Name);
					}
				}
				// The WHERE clause ties every non-key field to a p_ parameter, so each batch row
				// must carry its fetched server values.
				sqlUpdate.Where = GetWhereExpression(_mappedNonKeyColumns);
				IParameterCollection request = ParameterCollector.CollectParameters(sqlUpdate);
				_qbCommand = QuickBooksSqlBuilder.BuildUpdateCommand((ColumnInfo)targetTable, sqlUpdate, request);
				_qbwRequestBuilder = new QbCommandExecutor(_connection, targetTable, false);
				_loaderObjectReader = new QuickBooksLoaderObjectReader(request, _parameters);
			}
			else if (Mode == LoaderMode.Insert)
			{
				_operation = "create";
				SqlInsert sqlInsert = new SqlInsert();
				sqlInsert.Table = new SqlTable(GetTableName());
				for (int i = 0; i < _mappedColumns.Count; i++)
				{
					SqlColumn sqlColumn = new SqlColumn();
					sqlColumn.Name = _mappedColumns[i].Name;
					sqlColumn.TableName = _mappedColumns[i].Table.Name;
					sqlInsert.AddColumn(sqlColumn);
					SqlParameter sqlParameter = new SqlParameter(string.Format("p{0}", i), TypeMapper.ToSqlDataType(_mappedColumns[i].DbType));
					sqlInsert.AddValue(sqlParameter);
					_parameters.Add(i, sqlParameter.Name);
				}

				IParameterCollection request = ParameterCollector.CollectParameters(sqlInsert);
				_qbCommand = QuickBooksSqlBuilder.BuildInsertCommand((ColumnInfo)targetTable, sqlInsert, request);
				_qbwRequestBuilder = new QbCommandExecutor(_connection, targetTable, false);
				_loaderObjectReader = new QuickBooksLoaderObjectReader(request, _parameters);
			}
			else if (Mode == LoaderMode.Delete)
			{
				// List tables send an "update" request for deletion instead of "delete".
				_operation = _isListTable ? "update" : "delete";
				SqlDelete sqlDelete = new SqlDelete();
				sqlDelete.Table = new SqlTable(GetTableName());
				sqlDelete.Where = GetWhereExpression(_mappedNonKeyColumns);
				IParameterCollection request = ParameterCollector.CollectParameters(sqlDelete);
				_qbCommand = QuickBooksSqlBuilder.BuildDeleteCommand(targetTable, sqlDelete, request);
				_qbwRequestBuilder = new QbCommandExecutor(_connection, targetTable, false);
				_loaderObjectReader = new QuickBooksLoaderObjectReader(request, _parameters);
			}
			else
			{
				throw new InvalidOperationException(string.Format("Unsupported Loader Mode '{0}'", Mode));
			}
			// Setting ReadOnly marks the loader as prepared: a second PrepareInsert call returns
			// at once, and CloseCommand acts only while it is set.
			results = new List<ParameterValue>();
			ReadOnly = true;
			executed = true;
		}

		/// <summary>
		/// Sets the value of the column with the specified index in the current row.
		/// </summary>
		/// <param name="columnIndex">The index of the column.</param>
		/// <param name="value">The new value of the column.</param>
		public override void SetParameterValue(int columnIndex, object value)
		{
			CheckPrepared();
			// Only user columns are addressable; slots of fields appended by AddRequiredFields and
			// of fetched fields cannot be set here.
			if (columnIndex < 0 || columnIndex >= Columns.Count)
				throw new IndexOutOfRangeException(string.Format(ResourceMessages.GetString("DbLoader_ColunmWithIndexDoesNotExist"), columnIndex.ToString()));
			// Update and Delete batch rows by key value, so a null key is refused at once.
			if (columnIndex == _keyColumnIndex && value == null)
				throw new InvalidOperationException("Id field cannot be null.");
			_mappedRow[columnIndex] = value;
		}

		/// <summary>
		/// Adds the current row to the batch and sends the batch when it is full.
		/// </summary>
		public override void ExecuteRow()
		{
			CheckPrepared();
			if (Mode != LoaderMode.Insert)
			{
				// Copies the key into the Id slot, the first non-key slot, so that the row has an
				// Id even before the server values are fetched.
				_mappedRow[_mappedColumns.Count] = _mappedRow[_keyColumnIndex];

				// A repeated key replaces the stored row, so only the last row for each key is
				// sent, and the key enters the IN list once. The key value is cast to string, so
				// keys must be strings.
				if (!_rowsForUpdate.ContainsKey(_mappedRow[_keyColumnIndex]))
				{
					_rowsForUpdate.Add(_mappedRow[_keyColumnIndex], _mappedRow);
					_queryKeyValues.Add((SqlNode)new SqlConstant((string)_mappedRow[_keyColumnIndex], SqlDataType.String));
				}
				else
					_rowsForUpdate[_mappedRow[_keyColumnIndex]] = _mappedRow;
			}
			else
				_rowsForUpdate.Add(_mappedRowCount, _mappedRow);

			_mappedRowCount++;
			// After a send, ExecuteImpl has cleared the pending rows and reset the counter.
			if (_mappedRowCount >= BatchSize)
				ExecuteImpl();
			// Always starts a new buffer; reusing the old one would overwrite the row just stored
			// in the dictionary.
			InitValues();
		}

		/// <summary>
		/// The remaining rows are sent to the server and the results are checked.
		/// </summary>
		public override void CloseCommand()
		{
			// Does nothing unless PrepareInsert has run; clearing ReadOnly first makes a second
			// call return at once.
			if (!ReadOnly)
				return;
			ReadOnly = false;
			try
			{
				if (_rowsForUpdate.Count > 0)
				{
					ExecuteImpl();
				}
				// Entries with IsNullable false are failures; the rest are successes. Example: 10
				// results with 2 failures throw with a success count of 8.
				ParameterValue[] resultErrors = results.Where((ParameterValue e) => !e.IsNullable).ToArray();
				if (resultErrors.Length > 0)
				{
					throw new BulkLoadException(results.Count - resultErrors.Length, resultErrors);
				}
			}
			catch (Exception e)
			{
				// A BulkLoadException passes through unchanged; any other failure is wrapped in a
				// generic close error.
				if (e is BulkLoadException)
				{
					throw;
				}
				else
				{
					throw new Exception(ResourceMessages.GetString("SqlShimLoader_CloseFailed"), e);
				}
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Appends fields that must travel together when some of them are mapped. Only the first
		/// matching table branch applies; appended fields get slots after the user columns, and
		/// SetParameterValue cannot reach them.
		/// </summary>
		private void AddRequiredFields()
		{
			// Insert: Employee with CountrySubDivisionCode adds City and PostalCode; Item with
			// SubItem or ParentRefId adds the other one; TimeActivity with NameOf adds
			// EmployeeRefId and VendorRefId.
			if (Mode == LoaderMode.Insert)
			{
				if (targetTable.Name == "Employee" && _mappedColumns.Find((ApiField c) => c.Name == "PrimaryAddr_CountrySubDivisionCode") != null)
				{
					if (_mappedColumns.Find((ApiField c) => c.Name == "PrimaryAddr_City") == null)
						_mappedColumns.Add((ApiField)targetTable.GetTable("PrimaryAddr_City"));
					if (_mappedColumns.Find((ApiField c) => c.Name == "PrimaryAddr_PostalCode") == null)
						_mappedColumns.Add((ApiField)targetTable.GetTable("PrimaryAddr_PostalCode"));
					return;
				}
				if (targetTable.Name == "Item" && _mappedColumns.Find((ApiField c) => c.Name == "SubItem" || c.Name == "ParentRefId") != null)
				{
					if (_mappedColumns.Find((ApiField c) => c.Name == "SubItem") == null)
						_mappedColumns.Add((ApiField)targetTable.GetTable("SubItem"));
					if (_mappedColumns.Find((ApiField c) => c.Name == "ParentRefId") == null)
						_mappedColumns.Add((ApiField)targetTable.GetTable("ParentRefId"));
					return;
				}
				if (targetTable.Name != "TimeActivity")
					return;
				if (_mappedColumns.Find((ApiField c) => c.Name == "NameOf") == null)
					return;
				if (_mappedColumns.Find((ApiField c) => c.Name == "EmployeeRefId") == null)
					_mappedColumns.Add((ApiField)targetTable.GetTable("EmployeeRefId"));
				if (_mappedColumns.Find((ApiField c) => c.Name == "VendorRefId") == null)
					_mappedColumns.Add((ApiField)targetTable.GetTable("VendorRefId"));
				return;
			}

			// Update/Delete: any mapped PrimaryAddr field pulls in every field whose
			// ParentFieldName is PrimaryAddr, so the whole address is sent.
			if (targetTable.Name == "Employee" && _mappedColumns.Find((ApiField c) => c.Name.StartsWith("PrimaryAddr", StringComparison.InvariantCultureIgnoreCase)) != null)
			{
				foreach (ColumnMetadata field in targetTable.Fields.Where((ColumnMetadata f) => ((ApiField)f).ParentFieldName == "PrimaryAddr"))
				{
					if (_mappedColumns.Find((ApiField c) => c.Name == field.Name) == null)
						_mappedColumns.Add((ApiField)field);
				}
				return;
			}
			// Bill always gets VendorRefId in Update/Delete when it is not mapped.
			if (targetTable.Name == "Bill" && _mappedColumns.Find((ApiField c) => c.Name == "VendorRefId") == null)
			{
				_mappedColumns.Add((ApiField)targetTable.GetTable("VendorRefId"));
				return;
			}
			if (targetTable.Name == "Item" && _mappedColumns.Find((ApiField c) => c.Name == "SubItem" || c.Name == "ParentRefId") != null)
			{
				if (_mappedColumns.Find((ApiField c) => c.Name == "SubItem") == null)
					_mappedColumns.Add((ApiField)targetTable.GetTable("SubItem"));
				if (_mappedColumns.Find((ApiField c) => c.Name == "ParentRefId") == null)
					_mappedColumns.Add((ApiField)targetTable.GetTable("ParentRefId"));
				return;
			}
			// Any one of NameOf, EmployeeRefId or VendorRefId pulls in both reference fields.
			if (targetTable.Name == "TimeActivity" && _mappedColumns.Find((ApiField c) => c.Name == "NameOf" || c.Name == "EmployeeRefId" || c.Name == "VendorRefId") != null)
			{
				if (_mappedColumns.Find((ApiField c) => c.Name == "EmployeeRefId") == null)
					_mappedColumns.Add((ApiField)targetTable.GetTable("EmployeeRefId"));
				if (_mappedColumns.Find((ApiField c) => c.Name == "VendorRefId") == null)
					_mappedColumns.Add((ApiField)targetTable.GetTable("VendorRefId"));
			}
		}

		/// <summary>
		/// Allocates a new row buffer. In Update/Delete, the non-key slots start at their field
		/// defaults and keep them if the server select returns no record for the key.
		/// </summary>
		private void InitValues()
		{
			_mappedRow = new object[_columnCount];
			if (Mode != LoaderMode.Insert)
			{
				for (int i = 0; i < _mappedNonKeyColumns.Count; i++)
					_mappedRow[_mappedColumns.Count + i] = _mappedNonKeyColumns[i].DefaultValue;
			}
		}

		/// <summary>
		/// Builds an AND chain of Field = p_Field equality tests, e.g. (Id = p_Id) AND (SyncToken =
		/// p_SyncToken). It returns null for an empty list, though the callers always pass at least
		/// Id and SyncToken.
		/// </summary>
		private SqlBinary GetWhereExpression(List<ColumnMetadata> columns)
		{
			SqlBinary result = null;
			for (int i = 0; i < columns.Count; i++)
			{
				SqlBinary newExpression = new SqlBinary(BinaryOperation.Equals);

				SqlColumn column = new SqlColumn();
				column.Name = columns[i].Name;
				column.TableName = columns[i].Parent.Name;
				newExpression.Left = column;

				SqlParameter value = new SqlParameter(string.Format("p_{0}", columns[i].Name), TypeMapper.ToSqlDataType(columns[i].DbType));
				newExpression.Right = value;
				// Slot index is the offset past the mapped columns, matching where InitValues and
				// ExecuteImpl store this field's value.
				_parameters.Add(_mappedColumns.Count + i, value.Name);

				if (result == null)
					result = newExpression;
				else
				{
					SqlBinary binary = new SqlBinary(BinaryOperation.And);
					binary.Left = result;
					binary.Right = newExpression;
					result = binary;
				}
			}
			return result;
		}

		/// <summary>
		/// Sends the pending rows as one batch and records one result per entry the executor
		/// returns, then resets the batch state for the next rows.
		/// </summary>
		private void ExecuteImpl()
		{
			if (Mode != LoaderMode.Insert)
			{
				// Selects the non-key fields of every batched key, aliased to their p_ parameter
				// names, in one query.
				SqlSelect select = new SqlSelect();
				select.From = new SqlTable(GetTableName());
				for (int i = 0; i < _mappedNonKeyColumns.Count; i++)
				{
					SqlColumn column = new SqlColumn();
					column.Name = _mappedNonKeyColumns[i].Name;
					column.Alias = string.Format("p_{0}", _mappedNonKeyColumns[i].Name);
					column.TableName = _mappedNonKeyColumns[i].Parent.Name;
					select.AddColumn(column);
				}

				SqlColumn keyColumn = new SqlColumn();
				keyColumn.Name = _mappedColumns[_keyColumnIndex].Name;
				keyColumn.TableName = _mappedColumns[_keyColumnIndex].Table.Name;
				select.Where = new SqlIn(keyColumn, _queryKeyValues, null);
				object[] valuesForUpdate = new object[_mappedNonKeyColumns.Count];
				using (QuickBooksSelectBuilder _selectCommand = new QuickBooksSelectBuilder((IQueryHost)_connection, select, false))
				{
					using (IDataRecordReader selectedReader = _selectCommand.Read(null, FetchMode.Buffered))
					{
						while (selectedReader.NextResult())
						{
							selectedReader.GetValues(valuesForUpdate);
							// The first selected value is Id because Id is the first non-key
							// field; it finds the pending row to fill. Records whose Id matches no
							// pending row are skipped.
							if (_rowsForUpdate.ContainsKey(valuesForUpdate[0]))
							{
								object[] rowForUpdate = _rowsForUpdate[valuesForUpdate[0]];
								// Overwrites the non-key slots, including the Id slot copied from
								// the key, with the server's current values.
								Array.Copy(valuesForUpdate, 0, rowForUpdate, _mappedColumns.Count, valuesForUpdate.Length);
							}
						}
					}
				}
			}

			_loaderObjectReader.Init(_rowsForUpdate);
			// The executor receives the command, the row reader and the operation name, and
			// returns one flag per processed entry.
			List<NamedFlag> resultErrors = _qbwRequestBuilder.a(_qbCommand, _loaderObjectReader, _operation);
			foreach (NamedFlag e in resultErrors)
			{
				ParameterValue error = new ParameterValue();
				// Enabled flags are successes and keep the name in Value; the others are failures
				// and keep it in Name.
				if (e.IsEnabled)
				{
					error.Value = e.Name;
					error.IsNullable = true;
				}
				else
				{
					error.Name = e.Name;
					error.IsNullable = false;
				}
				results.Add(error);
			}
			// Clearing the batch state here lets ExecuteRow start a new batch, and lets
			// CloseCommand skip the send when nothing is pending.
			_rowsForUpdate.Clear();
			_queryKeyValues.Clear();
			_mappedRowCount = 0;
		}

		#endregion
	}
}
