using System;
using System.Collections;
using System.IO;
using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
  /// <summary>
  /// A SQL script of a provider (DataConnectionSupport.CreateScript): split into its statements (Statements), run
  /// statement by statement on Connection, telling each statement before it runs (StatementExecute) and each error
  /// (Error).
  /// </summary>
  public interface IDbScript
  {
    IDbConnectionExtension Connection { get; set; }

    string ScriptText { get; set; }

    IList Statements { get; }

    void Open(TextReader reader);

    void Execute();

    /// <summary>Runs the next statement and gives its reader; false when no statement is left.</summary>
    bool ExecuteNext(out System.Data.IDataReader reader);

    /// <summary>Stops the script: the running statement is cancelled on the server and no other one starts.</summary>
    void Cancel();

    event EventHandler<DbStatementExecuteEventArgs> StatementExecute;

    event EventHandler<ScriptErrorEventArgs> Error;
  }
}
