/*
 * Builds SQLite INSERT, UPDATE, DELETE and SELECT commands for a SQLiteDataAdapter on top of
 * CommandBuilderBase, with double-quoted identifiers and :pN parameter placeholders. Once attached
 * to an adapter it handles the adapter's RowUpdating event. When the base generates a command
 * during that event and RefreshMode asks for refreshed values, the command is rebuilt through
 * ExecuteCommandWithIdentity. For inserts, that rebuild can append, after a semicolon, a query
 * reading the table's sqlite_sequence counter. Schema rows from the base have their catalog
 * blanked, so GetQualifiedTableName places every base table under main.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using Devart.Common;
using Devart.Common.Devart.Data.SQLite1141465;

namespace Devart.Data.SQLite
{
  /// <include file='XmlDocuments/SQLiteCommandBuilder.xml' path='docs/item[@name="SQLiteCommandBuilder"]/*'/>
  [Designer("Devart.Common.Design.CommandBuilderDesigner, Devart.Data.Design")]
  [Devart.Common.Devart.Data.SQLite1141465.Description("DbCommandBuilder_Description")]
  internal class SQLiteCommandBuilder : CommandBuilderBase
  {
    /// <include file='XmlDocuments/SQLiteCommandBuilder.xml' path='docs/item[@name="SQLiteCommandBuilderctor"]/*'/>
    public SQLiteCommandBuilder()
    {
      // Both quote strings are a single double quote, the only value IsQuoteCharacter accepts.
      QuotePrefix = "\"";
      QuoteSuffix = "\"";
    }

    /// <include file='XmlDocuments/SQLiteCommandBuilder.xml' path='docs/item[@name="SQLiteCommandBuilderctorSQLiteDataAdapter"]/*'/>
    public SQLiteCommandBuilder(SQLiteDataAdapter adapter) : this()
    {
      // this() runs first, so the quotes are already set when the adapter is attached.
      SetDataAdapter(adapter);
    }

    private void DataAdapter_RowUpdating(object sender, SQLiteRowUpdatingEventArgs args)
    {
      // Read before the base handler runs. A null command here and a non-null one afterwards means
      // the base generated it during this event. Only such commands are rebuilt below; a command
      // the caller supplied is left as it is.
      bool generateCommand = (args.GetSQLiteCommand() == null);

      RowUpdatingHandler(args);

      // RefreshMode is a flag set: updates are rebuilt when it contains Partial, inserts when it
      // contains Success. The rebuild passes no modifier names and withWhereClause false.
      if (generateCommand && args.GetSQLiteCommand() != null &&
          ((args.StatementType == StatementType.Update && (RefreshMode & ResultKind.Partial) != 0) ||
          (args.StatementType == StatementType.Insert && (RefreshMode & ResultKind.Success) != 0)))
        ExecuteCommandWithIdentity(args.GetSQLiteCommand(), null, false, args.StatementType);
    }

    /// <summary>
    /// Builds the delete, insert, or update command.
    /// </summary>
    protected override void ExecuteCommand(IDbCommand command, bool useConcurrency, StatementType statement)
    {
      // useConcurrency is passed on as withWhereClause.
      ExecuteCommandWithIdentity(command, null, useConcurrency, statement);
    }

    /// <summary>
    /// Builds the delete, insert, or update command.
    /// </summary>
    protected override void ExecuteDefaultCommand(IDbCommand command, StatementType statement)
    {
      // Default commands are built without a WHERE clause.
      ExecuteCommandWithIdentity(command, null, false, statement);
    }

    /// <summary>
    /// Builds the delete, insert, or update command.
    /// </summary>
    protected override void ExecuteCommandWithIdentity(IDbCommand command, string[] modifierNames, bool withWhereClause, StatementType statement)
    {
      SetCommandTimeout(true);

      string idCommand = null;

      // An identity query is sought only for inserts when RefreshMode includes Success. Every
      // other case leaves idCommand null and yields the plain command.
      if ((RefreshMode & ResultKind.Success) != 0)
        if (statement == StatementType.Insert)
          idCommand = GetLastIdCommand(null, null, withWhereClause);

      // Both branches build the command through the base first, because the identity query can
      // only be appended once the base has set CommandText.
      if (idCommand == string.Empty || idCommand == null)
        base.ExecuteCommandWithIdentity(command, modifierNames, withWhereClause, statement);
      else {
        base.ExecuteCommandWithIdentity(command, modifierNames, withWhereClause, statement);
        // Example: insert text T and identity query Q give the command text T;Q, two statements in
        // one command.
        command.CommandText = command.CommandText + ";" + idCommand;
        mOnInsertStatementsSchemaRow = null;
      }
    }

    /// <summary>
    /// Gets the command for retrieving last insert identity.
    /// </summary>
    /// <returns>A string with command for retrieving last insert</returns>
    protected override string GetIdentityQuery()
    {
      // Without an autoincrement column there is no sequence to read, so an empty query is
      // returned.
      if (AutoincrColumn == null || AutoincrColumn == string.Empty)
        return string.Empty;

      // Only the last dot-separated part is used: for a.b.c the lookup uses c. That part is
      // unquoted, lowercased and has each single quote doubled so it fits inside the SQL string
      // literal. It is then matched against lower(name) in sqlite_sequence, where SQLite keeps the
      // latest AUTOINCREMENT value of each table.
      string[] tempNames = AutoincrColumn.Split(new char[] { '.' });
      return string.Format("(SELECT seq from sqlite_sequence WHERE lower(name)='{0}')", SQLiteUtils.UnQuoteName(tempNames[tempNames.Length - 1]).ToLower().Replace("'", "''"));
    }

    /// <include file='XmlDocuments/SQLiteCommandBuilder.xml' path='docs/item[@name="SQLiteCommandBuilderSetRowUpdatingHandler"]/*'/>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Property DataAdapter is always of DataAdapter type, not DbDataAdapter")]
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      // A null adapter does nothing. An adapter other than the current DataAdapter gets
      // DataAdapter_RowUpdating added to its public RowUpdating handlers; for the current
      // DataAdapter the handler is removed instead. Removal works with a new delegate because
      // delegates to the same method on the same instance compare equal.
      if (adapter != null)
      {
        if (adapter != DataAdapter)
          ((SQLiteDataAdapter)adapter).AddRowUpdatingHandler(new SqliteEventHandler(DataAdapter_RowUpdating));
        else
          ((SQLiteDataAdapter)adapter).RemoveRowUpdatingHandler(new SqliteEventHandler(DataAdapter_RowUpdating));
      }
    }

    /// <include file='XmlDocuments/SQLiteCommandBuilder.xml' path='docs/item[@name="SQLiteCommandBuilderApplyParameterInfo"]/*'/>
    protected override void ApplyParameterInfo(DbParameter parameter, DataRow datarow, StatementType statementType, bool whereClause)
    {
      // The cast requires a SQLiteParameter; any other DbParameter throws InvalidCastException.
      SQLiteParameter param = (SQLiteParameter)parameter;

      object value = datarow[SchemaTableColumn.ProviderType];

      // Three cases are tried in order. A DataTypeName of NONE, in any letter case, clears the
      // parameter type. A boxed int ProviderType is read as a SQLiteType value. Otherwise the
      // column's CLR DataType is mapped.
      if (String.Equals(datarow["DataTypeName"] as string, "NONE", StringComparison.InvariantCultureIgnoreCase))
      {
        param.ResetType();
      }
      else if (value is int)
      {
        SQLiteType sqltype = (SQLiteType)value;
        param.SetSQLiteType(sqltype);
      }
      else
      {
        // Any failure here, such as a DBNull DataType that cannot be cast to Type, falls back to
        // clearing the type instead of throwing.
        try
        {
          value = datarow[SchemaTableColumn.DataType];
          param.SetSQLiteType(SQLiteUtils.TypeToSQLiteType((Type)value));
        }
        catch
        {
          param.ResetType();
        }
      }
    }

    /// <summary>
    /// Returns a valid Data Table that contains the schema of the data source base table.
    /// </summary>
    /// <param name="srcCommand">The <see cref="IDbCommand"/> to retrieve the schema from.</param>
    /// <returns>The schema of the data source base table.</returns>
    protected override DataTable GetSchemaTable(DbCommand srcCommand)
    {
      // Every row's BaseCatalogName is set to empty, so GetQualifiedTableName later qualifies each
      // table with main.
      DataTable schemaTable = base.GetSchemaTable(srcCommand);
      if (schemaTable != null)
      {
        foreach (DataRow schemaRow in schemaTable.Rows)
        {
          schemaRow["BaseCatalogName"] = "";
        }
      }

      return schemaTable;
    }

    /// <include file='XmlDocuments/SQLiteCommandBuilder.xml' path='docs/item[@name="SQLiteCommandBuilderDeriveParameters"]/*'/>
    public static void DeriveParameters(SQLiteCommand command)
    {
      // A prepared command is left untouched. An unprepared one loses its parameters and its
      // state, and no parameters are added here.
      if (command == null)
        throw new ArgumentNullException();

      if (!command.IsPrepared)
      {
        command.GetParameters().Clear();
        command.ClearState();
      }
    }

    /// <summary>
    /// Returns true if argument quoteString is a valid quote sign for current implementation
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Value won't be null.")]
    protected override bool IsQuoteCharacter(string quoteString, bool isPrefix)
    {
      // Only a single double quote passes, for prefix and suffix alike; isPrefix is not consulted.
      return quoteString == "\"";
    }

    /// <include file='XmlDocuments/SQLiteCommandBuilder.xml' path='docs/item[@name="SQLiteCommandBuilderGetParameterName2"]/*'/>
    protected override string GetParameterName(int parameterOrdinal)
    {
      // Ordinal 3 yields p3, and GetParameterPlaceholder prefixes a colon to give :p3.
      return "p" + (parameterOrdinal).ToString(CultureInfo.CurrentCulture);
    }

    /// <include file='XmlDocuments/SQLiteCommandBuilder.xml' path='docs/item[@name="SQLiteCommandBuilderGetParameterName1"]/*'/>
    protected override string GetParameterName(string parameterName)
    {
      // Each # and @ becomes an underscore, so @id#2 turns into _id_2.
      return parameterName.Replace("#", "_").Replace("@", "_");
    }

    protected override string GetParameterPlaceholder(int parameterOrdinal)
    {
      return ":" + GetParameterName(parameterOrdinal);
    }

    /// <summary>
    /// Wraps the specified string or array of strings with the current QuotePrefix and QuoteSuffix and returns the result as a quoted identifier or array of quoted identifiers.
    /// </summary>
    /// <param name="unquotedIdentifier">The unquoted identifier or array of unquoted identifiers</param>
    /// <returns>quoted identifier or array of quoted identifier</returns>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The Validate method checks this parameter.")]
    public override string QuoteIdentifier(string unquotedIdentifier)
    {
      // A null identifier throws. An empty identifier, or an empty prefix or suffix, returns the
      // input unchanged.
      ConnectionHelper.NotNull(unquotedIdentifier, "unquotedIdentifier");

      if (ConnectionHelper.IsEmpty(QuotePrefix) || ConnectionHelper.IsEmpty(QuoteSuffix) || ConnectionHelper.IsEmpty(unquotedIdentifier))
        return unquotedIdentifier;

      StringBuilder result = new StringBuilder();
      // Each dot-separated part is handled on its own. A part that already starts with the
      // prefix's first character and ends with the suffix's first character is kept as is. Other
      // parts are wrapped, with inner double quotes doubled, when IsQuoted() holds, and appended
      // raw otherwise. Example: main.a"b becomes "main"."a""b".
      string[] tempNames = unquotedIdentifier.Split('.');

      for (int i = 0; i < tempNames.Length; i++)
      {
        if (i > 0)
          result.Append(".");
        if (tempNames[i][0] != QuotePrefix[0] || tempNames[i][tempNames[i].Length-1] != QuoteSuffix[0])
        {
          if (IsQuoted())
            result.Append(QuotePrefix + tempNames[i].Replace("\"", "\"\"") + QuoteSuffix);
          else
            result.Append(tempNames[i]);
        }
        else
          result.Append(tempNames[i]);
      }
      return result.ToString();
    }

    /// <summary>
    /// Returns the unquoted version of a supplied quoted identifier or array of quoted identifiers.
    /// </summary>
    /// <param name="quotedIdentifier">The quoted identifier or array of quoted identifiers to unquote.</param>
    /// <returns>unquoted identifier or array of unquoted identifier</returns>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The Validate method checks this parameter.")]
    public override string UnquoteIdentifier(string quotedIdentifier)
    {
      ConnectionHelper.NotNull(quotedIdentifier, "quotedIdentifier");

      // In quoted mode the input must be at least two characters long and carry both quotes, or an
      // ArgumentException is thrown; "a""b" then yields a"b. Outside quoted mode the input comes
      // back unchanged.
      if (IsQuoted())
      {
        if (quotedIdentifier.Length < 2 || !quotedIdentifier.StartsWith(QuotePrefix) || !quotedIdentifier.EndsWith(QuoteSuffix))
        {
          throw new ArgumentException(ErrorMessages.GetString("IdentifierIsNotQuoted"));
        }
        return quotedIdentifier.Substring(QuotePrefix.Length, quotedIdentifier.Length - QuotePrefix.Length - QuoteSuffix.Length).Replace("\"\"", "\"");
      }
      return quotedIdentifier;
    }

    /// <summary>
    /// These overloads return the base command cast to SQLiteCommand; the cast throws if the base
    /// produced another command type.
    /// </summary>
    public new SQLiteCommand GetInsertCommand()
    {
      return (SQLiteCommand)base.GetInsertCommand();
    }

    public new SQLiteCommand GetInsertCommand(bool useColumnsForParameterNames)
    {
      return (SQLiteCommand)base.GetInsertCommand(useColumnsForParameterNames);
    }

    public new SQLiteCommand GetInsertCommand(string[] columnNames, bool useColumnsForParameterNames)
    {
      return (SQLiteCommand)base.GetInsertCommand(columnNames, useColumnsForParameterNames);
    }

    public new SQLiteCommand GetUpdateCommand()
    {
      return (SQLiteCommand)base.GetUpdateCommand();
    }

    public new SQLiteCommand GetUpdateCommand(bool useColumnsForParameterNames)
    {
      return (SQLiteCommand)base.GetUpdateCommand(useColumnsForParameterNames);
    }

    public new SQLiteCommand GetUpdateCommand(string[] columnNames, bool useColumnsForParameterNames)
    {
      return (SQLiteCommand)base.GetUpdateCommand(columnNames, useColumnsForParameterNames);
    }

    public new SQLiteCommand GetDeleteCommand()
    {
      return (SQLiteCommand)base.GetDeleteCommand();
    }

    public new SQLiteCommand GetDeleteCommand(bool useColumnsForParameterNames)
    {
      return (SQLiteCommand)base.GetDeleteCommand(useColumnsForParameterNames);
    }

    public new SQLiteCommand GetDeleteCommand(string[] columnNames, bool useColumnsForParameterNames)
    {
      return (SQLiteCommand)base.GetDeleteCommand(columnNames, useColumnsForParameterNames);
    }

    public new SQLiteCommand GetSelectCommand()
    {
      return (SQLiteCommand)base.GetSelectCommand();
    }

    public new SQLiteCommand GetSelectCommand(bool useColumnsForParameterNames)
    {
      return (SQLiteCommand)base.GetSelectCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Returns the quoted name of the base table, qualified with its catalog.
    /// </summary>
    protected override string GetQualifiedTableName(DataRow dataRow)
    {
      // A missing or empty catalog falls back to main, which after GetSchemaTable is the case for
      // every row. The schema part is passed as empty.
      string catalogName = dataRow["BaseCatalogName"] as string;
      return QuoteIdentifier(String.IsNullOrEmpty(catalogName) ? "main" : catalogName, "", (string)dataRow["BaseTableName"]);
    }

    /// <include file='XmlDocuments/SQLiteCommandBuilder.xml' path='docs/item[@name="SQLiteCommandBuilderMethod1"]/*'/>
    public SQLiteDataAdapter GetDataAdapter()
    {
      // The cast throws when DataAdapter holds an adapter of another type.
      return (SQLiteDataAdapter)DataAdapter;
    }

    public void SetDataAdapter(SQLiteDataAdapter value)
    {
      DataAdapter = value;
    }

    public string GetOpeningQuote()
    {
      return OpeningQuote;
    }

    public void SetOpeningQuote(string value)
    {
      OpeningQuote = value;
    }

    public string GetClosingQuote()
    {
      return ClosingQuote;
    }

    public void SetClosingQuote(string value)
    {
      ClosingQuote = value;
    }

    public override string GetSchemaPartNames()
    {
      // Unset names read as an empty string; set names are joined with semicolons.
      if (schemaPartNames == null)
        return string.Empty;
      return string.Join(";", schemaPartNames);
    }

    public override void SetSchemaPartNames(string value)
    {
      // Comparing against the joined current value means that assigning the same text again
      // neither resplits nor refreshes the schema. Empty input clears the names. Other input is
      // split by ConnectionHelper.Split with the quote characters from GetQuoteCharacters, and
      // then RefreshSchema runs.
      if (GetSchemaPartNames() != value)
      {
        if (ConnectionHelper.IsEmpty(value))
          schemaPartNames = null;
        else
          schemaPartNames = ConnectionHelper.Split(value, GetQuoteCharacters());
        RefreshSchema();
      }
    }

    protected override char[] GetQuoteCharacters()
    {
      return new char[] { '"' };
    }

    /// <summary>
    /// The delimiter that identifies the beginning of a catalog name in a composed table name.
    /// </summary>
    public override string SchemaSeparator
    {
      get
      {
        // The separator is fixed at a dot, and the setter always throws InvalidOperationException.
        return ".";
      }
      set
      {
        throw new InvalidOperationException(ErrorMessages.GetString("SchemaSeparatorNotSupported"));
      }
    }

    /// <summary>
    /// These overrides only forward to the base implementation.
    /// </summary>
    public override string GetCatalogSeparator()
    {
      return base.GetCatalogSeparator();
    }

    public override void SetCatalogSeparator(string value)
    {
      base.SetCatalogSeparator(value);
    }
  }
}
