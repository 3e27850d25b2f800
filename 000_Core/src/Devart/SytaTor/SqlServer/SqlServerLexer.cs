using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using Devart.Shell.LanguageService;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The colorizer of SQL Server's source (IEditorSource.CodeColorizer): it colours keywords,
  /// strings, comments, numbers and variables of T-SQL lines; a block comment carries its state
  /// into the next line. Its styles are the scheme's tokens, so the editor's colour options reach them.
  /// </summary>
  internal class SqlServerLexer : VelneNo.Syntax.Lexer.Lexer, ICodeLexer
  {
    internal const int InBlockComment = 1;

    internal static readonly Regex Token = new Regex(
      @"(?<comment>--.*$)|(?<block>/\*)|(?<string>N?'(?:[^']|'')*'?)|(?<ident>\[(?:[^\]]|\]\])*\]?|""(?:[^""]|"""")*""?)|(?<variable>@@?\w+)|(?<number>\b\d+(?:\.\d+)?\b)|(?<word>[A-Za-z_#][\w#$]*)",
      RegexOptions.Compiled);

    internal static readonly HashSet<string> Keywords = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
    {
      "ADD", "ALL", "ALTER", "AND", "ANY", "AS", "ASC", "BACKUP", "BEGIN", "BETWEEN", "BREAK", "BY", "CASCADE", "CASE",
      "CATCH", "CHECK", "CLOSE", "CLUSTERED", "COLUMN", "COMMIT", "CONSTRAINT", "CONTINUE", "CREATE", "CROSS", "CURSOR",
      "DATABASE", "DEALLOCATE", "DECLARE", "DEFAULT", "DELETE", "DESC", "DISTINCT", "DROP", "ELSE", "END", "EXEC",
      "EXECUTE", "EXISTS", "FETCH", "FOREIGN", "FROM", "FULL", "FUNCTION", "GO", "GOTO", "GRANT", "GROUP", "HAVING",
      "IF", "IN", "INDEX", "INNER", "INSERT", "INTO", "IS", "JOIN", "KEY", "LEFT", "LIKE", "MERGE", "NOCOUNT",
      "NONCLUSTERED", "NOT", "NULL", "OF", "OFF", "ON", "OPEN", "OR", "ORDER", "OUTER", "OUTPUT", "OVER", "PRIMARY",
      "PRINT", "PROC", "PROCEDURE", "REFERENCES", "RESTORE", "RETURN", "RETURNS", "REVOKE", "RIGHT", "ROLLBACK",
      "SCHEMA", "SELECT", "SET", "TABLE", "THEN", "TOP", "TRAN", "TRANSACTION", "TRIGGER", "TRUNCATE", "TRY", "UNION",
      "UNIQUE", "UPDATE", "USE", "VALUES", "VIEW", "WHEN", "WHERE", "WHILE", "WITH"
    };

    private readonly short keyword, text, comment, number, variable, identifier;

    private ITextStrings strings;

    public SqlServerLexer()
    {
      this.keyword = this.AddStyle("Keyword", Color.Blue, FontStyle.Regular);
      this.text = this.AddStyle("String", Color.Red, FontStyle.Regular);
      this.comment = this.AddStyle("Comment", Color.Green, FontStyle.Regular);
      this.number = this.AddStyle("Number", Color.DarkCyan, FontStyle.Regular);
      this.variable = this.AddStyle("Variable", Color.Maroon, FontStyle.Regular);
      this.identifier = this.AddStyle("Identifier", Color.Black, FontStyle.Regular);
    }

    /// <summary>The lines the editor holds (ICodeLexer.SetStrings), which the source reads its words from.</summary>
    internal ITextStrings Strings
    {
      get { return this.strings; }
    }

    private short AddStyle(string name, Color foreColor, FontStyle fontStyle)
    {
      IEntry entry = this.GetRules().Tokens().AddEntry();
      entry.Name = name;
      entry.ForeColor = foreColor;
      entry.TextStyle = fontStyle;
      return (short)(entry.Index + 1);
    }

    /// <summary>Stores the style of each character (0: none); answers the state the next line starts in.</summary>
    public override int ScanStyles(int state, int line, string text, ref short[] styles)
    {
      if (string.IsNullOrEmpty(text))
        return state;
      for (int i = 0; i < text.Length; i++)
        styles[i] = 0;
      int position = 0;
      while (position < text.Length)
      {
        if (state == InBlockComment)
        {
          int end = text.IndexOf("*/", position, System.StringComparison.Ordinal);
          int stop = end < 0 ? text.Length : end + 2;
          Fill(styles, position, stop, this.comment);
          if (end < 0)
            return state;
          state = 0;
          position = stop;
          continue;
        }
        Match match = Token.Match(text, position);
        if (!match.Success)
          break;
        position = match.Index + match.Length;
        if (match.Groups["block"].Success)
        {
          state = InBlockComment;
          Fill(styles, match.Index, position, this.comment);
          continue;
        }
        short style = match.Groups["comment"].Success ? this.comment
          : match.Groups["string"].Success ? this.text
          : match.Groups["ident"].Success ? this.identifier
          : match.Groups["variable"].Success ? this.variable
          : match.Groups["number"].Success ? this.number
          : Keywords.Contains(match.Value) ? this.keyword : (short)0;
        Fill(styles, match.Index, position, style);
      }
      return state;
    }

    private static void Fill(short[] styles, int start, int end, short style)
    {
      for (int i = start; i < end; i++)
        styles[i] = style;
    }

    public void SetStrings(ITextStrings strings)
    {
      this.strings = strings;
    }

    public IList<char> GetSupportedDelimiters(char[] defaultDelimiters)
    {
      return defaultDelimiters;
    }
  }
}
