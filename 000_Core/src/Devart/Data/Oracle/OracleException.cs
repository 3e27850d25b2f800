using System.Data.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The Oracle provider's error: an Oracle error number (ORA-nnnnn) and its text. Written from its
  /// callers in 097 (new OracleException(code, text); catch blocks read Code / GetErrorCode()).
  /// </summary>
  public class OracleException : DbException
  {
    private readonly int code;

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
  }
}
