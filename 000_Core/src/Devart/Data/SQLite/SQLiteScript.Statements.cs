using Devart.Common;

namespace Devart.Data.SQLite
{
  /// <summary>
  /// Splits an SQLite script into statements for ScriptExecutor: a statement ends at a semicolon
  /// or at the end of the text; inside CREATE TRIGGER the BEGIN ... END body is one statement
  /// (semicolons between BEGIN and its END do not split, and CASE ... END inside the body does not
  /// close it). Whitespace, comments and empty statements between semicolons are skipped.
  /// </summary>
  internal partial class SQLiteScript
  {
    protected override bool ReadStatement(out Devart.Common.SqlStatement statement)
    {
      statement = null;
      bool streaming = Script.GetReader() != null;
      if (streaming)
        Script.MarkTokenStart();

      TokenInfo first = null;
      TokenInfo last = null;
      TokenInfo token;
      bool trigger = false;
      int blocks = 0;
      int cases = 0;
      while (true)
      {
        token = Script.NextToken();
        if (token.Category == TokenType.EndOfFile)
          break;
        if (token.Category == TokenType.WhiteSpace || token.Category == TokenType.Comment)
        {
          // Text before the first real token stays out of the statement.
          if (first == null && streaming)
            Script.MarkTokenStart();
          continue;
        }
        if (token.Category == TokenType.Operator && token.Line == SqlTokens.Semicolon && blocks == 0)
        {
          if (first != null)
            break;
          if (streaming)
            Script.MarkTokenStart();
          continue;
        }
        if (first == null)
          first = token;
        if (token.Category == TokenType.Keyword)
        {
          if (token.Line == SqlKeywordTable.TriggerToken && last != null && last.Line == SqlTokens.Create)
            trigger = true;
          else if (token.Line == SqlKeywordTable.TriggerToken && IsTemporaryCreate(first, last))
            trigger = true;
          else if (trigger && token.Line == SqlKeywordTable.BeginToken)
            blocks++;
          else if (blocks > 0 && token.Line == SqlKeywordTable.EndToken)
          {
            if (cases > 0)
              cases--;
            else
              blocks--;
          }
        }
        // CASE stands in the SQLite keyword table, so it comes as a Keyword token too.
        if (blocks > 0 && string.Compare(token.ToString(), "CASE", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
          cases++;
        last = token;
      }

      if (first == null)
        return false;

      string text = null;
      if (streaming)
        // A reader can't be read again: the text is taken now, up to the end of the last token.
        text = Script.EndCapture(token.LastIndex - last.LastIndex);
      int lineStart = first.Begin();
      statement = CreateStatement(first.EndColumn, last.LastIndex - first.EndColumn, first.Extra() + 1, first.EndColumn - lineStart + 1, text, ClassifyError(first));
      return true;
    }

    /// <summary>CREATE TEMP TRIGGER / CREATE TEMPORARY TRIGGER: the word before TRIGGER follows CREATE.</summary>
    private static bool IsTemporaryCreate(TokenInfo first, TokenInfo previous)
    {
      if (first == null || previous == null || first.Line != SqlTokens.Create || first == previous)
        return false;
      string word = previous.ToString();
      return string.Compare(word, "TEMP", true, System.Globalization.CultureInfo.InvariantCulture) == 0
        || string.Compare(word, "TEMPORARY", true, System.Globalization.CultureInfo.InvariantCulture) == 0;
    }
  }
}
