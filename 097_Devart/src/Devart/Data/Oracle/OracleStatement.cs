/*
 * Compiles and runs SQL statements over a connection's wire stream for one server cursor. Prepare
 * scans the SQL text once through ParseArgumentName: the first recognized keyword sets sqlKind,
 * each named bind is recorded, DML statements are searched for RETURNING and an optimizer hint,
 * and the final text is encoded into sqlPtr. BindParameters then maps the caller's descriptors
 * onto the recorded bind occurrences, so it must follow Prepare. Execute sizes the string binds,
 * picks a ProcedureRequest or ExecuteRequestBase path and makes the round trips while holding a
 * Monitor on the wire. ExecuteBatch needs a prior Execute and reuses the same request object to
 * fetch further parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Text;
using System.Runtime.InteropServices;

using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Wraps one server cursor (cursor.Ordinal, where 0 means none) together with the parse results
  /// of its SQL. Equals and GetHashCode compare only that cursor number, so two statements that
  /// both have no cursor compare equal.
  /// </summary>
  internal class OracleStatement: IOciStatement
  {
    /// <summary>
    /// Set from conn.WireStream in the constructor. Every request object is built on it, and each
    /// Execute, ExecuteBatch and DescribeColumns locks this object with Monitor for the length of
    /// its round trips.
    /// </summary>
    ConnectionContext da;
    OracleSession conn;
    /// <summary>
    /// Output column descriptions. SetFetchData, DescribeColumns or the first select round trip in
    /// RoundTrip fill it; Prepare and ReleaseState clear it.
    /// </summary>
    ColumnInfo2[] descriptors;
    /// <summary>
    /// Distinct bind names in the order they first appear. Key is the lookup name (upper-cased
    /// unless the name was quoted) and Value is the bind text as written, such as :NAME, which
    /// BindParameters copies into each descriptor.
    /// </summary>
    List<KeyValuePair<string, string>> parameterNames;
    /// <summary>
    /// One entry per bind occurrence, in text order. Key indexes parameterNames and Value is true
    /// only for the first occurrence. For ":A, :B, :A" the entries are (0,true), (1,true),
    /// (0,false).
    /// </summary>
    List<KeyValuePair<int, bool>> parameterStatement;
    /// <summary>
    /// For each distinct name, the position of its first occurrence in parameterStatement. In the
    /// ":A, :B, :A" example this is [0, 1].
    /// </summary>
    int[] sqlParams;
    /// <summary>
    /// Output bind type bytes and value table from SetFetchData; both are handed to every request
    /// that Execute and ExecuteBatch build.
    /// </summary>
    byte[] outParamsType;
    Hashtable outParamsObj;

    /// <summary>
    /// Kind of the first keyword Prepare recognizes, or None. It decides which tokens
    /// ParseArgumentName reports, how repeated binds are counted and which execute path runs.
    /// </summary>
    LexemKind sqlKind;
    /// <summary>
    /// True only when RETURNING was found and the wire reports I/O type 8 or newer. On older wires
    /// the statement is wrapped in a block instead.
    /// </summary>
    bool isReturning;
    // The taken flag of the statement's lock on its wire (OdarLock); the lock itself is the Monitor calls around each call.
    bool isLocked;
    /// <summary>
    /// Function code taken from the last response (or given to the constructor). It indexes
    /// functionCodes, and DescribeColumns only talks to the server when it equals 3, which the
    /// table maps to Select.
    /// </summary>
    ushort funCode;
    string hint;
    /// <summary>
    /// Key material from the last response. GetErrorText decodes handleKeys when it is non-empty
    /// and falls back to funcKeys otherwise.
    /// </summary>
    RawStringDecoder.ColumnType funcKeys;
    byte[] handleKeys;
    /// <summary>
    /// Rows returned by the last select fetch or batch fetch, as reported by the request.
    /// </summary>
    int iterationCount;
    /// <summary>
    /// The final SQL text encoded with the connection's Oracle encoding. It is sent only when the
    /// cursor last ran different text, or for selects on the procedure path.
    /// </summary>
    byte[] sqlPtr;
    string sql;
    /// <summary>
    /// Rows affected by the last INSERT, UPDATE, DELETE or MERGE, and -1 after any other statement.
    /// </summary>
    int rowCount;
    short returnCode;
    /// <summary>
    /// Request object kept between calls. Execute and ExecuteBatch reconfigure it through its
    /// setters rather than building a new one when the type fits.
    /// </summary>
    ExecuteRequestBase request;
    /// <summary>
    /// Moves from Inactive to AssignedSql in Prepare and to Normal after Execute. ExecuteBatch
    /// rejects anything below Normal, and ReleaseState returns it to Inactive.
    /// </summary>
    CursorState state;
    /// <summary>
    /// Ordinal 0 means no server cursor. Name holds the SQL last run on the cursor, so running the
    /// same text again skips resending it.
    /// </summary>
    ColumnMetadata cursor = new ColumnMetadata(0);

    /// <summary>
    /// Digit table StringToNString uses to write \XXXX escapes.
    /// </summary>
    char[] hexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
    
    /// <summary>
    /// A new statement starts Inactive with no cursor; the connection must be an OracleSession
    /// because of the cast.
    /// </summary>
    public OracleStatement(ConnectionContext2 aConnection) : base(aConnection)
    {
      conn = (OracleSession)aConnection;
      da = conn.WireStream;
      state = CursorState.Inactive;
    }

    /// <summary>
    /// Wraps a cursor that already exists on the server, with its function code and state given by
    /// the caller instead of taken from a response.
    /// </summary>
    internal OracleStatement(ConnectionContext2 aConnection, short aCursor, ushort aFunCode, CursorState aState) : this(aConnection)
    {
      cursor = new ColumnMetadata(aCursor);
      funCode = aFunCode;
      state = aState;
    }

    /// <summary>
    /// The reset sits in finally so that, even if releasing the cursor throws, the object ends
    /// Inactive with cursor 0 and no bind layout. Prepare is then needed again before
    /// BindParameters.
    /// </summary>
    public override void ReleaseState()
    {
      try 
      {
        conn.ReleaseCursor(cursor, IsServer8i);
      }
      finally
      {
        columns = null;
        parameterNames = null;
        parameterStatement = null;
        sqlParams = null;
        descriptors = null;
        state = CursorState.Inactive;
        cursor = new ColumnMetadata(0);
      }
    }

    public override void Detach()
    {
    }

    int ParseArgumentName(StringBuilder aString, int aStart, int aEnd, ref int aParamStartPos)
    {
      aParamStartPos = -1;
      // The quote and comment flags live only for one call, so each call assumes aStart is outside
      // any comment or literal. Prepare always resumes just past the previous token.
      bool inLineComment = false;
      bool inBlockComment = false;
      bool hintBlockComment = false;
      bool inSingleQuote = false;
      bool inDoubleQuote = false;
      for (; aStart < aEnd; aStart++)
      {
        char c = aString[aStart];
        switch (c)
        {
          // Only a newline ends a line comment.
          case '\n':
            inLineComment = false;
            break;
          case '-':
            // Two dashes open a line comment unless they are already inside a block comment or a
            // literal.
            if (!(inBlockComment | inSingleQuote | inDoubleQuote) && aStart + 1 < aEnd && aString[aStart+1] == '-')
            {
              inLineComment = true;
            }
            break;
          case '/':
            if (!(inLineComment | inSingleQuote | inDoubleQuote) && aStart + 1 < aEnd && aString[aStart+1] == '*')
            {
              inBlockComment = true;
              if ((aStart + 2 < aEnd) && (aString[aStart + 2] == '+'))
              {
                hintBlockComment = true;
                aParamStartPos = aStart;
              }
              else
                hintBlockComment = false;
            }
            break;
          case '\"':
            // An opening double quote records the start and a closing one returns just past it, so
            // a quoted identifier comes back as one token.
            if (!(inLineComment | inBlockComment | inSingleQuote))
            {
              inDoubleQuote = !inDoubleQuote;
              if (inDoubleQuote)
                aParamStartPos = aStart;
              else
                return ++aStart;
            }
            break;
          case '\'':
            if (!(inLineComment | inBlockComment | inDoubleQuote))
            {
              // Inside a single-quoted literal, a doubled quote is an escaped quote and the
              // literal goes on; for 'it''s' the whole text is one token.
              if (inSingleQuote && aStart + 1 < aEnd && aString[aStart+1] == '\'')
              {
                ++aStart;
              }
              else
              {
                inSingleQuote = !inSingleQuote;
                if (inSingleQuote)
                  aParamStartPos = aStart;
                else
                  return ++aStart;
              }
            }
            break;
          case '*':
            if (!(inLineComment | inSingleQuote | inDoubleQuote) && inBlockComment && aStart + 1 < aEnd && aString[aStart + 1] == '/')
            {
              inBlockComment = false;
              if (hintBlockComment)
              {
                aStart += 2;
                return aStart;
              }
            }
            break;
          case ':':
            // Colons are never taken as binds in a CREATE statement or inside comments and
            // literals.
            if ((sqlKind != LexemKind.Create) && !(inLineComment | inBlockComment | inSingleQuote | inDoubleQuote))
            {
              // Records the colon's position and steps onto the first character of the name.
              aParamStartPos = (aStart++);
              bool quotedName = false;
              // A quoted name runs up to and including its closing quote, with any characters
              // inside.
              if (aStart < aEnd && aString[aStart] == '\"')
              {
                quotedName = true;
                aStart++;
              }
              // An unquoted name takes letters, digits, underscore, # and $, and stops at the
              // first other character.
              for (; aStart < aEnd; aStart++)
              {
                c = aString[aStart];

                if (quotedName)
                {
                  if (c == '\"')
                  {
                    aStart++;
                    break;
                  }
                }
                else
                  if (!(('0' <= c && c <= '9') || ('A' <= c && c <= 'Z') || ('a' <= c && c <= 'z') || (c == '_' || c == '#' || c == '$')))
                    break;
              }
              // A colon with no name after it, such as the one in :=, is not a bind, and scanning
              // goes on from the next character.
              if (aStart > aParamStartPos + 1)
                return aStart;
            }
            break;
          default:
            if (!(inLineComment | inBlockComment | inSingleQuote | inDoubleQuote))
            {
              // Bare words are reported only for these kinds, so Prepare can match the first
              // keyword and search DML for RETURNING, while SELECT and block bodies yield only
              // binds, literals and hints.
              if (sqlKind == LexemKind.None || sqlKind == LexemKind.Insert || 
                sqlKind == LexemKind.Update || sqlKind == LexemKind.Delete)
              {
                // Unlike bind names, bare words do not include #.
                if (('0' <= c && c <= '9') || ('A' <= c && c <= 'Z') || ('a' <= c && c <= 'z') || (c == '_' || c == '$'))
                {
                  aParamStartPos = aStart;
                  for (; aStart < aEnd; aStart++)
                  {
                    c = aString[aStart];
                    if (!(('0' <= c && c <= '9') || ('A' <= c && c <= 'Z') || ('a' <= c && c <= 'z') || (c == '_' || c == '$')))
                      break;
                  }
                  if (aStart > aParamStartPos)
                    return aStart;
                }
              }
            }
            break;
        }
      }
      // The end was reached without a token, so the caller's stop signal is -1.
      aParamStartPos = -1;
      return aStart;
    }

    /// <summary>
    /// Rewrites the N-prefixed literal that starts at aParamStartPos and is aParamLength characters
    /// long. It writes U, then copies the quotes and ASCII characters, and replaces every character
    /// of code 128 or above with a backslash and four upper-case hex digits. Example: N'é' becomes
    /// U'\00E9', which is four characters longer.
    /// </summary>
    private void StringToNString(StringBuilder aString, int aParamStartPos, int aParamLength)
    {
      // A start of -1 means no token was found, and the text is left unchanged.
      if (aParamStartPos < 0)
        return;
      // Room for the worst case, where every character becomes a five-character escape.
      char[] nString = new char[aParamLength * 5 + 1];
      if (aString[aParamStartPos] == 'N' || aString[aParamStartPos] == 'n')
        nString[0] = 'U'; 
      else
        nString[0] = 'U';
      int stringPos = 1;
      for (int j = aParamStartPos + 1; j < aParamStartPos + aParamLength; j++)
      {
        ushort c = aString[j]; // Unicode
        if (c < 128)
        {
          nString[stringPos++] = (char)c;
        }
        else
        {
          nString[stringPos++] = '\\';
          nString[stringPos++] = this.hexDigits[c >> 12];
          nString[stringPos++] = this.hexDigits[(c >> 8) & 0xf];
          nString[stringPos++] = this.hexDigits[(c >> 4) & 0xf];
          nString[stringPos++] = this.hexDigits[c & 0xf];
        }
      }

      if (stringPos > 0)
      {
        // The literal is replaced in place. The caller must shift its own positions by the growth,
        // which is four characters per escaped character.
        aString.Remove(aParamStartPos, aParamLength);
        aString.Insert(aParamStartPos, nString, 0, stringPos);
      }
    }

    /// <summary>
    /// One left-to-right pass of ParseArgumentName classifies the statement, records its binds and
    /// N-literals, and then builds sql, sqlPtr and sqlParams. The bind lists are rebuilt from
    /// scratch and columns and descriptors are cleared, so nothing from an earlier statement
    /// carries over.
    /// </summary>
    public override void Prepare(string aSql)
    {
      base.Prepare(aSql);

      descriptors = null;
      columns = null;
      parameterNames = new List<KeyValuePair<string, string>>();
      parameterStatement = new List<KeyValuePair<int, bool>>();
      state = CursorState.AssignedSql;

      sqlKind = LexemKind.None;
      isReturning = false;
      hint = null;
      // startPos is the index just past the last token; paramEndPos receives each token's start
      // from ParseArgumentName, with -1 meaning no more tokens.
      int startPos = 0;
      int paramEndPos = -1;

      StringBuilder sqlBuilder = new StringBuilder(aSql);
      // Names and keywords are cut from this snapshot, which is taken again whenever
      // StringToNString lengthens sqlBuilder.
      string oldSql = sqlBuilder.ToString();

      // A null aSql gives an empty statement: the loop never runs and no binds are recorded.
      int length = aSql != null ? aSql.Length : 0;

      string paramStr = "";
      
      // hasReturning limits the RETURNING search to one pass, and isLexemKind stops keyword
      // matching after the first match. q is true when the last word was a lone N or n, marking a
      // following literal as national.
      bool hasReturning = false;
      bool isMerge = false;
      bool q = false;
      bool isLexemKind = false;

      while (startPos < length)
      {
        startPos = ParseArgumentName(sqlBuilder, startPos, length, ref paramEndPos);

        if (paramEndPos == -1)
          break;

        char c = sqlBuilder[paramEndPos];

        switch (c)
        {
          case '\'':
            // A literal straight after a lone N is rewritten only when da.IsTerminator() holds and
            // the numeric server version is at least 10000.
            if (q && da.IsTerminator() && da.GetServerVersionNumeric() >= 10000)
            {
              // After the rewrite, startPos and length move by the growth so scanning resumes
              // after the new literal. oldSql is refreshed so later Substring offsets still line
              // up with sqlBuilder.
              int lengthBefore = sqlBuilder.Length;
              StringToNString(sqlBuilder, paramEndPos - 1, startPos - paramEndPos + 1);
              int grown = sqlBuilder.Length - lengthBefore;
              startPos += grown;
              length += grown;
              oldSql = sqlBuilder.ToString();
            }
            break;
          case ':':
            if (sqlKind == LexemKind.Create || startPos <= paramEndPos)
              break;

            int ind = -1;
            string paramName;
            // A quoted bind keeps its exact case. For :"MyVar" the key is MyVar and the text is
            // :"MyVar", while an unquoted :myVar gives key MYVAR and text :MYVAR.
            if (sqlBuilder[paramEndPos + 1] == '\"' && sqlBuilder[startPos - 1] == '\"')
            {
              paramName = oldSql.Substring(paramEndPos + 2, startPos - paramEndPos - 3);
              paramStr = ":" + oldSql.Substring(paramEndPos + 1, startPos - paramEndPos - 1);
            }
            else
            {
              paramName = oldSql.Substring(paramEndPos + 1, startPos - paramEndPos - 1).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
              paramStr = ":" + paramName;
            }
            // Case-sensitive linear search over the distinct names; the first occurrence of a name
            // is what adds it.
            for (int i = 0; i < parameterNames.Count; i++)
            {
              if (parameterNames[i].Key == paramName)
              {
                ind = i;
                break;
              }
            }
            if (ind == -1) // new parameter
            {
              parameterStatement.Add(new KeyValuePair<int, bool>(parameterNames.Count, true));
              parameterNames.Add(new KeyValuePair<string, string>(paramName, paramStr));
            }
            else 
            {
              // In BEGIN, DECLARE and CALL blocks a repeated name adds no occurrence, so "begin :a
              // := :a + 1; end;" binds once. MERGE is also a Block but still gets one entry per
              // occurrence.
              if (!isMerge && (sqlKind == LexemKind.Begin || sqlKind == LexemKind.Block))
                break;
              parameterStatement.Add(new KeyValuePair<int, bool>(ind, false));
            }
            break;
          default:
            // Only the first word that matches a keyword sets the kind. A word that matches none
            // leaves isLexemKind false, so the next word is tried as well; "FOO SELECT" becomes
            // Select.
            if (!isLexemKind)
            {
              bool checkReturning = false;

              // The first-character test skips the Substring for most words, and the comparison
              // ignores case. In the chain below, WITH maps to Select, MERGE, DECLARE and CALL to
              // Block, GRANT to Alter, and EXPLAIN to None.
              if ((c == 'C' || c == 'c') && (paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "CREATE")
              {
                sqlKind = LexemKind.Create;
                isLexemKind = true;
              }
              else if ((c == 'S' || c == 'W' || c == 's' || c == 'w') &&
                ((paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "SELECT" || paramStr.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "WITH"))
              {
                sqlKind = LexemKind.Select;
                isLexemKind = true;
              }
              else if ((c == 'U' || c == 'u') && (paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "UPDATE")
              {
                sqlKind = LexemKind.Update;
                isLexemKind = true;
                checkReturning = true;
              }
              else if ((c == 'D' || c == 'd') && (paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "DELETE")
              {
                sqlKind = LexemKind.Delete;
                isLexemKind = true;
                checkReturning = true;
              }
              else if ((c == 'I' || c == 'i') && (paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "INSERT")
              {
                sqlKind = LexemKind.Insert;
                isLexemKind = true;
                checkReturning = true;
              }
              else if ((c == 'M' || c == 'm') && (paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "MERGE")
              {
                sqlKind = LexemKind.Block;
                isLexemKind = true;
                isMerge = true;
              }
              else if ((c == 'D' || c == 'd') && (paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "DROP")
              {
                sqlKind = LexemKind.Drop;
                isLexemKind = true;
              }
              else if ((c == 'A' || c == 'a') && (paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "ALTER")
              {
                sqlKind = LexemKind.Alter;
                isLexemKind = true;
              }
              else if ((c == 'B' || c == 'b') && (paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "BEGIN")
              {
                sqlKind = LexemKind.Begin;
                isLexemKind = true;
              }
              else if ((c == 'D' || c == 'd') && (paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "DECLARE")
              {
                sqlKind = LexemKind.Block;
                isLexemKind = true;
              }
              else if ((c == 'C' || c == 'c') && (paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "CALL")
              {
                sqlKind = LexemKind.Block;
                isLexemKind = true;
              }
              else if ((c == 'G' || c == 'g') && (paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "GRANT")
              {
                sqlKind = LexemKind.Alter;
                isLexemKind = true;
              }
              else if ((c == 'E' || c == 'e') && (paramStr = oldSql.Substring(paramEndPos, startPos - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "EXPLAIN")
              {
                sqlKind = LexemKind.None;
                isLexemKind = true;
              }

              // For INSERT, UPDATE and DELETE, the rest of the text is searched once for the word
              // RETURNING, noting a hint on the way. startPos is not moved, so the main loop still
              // scans these tokens afterwards and records their binds.
              if (checkReturning && !hasReturning)
              {
                int paramStartPos2 = startPos;
                while (true)
                {
                  paramStartPos2 = ParseArgumentName(sqlBuilder, paramStartPos2, length, ref paramEndPos);

                  if (paramEndPos == -1)
                    break;

                  c = sqlBuilder[paramEndPos];
                  if ((c == 'R' || c == 'r') && (paramStr = oldSql.Substring(paramEndPos, paramStartPos2 - paramEndPos)).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "RETURNING")
                  {
                    // On a wire older than 8 the kind turns into Begin and the text is later
                    // wrapped in a block; on newer wires the request is told through isReturning.
                    if (!IsOracle8OrNewer)
                      sqlKind = LexemKind.Begin;
                    else
                      isReturning = true;

                    hasReturning = true;
                    break;
                  }
                  if (c == '/') // Take Hint
                  {
                    int differ = paramStartPos2 - paramEndPos;
                    if (differ > 5 && sqlBuilder[paramEndPos + 1] == '*' && sqlBuilder[paramEndPos + 2] == '+')
                      hint = oldSql.Substring(paramEndPos, differ);
                  }
                }
              }
            }
            // A one-character word N or n sets q. Any other one-character word except a quote
            // clears it, and so does a longer token.
            if (startPos - paramEndPos == 1)
            {
              if (c == 'N' || c == 'n')
              {
                q = true;
              }
              else if (c != '\'')
                q = false;
            }
            else
              q = false;
            break;
        }
      }
      
      if (!IsOracle8OrNewer && hasReturning)
      {
        // The older-wire RETURNING form runs as "begin <sql>; end;", with CRLF line ends turned
        // into LF inside the block.
        sql = "begin " + sqlBuilder.Replace("\r\n", "\n") + "; end;";
      }
      else
        sql = sqlBuilder.ToString();

      sqlPtr = da.GetOraEncoding().GetBytes(sql);
      
      // Walks the occurrences and keeps the index of each first occurrence in name order, as in
      // the :A, :B, :A example on the sqlParams field.
      sqlParams = new int[parameterNames.Count];

      int j1 = 0;
      for (int i = 0; i < parameterStatement.Count; i++)
      {
        if (parameterStatement[i].Value)
        {
          sqlParams[j1] = i;
          j1++;
        }
      }
    }

    /// <summary>
    /// Matches each supplied descriptor to a parsed bind by name and builds columns with one slot per
    /// occurrence. Raises ORA-01036 if Prepare has not run, if a name is unknown, or if some
    /// occurrence is left without a descriptor.
    /// </summary>
    public override void BindParameters(ColumnInfo2[] aDescr, byte [] aIndicators, Hashtable aToTable)
    {
      // buffer and metadata are used later by Execute. Per row, buffer holds the indicator and
      // length bytes, and metadata holds the values keyed by indicator offset.
      columns = null;
      buffer = aIndicators;
      metadata = aToTable;

      if (parameterNames == null || parameterStatement == null)
        throw new OracleException(1036, ResourceLookup.GetString("ORA01036"));

      if (aDescr != null)
      {
        int j = 0;
        columns = new ColumnInfo2[parameterStatement.Count];

        for (int i1 = 0; i1 < aDescr.Length; i1++)
        {
          ColumnInfo2 rec = aDescr[i1];
          string bname = rec.Name;
          // Normalizes the descriptor's name the same way Prepare does: a leading colon is
          // dropped, a quoted name is matched exactly and anything else is upper-cased. ":myVar"
          // matches MYVAR and "\"MyVar\"" matches MyVar.
          if (bname.Length >= 1 && bname[0] == ':')
            bname = bname.Substring(1);
          if (bname.Length >= 2 && bname[0] == '\"' && bname[bname.Length - 1] == '\"')
            bname = bname.Substring(1, bname.Length - 2);
          else
            bname = bname.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
          int index = -1;
          for (int i = 0; i < parameterNames.Count; i++)
          {
            if (parameterNames[i].Key == bname)
            {
              index = i;
              break;
            }
          }
          if (index == -1)
            throw new OracleException(1036, ResourceLookup.GetString("ORA01036"));

          // Every occurrence of the matched name gets its slot. All of them take the bind text as
          // Name; only the first receives the descriptor, and repeats are marked with DataType 0.
          for (int i = 0; i < parameterStatement.Count; i++)
          {
            if (parameterStatement[i].Key == index)
            {
              rec.Name = parameterNames[parameterStatement[i].Key].Value;

              if (parameterStatement[i].Value)
              {
                // For these string-like type codes, when conn.j() compares at or above "09", Size
                // is clamped: type 97 to 2000, binds in BEGIN or Block statements to 8000, others
                // to 4000, with 2 as the minimum. A size of 5000 in an UPDATE becomes 4000, and a
                // size of 0 becomes 2.
                switch (rec.DataType)
                {
                  case 1:
                  case 5:
                  case 11:
                  case 96:
                  case 97:
                  case 104:
                    {
                      if (string.Compare(conn.j(), "09") >= 0)
                      {
                        if (rec.DataType == 97)
                        {
                          if (rec.Size > 2000)
                            rec.Size = 2000;
                        }
                        else if (GetStatementKind() == LexemKind.Begin || GetStatementKind() == LexemKind.Block)
                        {
                          if (rec.Size > 8000)
                            rec.Size = 8000;
                        }
                        else
                        {
                          if (rec.Size > 4000)
                            rec.Size = 4000;
                        }

                        if (rec.Size < 2)
                          rec.Size = 2;
                      }
                      break;
                    }
                  default:
                    {
                      break;
                    }
                }
                columns[i] = rec;
              }
              else
                columns[i].DataType = 0;
              // Counts the occurrence slots filled so far.
              j++;
            }
          }
        }
        // Fewer filled slots than occurrences means some bind had no descriptor. For ":A, :B"
        // given only A, the count of 1 is less than 2 and the call throws.
        if (j < columns.Length)
          throw new OracleException(1036, ResourceLookup.GetString("ORA01036"));
      }
    }

    /// <summary>
    /// Only stores the output layout; the next request built by Execute or ExecuteBatch picks it
    /// up.
    /// </summary>
    public override void SetFetchData(ColumnInfo2[] aDescr, byte [] aIndicators, Hashtable aToTable)
    {
      descriptors = aDescr;
      outParamsType = aIndicators;
      outParamsObj = aToTable;
    }

    public override ColumnInfo2[] DescribeColumns()
    {
      if (funCode == 3)
      {
        // Takes the wire lock with isLocked and then the Monitor. Enter and Exit both use the
        // captured reference.
        da.OdarLock(isLocked);
        ConnectionContext odarPinned = da;
        
        Monitor.Enter(odarPinned);
        try 
        {
          // Below a numeric server version of 8000, columns come in pages. Each ColumnNamesRequest
          // starts at paramNumber, its columns are appended in order, and the next start is the
          // request's FetchedRows; a 0 ends the loop.
          if (da.GetServerVersionNumeric() < 8000)
          {
            descriptors = null;

            ushort paramNumber = 1;
            do
            {
              ColumnNamesRequest req = new ColumnNamesRequest(cursor.Ordinal, "", paramNumber, da);
              req.WriteRequest();
              req.ReadResponse();
              ColumnInfo2[] list = req.GetColumns();

              if (descriptors == null)
                descriptors = list;
              else
              {
                ColumnInfo2[] mergeDesc = new ColumnInfo2[descriptors.Length + list.Length];

                int i = 0;
                for (; i < descriptors.Length; i++)
                {
                  mergeDesc[i] = descriptors[i];
                }

                i = descriptors.Length;
                for (int j = 0; j < list.Length; j++)
                {
                  mergeDesc[i] = list[j];
                  i++;
                }

                descriptors = mergeDesc;
              }

              paramNumber = req.FetchedRows();
            } while (paramNumber != 0);
          }
          else
          {
            // On newer servers one BindRequest fills the descriptors, but only when none are known
            // yet, so earlier descriptors are returned as they are.
            if (descriptors == null)
            {
              BindRequest req = new BindRequest(cursor.Ordinal, null, da);
              req.Write();
              req.Read();
              this.descriptors = req.Parameters();
            }
          }
        }
        finally
        {
          Monitor.Exit(odarPinned);
        }
      }
      else
        this.descriptors = null;
      return this.descriptors;
    }

    /// <summary>
    /// The test is GetIOType() of at least 8; IsServer8i applies exactly the same test.
    /// </summary>
    private bool IsOracle8OrNewer
    {
      get { return da.GetIOType() >= 8; }
    }

    private bool IsServer8i
    {
      get { return IsOracle8OrNewer; }
    }

    private void RoundTrip(ExecuteRequestBase aRequest, int Iters)
    {
      // The iteration count goes out with the request; for array DML it is the number of rows sent
      // in one trip.
      aRequest.SetIters((uint)Iters);
      try
      {
        // Pending cursors on the connection are flushed before a procedure-path request is
        // written.
        if (aRequest is ProcedureRequest)
          conn.FlushPendingCursors();

        aRequest.Write();
      }
      catch
      {
        // A failed write resets the request, so the stored request object can be reconfigured and
        // reused by the next call.
        aRequest.Reset();
        throw;
      }
      try
      {
        aRequest.Read();
        // On a select's procedure path, the first response supplies the output descriptors when
        // none were given.
        if (this.sqlKind == LexemKind.Select && aRequest.IsProcedure() && this.descriptors == null)
          this.descriptors = aRequest.Params();
      }
      catch (OracleException)
      {
        // A server error marks the cursor through IsKey before it propagates.
        cursor.IsKey = true;
        throw;
      }
      finally
      {
        // Runs even after an error. The cursor number always comes from the response; when it is
        // non-zero, Name becomes the current SQL so a repeat skips resending the text, and funCode
        // takes the returned function code.
        cursor.Ordinal = aRequest.GetCursorID();
        if (cursor.Ordinal != 0)
        {
          cursor.Name = sql;
          funCode = aRequest.GetFun();
        }
      }
    }

    public override bool Execute(int aFetches, BindTarget aBehavior)
    {
      isResultGot = false;
      resultMsg = "";

      // Same lock order as DescribeColumns: OdarLock first, then the Monitor, held until the
      // finally below.
      da.OdarLock(isLocked);
      ConnectionContext odarPinned = da;

      Monitor.Enter(odarPinned);
      try 
      {
        // SingleRow adds mode bit 256. SequentialAccess adds 524288 only when a hint was found and
        // that hint does not contain APPEND_VALUES.
        uint mode = 0;
        if ((aBehavior & BindTarget.SingleRow) != 0)
          mode = 256u;
        if ((aBehavior & BindTarget.SequentialAccess) != 0 && hint != null && hint.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("APPEND_VALUES") < 0)
          mode |= 524288u;

        // Zero fetches is treated as one row.
        if (aFetches == 0)
          aFetches = 1;

        // Wires older than 8, or any bind with TypeMode above 0, force the second request path
        // below.
        bool executeMode = !IsOracle8OrNewer;

        // patch for correct buffer size (for bindings)
        if (columns != null)
        {
          // Each string-like bind gets the largest buffer any of its aFetches rows needs, capped
          // by the wire buffer, and the result replaces columns[i].Size.
          for (int i = 0; i < columns.Length; i++)
          {
            ColumnInfo2 bDescr = columns[i];
            if (bDescr.TypeMode > 0)
              executeMode = true;

            switch (bDescr.DataType)
            {
              case 1:
              case 5:
              case 11:
              case 96:
              case 97:
              case 104:
                {
                  int bufferSize = bDescr.Size;
                  for (int j = 0; j < aFetches; j++)
                  {
                    int ind = bDescr.IndOffset + j * bDescr.IndSize;
                    int alen = bDescr.LengthOffset + j * bDescr.LengthSize;
                    // Only rows whose two length bytes are both zero, or binds with no length
                    // offset, are measured; other rows keep the current size.
                    if (bDescr.LengthOffset < 0 || buffer[alen] == 0 && buffer[alen+1]==0)
                    {
                      string s = (string)metadata[ind];

                      if (s != null)
                      {
                        // National binds need Size times the bytes per character of the DA
                        // charset, capped at 4000 when Size is 4000 or less. Size 1500 at 3 bytes
                        // per character gives 4500, which is capped to 4000.
                        if (bDescr.CharsetForm == 2)
                        {
                          bool b = bDescr.Size <= 4000;
                          int charSize = bDescr.Size * NetProtocol.GetCharByteCount(da.GetDACharSet());
                          if (b && charSize > 4000)
                            charSize = 4000;
                          if (charSize > bufferSize)
                            bufferSize = charSize;
                        }
                        else if (!NetProtocol.IsFixedWidthCharset(da.GetBindOraCharSetID()) && bDescr.TypeMode == 0)
                        {
                          // A variable-width bind charset with TypeMode 0 measures the real
                          // encoded byte count of the string.
                          int byteCount = da.GetOraEncoding().GetByteCount(s);

                          if (byteCount > bufferSize)
                            bufferSize = byteCount;
                        }
                        else
                        {
                          // Otherwise the need is Size times the bytes per character of the bind
                          // charset, with the same 4000 cap.
                          bool b = bDescr.Size <= 4000;
                          int charSize = bDescr.Size * NetProtocol.GetCharByteCount(da.GetBindOraCharSetID());
                          if (b && charSize > 4000)
                            charSize = 4000;
                          if (charSize > bufferSize)
                            bufferSize = charSize;
                        }
                        int maxSize;
                        // The cap is GetBufSize()/3 when the bind is not national,
                        // NetProtocol.IsTransientCode holds for the server charset and the bind
                        // charset differs; otherwise it is GetBufSize()*2. Type 96 gets one byte
                        // less.
                        if (bDescr.CharsetForm != 2 && NetProtocol.IsTransientCode((int)da.GetServerOraCharSetID()) && da.GetBindOraCharSetID() != da.GetServerOraCharSetID())
                          maxSize = da.GetBufSize()/3;
                        else
                          maxSize = da.GetBufSize() * 2;

                        if (bDescr.DataType == 96)
                          maxSize--;

                        if (bufferSize > maxSize)
                          bufferSize = maxSize;
                      }
                      else if (NetProtocol.GetDefaultByteCount(da.GetServerOraCharSetID()) > 1 && da.IsTerminator() && bDescr.TypeMode == 0)
                      {
                        // For a null value with a multibyte server charset, IsTerminator and
                        // TypeMode 0, a zero-length row with a length offset limits the buffer to
                        // 2000.
                        if (bDescr.LengthOffset > 0 && buffer[alen]==0 && buffer[alen+1] == 0 && (bufferSize > 2000))
                          bufferSize = 2000;
                      }
                    }
                  }
                  // bufferSize starts at Size and only grows, except at the caps, so the slot ends
                  // with the largest need across the rows.
                  columns[i].Size = bufferSize;
                  break;
                }
              default:
                break;
            }
          }
        }

        // Starts from the request kept by the previous call, if any.
        ExecuteRequestBase round = request;

        // The procedure path is taken when it is not forced off and the kind is DML, BEGIN, Block
        // or a select on 8i. None, CREATE, DROP and ALTER always take the second path.
        if (!executeMode && sqlKind != LexemKind.None && sqlKind != LexemKind.Create && sqlKind != LexemKind.Drop && sqlKind != LexemKind.Alter &&
          (sqlKind != LexemKind.Select || IsServer8i))
        {
          // With no cursor yet, one is taken from the connection's result state.
          if (cursor.Ordinal == 0)
            cursor = conn.TakeResultState();

          int iterations;
          // Blocks run one trip per fetch with a single iteration each, so aFetches 3 means 3
          // trips. Selects make one trip with 0 iterations and fetch later; DML makes one trip
          // carrying all aFetches rows.
          if (sqlKind == LexemKind.Begin || sqlKind == LexemKind.Block)
          {
            iterations = aFetches;
            aFetches = 1;
          }
          else if (sqlKind == LexemKind.Select)
          {
            iterations = 1;
            aFetches = 0;
          }
          else
            iterations = 1;

          // The bind position and batch position reported by each trip are fed into the next one,
          // so block iterations walk through the bind rows.
          int position = 0;
          int batchPosition = 0;
          for (int n = 0; n < iterations; n++)
          {
            byte[] sqlMemory = null;
            // Bit 32 is always set. Bit 1 and the SQL bytes are added for selects or when the
            // cursor last ran different text.
            uint requestMode = mode | 32u;
            if (sqlKind == LexemKind.Select || cursor.Name != sql)
            {
              requestMode |= 1u;
              sqlMemory = sqlPtr;
            }

            // Any stored request that is not a ProcedureRequest is replaced; a ProcedureRequest is
            // reconfigured for this trip, with output descriptors cleared.
            if (!(round is ProcedureRequest))
            {
              request = new ProcedureRequest(cursor.Ordinal, sqlKind, isReturning, requestMode, sqlMemory, columns, sqlParams, buffer, metadata,
                                                  null, this.outParamsType, this.outParamsObj, false, queryBufSize, da);
              round = request;
            }
            else
            {
              round.SetMode(requestMode);
              round.SetSQL(sqlMemory);
              round.SetParams(columns);
              round.SetOutDescriptors(null);
              round.SetParamsType(buffer);
              round.SetParamsObj(metadata);
              round.SetOutParamsType(outParamsType);
              round.SetOutParamsObj(outParamsObj);
              round.SetDefaultBuff(false);
              round.SetDPLend(false);
            }
            round.SetPosition(position);
            round.SetBatchPosition(batchPosition);
            RoundTrip(round, aFetches);
            position = round.GetPosition();
            batchPosition = round.GetBatchPosition();
          }
        }
        else
        {
          // The second path clears the connection's result state. It opens a cursor with
          // CursorRequest2 only for selects or forced execute mode, so other statements can go out
          // with cursor 0.
          conn.ClearResultState();

          if (cursor.Ordinal == 0 && (sqlKind == LexemKind.Select || executeMode))
          {
            CursorRequest2 exrequest = new CursorRequest2(da);
            exrequest.WriteRequest();
            exrequest.ReadResponse();
            cursor.Ordinal = exrequest.CursorStatus();
          }

          byte[] sqlMemory = null;

          // The text is sent only when the cursor last ran a different statement.
          if (cursor.Name != sql)
          {
            mode |= 1u;
            sqlMemory = sqlPtr;
          }
          
          mode |= 32u;
          
          // Selects fetching more than one row also get bit 64.
          if (sqlKind == LexemKind.Select && aFetches > 1)
          {
            mode |= 64u;
          }

          // With no stored request a new ExecuteRequestBase is built; otherwise whatever request
          // exists, even a ProcedureRequest, is reconfigured and its positions reset to 0.
          if (round == null)
          {
            request = new ExecuteRequestBase(cursor.Ordinal, sqlKind, isReturning, mode, sqlMemory, columns, sqlParams, buffer, metadata,
                                                  this.descriptors, this.outParamsType, this.outParamsObj, false, queryBufSize, da);
            round = request;
          }
          else
          {
            round.SetMode(mode);
            round.SetSQL(sqlMemory);
            round.SetParams(columns);
            round.SetOutDescriptors(descriptors);
            round.SetParamsType(buffer);
            round.SetParamsObj(metadata);
            round.SetOutParamsType(outParamsType);
            round.SetOutParamsObj(outParamsObj);
            round.SetDefaultBuff(false);
            round.SetDPLend(false);
            round.SetPosition(0);
            round.SetBatchPosition(0);
          }
          RoundTrip(round, aFetches);
        }

        // The result message is rebuilt from this run's function code and warning.
        isResultGot = false;
        resultMsg = "";
        switch (GetFunctionCode())
        {
          case StatementType.CreateProcedure:
          case StatementType.AlterProcedure:
          case StatementType.AlterView:
          case StatementType.CreateTrigger:
          case StatementType.AlterTrigger:
          case StatementType.CreateType:
          case StatementType.AlterType:
          case StatementType.CreateTypeBody:
          case StatementType.AlterTypeBody:
          case StatementType.CreateFunction:
          case StatementType.AlterFunction:
          case StatementType.CreatePackage:
          case StatementType.AlterPackage:
          case StatementType.CreatePackageBody:
          case StatementType.AlterPackageBody:
          case StatementType.AlterSynonym:
            // For CREATE or ALTER of stored program units, on server version "10" or later, the
            // result is flagged with code 24439.
            if (string.Compare(OracleIdentifierUtils.NormalizeVersion(conn.ServerVersion), "10") >= 0)
            {
              isResultGot = true;
              resultMsg = "24439";
            }
            break;
          case StatementType.Insert:
          case StatementType.Update:
          case StatementType.Delete:
          case StatementType.Merge:
            // DML reports affected rows; every other statement leaves rowCount at -1.
            rowCount = round.GetRowCount();
            break;
          case StatementType.Select:
            // A select records the fetched rows only when rows were requested, which on the
            // procedure path is never, since aFetches was set to 0 there.
            if (aFetches > 0)
              iterationCount = round.GetRowCount();
            rowCount = -1;
            break;
          default:
            rowCount = -1;
            break;
        }

        // Warning 24344 is turned into the ORA24344 message; other warnings set nothing.
        if (round.GetWarning() != 0)
        {
          if (round.GetWarning() == 24344)
          {
            isResultGot = true;
            resultMsg = ResourceLookup.GetString("ORA24344");
          }
        }
        returnCode = round.GetStatus();
        funcKeys = round.GetFuncKeys();
        handleKeys = round.GetHandleKeys();
        // Normal state is what allows ExecuteBatch.
        state = CursorState.Normal;

        // True while the cursor has more rows to fetch.
        return !round.IsAtEOF();
      }
      finally 
      {
        Monitor.Exit(odarPinned);
      }
    }

    public override bool ExecuteBatch(int aPartCount)
    {
      ConnectionContext odarPinned = da;
      
      Monitor.Enter(odarPinned);
      try
      {
        // Fetching before a successful Execute throws ORA-24338.
        if (state < CursorState.Normal)
          throw new OracleException(24338, ResourceLookup.GetString("ORA24338"));

        da.OdarLock(isLocked);

        ExecuteRequestBase round = request;

        // With no stored request, a fetch-only request is built: mode 64, no SQL and no binds,
        // with the default buffer on. Selects on 8i use a ProcedureRequest.
        if (round == null)
        {
          if ((sqlKind == LexemKind.Select) && IsServer8i)
            request = new ProcedureRequest(cursor.Ordinal, sqlKind, isReturning, 64u, null, null, null, buffer, metadata, 
                                                this.descriptors, this.outParamsType, this.outParamsObj, true, queryBufSize, da);
          else
            request = new ExecuteRequestBase(cursor.Ordinal, sqlKind, isReturning, 64u, null, null, null, buffer, metadata, 
                                                this.descriptors, this.outParamsType, this.outParamsObj, true, queryBufSize, da);

          round = request;
        }
        else
        {
          // A stored request has its SQL and binds cleared so this trip only fetches.
          round.SetMode(64u);
          round.SetSQL(null);
          round.SetParams(null);
          round.SetOutDescriptors(descriptors);
          round.SetParamsType(buffer);
          round.SetParamsObj(metadata);
          round.SetOutParamsType(outParamsType);
          round.SetOutParamsObj(outParamsObj);
          round.SetDefaultBuff(true);
          round.SetPosition(0);
          round.SetBatchPosition(0);
        }

        // aPartCount sets both the iteration count and the part count of the fetch.
        round.SetIters((uint)aPartCount);
        round.SetPartCount(aPartCount);
        // A procedure request with queryBufSize 0 sends a DocumentHost message with option 5
        // instead of writing itself; the reply is still read through the request.
        if (round.IsProcedure() && queryBufSize == 0)
        {
          DocumentHost host = new DocumentHost(cursor.Ordinal, aPartCount, da);
          host.SetOption(5);
          host.Write();
        }
        else
          round.Write();
        round.Read();

        // isAtEnd is set from the same end flag that the return value is based on.
        iterationCount = round.GetRowCount();
        isAtEnd = round.IsAtEOF();

        return !round.IsAtEOF();
      }
      finally 
      {
        Monitor.Exit(odarPinned);
      }
    }

    public override void AdjustErrorOffset(OracleException aException)
    {
      // An error position past the text is pulled back to the last character, so with 20
      // characters a position of 25 becomes 19; empty text is left unchanged.
      if (GetSqlText().Length > 0 && aException.GetErrorPosition() > GetSqlText().Length - 1)
        aException.SetErrorPosition(GetSqlText().Length - 1);
    }

    public override bool IsHandleEmpty() 
    {
      return cursor.Ordinal == 0;
    }

    public override int GetRowCount()
    {
      return rowCount;
    }

    public override int GetPrefetchSize()
    {
      // Prefetch is not supported here: the size reads as 0 and SetPrefetchSize ignores its
      // argument.
      return 0;
    }

    public override void SetPrefetchSize(int Key)
    {
      //do nothing
    }

    public override CursorState GetCursorState()
    {
      return state;
    }

    public override LexemKind GetStatementKind()
    {
      return sqlKind;
    }

    public override StatementType GetFunctionCode()
    {
      // Function codes beyond the table map to None instead of throwing.
      if (funCode >= functionCodes.Length)
        return StatementType.None;
      else
        return functionCodes[funCode];
    }

    public override int GetIterationCount()
    {
      return iterationCount;
    }

    public override string GetErrorText()
    {
      // The handle keys win when present; otherwise the function keys from the same response are
      // decoded.
      if (handleKeys != null && handleKeys.Length != 0)
        return RawStringDecoder.Decode(handleKeys, handleKeys.Length);
      else
        return RawStringDecoder.Decode(funcKeys);
    }

    public short GetHandleId()
    {
      return cursor.Ordinal;
    }

    public override bool Equals(object aOInst)
    {
      // Anything that is not an OracleStatement falls back to the base equality.
      OracleStatement stmt = aOInst as OracleStatement;

      if (null == stmt)
        return base.Equals(aOInst);
      else
        return (stmt.GetHandleId() == GetHandleId());
    }

    public override int GetHashCode()
    {
      return GetHandleId().GetHashCode();
    }
    
    #region private
    /// <summary>
    /// Indexed by funCode from the server response; entries without a matching statement type hold
    /// None.
    /// </summary>
    private static StatementType[] functionCodes = {
      StatementType.None, StatementType.CreateTable, StatementType.Insert, StatementType.Select, StatementType.None, StatementType.None, StatementType.Update, StatementType.Delete, StatementType.None, StatementType.None,
      StatementType.None, StatementType.None, StatementType.DropTable, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.Grant, StatementType.Revoke, StatementType.None,
      StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.CreateProcedure, StatementType.AlterProcedure, StatementType.LockTable, StatementType.None, StatementType.Rename, StatementType.Comment,
      StatementType.Audit, StatementType.NoAudit, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None,
      StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.Commit, StatementType.Rollback, StatementType.Savepoint, StatementType.PlSqlExecute, StatementType.SetTransaction, StatementType.None,
      StatementType.None, StatementType.CreateUser, StatementType.None, StatementType.None, StatementType.None, StatementType.SetRole, StatementType.None, StatementType.None, StatementType.None, StatementType.CreateTrigger,
      StatementType.AlterTrigger, StatementType.None, StatementType.AnalyzeTable, StatementType.AnalyzeIndex, StatementType.AnalyzeCluster, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None,
      StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.CreateType, StatementType.None, StatementType.AlterRole,
      StatementType.AlterType, StatementType.CreateTypeBody, StatementType.AlterTypeBody, StatementType.None, StatementType.None, StatementType.TruncateTable, StatementType.TruncateCluster, StatementType.None, StatementType.None, StatementType.None,
      StatementType.None, StatementType.CreateFunction, StatementType.AlterFunction, StatementType.None, StatementType.CreatePackage, StatementType.AlterPackage, StatementType.None, StatementType.CreatePackageBody, StatementType.AlterPackageBody, StatementType.None,
      StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None,
      StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None,
      StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None,
      StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None,
      StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None,
      StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None,
      StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None,
      StatementType.CallMethod, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None,
      StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.Merge,
      StatementType.None, StatementType.None, StatementType.AlterSynonym, StatementType.None, StatementType.None, StatementType.None, StatementType.None, StatementType.None};
    #endregion // private
  }
}
