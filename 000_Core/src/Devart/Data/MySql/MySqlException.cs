using System;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The other half of the MySQL provider's exception (095 Common/bc.cs): the server's or the
  /// client's error code and the SQL state a 4.1 server gives; an exception made from a code alone
  /// takes the client's message for it (ErrorClassifier).
  /// </summary>
  internal partial class MySqlException
  {
    private int code;
    private string sqlState = string.Empty;

    internal MySqlException(int code)
      : this(code, ErrorClassifier.a(code))
    {
    }

    internal MySqlException(int code, string message)
      : base(message)
    {
      this.code = code;
    }

    internal MySqlException(int code, string message, Exception inner)
      : base(message, inner)
    {
      this.code = code;
    }

    internal MySqlException(int code, string message, string sqlState)
      : base(message)
    {
      this.code = code;
      this.sqlState = sqlState ?? string.Empty;
    }

    public int GetErrorCode()
    {
      return code;
    }

    public string GetSqlState()
    {
      return sqlState;
    }

    public int ErrorCode
    {
      get { return code; }
    }

    public int Number
    {
      get { return code; }
    }

    public int a()
    {
      return code;
    }
  }
}
