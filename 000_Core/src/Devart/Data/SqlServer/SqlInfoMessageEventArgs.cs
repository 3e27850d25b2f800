// Stand-in for the vendor's SQL Server data provider (Devart.Data.SqlServer), which no registry serves: SqlInfoMessageEventArgs.
using System;

namespace Devart.Data.SqlServer
{
  /// <summary>The informational messages (PRINT, RAISERROR of low severity, row counts...) a SQL Server connection received.</summary>
  public sealed class SqlInfoMessageEventArgs : EventArgs
  {
    public SqlInfoMessageEventArgs(System.Data.SqlClient.SqlInfoMessageEventArgs e)
    {
      Errors = new SqlErrorCollection(e.Errors);
      Message = e.Message;
      Source = e.Source;
    }

    public SqlErrorCollection Errors { get; private set; }

    /// <summary>The messages' texts, one a line.</summary>
    public string Message { get; private set; }

    public string Source { get; private set; }
  }
}
