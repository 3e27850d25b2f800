using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The provider's public command, which no file holds; written from 097's callers (OracleQueue,
  /// ILoaderStrategy, OracleDataTable, OracleProviderFactory: new OracleCommand(text, connection),
  /// Parameters, ExecuteNonQuery, ExecuteReader) on 000_Core's CommandBase. Its binds are found in the text as
  /// OracleStatement.Prepare finds them (":name" outside literals and comments, a quoted name keeps its case,
  /// others are upper-cased, none in a CREATE statement, ":=" is no bind) to make their parameters when
  /// ParameterCheck is on; a stored procedure is called from an anonymous block. Running it is 097's
  /// OracleStatement's (OracleCommand.Statement.cs, which binds the parameters by name).
  /// </summary>
  internal partial class OracleCommand : Devart.Common.CommandBase, ICloneable
  {
    private OracleConnection connection;
    private DbTransaction transaction;
    private readonly OracleParameterCollection parameters;

    public OracleCommand()
    {
      parameters = new OracleParameterCollection(this);
    }

    public OracleCommand(string commandText) : this()
    {
      CommandText = commandText;
    }

    public OracleCommand(string commandText, OracleConnection connection) : this(commandText)
    {
      this.connection = connection;
    }

    public override string CommandText
    {
      get { return base.CommandText; }
      set
      {
        base.CommandText = value;
        if (ParameterCheck && CommandType == CommandType.Text)
          ResolveParameters(base.CommandText);
      }
    }

    public new OracleConnection Connection
    {
      get { return connection; }
      set
      {
        CancelIfNeeded();
        connection = value;
      }
    }

    protected override DbConnection DbConnection
    {
      get { return connection; }
      set { Connection = (OracleConnection)value; }
    }

    public new OracleParameterCollection Parameters
    {
      get { return parameters; }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return parameters; }
    }

    protected override DbTransaction DbTransaction
    {
      get { return transaction; }
      set { transaction = value; }
    }

    public new OracleParameter CreateParameter()
    {
      OracleParameter parameter = new OracleParameter();
      FillPrototype(parameter);
      return parameter;
    }

    protected override DbParameter CreateDbParameter()
    {
      return CreateParameter();
    }

    public new OracleDataReader ExecuteReader()
    {
      return (OracleDataReader)ExecuteDbDataReader(CommandBehavior.Default);
    }

    public new OracleDataReader ExecuteReader(CommandBehavior behavior)
    {
      return (OracleDataReader)ExecuteDbDataReader(behavior);
    }

    public override void Cancel()
    {
    }

    internal void OnParametersChanged()
    {
      OnReset();
    }

    /// <summary>
    /// The binds of a text in their order, each name once. A quoted name keeps its case, others are
    /// upper-cased; literals, quoted identifiers and comments are skipped, and a CREATE statement has none.
    /// </summary>
    internal static List<string> GetBindNames(string text)
    {
      List<string> names = new List<string>();
      if (text == null || text.TrimStart().StartsWith("CREATE", StringComparison.OrdinalIgnoreCase))
        return names;
      int i = 0;
      while (i < text.Length)
      {
        char c = text[i];
        if (c == '\'' || c == '"')
          i = text.IndexOf(c, i + 1) < 0 ? text.Length : text.IndexOf(c, i + 1) + 1;
        else if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
          i = text.IndexOf('\n', i) < 0 ? text.Length : text.IndexOf('\n', i);
        else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
          i = text.IndexOf("*/", i + 2, StringComparison.Ordinal) < 0 ? text.Length : text.IndexOf("*/", i + 2, StringComparison.Ordinal) + 2;
        else if (c == ':' && i + 1 < text.Length && text[i + 1] == '"' && text.IndexOf('"', i + 2) > 0)
        {
          int end = text.IndexOf('"', i + 2);
          Add(names, text.Substring(i + 2, end - i - 2));
          i = end + 1;
        }
        else if (c == ':' && i + 1 < text.Length && (char.IsLetterOrDigit(text[i + 1]) || text[i + 1] == '_'))
        {
          int end = i + 1;
          while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_' || text[end] == '$' || text[end] == '#'))
            end++;
          Add(names, text.Substring(i + 1, end - i - 1).ToUpper(CultureInfo.InvariantCulture));
          i = end;
        }
        else
          i++;
      }
      return names;
    }

    private static void Add(List<string> names, string name)
    {
      if (!names.Contains(name))
        names.Add(name);
    }

    private static string NameOf(DbParameter parameter)
    {
      string name = parameter.ParameterName ?? string.Empty;
      return name.StartsWith(":") ? name.Substring(1) : name;
    }

    /// <summary>A parameter for each bind of the text that has none yet.</summary>
    protected override void ResolveParameters(string text)
    {
      foreach (string name in GetBindNames(text))
        if (parameters.IndexOf(name) < 0 && parameters.IndexOf(":" + name) < 0)
          parameters.Add(new OracleParameter(name, (object)null));
    }

    /// <summary>begin [:result :=] name(:p1, :p2); end; with the parameters in their order, the return value first.</summary>
    protected override string BuildFunctionCallText(string text)
    {
      StringBuilder call = new StringBuilder("begin ");
      List<string> arguments = new List<string>();
      foreach (OracleParameter parameter in parameters)
      {
        if (parameter.Direction == ParameterDirection.ReturnValue)
          call.Append(':').Append(NameOf(parameter)).Append(" := ");
        else
          arguments.Add(":" + NameOf(parameter));
      }
      call.Append(text);
      if (arguments.Count != 0)
        call.Append('(').Append(string.Join(", ", arguments.ToArray())).Append(')');
      return call.Append("; end;").ToString();
    }

    /// <summary>A routine's parameters are described by the server (OracleSession.DescribeObject).</summary>
    protected override void DeriveParametersFromFunction(string text)
    {
      if (connection == null || connection.State != ConnectionState.Open)
        throw new InvalidOperationException("Connection must be opened.");
      bool described = false;
      DescribeParameters(text, ref described);
      if (!described)
        throw new NotSupportedException("The session's describe (OracleSession) is not built.");
    }

    /// <summary>The routine's parameters from the session's describe (OracleCommand.Statement.cs, built with 097).</summary>
    partial void DescribeParameters(string text, ref bool described);

    protected override void OnExecuteStarted()
    {
    }

    protected override void OnExecuteFinished()
    {
    }

    /// <summary>The statement prepared, bound and run (OracleCommand.Statement.cs, built with 097).</summary>
    partial void BeginStatement(ref IDisposable statement);

    /// <summary>The rows and output parameters of the statement run (OracleCommand.Statement.cs).</summary>
    partial void ReadStatement(IDisposable statement, CommandBehavior behavior, ref DbDataReader reader);

    protected override IDisposable BeginExecuteCore(bool referencable, int firstResult, int maxResults)
    {
      IDisposable statement = null;
      BeginStatement(ref statement);
      return statement ?? throw new NotSupportedException("The statement (OracleStatement) is not built.");
    }

    protected override DbDataReader ExecuteReaderCore(CommandBehavior behavior, IDisposable queueItem, int firstResult, int maxResults)
    {
      DbDataReader reader = null;
      ReadStatement(queueItem, behavior, ref reader);
      return reader ?? throw new NotSupportedException("The statement (OracleStatement) is not built.");
    }

    protected override void OnReaderReady(DbDataReader reader)
    {
    }

    protected override void ClearParameterState()
    {
    }

    protected override CommandHandle GetCommandHandle()
    {
      return null;
    }

    public object Clone()
    {
      OracleCommand copy = new OracleCommand(CommandText, connection);
      copy.CommandType = CommandType;
      copy.CommandTimeout = CommandTimeout;
      foreach (OracleParameter parameter in parameters)
        copy.parameters.Add(parameter.Clone());
      return copy;
    }
  }
}
