using System;

namespace Devart.Common
{
  /// <summary>A script's statement as it is run: its text, where it stands and its kind.</summary>
  internal class ExecuteEventArgs : EventArgs
  {
    public ExecuteEventArgs(string text, int startOffset, int endOffset, int lineNumber, int columnNumber, System.Data.StatementType statementType)
    {
      Text = text;
      StartOffset = startOffset;
      EndOffset = endOffset;
      LineNumber = lineNumber;
      ColumnNumber = columnNumber;
      StatementType = statementType;
    }

    public string Text { get; private set; }
    public int StartOffset { get; private set; }
    public int EndOffset { get; private set; }
    public int LineNumber { get; private set; }
    public int ColumnNumber { get; private set; }
    public System.Data.StatementType StatementType { get; private set; }

    /// <summary>What the script does with the statement (a handler sets it).</summary>
    public ScriptAction Action { get; set; }

    /// <summary>The reader of the statement, where a handler ran it itself.</summary>
    protected System.Data.IDataReader dataReader;
  }
}
