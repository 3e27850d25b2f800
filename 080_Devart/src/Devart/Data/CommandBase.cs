/*
 * Implements the shared command pipeline for these data providers. PrepareStatement opens the
 * connection, parses the command text into a statement tree, rewrites date-time literals, routes
 * information-schema queries and runs the statement to an IDataReaderCore. ExecuteReaderCore then
 * fills parameter values into the execution parameter set built during preparation and reads
 * records into a provider-specific reader, so preparation must run first. ExtractParameters scans
 * the text for :name, @name and ? markers and rebuilds Parameters from them. Errors other than
 * ServiceSelectException are converted by the subclass's ConvertException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

namespace Devart.Data
{
  internal abstract class CommandBase : Devart.Common.Command, ICloneable
  {
    internal const int DefaultTimeout = 60;

    private DataConnection connection;
    /// <summary>
    /// Built by PrepareStatement with one entry per parameter, then given values by
    /// ExecuteReaderCore on each execution.
    /// </summary>
    private IParameterCollection executionParameters;
    private BlockAwareLexer lexer;
    private SqlParserBase parser;
    /// <summary>
    /// These flags record an explicit setting, so a later connection change applies its defaults
    /// only to values the caller has not set.
    /// </summary>
    private bool commandTimeoutSet;
    private bool readOnlySet;
    private bool fetchSizeSet;

    internal abstract ResultSetDataReaderBase CreateDataReader(IDataRecordReader records, CommandBehavior behavior);

    protected abstract DbException ConvertException(Exception exception);

    private bool readOnly = true;
    private int fetchSize = 7;

    internal CommandBase()
    {
      lexer = new BlockAwareLexer();
      parser = new global::SqlExpressionParser(lexer);
    }

    internal CommandBase(string commandText)
      : this()
    {
      CommandText = commandText;
    }

    internal CommandBase(string commandText, DataConnection connection)
      : this()
    {
      CommandText = commandText;
      Connection = connection;
    }

    public override int CommandTimeout
    {
      get { return base.CommandTimeout; }
      set
      {
        base.CommandTimeout = value;
        commandTimeoutSet = true;
      }
    }

    public bool GetReadOnly()
    {
      return readOnly;
    }

    public void SetReadOnly(bool value)
    {
      readOnly = value;
      readOnlySet = true;
    }

    public int GetFetchSize()
    {
      return fetchSize;
    }

    public void SetFetchSize(int value)
    {
      fetchSize = value;
      fetchSizeSet = true;
    }

    /// <summary>
    /// Virtual hook for running a parsed statement; PrepareStatement passes allowModification as
    /// the inverse of the read-only flag.
    /// </summary>
    internal virtual IDataReaderCore ExecuteStatement(IDataCommand command, SqlNode statement, bool allowModification)
    {
      return command.Execute(statement, allowModification);
    }

    protected override DbTransaction DbTransaction
    {
      // Transactions are not exposed: the getter always yields null and assignments are discarded.
      get { return null; }
      set { }
    }

    protected override Devart.Common.IPoolManager PoolManager
    {
      get { return connection.GetPoolManager(); }
    }

    protected override DbConnection DbConnection
    {
      get { return connection; }
      set
      {
        connection = (DataConnection)value;
        if (connection != null)
        {
          ConnectionOptions options = connection.GetOptions() as ConnectionOptions;
          if (options != null)
          {
            if (!commandTimeoutSet)
            {
              // The CommandTimeout setter marks the value as set, so the flag is cleared right
              // after; this keeps the value a default that the next connection may replace.
              CommandTimeout = options.DefaultCommandTimeout;
              commandTimeoutSet = false;
            }
            if (!readOnlySet)
            {
              // Same reset as for the timeout, because SetReadOnly also marks its flag.
              SetReadOnly(options.LocalSqlEngine);
              readOnlySet = false;
            }
            if (!fetchSizeSet)
            {
              fetchSize = options.FailoverRetries;
              fetchSizeSet = false;
            }
          }
        }
      }
    }

    internal void Reinitialize()
    {
      ResetState();
    }

    protected override IDisposable PrepareStatement(bool prepare, int startRecord, int maxRecords)
    {
      WrappedConnection connectionHandle = connection.OpenConnection();
      SqlNode statement = null;
      try
      {
        statement = (SqlNode)ParseStatement();
        // Statements other than SELECT or UNION are refused here when the connection options mark
        // the source read-only.
        CheckReadOnly(statement, ((ConnectionOptions)connection.GetOptions()).ReadOnly);
      }
      catch (ServiceSelectException)
      {
        // Rethrown unchanged so callers see the ServiceSelectException itself, not a provider
        // exception from ConvertException.
        throw;
      }
      catch (Exception ex)
      {
        throw ConvertException(ex);
      }

      Devart.Common.Devart.Data.SqlShim1294312.PoolTracer.Trace(connection.GetMonitor().GetContext(), Devart.Common.MonitorTracePoint.BeforeEvent, this, GetCommandText());
      // When parameter checking is on, parameters are re-extracted from the text on each
      // unprepared run; a prepared command keeps its collection.
      if (GetParameterCheck() && !IsPrepared())
        ExtractParameters(CommandText);

      IDisposable result = null;
      try
      {
        DbParameterCollection parameters = Parameters;
        executionParameters = new ParameterCollection();
        if (parameters != null && parameters.Count > 0)
        {
          // Entries get lower-cased names and the DbType but no value; values are filled per
          // execution in ExecuteReaderCore.
          for (int i = 0; i < parameters.Count; i++)
            executionParameters.Add(parameters[i].ParameterName.ToLower(), parameters[i].DbType, null);
        }

        // Date-time literals are rewritten using the execution parameter set and the UtcDates
        // option, and the result replaces the statement.
        statement = DateTimeLiterals.Rewrite(statement, executionParameters, ((ConnectionOptions)connection.GetOptions()).UtcDates);
        string[] tableNames = TableResolver.CollectTableNames(statement);
        if (tableNames != null)
        {
          // If any non-empty table name is one the inner connection's Connection contains, every
          // name must be, or the query is refused for mixing those objects with other sources; a
          // query on those objects alone is wrapped in SqlInformationSchemaStatement.
          if (tableNames.Any(name => !string.IsNullOrEmpty(name) && connectionHandle.GetInnerConnection().Connection.Contains(name)))
          {
            if (!tableNames.All(name => connectionHandle.GetInnerConnection().Connection.Contains(name)))
              throw new InvalidOperationException("Statement cannot be executed. Information schema objects must not be used in the same query with other source objects.");
            statement = new SqlInformationSchemaStatement(statement);
          }
        }

        // The returned IDataReaderCore is the state object that ExecuteReaderCore later reads
        // from.
        result = ExecuteStatement(connectionHandle.GetInnerConnection(), statement, !GetReadOnly());
        Devart.Common.Devart.Data.SqlShim1294312.PoolTracer.Trace(connection.GetMonitor().GetContext(), Devart.Common.MonitorTracePoint.AfterEvent, this, GetCommandText());
      }
      catch (ServiceSelectException)
      {
        throw;
      }
      catch (Exception ex)
      {
        ex = ConvertException(ex);
        Devart.Common.Devart.Data.SqlShim1294312.PoolTracer.Trace(connection.GetMonitor().GetContext(), ex, connectionHandle);
        throw ex;
      }

      return result;
    }

    protected virtual object ParseStatement()
    {
      bool preview = false;
      string text = GetCommandText();
      SqlCustomStatement custom;
      if (!string.IsNullOrEmpty(text))
      {
        // A LOCAL: prefix, matched case-insensitively, skips parsing: for example "LOCAL:x" yields
        // a SqlCustomStatement with text "x" tagged "local".
        if (text.Length >= 6 && text.StartsWith("LOCAL:", StringComparison.InvariantCultureIgnoreCase))
        {
          custom = new SqlCustomStatement(text.Substring(6), "local");
          return custom;
        }
        // For "PREVIEW:DELETE FROM t" the parser sees "DELETE FROM t" and the resulting delete
        // node gets Preview set.
        if (text.Length >= 8 && text.StartsWith("PREVIEW:", StringComparison.InvariantCultureIgnoreCase))
        {
          text = text.Substring(8);
          preview = true;
        }
      }

      lexer.SetFullText(text);
      SqlNode node = null;
      if (parser.Parse(false))
        node = parser.GetSqlNode();
      else
        throw new InvalidOperationException("You have an error in your SQL syntax: '" + GetCommandText() + "'.");

      // Only UPDATE and DELETE nodes carry the preview flag; on other statement types the prefix
      // is dropped without effect.
      if (node.Type == SqlNodeType.Update)
        ((SqlUpdate)node).Preview = preview;
      else if (node.Type == SqlNodeType.Delete)
        ((SqlDelete)node).Preview = preview;
      return node;
    }

    protected override DbDataReader ExecuteReaderCore(CommandBehavior behavior, IDisposable state, int startRecord, int maxRecords)
    {
      WrappedConnection wrapped = connection.OpenConnection();
      // Timeout and fetch size are copied onto the inner connection on every execution, so changes
      // made after preparation still apply.
      wrapped.GetInnerConnection().CommandTimeout = CommandTimeout;
      wrapped.GetInnerConnection().FetchSize = GetFetchSize();
      IDataReaderCore reader = (IDataReaderCore)state;
      try
      {
        DbParameterCollection parameters = Parameters;
        if (parameters != null && parameters.Count > 0)
        {
          for (int i = 0; i < parameters.Count; i++)
          {
            // Values are looked up by each parameter's name and converted by GetParameterValue;
            // the DbType is copied again in case it changed since preparation.
            executionParameters[parameters[i].ParameterName].Value = GetParameterValue(parameters[i]);
            executionParameters[parameters[i].ParameterName].DbType = parameters[i].DbType;
          }
        }

        Devart.Common.Devart.Data.SqlShim1294312.PoolTracer.Trace(connection.GetMonitor().GetContext(), Devart.Common.MonitorTracePoint.BeforeEvent, this, GetCommandText(), -1);
        FetchMode mode = FetchMode.Buffered;
        // SchemaOnly requests streaming fetch; every other behavior reads in buffered mode.
        if ((behavior & CommandBehavior.SchemaOnly) != 0)
          mode = FetchMode.Streaming;
        IDataRecordReader records = reader.Read(executionParameters, mode);
        ResultSetDataReaderBase result = CreateDataReader(records, behavior);
        Devart.Common.Devart.Data.SqlShim1294312.PoolTracer.Trace(connection.GetMonitor().GetContext(), Devart.Common.MonitorTracePoint.AfterEvent, this, GetCommandText(), -1);
        return result;
      }
      catch (ServiceSelectException)
      {
        throw;
      }
      catch (Exception ex)
      {
        ex = ConvertException(ex);
        Devart.Common.Devart.Data.SqlShim1294312.PoolTracer.Trace(connection.GetMonitor().GetContext(), ex, wrapped);
        throw ex;
      }
    }

    protected override string GetStoredProcedureText(string name)
    {
      return null;
    }

    protected override void DescribeStoredProcedure(string name)
    {
    }

    /// <summary>
    /// Parameter checking is forced on for base.Prepare so that parameters are extracted from the
    /// text, and the caller's setting is restored even if preparation throws.
    /// </summary>
    public override void Prepare()
    {
      bool parameterCheck = GetParameterCheck();
      SetParameterCheck(true);
      try
      {
        base.Prepare();
      }
      finally
      {
        SetParameterCheck(parameterCheck);
      }
    }

    protected override void ParseParameters(string text)
    {
      ExtractParameters(text);
    }

    /// <summary>
    /// Returns the text unchanged; its effect is to replace Parameters. A single pass tracks line
    /// comments, block comments, single-quoted strings and double-quoted or backticked names, and
    /// treats :, ? and @ as markers only outside all of them.
    /// </summary>
    private string ExtractParameters(string text)
    {
      StringBuilder sb = new StringBuilder(text);
      bool inLineComment = false;
      bool inBlockComment = false;
      bool inString = false;
      bool inQuotedName = false;
      int pos = 0;
      int nameStart = 0;
      int length = text != null ? text.Length : 0;
      List<DbParameterBase> found = null;
      int count = 0;
      string name = "";
      int positionalIndex = 0;
      DbParameterBase parameter;

      while (pos < length)
      {
        char current = sb[pos];
        switch (current)
        {
          // Only a newline ends a line comment; a tab or a bare carriage return does not.
          case '\n':
            inLineComment = false;
            break;
          case '"':
          case '`':
            if (!inLineComment && !inBlockComment && !inString)
              inQuotedName = !inQuotedName;
            break;
          case '-':
            // The character after the current one is read without a length check for '/' and
            // '*', so a trailing '/' or '*' reads past the end of the text.
            if (!inBlockComment && !inString && !inQuotedName && pos + 1 < length && sb[pos + 1] == '-')
              inLineComment = true;
            break;
          case '/':
            if (!inLineComment && !inString && !inQuotedName && sb[pos + 1] == '*')
              inBlockComment = true;
            break;
          case '\'':
            if (!inLineComment && !inBlockComment && !inQuotedName)
              inString = !inString;
            break;
          case '*':
            if (!inLineComment && !inString && !inQuotedName && inBlockComment && sb[pos + 1] == '/')
              inBlockComment = false;
            break;
          case ':':
          case '?':
          case '@':
            if (!inLineComment && !inBlockComment && !inString && !inQuotedName)
            {
              // pos is left at the first character that is not part of the name, and moved back one
              // where a name was found, so the pos++ at the end of the loop lands on that character.
              nameStart = pos = pos + 1;
              for (; pos < length; pos++)
              {
                char next = sb[pos];
                // A name runs over ASCII letters, digits and underscores; for ":id," the loop
                // stops at the comma with the name "id".
                if (('0' > next || next > '9') && ('A' > next || next > 'Z') && ('a' > next || next > 'z') && next != '_')
                  break;
              }

              // A : or @ with no name after it is not a marker, but a bare ? still counts.
              if (pos > nameStart || current == '$' || current == '?')
              {
                count++;
                switch (current)
                {
                  // A ? marker keeps its name behind a ? prefix when ConnectionHelper.IsValidName
                  // accepts it; otherwise it is named ? plus the running count, e.g. ?2 for the
                  // second marker found.
                  case '?':
                    name = sb.ToString(nameStart, pos - nameStart);
                    if (!Devart.Common.ConnectionHelper.IsValidName(name))
                      name = "?" + count;
                    else
                      name = "?" + name;
                    break;
                  case '$':
                  case '@':
                    // @ names keep the @ sign while : names drop the colon, so "@x" and ":x" give
                    // "@x" and "x".
                    name = sb.ToString(nameStart - 1, pos - nameStart + 1);
                    break;
                  case ':':
                    name = sb.ToString(nameStart, pos - nameStart);
                    break;
                  default:
                    throw new InvalidOperationException();
                }

                if (found == null)
                  found = new List<DbParameterBase>();
                int index = IndexOfParameter(Parameters, name);
                // With checking off, a named marker already present in Parameters is not added to
                // the found list; continue leaves pos on the character after the name, which the
                // next pass reads.
                if (!GetParameterCheck() && index != -1 && current != '?')
                  continue;

                int foundIndex = IndexOfParameter(found, name);
                // A repeated named marker reuses its first entry, but every ? marker adds a new
                // parameter.
                if (foundIndex == -1 || current == '?')
                {
                  if (index != -1)
                    parameter = (DbParameterBase)((DbParameterBase)Parameters[index]).Clone();
                  else if (!GetParameterCheck() && current == '?')
                  {
                    // With checking off, ? markers take clones of existing parameters by position,
                    // in order of appearance, and an unnamed clone takes the marker's name.
                    parameter = (DbParameterBase)((DbParameterBase)Parameters[positionalIndex]).Clone();
                    if (parameter.ParameterName == "")
                      parameter.ParameterName = name;
                    positionalIndex++;
                  }
                  else
                  {
                    parameter = (DbParameterBase)CreateParameter();
                    parameter.ParameterName = name;
                  }

                  // A name clash inside the found list is resolved by renaming to ? plus count and
                  // incrementing count until the name is unique.
                  while (IndexOfParameter(found, parameter.ParameterName) != -1)
                  {
                    parameter.ParameterName = "?" + count.ToString();
                    count++;
                  }
                  found.Add(parameter);
                }
                else
                  parameter = found[foundIndex];
                pos--;
              }
            }
            break;
        }
        pos++;
      }

      ClearParameters();
      if (found != null)
      {
        while (found.Count > 0)
        {
          parameter = found[0];
          found.RemoveAt(0);
          Parameters.Add(parameter);
        }
      }
      return sb.ToString();
    }

    private int IndexOfParameter(IList list, string name)
    {
      if (list == null)
        return -1;
      for (int i = 0; i < list.Count; i++)
      {
        DbParameterBase parameter = (DbParameterBase)list[i];
        if (parameter.ParameterName == name)
          return i;
      }
      return -1;
    }

    public CommandBase CloneCommand()
    {
      return CreateCopy();
    }

    object ICloneable.Clone()
    {
      return CreateCopy();
    }

    /// <summary>
    /// Creates the same runtime type through its parameterless constructor, so each subclass needs
    /// one.
    /// </summary>
    protected virtual CommandBase CreateCopy()
    {
      CommandBase copy = (CommandBase)Activator.CreateInstance(GetType());
      copy.Connection = Connection;
      copy.CommandType = CommandType;
      copy.CommandText = CommandText;
      copy.CommandTimeout = CommandTimeout;
      // The copied values are marked as not set, so assigning another connection to the copy can
      // still replace them with that connection's defaults.
      copy.commandTimeoutSet = false;
      copy.SetReadOnly(GetReadOnly());
      copy.readOnlySet = false;
      copy.SetFetchSize(GetFetchSize());
      copy.fetchSizeSet = false;
      return copy;
    }

    public override void ResetCommandTimeout()
    {
      CommandTimeout = DefaultTimeout;
    }

    protected override bool ShouldSerializeCommandTimeout()
    {
      return CommandTimeout != DefaultTimeout;
    }

    protected override void RegisterCommand()
    {
      connection.AddCommand(this);
    }

    protected override void UnregisterCommand()
    {
      connection.RemoveCommand(this);
    }

    protected override void RegisterReader(DbDataReader reader)
    {
      connection.AddReader(reader);
    }

    private object GetParameterValue(DbParameter parameter)
    {
      // Null and DBNull become null. For DateTime and Time types, a TimeSpan passes through and a
      // string is parsed with DateTime.Parse. The DateTime is returned as is when UtcDates is on
      // and converted with ToUniversalTime otherwise; values of other types pass through.
      if (parameter.Value == null || parameter.Value == DBNull.Value)
        return null;
      if (parameter.DbType == DbType.DateTime || parameter.DbType == DbType.Time)
      {
        if (parameter.Value is TimeSpan)
          return parameter.Value;
        DateTime value = parameter.Value is DateTime ? (DateTime)parameter.Value : DateTime.Parse((string)parameter.Value);
        if (((ConnectionOptions)connection.GetOptions()).UtcDates)
          return value;
        return value.ToUniversalTime();
      }
      return parameter.Value;
    }

    private void CheckReadOnly(object statement, bool readOnlySource)
    {
      // Only SqlSelect and SqlUnion count as queries; anything else throws when the source is
      // read-only, and nothing is checked otherwise.
      bool isSelect = statement is SqlSelect || statement is SqlUnion;
      if (!isSelect)
      {
        if (readOnlySource)
          throw new InvalidOperationException(Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages.GetString("Command_ReadonlySource"), null);
      }
    }
  }
}
