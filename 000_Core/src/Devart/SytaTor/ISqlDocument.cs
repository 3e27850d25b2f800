using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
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

    /// <summary>Runs the document's SQL, fetching rows from the page that begins at the offset.</summary>
    void StartExecution(int pageOffset);

    /// <summary>Whether the document may run its SQL now (a connection, nothing running).</summary>
    bool CanExecute();

    /// <summary>Runs a fragment of the document's text (the text and where it stands in the document).</summary>
    void StartFragmentExecution(string text, Rectangle range);

    void ShowData(IList<DataTable> dataTables);
  }
}
