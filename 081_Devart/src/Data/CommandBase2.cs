/*
 * Parses a command's SQL text into a node tree, compiles it against the connection and runs it to
 * produce a reader. Execution has two steps: StartExecution parses, enforces read-only rules,
 * registers each parameter's name and DbType in parameterContext and compiles;
 * ExecuteReaderInternal then fills in values and runs the compiled statement, so the first must
 * come before the second. Placeholders in the text are found by a character scanner that skips
 * comments, literals and quoted identifiers, and the collected parameters are appended to
 * Parameters. Timeout, update permission and fetch size come from the connection unless they were
 * set on the command.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;

using Devart.Common;
using Devart.Data;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;
using Devart.Common.Devart.Data.SqlShim1285591;

namespace Devart.Data
{
  abstract class CommandBase2 : r, ICloneable
  {
    /// <summary>
    /// ResetCommandTimeout restores this value and ShouldSerializeCommandTimeout compares against
    /// it, so a timeout of 60 is not serialized.
    /// </summary>
    internal const int DefaultCommandTimeout = 60;

    private IConnection _Connection;
    private FormatContext parameterContext;
    private Devart.Data.Internal.Parser.e m_pParser;
    private Devart.Data.Internal.Parser.GeneratedParserBase m_pSqlGenerator;

    /// <summary>
    /// These flags record explicit settings, so assigning a connection does not overwrite them with
    /// the connection's values.
    /// </summary>
    private bool timeoutChanged = false;
    private bool allowUpdatesChanged = false;
    private bool rowFetchSizeChanged = false;
    private bool allowUpdates = true;
    /// <summary>
    /// Used until SetRowFetchSize or an assigned connection supplies another value.
    /// </summary>
    private int rowFetchSize = 7;

    internal CommandBase2() : base()
    {
      // The generator is built over the parser, so ParseStatement feeds text into m_pParser and
      // reads the node from m_pSqlGenerator; both are reused for every parse.
      m_pParser = new Devart.Data.Internal.Parser.e();
      m_pSqlGenerator = new SqlParserTables(m_pParser);
    }  
    
    internal CommandBase2(string cType) : this()
    {
      CommandText = cType;
    }    
    
    internal CommandBase2(string cType, IConnection bAConn) : this()
    {
      CommandText = cType;
      // The cast throws InvalidCastException unless bAConn is a DbConnection or null.
      Connection = (DbConnection)bAConn;
    }

    internal abstract ReaderBase CreateReader(w reader, CommandBehavior behavior);

    protected abstract DbException WrapException(Exception exception);

    public override int CommandTimeout
    {
      get 
      {
        return base.CommandTimeout; 
      }
      set
      {
        base.CommandTimeout = value;
        // Marks the timeout as explicit, so a later connection assignment keeps it.
        timeoutChanged = true;
      }
    }

    public bool GetAllowUpdates()
    {
      return allowUpdates;
    }

    public void SetAllowUpdates(bool value)
    {
      allowUpdates = value;
      allowUpdatesChanged = true;
    }

    public int GetRowFetchSize()
    {
      return rowFetchSize;
    }

    public void SetRowFetchSize(int value)
    {
      rowFetchSize = value;
      rowFetchSizeChanged = true;
    }
    
    internal virtual KeyPair CompileStatement(ConnectionContext context, SqlNode node, bool readOnly)
    {
      // StartExecution passes !GetAllowUpdates() as readOnly.
      return context.ii(node, readOnly);
    }

    protected override System.Data.Common.DbTransaction DbTransaction 
    {
      get
      {
        return null;
      }
      set
      {
      }
    }

    protected override Devart.Common.bf GetSessionSettings()
    {
      return _Connection.t();
    }

    protected override DbConnection DbConnection 
    {
      get {return (DbConnection)_Connection;}
      set 
      {
        // A null value clears the connection and skips the defaults below; a non-null value must
        // implement IConnection or the cast throws.
        _Connection = (IConnection)value;

        if (_Connection != null)
        {
          s m = _Connection.j() as s;

          if (m != null)
          {
            // Only settings never set explicitly take the connection's values. For example, after
            // SetRowFetchSize(100) an assigned connection leaves 100; otherwise rowFetchSize
            // becomes m.y().
            if (!timeoutChanged)
            {
              CommandTimeout = m.o();
              // The CommandTimeout setter has just raised timeoutChanged, so clearing it keeps
              // this value a default that a later connection may replace; the same holds for
              // allowUpdatesChanged below.
              timeoutChanged = false;
            }

            if (!allowUpdatesChanged)
            {
              SetAllowUpdates(m.x());
              allowUpdatesChanged = false;
            }

            if (!rowFetchSizeChanged)
            {
              // The field is written directly, so the flag is not raised here.
              rowFetchSize = m.y();
              rowFetchSizeChanged = false;
            }
          }
        }
      }
    }

    internal void ResetCommand()
    {
      this.q();
    }

    /// <summary>
    /// ExecuteReaderInternal casts its executor argument to KeyPair, which matches the value
    /// returned here. Steps run in this order: parse, read-only check, trace, optional preparation,
    /// parameter registration, information-schema check, compilation.
    /// </summary>
    protected override System.IDisposable StartExecution(bool option, int first, int count)
    {
      // The filter holds the connection's adapter as StatementContext, which later serves both the
      // information-schema checks and the compile context.
      InformationSchemaFilter filter = new InformationSchemaFilter();
      filter.StatementContext = _Connection.e();

      SqlNode node = null;
      try
      {
        node = (SqlNode)ParseStatement();
        // Throws when the connection's flag is set and the statement is neither SqlSelect nor
        // SqlUnion.
        PrerocessCommand(node, ((s)_Connection.j()).w());
      }
      catch (SelectNotExecutableException)
      {
        // Rethrown unchanged so callers can catch this type; every other exception goes through
        // WrapException into a DbException.
        throw;
      }
      catch (System.Exception exc)
      {
        throw WrapException(exc);
      }

      Devart.Common.Devart.Data.SqlShim1285591.j.a(_Connection.i().h8(), MonitorTracePoint.BeforeEvent, (IDbCommand)this, this.x());

      // When w() is true and z() is false, PrepareInternal2 scans the text again, so Parameters
      // holds every placeholder before registration below.
      if (this.w() && !this.z())
        PrepareInternal2(CommandText);

      System.IDisposable v = null;
      try
      {
        DbParameterCollection bj = Parameters;
        // A fresh context is made for each execution. Parameters are registered by lower-cased
        // name with their DbType and no value, and ExecuteReaderInternal fills in the values
        // later.
        parameterContext = new a5();
        if (bj != null && bj.Count > 0)
        {
          for (int index = 0; index < bj.Count; index++)
          {
            parameterContext.fe(bj[index].ParameterName.ToLower(), bj[index].DbType, null);
          }
        }

        node = Devart.Data.o.a(node, parameterContext, ((s)_Connection.j()).t());

        string[] tables = ParseNode.a(node);
        if (tables != null)
        {
          // If any source table matches the information schema, all of them must. One matching and
          // one non-matching name throws; all matching wraps the node in
          // SqlInformationSchemaStatement.
          if (tables.Any(filter.MatchesInformationSchema))
          {
            if (!tables.All(filter.MatchesAllInformationSchema))
              throw new InvalidOperationException("Statement cannot be executed. Information schema objects must not be used in the same query with other source objects.");

            node = new SqlInformationSchemaStatement(node);
          }
        }

        // Compiled read-only when updates are not allowed on this command.
        v = CompileStatement(filter.StatementContext.c(), node, !GetAllowUpdates());

        Devart.Common.Devart.Data.SqlShim1285591.j.a(_Connection.i().h8(), MonitorTracePoint.AfterEvent, (IDbCommand)this, this.x());
      }
      catch (SelectNotExecutableException)
      {
        throw;
      }
      catch (System.Exception exc)
      {
        // The wrapped exception is traced together with the statement context before it is thrown.
        exc = WrapException(exc);
        Devart.Common.Devart.Data.SqlShim1285591.j.a(_Connection.i().h8(), exc, (object)filter.StatementContext);
        throw exc;
      }
      
      return v;
    }

    protected virtual object ParseStatement()
    {
      bool preview = false;
      string text = this.x();

      if (!string.IsNullOrEmpty(text))
      {
        // The prefix check ignores case, and LOCAL text skips the parser: 'local:abc' yields a
        // SqlCustomStatement over 'abc' with kind 'local'.
        if (text.Length >= 6 && text.StartsWith("LOCAL:", StringComparison.InvariantCultureIgnoreCase))
        {
          return new SqlCustomStatement(text.Substring(6), "local");
        }
        else if (text.Length >= 8 && text.StartsWith("PREVIEW:", StringComparison.InvariantCultureIgnoreCase))
        {
          // PREVIEW is stripped and only marks the parsed statement; 'PREVIEW:DELETE FROM t'
          // parses 'DELETE FROM t' and sets Preview on the SqlDelete.
          text = text.Substring(8);
          preview = true;
        }
      }

      m_pParser.b(text);
      SqlNode oNode = null;
      // A failed parse throws with the full original text, including any PREVIEW: prefix.
      if (m_pSqlGenerator.a(false))
        oNode = m_pSqlGenerator.f1();
      else
        throw new InvalidOperationException("You have an error in your SQL syntax: '" + this.x() + "'.");

      // Preview is applied only to updates and deletes; for other statement types the prefix has
      // no effect.
      if (oNode.Type == SqlNodeType.Update)
        ((SqlUpdate)oNode).Preview = preview;
      else if (oNode.Type == SqlNodeType.Delete)
        ((SqlDelete)oNode).Preview = preview;
      
      return oNode;
    }

    /// <summary>
    /// Requires StartExecution to have run, since parameterContext must already know each parameter
    /// name and executor must be its KeyPair.
    /// </summary>
    protected override System.Data.Common.DbDataReader ExecuteReaderInternal(System.Data.CommandBehavior behavior, System.IDisposable executor, int first, int count)
    {
      ProviderConnectionAdapter adapter = _Connection.e();
      // Timeout and fetch size are pushed to the adapter on each execution, so changes made after
      // StartExecution still apply.
      adapter.c().bn3(CommandTimeout);
      adapter.c().bn5(GetRowFetchSize());

      KeyPair statement = (KeyPair)executor;
      try
      {
        DbParameterCollection bj = Parameters;
        if (bj != null && bj.Count > 0)
        {
          for (int index = 0; index < bj.Count; index++)
          {
            // Values pass through GetStubValue, so null and DBNull become null and date/time
            // values may be converted to UTC before binding.
            parameterContext.fd(bj[index].ParameterName).brt(GetStubValue(bj[index]));
            parameterContext.fd(bj[index].ParameterName).brq(bj[index].DbType);
          }
        }

        Devart.Common.Devart.Data.SqlShim1285591.j.a(_Connection.i().h8(), MonitorTracePoint.BeforeEvent, (IDbCommand)this, this.x(), -1);

        // A behavior that includes SchemaOnly selects b8.b; any other behavior uses b8.a.
        b8 mode = b8.a;
        if ((behavior & System.Data.CommandBehavior.SchemaOnly) != 0)
          mode = b8.b;

        w reader = statement.bmd(parameterContext, mode);
        ReaderBase v = CreateReader(reader, behavior);

        Devart.Common.Devart.Data.SqlShim1285591.j.a(_Connection.i().h8(), MonitorTracePoint.AfterEvent, (IDbCommand)this, this.x(), -1);

        return v;
      }
      catch (SelectNotExecutableException)
      {
        throw;
      }
      catch (System.Exception exc)
      {
        exc = WrapException(exc);
        Devart.Common.Devart.Data.SqlShim1285591.j.a(_Connection.i().h8(), exc, (object)adapter);
        throw exc;
      }

    }

    protected override string ResolveCommandText(string commandText)
    {
      return null;
    }

    protected override void NotifyCommandText(string commandText)
    {
    }

    public override void Prepare()
    {
      // Records w(), calls b(true) so that base.Prepare runs with it in effect, then passes the
      // recorded value back to b.
      bool f = this.w();
      this.b(true);
      base.Prepare();
      this.b(f);
    } 
    
    protected override void PrepareCommandText(string commandText)
    {
      PrepareInternal2(commandText);
    }

    /// <summary>
    /// Scans commandText once, tracking whether the position is inside a line comment, block
    /// comment, string literal or quoted identifier. Placeholders starting with ':', '@' or '?'
    /// outside all four are gathered into e and then appended to Parameters. sb is never modified,
    /// so the returned text equals the input.
    /// </summary>
    private string PrepareInternal2(string commandText)
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder(commandText);
      bool fLineComment = false;
      bool fSlashStarComment = false;
      bool fLiteral = false;
      bool fQuotedIdentifier = false;
      int n = 0, _prevIndex = 0, len = (commandText != null ? commandText.Length : 0);
      System.Collections.Generic.List<DataParameter> e = null;
      int nParam = 0;
      string name = "";
      int cnt = 0;

      #region Correct parameters
      while (n < len)
      {
        switch (sb[n])
        {
          // Only a newline ends a line comment; a tab does not.
          case '\n':
            fLineComment = false;
            break;
          case '\t':
            break;
          case '\"':
          case '`':
            if (!fLineComment && !fSlashStarComment && !fLiteral)
              fQuotedIdentifier = !fQuotedIdentifier;
            break;
          // '--' opens a line comment only outside block comments, literals and quoted
          // identifiers.
          case '-':
            if (!fSlashStarComment && !fLiteral && !fQuotedIdentifier && n + 1 < len && sb[n + 1] == '-')
              fLineComment = true;
            break;
          case '/':
            if (!fLineComment && !fLiteral && !fQuotedIdentifier && n + 1 < len && sb[n + 1] == '*')
              fSlashStarComment = true;
            break;
          // Each quote toggles the literal state, so a doubled '' inside a literal toggles twice
          // and leaves it open.
          case '\'':
            if (!fLineComment && !fSlashStarComment && !fQuotedIdentifier)
              fLiteral = !fLiteral;
            break;
          case '*':
            if (!fLineComment && !fLiteral && !fQuotedIdentifier && fSlashStarComment && n + 1 < len && sb[n + 1] == '/')
              fSlashStarComment = false;
            break;
          case ':':
          case '@':
          case '?':
            char cParmName = sb[n];
            if (!fLineComment && !fSlashStarComment && !fLiteral && !fQuotedIdentifier)
            {
              // Placeholder names take the ASCII letters, digits and underscores that follow; in
              // 'a=@id1,' the name runs up to the comma.
              _prevIndex = ++n;

              while (n < len)
              {
                char c = sb[n];
                if (('0' <= c && c <= '9') || ('A' <= c && c <= 'Z') || ('a' <= c && c <= 'z') || (c == '_'))
                  n++;
                else
                  break;
              }

              // An '@' or ':' with no name character after it is not a placeholder, but a bare '?'
              // is; each accepted placeholder increments nParam.
              if ((n > _prevIndex) || cParmName == '?')
              {
                nParam++;

                // A '?' is named '?' plus the following characters when Devart.Common.i.f accepts
                // them, and '?' plus nParam otherwise, such as '?3' for the third placeholder.
                if (cParmName == '?')
                {
                  name = sb.ToString(_prevIndex, n - _prevIndex);
                  if (!Devart.Common.i.f(name))
                    name = "?" + nParam;
                  else
                    name = "?" + name;
                }
                else if (cParmName == '@')
                {
                  // '@' names keep the prefix ('@id'), while ':' names drop it (':id' gives 'id').
                  name = sb.ToString(_prevIndex - 1, n - _prevIndex + 1);
                }
                else if (cParmName == ':')
                {
                  name = sb.ToString(_prevIndex, n - _prevIndex);
                }
                else
                  throw new InvalidOperationException();

                if (e == null)
                  e = new System.Collections.Generic.List<DataParameter>();

                // When w() is false, a named placeholder that already exists in Parameters is not
                // collected.
                int k = FindParameter(Parameters, name);
                if (!this.w() && k != -1 && cParmName != '?')
                  continue;

                // A named placeholder that repeats in the text is collected once and later
                // occurrences reuse that entry, whereas every '?' adds a new one.
                int c = FindParameter(e, name);
                //at the second time parameter will be used if it is declared
                DataParameter p;
                if (c == -1 || cParmName == '?')
                {
                  if (k != -1)
                    p = (DataParameter)((DataParameter)Parameters[k]).Clone();
                  else if (!this.w() && cParmName == '?')
                  {
                    // When w() is false, positional '?' placeholders are matched to Parameters by
                    // order through cnt, cloning the cnt-th entry and giving it the generated name
                    // if it has none.
                    p = (DataParameter)((DataParameter)Parameters[cnt]).Clone();
                    if (p.ParameterName == "")
                      p.ParameterName = name;
                    cnt++;
                  }
                  else
                  {
                    p = (DataParameter)CreateParameter();
                    p.ParameterName = name;
                  }

                  // A name clash within e renames the entry to '?' plus nParam and increments
                  // nParam until the name is unique; with nParam at 4 it tries '?4', then '?5'.
                  while (FindParameter(e, p.ParameterName) != -1)
                  {
                    p.ParameterName = "?" + nParam.ToString();
                    nParam++;
                  }
                  
                  e.Add(p);
                }
                else
                  p = e[c];
              }
            }
            break;
          default:
            break;
        }
        n++;
      }

      // The collected entries are added only after ProcessParamsCollectionReplace, in text order,
      // with e emptied from the front.
      ProcessParamsCollectionReplace();

      if (e != null)
      {
        for (; e.Count > 0; e.RemoveAt(0))
        {
          DataParameter p = e[0];
          Parameters.Add((object)p);
        }
      }
      #endregion

      return sb.ToString();
    }

    /// <summary>
    /// Uses ordinal, case-sensitive string equality and returns the first match's index, or -1 for
    /// no match or a null list.
    /// </summary>
    int FindParameter(System.Collections.IList parameters, string parameter)
    {
      if (parameters == null)
        return -1;
      for (int i = 0; i < parameters.Count; i++)
      {
        DataParameter p = parameters[i] as DataParameter;
        if (p.ParameterName == parameter)
          return i;
      }

      return -1;
    }

    /// <summary>
    /// Creates a clone of this command.
    /// </summary>
    public CommandBase2 CloneCommand()
    {
      return this.CloneCore();
    }

    object ICloneable.Clone()
    {
      return CloneCore();
    }

    /// <summary>
    /// Creates a clone of this command.
    /// </summary>
    protected virtual CommandBase2 CloneCore()
    {
      // Activator.CreateInstance(Type) needs the concrete type to have a public parameterless
      // constructor.
      CommandBase2 tres = (CommandBase2)System.Activator.CreateInstance(GetType());

      // Connection is assigned first, so the copies below override any defaults the connection
      // setter applied.
      tres.Connection = Connection;
      tres.CommandType = CommandType;

      tres.CommandText = this.CommandText;

      tres.CommandTimeout = CommandTimeout;
      // The flags are cleared after copying, so the clone treats these values as defaults that a
      // later connection assignment replaces.
      tres.timeoutChanged = false;

      tres.SetAllowUpdates(GetAllowUpdates());
      tres.allowUpdatesChanged = false;

      tres.SetRowFetchSize(GetRowFetchSize());
      tres.rowFetchSizeChanged = false;

      return tres;
    }

    public override void ResetCommandTimeout()
    {
      // Goes through the setter, which marks the timeout as explicitly set.
      CommandTimeout = CommandBase2.DefaultCommandTimeout;
    }

    protected override bool ShouldSerializeCommandTimeout()
    {
      return CommandTimeout != CommandBase2.DefaultCommandTimeout;
    }

    protected override void AfterCreateConnection()
    {
      _Connection.a((DbCommand)this);
    }
    
    protected override void AfterDestroyConnection()
    {
      _Connection.b((DbCommand)this);
    }

    protected override void BeforeDispose(DbDataReader dr)
    {
      _Connection.a(dr);
    }

    /// <summary>
    /// Gets the value to bind for the parameter; date and time values are converted to universal time unless the connection keeps local time.
    /// </summary>
    private object GetStubValue(DbParameter t)
    {
      // Null and DBNull both bind as null.
      if (t.Value == null || t.Value == DBNull.Value)
        return null;

      if ((t.DbType == DbType.DateTime || t.DbType == DbType.Time))
      {
        // A string value is parsed with DateTime.Parse in the current culture. ToUniversalTime
        // converts Local and Unspecified values, so 12:00 local time at UTC+2 becomes 10:00 UTC.
        DateTime val = (t.Value is DateTime) ? ((DateTime)t.Value) : DateTime.Parse((string)t.Value);
        if (((s)_Connection.j()).t())
          return val;
        else
          return val.ToUniversalTime();
      }
      else
        return t.Value;

    }
    
    private void PrerocessCommand(object oType, bool readOnly)
    {
      // readOnly comes from the connection; when it is set, only statements parsed as SqlSelect or
      // SqlUnion pass.
      bool f = oType is SqlSelect || oType is SqlUnion;

      if (!f)
      {
        if (readOnly)
          throw new InvalidOperationException(Devart.Common.Devart.Data.SqlShim1285591.g.a("Command_ReadonlySource"), null);
      }

    }

    #region Private and Nested Classes

    /// <summary>
    /// StatementContext must be assigned before either method is called; StartExecution assigns it
    /// right after construction.
    /// </summary>
    private sealed class InformationSchemaFilter
    {
      public ProviderConnectionAdapter StatementContext;

      /// <summary>
      /// Used with Any, so null or empty names never count as information-schema objects.
      /// </summary>
      public bool MatchesInformationSchema(string name)
      {
        if (!string.IsNullOrEmpty(name))
          return StatementContext.c().bn0().bot(name);
        return false;
      }

      public bool MatchesAllInformationSchema(string name)
      {
        // Used with All, and unlike the method above it passes every name to bot without an
        // empty-name check.
        return StatementContext.c().bn0().bot(name);
      }
    }

#endregion

  }

  /// <summary>
  /// CommandBase2's execution methods let this exception propagate without wrapping it.
  /// </summary>
  internal class SelectNotExecutableException : System.Exception
  {
    public SelectNotExecutableException() : base("Select statement cannot be directly executed by service.")
    {
    }
  }
}
