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

    event EventHandler<DbStatementExecuteEventArgs> StatementExecute;

    event EventHandler<ScriptErrorEventArgs> Error;
  }
}
