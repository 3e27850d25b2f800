using System;

namespace Devart.Data.MySql
{
  /// <summary>
  /// An error of the MySQL protocol: an error packet of the server (code, SQL state, message) or
  /// a client error (2000-2999: lost connection, commands out of sync, SSL, ...).
  /// </summary>
  internal class MySqlError : MySqlException
  {
    public MySqlError(int code)
      : base(code)
    {
    }

    public MySqlError(int code, string message)
      : base(code, message)
    {
    }

    public MySqlError(int code, string message, Exception inner)
      : base(code, message, inner)
    {
    }

    public MySqlError(int code, string message, string sqlState)
      : base(code, message, sqlState)
    {
    }
  }
}
