/*
 * Holds the command logic shared by the provider: it collects parameters from the text, prepares
 * statements, creates readers and retries execution. ExecuteReaderWithRetry calls BeginExecution
 * and then CreateDataReader. BeginExecution compiles text that names only information-schema
 * objects such as SYS_TABLES and returns null for anything else. CreateDataReader runs a compiled
 * statement against the parameter context, or else builds a request from the raw text. The
 * parameterContext field carries names and types from BeginExecution to the values bound in
 * CreateDataReader, so both must run in that order on the same command. SetCommandText rebuilds
 * Parameters from the markers found in the text.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Text;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1285591;
using System.Linq;
using Devart.Data.BigQuery;
using Devart.Data.Expressions;

namespace Devart.Data
{
  internal abstract class CommandBase : r, ICloneable
  {
    private IConnection connection;
    private FormatContext parameterContext;
    private Devart.Data.Internal.Parser.e lexer;
    private Devart.Data.Internal.Parser.GeneratedParserBase parser;
    /// <summary>
    /// Subclasses wrap the result set in their own reader type; CreateDataReader calls this once
    /// per execution.
    /// </summary>
    internal abstract ReaderBase CreateReader(w resultSet, CommandBehavior behavior);
    protected abstract DbException TranslateException(Exception exception);
    internal CommandBase()
      : 
      base()
    {
      // Each command keeps its own lexer and parser pair and reuses it for every
      // information-schema statement. The default timeout of 60 matches ResetCommandTimeout and
      // ShouldSerializeCommandTimeout.
      lexer = new Devart.Data.Internal.Parser.e();
      parser = new SqlParserTables(lexer);
      CommandTimeout = 60;
    }
    internal CommandBase(string commandText)
      : 
      this()
    {
      CommandText = commandText;
    }
    internal CommandBase(string commandText, IConnection owner)
      : 
      this()
    {
      CommandText = commandText;
      Connection = (DbConnection)owner;
    }
    internal virtual KeyPair BuildStatement(ConnectionContext context, SqlNode node)
    {
      return context.ii(node, false);
    }
    /// <summary>
    /// The getter always returns null and the setter ignores its value, so no transaction is
    /// attached to the command.
    /// </summary>
    protected override DbTransaction DbTransaction
    {
      get
      {
        return null;
      }
      set
      {
      }
    }
    protected override bf GetExecutionContext()
    {
      return connection.t();
    }
    protected override DbConnection DbConnection
    {
      get
      {
        return connection;
      }
      set
      {
        connection = (IConnection)value;
      }
    }
    internal void ResetState()
    {
      q();
    }
    /// <summary>
    /// Returns a compiled statement only when the text mentions an information-schema object and
    /// every source in it is one; otherwise it returns null. Any failure goes through
    /// TranslateException and is passed to j.a with the adapter before it is rethrown.
    /// </summary>
    protected override IDisposable BeginExecution(bool execute, int startRecord, int maxRecords)
    {
      ProviderConnectionAdapter adapter = connection.e();
      string text = x();
      j.a(connection.i().h8(), MonitorTracePoint.BeforeEvent, this, text);
      // When w() is true and z() is false, parameters are extracted again from the current text
      // before the context is built.
      if (w() && !z())
      {
        ExtractParameters(CommandText);
      }
      IDisposable statement = null;
      try
      {
        DbParameterCollection parameters = Parameters;
        // A new context is built for each execution. Names are lowercased, and the lookup in
        // CreateDataReader lowercases too, so case differences still match. Only names and DbTypes
        // are registered here; values are bound later.
        parameterContext = new a5();
        if (parameters != null && parameters.Count > 0)
        {
          for (int index = 0; index < parameters.Count; index++)
          {
            parameterContext.fe(parameters[index].ParameterName.ToLower(), parameters[index].DbType, null);
          }
        }
        if (!string.IsNullOrEmpty(text))
        {
          // This substring test guards the full parse, so text that names none of these objects is
          // never parsed here.
          if (text.IndexOf("SYS_TABLES", StringComparison.OrdinalIgnoreCase) != -1 || text.IndexOf("SYS_COLUMNS", StringComparison.OrdinalIgnoreCase) != -1 || text.IndexOf("SYS_TABLE_CONSTRAINTS", StringComparison.OrdinalIgnoreCase) != -1 || text.IndexOf("SYS_REFERENTIAL_CONSTRAINTS", StringComparison.OrdinalIgnoreCase) != -1 || text.IndexOf("SYS_KEY_COLUMN_USAGE", StringComparison.OrdinalIgnoreCase) != -1)
          {
            SqlNode node = null;
            try
            {
              lexer.b(text);
              if (parser.a(false))
              {
                node = parser.f1();
              }
              else
              {
                throw new InvalidOperationException("You have an error in your SQL syntax: '" + text + "'.");
              }
            }
            catch (Exception parseError)
            {
              throw TranslateException(parseError);
            }
            node = o.a(node, parameterContext, ((s)connection.j()).t());
            string[] sourceNames = ParseNode.a(node);
            if (sourceNames != null)
            {
              // If any source is an information-schema object, all of them must be, so a query
              // joining SYS_TABLES with an ordinary table throws. If no source is one, statement
              // stays null.
              if (sourceNames.Any(delegate(string sourceName)
              {
                return !string.IsNullOrEmpty(sourceName) && adapter.c().bn0().bot(sourceName);
              }))
              {
                if (!sourceNames.All(delegate(string sourceName)
                {
                  return adapter.c().bn0().bot(sourceName);
                }))
                {
                  throw new InvalidOperationException("Statement cannot be executed. Information schema objects must not be used in the same query with other source objects.");
                }
                node = new SqlInformationSchemaStatement(node);
                statement = adapter.c().ii(node, false);
              }
            }
          }
        }
        j.a(connection.i().h8(), MonitorTracePoint.AfterEvent, this, text);
      }
      catch (Exception error)
      {
        error = TranslateException(error);
        j.a(connection.i().h8(), error, adapter);
        throw error;
      }
      return statement;
    }
    protected override DbDataReader CreateDataReader(CommandBehavior behavior, IDisposable statement, int startRecord, int maxRecords)
    {
      ProviderConnectionAdapter adapter = connection.e();
      adapter.c().bn3(CommandTimeout);
      try
      {
        j.a(connection.i().h8(), MonitorTracePoint.BeforeEvent, this, x(), -1);
        w resultSet = null;
        // A KeyPair from BeginExecution runs against the parameter context. Any other statement,
        // including null, turns the text, settings, timeout and parameters into a request run
        // through the adapter's CommandExecutor.
        if (statement is KeyPair)
        {
          DbParameterCollection parameters = Parameters;
          if (parameters != null && parameters.Count > 0)
          {
            for (int index = 0; index < parameters.Count; index++)
            {
              // Values are bound by lowercased name into the entries registered in BeginExecution,
              // after ConvertParameterValue has handled nulls and date-times.
              parameterContext.fd(parameters[index].ParameterName.ToLower()).brt(ConvertParameterValue(parameters[index]));
            }
          }
          KeyPair compiled = (KeyPair)statement;
          b8 mode = b8.a;
          // SchemaOnly makes the compiled statement run with b8.b instead of b8.a.
          if ((behavior & CommandBehavior.SchemaOnly) != 0)
          {
            mode = b8.b;
          }
          resultSet = compiled.bmd(parameterContext, mode);
        }
        else
        {
          string text = x();
          if ((behavior & CommandBehavior.SchemaOnly) != 0)
          {
            // On the text path, SchemaOnly wraps the query so no rows come back while the column
            // shape stays. For example, SELECT a FROM t becomes SELECT * FROM (SELECT a FROM t) AS
            // result LIMIT 0.
            text = string.Format("SELECT * FROM ({0}) AS result LIMIT 0", text);
          }
          Devart.Data.BigQuery.h command = Devart.Data.BigQuery.ae.a(text, (ConnectionSettings)connection.j(), CommandTimeout, (BigQueryParameterCollection)Parameters, true);
          resultSet = new Devart.Data.BigQuery.aa((CommandExecutor)adapter.c(), command);
        }
        ReaderBase reader = CreateReader(resultSet, behavior);
        j.a(connection.i().h8(), MonitorTracePoint.AfterEvent, this, x(), -1);
        return reader;
      }
      catch (Exception error)
      {
        error = TranslateException(error);
        j.a(connection.i().h8(), error, adapter);
        throw error;
      }
    }
    /// <summary>
    /// Loops until a reader is returned. After a failure the execution context is asked what to do:
    /// ba.a rethrows the original exception with its stack intact, and any other answer runs
    /// BeginExecution and CreateDataReader again. The statement from BeginExecution is disposed
    /// after the reader has been created and registered.
    /// </summary>
    protected override DbDataReader ExecuteReaderWithRetry(CommandBehavior behavior, int startRecord, int maxRecords)
    {
      i.a(Connection);
      using (GetExecutionContext().bji(true))
      {
        while (true)
        {
          try
          {
            using (IDisposable statement = BeginExecution(true, startRecord, maxRecords))
            {
              DbDataReader reader = CreateDataReader(behavior, statement, startRecord, maxRecords);
              RegisterReader(reader);
              return reader;
            }
          }
          catch (Exception error)
          {
            ba action = GetExecutionContext().bjj(this, bb.b, ba.b, error);
            if (action == ba.a)
            {
              throw;
            }
          }
        }
      }
    }
    protected override string TransformText(string text)
    {
      return null;
    }
    protected override void OnTextChanged(string text)
    {
    }
    /// <summary>
    /// Saves the value of w(), calls b(true) for the duration of base.Prepare, then passes the
    /// saved value back to b.
    /// </summary>
    public override void Prepare()
    {
      bool previous = w();
      b(true);
      base.Prepare();
      b(previous);
    }
    protected override void SetCommandText(string text)
    {
      ExtractParameters(text);
    }
    /// <summary>
    /// Scans the text once to collect parameter markers, skipping comments, quoted strings and
    /// quoted names. A newline ends a line comment; a backslash-escaped quote is not
    /// recognised, so it toggles string state.
    /// </summary>
    private string ExtractParameters(string text)
    {
      // The builder is only read, so the returned text equals the input. A null text gives length
      // 0 and no parameters.
      StringBuilder builder = new StringBuilder(text);
      bool inLineComment = false;
      bool inBlockComment = false;
      bool inString = false;
      bool inQuotedName = false;
      int position = 0;
      int nameStart = 0;
      int length = (text != null) ? text.Length : 0;
      List<DataParameter> found = null;
      int counter = 0;
      string name = "";
      // positionalIndex walks the existing Parameters in order as unnamed ? markers are matched to
      // them.
      int positionalIndex = 0;
      while (position < length)
      {
        char current = builder[position];
        switch (current)
        {
          // Only a newline ends a line comment; a tab changes no state.
          case '\t':
          case '\n':
          {
            if (current == '\n')
            {
              inLineComment = false;
            }
            break;
          }
          // Double quotes and backquotes share one toggle, so a name opened with one is closed by
          // either.
          case '"':
          case '`':
          {
            if (!inLineComment && !inBlockComment && !inString)
            {
              inQuotedName = !inQuotedName;
            }
            break;
          }
          case '-':
          {
            if (!inBlockComment && !inString && !inQuotedName)
            {
              // Reads one character ahead when the text has one.
              if (position + 1 < length && builder[position + 1] == '-')
              {
                inLineComment = true;
              }
            }
            break;
          }
          case '/':
          {
            if (!inLineComment && !inString && !inQuotedName)
            {
              if (builder[position + 1] == '*')
              {
                inBlockComment = true;
              }
            }
            break;
          }
          case '\'':
          {
            if (!inLineComment && !inBlockComment && !inQuotedName)
            {
              inString = !inString;
            }
            break;
          }
          case '*':
          {
            if (!inLineComment && !inString && !inQuotedName && inBlockComment)
            {
              if (builder[position + 1] == '/')
              {
                inBlockComment = false;
              }
            }
            break;
          }
          case '$':
          case ':':
          case '?':
          case '@':
          {
            if (inLineComment || inBlockComment || inString || inQuotedName)
            {
              break;
            }
            // The name runs from the character after the marker and stops at the first character
            // that is not an ASCII letter, digit or underscore.
            nameStart = ++position;
            for (; position < length; ++position)
            {
              char symbol = builder[position];
              if (!((symbol >= '0' && symbol <= '9') || (symbol >= 'A' && symbol <= 'Z') || (symbol >= 'a' && symbol <= 'z') || symbol == '_'))
              {
                break;
              }
            }
            // A bare : or @ with no name is not a parameter. A bare $ or ? still counts, so "WHERE
            // a = ?" yields a positional parameter.
            if (position <= nameStart && current != '$' && current != '?')
            {
              break;
            }
            ++counter;
            // ":id" gives "id", while "@id" and "$id" keep their marker. For ?, text after the
            // marker that i.f rejects is replaced by the running count, so the second marker in
            // the text gives "?2".
            switch (current)
            {
              case ':':
                name = builder.ToString(nameStart, position - nameStart);
                break;
              case '$':
              case '@':
                name = builder.ToString(nameStart - 1, position - nameStart + 1);
                break;
              case '?':
                name = builder.ToString(nameStart, position - nameStart);
                if (!i.f(name))
                {
                  name = "?" + counter;
                }
                else
                {
                  name = "?" + name;
                }
                break;
            }
            if (found == null)
            {
              found = new List<DataParameter>();
            }
            int existingIndex = IndexOfParameter(Parameters, name);
            // When w() is false, a named marker that already exists in Parameters is skipped and
            // scanning resumes from the current character. ? markers are never skipped here.
            if (!w() && existingIndex != -1 && current != '?')
            {
              continue;
            }
            int foundIndex = IndexOfParameter(found, name);
            // A named marker repeated in the text adds one parameter, while every ? marker adds
            // its own.
            if (foundIndex == -1 || current == '?')
            {
              DataParameter parameter;
              // An existing parameter is cloned so its value and type carry over. When w() is
              // false, an unmatched ? takes the next existing parameter in order and is named if
              // it has no name. Otherwise a new parameter is created.
              if (existingIndex != -1)
              {
                parameter = (DataParameter)((DataParameter)Parameters[existingIndex]).Clone();
              }
              else if (!w() && current == '?')
              {
                parameter = (DataParameter)((DataParameter)Parameters[positionalIndex]).Clone();
                if (parameter.ParameterName == "")
                {
                  parameter.ParameterName = name;
                }

                positionalIndex++;
              }
              else
              {
                parameter = (DataParameter)CreateParameter();
                parameter.ParameterName = name;
              }

              // A name clash in the found list is settled by renaming to ? plus the counter until
              // it is unique. For example, with "?3" already found and a counter of 3, the name
              // tries "?3" and then "?4".
              while (true)
              {
                if (IndexOfParameter(found, parameter.ParameterName) == -1)
                {
                  break;
                }

                parameter.ParameterName = "?" + counter.ToString();
                counter++;
              }

              found.Add(parameter);
            }
            break;
          }
          default:
          {
            break;
          }
        }

        ++position;
      }

      g3();
      if (found != null)
      {
        // Found parameters are appended to Parameters in the order they appear in the text.
        while (found.Count > 0)
        {
          DataParameter parameter = found[0];
          found.RemoveAt(0);
          Parameters.Add(parameter);
        }
      }

      return builder.ToString();
    }
    /// <summary>
    /// Names are compared case-sensitively, and a null list counts as not found.
    /// </summary>
    private int IndexOfParameter(IList list, string name)
    {
      if (list == null) return -1;
      for (int index = 0; index < list.Count; index++) 
      {
        DataParameter parameter = (DataParameter)list[index];
        if (parameter.ParameterName == name) return index;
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
    /// Activator.CreateInstance needs a public parameterless constructor on the runtime type.
    /// Connection, type, text and timeout are copied, but Parameters are not.
    /// </summary>
    protected virtual CommandBase CreateCopy()
    {
      CommandBase copy = (CommandBase)Activator.CreateInstance(GetType());
      copy.Connection = Connection;
      copy.CommandType = CommandType;
      copy.CommandText = CommandText;
      copy.CommandTimeout = CommandTimeout;
      return copy;
    }
    public override void ResetCommandTimeout()
    {
      CommandTimeout = 60;
    }
    protected override bool ShouldSerializeCommandTimeout()
    {
      return CommandTimeout != 60;
    }
    protected override void NotifyExecuting()
    {
      connection.a(this);
    }
    protected override void NotifyExecuted()
    {
      connection.b(this);
    }
    protected override void RegisterReader(DbDataReader reader)
    {
      connection.a(reader);
    }
    private bool HasConnection()
    {
      return Connection != null;
    }
    /// <summary>
    /// Null and DBNull both become null. For DateTime and Time parameters a TimeSpan passes through
    /// and a string is parsed with DateTime.Parse. The result is returned unchanged when t() on the
    /// connection settings is true and goes through ToUniversalTime otherwise, so a Local 10:00 at
    /// UTC+2 becomes 08:00 UTC.
    /// </summary>
    private object ConvertParameterValue(DbParameter parameter)
    {
      if (parameter.Value == null || parameter.Value == (object)DBNull.Value)
      {
        return null;
      }

      if (parameter.DbType == DbType.DateTime || parameter.DbType == DbType.Time)
      {
        if (parameter.Value is TimeSpan)
        {
          return parameter.Value;
        }
        DateTime value = parameter.Value is DateTime ? (DateTime)parameter.Value : DateTime.Parse((string)parameter.Value);
        if (((s)connection.j()).t())
        {
          return value;
        }
        else
        {
          return value.ToUniversalTime();
        }
      }

      return parameter.Value;
    }
  }
}
namespace Devart.Common.Devart.Data.SqlShim1285591
{
  /// <summary>
  /// Resolves the description lazily on its first read. The text passed in is used as a resource
  /// key, looked up first in the common resources and then in the strings resources. It is replaced
  /// only when a lookup finds it; otherwise the key itself is returned.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class LocalizedDescriptionAttribute : DescriptionAttribute
  {
    private static bool initialized = false;
    private static ResourceManager stringsResources;
    private static ResourceManager commonResources;
    private bool resolved;
    public LocalizedDescriptionAttribute(string description)
      : 
      base(description)
    {
      // The resource managers are static and created once per process, and only for resources
      // present in the assembly. A missing resource leaves its manager null.
      if (!initialized) {
        Assembly assembly = Assembly.GetExecutingAssembly();
        if (assembly.GetManifestResourceInfo("Devart.Data.Strings.resources") != null)
        {
          stringsResources = new ResourceManager("Devart.Data.Strings", assembly);
        }
        if (assembly.GetManifestResourceInfo("Devart.Data.Common.resources") != null)
        {
          commonResources = new ResourceManager("Devart.Data.Common", assembly);
        }
        initialized = true;
      }
    }
    public override string Description
    {
      get
      {
        if (!resolved)
        {
          // resolved is set before the lookup, so later reads skip the lookup even when nothing
          // was found.
          resolved = true;
          string text = null;
          if (commonResources != null)
          {
            text = commonResources.GetString(base.Description);
          }

          if (text == null && stringsResources != null)
          {
            text = stringsResources.GetString(base.Description);
          }

          if (text != null)
          {
            DescriptionValue = text;
          }
        }

        return base.Description;
      }
    }
  }
}
