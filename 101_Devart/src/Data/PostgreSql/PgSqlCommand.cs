/*
 * An ADO.NET command for PostgreSQL that turns command text and a parameter collection into a
 * server request, then into a data reader. RewriteParameters scans the text for :name, @name, $n
 * and ? placeholders outside comments, literals and quoted names. It either rebuilds Parameters
 * from what it finds or substitutes $N references or literal values. For function calls,
 * DeriveParametersFromFunction reads the catalog to build parameters, and BuildFunctionCallText
 * wraps the name in a SELECT. BindParameters must run after any parameter change, because
 * execution reads its inputParameters and outputParameters lists. BeginExecuteCore builds the
 * result queue item, and ExecuteReaderCore sends values, reads output parameters and follows a
 * single returned cursor.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Text;

using Devart.Common;
using ExceptionMessages = Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages;

namespace Devart.Data.PostgreSql
{
    #region PgSqlCommand

    /// <summary>
    /// The serializer, type converter and designer are named by type-name strings, so this assembly
    /// needs no compile-time reference to the design assemblies.
    /// </summary>
    [
        ResourceKey("DbCommand_Description"),
        ToolboxItem(true),
        DesignTimeVisible(true),
        DesignerSerializer("Devart.Data.PostgreSql.Design.PgSqlCommandSerializer, Devart.Data.PostgreSql.Design",
          "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
        TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design"),
        Designer("Devart.Data.PostgreSql.Design.PgSqlCommandDesigner, Devart.Data.PostgreSql.Design")
    ]
    internal class PgSqlCommand : Devart.Common.CommandBase, ICloneable
    {
    /// <summary>
    /// Result columns are compared against this OID in ExecuteReaderCore: any such column clears
    /// SchemaOnly, and a lone return_value column of this type is opened as a cursor.
    /// </summary>
    private const int RefCursorOid = 1790;

    /// <summary>
    /// Assigned only through SetConnection, which also copies unset defaults from the connection
    /// options.
    /// </summary>
    private PgSqlConnection connection;

    /// <summary>
    /// Created lazily by the Parameters getter; several methods treat null as "no parameters have
    /// been touched" and return early.
    /// </summary>
    private PgSqlParameterCollection parameters;

    /// <summary>
    /// Passed to the reader's LoadResultSet and to every cursor this command opens; it stays 0
    /// unless SetFetchSize is called.
    /// </summary>
    private int fetchSize;

    /// <summary>
    /// Refreshed from the queue item's Offset after each reader execution and exposed through
    /// LastRowCount.
    /// </summary>
    private long lastRowCount;

    private bool useExtendedProtocol;

    /// <summary>
    /// These three flags record an explicit assignment, so SetConnection does not overwrite that
    /// value with connection option defaults.
    /// </summary>
    private bool commandTimeoutSet;

    private bool useExtendedProtocolSet;

    private bool keepConnectionOpenSet;

    /// <summary>
    /// Filled by BindParameters in collection order: entry i is referenced as $(i+1) in generated
    /// text, matched to the i-th server parameter descriptor, and serialized in the same position.
    /// </summary>
    private ArrayList inputParameters = new ArrayList();

    /// <summary>
    /// Holds Output, InputOutput and ReturnValue parameters, which BindOutputParameters fills from
    /// the first result row.
    /// </summary>
    private ArrayList outputParameters = new ArrayList();

    /// <summary>
    /// Defaults to true; it is handed to each PgSqlResultReader and to cursors opened from output
    /// values.
    /// </summary>
    private bool keepConnectionOpen = true;

    public PgSqlCommand()
    {
    }

    public PgSqlCommand(string cmdText)
      : this()
    {
      this.CommandText = cmdText;
    }

    public PgSqlCommand(string cmdText, PgSqlConnection connection)
      : this(cmdText)
    {
      // SetConnection is used instead of assigning the field so that timeout, protocol and
      // keep-open defaults come from the connection's options.
      this.SetConnection(connection);
    }

    public PgSqlCommand(string cmdText, PgSqlConnection connection, PgTransaction transaction)
      : this(cmdText, connection)
    {
      this.Transaction = transaction;
    }

    public PgSqlCommand(string cmdText, PgTransaction transaction)
      : this(cmdText)
    {
      // The connection comes from the transaction, so transaction must not be null here.
      this.SetConnection(transaction.OwnerConnection);
      this.Transaction = transaction;
    }

    protected override void OnReset()
    {
      ReleaseResources();
    }

    internal void ReleaseResources()
    {
      // A pending indirect queue item is handled before the base reset. The parameters are then
      // rebound so that the input and output lists match the collection again.
      if (IndirectExecutionQueueItem != null)
      {
        ((PgSqlResultReader)IndirectExecutionQueueItem).PgSqlWireReader();
      }
      base.OnReset();

      if (parameters != null)
        BindParameters();
    }

    internal void ResetCommand()
    {
      this.OnReset();
    }

    protected override void OnExecuteStarted()
    {
      ((CoreConnection)this.Connection).OnCommandExecuting(this);
    }

    protected override void OnExecuteFinished()
    {
      this.Connection.OnCommandExecuted(this);
    }

    protected override void OnReaderReady(DbDataReader reader)
    {
      ((CoreConnection)this.Connection).OnReaderExecuted(reader);
    }

    /// <summary>
    /// This is a linear search by exact, case-sensitive name. It returns the first match when names
    /// repeat, and -1 for a null list or no match.
    /// </summary>
    private int FindParameterIndex(ArrayList arrayList, string paramName)
    {
      if (arrayList == null)
      {
        return -1;
      }
      for (int i = 0; i < arrayList.Count; i++)
      {
        if (((PgSqlParameter)arrayList[i]).ParameterName == paramName)
        {
          return i;
        }
      }
      return -1;
    }

  /// <summary>
  /// Creates a prepared version of the command.
  /// </summary>
  public override void Prepare()
  {
      // Parameter checking is forced on for the base preparation, and the caller's setting is put
      // back afterwards.
      bool prepareFlag = ParameterCheck;
      SetParameterCheck(true);

    base.Prepare();

    SetParameterCheck(prepareFlag);
  }

    /// <summary>
    /// Scans the command text for parameter placeholders. If updateParams,
    /// the placeholders are replaced with $N references or literal values of the bound parameters;
    /// otherwise the found parameters replace the contents of Parameters.
    /// </summary>
    internal string RewriteParameters(string cmdStr, bool updateParams)
    {
      // A StringBuilder is used because update mode splices replacements in place; position and
      // cmdLength are adjusted after each splice.
      StringBuilder sb = new StringBuilder(cmdStr);
      // These four scanner states suppress placeholder detection; a placeholder is recognized only
      // when all of them are false.
      bool passThr_EOL_Comment = false;
      bool passThr_C_Comment = false;
      bool passThr_StringLiteral = false;
      bool passThr_ObjectName = false;
      int position = 0;
      int parameterStart = 0;

      // A null text gives an empty builder and a length of 0, so the loop is skipped.
      int cmdLength = (cmdStr != null) ? cmdStr.Length : 0;
      PgSqlParameterCollection resList = null;
      // Counts every recognized placeholder of any style, and is 1-based once incremented. It
      // drives the positional mapping of '?' and generated names such as Param3.
      int parameterIndex = 0;
      string newParameterName = "";
      // Index of the next existing input parameter to reuse for a '?' when ParameterCheck is off.
      int unnamedIndex = 0;
      char cmdStrChar;
      PgSqlParameter newParam = null;

      while (position < cmdLength)
      {
        cmdStrChar = sb[position];
        switch (cmdStrChar)
        {
          case '\t':
            break;
          // A newline is the only thing that ends a "--" comment.
          case '\n':
            passThr_EOL_Comment = false;
            break;

          // Double quotes and backticks toggle quoted-name mode unless inside a string literal, so
          // a placeholder-like character inside "a:b" is ignored.
          case '"':
          case '`':
            if (!passThr_StringLiteral)
            {
              passThr_ObjectName = !passThr_ObjectName;
            }
            break;
          // "--" starts a line comment unless already inside a block comment, a literal or a
          // quoted name.
          case '-':
            if (!(passThr_C_Comment | passThr_StringLiteral | passThr_ObjectName) && ((position + 1) < cmdLength) && (sb[position + 1] == '-'))
              passThr_EOL_Comment = true;
            break;
          case '/':
            if (!(passThr_EOL_Comment | passThr_StringLiteral | passThr_ObjectName) && ((position + 1) < cmdLength) && (sb[position + 1] == '*'))
              passThr_C_Comment = true;
            break;
          // A doubled quote toggles twice and so stays inside the literal. For 'it''s', the first
          // quote enters, the pair exits and re-enters, and the last quote exits.
          case '\'':
            if (!(passThr_EOL_Comment | passThr_C_Comment | passThr_ObjectName))
              passThr_StringLiteral = !passThr_StringLiteral;
            break;
          case '*':
            if (!(passThr_EOL_Comment | passThr_StringLiteral | passThr_ObjectName) && passThr_C_Comment && ((position + 1) < cmdLength) && (sb[position + 1] == '/'))
              passThr_C_Comment = false;
            break;
          case '$':
          case ':':
          case '?':
          case '@':
            // This fixed marker string acts like a string-literal delimiter: each occurrence
            // toggles literal mode and is skipped as a whole.
            string dollarOutStr = "$F016AF15003A48B3BBAD806803EB3CDD$";
            // The cheap per-character tests come first, so the full substring comparison runs only
            // when the first five characters already match.
            if (cmdStrChar == '$' && sb.Length > (position + dollarOutStr.Length) - 1 && sb[position + 1] == dollarOutStr[1] && sb[position + 2] == dollarOutStr[2] &&
                sb[position + 3] == dollarOutStr[3] && sb[position + 4] == dollarOutStr[4] &&
                sb.ToString().Substring(position, dollarOutStr.Length) == dollarOutStr)
            {
              if (!(passThr_EOL_Comment | passThr_C_Comment | passThr_ObjectName))
                passThr_StringLiteral = !passThr_StringLiteral;
              position += dollarOutStr.Length;
              continue;
            }
            if (!(passThr_EOL_Comment | passThr_C_Comment | passThr_StringLiteral | passThr_ObjectName))
            {
              // A '?' is ignored entirely when the connection option IgnoreUnnamedParameters
              // returns true.
              if (cmdStrChar != '?' || connection == null || !((PgSqlConnectionOptions)connection.Options).IgnoreUnnamedParameters())
              {
                // Handles casts such as x::int. The first ':' yields an empty name, because ':' is
                // not a name character, and the length test below drops it. This test drops the
                // second ':'.
                if (cmdStrChar != ':' || position <= 0 || sb[position - 1] != ':')
                {
                  // A ':' followed by a digit is not a placeholder, so text such as a[1:3] is left
                  // alone.
                  if (cmdStrChar != ':' || sb.Length <= position + 1 || !char.IsDigit(sb[position + 1]))
                  {
                    // After this step, parameterStart is the first name character and the prefix
                    // sits at parameterStart - 1. Every later slice and splice relies on that
                    // offset.
                    position++;
                    parameterStart = position;

                    if (cmdStrChar != '?')
                    {
                      // Names consist of ASCII letters, digits and underscore only; any other
                      // character ends the name. '?' consumes no name.
                      for (; position < cmdLength; position++)
                      {
                        char nameChar = sb[position];
                        if (!('0' <= nameChar && nameChar <= '9' || 'A' <= nameChar && nameChar <= 'Z' || 'a' <= nameChar && nameChar <= 'z' || nameChar == '_'))
                          break;
                      }
                    }

                    // An empty name disqualifies ':' and '@', but '$' and '?' count even without a
                    // name.
                    if (position > parameterStart || cmdStrChar == '$' || cmdStrChar == '?')
                    {
                      parameterIndex++;

                      if (updateParams)
                      {
                        bool addParameterFlag = false;
                        int n;
                        newParam = null;

                        switch (cmdStrChar)
                        {
                          // $n is replaced only when n is all digits and lies within
                          // 1..inputParameters.Count. Otherwise it stays in the text unchanged,
                          // and scanning resumes just after its name.
                          case '$':
                            newParameterName = sb.ToString(parameterStart, position - parameterStart);
                            if (!ConnectionStringHelper.IsAllDigits(newParameterName))
                              continue;
                            n = Int32.Parse(newParameterName);
                            if (inputParameters.Count == 0 || n < 1 || n > inputParameters.Count)
                              continue;
                            newParam = (PgSqlParameter)inputParameters[n - 1];
                            newParameterName = newParam.ParameterName;
                            break;
                          // '?' maps by order to inputParameters. Because parameterIndex counts
                          // placeholders of every style, mixing styles shifts this mapping. A '?'
                          // beyond the inputs raises ParameterMissing named "$k".
                          case '?':
                            if (inputParameters.Count == 0 || parameterIndex > inputParameters.Count)
                            {
                              newParameterName = "$" + parameterIndex;
                              addParameterFlag = true;
                            }
                            else
                            {
                              newParam = (PgSqlParameter)inputParameters[parameterIndex - 1];
                              newParameterName = newParam.ParameterName;
                            }
                            break;
                          // A :name must match an input parameter stored without the colon;
                          // otherwise ParameterMissing is thrown.
                          case ':':
                            newParameterName = sb.ToString(parameterStart, position - parameterStart);
                            n = FindParameterIndex(inputParameters, newParameterName);
                            if (n < 0)
                              addParameterFlag = true;
                            else
                              newParam = (PgSqlParameter)inputParameters[n];
                            break;
                          case '@':
                            // '@' names keep their '@' (the slice starts at the prefix). Unmatched
                            // '@' names are left in the text untouched instead of raising an
                            // error.
                            newParameterName = sb.ToString(parameterStart - 1, position - parameterStart + 1);
                            n = FindParameterIndex(inputParameters, newParameterName);
                            if (n < 0)
                              continue;
                            newParam = (PgSqlParameter)inputParameters[n];
                            break;

                          default:
                            throw new PgSqlException(ExceptionMessages.GetString("ParameterNameMissing"));
                        }
                        if (addParameterFlag)
                          throw new PgSqlException(string.Format(ExceptionMessages.GetString("ParameterMissing"), newParameterName));
                        newParam.MarkBound();

                        String param;
                        // At protocol 3.0 without the extended flag, the placeholder becomes $k,
                        // where k is its 1-based index in inputParameters. With inputs [:a, :b],
                        // "x = :b" becomes "x = $2". Otherwise the value is inlined as literal
                        // text.
                        if (connection.Protocol == ProtocolVersion.Ver30 && !GetUseExtendedProtocol())
                          param = "$" + (FindParameterIndex(inputParameters, newParameterName) + 1);
                        else
                          param = PgSqlUtils.ParamValueToStr(connection.GetInternalConnection().Session.GetEncoding(), newParam.GetPgSqlType(), newParam.Value, true, connection.GetInternalConnection().IsRedshift);
                        // The prefix and name are removed and the replacement is inserted.
                        // position then moves past the inserted text so it is not rescanned, and
                        // cmdLength is updated because the lengths differ.
                        sb = sb.Remove(parameterStart - 1, position - parameterStart + 1);
                        sb = sb.Insert(parameterStart - 1, param);
                        position = parameterStart - 1 + param.Length;
                        cmdLength = sb.Length;
                      }
                      else
                      {
                        // For $n this becomes the 0-based slot in resList, not in inputParameters.
                        // For every other style it stays -1 and the name lookup below is used.
                        int j2 = -1;

                        switch (cmdStrChar)
                        {
                          case '?':
                            newParameterName = "Param" + parameterIndex;
                            break;
                          case '$':
                            newParameterName = sb.ToString(parameterStart, position - parameterStart);
                            // Non-numeric $ names are skipped. Numeric ones keep the '$' in the
                            // stored name, so $2 is stored as "$2".
                            if (!ConnectionStringHelper.TryParseInt(newParameterName, out j2)) continue;
                            j2--;
                            newParameterName = "$" + newParameterName;
                            break;
                          case '@':
                            newParameterName = sb.ToString(parameterStart - 1, position - parameterStart + 1);
                            break;
                          case ':':
                            newParameterName = sb.ToString(parameterStart, position - parameterStart);
                            break;

                          default:
                            throw new InvalidOperationException();
                        }

                        if (resList == null) resList = new PgSqlParameterCollection(null);

                        // An input parameter with the same name is looked up so that its settings
                        // and value are carried into the rebuilt collection.
                        int index = FindParameterIndex(inputParameters, newParameterName);

                        // With ParameterCheck off, a :name or @name that already exists among the
                        // inputs is not added to the found list.
                        if (!ParameterCheck && index != -1 && cmdStrChar != '?' && cmdStrChar != '$')
                          continue;
                        // If the $n slot is out of range, or for any other style, the index falls
                        // back to a name lookup in the found list.
                        if (j2 < 0 || j2 >= resList.Count)
                          j2 = resList.IndexOf(newParameterName);

                        // A first occurrence, or any '?', creates a new entry. A repeated name
                        // shares one parameter, which records every offset in Positions.
                        if (j2 == -1 || cmdStrChar == '?') // parameter with current name not found, add it
                        {
                          if (index != -1)
                          {
                            newParam = ((PgSqlParameter)inputParameters[index]).Copy();
                            newParam.Positions.Add(parameterStart - 1);
                          }
                          else
                          {
                            // With ParameterCheck off, successive '?' marks reuse existing input
                            // parameters in order. Each keeps its own name unless that name is
                            // empty.
                            if (!ParameterCheck && cmdStrChar == '?' && unnamedIndex < inputParameters.Count)  // parameter for '?' saving
                            {
                              newParam = ((PgSqlParameter)inputParameters[unnamedIndex]).Copy();
                              if (newParam.ParameterName == "") newParam.ParameterName = newParameterName;
                              unnamedIndex++;
                            }
                            else
                            {
                              newParam = CreateParameter();
                              newParam.ParameterName = newParameterName;
                            }
                            newParam.Positions.Add(parameterStart - 1);
                          }
                          // Name clashes inside the found list are resolved by renaming to
                          // Param<parameterIndex>. This advances parameterIndex, which shifts
                          // later generated names.
                          while (true)
                          {
                            if (!resList.Contains(newParam.ParameterName)) break;
                            newParam.ParameterName = "Param" + parameterIndex.ToString();
                            parameterIndex++;
                          }
                          resList.Add(newParam);
                        }
                        else // parameter with current name found
                        {
                          newParam = resList.ParameterAt(j2);
                          newParam.Positions.Add(parameterStart - 1);
                        }
                      }
                    }
                  }
                }
              }
            }
            break;
        }

        position++;
      }

      // In scan mode the text is returned unchanged. The whole collection is replaced by the found
      // parameters in order of first appearance, and then rebound.
      if (!updateParams)
      {
        ClearParameterState();

        if (resList != null)
          while (resList.Count > 0)
          {
            newParam = resList.ParameterAt(0);
            resList.RemoveAt(0);
            this.Parameters.Add(newParam);
          }
        this.BindParameters();
      }
      return sb.ToString();
    }

    /// <summary>
    /// Prepares the command text for a stored procedure call. Returns changed text.
    /// </summary>
    protected override string BuildFunctionCallText(string text)
    {
      // A null or empty function name is rejected before any catalog lookup.
      if (text == null || text.Length == 0)
        throw new ArgumentNullException("name");

      // With ParameterCheck on, parameters are re-derived from the server for CommandText. The
      // previous parameters are then merged back in so that values the caller set survive.
      if (ParameterCheck)
      {
        PgSqlParameter[] oldParameters = null;

        if (parameters != null)
        {
          oldParameters = new PgSqlParameter[parameters.Count];
          parameters.CopyTo(oldParameters, 0);
        }

        DeriveParametersFromFunction(CommandText);

        if (oldParameters != null && parameters != null) {
            for (int i = 0; i < oldParameters.Length; i++) {
                bool exists = false;
                for (int j = 0; j < parameters.Count; j++)
                    if (parameters.ParameterAt(j).ParameterName == oldParameters[i].ParameterName) {
                        exists = true;
                        string name = oldParameters[i].ParameterName;
                        object value = oldParameters[i].Value;
                        // The derived metadata is copied onto the caller's object, which keeps its
                        // name and value and replaces the derived entry. References the caller
                        // holds stay in the collection.
                        parameters.ParameterAt(j).CopyTo(oldParameters[i]);

                        oldParameters[i].ParameterName = name;
                        oldParameters[i].Value = value;
                        parameters.SetParameterAt(j, oldParameters[i]);
                    }
                if (!exists)
                {
                    if (parameters.Count > i && parameters.ParameterAt(i).AutoGenerated) {
                        string name = oldParameters[i].ParameterName;
                        object value = oldParameters[i].Value;
                        parameters.ParameterAt(i).CopyTo(oldParameters[i]);
                        oldParameters[i].ParameterName = name;
                        oldParameters[i].Value = value;
                        parameters.SetParameterAt(i, oldParameters[i]);
                    }
                    else
                        parameters.Add(oldParameters[i]);
                }
            }
        }
      }

      // The flag ends up true only when a Row-typed ReturnValue exists and no Output or
      // InputOutput parameter exists. It selects "SELECT f(...)" over "SELECT * from f(...)".
      bool exec_storedprocedure = false;
      foreach (PgSqlParameter p in Parameters)
      {
        if (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput)
        {
          exec_storedprocedure = false;
          break;
        }
        if (p.Direction == ParameterDirection.ReturnValue && p.GetPgSqlType() == PgSqlType.Row)
          exec_storedprocedure = true;
      }

      BindParameters();

      int numberFunctionCall;
      // The overload suffix is stripped; a nonzero count means a specific overload was named.
      text = ASTBuildOperator(text, out numberFunctionCall);

      if (inputParameters.Count > 0)
      {
        StringBuilder resStr = new StringBuilder("");
        if (exec_storedprocedure)
          resStr.Append("SELECT " + text + "(");
        else
          resStr.Append("SELECT * from " + text + "(");
        for (int i = 0; i < inputParameters.Count; i++)
        {
          PgSqlParameter p = (PgSqlParameter)inputParameters[i];

          // An argument gets a type cast when it is non-array and an overload was chosen, when the
          // protocol is 2.0, or when the extended flag is on. Otherwise it is passed as a bare $k.
          if ((p.GetPgSqlType() != PgSqlType.Array && numberFunctionCall != 0) ||
              connection.Protocol == ProtocolVersion.Ver20 ||
              GetUseExtendedProtocol())
            {
                if (p.GetPgSqlType() != PgSqlType.Row)
                {
                    String typeStr = PgSqlUtils.PgSqlTypeToString(p.GetPgSqlType());

          // Fixed-length strings with a positive Size carry the length, giving for example
          // "$1::<type>(10)".
          if (p.DbType == DbType.AnsiStringFixedLength || p.DbType == DbType.StringFixedLength)
            if (p.Size > 0)
              typeStr += String.Format("({0})", p.Size.ToString());
                    resStr.Append("$" + (i+1).ToString() + "::" + typeStr + ", ");
                }
                else
                {
                    // Row arguments are cast to their stored composite type name when one is
                    // known.
                    if (!String.IsNullOrEmpty(p.GetTypeName()))
                        resStr.Append("$" + (i + 1).ToString() + "::" + p.GetTypeName() + ", ");
                    else
                        resStr.Append("$" + (i + 1).ToString() + ", ");
                }
            }
            else resStr.Append("$" + (i + 1).ToString() + ", ");
        }
        // The trailing ", " is removed. Two uncast inputs give "SELECT * from f($1, $2) AS
        // return_value".
        int c = resStr.ToString().LastIndexOf(',');
        if (c != -1) resStr.Remove(c, 2);
        resStr.Append(") AS return_value");
        return resStr.ToString();
      }
      else
        if (!ConnectionStringHelper.IsNullOrEmpty(text))
            if (exec_storedprocedure)
                return "SELECT " + text + "() AS return_value";
            else
                return "SELECT * from " + text + "() AS return_value";
        else
            return String.Empty;
    }

    private string ASTBuildOperator(string text, out int numberFunctionCall)
    {
      numberFunctionCall = 0;
      if (text == null || text.Length == 0) return text;

      string nameSaveCase = "";
      string schema = null;

      // Only the first two dot-separated parts are used. "s.f:2" gives schema "s" and text "f:2".
      string[] nameParams = text.Split('.');
      if (nameParams.Length > 1)
      {
        schema = nameParams[0];
        text = nameParams[1];
      }

      // This branch handles a quoted name followed by a suffix. "\"MyFunc\":2" keeps "\"MyFunc\""
      // and reads overload 2. The suffix must begin with ':', and a non-numeric suffix makes
      // int.Parse throw.
      if (text.IndexOf("\"") == 0 && text.LastIndexOf("\"") != text.Length - 1)
      {
        nameSaveCase = text.Substring(0, text.LastIndexOf("\"") + 1);
        string indexString = text.Substring(text.LastIndexOf("\"") + 1).Trim();

        if (indexString.IndexOf(":") != 0)
          throw new InvalidOperationException("Incorect function name");

        numberFunctionCall = int.Parse(indexString.Substring(1));
        if (numberFunctionCall <= 0)
          throw new InvalidOperationException("Wrong overload index. The numeration is 1-based.");
      }
      else
      {
        int textLength = text.Length;
        // An unquoted name with a single colon is split. "f:2" gives "f" with overload 2. Two
        // colons are rejected, and "f:" fails in int.Parse. A fully quoted or backticked name is
        // kept whole.
        if (textLength > 0 && text.IndexOf(":") != -1 &&
            !(text[0] == '`' && text[textLength - 1] == '`') &&
            !(text[0] == '"' && text[textLength - 1] == '"'))
        {
          nameParams = text.Split(':');
          if (nameParams.Length > 2)
            throw new InvalidOperationException("Incorect function name");
          nameSaveCase = nameParams[0].Trim();
          if (nameParams.Length > 1)
          {
            numberFunctionCall = int.Parse(nameParams[1].Trim());
            if (numberFunctionCall <= 0)
              throw new InvalidOperationException("Wrong overload index. The numeration is 1-based.");
          }
        }
        else
          nameSaveCase = text;
      }

      // The schema is re-attached; the case of the name is left as written.
      if (schema != null)
        return schema + "." + nameSaveCase;
      return nameSaveCase;
    }

    private void ClearCommandParams()
    {
      // Runs only when bound inputs exist. It removes every parameter except return values,
      // including Output ones, and keeps those so derivation can reuse them.
      if (inputParameters.Count > 0)
      {
        inputParameters.Clear();

        int i = 0;
        while (i < parameters.Count)
          if (parameters.ParameterAt(i).Direction != ParameterDirection.ReturnValue)
            parameters.RemoveAt(i);
          else
            i++;
      }
    }

    private static string EscapeLiteral(string value)
    {
      // Single quotes are doubled so the value can sit inside a SQL literal; "it's" becomes
      // "it''s". Null passes through.
      return value == null ? value : value.Replace("'", "''");
    }

    protected override void DeriveParametersFromFunction(string text)
    {
      // On first derivation, Parameters creates the collection. Later calls remove the previous
      // parameters but the return value.
      if (parameters == null)
        parameters = Parameters;
      else
      {
        ClearCommandParams();
      }

      int numberFunctionCall = 0;
      String schemaName = String.Empty;

      // The last dot part is the function name and the one before it is the schema, so "a.b.f"
      // gives schema "b".
      string[] nameParams = text.Split('.');
      string nameLastPart = nameParams[nameParams.Length - 1];
      if (nameParams.Length > 1)
                schemaName = nameParams[nameParams.Length - 2];
      nameLastPart = ASTBuildOperator(nameLastPart, out numberFunctionCall);

      int nameLength = nameLastPart.Length;
      // Quoted names lose their quotes but keep their case; unquoted names are lowercased,
      // following PostgreSQL's folding of unquoted identifiers.
      if (nameLength > 0)
          if (nameLastPart.StartsWith("\"") && nameLastPart.EndsWith("\""))
              nameLastPart = nameLastPart.Substring(1, nameLength - 2);
          else
              nameLastPart = nameLastPart.ToLower();

      nameLength = schemaName.Length;
      if (nameLength > 0)
          if (schemaName.StartsWith("\"") && schemaName.EndsWith("\""))
              schemaName = schemaName.Substring(1, nameLength - 2);
          else
              schemaName = schemaName.ToLower();


      // The catalog query runs through a separate command on the same connection, which the using
      // block disposes.
      PgSqlCommand cmd = connection.CreateCommand();
      string[] restrictions = null;
      string returnType;
      using (cmd)
      {
          // Without a schema, the search covers current_schema(). If the Schema option lists
          // several names, it covers those instead: "a, \"B\"" gives "n.nspname = 'a' OR n.nspname
          // = 'B'". A single listed name leaves current_schema() in place.
          if (schemaName == null || schemaName == string.Empty)
          {
              string nt = "n.nspname = current_schema()";
              string nts = ((PgSqlConnectionOptions)connection.Options).Schema();
              if (!String.IsNullOrEmpty(nts))
              {
                  string[] ntsh = nts.Split(',');
                  if (ntsh.Length > 1)
                  {
                      nt = "";
                      for (int ii = 0; ii < ntsh.Length; ii++)
                      {
                          if (ii > 0) nt += " OR ";
                          string sh = ntsh[ii].Trim();
                          nt += String.Format("n.nspname = '{0}'", EscapeLiteral(PgSqlUtils.IsQuoted(sh) ? PgSqlUtils.UnQuoteName(sh) : sh.ToLower()));
                      }
                  }
              }
              // Rows are ordered by OID, so overload n is the n-th matching function by ascending
              // OID.
              const string token =
         @"SELECT c.oid, t.typname as return_type
  FROM pg_proc c INNER JOIN pg_namespace n on (c.pronamespace = n.oid)
 INNER JOIN pg_type t on (c.prorettype = t.oid)
  WHERE c.proname LIKE '{0}' AND ({1}) ORDER BY 1";


              cmd.CommandText = String.Format(token, EscapeLiteral(nameLastPart), nt);
          }
          else
          {
              // With a schema, matches in the given schema (priority 0) sort before matches in
              // pg_catalog (priority 2), and by OID within each group.
              string token =
                  @"SELECT c.oid, t.typname as return_type, 2 as priority
  FROM pg_proc c INNER JOIN pg_namespace n on (c.pronamespace = n.oid)
 INNER JOIN pg_type t on (c.prorettype = t.oid)
  WHERE c.proname LIKE '{0}' AND n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_catalog", connection) +
 @"
UNION
SELECT c.oid, t.typname as return_type, 0 as priority
  FROM pg_proc c INNER JOIN pg_namespace n on (c.pronamespace = n.oid)
 INNER JOIN pg_type t on (c.prorettype = t.oid)
  WHERE c.proname LIKE '{0}' AND n.nspname LIKE '{1}'
 order by priority, oid";

              cmd.CommandText = String.Format(token, EscapeLiteral(nameLastPart), EscapeLiteral(schemaName));
          }
          PgSqlDataReader r = cmd.ExecuteDataReader();

          // Overload n consumes n rows; 0 means the first. The error message tells apart "no such
          // function" and "overload out of range".
          if (numberFunctionCall == 0) numberFunctionCall = 1;
          for (int i = 0; i < numberFunctionCall; i++)
              if (!r.Read())
              {
                  r.Close();
                  if (i == 0)
                      throw new InvalidOperationException(String.Format(ExceptionMessages.GetString("Fun_Not_Found"), nameLastPart));
                  throw new InvalidOperationException(String.Format("Function {0} does not have overload number {1}.", nameLastPart, numberFunctionCall));
              }
          returnType = r.GetString(1);

          // The fifth restriction is the chosen function's OID, which ties the argument lookup to
          // that single overload.
          if (schemaName == null || schemaName == string.Empty)
              restrictions = new string[] { "%", nameLastPart, "%", "%", r.GetInt32(0).ToString() };
          else
              restrictions = new string[] { schemaName, nameLastPart, "%", "%", r.GetInt32(0).ToString() };
          r.Close();
      }


      DataTable tblParameters = connection.GetSchema("arguments", restrictions);
      bool containsOutParameter = false;
      bool containsTableOutParameter = false;

      for (int i = 0; i < tblParameters.Rows.Count; i++)
      {
          bool autoGenerated = false;
          string pname = tblParameters.Rows[i]["Name"] as string;
          if (pname == null || pname == string.Empty)
          {
              pname = "$" + (i + 1);
              autoGenerated = true;
          }
          PgSqlType typeValue = DataTypeMap.GetPgSqlType((int)tblParameters.Rows[i]["DataTypeOID"], connection);
          PgSqlParameter parameter = new PgSqlParameter(pname, typeValue);
          parameter.AutoGenerated = autoGenerated;
          if (typeValue == PgSqlType.Row)
            parameter.SetTypeName(tblParameters.Rows[i]["DataType"] as string);

          if ((string)tblParameters.Rows[i]["Direction"] == "IN")
            parameter.Direction = ParameterDirection.Input;
          else
            if ((string)tblParameters.Rows[i]["Direction"] == "INOUT")
            {
               parameter.Direction = ParameterDirection.InputOutput;
               containsOutParameter = true;
            }
            else if ((string)tblParameters.Rows[i]["Direction"] == "OUT")
            {
              parameter.Direction = ParameterDirection.Output;
              containsOutParameter = true;
            }
            else if ((string)tblParameters.Rows[i]["Direction"] == "TABLE")
            {
              containsTableOutParameter = true;
              // TABLE-mode arguments are not added as parameters.
              continue; //skip this. because all row parameters is return_value
            }

          // Arguments are inserted at their row index, ahead of any return-value parameter kept by
          // ClearCommandParams.
          parameters.Insert(i, parameter);
      }

      // A function returning record with no OUT, INOUT or TABLE arguments gets a Row-typed
      // return_value, unless one is already present.
      if (returnType == "record" && !containsOutParameter && !containsTableOutParameter)
      {
        bool addReturn = true;
        foreach (PgSqlParameter pr in parameters) { if (pr.ParameterName == "return_value") { addReturn = false; break; } }
        if (addReturn)
        {
          PgSqlParameter returnParameter = new PgSqlParameter("return_value", PgSqlType.Row);
          returnParameter.Direction = ParameterDirection.ReturnValue;
          parameters.Add(returnParameter);
        }
      }

    }

    protected override void ResolveParameters(string text)
   {
      // Binding first makes inputParameters match the collection, because RewriteParameters copies
      // settings from it for names it finds.
      BindParameters();
      RewriteParameters(text, false);
    }

    string GetLimitedCommand(string command, int firstresult, int maxresults, CommandBehavior behavior)
    {
      // The text is unchanged when there is no paging and the behavior is not exactly SchemaOnly.
      if (maxresults == 0 && behavior != CommandBehavior.SchemaOnly && firstresult == 0)
        return command;

      StringBuilder buffer =
        new StringBuilder(String.Format("SELECT * FROM ({0}) AS PAGE_READ_T", command));

      // With first=20 and max=10 this gives "SELECT * FROM (q) AS PAGE_READ_T LIMIT 10 OFFSET 20".
      // SchemaOnly with max 0 gives LIMIT 0, which keeps the columns but returns no rows.
      if (maxresults > 0 || behavior == CommandBehavior.SchemaOnly)
      {
        buffer.Append("\r\n LIMIT ");
        buffer.Append(maxresults);
      }

      if (firstresult > 0)
      {
        buffer.Append("\r\n OFFSET ");
        buffer.Append(firstresult);
      }

      return buffer.ToString();
    }

    internal string GetExecutableText()
    {
      return GetCommandText();
    }

      /// <summary>
      /// Returns the command text to be sent to the server.
      /// </summary>
      protected override string GetCommandText()
      {
          PostgreSqlConnection physicalConnection = connection.GetInternalConnection();
          String result = base.GetCommandText();
          // Only Text commands at protocol level 3.0 without the extended flag are rewritten,
          // which turns their placeholders into $N references.
          if (CommandType == CommandType.Text && physicalConnection.ProtocolLevel == ProtocolVersion.Ver30 && !GetUseExtendedProtocol())
              return RewriteParameters(result, true);
          return result;
      }

    internal void BindParameters()
    {
      if (parameters == null)
        return;
      // Both lists are rebuilt from scratch in collection order; an empty collection leaves them
      // empty.
      inputParameters.Clear();
      outputParameters.Clear();
      if (parameters.Count == 0)
        return;

      for (int i = 0; i < parameters.Count; i++)
      {
        PgSqlParameter parameter = parameters.ParameterAt(i);
        switch (parameter.Direction)
        {
          case ParameterDirection.Input:
            inputParameters.Add(parameter);
            break;
          case ParameterDirection.InputOutput:
            // InputOutput is rejected when the server version string sorts below "08.01", for
            // example "07.04". If the version cannot be read, the check is skipped.
            string serverVersion = "";
            try
            {
              if (connection.InternalConnection != null)
                serverVersion = connection.InternalConnection.NormalizedVersion;
            }
            catch (NotSupportedException)
            {
            }
            if (!string.IsNullOrEmpty(serverVersion) && string.Compare(serverVersion, "08.01") < 0)
              throw new NotSupportedException(string.Format("Parameter {0} direction {1} is not supported.", parameter.ParameterName, parameter.Direction.ToString()));
            inputParameters.Add(parameter);
            outputParameters.Add(parameter);
            break;
          case ParameterDirection.Output:
          case ParameterDirection.ReturnValue:
            outputParameters.Add(parameter);
            break;
        }
      }
    }

    private static byte[][] ParamCollectionToByteArrayCollection(String serverVersion, Encoding encoding, ArrayList paramCollection, bool integerDatetimes)
    {
      if (paramCollection != null)
      {
        // Produces one byte array per parameter in list order, matching the $N numbering; a null
        // list gives null.
        byte[][] result = new byte[paramCollection.Count][];

        for (int i = 0; i < paramCollection.Count; i++)
        {
          PgSqlParameter p = (PgSqlParameter)paramCollection[i];
          result[i] = PgSqlUtils.ParamValueToBytes(serverVersion, encoding, p.GetPgSqlType(), p.Value, p.TypeOid, integerDatetimes);
        }
        return result;
      }
      else
        return null;
    }

    private void BindOutputParameter(PgSqlDataReader reader, PgSqlParameter pr)
    {
      string oName = pr.ParameterName;

      // A leading '@' is dropped. A "$n" name maps to column n-1; any other name is looked up by
      // column name.
      if (oName[0] == '@') oName = oName.Substring(1, oName.Length - 1);

      int oIndex = -1;
      try
      {
        if (oName != null && oName != String.Empty && oName.StartsWith("$"))
        {
          try
          {
            oIndex = Int32.Parse(oName.Substring(1));
            oIndex--;
          }
          catch
          {
            oIndex = -1;
          }
        }

        if (oIndex < 0)
        {
          try
          {
            oIndex = reader.GetOrdinal(oName);
          }
          catch(IndexOutOfRangeException)
          {
             // If there is no column with the parameter's name and the value is a PgSqlRow, each
             // row field is filled from the reader column with the same name.
             if (pr.Value is PgSqlRow)
             {
               foreach (PgSqlColumn column in ((PgSqlRow)pr.Value).Descriptor.Columns)
                  ((PgSqlRow)pr.Value)[column] = reader.GetValue(reader.GetOrdinal(column.ColumnName));
               return;
             }
            throw;
          }
        }
        pr.Value = reader.GetValue(oIndex);
        pr.SetRawValue(reader.GetProviderSpecificValue(oIndex));
        // Cursor values inherit this command's keep-open and fetch-size settings before the caller
        // opens them.
        if (pr.GetProviderValue() is PgSqlCursor)
        {
          ((PgSqlCursor)pr.GetProviderValue()).SetKeepConnectionOpen(GetKeepConnectionOpen());
          ((PgSqlCursor)pr.GetProviderValue()).SetFetchSize(GetFetchSize());
        }
      }
      catch
      {
        // Any failure while binding is reported as ArgumentOutOfRangeException, naming the
        // parameter.
        throw new ArgumentOutOfRangeException(pr.ParameterName, ExceptionMessages.GetString("OutParameterValueMissing", pr.ParameterName));
      }
    }

    private void BindOutputParameters(PgSqlDataReader reader)
    {
      if (outputParameters.Count == 0) return;

      try
      {
        // Only the first row supplies output values. The reader is closed afterwards in every
        // case, so when outputs exist the reader that ExecuteReaderCore returns has already been
        // closed.
        if (!reader.Read())
          return;

        for (int i = 0; i < outputParameters.Count; i++)
        {
          PgSqlParameter pr = (PgSqlParameter)outputParameters[i];
          BindOutputParameter(reader, pr);
        }
      }
      finally
      {
        reader.Close();
      }
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    protected override IDisposable BeginExecuteCore(bool referencable, int firstResult, int maxResults)
    {
      PostgreSqlConnection physicalConnection = connection.GetInternalConnection();

      BindParameters();

      // The rewritten text is discarded. The call is made for its checks: for example, a
      // placeholder with no matching input throws ParameterMissing before anything is sent.
      if (ParameterCheck && !IsPrepared)
        GetCommandText();
      // Binding again picks up any changes that the text processing made to the collection.
      BindParameters();

      for (int i = 0; i < Parameters.Count; i++)
      {
          PgSqlParameter par = Parameters.ParameterAt(i);
          // Composite types are looked up once for each parameter that has a type name but no
          // resolved type yet.
          if (!ConnectionStringHelper.IsNullOrEmpty(par.GetTypeName()) && par.GetCustomType() == null)
              par.SetCustomType(PgSqlCompositeType.Get(par.GetTypeName(), connection));
      }
      PgSqlResultReader queueItem =
        new PgSqlResultReader(
            physicalConnection.ServerConnection,
            GetLimitedCommand(ProcessedCommandText, firstResult, maxResults, CommandBehavior.Default),
            keepConnectionOpen
      );
      queueItem.SetUseExtended(GetUseExtendedProtocol());
      queueItem.SetConnected(referencable);
      queueItem.SetUsesHexBinary(physicalConnection.ByteaHexOutput);
      // The timeout is set on the shared server connection, so it applies to whatever that
      // connection runs next.
      physicalConnection.ServerConnection.CommandTimeout = CommandTimeout;

      if (!queueItem.UsesExtendedQuery())
      {
        MonitorTrace.Trace(MonitorTracePoint.BeforeEvent, this, queueItem.CommandText());
        try
        {
          // Without the extended flag, the server reports the parameter types here, and those
          // drive AssignInputParameters.
          queueItem.AssignCursorName();

          if (inputParameters.Count > 0)
          {
            ColumnDescriptor[] bp = queueItem.GetLastColumns();
            this.AssignInputParameters(bp);
          }

          MonitorTrace.Trace(MonitorTracePoint.AfterEvent, this, queueItem.CommandText());
        }
        catch (Exception ex)
        {
          // The error is traced and passed to the connection's fatal-error handling. OnError is
          // raised unless the connection is finalizing, and the transaction is optionally rolled
          // back. Errors from the rollback are ignored, and the original exception is rethrown.
          PostgreSqlConnection currConnection = Connection.GetInternalConnection();
          MonitorTrace.TraceException(ex, this);
          PgSqlException exception = ex as PgSqlException;
          currConnection.HandleFatalError(ex);

          if (exception != null && !Connection.IsFinalizing)
                  connection.OnError(this, exception.ErrorData);
          if (Transaction != null && currConnection.Options.TransactionErrorBehavior() == TransactionErrorBehavior.RollbackTransaction)
          {
            try
            {
              Transaction.Rollback();
            }
            catch
            {}
          }
          throw;
        }
      }

      return queueItem;
    }

    private void AssignInputParameters(ColumnDescriptor[] parameterDescriptors)
    {
      if (parameterDescriptors == null) return;

      // The counts must match: extra server descriptors raise ParameterValueMissing, and fewer
      // raise ParameterNameMissing.
      if(parameterDescriptors.Length != inputParameters.Count)
      {
          if(parameterDescriptors.Length > inputParameters.Count)
            throw new PgSqlException(ExceptionMessages.GetString("ParameterValueMissing"));
          throw new PgSqlException(ExceptionMessages.GetString("ParameterNameMissing"));
      }

      for (int i = 0; i < inputParameters.Count; i++)
      {
        PgSqlParameter pr = (PgSqlParameter)inputParameters[i];

        // A known OID sets that type, an array OID sets Array, and anything else falls back to
        // VarChar. The raw OID is kept for serialization.
        if (DataTypeMap.IsKnownTypeOid(parameterDescriptors[i].Oid)) pr.SetPgSqlType((PgSqlType)parameterDescriptors[i].Oid);
        else if (DataTypeMap.IsArrayTypeOid(parameterDescriptors[i].Oid)) pr.SetPgSqlType(PgSqlType.Array);
        else pr.SetPgSqlType(PgSqlType.VarChar);
        pr.TypeOid = parameterDescriptors[i].Oid;
      }
    }

    protected override DbDataReader ExecuteReaderCore(CommandBehavior behavior, IDisposable queueItem, int firstResult, int maxResults)
    {
      // Execution is refused while an enlisted transaction remains without an ambient one.
      if (connection.GetInternalConnection().AmbientTransaction == null && connection.GetInternalConnection().EnlistedTransaction != null)
        throw new InvalidOperationException(ExceptionMessages.GetString("TransactionNotDisposed"));
      PostgreSqlConnection physicalConnection = connection.GetInternalConnection();
      PgSqlResultReader executionQueueItem = (PgSqlResultReader)queueItem;
      try
      {
        // One branch rewrites the placeholders in the limited text. The other sends the input
        // values as bytes in inputParameters order, matching the $N references.
        if (executionQueueItem.UsesExtendedQuery())
            executionQueueItem.SetCommandText(RewriteParameters(this.GetLimitedCommand(ProcessedCommandText, firstResult, maxResults, behavior), true));
        else
          executionQueueItem.SetRawValues(
            ParamCollectionToByteArrayCollection(physicalConnection.NormalizedVersion, physicalConnection.Session.GetEncoding(), inputParameters, physicalConnection.IntegerDatetimes)
          );

        MonitorTrace.Trace(MonitorTracePoint.BeforeEvent, this, executionQueueItem.CommandText(), -1);

        CommandBehavior modifiedBehavior = behavior;

        // Any cursor-typed column clears SchemaOnly, so rows are still loaded.
        if (executionQueueItem.Columns() != null && executionQueueItem.Columns().Length != 0)
            foreach (ColumnDescriptor descr in executionQueueItem.Columns())
                if (descr.TypeOid == RefCursorOid)
                {
                    modifiedBehavior = modifiedBehavior & ~CommandBehavior.SchemaOnly;
                    break;
                }

        PgSqlDataReader reader = new PgSqlDataReader(this, executionQueueItem, modifiedBehavior);
        reader.LoadResultSet(fetchSize);

        this.lastRowCount = executionQueueItem.Offset();

        this.BindOutputParameters(reader);

        // A single return_value cursor column with exactly one row is followed. The cursor name is
        // read, this reader is closed, and a reader over the cursor is returned instead.
        if (executionQueueItem.Columns() != null &&
            executionQueueItem.Columns().Length == 1 &&
            executionQueueItem.Columns()[0].TypeOid == RefCursorOid &&
            executionQueueItem.Columns()[0].Name == "return_value" &&
            executionQueueItem.ResultSetCount() == 1 &&
            executionQueueItem.RowCount() == 1)
        {
            if (reader.Read())
            {
                string refcursor = reader.GetString(0);
                reader.Close();

                PgSqlCursor cursor = new PgSqlCursor(refcursor, connection);
                cursor.SetKeepConnectionOpen(GetKeepConnectionOpen());
                cursor.SetFetchSize(GetFetchSize());

                return cursor.ExecuteReader(behavior);
            }
        }
        else if (reader.TryLoadCommandTexts())
          reader.NextResult();

        MonitorTrace.Trace(MonitorTracePoint.AfterEvent, this, executionQueueItem.CommandText(), -1);
        return reader;
      }
      catch (Exception ex)
      {
        PostgreSqlConnection currConnection = connection.GetInternalConnection();
        MonitorTrace.TraceException(ex, this);
        PgSqlException exception = ex as PgSqlException;
        currConnection.HandleFatalError(ex);

          if (exception != null && !Connection.IsFinalizing)
              connection.OnError(this, exception.ErrorData);
        if (Transaction != null && currConnection.Options.TransactionErrorBehavior() == TransactionErrorBehavior.RollbackTransaction)
        {
          try
          {
            Transaction.Rollback();
          }
          catch
          {}
        }
          throw;
      }
    }

    public override void Cancel()
    {
      // Cancellation resets the physical connection, and only when the connection is not Closed.
      if (connection != null)
        if(connection.State != ConnectionState.Closed)
        {
          PostgreSqlConnection physicalConnection = connection.GetInternalConnection();
          if (physicalConnection != null)
            physicalConnection.ResetConnection();
        }
    }


    /// <summary>
    /// Sends the CommandText to the Connection and builds a
    /// PgSqlDataReader.
    /// </summary>
    /// <returns>
    /// A PgSqlDataReader object.
    /// </returns>
    public PgSqlDataReader ExecuteDataReader()
    {
      return (PgSqlDataReader) ExecuteReader(CommandBehavior.Default);
    }
    
    /// <summary>
    /// Sends the CommandText to the Connection and builds a
    /// PgSqlDataReader using one of the CommandBehavior values.
    /// </summary>
    /// <param name="behavior">
    /// One of the CommandBehavior values. <seealso cref="CommandBehavior"/>
    /// </param>
    /// <returns>
    /// A PgSqlDataReader object.
    /// </returns>
    public PgSqlDataReader ExecuteDataReader(CommandBehavior behavior)
    {
      return (PgSqlDataReader) ExecuteReader(behavior);
    }

    public PgSqlDataReader ExecuteDataReaderPaged(CommandBehavior behavior, int firstResult, int maxResults)
    {
        return (PgSqlDataReader)ExecuteReaderForExtension(behavior, firstResult, maxResults);
    }

    public PgSqlDataReader EndExecuteDataReader(IAsyncResult asyncResult)
    {
        return (PgSqlDataReader)EndExecuteReaderForExtension(asyncResult);
    }


    public new PgSqlParameter CreateParameter()
    {
      return new PgSqlParameter();
    }

      protected override DbParameter CreateDbParameter()
      {
          DbParameter result = this.CreateParameter();
          // The base class fills the new parameter from its prototype before it is returned.
          base.FillPrototype(result);
          return result;
      }

    public PgSqlCommand Duplicate()
    {
      PgSqlCommand clonedCommand = new PgSqlCommand();
      // SetConnection applies option defaults first; the explicit copies that follow overwrite
      // them. Parameters are deep-copied with Copy, so the two commands share no parameter
      // objects.
      clonedCommand.SetConnection(this.Connection);
      clonedCommand.CommandType = this.CommandType;
      clonedCommand.CommandText = this.CommandText;
      clonedCommand.CommandTimeout = this.CommandTimeout;
      clonedCommand.DesignTimeVisible = this.DesignTimeVisible;
      clonedCommand.Transaction = this.Transaction;
      clonedCommand.UpdatedRowSource = UpdatedRowSource;
      foreach (PgSqlParameter parameter in this.Parameters)
        clonedCommand.Parameters.Add(parameter.Copy());
      clonedCommand.ParameterCheck = this.ParameterCheck;
      clonedCommand.UpdatedRowSource = UpdatedRowSource;
      return clonedCommand;

    }
    object ICloneable.Clone()
    {
      return Duplicate();
    }


    protected override void ClearParameterState()
    {
      // Nothing happens when no collection has been created yet.
      if (parameters != null)
      {
        parameters.Clear();
        inputParameters.Clear();
        outputParameters.Clear();
      }
    }

    public long LastRowCount
    {
      get { return this.lastRowCount; }
    }

    protected override DbConnection DbConnection
    {
      get
      {
        return Connection;
      }
      set
      {
        SetConnection((PgSqlConnection)value);
      }
    }

    protected override DbParameterCollection DbParameterCollection
    {
            get
            {
                return Parameters;
            }
    }

    protected override DbTransaction DbTransaction
    {
      get
      {
        // Reads come from the connection's active transaction; values assigned through this
        // property are ignored.
        if (connection == null)
          return null;
        else
          return connection.ActiveTransaction;
      }
      set
      {}
    }

    private void ClearPreprocessedParams()
    {
      if (parameters != null)
      {
        outputParameters.Clear();
        // Only ReturnValue and Output entries are removed, and InputOutput stays. The i-- keeps
        // the index on the element that moves into the freed slot.
        for (int i = 0; i < parameters.Count; i++)
          if (parameters.ParameterAt(i).Direction == ParameterDirection.ReturnValue ||
          parameters.ParameterAt(i).Direction == ParameterDirection.Output)
          {
            parameters.RemoveAt(i); i--;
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
        // With ParameterCheck on, changing the text drops derived output and return parameters so
        // the next derivation rebuilds them.
        if (ParameterCheck)
          ClearPreprocessedParams();
        base.CommandText = value;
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
        base.CommandTimeout = value;
        // Marks the timeout as explicit so that a later SetConnection keeps it.
        commandTimeoutSet = true;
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
        if (ParameterCheck)
          ClearPreprocessedParams();
        base.CommandType = value;
      }
    }

    public new PgSqlConnection Connection
    {
      get
      {
        return connection;
      }
    }

    public void SetConnection(PgSqlConnection value)
    {
      // Assigning the same connection does nothing. Otherwise CancelIfNeeded runs before
      // switching.
      if ((object)connection != value)
      {
        CancelIfNeeded();
        connection = value;
        if (connection != null)
        {
          PgSqlConnectionOptions options = connection.Options as PgSqlConnectionOptions;
          if (options != null)
          {
            if (!commandTimeoutSet)
            {
              // Defaults are copied only for values not set explicitly. The flag is then cleared
              // again because the setter set it; this way SetConnection(A) followed by
              // SetConnection(B) takes B's defaults.
              CommandTimeout = options.CommandTimeout();
              commandTimeoutSet = false;
            }
            if (!useExtendedProtocolSet)
            {
              SetUseExtendedProtocol(options.UnpreparedExecute());
              useExtendedProtocolSet = false;
            }
            if (!keepConnectionOpenSet)
            {
              SetKeepConnectionOpen(options.DefaultFetchAll());
              keepConnectionOpenSet = false;
            }
          }
        }
      }
    }

    public new PgSqlParameterCollection Parameters
    {
      get
      {
        // The collection is created on first access with this command as its owner.
        if (parameters == null)
          parameters = new PgSqlParameterCollection(this);
        return parameters;
      }
    }

    public int GetFetchSize()
    {
      return fetchSize;
    }

    public void SetFetchSize(int value)
    {
      fetchSize = value;
    }

    public bool GetKeepConnectionOpen()
    {
      return keepConnectionOpen;
    }

    public void SetKeepConnectionOpen(bool value)
    {
      keepConnectionOpen = value;
      keepConnectionOpenSet = true;
    }

    protected override CommandHandle GetCommandHandle()
    {
      // Requires a connection; with none this dereferences null.
      return connection.CommandHandle;
    }

    public bool GetUseExtendedProtocol()
    {
      return useExtendedProtocol;
    }

    public void SetUseExtendedProtocol(bool value)
    {
      useExtendedProtocol = value;
      useExtendedProtocolSet = true;
    }
  }
    #endregion
}
