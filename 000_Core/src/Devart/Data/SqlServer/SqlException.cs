// Stand-in for the vendor's SQL Server data provider (Devart.Data.SqlServer), which no registry serves: SqlException.
using System;
using System.Data.Common;

namespace Devart.Data.SqlServer
{
  /// <summary>
  /// An error SQL Server returned, with all its messages; the first message gives its number, state, class
  /// and line. Made from the framework's SQL client exception, which it keeps as its inner exception.
  /// </summary>
  [Serializable]
  public class SqlException : DbException
  {
    public SqlException(System.Data.SqlClient.SqlException exception)
      : base(exception.Message, exception)
    {
      Errors = new SqlErrorCollection(exception.Errors);
      HResult = exception.HResult;
    }

    public SqlErrorCollection Errors { get; private set; }

    public byte Class
    {
      get { return Errors.Count > 0 ? Errors[0].Class : (byte)0; }
    }

    public int LineNumber
    {
      get { return Errors.Count > 0 ? Errors[0].LineNumber : 0; }
    }

    public int Number
    {
      get { return Errors.Count > 0 ? Errors[0].Number : 0; }
    }

    public string Procedure
    {
      get { return Errors.Count > 0 ? Errors[0].Procedure : null; }
    }

    public string Server
    {
      get { return Errors.Count > 0 ? Errors[0].Server : null; }
    }

    public byte State
    {
      get { return Errors.Count > 0 ? Errors[0].State : (byte)0; }
    }
  }
}
