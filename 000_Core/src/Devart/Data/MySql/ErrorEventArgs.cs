using System;

namespace Devart.Data.MySql
{
  /// <summary>
  /// A failed statement or connection of a MySqlConnection, raised through its Error event: the
  /// server's error code (-1 for an error of no server), the message and the SQL state.
  /// </summary>
  internal class ErrorEventArgs : EventArgs
  {
    public ErrorEventArgs(int code, string message, string sqlState)
    {
      Code = code;
      Message = message;
      SqlState = sqlState;
    }

    public int Code { get; private set; }

    public string Message { get; private set; }

    public string SqlState { get; private set; }
  }
}
