/*
 * Generates PostgreSQL insert, update, delete and select commands for a PgSqlDataAdapter on top of
 * CommonCommandBuilder. It quotes identifiers with double quotes and names parameters :p1, :p2 and
 * so on. Attaching an adapter through SetDataAdapter hooks OnRowUpdating into the adapter's
 * row-updating event. When the base handler builds a command there and RefreshOption asks for it,
 * a RETURNING clause is appended so the server sends back the row's column values.
 * ApplyParameterInfo maps schema-table rows onto PgSqlParameter types, and GetSchemaTable marks
 * geometric, bytea and cached composite columns as long. The schema is refreshed whenever the
 * adapter or the excluded-column list changes.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Text;
using System.Collections;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.PostgreSql94180;
using System.Globalization;

#endregion

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// This class is used to generate the insert, update and delete commands automatically.
  /// </summary>
  [Designer("Devart.Common.Design.CommandBuilderDesigner, Devart.Data.Design")]
  [ResourceKey("DbCommandBuilder_Description")]
  internal class PgSqlCommandBuilder : CommonCommandBuilder
  {
    /// <summary>
    /// Both quote strings are a double quote, the only character IsQuoteCharacter and
    /// GetQuoteCharacters accept. Schema support starts switched off until SetSupportsSchema turns
    /// it on.
    /// </summary>
    public PgSqlCommandBuilder()
    {
      QuotePrefix = "\"";
      QuoteSuffix = "\"";
      base.SetSupportsSchema(false);
    }

    /// <summary>
    /// Chains to the parameterless constructor first, so quoting is set up before SetDataAdapter
    /// hooks the adapter's row-updating event.
    /// </summary>
    public PgSqlCommandBuilder(PgSqlDataAdapter adapter)
      : this()
    {
      SetDataAdapter(adapter);
    }

    /// <summary>
    /// Row-updating handler attached by SetRowUpdatingHandler. Whether the event arrived with a
    /// command is recorded before the base handler runs, so only a command the base handler created
    /// here gets a RETURNING clause; a command supplied by the adapter is left untouched. Updates
    /// get the clause only when RefreshOption includes OnUpdate, and inserts only when it includes
    /// OnInsert. Deletes never get one.
    /// </summary>
    void OnRowUpdating(object sender, PgSqlRowUpdatedEventArgs ruevent)
    {
      bool autorefill = ruevent.Command != null;
      base.OnRowUpdating(sender, ruevent);

      if (!autorefill && ruevent.Command != null)
        if (((ruevent.StatementType == StatementType.Update) && ((RefreshOption & RefreshOption.OnUpdate) != 0)) ||
          ((ruevent.StatementType == StatementType.Insert) && ((RefreshOption & RefreshOption.OnInsert) != 0)))
          AppendDefaultReturningClause(ruevent.Command, ruevent.StatementType);
    }

    /// <summary>
    /// Appends " RETURNING " and a column list to the command text. The command is left unchanged
    /// when the server's normalized version string compares below "08.02", or when the schema table
    /// cannot be loaded. A missing connection or an empty version skips the version test.
    /// </summary>
    protected override void AppendReturningClause(IDbCommand insertCommand, string[] refreshColumns, bool withRefresh, StatementType statementType)
    {
      if (insertCommand != null && insertCommand.Connection != null &&
        ((PgSqlConnection)insertCommand.Connection).ServerVersion != null &&
        ((PgSqlConnection)insertCommand.Connection).ServerVersion != string.Empty &&
        PgSqlUtils.NormalizeServerVersion(((PgSqlConnection)insertCommand.Connection).ServerVersion).CompareTo("08.02") < 0)
        return;

      StringBuilder returning = new StringBuilder();
      ArrayList columns = new ArrayList();

      LoadSchemaTable(true);
      if (schema_table == null)
        return;

      returning.Append(@" RETURNING ");

      int added = 0;

      // Explicit refresh columns: blank entries are skipped and a comma goes only between names
      // actually written. For example, {"id", " ", "name"} yields " RETURNING id, name", or "
      // RETURNING "id", "name"" when quoting is on.
      if (refresh_columns != null && refresh_columns.Length > 0)
      {
        for (int i = 0; i < refresh_columns.Length; i++)
        {
          if (refresh_columns[i].Trim() == string.Empty)
            continue;

          if (added > 0)
            returning.Append(@", ");
          
          if (IsQuoted())
            returning.Append(QuoteIdentifier(refresh_columns[i]));
          else
            returning.Append(refresh_columns[i]);
          
          added++;
        }
      }
      else
      {
        // Otherwise only schema rows with a non-empty BaseColumnName are listed, each written by
        // its ColumnName. A DBNull BaseColumnName converts to "" and is skipped as well.
        for (int i = 0; i < schema_table.Length; i++)
        {
          DataRow row = schema_table[i];
          if (row != null && Convert.ToString(row["BaseColumnName"]) != "")
            columns.Add(row);
        }

        // With no qualifying column the clause falls back to RETURNING *, so the server returns
        // every column.
        if (columns.Count == 0)
          returning.Append("*");
        else
          for (int i = 0; i < columns.Count; i++)
          {
            DataRow row = (DataRow)columns[i];
            string ColumnName = (string)row["ColumnName"];

            if (i > 0) returning.Append(@", ");
            if (IsQuoted())
              returning.Append(QuoteIdentifier(ColumnName));
            else
              returning.Append(ColumnName);
          }
      }

      // The clause is appended rather than assigned, so the statement text must already be
      // complete when this runs.
      insertCommand.CommandText += returning.ToString();
    }

    /// <summary>
    /// Delegates with no explicit column array; AppendReturningClause then lists refresh_columns or
    /// the schema columns.
    /// </summary>
    protected override void AppendReturningClauseWithoutColumns(IDbCommand insertCommand, bool withRefresh, StatementType statementType)
    {
      AppendReturningClause(insertCommand, null, withRefresh, statementType);
    }

    protected override void AppendDefaultReturningClause(IDbCommand updateCommand, StatementType statementType)
    {
      AppendReturningClause(updateCommand, null, false, statementType);
    }

    /// <summary>
    /// Toggles this builder's handler: it is removed from the adapter currently stored in
    /// DataAdapter and added to any other adapter. A null adapter is ignored. SetDataAdapter relies
    /// on this, calling it for the old adapter while that adapter is still stored and for the new
    /// one before storing it.
    /// </summary>
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      if (adapter != null)
      {
        if (adapter == DataAdapter)
        {
          ((PgSqlDataAdapter)adapter).RemoveRowUpdatingHandler(new PgSqlRowUpdatedEventHandler(OnRowUpdating));
          return;
        }

        ((PgSqlDataAdapter)adapter).AddRowUpdatingHandler(new PgSqlRowUpdatedEventHandler(OnRowUpdating));
      }
    }

    /// <summary>
    /// Copies type information from one schema-table row onto a generated parameter, with
    /// nullability taken from AllowDBNull. An integer ProviderType is treated as a type code: codes
    /// DataTypeMap knows go through FromODBCType, any other code becomes VarChar, and a Row result
    /// also attaches the composite type cached under that code. A non-integer ProviderType falls
    /// back to the row's CLR DataType. If that mapping throws, the type is cleared, and the scale
    /// is then taken from NumericScale.
    /// </summary>
    protected override void ApplyParameterInfo(DbParameter parameter, DataRow datarow, StatementType statementType, bool whereClause)
    {
      PgSqlParameter pgparam = (PgSqlParameter)parameter;
      object posttype = datarow[SchemaTableColumn.ProviderType, DataRowVersion.Default];
      
      pgparam.IsNullable = Convert.ToBoolean(datarow[SchemaColumnNames.AllowDBNull]);

      // For a source-column null-mapping parameter the provider type is replaced with the fixed
      // code 23, so the integer branch below decides its type.
      if (ConnectionStringHelper.AreMulticallDlgtMethodsAvail() && parameter.SourceColumnNullMapping)
        posttype = 23;

      if (posttype is Int32)
      {
        // Predefined numeric types
        int itype = (int)posttype;

        PgSqlType type;
        if (DataTypeMap.IsPredefinedType(itype))
          type = DataTypeMap.FromODBCType(itype);
        else
          type = PgSqlType.VarChar;

        pgparam.SetPgSqlType(type);
        if (type == PgSqlType.Row)
          pgparam.SetCustomType(PgSqlCompositeType.GetCachedById(itype));
      }
      else
      {
        // user types
        try
        {
          posttype = datarow[SchemaTableColumn.DataType, DataRowVersion.Default];
          pgparam.SetPgSqlType(PgSqlUtils.TypeToPgSqlType((Type)posttype));
        }
        catch
        {
          pgparam.ClearType();
        }

        // Only reached for non-integer provider types; the scale is narrowed with a byte cast.
        pgparam.Scale = (byte)Convert.ToInt32(datarow[SchemaTableColumn.NumericScale]);
      }
    }

    #region static

    /// <summary>
    /// Clears the parameters and resets the command only when it is not prepared; a prepared
    /// command keeps its parameters. A null command throws ArgumentNullException.
    /// </summary>
    public static void ResetParameters(PgSqlCommand command)
    {
      if (command == null)
        throw new ArgumentNullException();

      if (!command.IsPrepared)
      {
        command.Parameters.Clear();
        command.ResetCommand();
      }
    }
    #endregion

    #region override

    /// <summary>
    /// Only the double quote counts as a quote character, for prefix and suffix alike.
    /// </summary>
    protected override bool IsQuoteCharacter(string sign, bool is_prefix)
    {
      return sign == "\"";
    }

    /// <summary>
    /// Ordinal names are "p" plus the number, so 3 gives "p3"; GetParameterPlaceholder puts a colon
    /// in front to make ":p3".
    /// </summary>
    protected override string GetParameterName(int parameterOrdinal)
    {
      return @"p" + parameterOrdinal.ToString(CultureInfo.CurrentCulture);
    }

    protected override string GetParameterName(string parameterName)
    {
      // All special symbols will be replaced.
      return parameterName.Replace("$", "_").Replace(":", "_").
        Replace("@", "_").Replace("#", "_");
    }

    protected override string GetParameterPlaceholder(int parameterOrdinal)
    {
      return ":" + GetParameterName(parameterOrdinal);
    }

    /// <summary>
    /// Quotes each dot-separated part on its own. A part that already starts with the prefix and
    /// ends with the suffix is kept as it is. Other parts are wrapped when IsQuoted() is true, with
    /// embedded quotes doubled, so sales.my"tbl becomes "sales"."my""tbl". An empty identifier, or
    /// an empty quote prefix or suffix, is returned unchanged, and a null identifier is rejected by
    /// CheckArgumentNull.
    /// </summary>
    public override string QuoteIdentifier(string unquotedIdentifier)
    {
      ConnectionStringHelper.CheckArgumentNull(unquotedIdentifier, "unquotedIdentifier");

      if (ConnectionStringHelper.IsEmpty(QuotePrefix) || ConnectionStringHelper.IsEmpty(QuoteSuffix) || ConnectionStringHelper.IsEmpty(unquotedIdentifier))
        return unquotedIdentifier;

      StringBuilder sb = new StringBuilder();
      string[] str1 = unquotedIdentifier.Split(new char[] { '.' });
      for (int i = 0; i < str1.Length; i++) {
        string ident = str1[i];
        if (i > 0)
          sb.Append(".");

        if ((ident[0] == this.QuotePrefix[0]) && (ident[ident.Length - 1] == this.QuoteSuffix[0]))
          sb.Append(ident);
        else
          if (IsQuoted())
            sb.Append(QuotePrefix + ident.Replace("\"", "\"\"") + QuoteSuffix);
          else
            sb.Append(ident);
      }

      return sb.ToString();
    }

    /// <summary>
    /// Reverses QuoteIdentifier for a single quoted name. When quoting is on, the text must be at
    /// least two characters long and start and end with the quotes, otherwise ArgumentException is
    /// thrown. The outer quotes are stripped and doubled quotes collapsed, so "my""tbl" becomes
    /// my"tbl. With quoting off the text is returned as given.
    /// </summary>
    public override string UnquoteIdentifier(string quotedIdentifier)
    {
      ConnectionStringHelper.CheckArgumentNull(quotedIdentifier, "quotedIdentifier");
      
      if (IsQuoted())
      {
        if (quotedIdentifier.Length < 2 ||
        !quotedIdentifier.StartsWith(QuotePrefix) ||
        !quotedIdentifier.EndsWith(QuoteSuffix))
          throw new ArgumentException(ExceptionMessages.GetString("IdentifierIsNotQuoted"));

        return quotedIdentifier.Substring(QuotePrefix.Length, quotedIdentifier.Length - QuotePrefix.Length - QuoteSuffix.Length).Replace("\"\"", "\"");
      }
      else
        return quotedIdentifier;
    }

    #region overrides Fillers and getter/setter

    /// <summary>
    /// Typed wrappers: each one forwards to the matching Core method of the base builder and casts
    /// the result to PgSqlCommand.
    /// </summary>
    public PgSqlCommand CreateInsertCommand()
    {
      return (PgSqlCommand)CreateInsertCommandCore();
    }
    public PgSqlCommand CreateInsertCommand(bool useColumnsForParameterNames)
    {
      return (PgSqlCommand)CreateInsertCommandCore(useColumnsForParameterNames);
    }
    public PgSqlCommand CreateInsertCommand(string[] refreshColumns, bool withRefresh)
    {
      return (PgSqlCommand)CreateInsertCommandCore(refreshColumns, withRefresh);
    }
    public PgSqlCommand CreateUpdateCommand()
    {
      return (PgSqlCommand)CreateUpdateCommandCore();
    }
    public PgSqlCommand CreateUpdateCommand(bool useColumnsForParameterNames)
    {
      return (PgSqlCommand)CreateUpdateCommandCore(useColumnsForParameterNames);
    }
    public PgSqlCommand CreateUpdateCommand(string[] refreshColumns, bool withRefresh)
    {
      return (PgSqlCommand)CreateUpdateCommandCore(refreshColumns, withRefresh);
    }
    public PgSqlCommand CreateDeleteCommand()
    {
      return (PgSqlCommand)CreateDeleteCommandCore();
    }
    public PgSqlCommand CreateDeleteCommand(bool useColumnsForParameterNames)
    {
      return (PgSqlCommand)CreateDeleteCommandCore(useColumnsForParameterNames);
    }
    public PgSqlCommand CreateDeleteCommand(string[] refreshColumns, bool withRefresh)
    {
      return (PgSqlCommand)CreateDeleteCommandCore(refreshColumns, withRefresh);
    }
    public PgSqlCommand CreateSelectCommand()
    {
      return (PgSqlCommand)CreateSelectCommandCore();
    }
    public PgSqlCommand CreateSelectCommand(bool useColumnsForParameterNames)
    {
      return (PgSqlCommand)CreateSelectCommandCore(useColumnsForParameterNames);
    }

    #endregion

    /// <summary>
    /// Post-processes the base schema table. For a provider type defined in PgSqlType, IsLong is
    /// set true only for the geometric types and ByteA, and false for every other type. A value
    /// outside the enum is looked up as a composite type id and marked long when a cached type
    /// exists; otherwise it keeps the value the base table gave it.
    /// </summary>
    protected override DataTable GetSchemaTable(DbCommand srcCommand)
    {
      DataTable res = base.GetSchemaTable(srcCommand);
      
      foreach (DataRow res_row in res.Rows)
      {
        PgSqlType pt = (PgSqlType)res_row["ProviderType"];

        if (Enum.IsDefined(typeof(PgSqlType), pt))
          res_row["IsLong"] =
          pt == PgSqlType.Path ||
          pt == PgSqlType.Point ||
          pt == PgSqlType.Polygon ||
          pt == PgSqlType.Circle ||
          pt == PgSqlType.Box ||
          pt == PgSqlType.LSeg ||
          pt == PgSqlType.Line ||
          pt == PgSqlType.ByteA;
        else if (PgSqlCompositeType.GetCachedById((int)pt) != null)
          res_row["IsLong"] = true;
      }

      return res;
    }

    #endregion override

    #region properties

    public PgSqlDataAdapter GetDataAdapter()
    {
      return (PgSqlDataAdapter)DataAdapter;
    }

    /// <summary>
    /// Swaps the adapter whose row-updating event drives OnRowUpdating, and does nothing when that
    /// adapter is already stored. The schema is refreshed and the handler removed from the old
    /// adapter before the new adapter is hooked and then stored. Storing it first would make
    /// SetRowUpdatingHandler remove the handler instead of adding it. When
    /// AreMulticallDlgtMethodsAvail() is false, the adapter is simply stored and no handler is
    /// attached.
    /// </summary>
    public void SetDataAdapter(PgSqlDataAdapter adapter)
    {
      if (ConnectionStringHelper.AreMulticallDlgtMethodsAvail())
      {
        if (DataAdapter == adapter)
          return;

        // remove event handler on old data adapter

        RefreshSchema();
        if (DataAdapter != null)
        {
          SetRowUpdatingHandler(DataAdapter);
          DataAdapter = null;
        }

        // set new data adapter
        if (adapter == null)
          return;

        SetRowUpdatingHandler(adapter);
        DataAdapter = adapter;
      }
      else
        DataAdapter = adapter;
    }

    public string GetCatalogName()
    {
      return CatalogNameSource;
    }

    public void SetCatalogName(string catalogName)
    {
      CatalogNameSource = catalogName;
    }

    public string GetSchemaName()
    {
      return SchemaNameSource;
    }

    public void SetSchemaName(string schemaName)
    {
      SchemaNameSource = schemaName;
    }

    /// <summary>
    /// Returns the excluded names joined with semicolons, or an empty string when none are set.
    /// </summary>
    public override string GetExcludedColumns()
    {
      if (_ExcludedSchemaList == null)
        return string.Empty;

      return string.Join(";", _ExcludedSchemaList);
    }

    /// <summary>
    /// Does nothing when the value equals the current joined list. Otherwise an empty value clears
    /// the list, and any other value is split with the double quote passed as the quote character.
    /// The schema is then refreshed so the schema table is rebuilt.
    /// </summary>
    public override void SetExcludedColumns(string value)
    {
      if (GetExcludedColumns() != value)
      {
        if (ConnectionStringHelper.IsEmpty(value))
          _ExcludedSchemaList = null;
        else
          _ExcludedSchemaList = ConnectionStringHelper.Split(value, GetQuoteCharacters());

        RefreshSchema();
      }
    }

    protected override char[] GetQuoteCharacters()
    {
      return new char[] { '"' };
    }

    /// <summary>
    /// These overrides only forward to the base implementation.
    /// </summary>
    public override string GetSchemaSeparator()
    {
      return base.GetSchemaSeparator();
    }

    public override void SetSchemaSeparator(string value)
    {
      base.SetSchemaSeparator(value);
    }

    public override string CatalogSeparator
    {
      get
      {
        return base.CatalogSeparator;
      }
      set
      {
        base.CatalogSeparator = value;
      }
    }

    public override bool GetSupportsSchema()
    {
      return base.GetSupportsSchema();
    }

    public override void SetSupportsSchema(bool value)
    {
      base.SetSupportsSchema(value);
    }

    #endregion
  }
}
