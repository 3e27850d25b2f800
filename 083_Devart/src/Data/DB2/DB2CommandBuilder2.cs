/*
 * Builds DB2 select, insert, update and delete commands for a DB2DataAdapter on top of a shared
 * command-builder base, supplying the DB2-specific pieces. These are double-quote identifier
 * quoting, "@p"-style parameter names, parameter typing from schema rows and IDENTITY_VAL_LOCAL()
 * as the identity query. The Create* methods only cast what the base builds to Db2Command.
 * RowUpdatingHandler, attached to the adapter through SetRowUpdatingHandler, runs the base
 * row-updating logic, and ExecuteCommandWithIdentity may append a server refresh query to an
 * insert before the base executes it. Catalog location and the catalog and schema separators are
 * fixed and reject any other value.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.ComponentModel;

using Devart.Common;
using Devart.Data.MySql;

namespace Devart.Data.DB2
{
  /// <summary>
  /// The DB2-specific CommandBuilder object.
  /// </summary>
	[DesignerAttribute("Devart.Data.DB2.Design.DB2CommandBuilderDesigner, Devart.Data.DB2.Design")]
  [LoaderDescription("DbCommandBuilder_Description")]
  internal sealed class DB2CommandBuilder2 : MySqlCommandBuilderBase
	{
		public DB2CommandBuilder2() : base() 
		{
			GC.SuppressFinalize(this);
			// Prefix and suffix are both a double quote; QuoteIdentifier compares only their first
			// character, and both quoting methods escape an embedded quote by doubling it.
			base.QuotePrefix = "\"";
			base.QuoteSuffix = "\"";
			base.EnableOnlyDMLGeneration(false);
		}

		public DB2CommandBuilder2(DB2DataAdapter adapter) : this()
		{
			SetDataAdapter(adapter);
		}

		#region Adjust

		/// <summary>
		/// Copies nullability, provider type, precision and scale from a schema-table row onto the
		/// parameter; precision and scale are read as short, narrowed to byte, and 255 is turned
		/// into 0 (precision 10 stays 10, 255 becomes 0).
		/// </summary>
		protected override void ApplyParameterInfo(DbParameter parameter, DataRow datarow, StatementType statementType, bool whereClause) 
		{
      DB2Parameter2 param = (DB2Parameter2)parameter;

			param.IsNullable = Convert.ToBoolean(datarow[SchemaTableColumn.AllowDBNull]);
			object val = datarow[SchemaTableColumn.ProviderType];
			param.SetDB2Type((DB2Type)val);

			val = datarow[SchemaTableColumn.NumericPrecision];
			if (DBNull.Value != val) 
			{
				byte precision = (byte)((short)val);
				param.Precision = (byte)((byte.MaxValue != precision) ? precision : 0);
			}
			val = datarow[SchemaTableColumn.NumericScale];
			if (DBNull.Value != val) 
			{
				byte scale = (byte)((short)val);
				param.Scale = (byte)((byte.MaxValue != scale) ? scale : 0);
			}
		}

		/// <summary>
		/// Stored procedures, and any command not yet prepared, get their parameters cleared and
		/// pending state reapplied; a prepared text command keeps its parameters. A null command
		/// fails in CheckNotNull.
		/// </summary>
		public static void PrepareCommand(Db2Command command)
		{
			CommonHelpers.CheckNotNull(command, "command");

			if (command.CommandType == CommandType.StoredProcedure || !command.IsPrepared)
			{
				command.GetParameterCollection().Clear();
				command.ApplyPendingState();
			}
		}
		#endregion

		#region CreateParameterProperties

		public Db2Command CreateSelectCommand()
		{
			return (Db2Command)base.BuildSelectCommand();
		}

		public Db2Command CreateSelectCommandWithRefresh(bool useColumnsForParameterNames)
		{
			return (Db2Command)base.BuildSelectCommand(useColumnsForParameterNames);
		}

		public Db2Command CreateUpdateCommand()
		{
			return (Db2Command)base.BuildUpdateCommand();
		}

		public Db2Command CreateUpdateCommandWithRefresh(bool useColumnsForParameterNames)
		{
			return (Db2Command)base.BuildUpdateCommand(useColumnsForParameterNames);
		}

		public Db2Command CreateSelectCommandForColumns(string[] columns, bool useColumnsForParameterNames)
		{
			// The base's select command is the adapter's own: the columns do not narrow it.
			return (Db2Command)base.BuildSelectCommand(useColumnsForParameterNames);
		}

		public Db2Command CreateDeleteCommand()
		{
			return (Db2Command)base.BuildDeleteCommand();
		}

		public Db2Command CreateDeleteCommandWithRefresh(bool useColumnsForParameterNames)
		{
			return (Db2Command)base.BuildDeleteCommand(useColumnsForParameterNames);
		}

		public Db2Command CreateUpdateCommandForColumns(string[] columns, bool useColumnsForParameterNames)
		{
			return (Db2Command)base.BuildUpdateCommand(columns, useColumnsForParameterNames);
		}

		public Db2Command CreateInsertCommand()
		{
			return (Db2Command)base.BuildInsertCommand();
		}

		public Db2Command CreateInsertCommandWithRefresh(bool useColumnsForParameterNames)
		{
			return (Db2Command)base.BuildInsertCommand(useColumnsForParameterNames);
		}

		public Db2Command CreateDeleteCommandForColumns(string[] columns, bool useColumnsForParameterNames)
		{
			return (Db2Command)base.BuildDeleteCommand(columns, useColumnsForParameterNames);
		}
		#endregion
    /// <summary>
    /// Returns a parameter name for the given parameter ordinal.
    /// </summary>
		protected override string GetParameterName(int parameterOrdinal)
		{
			// Ordinal 3 gives "@p3"; the placeholder below produces the same text, so SQL and
			// parameter names match. InvariantCulture keeps the digits culture-independent.
			return "@p" + parameterOrdinal.ToString(CultureInfo.InvariantCulture);
		}
    /// <summary>
    /// Returns a parameter name prefixed with '@'.
    /// </summary>
		protected override string GetParameterName(string parameterName)
		{
			return "@" + parameterName;
		}
    /// <summary>
    /// Returns the place holder for the parameter in the associated SQL statement.
    /// </summary>
		protected override string GetParameterPlaceholder(int parameterOrdinal)
		{
			return "@p" + parameterOrdinal.ToString(CultureInfo.InvariantCulture);
		}

    protected string NormalizeParameterName(string parameterName)
    {
      if (parameterName[0] == '@') return parameterName;
      return "@" + parameterName;
    }

		/// <summary>
		/// True only for the exact string "\"", whether a prefix or a suffix is asked about.
		/// </summary>
		protected override bool IsQuoteCharacter(string quotedIdentifier, bool isPrefix)
		{
			return quotedIdentifier == "\"";
		}

		#region Quoting

		/// <summary>
		/// Splits on '.' and quotes each part separately, doubling embedded quotes: schema.my"tab
		/// becomes "schema"."my""tab". With QuoteIdentifiers off, parts are joined back unchanged;
		/// an empty identifier or empty quote strings return the input untouched.
		/// </summary>
		override public string QuoteIdentifier(string unquotedIdentifier) 
		{
			CommonHelpers.CheckNotNull(unquotedIdentifier, "unquotedIdentifier");

			if (!ConnectionHelper.IsNullOrEmpty(QuotePrefix) && !ConnectionHelper.IsNullOrEmpty(QuoteSuffix) && !ConnectionHelper.IsNullOrEmpty(unquotedIdentifier)) 
			{
				StringBuilder StrB = new StringBuilder();
				string[] parts = unquotedIdentifier.Split('.');

				for (int i = 0; i < parts.Length; i++) 
				{
					string part = parts[i];

					if (i > 0) StrB.Append(".");

					// A part already wrapped in the quote characters is copied as is, so quoting
					// an already quoted name does not wrap it twice.
					if (part.Length > 0 && part[0] == QuotePrefix[0] && part[part.Length - 1] == QuoteSuffix[0])
					{
						StrB.Append(part);
					}
					else 
					{
						if (QuoteIdentifiers) StrB.Append(QuotePrefix + parts[i].Replace("\"", "\"\"") + QuoteSuffix); 
						else StrB.Append(parts[i]);
					}
				}
				return StrB.ToString();
			}
			return unquotedIdentifier;
		}

		/// <summary>
		/// With QuoteIdentifiers on, the input must be at least two characters and wrapped in the
		/// quotes, else ArgumentException; the wrapper is stripped and doubled quotes collapsed, so
		/// "a""b" becomes a"b. Dots are not split here.
		/// </summary>
		override public string UnquoteIdentifier(string quotedIdentifier) 
		{
			CommonHelpers.CheckNotNull(quotedIdentifier, "quotedIdentifier");

			if (QuoteIdentifiers) 
			{
				if (!(quotedIdentifier.Length >= 2 && quotedIdentifier.StartsWith(QuotePrefix) && quotedIdentifier.EndsWith(QuoteSuffix)))
				{
          throw new ArgumentException(ResourceMessages.GetString("IdentifierIsNotQuoted"));
				}
				return quotedIdentifier.Substring(QuotePrefix.Length, quotedIdentifier.Length - QuotePrefix.Length - QuoteSuffix.Length).Replace("\"\"", "\"");
			}
			return quotedIdentifier;
		}
		#endregion
		#region Postfix

		/// <summary>
		/// Passing the adapter that is already current removes the handler; any other adapter gets
		/// it added.
		/// </summary>
		protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
		{
			if (adapter == DataAdapter)
			{
				((DB2DataAdapter)adapter).RemoveRowUpdatingHandler(new RowUpdatingHandler(RowUpdatingHandler));
			}
			else
			{
				((DB2DataAdapter)adapter).AddRowUpdatingHandler(new RowUpdatingHandler(RowUpdatingHandler));
			}
		}

		/// <summary>
		/// Both execute overrides route into ExecuteCommandWithIdentity with no server-generated
		/// columns; only ExecuteCommand passes its column-naming flag through.
		/// </summary>
		protected override void ExecuteDefaultCommand(IDbCommand command, StatementType statementType)
		{
			ExecuteCommandWithIdentity(command, null, false, statementType);
		}

		protected override void ExecuteCommand(IDbCommand command, bool useColumnsForParameterNames, StatementType statementType)
		{
			ExecuteCommandWithIdentity(command, null, useColumnsForParameterNames, statementType);
		}

		protected override void ExecuteCommandWithIdentity(IDbCommand command, string[] serverGeneratedColumns, bool useColumnsForParameterNames, StatementType statementType)
		{
			// The timeout is set before either path below runs.
			SetCommandTimeout(true);
			string serverCode = null;

			// Refresh text is requested only for insert statements when the Insert option flag is
			// set; a null or empty result falls back to plain base execution.
			if ((OptionSetCommand & SetCommand.Insert) != 0)
			{
				if (statementType == StatementType.Insert)
					serverCode = AddInsertCommand((DataTableMapping)null, (DataRow)null, useColumnsForParameterNames);
			}
			if (serverCode == String.Empty || serverCode == null)
			{
				base.ExecuteCommandWithIdentity(command, serverGeneratedColumns, useColumnsForParameterNames, statementType);
			}
			else
			{
				// The refresh query is appended after a semicolon so both run as one batch, the base
				// then completes the command so its returned row is read back, and the cached state
				// is cleared so the changed text is not reused from the cache.
				command.CommandText += ";" + serverCode;
				base.ExecuteCommandWithIdentity(command, serverGeneratedColumns, useColumnsForParameterNames, statementType);
				_refreshState = null;
			}
		}

		#region RefershRow
		protected override string GetIdentityQuery()
		{
			// DB2 function returning the identity value most recently assigned by an insert in the
			// current session.
			return "IDENTITY_VAL_LOCAL()";
		}
		#endregion
		#endregion

		#region Events
		private void RowUpdatingHandler(Object sender, DB2RowUpdatingEventArgs Args)
		{
			// Records whether the caller supplied its own command before the base handler runs, so
			// only a command the base handler created is executed here, and only when the
			// statement's Update or Insert option flag is set.
			bool custCommand = Args.TypedCommand != null;

			RowUpdatingHandler(Args);

			if (!custCommand && Args.TypedCommand != null 
				&& ((Args.StatementType == StatementType.Update && (OptionSetCommand & SetCommand.Update) != 0) || 
				(Args.StatementType == StatementType.Insert && (OptionSetCommand & SetCommand.Insert) != 0)
				))
			{
				ExecuteCommandWithIdentity(Args.TypedCommand, null, false, Args.StatementType);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// The getter is constant; setting anything other than Start throws ArgumentException.
		/// </summary>
		public override CatalogLocation CatalogLocation
		{
			get { return CatalogLocation.Start; }
			set 
			{
				if( value != CatalogLocation.Start )
				{
					throw new ArgumentException("CatalogLocation");
				}
			}
		}
		
		/// <summary>
		/// Only "." is accepted; any other separator throws ArgumentException.
		/// </summary>
		public override string CatalogSeparator
		{
			get { return "."; }
			set 
			{
				if( value != "." )
				{
					throw new ArgumentException("CatalogSeparator");
				}
			}
		}

    public DB2DataAdapter GetDataAdapter()
    {
      return (DB2DataAdapter)DataAdapter;
    }

    public void SetDataAdapter(DB2DataAdapter adapter)
    {
      DataAdapter = adapter;
    }

		protected override char[] GetQuoteCharacters()
		{
			return new char[1] { '\"' };
		}

		/// <summary>
		/// Like the catalog separator, the schema separator is fixed at "."; any other value
		/// throws.
		/// </summary>
		public override string SchemaSeparator
		{
			get { return "."; }
			set 
			{
				if( value != "." )
				{
					throw new ArgumentException("SchemaSeparator");
				}
			}
		}

		/// <summary>
		/// Stored names are joined with ';'; no names gives an empty string.
		/// </summary>
		public override string GetSchemaPartNames()
		{
			if (schemaPartNames == null) return String.Empty;
			return string.Join(";", schemaPartNames); 
		}

		public override void SetSchemaPartNames(string value)
		{
			// Comparing against the current joined string skips RefreshSchema when nothing
			// changes; null or empty clears the names, otherwise the value is split with the quote
			// characters from GetQuoteCharacters.
			if (GetSchemaPartNames() != value)
			{
				if (ConnectionHelper.IsNullOrEmpty(value)) schemaPartNames = null;
				else schemaPartNames = ConnectionHelper.Split(value, GetQuoteCharacters());

				RefreshSchema();
			}
		}

    /// <summary>
    /// The catalog name reads and writes the base's table name, and the schema name below maps to
    /// the base owner.
    /// </summary>
    public string GetCatalogName()
    {
      return GetBaseTableName();
    }

    public void SetCatalogName(string value)
    {
      SetBaseTableName(value);
    }

    public string GetSchemaName()
    {
      return GetBaseOwner();
    }

    public void SetSchemaName(string value)
    {
      SetBaseOwner(value);
    }

    /// <summary>
    /// Both separator accessors pass straight through to the base.
    /// </summary>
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
