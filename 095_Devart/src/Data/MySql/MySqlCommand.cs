/*
 * Wraps MySQL statement execution for ADO.NET callers, and turns stored-routine names into
 * executable SQL whose parameters are discovered from the server. For a stored routine,
 * FetchRoutineParameters reads the parameter list and return type from mysql.proc or from SHOW
 * CREATE output and fills the parameter collection. BuildRoutineCall then writes a CALL or SELECT
 * text with :name and @name placeholders. CreateCommandExecutor builds the executor from the
 * prepared SQL. ExecuteReaderCore fetches results, copies OUT and INOUT values back through
 * SetOutputs, and sets the return value. The connection, the userParams collection and the
 * outParams flag are shared state, and they are reset when settings or errors require it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Runtime.Remoting.Messaging;
using System.Text;
using Devart.Common;
using CollationHelper = Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper;
using SqlKeywordTable = Devart.Common.Devart.Data.MySql98838.SqlKeywordTable;

namespace Devart.Data.MySql
{
  /// <include file='Docs/MySqlCommand.xml' path='doc/type[@name="MySqlCommand"]/*'/>
  #region Attributes
  [
  TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design"),
  Designer("Devart.Data.MySql.Design.MySqlCommandDesigner, Devart.Data.MySql.Design"),
  DesignerSerializer("Devart.Data.MySql.Design.MySqlCommandSerializer, Devart.Data.MySql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
  LocalizedDescription("DbCommand_Description")
  ]
  #endregion
  internal class MySqlCommand : DbCommandBase, ICloneable
  {
    /// <summary>
    /// Token codes the SQL tokenizer reports for ',', ')' and '('. The parameter-list parser uses
    /// them to find the comma that ends one parameter declaration while ignoring commas nested
    /// inside type arguments.
    /// </summary>
    private const int CommaCode = 1004;
    private const int RightParenCode = 1008;
    private const int LeftParenCode = 1009;

    /// <summary>
    /// Owning connection, assigned only through SetConnection so that the default timeout and
    /// result-pending settings are applied.
    /// </summary>
    private MySqlConnection connection;
    /// <summary>
    /// Created lazily by GetParameterCollection. It is null until the first parameter access, and
    /// HasParameters and ResetParameterCollection tolerate that.
    /// </summary>
    private ParameterCollection userParams;
    private bool outParams;
    /// <summary>
    /// ReturnValue parameter found while building a routine call. After execution it receives the
    /// first column of the first row. ResetReturnParameter clears it.
    /// </summary>
    private CommandParameter outparam;
    /// <summary>
    /// Last insert id read from the driver after each reader execution, returned by
    /// GetLastInsertId.
    /// </summary>
    private long cid;
    /// <summary>
    /// True once CommandTimeout has been assigned explicitly, so that SetConnection does not
    /// overwrite it with the connection's default.
    /// </summary>
    private bool _commandTimeoutSeted;
    /// <summary>
    /// Marks an explicit SetResultPending call. SetConnection copies the connection's
    /// result-pending default only while this is false.
    /// </summary>
    private bool outParamsSetted;
    /// <summary>
    /// Ensures the command is attached to the connection's command tracker only once, on the first
    /// non-null DbConnection assignment.
    /// </summary>
    private bool _notifyConnect;
    /// <summary>
    /// Cleared whenever CommandText or CommandType changes. CloneCommand copies it.
    /// </summary>
    private bool _commandIsPrepared;

    #region Constructors

    public MySqlCommand()
    {
    }

    public MySqlCommand(string cmdText)
    {
      CommandText = cmdText;
    }

    public MySqlCommand(string cmdText, MySqlConnection connection)
    {
      CommandText = cmdText;
      SetConnection(connection);
    }

    public MySqlCommand(string cmdText, MySqlConnection connection, LocalTransaction transaction)
    {
      CommandText = cmdText;
      SetConnection(connection);
      Transaction = transaction;
    }

    /// <summary>
    /// Takes the connection from the transaction, so the transaction must not be null and must
    /// already belong to a connection.
    /// </summary>
    public MySqlCommand(string cmdText, LocalTransaction transaction)
    {
      CommandText = cmdText;
      SetConnection(transaction.GetConnection());
      Transaction = transaction;
    }

    #endregion

    #region Methods

    public MySqlDataReader ExecuteReaderDefault()
    {
      return (MySqlDataReader)ExecuteReader(CommandBehavior.Default);
    }

    public MySqlDataReader ExecuteReaderBehavior(CommandBehavior behavior)
    {
      return (MySqlDataReader)ExecuteReader(behavior);
    }
    
    /// <summary>
    /// Passes the row limits straight to the base execution path. ExecuteDbReader's SchemaOnly
    /// rewrite is not applied here.
    /// </summary>
    public MySqlDataReader ExecuteReaderWithLimits(CommandBehavior behavior, int recordsAffected, int fetched)
    {
      return (MySqlDataReader)ExecuteReaderInternal(behavior, recordsAffected, fetched);
    }
    
    /// <summary>
    /// A pure SchemaOnly behavior forces fetched to -1. CreateCommandExecutor treats -1 as "do not
    /// execute now", so only metadata is produced. A combined flag value such as SchemaOnly|KeyInfo
    /// is not equal to SchemaOnly and keeps the caller's count.
    /// </summary>
    protected override DbDataReader ExecuteDbReader(CommandBehavior behavior, int recordsAffected, int fetched)
    {
      return base.ExecuteDbReader(behavior, recordsAffected, behavior == CommandBehavior.SchemaOnly ? -1 : fetched);
    }

    public CommandParameter NewParameter()
    {
      return new CommandParameter();
    }

    /// <summary>
    /// Builds an independent copy: every parameter is cloned rather than shared. The connection,
    /// timeout, parameter check, row source, result-pending flag and prepared flag are carried
    /// over.
    /// </summary>
    public MySqlCommand CloneCommand()
    {
      MySqlCommand command = new MySqlCommand();
      command.CommandText = CommandText;
      command.CommandType = CommandType;
      command.SetConnection(GetConnection());
      command.CommandTimeout = CommandTimeout;
      // The copied timeout came from this command, not from the clone's user, so the flag is
      // cleared and a later SetConnection on the clone may apply that connection's default again.
      command._commandTimeoutSeted = false;

      foreach (CommandParameter p in GetParameterCollection())
        command.GetParameterCollection().Add(p.Clone());

      command.ParameterCheck = ParameterCheck;
      command.UpdatedRowSource = UpdatedRowSource;
      // SetResultPending marks the flag as explicitly set. Resetting outParamsSetted afterwards
      // keeps the value replaceable by the next connection's default.
      command.SetResultPending(IsResultPending());
      command.outParamsSetted = false;
      command._commandIsPrepared = _commandIsPrepared;
      return command;
    }
    
    object ICloneable.Clone()
    {
      return CloneCommand();
    }

    /// <summary>
    /// Accepts only results whose async delegate method is named AsyncExecuteReader. Results from
    /// other Begin* calls are rejected with ArgumentException before the base class finishes them.
    /// </summary>
    public MySqlDataReader EndAsyncReader(IAsyncResult result)
    {
      SqlStringHelper.CheckParameter(result, "result");

      // The cast to AsyncResult throws InvalidCastException for any IAsyncResult that is not a
      // remoting AsyncResult.
      if (((Delegate)((AsyncResult)result).AsyncDelegate).Method.Name != "AsyncExecuteReader")
        throw new ArgumentException(ErrorMessages.GetString("MySqlCommand_EndExecuteParameter"), "result");

      return (MySqlDataReader)EndExecuteReaderInternal(result);
    }    

    #region IDbCommand implementation

    /// <summary>
    /// Requires a connection. Preparation is skipped entirely when the connection's options ask to
    /// ignore Prepare, and the command then runs unprepared.
    /// </summary>
    public override void Prepare()
    {
      SqlStringHelper.CheckConnection(GetConnection());
      if (!((MySqlOptions)connection.GetSettings()).GetIgnorePrepare())
        base.Prepare();
    }

    /// <summary>
    /// Does nothing without an open connection. Otherwise it asks the connection to kill the query
    /// that is currently running.
    /// </summary>
    public override void Cancel()
    {
      if (GetConnection() != null && GetConnection().State == ConnectionState.Open)
        connection.KillRunningQuery();
    }
    #endregion

    #endregion

    #region Override methods

    protected override String BuildRoutineCall(String name)
    {
      // The server version must be at least 5.0 for stored routines.
      if (CollationHelper.GetServerVersion(connection.GetBaseServerVersion()) < 50000)
        throw new NotSupportedException("Stored procedures are not supported in server " + connection.GetBaseServerVersion());

      // With ParameterCheck on, the parameter list is rebuilt from the server definition.
      // Caller-supplied objects whose names match replace the fetched ones at the server's
      // position, so their values survive. Caller parameters unknown to the server are dropped.
      if (ParameterCheck)
      {
        CommandParameter[] savedParams = null;
        if (userParams != null)
        {
          savedParams = new CommandParameter[userParams.Count];
          userParams.CopyTo(savedParams, 0);
          userParams.Clear();
        }
        // FetchRoutineParameters appends to the collection, so it was cleared above to avoid
        // duplicates.
        FetchRoutineParameters(CommandText);
        if (savedParams != null && userParams != null)
        {
          for (int i = 0; i < savedParams.Length; i++)
          {
            int index = userParams.IndexOf(savedParams[i].ParameterName);
            if (index >= 0)
            {
              userParams.RemoveAt(index);
              userParams.Insert(index, savedParams[i]);
            }
          }
        }
      }
      
      // sb holds the call itself, outText the @variables to select afterwards, and setText a
      // leading SET that copies each INOUT input into its session variable before the call.
      StringBuilder sb = new StringBuilder("");
      StringBuilder outText = new StringBuilder();
      StringBuilder setText = new StringBuilder("");

      // An optional procedure or function prefix in the name decides the statement form. It is
      // stripped before the name is split into schema and routine and quoted.
      CollationHelper.ProcedureKind routineType = CollationHelper.GetRoutineType(name);
      bool funcplace = (routineType == CollationHelper.ProcedureKind.Function);

      if (routineType != CollationHelper.ProcedureKind.Any)
        name = CollationHelper.RemoveRoutineDeclaration(name);

      string schema;
      CollationHelper.BreakUpCompositeName(name, out schema, out name);
      name = SqlStringHelper.IsEmpty(schema)
        ? CollationHelper.QuoteString(name)
        : CollationHelper.QuoteString(schema) + "." + CollationHelper.QuoteString(name);

      
      sb.Append(name);
      sb.Append("(");
      bool first = true;
      foreach (CommandParameter p in GetParameterCollection())
      {
        // A ReturnValue parameter switches to SELECT form and is not written into the argument
        // list.
        if (p.Direction == ParameterDirection.ReturnValue)
        {
          funcplace = true;
          outparam = p;
        }
        else if (p.Direction == ParameterDirection.Input)
        {
          if (!first)
            sb.Append(",");
          sb.Append(":");
          sb.Append(p.ParameterName);

          first = false;
        }
        else if (p.Direction == ParameterDirection.Output)
        {
          if (!first)
            sb.Append(",");
          if (outText.Length > 0)
            outText.Append(",");

          sb.Append("@");
          sb.Append(p.ParameterName);

          outText.Append("@");
          outText.Append(p.ParameterName);

          first = false;
        }
        else if (p.Direction == ParameterDirection.InputOutput)
        {
          // INOUT values travel through a session variable: the SET assigns @name from :name, the
          // call passes @name, and the trailing SELECT reads it back.
          if (setText.ToString() == "")
            setText.Append("set ");
          else
            setText.Append(",");

          setText.Append("@" + p.ParameterName + " = :");
          setText.Append(p.ParameterName);

          if (!first)
            sb.Append(",");
          if (outText.Length > 0)
            outText.Append(",");

          sb.Append("@");
          sb.Append(p.ParameterName);

          outText.Append("@");
          outText.Append(p.ParameterName);
          first = false;
        }
      }
      sb.Append(")");
      

      // Because every INOUT parameter also adds to outText, a function reaching this branch with a
      // non-empty setText always throws below. A successful function call therefore never carries
      // a SET prefix.
      if (funcplace)
      {
        sb.Insert(0, "select ");
        sb.Insert(0, setText.ToString());

        // The exception is thrown after sb was modified, and no state other than outparam has
        // changed at this point.
        if (outText.Length > 0)
          throw new NotSupportedException("Stored function cannot have OUT parameters.");
        sb.Append(";");
      }
      else
      {
        sb.Insert(0, "call ");
        if (setText.Length > 0)
          sb.Insert(0, setText.ToString() + "; ");

        // outParams tells ExecuteReaderCore to expect the extra result set that carries the OUT
        // values.
        if (outText.Length > 0)
        {
          sb.Append("; select " + outText.ToString() + ";");
          outParams = true;
        }
        else
          sb.Append(";");
      }

      return sb.ToString();
    }
    
    /// <include file='Docs/MySqlCommand.xml' path='doc/method[@name="CreateDbParameter"]/*'/>
    protected override DbParameter CreateDbParameter()
    {
      return NewParameter();
    }
    
    /// <summary>
    /// Parameter discovery on this path is delegated to a SqlStatementPreparer created for this
    /// command and the routine name.
    /// </summary>
    protected override void LoadRoutine(string storedProcedureName)
    {
      SqlStatementPreparer describe = new SqlStatementPreparer(this, storedProcedureName);
      describe.Execute();
    }
    
    /// <summary>
    /// Adds one parameter per declared argument, plus a ReturnValue parameter named Result for
    /// functions. Servers below 80000 are read through mysql.proc. Newer servers, or a failed
    /// mysql.proc query with one of the two accepted error codes, fall back to SHOW CREATE
    /// PROCEDURE or FUNCTION.
    /// </summary>
    protected override void FetchRoutineParameters(string commandText)
    {
      if (SqlStringHelper.IsEmpty(commandText))
        return;
      
      SqlStringHelper.CheckConnection(connection);
      if (CollationHelper.GetServerVersion(connection.GetBaseServerVersion()) < 50000)
            throw new NotSupportedException("Stored procedures are not supported in server " + connection.GetBaseServerVersion());

      // Lower-casing of names uses the invariant culture on Unicode connections and the current
      // culture otherwise.
      CultureInfo ci = (connection == null || connection.GetUnicode())
          ? CultureInfo.InvariantCulture
          : CultureInfo.CurrentCulture;
      
      CollationHelper.ProcedureKind type = CollationHelper.GetRoutineType(commandText);
      
      if (type != CollationHelper.ProcedureKind.Any)
        commandText = CollationHelper.RemoveRoutineDeclaration(commandText);
      
      string schema;
      CollationHelper.BreakUpCompositeName(commandText, out schema, out commandText);
      
      // Without an explicit schema, the connection's database is used. If that is also empty, the
      // server is asked for its current database.
      if (SqlStringHelper.IsEmpty(schema))
        schema = connection.Database;
      
      if (SqlStringHelper.IsEmpty(schema))
        schema = new MySqlCommand("select database()", connection).ExecuteScalar() as string;
      
      // The db filter is added only when a schema is known. Otherwise the mysql.proc query matches
      // the routine name in every database.
      string where = "";
      if (!SqlStringHelper.IsEmpty(schema))
      {
        CollationHelper.RemoveQuotes(ref schema);
        where = " and lower(`db`) = :db";
      }

      // Quoted, optionally schema-qualified name used in SHOW CREATE statements and error
      // messages.
      string nname = string.IsNullOrEmpty(schema) ? CollationHelper.QuoteString(commandText) : CollationHelper.QuoteString(schema) + "." + CollationHelper.QuoteString(commandText);

      bool fromProc = false;

      bool func = false;
      String typeWhere;
      switch (type)
      {
        case CollationHelper.ProcedureKind.Procedure:
          typeWhere = " and lower(type) = 'procedure'";
          break;
        case CollationHelper.ProcedureKind.Function:
          typeWhere = " and lower(type) = 'function'";
          func = true;
          break;
        default:
          typeWhere = String.Empty;
          break;
      }

      MySqlCommand cmd = connection.CreateMySqlCommand();
      cmd.SetConnection(connection);
      MySqlDataReader reader = null;
      // Servers at 80000 or above are not queried through mysql.proc at all.
      fromProc = CollationHelper.GetServerVersion(connection.GetBaseServerVersion()) >= 80000;
      if (!fromProc)
      {
        // The mysql.proc columns are read by position later: 0 is type, 1 is param_list, 2 is
        // returns.
        cmd.CommandText = "select `type`,param_list,`returns` from mysql.proc where lower(name) = :name" + where + typeWhere;
        cmd.ParameterCheck = true;
        cmd.GetParameterCollection().GetParameter("name").Value = ci.TextInfo.ToLower(commandText);
        if (where.Length > 0)
          cmd.GetParameterCollection().GetParameter("db").Value = ci.TextInfo.ToLower(schema);
        try
        {
          reader = cmd.ExecuteReaderDefault();
        }
        catch (MySqlError ex)
        {
          // Only the two listed server error codes cause a fallback to SHOW CREATE. Any other
          // MySqlError propagates.
          if (ex.GetErrorCode() != 1142 && ex.GetErrorCode() != 1146)
            throw;
          fromProc = true;
        }  
      }

      if (fromProc)
      {        
        // With no routine kind given, SHOW CREATE PROCEDURE is tried first.
        string describeProcedureStatement = func ? "SHOW CREATE FUNCTION {0}" : "SHOW CREATE PROCEDURE {0}";
        fromProc = true;
        cmd.CommandText = String.Format(describeProcedureStatement, ci.TextInfo.ToLower(nname));
        try
        {
          reader = cmd.ExecuteReaderDefault();
        }
        catch (MySqlError ex)
        {
          // If that attempt fails with the checked code and the kind was not already function, the
          // name is retried as a function. Otherwise the error propagates.
          if (ex.GetErrorCode() != 1305 || func)
            throw;
          func = true;
          describeProcedureStatement = "SHOW CREATE FUNCTION {0}";
          cmd.CommandText = String.Format(describeProcedureStatement, ci.TextInfo.ToLower(nname));
          reader = cmd.ExecuteReaderDefault();
        }
      }

      try
      {      
        // No row means the routine was not found, and a MySqlError with code -1 is raised.
        if (reader.Read())
        {
          byte[] arr = null;
          string body = String.Empty;
          string returns = null;
     
          if (fromProc)
          {
            // A null definition column is reported as missing privileges to read routine metadata.
            arr = reader.GetMySqlBinary(reader.GetOrdinal(func ? "create function" : "create procedure")).GetBytes();
            if (arr == null)
              throw new InvalidOperationException(String.Format("Can not the describe procedure {0}. You do not have enough privileges to get object metadata.", nname));

            body = this.GetEncoding().GetString(arr, 0, arr.Length);

            // Parsing starts after the first '(' of the CREATE text, which opens the parameter
            // list.
            int openParen = body.IndexOf("(");
            body = openParen > -1 && openParen < body.Length ? body.Substring(openParen + 1) : body;
            // For procedures, GetPartParam cuts the text at the parenthesis that closes the
            // parameter list, so the routine body is not tokenized.
            if (!func)
            {
              body = GetPartParam(body);
            }
            else
            {                                               
              // For functions, the text is split at the first "returns" found case-insensitively.
              int retPos = body.IndexOf("returns", StringComparison.OrdinalIgnoreCase);
              if (retPos > 0)
              {
                // Example: "x INT) RETURNS int(11)\n BEGIN" gives returns "int(11)" (cut at the
                // newline and trimmed of spaces). The body becomes "x INT", cut at its last ')'
                // and trimmed.
                returns = body.Substring(retPos + "returns".Length, body.Length - retPos - "returns".Length);
                body = body.Substring(0, retPos);
                openParen = returns.IndexOf("\n");
                returns = openParen > -1 ? returns.Substring(0, openParen) : returns;
                returns = returns.Trim(' ');                  

                retPos = body.LastIndexOf(')');
                body = retPos > -1 ? body.Substring(0, retPos) : body;
                body = body.Trim(' ');
              }
            }
          }
          else
          {
            // In mysql.proc, column 1 (param_list) already holds just the parameter declarations.
            arr = reader.GetMySqlBinary(1).GetBytes();
            body = this.GetEncoding().GetString(arr, 0, arr.Length);
          }

          // Backticks and double quotes are registered as quote characters, so quoted parameter
          // names come through as single tokens.
          SqlTokenizer p = new SqlTokenizer(body, 
            CommandLookups.TypeLookup, CommandLookups.DirectionLookup, 
            TokenizeOptions.Quoted | TokenizeOptions.Comments | TokenizeOptions.BinaryOperator);

          p.SetDecimalSeparator(CultureInfo.InvariantCulture);

          p.AddQuoteChar("`");
          p.AddOpenQuoteChar("\"");
          p.AddCloseQuoteChar("\"");
          

          // Each pass consumes one declaration of the form [IN|OUT|INOUT] name type[(args)]
          // [modifiers], up to its top-level comma.
          while (p.Increment().token != TokenKind.EOF)
          {
            // Without a direction keyword the current token is the name itself, and the direction
            // defaults to Input.
            bool paramName = true;
            ParameterDirection paramDir;
            switch (p.Current.code)
            {
              case CommandLookups.InputCode:
                paramDir = ParameterDirection.Input;
                break;
              case CommandLookups.OutputCode:
                paramDir = ParameterDirection.Output;
                break;
              case CommandLookups.InputOutputCode:
                paramDir = ParameterDirection.InputOutput;
                break;
              default:
                paramDir = ParameterDirection.Input;
                paramName = false;
                break;
            }

            string name;
            if (paramName)
              name = p.Increment().ToString();
            else
              name = p.Current.ToString();

            // MySQL parameter cannot have non-letter or non-digit character
            char[] parambuff = new char[name.Length];
            // Example: a name such as 1st-val becomes 1st_val, and then _1st_val because it starts
            // with a digit.
            int i;
            for (i = 0; i < name.Length; i++)
              parambuff[i] = Char.IsLetterOrDigit(name[i]) || name[i] == '_' ? name[i] : '_';

            name = new String(parambuff);

            // MySQL parameter cannot start from digit
            if (!Char.IsLetter(name[0]) 
              && name[0] != '_')
              name = "_" + name;

            // The token after the name is taken as the type name.
            StatementToken typeToken = p.Increment();
            
            // get the type
            string typename = String.Empty;
            StringBuilder typeparam = new StringBuilder();
            bool unsigned = false;
            if (typeToken.token == TokenKind.Keyword
              || typeToken.token == TokenKind.Id)
            {
              typename = typeToken.value.ToString();
              typeparam.Append(typeToken.value + " ");
              // NATIONAL is joined with the following word so that, for instance, "NATIONAL CHAR"
              // is looked up as one type name.
              if (typename.ToUpper() == "NATIONAL")
              {
                typeToken = p.Increment();
                if (typeToken.token == TokenKind.Keyword
                  || typeToken.token == TokenKind.Id)
                {
                  typename = typename + " " + typeToken.value.ToString();
                  typeparam.Append(typeToken.value + " ");
                }
              }
            }
            // Remaining tokens up to the ending comma are scanned. Depth counting skips commas
            // inside parentheses, as in DECIMAL(10,2), and keyword or identifier tokens are
            // collected for the UNSIGNED check.
            p.Increment();
            int bracket = 0;
            // EOF also ends the loop, so the last declaration needs no trailing comma.
            while((p.Current.code != CommaCode || bracket != 0) 
              && TokenKind.EOF != p.Current.token)
            {
                switch (p.Current.code)
                {
                  case RightParenCode:
                      { bracket--; }
                      break;
                  case LeftParenCode:
                      { bracket++; }
                      break;
                  default:
                    if (p.Current.token == TokenKind.Keyword || p.Current.token == TokenKind.Id)
                      typeparam.Append(p.Current.value + " ");
                     break;                      
                }
                p.Increment();
            }

            // UNSIGNED anywhere among the collected words, in any case, marks the type as
            // unsigned.
            if  (typeparam.ToString().IndexOf("UNSIGNED", StringComparison.OrdinalIgnoreCase) > -1)              
                unsigned = true;
              

            MySqlType mySqlType = default(MySqlType);
            object objectType;
            // Lookup failures are swallowed here. The Enum.IsDefined check below is what rejects a
            // type that could not be resolved.
            try
            {
              objectType = p.GetKeywords()[typename.TrimEnd(' ').ToUpper()];
              if (objectType != null)
              {
                mySqlType = (MySqlType)objectType;
              }
              else
              {
                /* Support for JSON values (new type in MySQL5.7.8) */                  
                if (typename.TrimEnd(' ').ToUpper() == "JSON")
                {
                  mySqlType = MySqlType.Text;
                }
              }

              if  (unsigned)
                  mySqlType = UnsignedTypeMapper.ToUnsigned(mySqlType, typename.TrimEnd(' ').ToUpper());
            }
            catch
            {
            }

            // A resolved value that is not a defined MySqlType member stops discovery with
            // InvalidOperationException naming the type.
            if (!Enum.IsDefined(typeof(MySqlType), mySqlType))
              throw new InvalidOperationException(String.Format("Parameter type '{0}' is not supported.",
                typename.TrimEnd(' ').ToUpper()));

            CommandParameter newParam = NewParameter();
            newParam.ParameterName = name;
            newParam.SetMySqlType(mySqlType);
            newParam.Direction = paramDir;
            GetParameterCollection().Add(newParam);
          }

          // On the mysql.proc path, a FUNCTION row adds the Result return parameter from the
          // returns column, and the method returns.
          if (reader.GetString(0) == "FUNCTION" && !fromProc)
          {
            CommandParameter newParam = NewParameter();
            newParam.ParameterName = "Result";                          

            // The tokenizer is reused on the returns text. The first token's lookup code is cast
            // directly to MySqlType, with JSON mapped to Text.
            p.SetCode(reader.GetString(2));
            
            StatementToken token = p.Increment();
            MySqlType mySqlType = default(MySqlType);
            if (token.token == TokenKind.Keyword || token.token == TokenKind.Id)
            {
              if (token.value.ToString().TrimEnd(' ').ToUpper() == "JSON")
              {
                mySqlType = MySqlType.Text;
              }
              else
              {
                mySqlType = (MySqlType)token.code;
              }
            }
                                
            if (!Enum.IsDefined(typeof(MySqlType), mySqlType))
              throw new ArgumentException(String.Format("Parameter type {0} is not supported.", mySqlType.ToString()));
            newParam.SetMySqlType(mySqlType);

            newParam.Direction = ParameterDirection.ReturnValue;
            this.GetParameterCollection().Add(newParam);
            return;
          }
          
          // On the SHOW CREATE path, the return type is the word before the first '(' or, without
          // one, before the first space. Example: "int(11)" gives "int".
          if (func && fromProc)
          {
            CommandParameter newParam = NewParameter();
            newParam.ParameterName = "Result";

            int leftBrace = returns.IndexOf('(');
            leftBrace = leftBrace == -1 ? 
                          returns.IndexOf(' ') : 
                          leftBrace;
            string nameType = leftBrace > -1 ? returns.Substring(0, leftBrace) : returns;

            int value = 0;
            // The type name is mapped through TypeCodes.Keywords. An unknown name other than JSON
            // leaves value at 0, which is then checked with Enum.IsDefined.
            if (TypeCodes.Keywords.ContainsKey(nameType))
              {
                value = (int)TypeCodes.Keywords[nameType];
              }
              else
              {
                /* Support for JSON values (new type in MySQL5.7.8) */
                if (nameType.ToString().TrimEnd(' ').ToUpper() == "JSON")
                {
                  value = 13;
                }
              }
        
            if (!Enum.IsDefined(typeof(MySqlType), (MySqlType)value))
                throw new ArgumentException(String.Format("Parameter type {0} is not supported.", nameType));

            MySqlType mysqlType = (MySqlType)value;
            newParam.SetMySqlType(mysqlType);
            newParam.Direction = ParameterDirection.ReturnValue;
            this.GetParameterCollection().Add(newParam);
          } 
        }
        else
        {
          throw new MySqlError(-1, String.Format("Routine {0} doesn't exist.", nname));
        }
      }
      finally
      {
        // The reader is closed on every exit path, including the early return for functions and
        // thrown errors.
        reader.Close();
      }
    }
    
    /// <summary>
    /// Returns the text before the ')' that closes the parameter list. Example: "a INT, b
    /// DECIMAL(10,2)) BEGIN" gives "a INT, b DECIMAL(10,2)".
    /// </summary>
    private string GetPartParam(string body)
    {
      int pos = -1;
      int brace = 0;

      // brace falls to -1 only at the unmatched ')'. If no such ')' exists, pos ends at
      // body.Length and the whole text is returned.
      while (brace > -1 && ++pos < body.Length)
      {
        switch (body[pos])
        {
          case '(':
            brace++;
            break;

          case ')':
            brace--;
            break;
        }

      }
      return body.Substring(0, pos);
    }

    /// <summary>
    /// Clears the existing collection rather than replacing it, so references held to it remain
    /// valid.
    /// </summary>
    protected override void ResetParameterCollection()
    {
      if (userParams != null)
        userParams.Clear();
    }

    /// <summary>
    /// Builds the executor from SQL prepared by SqlStatementPreparer. For non-query execution with
    /// fetched other than -1, the statement is sent immediately, provided the session is a
    /// ProtocolSession or the connection's database string compares at or above the given version
    /// string, and the server's version string compares no lower.
    /// </summary>
    protected override IDisposable CreateCommandExecutor(bool executeQuery, int recordsAffected, int fetched)
    {
      MySqlConnectionImpl conn = GetConnection().GetRequiredSession();
      // Both checks are string comparisons on version text, not numeric comparisons.
      bool needExec = !executeQuery
        && (conn.Session is ProtocolSession
          || String.Compare(conn.ConnectionDatabaseString, "04.01.01") >= 0)
        && !(String.Compare(conn.ServerVersionString, "04.01.01") < 0);      

      // The preparer is created with fetched and recordsAffected, so any row limits become part of
      // the generated SQL.
      SqlStatementPreparer preparer = new SqlStatementPreparer(this, false, fetched, recordsAffected);      
      CommandExecutor comm = new CommandExecutor(connection.GetProtocolHandler(), preparer.GetSql(), preparer);

      if (needExec && fetched != -1)
      {
        CollectionFactory.Trace(MonitorTracePoint.BeforeEvent, this, GenerateTraceTextCommand());
        try
        {
          comm.Execute();
          // When nothing is left to read after execution, the connection's per-session state is
          // cleared.
          if (comm.IsLastResultSet())
          {            
            connection.ClearSessionState();
          }
          CollectionFactory.Trace(MonitorTracePoint.AfterEvent, this, GenerateTraceTextCommand());
        }
        catch(Exception ex)
        {
          // On failure, the session error handler runs and the error is traced. Non-pooled
          // connections also raise their error event, and the exception is rethrown unchanged.
          conn.HandleSessionError(ex);
          CollectionFactory.Trace(ex, this);
          if (!GetConnection().IsPooling())
          {
            GetConnection().RaiseErrorEvent(ex);
          }
          throw;
        }
      }
      return comm;
    }
    

    /// <summary>
    /// Runs the executor prepared by CreateCommandExecutor and returns a MySqlDataReader. Along the
    /// way it adjusts the behavior flags, reads OUT parameters and the return value for stored
    /// routines, and records the last insert id.
    /// </summary>
    protected override DbDataReader ExecuteReaderCore(CommandBehavior behavior, IDisposable driverObj,
      int recordsAffected, int fetched)
    {
      // A session that has an ambient transaction but none enlisted refuses to execute.
      if (connection.GetRequiredSession().GetEnlistedTransaction() == null && connection.GetRequiredSession().GetAmbientTransaction() != null)
        throw new InvalidOperationException(ErrorMessages.GetString("TransactionNotDisposed"));
      
      MySqlConnectionImpl ctx = connection.GetRequiredSession();
      // The command timeout is passed to the session before any result is fetched.
      ctx.Session.SetSessionId(CommandTimeout);
      string cmdExecText = GenerateTraceTextCommand();
      
      MySqlDataReader r = null;

      try
      {
        CommandExecutor comm = (CommandExecutor)driverObj;
        // Chained results cannot be read sequentially, so SequentialAccess is dropped.
        if (comm.IsChainResult())
          behavior = behavior & ~CommandBehavior.SequentialAccess;

        // Stored procedure calls must run fully to deliver OUT values and return values, so
        // SchemaOnly and SequentialAccess are both removed.
        if (CommandType == CommandType.StoredProcedure)
        {
          behavior = behavior & ~CommandBehavior.SchemaOnly;
          behavior = behavior & ~CommandBehavior.SequentialAccess;

        } 
        else if ((behavior & CommandBehavior.SchemaOnly) != 0)
        {
          // For schema-only reads, a second executor with fetched -1 is created.
          // CreateCommandExecutor does not send it immediately, and its SQL text is used for
          // tracing.
          comm = (CommandExecutor)CreateCommandExecutor(!comm.IsChainResult(), 0, -1);
          cmdExecText = comm.GetCommandText();

          // If the session still has pending results, the original executor is kept and SchemaOnly
          // is abandoned.
          if (ctx.Session.HasMoreResults())
          {
            behavior = behavior & ~CommandBehavior.SchemaOnly;
            comm = (CommandExecutor)driverObj;
          }
        }
        
        try
        {
          CollectionFactory.Trace(MonitorTracePoint.BeforeEvent, this, cmdExecText, -1);
          comm.BeginFetch();
          
          //Check whether to read result of call
          if (outParams && (behavior & CommandBehavior.SequentialAccess) == 0)
          {
            // The extra result from a trailing SELECT of @variables is buffered ahead of the main
            // results.
            comm.BufferNext();
            if (comm.IsLastResultSet())
            {
              connection.ClearSessionState();
            }
          }

          // OUT or INOUT parameters are only legal with CommandType.StoredProcedure. Otherwise the
          // pending results are discarded before the exception, so the session stays readable.
          bool funcHasOutParams = HasOutputParameters();
          if (funcHasOutParams && CommandType != CommandType.StoredProcedure)
          {
            comm.SkipResults(true);
            throw new InvalidOperationException("OUT parameters are supported only for CommandType = StoredProcedure mode");
          }
          // Advances to the first result before creating readers. The driver's last insert id is
          // then captured for GetLastInsertId.
          comm.NextResult();
          if (comm.IsLastResultSet())
          {
            connection.ClearSessionState();
          }
          cid = GetDriver().LastInsertId();

          // A throwaway reader copies the @variable columns into the OUT and INOUT parameters. The
          // statement is then buffered and cached so that the returned reader can still read the
          // results.
          if (funcHasOutParams)
          {
            SetOutputs(
              new MySqlDataReader(this, comm, behavior)
            );
            comm.BufferStatement();
            comm.CacheBuffered(0);
          }

          r = new MySqlDataReader(this, comm, behavior);
          r.Prepare();

          CollectionFactory.Trace(MonitorTracePoint.AfterEvent, this, cmdExecText, r.RecordsAffected);
          
          if (CommandType == CommandType.StoredProcedure)
          {            
            // For a function call, the return value is the first column of the first row. The rest
            // of the results is loaded so that the reader stays usable.
            if (outparam != null)
            {
              if (funcHasOutParams)
                throw new NotSupportedException("Stored function cannot have OUT parameters.");
              else
              {
                r.Read();
                outparam.Value = r.GetValue(0);
                r.LoadAll();
              }
            }
            
            // With no pending results, the reader's current result is closed at once.
            if (comm.GetPendingCount() == 0)
              r.CloseResult();
          }
          return r;
        }
        finally
        {
          // Schema-only reads discard any results left on the connection, whether execution
          // succeeded or failed.
          if ((behavior & CommandBehavior.SchemaOnly) != 0)
          {
            comm.SkipResults(true);
          }
        }
      }
      catch (Exception ex)
      {
        // Failures are traced and passed to the session error handler only while the connection is
        // not closed. Aborted queries also trigger ResetAfterError before the exception is
        // rethrown.
        CollectionFactory.Trace(ex, this);
        if (connection.State != ConnectionState.Closed)
        {
          connection.GetRequiredSession().HandleSessionError(ex);
        }
        if (!GetConnection().IsPooling())
        {
          GetConnection().RaiseErrorEvent(ex);
        }
        if (ErrorClassifier.IsQueryAborted(ex))
        {
          ResetAfterError(ErrorClassifier.NeedsKill(ex));
        }
        
        throw;
      }
    }
    
    /// <summary>
    /// Decides whether a statement may touch data that is locked or written, and tells the
    /// connection's failover logic. Statements starting with select or show count as read-only
    /// unless they end with "for update" or "lock in share mode". Example: "show tables" gives
    /// false, "select * from t for update" gives true.
    /// </summary>
    protected override void ApplyReadOnlyFlag(bool executeQuery)
    {
      string text = GenerateTraceTextCommand().ToLower();

      bool unlock = ((!text.StartsWith("select") && !text.StartsWith("show"))
        || (text.EndsWith("for update") || text.EndsWith("lock in share mode")));

      connection.SetFailoverState(executeQuery, unlock);
    }    
    
    /// <summary>
    /// Reads the first row of the OUT-value result and assigns each OUT and INOUT parameter from
    /// its column named "@" plus the parameter name. A NULL becomes DBNull. Types not listed in the
    /// switch leave the parameter's Value unchanged.
    /// </summary>
    private void SetOutputs(MySqlDataReader r)
    {
      try
      {
        r.Prepare();
        // The load count is one less than the reader's column count.
        r.Load(r.GetColumnCount() - 1);
        if (r.Read())
        {
          foreach (CommandParameter p in GetParameterCollection())
          {
            if (p.Direction != ParameterDirection.Input
              && p.Direction != ParameterDirection.ReturnValue)
            {
              int i = r.GetOrdinal("@" + p.ParameterName);
              if (r.IsDBNull(i))
                p.Value = DBNull.Value;
              else
              {
                // Conversion follows the parameter's declared MySqlType. For example, TinyInt,
                // SmallInt and Year all arrive as Int16, and Bit arrives as Int64.
                switch (p.GetMySqlType())
                {
                  case MySqlType.Char:
                  case MySqlType.Text:
                  case MySqlType.VarChar:
                    p.Value = r.GetString(i);
                    break;
                  case MySqlType.Binary:
                  case MySqlType.VarBinary:
                    p.Value = r.GetBinaryBytes(i);
                    break;
                  case MySqlType.Int:
                    p.Value = r.GetInt32(i);
                    break;
                  case MySqlType.TinyInt:
                    p.Value = r.GetInt16(i);
                    break;
                  case MySqlType.SmallInt:
                    p.Value = r.GetInt16(i);
                    break;
                  case MySqlType.Year:
                    p.Value = r.GetInt16(i);
                    break;
                  case MySqlType.BigInt:
                    p.Value = r.GetInt64(i);
                    break;
                  case MySqlType.Float:
                    p.Value = r.GetFloat(i);
                    break;
                  case MySqlType.Double:
                    p.Value = r.GetDouble(i);
                    break;
                  case MySqlType.Decimal:
                    p.Value = r.GetDecimal(i);
                    break;
                  case MySqlType.Date:
                  case MySqlType.DateTime:
                  case MySqlType.TimeStamp:
                    p.Value = r.GetDateTime(i);
                    break;
                  case MySqlType.Time:
                    p.Value = r.GetTimeSpan(i);
                    break;
                  case MySqlType.Blob:
                    p.Value = r.GetMySqlBinary(i);
                    break;
                  case MySqlType.Bit:
                    p.Value = r.GetInt64(i);
                    break;
                }
              }
            }
          }
          return;
        }
      }
      finally
      {
        // Finalization of the temporary reader is suppressed. It shares the executor that is
        // handed to the returned reader.
        GC.SuppressFinalize(r);
        r = null;
      }
    }
    
    /// <summary>
    /// The cached outparam must be cleared along with the base return parameter, or the next
    /// execution would write into a stale parameter.
    /// </summary>
    protected override void ResetReturnParameter()
    {
      outparam = null;      
      base.ResetReturnParameter();
    }    

    /// <summary>
    /// The connection must be a LoaderHost. Otherwise the cast throws InvalidCastException.
    /// </summary>
    protected override void RegisterWithConnection()
    {
      ((LoaderHost)GetConnection()).CommandBeforeExecution(this);
    }

    protected override void UnregisterFromConnection()
    {
      GetConnection().CommandAfterExecution(this);
    }
    
    protected override void NotifyReaderClosed(DbDataReader dataReader)
    {
      ((LoaderHost)GetConnection()).DataReaderClosed(dataReader);
    }
    #endregion
    #region Misc

    /// <summary>
    /// True when any parameter is Output or InputOutput. Input and ReturnValue parameters are
    /// ignored.
    /// </summary>
    internal bool HasOutputParameters()
    {
      foreach (CommandParameter p in GetParameterCollection())
        if (p.Direction != ParameterDirection.Input && p.Direction != ParameterDirection.ReturnValue)
          return true;
      return false;
    }

    /// <summary>
    /// Merges a new parameter set into the command. Existing objects are kept for names present in
    /// both sets, and names present only in the old set are dropped. Example: old {a,b} and new
    /// {b,c} gives {old b, new c}. The passed collection is emptied in the process, except when it
    /// is adopted as is.
    /// </summary>
    internal void SetParameters(ParameterCollection parameters)
    {
      if (parameters != null)
      {
        // With no existing collection, the passed collection becomes the command's own, without
        // copying.
        if (userParams == null)
        {
          userParams = parameters;
          return;
        }

        // userParams is nulled so that GetParameterCollection creates a fresh collection for the
        // merged result.
        ParameterCollection oldUserParams = userParams;
        userParams = null;
        while (parameters.Count > 0)
        {
          CommandParameter p1 = parameters.GetParameter(0);
          parameters.RemoveAt(0);

          int index = oldUserParams.IndexOf(p1.ParameterName);
          if (index >= 0)
          {
            p1 = oldUserParams.GetParameter(index);
            oldUserParams.RemoveAt(index);
          }
          GetParameterCollection().Add(p1);
        }
      }
      else
        if (userParams != null)
          userParams.Clear();
    }

    internal bool HasParameters()
    {
      return userParams != null && userParams.Count > 0;
    }

    internal void ResetReturnValue()
    {
      ResetReturnParameter();
    }
    #endregion

    #region Deallocate statements   

    /// <summary>
    /// Releases server-side prepared statements held by this command.
    /// </summary>
    internal void ClearCommandState()
    {
      DeallocatePrepared();      
    }

    internal string GetCommandSql()
    {
      return GenerateTraceTextCommand();
    }

    #endregion Deallocate statements   
    
    /// <summary>
    /// Recovers the connection after an aborted query. When a kill is needed on a 50000+ server, a
    /// separate non-pooled, non-enlisted connection opened with the same settings takes over the
    /// session through TransferSession, and any failure there is ignored. Otherwise the connection
    /// is closed.
    /// </summary>
    private void ResetAfterError(bool killQuery)
    {
      if (killQuery && GetConnection().GetRequiredSession().ServerVersionNumber >= 50000)
      {
        try
        {
          MySqlConnectionStringBuilder csb = new MySqlConnectionStringBuilder(GetConnection().GetSettings().GetConnectionString(false));

          csb.Pooling = false;
          csb.Enlist = false;

          using (MySqlConnection c = new MySqlConnection(csb.ConnectionString))
          {
            c.Open();
            c.TransferSession(connection);
          }
        }
        catch
        {
          /*Nothing to do here. For instance this operation could be not supported by the server*/
        }
      }
      else
        connection.Close();
    }


    /// <summary>
    /// Always returns the same non-null collection for this command, creating it on first use.
    /// </summary>
    public ParameterCollection GetParameterCollection()
    {
      if (userParams == null)
        userParams = new ParameterCollection(this);
      return userParams;
    }
    
    public bool IsResultPending()
    {
      return outParams;
    }

    /// <summary>
    /// Also marks the value as explicitly set, so connection defaults no longer replace it.
    /// </summary>
    public void SetResultPending(bool value)
    {
      outParams = value;
      outParamsSetted = true;
    }

    public long GetLastInsertId()
    {
      return cid;
    }

    public MySqlConnection GetConnection()
    {
      return connection;
    }

    /// <summary>
    /// Assigning the same connection again is a no-op. A different one first goes through
    /// CheckTransactionNull and then picks up the default timeout and result-pending settings,
    /// unless those were set explicitly.
    /// </summary>
    public void SetConnection(MySqlConnection value)
    {
      if (connection != value)
      {
        CheckTransactionNull();

        connection = value;
        if (connection != null)
        {
          MySqlOptions csb = connection.GetSettings() as MySqlOptions;
          if (csb != null)
          {
            // The property setter sets _commandTimeoutSeted, so it is reset right after, keeping
            // the default overridable by the next connection.
            if (!_commandTimeoutSeted )
            {
              CommandTimeout = csb.GetDefaultCommandTimeout();
              _commandTimeoutSeted = false;
            }
            if (!outParamsSetted)
            {
              SetResultPending(csb.GetResultPending());
              outParamsSetted = false;
            }
          }
        }
      }
    }
        
    public override string CommandText
    {
      get
      {
        return base.CommandText;
      }
      set
      {
        // Any text change invalidates the prepared state.
        base.CommandText = value;
        _commandIsPrepared = false;
      }
    }
    
    public override CommandType CommandType
    {
      get
      {
        return base.CommandType;
      }
      set
      {
        base.CommandType = value;
        _commandIsPrepared = false;
      }
    }
    
    public override int CommandTimeout
    {
      get
      {
        return base.CommandTimeout;
      }
      set
      {
        // Explicit assignments are remembered so that SetConnection keeps them.
        base.CommandTimeout = value;
        _commandTimeoutSeted = true;
      }
    }


    #region implementation of IDbCommand

    protected override DbConnection DbConnection
    {
      get { return GetConnection(); }
      set
      {
        this.SetConnection((MySqlConnection)value);

        // Registration with the connection's command tracker happens only on the first non-null
        // assignment through this property.
        if (connection != null && _notifyConnect == false)
        {
          CommandTracker.Attach(connection.GetInnerConnection().GetCommandList(), this);
          _notifyConnect = true;
        }
      }
    }
    
    protected override DbParameterCollection DbParameterCollection
    {
      get { return GetParameterCollection(); }
    }
    
    protected override DbTransaction DbTransaction
    {
      // The transaction always comes from the connection's active transaction. Assignments are
      // ignored.
      get { if (connection == null) return null; return connection.activeTransaction; }
      set { }
    }

#endregion implementation of IDbCommand
    
    /// <summary>
    /// Without a connection, the helper's default encoding is used.
    /// </summary>
    internal Encoding GetEncoding()
    {
      if (connection != null)
        return connection.GetEncoding();
      return EncodingHelper.DefaultEncoding;
    }
    
    /// <summary>
    /// Throws InvalidOperationException when no connection is set, instead of dereferencing null.
    /// </summary>
    internal MySqlConnectionBase GetDriver()
    {
      if (connection == null)
        throw new InvalidOperationException(ErrorMessages.GetString("ConnectionNotInit"));
      return connection.GetProtocolHandler();
    }
    
    /// <summary>
    /// True only for an open connection whose driver is a ProtocolSession reporting protocol 4.1.
    /// </summary>
    internal bool IsStreamingConnection()
    {
      return connection != null && (connection.State == System.Data.ConnectionState.Open) && GetDriver() is ProtocolSession && ((ProtocolSession)GetDriver()).IsProtocol41();
    }

    protected override CommandLogger GetLogger()
    {
      return connection.GetLogger();
    }

    /// <summary>
    /// Always false here.
    /// </summary>
    protected override bool ReleaseReader(IDisposable reader)
    {
      return false;
    }

    /// <summary>
    /// Keyword tables built once for the routine-parameter tokenizer. TypeLookup holds the SQL
    /// keywords, and DirectionLookup holds the type keywords plus the direction words.
    /// </summary>
    internal class CommandLookups
    {
      public static Hashtable TypeLookup;
      public static Hashtable DirectionLookup;
      public const int InputCode = 1001;
      public const int OutputCode = 1002;
      public const int InputOutputCode = 1003;

      /// <summary>
      /// Both tables are copied from the shared keyword sets, so the additions below do not alter
      /// those sets.
      /// </summary>
      static CommandLookups()
      {
        TypeLookup = SqlStringHelper.CreateHashtable(true);
        IDictionaryEnumerator keywords = SqlKeywordTable.Keywords.GetEnumerator();
        while (keywords.MoveNext())
          TypeLookup.Add(keywords.Key, keywords.Value);

        DirectionLookup = SqlStringHelper.CreateHashtable(true);
        IDictionaryEnumerator typeCodes = TypeCodes.Keywords.GetEnumerator();
        while (typeCodes.MoveNext())
          DirectionLookup.Add(typeCodes.Key, typeCodes.Value);

        // IN, OUT and INOUT map to the codes that FetchRoutineParameters switches on to set the
        // parameter direction.
        DirectionLookup.Add("IN", InputCode);
        DirectionLookup.Add("OUT", OutputCode);
        DirectionLookup.Add("INOUT", InputOutputCode);
        // Both comment markers are given the same code.
        TypeLookup.Add("--", 10005);
        TypeLookup.Add("#", 10005);
      }
    }
  }
}
