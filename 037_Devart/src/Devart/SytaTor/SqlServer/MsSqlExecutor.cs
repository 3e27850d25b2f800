/*
 * SQL Server execution layer over the shared SqlExecutor base. It checks input parameters before a
 * run and decides for each statement whether paging and single-result handling apply. It runs
 * statements through the base reader path, toggling FireInfoMessageEventOnUserErrors around each
 * call, and turns SqlError collections into error-list entries whose line and column are found in
 * the statement text. Info messages raised off the UI thread are marshalled to Target, with a cap
 * on how many are queued. OnStatementExecuting sets containsSingleResult for each statement, and
 * StatementCanBePaginal, OpenMultipleCursors and ExecuteReader read it afterwards, so that call
 * must come first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Data;
using System.Data.Common;
using System.Threading;

using Devart.Common;
using Devart.Data.SqlServer;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.SqlServer
{
  public class MsSqlExecutor : SqlExecutor
  {
    #region Fields

    /// <summary>
    /// Set in OnStatementExecuting when the batch analyzer reports a single result. While true,
    /// paging may be used, OpenMultipleCursors leaves the work to the base, and ExecuteReader does
    /// not turn user errors into info messages.
    /// </summary>
    bool containsSingleResult = false;

    #endregion Fields

    public MsSqlExecutor() : base()
    {
      paramCommand = new Devart.Data.SqlServer.SqlCommand();

      // KeyInfo makes readers return column and primary-key metadata. When a statement fails with
      // it, CommandExecuteReader retries without it.
      ReaderBehavior |= CommandBehavior.KeyInfo;
      StatementInfo.DistinctDmlStatus = false;
    }

    #region Properties

    /// <summary>
    /// When true, the ExecuteNonQuery getter reports false, so statements go through the reader
    /// path and RecordsAffected can be taken from the reader.
    /// </summary>
    public bool TrackAffectedRecords { get; set; }

    /// <summary>
    /// Written by ExecuteReader from reader.RecordsAffected, or 0 when no reader was produced. It
    /// can be read through GetProperty but not written through SetProperty.
    /// </summary>
    public int RecordsAffected { get; set; }

    public SqlServerQueryExecOptionGroup QueryExecuteOptions { get; set; }

    protected override bool KeyInfoNeeded
    {
      // Key info is requested when the base asks for it, when no statement was parsed, or when the
      // parsed statement is a SELECT.
      get { return base.KeyInfoNeeded || statementInfo.SqlStatement == null || statementInfo.SqlStatement.StatementType == SqlStatementType.Select; }
    }

    protected override bool ExecuteNonQuery
    {
      get
      {
        // The setter writes only the base value, and ExecuteReader reads base.ExecuteNonQuery to
        // know it must discard a reader it only opened to count rows.
        return base.ExecuteNonQuery && !TrackAffectedRecords;
      }
      set
      {
        base.ExecuteNonQuery = value;
      }
    }

    #endregion Properties

    #region Validation with Reflection

    /// <summary>
    /// Copies an input parameter into a System.Data.SqlClient.SqlParameter and reads SqlValue,
    /// which can throw when the value doesn't convert. It then calls the client's non-public
    /// Validate through reflection. If that method isn't found, only the SqlValue step has run.
    /// </summary>
    public static void ValidateParameter(SqlParameter parameter)
    {
      // Output and return-value parameters carry no input value to check.
      if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.ReturnValue)
        return;

      System.Data.SqlClient.SqlParameter p = new System.Data.SqlClient.SqlParameter();
      p.SqlDbType = (SqlDbType)parameter.SqlType;
      p.Value = parameter.Value;
      p.Direction = ParameterDirection.Input;
      p.UdtTypeName = parameter.UdtTypeName;
      p.TypeName = parameter.TypeName;
      object val = p.SqlValue;

      System.Reflection.MethodInfo valMethodInfo = typeof(System.Data.SqlClient.SqlParameter).GetMethod(
        "Validate",
        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic
      );
      if (valMethodInfo == null)
        return;

      try
      {
        valMethodInfo.Invoke(p, new object[] { 0, true });
      }
      catch (System.Reflection.TargetInvocationException tex)
      {
        // Unwraps the reflection wrapper so InternalOnStart reports the client's own message.
        throw tex.InnerException ?? tex;
      }
    }

    #endregion Validation with Reflection

    #region Base Class Overridings

    protected override Guid EditorFactoryId
    {
      get { return Constants.SqlProviderId; }
    }

    protected override bool InternalIgnoreAllErrors
    {
      get { return true; }
    }

    protected override void DoCancel()
    {
      ((IDbCommand)command).Cancel();
      base.DoCancel();
    }

    protected override bool StatementCanBePaginal(StatementInfo statement)
    {
      // Paging needs the base's consent and a single-result statement, and is refused while the
      // ShowplanText query option is on.
      return base.StatementCanBePaginal(statement) && containsSingleResult
        && !SqlServerQueryExecOptionGroupHelper.GetOptionValue<bool>(delegate (SqlServerQueryExecOptionGroup group) { return group.ShowplanText; }, QueryExecuteOptions);
    }



    protected override void OnStatementExecuting(object sender, StatementExecutingEventArgs e)
    {
      // Diagnostic trace of whether the statement info or its parsed statement is missing.
      Tracer.WriteErrorLine("statementInfo is null - {0}, statementInfo.SqlStatement is null - {1}",
        statementInfo == null, statementInfo != null && statementInfo.SqlStatement == null
      );

      // Reset first so a previous statement's result doesn't carry over.
      containsSingleResult = false;
      if (SqlBatchAnalyzer.ContainsSingleResult(CurrentStatement.Text))
      {
        // A single-result non-SELECT gets PageLength 0, which turns paging off. A single-result
        // SELECT is marked SimpleQuery instead.
        if (CurrentStatement.StatementType != SqlStatementType.Select)
          PageLength = 0;
        else
          statementInfo.SimpleQuery = true;

        containsSingleResult = true;
      }
      else // NOTE: this case may occur when one statement is executed after other(a reconnection after a direct execution) 
        statementInfo.SimpleQuery = false;

      // The base runs last so it sees the flags set above.
      base.OnStatementExecuting(sender, e);
    }

    protected override bool OpenMultipleCursors(IList<DataTable> dataTables, DbParameterCollection parameters, IDataReader reader)
    {
      // Returning false hands single-result statements back to the base. Otherwise each result set
      // still open on the reader becomes its own table, opened and filled in turn.
      if (containsSingleResult)
        return false;

      while (!(reader.IsClosed))
      {
        IDbDataTable tmpTable = ConnectionSupport.CreateDataTable();

        tmpTable.SelectCommand = command;
        // With two tables already in the list, the new one is named GlossaryRes.Table followed by
        // "3".
        tmpTable.TableName = GlossaryRes.Table + (dataTables.Count + 1).ToString(CultureInfo.CurrentCulture);
        tmpTable.ExtendedProperties["Schema"] = reader.GetSchemaTable();
        if (!string.IsNullOrEmpty(Database))
          tmpTable.ExtendedProperties["Database"] = Database;

        // Cancellation is checked before each result set is opened and ends the loop with
        // OperationCanceledException.
        if (CancelRequested)
          throw new OperationCanceledException();

        tmpTable.Open(reader);
        dataTables.Add((DataTable)tmpTable);
        // Refresh stays enabled only for a lone first table with no further result sets waiting.
        if (!reader.IsClosed || dataTables.Count > 1)
          tmpTable.ExtendedProperties["CanRefreshData"] = false;

        // Extra columns are accepted when more result sets remain or key info is in use.
        if (!reader.IsClosed || KeyInfoNeeded)
          ((DbDataTable)tmpTable).MissingSchemaAction = MissingSchemaAction.Add;

        // The table keeps the command it was given, and the executor moves on with a clone, so
        // later tables never share that instance.
        command = ConnectionSupport.CloneCommand(command);

        tmpTable.Fill();
      }

      return true;
    }

    public override object GetProperty(string propertyName)
    {
      switch (propertyName)
      {
        case "TrackAffectedRecords": return TrackAffectedRecords;
        case "RecordsAffected": return RecordsAffected;
      }

      return base.GetProperty(propertyName);
    }

    public override void SetProperty(string propertyName, object value)
    {
      if (propertyName == "TrackAffectedRecords")
      {
        // Unboxing throws if value is not a bool.
        TrackAffectedRecords = (bool)value;
        return;
      }

      base.SetProperty(propertyName, value);
    }

    public override bool IsPropertySupported(string propertyName)
    {
      if (propertyName == "TrackAffectedRecords" || propertyName == "RecordsAffected")
        return true;

      return base.IsPropertySupported(propertyName);
    }

    /// <summary>
    /// Runs the base start first. Each parameter is then validated, and the first failure adds an
    /// error naming the parameter and returns false, so execution does not begin.
    /// </summary>
    protected override bool InternalOnStart()
    {
      if (!base.InternalOnStart())
        return false;

      if (Parameters != null)
      {
        foreach (SqlParameter parameter in Parameters)
        {
          try
          {
            ValidateParameter(parameter);
          }
          catch (Exception ex)
          {
            AddError(ErrorCategory.Error, string.Format(MsSqlSR.ParamValidationFailed, parameter.ParameterName, ex.Message),
              Moniker, 0, 0, ErrorProvider, ConnectionSupport);

            // The error list is brought forward only for a document with a moniker while all
            // messages are shown.
            if (!string.IsNullOrEmpty(Moniker) && this.OutputLevel == OutputLevel.AllMessages)
            {
              ServiceManager.ErrorList.Window.Activate();
            }

            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Scans from the end and removes at most one error: the last one raised by sp_cursoropen with
    /// number 16945.
    /// </summary>
    protected override void FilterPaginalErrors(Exception e)
    {
      SqlException sqle = e as SqlException;
      if (sqle == null)
        return;

      for (int i = sqle.Errors.Count - 1; i >= 0; i--)
        if (sqle.Errors[i].Procedure != null && sqle.Errors[i].Procedure.ToLowerInvariant() == "sp_cursoropen"
          && sqle.Errors[i].Number == 16945) {
          sqle.Errors.RemoveAt(i);

          return;
        }
    }

    protected override bool IsExceptionPaginal(Exception e)
    {
      // NOTE: Special case for Get Info - May throw "Cannot insert explicit value for identity column" if KeyInfo is used with direct identity column from select
      if (base.IsExceptionPaginal(e) || e is InvalidPageStatementException)
        return true;

      SqlException sqle = e as SqlException;
      if (sqle == null)
        return false;

      // For example, error 16945 counts as paginal on a server whose version number is 10500000
      // but not on one at 11000000. Errors 156 and 35370 always count.
      switch (sqle.Number)
      {
        case 156: // invalid statement near 'select'	(SQL Server 2000)
          return true;
        case 16945: return ConnectionSupport.ServerInformation.ServerVersionNumber < 11000000;
        case 35370: return true;
      }

      return false;
    }

    /// <summary>
    /// Saves FireInfoMessageEventOnUserErrors and restores it in the finally. While the statement
    /// runs, user errors become info messages unless the statement has a single result or output is
    /// off.
    /// </summary>
    protected override IDataReader ExecuteReader(IDbCommandExtension statementCommand, bool canUsePaginalMode, ref bool usePaginalMode)
    {
      var sqlConnection = ((IDbCommand)statementCommand).Connection as SqlConnection;

      bool fireInfoMessageEventOnUserErrors = false;
      if (sqlConnection != null)
      {
        fireInfoMessageEventOnUserErrors = sqlConnection.FireInfoMessageEventOnUserErrors;

        sqlConnection.FireInfoMessageEventOnUserErrors = !containsSingleResult && OutputLevel != OutputLevel.NoMessages;
      }

      IDataReader reader = null;
      try
      {
        if (ExecuteNonQuery)
        {
          int records = ((IDbCommand)statementCommand).ExecuteNonQuery();
          // ExecuteNonQuery returns -1 for statements with no row count, and that value leaves
          // Records unchanged.
          if (records >= 0)
            statementInfo.Records = records;
        }
        else
        {
          try
          {
            if (TrackAffectedRecords)
            {
              // While tracking affected records, user errors on the command's connection are
              // forced into info messages for the base call and then restored.
              SqlConnection conn = (SqlConnection)((IDbCommand)command).Connection;

              bool fireInfoMessageEventOnSqlServerErrors = conn.FireInfoMessageEventOnUserErrors;

              conn.FireInfoMessageEventOnUserErrors = true;
              try
              {
                reader = base.ExecuteReader(statementCommand, canUsePaginalMode, ref usePaginalMode);
              }
              finally
              {
                conn.FireInfoMessageEventOnUserErrors = fireInfoMessageEventOnSqlServerErrors;
              }
            }
            else
              reader = base.ExecuteReader(statementCommand, canUsePaginalMode, ref usePaginalMode);
          }
          catch (Exception ex)
          {
            // For a paging failure that isn't fatal, when returnActualError is set, the statement
            // is run again without paging, cancelled and closed. The original exception is then
            // rethrown.
            if (returnActualError && ex is InvalidPageStatementException && !ConnectionSupport.IsFatalError(ex))
            {
              IDataReader errorReader = ((IDbCommand)statementCommand).ExecuteReader();

              ((IDbCommand)statementCommand).Cancel();

              errorReader.Close();
            }

            throw;
          }

          RecordsAffected = (reader != null ? reader.RecordsAffected : 0);

          // Reaching here with base.ExecuteNonQuery true means tracking forced the reader path.
          // The reader served only to count rows, so it is cancelled and dropped, and null is
          // returned.
          if (base.ExecuteNonQuery && reader != null)
          {
            ((IDbCommand)command).Cancel();
            reader.Close();
            reader = null;
          }
        }
      }
      finally
      {
        if (sqlConnection != null)
          sqlConnection.FireInfoMessageEventOnUserErrors = fireInfoMessageEventOnUserErrors;
      }

      if (reader != null)
      {
        // A query that yields no columns returns null rather than an empty reader.
        if (reader.FieldCount == 0 && StatementInfo.IsQuery)
        {
          reader.Close();
          reader = null;
        }
        try
        {
          // When the reader reports no rows, Read is called once. If that throws, the reader is
          // closed before the exception propagates.
          if (reader != null && !((IDbDataReader)reader).HasRows)
            reader.Read();
        }
        catch
        {
          reader.Close();
          throw;
        }
      }

      return reader;
    }

    protected override IDataReader CommandExecuteReader(IDbCommandExtension statementCommand, bool withKeyInfo)
    {
      IDataReader reader = null;
      // While suppressed, the info-message handler only flags HasError for errors of class 11 or
      // more and reports nothing.
      if (withKeyInfo)
        BeginSuppressErrorProcessing();

      try
      {
        reader = base.CommandExecuteReader(statementCommand, withKeyInfo);
      }
      catch (SqlException ex)
      {
        // HasError is set before the check, so it stays true even when the exception is rethrown.
        statementInfo.HasError = true;
        if (withKeyInfo && ex.Number == 156)
        {
          // Retry without MissingKeyInfo flag: 
          // "Invalid statement near 'into'"		for:		select ... into <NewTableName>
          // "Invalid statement near 'for'"		for:		select ... for xml auto
          // "Invalid statement near 'insert'"	for:		exec sp ... insert into <TableName>
        }
        else
          throw;
      }
      finally
      {
        if (withKeyInfo)
          EndSuppressErrorProcessing();
      }

      // An error seen during the key-info attempt, whether thrown as 156 or flagged by the
      // handler, leads to a second run without key info.
      if (withKeyInfo && statementInfo.HasError)
      {
        if (reader != null && !(reader.IsClosed))
          reader.Close();
        // Cleared so the retry's own errors are judged on their own.
        statementInfo.HasError = false;

        reader = base.CommandExecuteReader(statementCommand, false);
      }

      return reader;
    }

    protected override void AddInfoMessageHandler(IDbConnection connection)
    {
      SqlConnection conn = connection as SqlConnection;
      if (conn != null)
        conn.InfoMessage += new SqlInfoMessageEventHandler(SqlDataConnection_InfoMessageAsync);
    }

    protected override void RemoveInfoMessageHandler(IDbConnection connection)
    {
      SqlConnection conn = connection as SqlConnection;
      if (conn != null)
        conn.InfoMessage -= new SqlInfoMessageEventHandler(SqlDataConnection_InfoMessageAsync);
    }

    protected override IList ProcessErrorParsing(StatementInfo statementInfo, string exceptionMessage,
      Exception e)
    {
      SqlException dataException = e as SqlException;
      if (dataException != null && !(dataException is InvalidPageStatementException))
      {
        // A SqlException that is not a paging exception is parsed error by error. The one
        // exception is a cancelled run whose exception has exactly two errors with Number and
        // State both 0, which falls back to the base parser.
        if (!CancelRequested || dataException.Errors.Count != 2 || dataException.Number != 0 || dataException.State != 0)
          return ProcessErrorParsing(dataException.Errors);
      }

      return base.ProcessErrorParsing(statementInfo, exceptionMessage, e);
    }

    internal override Lexer GetLexer(string text)
    {
      return new Lexer(text, MsSqlLexem.symbols, MsSqlLexem.keywords, LexerBehavior.Default);
    }

    protected override void TuneQueryExecution(IDbConnectionExtension connection)
    {
      // Connections whose type name contains "Backup" get no query options applied.
      if (connection.GetType().Name.Contains("Backup"))
        return;

      SqlServerQueryExecOptionGroupHelper.TuneQueryExecution(ConnectionSupport, connection, QueryExecuteOptions);
    }

    internal void GetErrorPositionForExternalScript(IDbScript script, string errorMessage, out int errorLine, out int errorPosition, out int errorWidth, Exception e)
    {
      errorLine = errorPosition = errorWidth = 0;

      // The statement info is built from the whole script text and its first statement, so
      // ErrorLineCorrection works against the script.
      var si = new StatementInfo() { StatementText = script.ScriptText, SqlStatement = (ISqlStatement)script.Statements[0] };

      var sqlException = e as SqlException;
      if (sqlException != null)
        errorLine = sqlException.LineNumber - 1;

      GetErrorPosition(script.ScriptText, errorMessage, ref errorLine, ref errorPosition, ref errorWidth);

      ErrorLineCorrection(ref errorLine, ref errorPosition, si, sqlException != null);
    }

    /// <summary>
    /// Finds the column, and sometimes the line and width, of an error from the name quoted in its
    /// message. The error's line is lexed first. If that finds nothing, the whole text is searched
    /// for whole-word matches. Width is set only when a match is ambiguous.
    /// </summary>
    private static void GetErrorPosition(string statementText, string errorMessage, ref int line, ref int linePosition, ref int errorWidth, bool isSyntaxError = false)
    {
      if (string.IsNullOrEmpty(statementText) || string.IsNullOrEmpty(errorMessage))
        return;

      string quotedName = string.Empty;
      string quotes = "'\""; // the error text may also contain a table name in double quotes for backup
      int begin, end, matchCount, bracePos;

      for (int i = 0; i < quotes.Length; i++)
      {
        begin = errorMessage.IndexOf(quotes[i]);
        end = -1;
        if (begin >= 0)
        {
          end = errorMessage.LastIndexOf(quotes[i]);
          if (begin < end)
          {
            // Takes the text between the first and last quote of the first kind found. For
            // example, Must declare the scalar variable "@x" gives @x, which is then trimmed to x.
            begin++;
            quotedName = errorMessage.Substring(begin, end - begin);
            break;
          }
        }
      }

      quotedName = quotedName.TrimStart('@');

      matchCount = 0;
      bracePos = -1;

      Lexer lexer = new Lexer(GetLineByNumber(statementText, line + 1), MsSqlLexem.symbols, MsSqlLexem.keywords);
      while (lexer.GetNextToken().Type != TokenType.EOF)
      {
        if (bracePos < 0)
          bracePos = lexer.Current.StartPosition;
        // A syntax error also accepts tokens that merely contain the name, so an empty name
        // matches every token and the second token selects the whole line.
        if (String.Compare(lexer.Current.ToString(), quotedName, StringComparison.InvariantCultureIgnoreCase) == 0 || (isSyntaxError && lexer.Current.ToString().Contains(quotedName)))
        {
          linePosition = lexer.Current.StartPosition;
          matchCount++;
          // A second match makes the name ambiguous, so the span runs from the line's first token
          // to the end of the line.
          if (matchCount > 1)
          {
            linePosition = (bracePos < 0 ? 0 : bracePos);
            errorWidth = lexer.Text.Length - linePosition;
            break;
          }
        }
      }

      if (matchCount > 0)
        return;

      // Falls back to the whole text, starting at its first token, with the width reset.
      lexer.Text = statementText;
      begin = lexer.GetNextToken().StartPosition;
      errorWidth = 0;

      if (!string.IsNullOrEmpty(quotedName))
      {
        int i = begin;
        int firstBegin = -1;
        matchCount = 0;

        for (; i < statementText.Length - 1; i++)
        {
          i = statementText.IndexOf(quotedName, i, StringComparison.Ordinal);
          if (i < 0)
            break;
          bool match = true;
          // Matches are taken as whole words only. For example, id inside userid is rejected by
          // the letter before it.
          if (i > 0 && Char.IsLetterOrDigit(statementText[i - 1]))
          {
            match = false;
          }
          int after = i + quotedName.Length - 1;
          if (match &&
            after < statementText.Length - 1 && Char.IsLetterOrDigit(statementText[after + 1]))
            match = false;

          if (match)
          {
            if (matchCount == 0)
              firstBegin = i;
            matchCount++;
          }

          if (matchCount > 1)
          {
            // A second whole-word match gives a span from the first match to the end of the text.
            errorWidth = lexer.Text.Length - firstBegin;
            break;
          }
        }

        if (firstBegin >= 0)
          begin = firstBegin;

        if (begin >= 0)
        {
          int lastLine = 0;
          int lastlineBegin = 0;

          for (int j = 0; j < begin; j++)
          {
            if (statementText[j] == '\n')
            {
              lastLine++;
              lastlineBegin = 0;
            }
            else
              lastlineBegin++;
          }
          // The result is used only when it lies at or after the line the server reported;
          // otherwise the server's line stays.
          if (lastLine >= line) // and only for optimist result
          {
            string[] lines = statementText.Split(new char[] { '\n' });
            line = lastLine;

            // With no match or several matches, the span becomes the line from its first non-blank
            // character to its end.
            if (matchCount != 1)
            {
              int k = 0;
              for (; k < lastlineBegin; k++)
              {
                if (!Char.IsWhiteSpace(lines[line][k]))
                  break;
              }
              lastlineBegin = k;
              errorWidth = lines[line].Length - k;
            }

            linePosition = lastlineBegin;
          }
        }
      }
    }

    /// <summary>
    /// Turns each SqlError into an error-list entry or an output message and returns only the
    /// entries AddError created.
    /// </summary>
    private IList ProcessErrorParsing(SqlErrorCollection sqlErrors)
    {
      List<IError> errors = new List<IError>();
      foreach (SqlError error in sqlErrors)
      {
        int line = 0;
        int position = 0;
        int positionWidth = 0;
        ErrorCategory level = ErrorCategory.Message;

        // Class 0 becomes Background and classes 1 to 10 become Information. Class 11 and above
        // are errors and mark the statement as failed.
        if (error.Class < 11)
          level = error.Class > 0 ? ErrorCategory.Information : ErrorCategory.Background;
        else
        {
          level = string.IsNullOrEmpty(error.Procedure) ? ErrorCategory.Error : ErrorCategory.ProcedureError;
          StatementInfo.HasError = true;
        }

        if (string.IsNullOrEmpty(error.Procedure) || error.Class <= 16)
          line = error.LineNumber - 1;
        else	// Class >16
        {
          line = 0;
        }

        if (!CancelRequested && statementInfo.SqlStatement != null)
          GetErrorPosition(StatementInfo.StatementText, error.Message, ref line, ref position, ref positionWidth, error.Number == 102);

        ErrorLineCorrection(ref line, ref position, StatementInfo, false);

        if (level == ErrorCategory.Background && error.Message.Contains(MsSqlSR.VerificationMark))
          level = ErrorCategory.Information;

        bool script = string.IsNullOrEmpty(this.Moniker);

        string message = string.IsNullOrEmpty(error.Procedure) ? error.Message :
          String.Format(CultureInfo.CurrentCulture, "{0} {1}. {2}", GlossaryRes.Procedure, error.Procedure, error.Message);

        IError err = null;
        // Without a moniker nothing is added to the error list, and every message goes to the
        // output window instead.
        if (!script)
          err = AddError(level, message, Moniker, line, position, positionWidth, ErrorProvider, ConnectionSupport);

        if (err != null)
          errors.Add(err);
        else if (script || error.Class == 0)
        {
          OutputMessage(OutputMessageType.Common, OutputLevel.ErrorsAndMessages, "General", message, activateOutput, true);

          // A message box is shown only for class 11 and above, off the main thread, when not
          // cancelling and when ShowErrorMessages is set.
          if (!CancelRequested && !inMainThread && ShowErrorMessages && error.Class >= 11)
            ServiceManager.Messages.ShowError(null, error.Message);
        }
      }

      return errors;
    }
    #endregion Base Class Overridings

    /// <summary>
    /// Count of OutputErrors calls queued through BeginInvoke that have not yet run.
    /// </summary>
    private int infoMessagesMarshalled = 0;

    /// <summary>
    /// Set when the queued count drops back to zero, and waited on by the producer to slow down.
    /// </summary>
    private ManualResetEvent idleWaiter = new ManualResetEvent(false);

    private void SqlDataConnection_InfoMessageAsync(object sender, SqlInfoMessageEventArgs e)
    {
      // While suppressed, any error above class 10 only flags HasError and returns. Messages
      // without one continue to normal parsing.
      if (IsErrorProcessingSuppressed)
      {
        // this code checks if we have found any error. 
        // If we have, the whole clause returns, leaving HasError flag true
        // Otherwise, it is assumed that nothing bad happened 
        foreach (SqlError error in e.Errors)
          if (error.Class > 10)
          {
            this.statementInfo.HasError = true;
            return;
          }
      }

      IList errors = ProcessErrorParsing(e.Errors);

      // The error list may offer to continue only when not cancelling and the current statement
      // isn't the last.
      bool canContinue = !CancelRequested && base.StatementInfo.SqlStatementIndex < StatementCount - 1;
      if (!Target.InvokeRequired)
        OutputErrors(errors, canContinue);
      else
      {
        // With 10 or more calls queued, the producer waits up to 10 seconds for the UI to drain
        // them. The count is read again after Reset because a Set that happened before Reset would
        // be lost and cause a needless wait.
        if (Interlocked.CompareExchange(ref infoMessagesMarshalled, 0, 0) >= 10)
        {
          idleWaiter.Reset();
          if (Interlocked.CompareExchange(ref infoMessagesMarshalled, 0, 0) > 0)
            idleWaiter.WaitOne(10000);
        }
        Interlocked.Increment(ref infoMessagesMarshalled);
        Target.BeginInvoke(new Action<IList, bool>(this.OutputErrors), new object[] { errors, canContinue });
      }
    }

    /// <summary>
    /// Runs on the UI thread for marshalled calls. Messages are written only when a moniker exists,
    /// and then the error list is shown.
    /// </summary>
    private void OutputErrors(IList errors, bool canContinue)
    {
      IError lastMessage = null;

      if (!string.IsNullOrEmpty(this.Moniker))
        lastMessage = this.OutputErrorMessages(errors);

      ShowErrorList(lastMessage, canContinue);

      if (Interlocked.Decrement(ref infoMessagesMarshalled) == 0)
        idleWaiter.Set();
    }
  }
}
