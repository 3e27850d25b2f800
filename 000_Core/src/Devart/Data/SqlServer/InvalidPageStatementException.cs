// The SQL Server data provider's paging error (Devart.Data.SqlServer.InvalidPageStatementException), which no part of
// the tree holds: the server refused to read the statement a page at a time (a server cursor over it).
using System;

namespace Devart.Data.SqlServer
{
  [Serializable]
  public class InvalidPageStatementException : SqlException
  {
    public InvalidPageStatementException(System.Data.SqlClient.SqlException exception)
      : base(exception)
    {
    }
  }
}
