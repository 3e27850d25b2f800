using System;
using System.Data;

namespace Devart.Common
{
  /// <summary>One statement of a script: its text, where it stands (offsets, line and column) and what kind it is.</summary>
  internal class ScriptStatement
  {
    private readonly string text;
    private readonly int startOffset;
    private readonly int endOffset;
    private readonly int lineNumber;
    private readonly int columnNumber;
    private readonly StatementType statementType;

    public ScriptStatement(string text, int startOffset, int endOffset, int lineNumber, int columnNumber)
    {
      this.text = text;
      this.startOffset = startOffset;
      this.endOffset = endOffset;
      this.lineNumber = lineNumber;
      this.columnNumber = columnNumber;
      statementType = TypeOf(text);
    }

    private static StatementType TypeOf(string text)
    {
      string trimmed = text.TrimStart();
      int end = 0;
      while (end < trimmed.Length && char.IsLetter(trimmed[end]))
        end++;
      switch (trimmed.Substring(0, end).ToUpperInvariant())
      {
        case "SELECT":
        case "WITH":
          return System.Data.StatementType.Select;
        case "INSERT":
          return System.Data.StatementType.Insert;
        case "UPDATE":
          return System.Data.StatementType.Update;
        case "DELETE":
          return System.Data.StatementType.Delete;
        default:
          return System.Data.StatementType.Batch;
      }
    }

    public string Text() { return text; }
    public int StartOffset() { return startOffset; }
    public int EndOffset() { return endOffset; }
    public int LineNumber() { return lineNumber; }
    public int ColumnNumber() { return columnNumber; }
    public StatementType StatementType() { return statementType; }
  }
}
