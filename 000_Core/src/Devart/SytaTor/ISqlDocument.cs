using System;
using System.Collections.Generic;
using System.Data;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A SQL document: its text, the operation that runs it, and the result tables it shows.
  /// </summary>
  public interface ISqlDocument : IDocument
  {
    IAsyncSqlOperation AsyncSqlOperation { get; }

    bool AllowChangeConnection { get; }

    string Sql { get; set; }

    void StartExecution();

    void ShowData(IList<DataTable> dataTables);
  }
}
