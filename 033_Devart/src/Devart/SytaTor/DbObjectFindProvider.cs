/*
 * Searches a database connection for text, either in the DDL of schema objects or in table data,
 * and reports each hit to a results list. Callers set FindWhat, NameFilter, FindOptions and
 * ConnectionSupport, then SearchOperation turns those inputs into a regex for object names, a
 * regex for the searched text and a SQL LIKE pattern. In full-text mode FullTextSearch scans
 * generated DDL line by line; LookForData instead filters table rows on the server and re-checks
 * each column locally. Hits are passed to the AddResultItem handlers through synchronizeInvoke,
 * and OperationStart and OperationStop bracket the run. Subclasses supply the object types and
 * databases and may override the column-type filter, the LIKE condition, the schema query and the
 * first-line correction.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using System.Threading;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

using Devart.Shell;
using Devart.Shell.Utils;

using Devart.SytaTor.Data.SqlServer;
using Devart.SytaTor.Data.Interfaces;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;

using System.Text;

namespace Devart.SytaTor
{
  public abstract class DbObjectFindProvider : IDbObjectFindProvider
  {
    /// <summary>
    /// Handlers are kept in the private operationStart field and raised by DoOperationStart.
    /// </summary>
    public event EventHandler OperationStart
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      add
      {
        operationStart = (EventHandler)Delegate.Combine(operationStart, value);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      remove
      {
        operationStart = (EventHandler)Delegate.Remove(operationStart, value);
      }
    }

    /// <summary>
    /// The bool argument raised by DoOperationStop tells handlers whether cancellation had been
    /// requested when the operation completed.
    /// </summary>
    public event EventHandler<Devart.Shell.EventArgs<bool>> OperationStop
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      add
      {
        operationStop = (EventHandler<Devart.Shell.EventArgs<bool>>)Delegate.Combine(operationStop, value);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      remove
      {
        operationStop = (EventHandler<Devart.Shell.EventArgs<bool>>)Delegate.Remove(operationStop, value);
      }
    }

    /// <summary>
    /// Each handler receives one FindObjectResult per hit, built by the AddResult overloads.
    /// </summary>
    public event DelegateAddItem AddResultItem
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      add
      {
        addResultItem = (DelegateAddItem)Delegate.Combine(addResultItem, value);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      remove
      {
        addResultItem = (DelegateAddItem)Delegate.Remove(addResultItem, value);
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected DbObjectFindProvider()
    {
    }

    /// <summary>
    /// Looks up the results tool window the first time it is needed and caches its hosted control.
    /// If the window is missing or the lookup throws InvalidOperationException, null is returned
    /// and the lookup is retried on the next access. FullTextSearch uses null to choose between
    /// reporting hits one by one and grouping them per object.
    /// </summary>
    protected IFindObjectResultsControl ResultsControl
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        if (findObjectResultsControl == null)
        {
          try
          {
            var toolWindow = ServiceManager.Windows.FindToolWindow(WindowIds.ToolWindowIds.FindObjectResults);
            if (toolWindow != null)
            {
              findObjectResultsControl = (IFindObjectResultsControl)toolWindow.HostedControl;
            }
          }
          catch (InvalidOperationException)
          {
          }
        }
        return findObjectResultsControl;
      }
    }

    /// <summary>
    /// Resolves a code formatter from the container of the current provider on first use and caches
    /// it. A later change of ConnectionSupport does not replace the cached formatter.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    ICodeFormatter Formatter()
    {
      if (formatter == null)
      {
        IIocContainer container = ServiceManager.GetContainer(ConnectionSupport.Provider);
        formatter = container.Resolve<IDbLanguageService>().CreateFormatter();
      }
      return formatter;
    }

    /// <summary>
    /// The setter unsubscribes from the previous connection's Closing event before subscribing to
    /// the new one, so only the current connection can cancel a running search.
    /// </summary>
    public IDataConnectionSupport ConnectionSupport
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return connectionSupport; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set
      {
        if (connectionSupport != null)
        {
          connectionSupport.Closing -= new EventHandler(SQLServer_Connection_Closing);
        }
        connectionSupport = value;
        connectionSupport.Closing += new EventHandler(SQLServer_Connection_Closing);
      }
    }

    /// <summary>
    /// Closing the connection cancels a search that is still running; an operation that has already
    /// finished is left alone.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void SQLServer_Connection_Closing(object sender, EventArgs e)
    {
      if (operation != null && !operation.IsDone)
      {
        operation.Cancel();
      }
    }

    /// <summary>
    /// Setting the text clears both derived data patterns, so they stay empty until SearchOperation
    /// rebuilds them from the new value.
    /// </summary>
    public string FindWhat
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return findWhat; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set
      {
        findWhat = value;
        dataSearchPattern = String.Empty;
        dataSearchPatternConverted = String.Empty;
      }
    }

    /// <summary>
    /// Setting the filter clears objectSearchPattern for the same reason; SearchOperation
    /// recomputes it.
    /// </summary>
    public string NameFilter
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return nameFilter; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set
      {
        nameFilter = value;
        objectSearchPattern = String.Empty;
      }
    }

    public string[] OwnerObjects
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return ownerObjects; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set { ownerObjects = value; }
    }

    public FindOptions FindOptions
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return options; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set { options = value; }
    }

    public List<string> FindTypes
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return findTypes; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set { findTypes = value; }
    }

    /// <summary>
    /// Returns null unless a subclass groups type names.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string GetTypeGroupName(string typeName)
    {
      return null;
    }

    public abstract List<string> GetSearchObjectTypes(ObjectSearchMode mode);

    /// <returns>Databases</returns>
    public abstract string[] GetAvailableDatabases();

    /// <summary>
    /// Stops both kinds of work: a DDL generation in progress is aborted and the async operation is
    /// asked to cancel. Each call is skipped when its object has not been created yet.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void CancelOperation()
    {
      if (ddlGenerator != null)
      {
        ddlGenerator.Abort();
      }
      if (operation != null)
      {
        operation.Cancel();
      }
    }

    /// <summary>
    /// Must run before FullTextSearch or LookForData, since both read the patterns built here. It
    /// also prepares the DDL generator that FullTextSearch depends on.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void SearchOperation()
    {
      objectSearchPattern = nameFilter;
      dataSearchPattern = findWhat;

      // A filter made only of asterisks, or an empty filter, matches every name. For example "**"
      // trims to "" and becomes "^.*$".
      if (nameFilter.Trim(new char[] { '*' }) == String.Empty)
      {
        objectSearchPattern = "^.*$";
      }
      else if (operation.SearchMode == ObjectSearchMode.Regular)
      {
        // In Regular mode the user's wildcard and whole-word options apply to the name filter. In
        // other modes wildcard handling is switched on and whole-word matching is used only when
        // the filter itself contains a wildcard.
        objectSearchPattern = MiscUtils.GetRegexpPattern(objectSearchPattern, FindOptions.UseWildCards, FindOptions.MatchWholeWord, true);
      }
      else
      {
        bool useWildCardPattern = MiscUtils.WildCardExist(objectSearchPattern);
        objectSearchPattern = MiscUtils.GetRegexpPattern(objectSearchPattern, true, useWildCardPattern, true);
      }

      // toUpper
      if (!FindOptions.MatchCase)
      {
        // Uppercasing the text here pairs with GetSubCondition, which wraps the column in UPPER()
        // when MatchCase is off, so the SQL comparison becomes case-insensitive.
        dataSearchPattern = dataSearchPattern.ToUpper();
      }

      // The SQL form feeds the LIKE conditions in LookForData. It is built before the next line
      // replaces dataSearchPattern with its regex form.
      dataSearchPatternConverted = MiscUtils.GetSqlPattern(dataSearchPattern, FindOptions.UseWildCards, false);
      dataSearchPattern = MiscUtils.GetRegexpPattern(dataSearchPattern, FindOptions.UseWildCards, FindOptions.MatchWholeWord, true);

      if (operation.SearchMode == ObjectSearchMode.FullText)
      {
        GenerateDdl();
      }
    }

    /// <summary>
    /// Creates the generator once per provider, with default error handling and dependency analysis
    /// turned off. It then attaches the current connection on every call.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void GenerateDdl()
    {
      if (ddlGenerator == null)
      {
        IIocContainer container = ServiceManager.GetContainer(ConnectionSupport.Provider);
        ddlGenerator = container.Resolve<IDdlGenerator>();
        ddlGenerator.UseDefaultErrorHandler = false;
        ddlGenerator.AnalyseDependencies = false;
        ddlGenerator.Error += new EventHandler<DbObjectErrorEventArgs>(ddlGenerator_Error);
      }

      ddlGenerator.ConnectionSupport = connectionSupport;
    }

    /// <summary>
    /// Generates DDL for the selected objects and runs dataSearchPattern over every line of it. The
    /// handler is attached only for the duration of GenerateDdl, and the finally block detaches it
    /// and clears the generator's object info so handlers do not pile up across searches.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void FullTextSearch()
    {
      ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(connectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();

      EventHandler<ObjectDdlGeneratedEventArgs> ddlGenerated =
          delegate(object sender, ObjectDdlGeneratedEventArgs e)
          {
            // Throwing here is what stops the generator from inside its callback. The throw
            // propagates out of GenerateDdl after the finally block runs.
            if (operation.CancelRequested)
            {
              throw new OperationCanceledException();
            }

            // Events without an object name carry nothing that could be reported.
            if (String.IsNullOrEmpty(e.Name))
            {
              return;
            }

            string ddl = e.Ddl;
            int line = 0;
            char[] lineSeparators = new char[] { '\n' };
            char[] trim = new char[] { '\n', '\r', '\0', ' ', ',' };

            Match m;

            string ddlString = String.Empty;
            RegexOptions regexOptions = RegexOptions.None;

            if (!FindOptions.MatchCase)
            {
              regexOptions |= RegexOptions.IgnoreCase;
            }

            ddl = PopulateDdl(e.DbObject, ddl);

            List<Tuple<int, string>> matches =
                new List<Tuple<int, string>>();
            foreach (string ddlStr in ddl.Split(lineSeparators))
            {
              // Line numbers are 1-based because line is incremented before matching. Only the
              // first line is passed through GetCorrectedFirstDdlString.
              ddlString = line == 0 ? GetCorrectedFirstDdlString(ddlStr, e.ObjectType) : ddlStr;

              line++;

              // Every match on a line produces its own hit, so a line containing the text twice is
              // reported twice. Matching runs on the trimmed line, and trimming removes newline,
              // carriage return, NUL, spaces and commas from both ends.
              for (m = Regex.Match(ddlString.Trim(trim), dataSearchPattern, regexOptions); m.Success; m = m.NextMatch())
              {
                if (operation.CancelRequested)
                {
                  return;
                }
                // When the results window is available, each hit is sent immediately with its
                // trimmed line. Otherwise hits are collected and sent once per object, below, with
                // the status bar updated at that point.
                if (ResultsControl != null)
                {
                  DbObjectInfo objectInfo = new DbObjectInfo(e.Owner, e.Schema, e.Name, e.ObjectType,
                      null, null, nameConverter);
                  AddResult(objectInfo, line, ddlString.Trim(trim));
                }
                else
                {
                  matches.Add(new Tuple<int, string>(line, ddlString));
                }
              }
            }
            if (matches.Count > 0)
            {
              operation.StatusBarText(e.Owner, e.Name, true);

              DbObjectInfo objectInfo = new DbObjectInfo(e.Owner, e.Schema, e.Name, e.ObjectType, null, null, nameConverter);
              AddResult(objectInfo, matches);
            }
          };

      ddlGenerator.ObjectDdlGenerated += ddlGenerated;
      try
      {
        ddlGenerator.GenerateDdl();
      }
      finally
      {
        ddlGenerator.ObjectDdlGenerated -= ddlGenerated;
        ddlGenerator.ClearObjectInfo();
      }
    }

    /// <summary>
    /// Source objects keep their DDL as is. Other objects first have leading control characters
    /// skipped, so "\r\nCREATE TABLE ..." starts at "C" with skipChars = 2, and are then
    /// reformatted by the shared formatter.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private string PopulateDdl(IDbObject dbObject, string ddl)
    {
      if ((dbObject is DbSourceObject) == false)
      {
        int skipChars = 0;

        while (skipChars < ddl.Length && Char.IsControl(ddl[skipChars]))
        {
          skipChars++;
        }

        ddl = Formatter().FormatText(ddl.Substring(skipChars));
      }

      return ddl;
    }

    /// <summary>
    /// True only when the first regex match covers the entire string. For example, pattern "ab" on
    /// "abc" matches with length 2, which is not 3, so the result is false.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected bool IsMatch(string s, string searchPattern, bool ignoreCase)
    {
      Match m;

      if (ignoreCase)
      {
        m = Regex.Match(s, searchPattern, RegexOptions.IgnoreCase);
      }
      else
      {
        m = Regex.Match(s, searchPattern);
      }
      return m.Success && m.Length == s.Length;
    }

    /// <summary>
    /// Subclasses can rewrite the first DDL line of an object type before it is searched; the base
    /// returns the line unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual string GetCorrectedFirstDdlString(string str, string type)
    {
      return str;
    }

    /// <summary>
    /// Searches one table's rows for the text. The server is asked for rows where any searchable
    /// column is LIKE dataSearchPatternConverted, then every column value in the returned rows is
    /// re-matched with the regex to find which columns hit. Non-fatal errors end the search of this
    /// table quietly, while errors the connection reports as fatal are rethrown.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void LookForData(DbObjectInfo info)
    {
      string where;
      IDataReader reader = null;
      DataTable schemaTable = null;

      try
      {
        // Any object whose full name contains "xml", in any letter case, is skipped.
        if (operation.CancelRequested ||
            (info.FullName.ToLower().IndexOf("xml") >= 0)) //XmlType is not searched.
        {
          return;
        }
        schemaTable = QueryHelper.GetSchemaTable(ConnectionSupport, GetSchemaTableQuery(info.FullName));
      }
      catch (Exception exception)
      {
        if (ConnectionSupport.IsFatalError(exception))
        {
          throw;
        }
        return;
      }
      where = GenerateWhereClause(dataSearchPatternConverted, schemaTable.Rows, schemaTable.Columns.IndexOf("ColumnName"));
      // An empty clause means no column passed CheckColumnType, so the table is not queried at
      // all.
      if (where == String.Empty) return;

      try
      {
        if (operation.CancelRequested)
        {
          return;
        }

        reader = QueryHelper.ExecuteReader(operation.Command, String.Format("SELECT * FROM {0}", info.FullName) + where, ConnectionSupport.ServerInformation);
        if (reader == null || operation.CancelRequested)
        {
          return;
        }

        // The reader's own schema replaces the earlier one so that schema row i describes field i
        // of this result set.
        schemaTable = reader.GetSchemaTable();
        int lineNumber = 0;
        while (reader.Read())
        {
          bool isMatched = false;
          string columnName = String.Empty;
          string cond = String.Empty;
          string dataText = String.Empty;

          for (int i = 0; i < reader.FieldCount; i++)
          {
            //For Saving Memory
            dataText = String.Empty;

            if (operation.CancelRequested)
            {
              return;
            }

            // The column type is checked again here so that only columns eligible for the WHERE
            // clause are regex-matched.
            if (reader.GetValue(i) != null &&
                CheckColumnType(Convert.ToInt32(schemaTable.Rows[i]["ProviderType"])))
            {
              dataText = ConvertData(reader, i);
              RegexOptions regexOptions = RegexOptions.Multiline;
              if (!FindOptions.MatchCase)
              {
                regexOptions |= RegexOptions.IgnoreCase;
              }
              Match m = Regex.Match(dataText, dataSearchPattern, regexOptions);
              if (m.Success)
              {
                columnName = schemaTable.Rows[i]["ColumnName"].ToString();
                // The reported condition is the same LIKE expression used in the query, rebuilt
                // for this one column.
                cond = String.Format(GetSubCondition(Convert.ToInt32(schemaTable.Rows[i]["ProviderType"])),
                    info.NameConverter.Validate(columnName, ValidateOptions.AutoQuote), dataSearchPatternConverted);

                if (operation.CancelRequested)
                {
                  return;
                }

                operation.StatusBarText(info.Database, info.Name, true);
                DbObjectInfo objectInfo = new DbObjectInfo(info.Database, info.Schema, columnName, "Column", info.Name, info.DbType, info.NameConverter);
                AddResult(objectInfo, lineNumber, cond, dataText);
                isMatched = true;
              }
            }
          }
          // lineNumber counts matching rows from 0. All hits in one row share the same number, and
          // it advances only after a row that had at least one hit.
          if (isMatched)
          {
            lineNumber++;
          }
          if (operation.CancelRequested)
          {
            return;
          }
        }
      }
      catch (Exception exception)
      {
        if (ConnectionSupport.IsFatalError(exception))
        {
          throw;
        }
        return;
      }
      finally
      {
        // The reader is closed on every exit path, including cancellation and swallowed errors.
        if (reader != null)
        {
          reader.Close();
        }
      }
    }

    /// <summary>
    /// Byte arrays are decoded as text with the system default encoding so the regex can run on
    /// them. Other values go through Convert.ToString, which turns DBNull into an empty string.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    string ConvertData(IDataReader reader, int i)
    {
      object value = reader.GetValue(i);
      if (!Convert.IsDBNull(value) && value is byte[])
      {
        return System.Text.Encoding.Default.GetString(value as byte[]);
      }

      return Convert.ToString(value);
    }

    /// <summary>
    /// Builds an "owner in (...)" list from the databases, each passed through DoubleStringQuote
    /// and wrapped in single quotes. For ["a","b"] the result is "owner in ('a', 'b')". An empty
    /// string is returned when no databases are given or when CheckAllOwners is set.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected string GetSchemaSearchString(string owner, string[] dataBases, ISchemaObjectNameConverter nameConverter)
    {
      bool listOpened = false;
      StringBuilder searchString = new StringBuilder();
      String schemaSearchString = String.Empty;

      if (dataBases != null && dataBases.Length > 0 && !FindOptions.CheckAllOwners)
      {
        listOpened = false;
        foreach (String database in dataBases)
        {
          // The first call opens the list and later calls only append ", " and the item; the
          // closing parenthesis is added below.
          searchString.Append(GetObjectSearchString(ref listOpened, owner, string.Format(CultureInfo.InvariantCulture, "{0}{1}{0}", "'", nameConverter.DoubleStringQuote(database))));
        }
      }

      schemaSearchString = searchString.ToString();
      if (schemaSearchString != String.Empty)
      {
        schemaSearchString += ")";
      }

      return schemaSearchString;
    }

    /// <summary>
    /// Returns only the piece to append: the opening "field in (meaning" on the first call, then ",
    /// meaning". The ref flag tracks which piece is due.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected string GetObjectSearchString(ref bool listOpened, string field, string meaning)
    {
      String condition = String.Empty;

      if (listOpened == false)
      {
        listOpened = true;
        condition = field + " in (" + meaning;
      }
      else
      {
        condition += ", " + meaning;
      }
      return condition;
    }

    /// <summary>
    /// The base query reads all rows; only its result schema is used, by LookForData.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual string GetSchemaTableQuery(string tableName)
    {
      return string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}", tableName);
    }

    /// <summary>
    /// Joins one GetSubCondition per eligible column with OR, then prefixes " WHERE". With two
    /// eligible columns and MatchCase off this gives " WHERE UPPER(c1) LIKE 'P' OR UPPER(c2) LIKE
    /// 'P'". Column names pass through Validate with AutoQuote, and the pattern is inserted into
    /// {1} as is. Returns an empty string when no column qualifies.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected string GenerateWhereClause(string pattern, DataRowCollection rows, int columnNumber)
    {
      System.Text.StringBuilder buf = new System.Text.StringBuilder();
      bool isNotFirst = false;
      int columnType;

      ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(ConnectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();

      foreach (DataRow dr in rows)
      {
        columnType = Convert.ToInt32(dr["ProviderType"]);
        if (CheckColumnType(columnType))
        {
          buf.Append(isNotFirst ? " OR " : " ");
          buf.AppendFormat(GetSubCondition(columnType), nameConverter.Validate(dr[columnNumber] as String, ValidateOptions.AutoQuote), pattern);
          isNotFirst = true;
        }
      }

      if (buf.Length > 0)
      {
        buf.Insert(0, " WHERE");
      }

      return buf.ToString();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual bool CheckColumnType(int type)
    {
      return true;
    }

    /// <summary>
    /// Wraps loose names into a DbObjectInfo with an empty schema. The owner and its type take the
    /// fifth and sixth constructor slots.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void AddResult(string database, string owner, string ownerType, string objectName, string objectType, int location, string matchData)
    {
      DbObjectInfo info = new DbObjectInfo(database, string.Empty, objectName, objectType, owner, ownerType,
          ((IIocContainer)ServiceManager.GetContainer(connectionSupport.Provider)).Resolve<ISchemaObjectNameConverter>());
      AddResult(info, location, matchData);
    }

    /// <summary>
    /// Invokes the AddResultItem handlers through synchronizeInvoke, with trailing newline and NUL
    /// characters removed from the matched text. The worker then pauses for 10 ms after each
    /// result, whether or not any handler is attached.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void AddResult(DbObjectInfo info, int location, string sqlPattern, string matchData)
    {
      if (addResultItem != null)
      {
        this.synchronizeInvoke.Invoke(this.addResultItem,
            new object[] { new FindObjectResult(ConnectionSupport, info, location, sqlPattern, matchData.TrimEnd('\n', '\0')) });
      }
      Thread.Sleep(10);
    }

    /// <summary>
    /// Sends all (line, text) hits of one object as a single result, with the same invocation and
    /// pause as the single-hit overload.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void AddResult(DbObjectInfo info, IEnumerable<Tuple<int, string>> matches)
    {
      if (addResultItem != null)
      {
        this.synchronizeInvoke.Invoke(this.addResultItem,
            new object[] { new FindObjectResult(ConnectionSupport, info, matches) });
      }
      Thread.Sleep(10);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void AddResult(DbObjectInfo info, int location, string matchData)
    {
      AddResult(info, location, String.Empty, matchData);
    }

    /// <summary>
    /// Returns a format string whose {0} is the quoted column name and {1} is the SQL pattern. The
    /// case-insensitive form relies on SearchOperation having uppercased the pattern.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual string GetSubCondition(int typeId)
    {
      if (this.FindOptions.MatchCase)
      {
        return "{0} LIKE '{1}'";
      }
      return "UPPER({0}) LIKE '{1}'";
    }

    /// <summary>
    /// Every exception is written to the trace. It is shown to the user only when the operation was
    /// not being cancelled, so errors caused by cancelling stay silent.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnOperationException(object sender, AsyncExceptionEventArgs e)
    {
      Tracer.WriteException(e.Exception);
      if (!((AsyncOperation)sender).CancelRequested)
      {
        ServiceManager.HandleException(sender, e.Exception);
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void DoOperationStart()
    {
      if (operationStart != null)
      {
        operationStart(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// After notifying OperationStop handlers, this brings the results tool window to the front
    /// when a window service exists. A missing window or an InvalidOperationException from the
    /// lookup is ignored.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void DoOperationStop(bool isCancelled)
    {
      if (operationStop != null)
      {
        operationStop(this, new Devart.Shell.EventArgs<bool>(isCancelled));
      }
      IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
      if (windowService != null)
      {
        try
        {
          IToolWindow window = ServiceManager.Windows.FindToolWindow(WindowIds.ToolWindowIds.FindObjectResults);
          if (window != null)
          {
            ((IWindow)window).Activate();
          }
        }
        catch (InvalidOperationException)
        {
        }
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void operation_OperationComplete(object sender, AsyncOperationEventArgs e)
    {
      DoOperationStop(e.AsyncOperation.CancelRequested);
    }

    /// <summary>
    /// Marks each DDL generation error as handled with action None.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void ddlGenerator_Error(object sender, DbObjectErrorEventArgs e)
    {
      e.Handled = true;
      e.Action = ErrorAction.None;
    }

    /// <summary>
    /// Created lazily by GenerateDdl and reused by later searches; CancelOperation aborts it.
    /// </summary>
    protected IDdlGenerator ddlGenerator;
    protected FindObjectOperation operation;
    private string findWhat;
    private string nameFilter;
    private String[] ownerObjects;
    private FindOptions options;
    private List<String> findTypes;

    private IDataConnectionSupport connectionSupport;
    private ISynchronizeInvoke synchronizeInvoke;
    private IFindObjectResultsControl findObjectResultsControl;
    private EventHandler<AsyncExceptionEventArgs> operationException;

    /// <summary>
    /// Regex built from NameFilter by SearchOperation; reset to empty whenever NameFilter changes.
    /// </summary>
    protected string objectSearchPattern;
    /// <summary>
    /// Regex form of FindWhat, used to match DDL lines and column values; reset whenever FindWhat
    /// changes.
    /// </summary>
    protected string dataSearchPattern;
    /// <summary>
    /// SQL LIKE form of FindWhat, used in WHERE clauses and reported conditions; uppercased when
    /// MatchCase is off.
    /// </summary>
    protected string dataSearchPatternConverted;
    /// <summary>
    /// Cached by Formatter() on first use.
    /// </summary>
    private ICodeFormatter formatter;

    private EventHandler operationStart;
    private EventHandler<Devart.Shell.EventArgs<bool>> operationStop;
    private DelegateAddItem addResultItem;
  }
}
