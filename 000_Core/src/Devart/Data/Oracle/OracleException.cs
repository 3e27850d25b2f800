using System.Data.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The Oracle provider's error: an Oracle error number (ORA-nnnnn) and its text. Written from its
  /// callers in 097 (new OracleException(code, text); catch blocks read Code / GetErrorCode(); the
  /// server's status sets the error's position in the SQL text (a), which the statement keeps inside it).
  /// </summary>
  public class OracleException : DbException
  {
    private readonly int code;
    private int position;

    public OracleException(int code, string message)
      : base(message)
    {
      this.code = code;
    }

    public int Code
    {
      get { return code; }
    }

    public int GetErrorCode()
    {
      return code;
    }

    public int GetErrorPosition()
    {
      return position;
    }

    public void SetErrorPosition(int value)
    {
      position = value;
    }

    internal void a(int value)
    {
      position = value;
    }

    /// <summary>The errors of an array-bound statement's iterations, when the server sent them (ExecuteResponse).</summary>
    public OracleBatchErrorCollection BatchErrors { get; private set; }

    internal void a(OracleBatchErrorCollection errors)
    {
      BatchErrors = errors;
    }
  }
}
