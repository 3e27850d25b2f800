using System;
using System.Globalization;

namespace Devart.Common
{
  /// <summary>
  /// A select statement split around its WHERE clause: Filter is the condition (empty when there
  /// is none), and ToString puts the statement together again with the current Filter, before
  /// any GROUP BY, HAVING, ORDER BY or LIMIT. Keywords inside quotes or parentheses are not taken.
  /// </summary>
  internal sealed class CommandFilterInfo
  {
    private static readonly string[] TailKeywords = { "GROUP", "HAVING", "ORDER", "LIMIT", "PROCEDURE", "FOR", "LOCK", "INTO" };

    private string head;
    private string tail;

    public string Filter { get; set; }

    private CommandFilterInfo()
    {
    }

    public static CommandFilterInfo Create(string sql, CommandFilterInfoType type)
    {
      if (sql == null)
        throw new ArgumentNullException("sql");
      int where = FindKeyword(sql, 0, new[] { "WHERE" });
      int tailStart = FindKeyword(sql, where < 0 ? 0 : where + 5, TailKeywords);
      if (tailStart < 0)
        tailStart = sql.Length;
      CommandFilterInfo info = new CommandFilterInfo();
      if (where < 0 || where > tailStart)
      {
        info.head = sql.Substring(0, tailStart).TrimEnd();
        info.Filter = string.Empty;
      }
      else
      {
        info.head = sql.Substring(0, where).TrimEnd();
        info.Filter = sql.Substring(where + 5, tailStart - where - 5).Trim();
      }
      info.tail = sql.Substring(tailStart).Trim();
      return info;
    }

    public override string ToString()
    {
      string text = head;
      if (!string.IsNullOrEmpty(Filter))
        text += " WHERE " + Filter;
      if (tail.Length > 0)
        text += " " + tail;
      return text;
    }

    /// <summary>The position of the first of the keywords, as a whole word outside quotes and parentheses; -1 if none.</summary>
    private static int FindKeyword(string sql, int start, string[] keywords)
    {
      int depth = 0;
      char quote = '\0';
      for (int i = start; i < sql.Length; i++)
      {
        char c = sql[i];
        if (quote != '\0')
        {
          if (c == quote)
            quote = '\0';
          continue;
        }
        if (c == '\'' || c == '"' || c == '`')
          quote = c;
        else if (c == '(')
          depth++;
        else if (c == ')')
          depth--;
        else if (depth == 0 && char.IsLetter(c) && (i == 0 || !IsWordChar(sql[i - 1])))
        {
          foreach (string keyword in keywords)
            if (string.Compare(sql, i, keyword, 0, keyword.Length, true, CultureInfo.InvariantCulture) == 0 &&
              (i + keyword.Length == sql.Length || !IsWordChar(sql[i + keyword.Length])))
              return i;
        }
      }
      return -1;
    }

    private static bool IsWordChar(char c)
    {
      return char.IsLetterOrDigit(c) || c == '_' || c == '$';
    }
  }
}
