using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A statement that the executor is about to run: the statement, where it starts in the document (line and
  /// position, moved by the executor for a fragment or a nested script), the result tables read so far and the count
  /// of statements of the run.
  /// </summary>
  public class StatementExecutingEventArgs : EventArgs
  {
    public StatementExecutingEventArgs(ISqlStatement statement, int tables, int statementCount)
    {
      Statement = statement;
      Tables = tables;
      StatementCount = statementCount;
      if (statement != null)
      {
        LineNumber = statement.LineNumber;
        LinePosition = statement.LinePosition;
        Text = statement.Text;
      }
    }

    public ISqlStatement Statement { get; private set; }

    public int Tables { get; private set; }

    public int StatementCount { get; private set; }

    public int LineNumber { get; set; }

    public int LinePosition { get; set; }

    /// <summary>The text that runs: the statement's, unless a handler gives another.</summary>
    public string Text { get; set; }
  }
}
