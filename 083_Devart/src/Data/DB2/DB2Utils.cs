/*
 * Provides static helpers for a DB2 data provider: identifier quoting and unquoting, DataTable
 * sorting, filtering and copying, and catalog queries that list servers, databases, schemas,
 * tables and routines. Quoting rests on NeedQuote, which checks names against
 * KeywordTokens.Keywords and against upper-case letter, digit, underscore and dollar rules;
 * QuoteIfNeed, FillTableNames and FillRoutineNames build on it. Catalog helpers first turn the
 * connection's server type into a ServerType2 value with ParseServerType, then pick a query
 * against QSYS2, SYSIBM or SYSCAT. Server names are cached in a static list after the first
 * enumeration that returns rows.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Text;
using System.Globalization;
using Devart.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// Devart obleZa for DB2 specific product utils. 
  /// </summary>
  public class DB2Utils
  {
    internal const string ProductShortName    = "obleZa for DB2";
    internal const string ProductFullName    = "Devart obleZa for DB2";

    internal const string ProductId =
@"4A02248E-E2A5-4130-A843-2420DF04EBCD";
    internal const string ProviderNamespace =
@"Devart.Data.DB2";
    internal const string EmptyValue =
@"";

    internal const string NetworkScanMessage = "Scanning the network...";

    /// <summary>
    /// Shorthand that also treats keywords as needing quotes.
    /// </summary>
    public static bool NeedQuote(string name)
    {
      return NeedQuote(name, true);
    }

    /// <summary>
    /// Returns true when the name cannot stand unquoted: it has white space at either end, is a
    /// keyword (when checkKeywords is set), has a lower-case letter, holds a character other than a
    /// letter, digit, '_' or '$', or is all digits. EMP_1 gives false; Emp, 123 and select give
    /// true.
    /// </summary>
    public static bool NeedQuote(string name, bool checkKeywords)
    {
      if (name == null)
        throw new ArgumentNullException("name");

      int cnt = name.Length;
      // A name longer than two characters that is already wrapped in backticks or double quotes
      // counts as quoted; a bare pair such as "" falls through to the quote check further down.
      if (cnt > 2)
      {
        if (name[0] == '`' && name[cnt - 1] == '`')
          return false;
        if (name[0] == '"' && name[cnt - 1] == '"')
          return false;
      }

      char quoteSym = '`';
      char altQuoteSym = '"';
      char ch = '\0';

      string tmp = name.Trim();
      if (tmp != name)
        return true;

      // Keywords compares keys case-sensitively and holds upper-case text, hence ToUpper before
      // the lookup; a missing key returns null.
      if (checkKeywords && KeywordTokens.Keywords[tmp.ToUpper()] != null)
        return true;

      cnt = tmp.Length;
      if (cnt > 0)
        if (tmp[0] != quoteSym || tmp[cnt - 1] != quoteSym)
          if (tmp[0] != altQuoteSym || tmp[cnt - 1] != altQuoteSym)
          {
            // Comparing with the upper-cased copy catches any lower-case letter: Emp upper-cases
            // to EMP, which differs, so quoting is needed.
            if (tmp.ToUpper() != tmp)
              return true;

            // A name such as 123 passes the character check but is still quoted once this flag
            // stays true to the end.
            bool onlyDigits = true;

            for (int i = 0; i < cnt; i++)
            {
              ch = tmp[i];
              if (onlyDigits)
                if (!Char.IsDigit(ch))
                  onlyDigits = false;
              if (!Char.IsLetterOrDigit(ch) && ch != '_' && ch != '$')
                return true;
            }

            if (onlyDigits)
              return true;
          }
      // A valid upper-case name, an empty one, or one wrapped in matching quotes ends here needing
      // no quotes.
      return false;
    }

    /// <summary>
    /// Only double quotes count, and the name must be longer than two characters, so "" alone is
    /// not reported as quoted and backtick-quoted names give false.
    /// </summary>
    public static bool IsQuoted(string name)
    {
      if (name == null)
        return false;
      int cnt = name.Length;
      if (cnt > 2)
        if (name[0] == '"' && name[cnt - 1] == '"')
          return true;
      return false;
    }

    public static string QuoteIfNeed(string name)
    {
      return QuoteIfNeed(name, true);
    }

    /// <summary>
    /// Null or empty input is returned unchanged; otherwise the name is wrapped as it stands, so
    /// Emp becomes "Emp", and embedded double quotes are not doubled here as EscapeAndQuote does.
    /// </summary>
    public static string QuoteIfNeed(string name, bool checkKeywords)
    {
      if (name == null || name.Length == 0)
        return name;
      if (NeedQuote(name, checkKeywords))
        return "\"" + name + "\"";
      else
        return name;
    }

    /// <summary>
    /// Strips one pair of matching backticks or double quotes and leaves any doubled quotes inside
    /// as they are; a lone quote character becomes an empty string and a name with unmatched ends
    /// comes back unchanged.
    /// </summary>
    public static string UnQuoteName(string name)
    {
      if (name == null || name.Length == 0)
        return name;

      int lastChar = name.Length - 1;

      if (lastChar == 0 && (name[0] == '`' || name[0] == '"'))
        return string.Empty;

      if (name[0] == '`' && name[lastChar] == '`')
      {
        name = name.Remove(lastChar, 1);
        name = name.Remove(0, 1);
        return name;
      }

      if (name[0] == '"' && name[lastChar] == '"')
      {
        name = name.Remove(lastChar, 1);
        name = name.Remove(0, 1);
        return name;
      }

      return name;
    }

    #region Internals

    /// <summary>
    /// Builds the feedback address by appending fixed query parameters to a base address; nothing
    /// in it depends on runtime state.
    /// </summary>
    internal static string ProductFeedbackPage
    {
      get
      {
        string result = "http://www.vendor.example/obleza/db2/feedback.html";
        result += "?pn=obleZa+for+DB2";
        result += "&pv=2.0.17.0";
        result += "&pe=Professional";
        result += "&pt=no";
        result += "&pp=NET2";
        result += "&s=2";
        return result;
      }
    }

    /// <summary>
    /// Reads three numbers with CommonHelpers.ParseInt, stepping pos past one separator character
    /// between them, and formats each with at least two digits: parts 9, 7 and 1 give 09.07.01,
    /// while 100 stays 100 because the 00 format pads but never cuts.
    /// </summary>
    internal static string NormalizeVersion(string version)
    {
      if (version == null)
        throw new ArgumentNullException("version");

      int pos = 0;
      int major = CommonHelpers.ParseInt(version, ref pos);
      pos++;
      int minor = CommonHelpers.ParseInt(version, ref pos);
      pos++;
      int release = CommonHelpers.ParseInt(version, ref pos);
      return major.ToString("00") + "." + minor.ToString("00") + "." + release.ToString("00");
    }

    /// <summary>
    /// Sorts through a DataView, then copies the rows in view order into an empty clone of the
    /// table's schema; the source table is left as it was, and the result holds new rows with
    /// copied values rather than the original row objects.
    /// </summary>
    internal static DataTable CreateSortedTable(DataTable table, string strSort)
    {
      DataView dv = new DataView(table);
      dv.Sort = strSort;
      DataTable resTable = table.Clone();
      DataRow[] rows = new DataRow[dv.Count];
      for (int i = 0; i < dv.Count; i++)
        rows[i] = dv[i].Row;
      AddRows(resTable, rows);
      return resTable;
    }

    /// <summary>
    /// Builds a detached column carrying the listed settings of the old one; it belongs to no table
    /// until added to one.
    /// </summary>
    internal static DataColumn CloneColumn(DataColumn oldColumn)
    {
      DataColumn newColumn = new DataColumn();

      newColumn.AllowDBNull = oldColumn.AllowDBNull;
      newColumn.AutoIncrement = oldColumn.AutoIncrement;
      newColumn.AutoIncrementSeed = oldColumn.AutoIncrementSeed;
      newColumn.AutoIncrementStep = oldColumn.AutoIncrementStep;
      newColumn.Caption = oldColumn.Caption;
      newColumn.ColumnMapping = oldColumn.ColumnMapping;
      newColumn.ColumnName = oldColumn.ColumnName;
      newColumn.DataType = oldColumn.DataType;
      newColumn.DateTimeMode = oldColumn.DateTimeMode;
      newColumn.DefaultValue = oldColumn.DefaultValue;
      newColumn.Expression = oldColumn.Expression;
      newColumn.MaxLength = oldColumn.MaxLength;
      newColumn.Namespace = oldColumn.Namespace;
      newColumn.Prefix = oldColumn.Prefix;
      newColumn.ReadOnly = oldColumn.ReadOnly;
      newColumn.Unique = oldColumn.Unique;

      return newColumn;
    }

    /// <summary>
    /// Copies values through ItemArray into new rows of resTable, which lets the source rows belong
    /// to another table; rows go in the collection's order, and a value that breaks a constraint of
    /// resTable throws on Rows.Add.
    /// </summary>
    internal static void AddRows(DataTable resTable, ICollection rows)
    {
      foreach (DataRow sourceRow in rows)
      {
        DataRow row = resTable.NewRow();
        row.ItemArray = sourceRow.ItemArray;
        resTable.Rows.Add(row);
      }
    }

    /// <summary>
    /// With a null filter the reference still points at the same table; otherwise it is replaced by
    /// a new table holding copies of only the matching rows, and the caller's original table object
    /// is left as it was.
    /// </summary>
    internal static void FilterTable(ref DataTable table, string filter)
    {
      if (filter != null)
      {
        DataView dv = new DataView(table);
        dv.RowFilter = filter;
        table = table.Clone();
        DataRow[] rows = new DataRow[dv.Count];
        for (int i = 0; i < dv.Count; i++)
          rows[i] = dv[i].Row;
        AddRows(table, rows);
      }
    }

    /// <summary>
    /// Doubles every embedded double quote and wraps the result, so a"b becomes "a""b"; UnQuoteText
    /// reverses it.
    /// </summary>
    internal static string EscapeAndQuote(string value)
    {
      string str = value.Replace("\"", "\"\"");
      return "\"" + str + "\"";
    }

    /// <summary>
    /// Undoes EscapeAndQuote for a quoted value longer than two characters: "a""b" gives a"b, while
    /// the two-character "" fails IsQuoted and comes back unchanged. Unlike the other helpers this
    /// is an instance method.
    /// </summary>
    internal string UnQuoteText(string value)
    {
      if (string.IsNullOrEmpty(value))
        return value;

      if (IsQuoted(value))
      {
        value = value.Substring(1, value.Length - 2);
        value = value.Replace("\"\"", "\"");
        return value;
      }
      else
        return value;
    }

    /// <summary>
    /// Cache of server names filled by GetDataSources; it stays empty until an enumeration returns
    /// at least one row.
    /// </summary>
    static ArrayList dataSources = new ArrayList();
    /// <summary>
    /// Set by every GetDataSources call, even one that found no servers, and read through
    /// DataSourcesObtained.
    /// </summary>
    static bool dataSourcesObtained = false;

    internal static Hashtable CreateHashtable()
    {
      return CommonHelpers.CreateHashtable(true);
    }

    internal static SortedList CreateSortedList()
    {
      // Keys compare with the invariant culture ignoring case, so Emp and EMP are the same key.
      return new SortedList(StringComparer.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Matches only the bare type name, ignoring case: BLOB and blob give true, but BLOB(1M) or
    /// CHAR give false.
    /// </summary>
    internal static bool IsLargeDataType(string type)
    {
      switch (type.ToUpper(CultureInfo.InvariantCulture))
      {
        case ("BLOB"):
        case ("CLOB"):
        case ("DBCLOB"):
        case ("GRAPHIC"):
        case ("VARGRAPHIC"):
        case ("LONG VARCHAR FOR BIT DATA"):
        case ("LONG VARCHAR"):
        case ("LONG VARGRAPHIC"):
        case ("LONG VARBINARY"):
        case ("XML"):
          return true;
      }
      return false;
    }

    /// <summary>A name as the catalog holds it: a "quoted" name loses its quotes (doubled quotes become one, as
    /// DB2CommandBuilder2.UnquoteIdentifier does); an unquoted one is passed as given.</summary>
    internal static string UnquoteIdentifier(string identifier)
    {
      // The length test here is two, not more than two as in IsQuoted, so "" yields an empty
      // string.
      if (identifier != null && identifier.Length >= 2 && identifier[0] == '"' && identifier[identifier.Length - 1] == '"')
        return identifier.Substring(1, identifier.Length - 2).Replace("\"\"", "\"");
      return identifier;
    }

    /// <summary>
    /// Accepts CHAR, BINARY and GRAPHIC in any letter case; GRAPHIC is also reported by
    /// IsLargeDataType.
    /// </summary>
    internal static bool IsFixedLengthType(string type)
    {
      string upperType = type.ToUpper(CultureInfo.InvariantCulture);
      return (upperType == "CHAR" || upperType == "BINARY" || upperType == "GRAPHIC");
    }

    /// <summary>
    /// Enumerates servers only while the cache is empty: names CommonHelpers.IsEmpty reports as
    /// empty become localhost, duplicates are dropped, and the sorted list becomes the cache. The
    /// cached list itself is returned, so a caller that changes it changes what later calls see.
    /// </summary>
    internal static ArrayList GetDataSources()
    {
      lock (dataSources.SyncRoot)
      {
        if (dataSources.Count == 0)
        {
          DataTable sources = IBM.Data.DB2.DB2DataSourceEnumerator.Instance.GetDataSources();
          ArrayList list = new ArrayList(sources.Rows.Count);
          foreach (DataRow row in sources.Rows)
          {
            string str = row["ServerName"] as string;
            if (CommonHelpers.IsEmpty(str))
              str = "localhost";
            if (!list.Contains(str))
              list.Add(str);
          }
          list.Sort();
          dataSources = list;
        }
      }
      dataSourcesObtained = true;
      return dataSources;
    }

    /// <summary>
    /// Not cached: each call enumerates data sources for serverName and keeps the DatabaseName of
    /// rows whose server matches serverName ignoring case. An empty server on either side is read
    /// as localhost, so the two still match; names come back distinct and sorted.
    /// </summary>
    internal static List<string> GetDatabaseNames(string serverName)
    {
      if (CommonHelpers.IsEmpty(serverName))
        serverName = "localhost";

      DataTable table = IBM.Data.DB2.DB2DataSourceEnumerator.Instance.GetDataSources(serverName, null, null, null);
      List<string> res = new List<string>();
      foreach (DataRow row in table.Rows)
      {
        string server = row["ServerName"] as string;
        if (CommonHelpers.IsEmpty(server))
          server = "localhost";
        if (String.Equals(server, serverName, StringComparison.CurrentCultureIgnoreCase))
        {
          string database = row["DatabaseName"] as string;
          if (!res.Contains(database))
            res.Add(database);
        }
      }
      res.Sort();
      return res;
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal static bool DataSourcesObtained
    {
      get { return dataSourcesObtained; }
    }

    /// <summary>
    /// The query depends on the server type: As400 reads QSYS2.SYSSCHEMAS without SYS-prefixed
    /// schemas, Db2Luw takes the distinct creators in SYSIBM.SYSTABLES, and every other value,
    /// Unspecified included, reads user-defined schemas from SYSCAT.SCHEMATA. Trailing blanks are
    /// cut from each name.
    /// </summary>
    internal static List<string> GetSchemaNames(DB2Connection connection)
    {
      List<string> schemas = new List<string>();

      ServerType2 conMode = ParseServerType(connection.GetServerType());

      using (IDbCommand command = connection.CreateCommand())
      {
        if (conMode == ServerType2.As400)
          command.CommandText = "SELECT SCHEMA_NAME FROM QSYS2.SYSSCHEMAS WHERE SCHEMA_CREATOR IS NOT NULL AND SCHEMA_NAME NOT LIKE 'SYS%' ORDER BY 1";
        else if (conMode == ServerType2.Db2Luw)
          command.CommandText = "SELECT DISTINCT CREATOR FROM SYSIBM.SYSTABLES ORDER BY 1";
        else
          command.CommandText = "SELECT SCHEMANAME FROM SYSCAT.SCHEMATA WHERE DEFINERTYPE = 'U' AND SCHEMANAME NOT LIKE 'SYS%' ORDER BY 1";

        using (IDataReader reader = command.ExecuteReader())
        {
          while (reader.Read())
            schemas.Add(reader.GetString(0).TrimEnd());
        }
      }

      return schemas;
    }

    /// <summary>
    /// Convert.ToString turns a null or DBNull result into an empty string, so this returns empty
    /// text rather than null.
    /// </summary>
    internal static string GetCurrentSchema(DB2Connection connection)
    {
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT CURRENT SCHEMA FROM SYSIBM.SYSDUMMY1";

        return Convert.ToString(command.ExecuteScalar()).TrimEnd();
      }
    }

    /// <summary>
    /// Clears the list first, so a null connection leaves it empty; a non-null one must be a
    /// DB2Connection or the cast throws. With showSystemObjects the list gets schema-qualified
    /// names from every schema outside the excluded system ones; otherwise it gets bare names from
    /// the current schema only. Both variants keep rows of type T or V.
    /// </summary>
    internal static void FillTableNames(IDbConnection connection, IList tables, bool showSystemObjects)
    {
      tables.Clear();
      if (connection != null)
      {
        ServerType2 mode = ParseServerType(((DB2Connection)connection).GetServerType());

        string request;

        if (mode == ServerType2.As400)
        {
          if (showSystemObjects)
            request = @"SELECT TABLE_SCHEMA, TABLE_NAME 
          FROM QSYS2.SYSTABLES
          WHERE (TABLE_TYPE = 'T' OR TABLE_TYPE = 'V') AND SYSTEM_TABLE = 'N' AND TABLE_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')
          ORDER BY TABLE_SCHEMA, TABLE_NAME";
          else
            request = @"SELECT TABLE_SCHEMA, TABLE_NAME 
          FROM QSYS2.SYSTABLES
          WHERE TABLE_SCHEMA = CURRENT SCHEMA AND (TYPE = 'T' OR TYPE = 'V')
          ORDER BY TABLE_NAME";
        }
        else if (mode == ServerType2.Db2Luw)
        {
          if (showSystemObjects)
            request = @"SELECT CREATOR, NAME
          FROM SYSIBM.SYSTABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') 
          AND CREATOR NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')
          ORDER BY CREATOR, NAME";
          else
            request = @"SELECT CREATOR, NAME
          FROM SYSIBM.SYSTABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') AND CREATOR = CURRENT SCHEMA
          ORDER BY NAME";
        }
        else
        {
          if (showSystemObjects)
            request = @"SELECT TABSCHEMA, TABNAME 
          FROM SYSCAT.TABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') 
          AND TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')
          ORDER BY TABSCHEMA, TABNAME";
          else
            request = @"SELECT TABSCHEMA, TABNAME
          FROM SYSCAT.TABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') AND TABSCHEMA = CURRENT SCHEMA
          ORDER BY TABNAME";
        }

        using (DB2DataReader reader = new Db2Command(request, (DB2Connection)connection).ExecuteDataReader())
        {
          while (reader.Read())
          {
            // Only the schema is trimmed of spaces, and each part is quoted on its own, so schema
            // HR with table Emp gives HR."Emp" because Emp has lower-case letters.
            string schemaName = reader.GetString(0).Trim(' ');
            string tableName = reader.GetString(1);

            if (showSystemObjects)
            {
              tables.Add(DB2Utils.QuoteIfNeed(schemaName) + "." + DB2Utils.QuoteIfNeed(tableName));
            }
            else
            {
              tables.Add(DB2Utils.QuoteIfNeed(tableName));
            }
          }
        }
      }
    }

    /// <summary>
    /// Follows the same flow as FillTableNames but reads routines from the catalog that matches the
    /// server type, keeping each name only once.
    /// </summary>
    internal static void FillRoutineNames(IDbConnection connection, IList procedures, bool showSystemObjects)
    {
      procedures.Clear();
      if (connection != null)
      {
        ServerType2 mode = ParseServerType(((DB2Connection)connection).GetServerType());

        string request;

        if (mode == ServerType2.As400)
        {
          if (showSystemObjects)
            request = @"SELECT
                  SPECIFIC_SCHEMA,
                  SPECIFIC_NAME
                  FROM QSYS2.SYSROUTINES
                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND SPECIFIC_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')
                  ORDER BY SPECIFIC_SCHEMA, SPECIFIC_NAME";
          else
            request = @"SELECT
                  SPECIFIC_SCHEMA,
                  SPECIFIC_NAME
                  FROM QSYS2.SYSROUTINES
                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND SPECIFIC_SCHEMA = CURRENT SCHEMA
                  ORDER BY SPECIFIC_NAME";
        }
        else if (mode == ServerType2.Db2Luw)
        {
          if (showSystemObjects)
            request = @"SELECT
                  SCHEMA,
                  ENAME
                  FROM SYSIBM.SYSROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))
                  AND SCHEMA NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')
                  ORDER BY SCHEMA, NAME";
          else
            request = @"SELECT
                  SCHEMA,
                  ENAME
                  FROM SYSIBM.SYSROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))
                  AND SCHEMA = CURRENT SCHEMA
                  ORDER BY NAME";
        }
        else
        {
          if (showSystemObjects)
            request = @"SELECT
                  ROUTINESCHEMA,
                  ROUTINENAME
                  FROM SYSCAT.ROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND ROUTINESCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')
                  ORDER BY ROUTINESCHEMA, ROUTINENAME, ROUTINEID";
          else
            request = @"SELECT
                  ROUTINESCHEMA,
                  ROUTINENAME
                  FROM SYSCAT.ROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND ROUTINESCHEMA = CURRENT SCHEMA
                  ORDER BY ROUTINENAME, ROUTINEID";
        }

        using (DB2DataReader reader = new Db2Command(request, (DB2Connection)connection).ExecuteDataReader())
        {
          while (reader.Read())
          {
            string schemaName = reader.GetString(0).Trim(' ');
            string procedureName = reader.GetString(1);

            string fullName;
            if (showSystemObjects)
            {
              fullName = DB2Utils.QuoteIfNeed(schemaName) + "." + DB2Utils.QuoteIfNeed(procedureName);
            }
            else
            {
              fullName = DB2Utils.QuoteIfNeed(procedureName);
            }

            // One name can come back in several rows (the SYSCAT queries order by ROUTINEID within
            // a name), so repeats are skipped.
            if (!procedures.Contains(fullName))
            {
              procedures.Add(fullName);
            }
          }
        }
      }
    }

    /// <summary>
    /// Splits at the first dot outside backtick or double-quote pairs, then strips one pair of
    /// quotes from each side with UnQuoteName. For "My.Schema".PROC the quoted dot is skipped and
    /// the dot at index 11 splits, giving owner My.Schema and name PROC; A.B.C gives owner A and
    /// name B.C. A missing or empty owner, as in PROC or .PROC, becomes defaultSchema.
    /// </summary>
    internal static void SplitQualifiedName(string name, string defaultSchema, out string ownerName, out string procedureName)
    {
      if (name == null || name.Length == 0)
        throw new ArgumentException("name");

      int length = name.Length;
      char quote = '\0';
      int index = 0;

      // The state value 's' marks that the separator was found and ends the loop; the loop's
      // increment still runs, so index then points one past the dot.
      for (; (index < length) && (quote != 's'); index++)
      {
        switch (name[index])
        {
          case '"':
            quote = ((quote != '"') ? '"' : '\0');
            break;

          case '.':
            if (quote == '\0')
              quote = 's';
            break;

          case '`':
            quote = ((quote != '`') ? '`' : '\0');
            break;
        }
      }

      // index equals the length when no separator was found, and also when the dot is the last
      // character, so X. is kept whole as the name with no owner.
      if (index != name.Length)
      {
        ownerName = name.Substring(0, index - 1);
        procedureName = name.Substring(index, name.Length - index);
      }
      else
      {
        ownerName = null;
        procedureName = name;
      }

      ownerName = DB2Utils.UnQuoteName(ownerName);
      procedureName = DB2Utils.UnQuoteName(procedureName);

      if (ownerName == null || ownerName.Length == 0)
        ownerName = defaultSchema;
    }

    /// <summary>
    /// Compares ignoring case: DB2 maps to Db2Luw, AS to As400, null or empty to Unspecified, and
    /// any other text to Other; the catalog helpers send Unspecified and Other to the SYSCAT
    /// queries.
    /// </summary>
    internal static ServerType2 ParseServerType(string mode)
    {
      if (string.IsNullOrEmpty(mode))
        return ServerType2.Unspecified;

      switch (mode.ToUpperInvariant())
      {
        case "DB2":
          return ServerType2.Db2Luw;
        case "AS":
          return ServerType2.As400;
        default:
          return ServerType2.Other;
      }
    }

    #endregion

  }
}
