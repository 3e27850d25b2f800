/*
 * Generates and adjusts MySQL insert, update, delete and select commands for a MySqlDataAdapter,
 * quoting identifiers with backticks and naming generated parameters "p" plus an ordinal. When
 * attached to an adapter, GenerateCommandHandler receives row-updating events. For an insert that
 * has no command, it reads the schema of the adapter's select command and either defers to
 * RowUpdatingHandler or generates an "insert into <table> () values ()" statement. Executions go
 * through ExecuteCommandWithIdentity, which can batch a follow-up statement after inserts when the
 * Insert refresh option is set. The fields _schemaTable and _tableName are filled lazily and
 * shared, so GetSchemaTable must run before CreateInsertCommand reads _schemaTable.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Security;
using System.Text;
using Devart.Common;
using Devart.Data.MySql;
using Devart.Data.MySql.Devart.Data.MySql98838;

namespace Devart.Data.MySql
{
	/// <include file='Doc/Common.xml' path='MyDocs/MyMembers[@name="MySqlCommandBuilder"]/Diagram/*'/>
	[System.ComponentModel.Designer("Devart.Data.MySql.Design.MySqlCommandBuilderDesigner, Devart.Data.MySql.Design")]
	[LocalizedDescription("DbCommandBuilder_Description")]
	internal class MySqlCommandBuilder : MySqlCommandBuilderBase, global::Devart.SytaTor.Data.IDbCommandBuilder
	{
		#region Fields

		/// <summary>
		/// Handler detached from the current adapter in Dispose and SetAdapter; both set it to null
		/// afterwards so it is never removed twice.
		/// </summary>
		private MySqlRowUpdatingEventHandler _rowUpdatingHandler;
		private bool[] _boundFlags;
		#endregion


		/// <include file='Doc/Common.xml' path='MyDocs/MyMembers[@name="MySqlCommandBuilder.MySqlCommandBuilder"]/Overload[@name="MySqlCommandBuilder"]/*'/>
		public MySqlCommandBuilder()
			: base()
		{
			// The backtick is MySQL's identifier quote, and QuoteIdentifier also falls back to it
			// whenever QuotePrefix or QuoteSuffix is empty.
			QuotePrefix = QuoteSuffix = "`";
		}

		/// <include file='Doc/Common.xml' path='MyDocs/MyMembers[@name="MySqlCommandBuilder.MySqlCommandBuilder"]/Overload[@name="MySqlCommandBuilder(MySqlDataAdapter)"]/*'/>
		public MySqlCommandBuilder(MySqlDataAdapter adapter)
		{
			// Same quoting as the parameterless constructor; SetAdapter then detaches any handler
			// held for a previous adapter before storing the new one.
			QuotePrefix = QuoteSuffix = "`";
			SetAdapter(adapter);
		}

		#region Protected methods

		/// <include file='Doc/Common.xml' path='MyDocs/MyMembers[@name="MySqlCommandBuilder.ApplyParameterInfo"]/Overload[@name="ApplyParameterInfo(DbParameter,DataRow,StatementType,Boolean)"]/*'/>
		protected override void ApplyParameterInfo(DbParameter parameter, DataRow datarow, StatementType statementType, bool whereClause)
		{
			// The datarow is the schema-table row describing the column. An int ProviderType is
			// used directly as the MySqlType; otherwise the CLR DataType is mapped, and any
			// failure, such as a DBNull DataType failing the Type cast, falls back to
			// DbType.Object instead of propagating.
			CommandParameter param = (CommandParameter)parameter;
			object type = datarow["ProviderType"];
			if (type is int)
			{
				MySqlType dbType = (MySqlType)type;
				param.MySqlType = dbType;
				// Only TimeStamp, DateTime and Time copy NumericScale into Scale. The value is
				// unboxed as short first, because unboxing a boxed short straight to byte would
				// throw InvalidCastException.
				if (param.MySqlType == MySqlType.TimeStamp || param.MySqlType == MySqlType.DateTime || param.MySqlType == MySqlType.Time)
					param.Scale = (byte)(short)datarow[SchemaTableColumn.NumericScale];
			}
			else
			{
				try
				{
					type = datarow["DataType"];
					param.MySqlType = CollationHelper.TypeToMySqlType((Type)type);
				}
				catch
				{
					param.DbType = DbType.Object;
				}
			}
		}

		/// <summary>
		/// Both execution overloads funnel into ExecuteCommandWithIdentity with no column list, so
		/// the insert follow-up logic below applies to them as well.
		/// </summary>
		protected override void ExecuteDefaultCommand(IDbCommand cmd, StatementType statementType)
		{
			ExecuteCommandWithIdentity(cmd, null, false, statementType);
		}

		protected override void ExecuteCommand(IDbCommand cmd, bool deciamlScale, StatementType statementType)
		{
			ExecuteCommandWithIdentity(cmd, null, deciamlScale, statementType);
		}

		protected override void ExecuteCommandWithIdentity(IDbCommand cmd, string[] parametersToSelect, bool deciamlScale, StatementType statementType)
		{
			IsDbConnectionSet = true;
			string command2 = null;
			// A follow-up is built only for inserts whose OptionSetCommand includes the Insert
			// flag; for updates, deletes or an unset flag command2 stays null.
			if (((OptionSetCommand & SetCommand.Insert) != 0) && (statementType == StatementType.Insert))
				command2 = AddInsertCommand((DataTableMapping)null, (DataRow)null, deciamlScale);
			// When no follow-up text was produced, the command runs unchanged through the base
			// implementation.
			if (SqlStringHelper.IsSpace(command2))
			{
				base.ExecuteCommandWithIdentity(cmd, parametersToSelect, deciamlScale, statementType);
				return;
			}
			// The follow-up is appended after a ";" so both run as one batch, and the base then
			// completes the command so its returned row is read back. Clearing _refreshState
			// afterwards stops stale refresh data from being reused.
			cmd.CommandText += ";" + command2;
			base.ExecuteCommandWithIdentity(cmd, parametersToSelect, deciamlScale, statementType);
			_refreshState = null;
		}

		/// <summary>
		/// MySQL's LAST_INSERT_ID() returns the auto-increment value generated by the most recent
		/// insert on the same connection, which is how a new identity is read back.
		/// </summary>
		protected override string GetIdentityQuery()
		{
			return "last_insert_id()";
		}
		#endregion

		#region Public Static Methods

		/// <summary>
		/// Validates cmd first. Parameters and command state are cleared for stored procedures or
		/// unprepared commands; a prepared text command is left with its parameters in place.
		/// </summary>
		public static void ClearCommandParameters(MySqlCommand cmd)
		{
			SqlStringHelper.CheckNotNull(cmd, "Command", "CommandCannotBeNull");

			if (cmd.CommandType == System.Data.CommandType.StoredProcedure || !cmd.IsPrepared())
			{
				cmd.GetParameterCollection().Clear();
				cmd.ClearCommandState();
			}
		}
		#endregion

		#region Dispose

		/// <summary>
		/// Releases the resources used by the MySqlCommandBuilder.
		/// </summary>
		/// <param name="disposing">true if managed resources must be released; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// Detaches the handler only on explicit disposal and only when both a handler and an
			// adapter exist, then lets the base release its resources.
			if (disposing && _rowUpdatingHandler != null && DataAdapter != null)
			{
				((MySqlDataAdapter)DataAdapter).RemoveRowUpdatingHandler(_rowUpdatingHandler);
				_rowUpdatingHandler = null;
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Each Get* method casts the base builder's result to MySqlCommand; the WithRefresh
		/// variants forward reset, and the ForColumns variants also forward the column list.
		/// </summary>
		public new MySqlCommand GetInsertCommand()
		{
			return (MySqlCommand)BuildInsertCommand();
		}

		public MySqlCommand GetInsertCommandWithRefresh(bool reset)
		{
			return (MySqlCommand)BuildInsertCommand(reset);
		}

		public new MySqlCommand GetUpdateCommand()
		{
			return (MySqlCommand)BuildUpdateCommand();
		}

		public MySqlCommand GetUpdateCommandWithRefresh(bool reset)
		{
			return (MySqlCommand)BuildUpdateCommand(reset);
		}

		public MySqlCommand GetInsertCommandForColumns(string[] parametersToSelect, bool reset)
		{
			return (MySqlCommand)BuildInsertCommand(parametersToSelect, reset);
		}

		public new MySqlCommand GetDeleteCommand()
		{
			return (MySqlCommand)BuildDeleteCommand();
		}

		public MySqlCommand GetDeleteCommandWithRefresh(bool reset)
		{
			return (MySqlCommand)BuildDeleteCommand(reset);
		}

		public MySqlCommand GetUpdateCommandForColumns(string[] parametersToSelect, bool reset)
		{
			return (MySqlCommand)BuildUpdateCommand(parametersToSelect, reset);
		}

		public MySqlCommand GetSelectCommand()
		{
			return (MySqlCommand)BuildSelectCommand();
		}

		public MySqlCommand GetSelectCommandWithRefresh(bool reset)
		{
			return (MySqlCommand)BuildSelectCommand(reset);
		}

		public MySqlCommand GetDeleteCommandForColumns(string[] parametersToSelect, bool reset)
		{
			return (MySqlCommand)BuildDeleteCommand(parametersToSelect, reset);
		}

		/// <include file='Doc/Common.xml' path='MyDocs/MyMembers[@name="MySqlCommandBuilder.GetParameterName(System.Int32)"]/Overload[@name="GetParameterName(int)"]/*'/>
		protected override string GetParameterName(int parameterOrdinal)
		{
			// Ordinal 3 gives "p3"; the invariant culture keeps the digits unaffected by the
			// current culture.
			return "p" + parameterOrdinal.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns the name of the specified parameter in the format of @p##.
		/// </summary>
		/// <param name="parameterName">The number to be included as part of the parameter's name.</param>
		/// <returns>The name of the parameter with the specified number appended as part of the parameter name.</returns>
		protected override string GetParameterName(string parameterName)
		{
			// Names containing '@' yield null. An empty name, or any name while QuoteIdentifiers
			// is on, only has '#' replaced by '_'. Reserved words, matched after ASCII
			// lowercasing, get a leading '_', so "Order" becomes "_Order". Otherwise every non
			// letter-or-digit becomes '_' and a leading digit gets '_' prepended: "unit$price"
			// becomes "unit_price", and "2nd col" becomes "_2nd_col".
			if (parameterName.IndexOf('@') > -1)
				return null;
			if (parameterName == "" || QuoteIdentifiers)
				return parameterName.Replace("#", "_");
			string normalizedName;
			if (MySqlReservedWords.Keywords[SqlStringHelper.ToLowerCaseAscii(parameterName)] != null)
				normalizedName = '_' + parameterName;
			else
			{
				/*if Parameter has special symbols $,#
				  generated parameter will be without this symbols*/
				int len = parameterName.Length;
				char[] normalizedChars = new char[parameterName.Length];
				for (int i = 0; i < len; ++i)
				{
					if (char.IsLetterOrDigit(parameterName[i]) && parameterName[i] != '#')
						normalizedChars[i] = parameterName[i];
					else
						normalizedChars[i] = '_';
				}
				normalizedName = new string(normalizedChars);
				// Indexing [0] is safe here because the empty name already returned above.
				if (char.IsDigit(normalizedName[0]))
					normalizedName = '_' + normalizedName;
			}
			return normalizedName;

		}

		/// <summary>
		/// Returns the placeholder for the parameter in the associated SQL statement.
		/// </summary>
		/// <param name="parameterOrdinal">The number to be included as part of the parameter's name.</param>
		/// <returns>The name of the parameter with the specified number appended.</returns>
		protected override string GetParameterPlaceholder(int parameterOrdinal)
		{
			// Placeholders use a colon prefix, so ordinal 3 yields ":p3" in the SQL text while the
			// parameter itself is named "p3".
			return ":" + GetParameterName(parameterOrdinal);
		}

		/// <include file='Doc/Common.xml' path='MyDocs/MyMembers[@name="MySqlCommandBuilder.GetSchemaTable"]/Overload[@name="GetSchemaTable(DbCommand)"]/*'/>
		protected override DataTable GetSchemaTable(DbCommand srcCommand)
		{
			// The schema is fetched once and cached. Later calls return the cached table and
			// ignore srcCommand until _schemaTable is reset.
			if (_schemaTable == null)
				_schemaTable = base.GetSchemaTable(srcCommand);
			return _schemaTable;
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// isCommandSet is captured before anything runs, so the refresh at the end applies only to
		/// commands produced during this call.
		/// </summary>
		private void GenerateCommandHandler(object sender, MySqlRowUpdatingEventArgs args)
		{
			bool isCommandSet = args.Command != null;
			if (args.StatementType == StatementType.Insert && !isCommandSet)
			{
				// Generating an insert needs the adapter's select command to describe the columns,
				// so its absence throws.
				if (GetAdapter().GetSelectCommand() == null)
					throw new InvalidOperationException(ErrorMessages.GetString("DataAdapterMissingSourceCommand"));

				// get the Schema for the specified table
				GetSchemaTable(GetAdapter().GetSelectCommand());
				bool needRowUpdatingEvent = true;
				// Only columns with a base name that are not auto-increment, expression or
				// row-version columns qualify. Given a mapping and row, a column is skipped when
				// it has no DataSet column, when both sides are read-only, or when it disallows
				// nulls and the current value is null or DBNull. The first column that remains
				// hands the event to RowUpdatingHandler and ends the loop.
				for (int idx = 0; (idx < _schemaTable.Rows.Count) && needRowUpdatingEvent; ++idx)
				{
					// if we have a column that shouldn't be null, don't fire the event
					DataRow currentRow = _schemaTable.Rows[idx];
					string currentColumnName = currentRow[SchemaTableColumn.BaseColumnName] as string;
					if (currentRow != null && !SqlStringHelper.IsSpace(currentColumnName) && !((bool)currentRow[SchemaTableOptionalColumn.IsAutoIncrement]) && !((bool)currentRow[SchemaTableColumn.IsExpression]) && !((bool)currentRow[SchemaTableOptionalColumn.IsRowVersion]))
					{
						// if we are dealing with a nullable column in the DataSet skip to the next column
						if (args.TableMapping != null && args.Row != null) {
							// MissingSchemaAction.Error makes GetDataColumn throw for a mapped
							// column absent from the row's table instead of returning null.
							DataColumn currentDataSetColumn = args.TableMapping.GetDataColumn(currentRow[SchemaTableColumn.ColumnName].ToString(), null, args.Row.Table, GetAdapter().MissingMappingAction, MissingSchemaAction.Error);
							if ((currentDataSetColumn == null) || ((bool)currentRow[SchemaTableOptionalColumn.IsReadOnly] && currentDataSetColumn.ReadOnly))
								continue;
							object proposedValue = (args.Row)[currentDataSetColumn, DataRowVersion.Current];
							if (!((bool)currentRow[SchemaTableColumn.AllowDBNull]) && ((proposedValue == null) || Convert.IsDBNull(proposedValue)))
								continue;
						}

						// an insert is being attempted and the column doesn't
						// allow null values - let the event fire
						RowUpdatingHandler(args);
						needRowUpdatingEvent = false;
					}
				}

				// no column has an 'allow nulls' problem with an 'insert'
				if (needRowUpdatingEvent)
					CreateInsertCommand(args);
			}
			else
			{
				RowUpdatingHandler(args);
			}
			// Refresh applies only to a command created in this call, and only when
			// OptionSetCommand carries the flag matching the statement type.
			if (!isCommandSet && args.Command != null)
				if ((args.StatementType == StatementType.Update && (OptionSetCommand & SetCommand.Update) != 0) || (args.StatementType == StatementType.Insert && (OptionSetCommand & SetCommand.Insert) != 0))
					RefreshCommand(args.Command, args.StatementType);
		}

		private void CreateInsertCommand(RowUpdatingEventArgs args)
		{
			// Rows already skipped or failed by an earlier handler are left untouched.
			if (args.Status != UpdateStatus.Continue)
				return;

			if (args == null)
				throw new ArgumentNullException("rowUpdatingEvent");

			if (args.StatementType != StatementType.Insert)
				throw new InvalidOperationException("StatementType.Insert expected.");

			try
			{
				// The table name is derived once and cached in _tableName. Every schema row must
				// share one base schema and one base table, otherwise InvalidOperationException is
				// raised and caught below. Schema "shop" with table "items" gives "shop.items"; a
				// blank schema gives just "items".
				if (SqlStringHelper.IsSpace(_tableName))
				{
					string currentSchemaName = null;
					string currentTableName = null;

					// find the base schema and table name from the schema information
					foreach (DataRow schemaRow in _schemaTable.Rows)
					{
						if (currentSchemaName == null)
							currentSchemaName = schemaRow[SchemaTableColumn.BaseSchemaName].ToString();
						else if (currentSchemaName != schemaRow[SchemaTableColumn.BaseSchemaName].ToString())
							throw new InvalidOperationException("Dynamic SQL generation is not supported against multiple base tables.");

						if (currentTableName == null)
							currentTableName = schemaRow[SchemaTableColumn.BaseTableName].ToString();
						else if (currentTableName != schemaRow[SchemaTableColumn.BaseTableName].ToString())
							throw new InvalidOperationException("Dynamic SQL generation is not supported against multiple base tables.");

					}

					if (SqlStringHelper.IsSpace(currentSchemaName))
						_tableName = CollationHelper.Normalize(currentTableName);
					else
						_tableName = CollationHelper.Normalize(currentSchemaName) + "." + CollationHelper.Normalize(currentTableName);
				}
				args.Command = InitializeCommand(null);
				// MySQL accepts "() values ()", inserting one row where every column takes its
				// default or auto-increment value.
				args.Command.CommandText = "insert into " + _tableName + " () values ()";
			}
			catch (Exception e)
			{
				// Critical exceptions propagate; any other failure is recorded on the event
				// arguments, so the adapter reports it against this row.
				if (e is StackOverflowException || e is OutOfMemoryException ||
					e is System.Threading.ThreadAbortException || e is NullReferenceException ||
					e is AccessViolationException || e is SecurityException)
					throw;
				args.Status = UpdateStatus.ErrorsOccurred;
				args.Errors = e;
			}
		}
		#endregion

		#region adapter

		/// <include file='Doc/Common.xml' path='MyDocs/MyMembers[@name="MySqlCommandBuilder.SetRowUpdatingHandler"]/Overload[@name="SetRowUpdatingHandler(DbDataAdapter)"]/*'/>
		protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
		{
			// Passing the current adapter detaches; any other adapter attaches. Delegates over the
			// same instance method compare equal, so a fresh delegate can match one added earlier.
			if (ReferenceEquals(adapter, DataAdapter))
			{
				((MySqlDataAdapter)adapter).RemoveRowUpdatingHandler(new MySqlRowUpdatingEventHandler(GenerateCommandHandler));
				return;
			}
			((MySqlDataAdapter)adapter).AddRowUpdatingHandler(new MySqlRowUpdatingEventHandler(GenerateCommandHandler));
		}
		#endregion

		#region Public Methods

		/// <include file='Doc/Common.xml' path='MyDocs/MyMembers[@name="MySqlCommandBuilder.QuoteIdentifier"]/Overload[@name="QuoteIdentifier(String)"]/*'/>
		public override string QuoteIdentifier(string unquotedIdentifier)
		{
			SqlStringHelper.CheckNotNull(unquotedIdentifier, "unquotedIdentifier");

			// With quoting on, "order" becomes "`order`"; the identifier is appended as is between
			// prefix and suffix.
			if (QuoteIdentifiers)
			{
				StringBuilder sb = new StringBuilder();
				if (QuotePrefix.Length == 0)
					sb.Append('`');
				else
					sb.Append(QuotePrefix);
				sb.Append(unquotedIdentifier);
				if (QuoteSuffix.Length == 0)
					sb.Append('`');
				else
					sb.Append(QuoteSuffix);
				return sb.ToString();
			}
			else
				return unquotedIdentifier;
		}

		/// <include file='Doc/Common.xml' path='MyDocs/MyMembers[@name="MySqlCommandBuilder.UnquoteIdentifier"]/Overload[@name="UnquoteIdentifier(String)"]/*'/>
		public override string UnquoteIdentifier(string quotedIdentifier)
		{
			SqlStringHelper.CheckNotNull(quotedIdentifier, "quotedIdentifier");

			if (QuoteIdentifiers)
			{
				// The input must be at least two characters and carry both QuotePrefix and
				// QuoteSuffix, otherwise ArgumentException. After stripping them, doubled double
				// quotes collapse to one, so `a""b` yields a"b.
				if (quotedIdentifier.Length < 2 ||
					!quotedIdentifier.StartsWith(QuotePrefix) ||
					!quotedIdentifier.EndsWith(QuoteSuffix))
					throw new ArgumentException(ErrorMessages.GetString("IdentifierIsNotQuoted"));

				return quotedIdentifier.Substring(QuotePrefix.Length, quotedIdentifier.Length - QuotePrefix.Length - QuoteSuffix.Length).Replace("\"\"", "\"");
			}
			else
				return quotedIdentifier;
		}

		protected override bool IsQuoteCharacter(string quotePair, bool commandBuilder)
		{
			// Both the backtick and the double quote count as quote characters, matching
			// GetQuoteCharacters.
			return quotePair == "`" || quotePair == "\"";
		}

		/// <summary>
		/// Gets or sets the string that is used as a separator between the catalog identifier
		/// and derived parameter names and object names inserted in generated SQL statements.
		/// </summary>
		public override string CatalogSeparator 
		{
			get
			{
				return ".";
			}
			set
			{
				// The separator is fixed at "."; assigning "." does nothing and any other value
				// throws NotSupportedException. SchemaSeparator behaves the same way.
				if (value != ".")
					throw new NotSupportedException(ErrorMessages.GetString("CatalogSeparatorNotSupported"));
			}
		}

		public MySqlDataAdapter GetAdapter()
		{
			return (MySqlDataAdapter)DataAdapter;
		}

		public void SetAdapter(MySqlDataAdapter value)
		{
			// Assigning the same adapter again is a no-op; otherwise the previous adapter loses
			// this builder's handler before the new one is stored.
			MySqlDataAdapter current = (MySqlDataAdapter)DataAdapter;
			if (current == value)
				return;
			if (current != null)
			{
				current.RemoveRowUpdatingHandler(_rowUpdatingHandler);
				_rowUpdatingHandler = null;
			}
			DataAdapter = value;
		}

		/// <summary>
		/// Gets or sets the string used as the schema separator.
		/// </summary>
		public override string SchemaSeparator 
		{
			get
			{
				return ".";
			}
			set
			{
				if (value != ".")
					throw new NotSupportedException(ErrorMessages.GetString("SchemaSeparatorNotSupported"));
			}
		}

		public string GetTableName()
		{
			return GetBaseTableName();
		}

		public void SetTableName(string value)
		{
			SetBaseTableName(value);
		}

		public override string GetSchemaPartNames()
		{
			// Stored filters are joined with ";", so filters "a" and "b" read back as "a;b"; no
			// filters read back as an empty string.
			if (_tableFilters == null)
				return string.Empty;
			return string.Join(";", _tableFilters);
		}

		public override void SetSchemaPartNames(string value)
		{
			// The schema is refreshed only when the value really changes. A blank value clears the
			// filters, and anything else is split into the filter list before RefreshSchema
			// rebuilds the cached schema.
			if (GetSchemaPartNames() != value)
			{
				if (SqlStringHelper.IsSpace(value))
					_tableFilters = null;
				else
					_tableFilters = CollationHelper.SplitFilters(value);
				RefreshSchema();
			}
		}

		public string GetOwner()
		{
			return GetBaseOwner();
		}

		public void SetOwner(string value)
		{
			SetBaseOwner(value);
		}

		protected override char[] GetQuoteCharacters()
		{
			return new char[] { '`', '"' };
		}

		public override string GetCatalogSeparator()
		{
			return base.GetCatalogSeparator();
		}

		public override void SetCatalogSeparator(string value)
		{
			base.SetCatalogSeparator(value);
		}
		#endregion
	}
}
