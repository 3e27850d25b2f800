using System;

namespace Devart.SytaTor.Data
{
  /// <summary>
  /// A statement that a script has read and is about to run: its text, kind, place in the script (offset, line and
  /// position) and its status, which a handler sets (Canceled or Executed stops the script).
  /// </summary>
  public class DbStatementExecuteEventArgs : EventArgs
  {
    public DbStatementExecuteEventArgs(ISqlStatement statement, string text, SqlStatementType statementType, long offset, int lineNumber, int linePosition)
    {
      Statement = statement;
      Text = text;
      StatementType = statementType;
      Offset = offset;
      LineNumber = lineNumber;
      LinePosition = linePosition;
      StatementStatus = SqlStatementStatus.StatementPrepare;
    }

    public ISqlStatement Statement { get; private set; }

    public string Text { get; private set; }

    public SqlStatementType StatementType { get; private set; }

    public long Offset { get; private set; }

    public int LineNumber { get; private set; }

    public int LinePosition { get; private set; }

    public SqlStatementStatus StatementStatus { get; set; }
  }
}
