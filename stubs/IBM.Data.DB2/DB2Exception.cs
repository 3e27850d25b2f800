// Stand-in for IBM.Data.DB2.DB2Exception, DB2Error and DB2ErrorCollection (IBM's DB2 client): a
// server or client error with its SQLSTATE, native code and message.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace IBM.Data.DB2
{
  public class DB2Error
  {
    public DB2Error(string sqlState, int nativeError, string message) { SQLState = sqlState; NativeError = nativeError; Message = message; }
    public string SQLState { get; }
    public int NativeError { get; }
    public string Message { get; }
    public int RowNumber { get; set; } = -1;
    public override string ToString() => "ERROR [" + SQLState + "] " + Message;
  }

  public class DB2ErrorCollection : IEnumerable
  {
    private readonly List<DB2Error> errors = new List<DB2Error>();
    internal DB2ErrorCollection(params DB2Error[] items) { errors.AddRange(items); }
    public int Count => errors.Count;
    public DB2Error this[int index] => errors[index];
    public IEnumerator GetEnumerator() => errors.GetEnumerator();
  }

  public class DB2Exception : DbException
  {
    public DB2Exception(params DB2Error[] errors)
      : base(errors.Length > 0 ? errors[0].ToString() : string.Empty, errors.Length > 0 ? errors[0].NativeError : 0)
    {
      Errors = new DB2ErrorCollection(errors);
    }
    public DB2ErrorCollection Errors { get; }
  }
}
