using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A server's message during a call (InfoMessage, code 15), which no file held; written from the logon
  /// requests, which hand it on with its text, number and source.
  /// </summary>
  public class OracleInfoMessageEventArgs : EventArgs
  {
    private readonly string message;
    private readonly int code;
    private readonly string source;

    public OracleInfoMessageEventArgs(string message, int code, string source)
    {
      this.message = message;
      this.code = code;
      this.source = source;
    }

    public string Message
    {
      get { return message; }
    }

    public int Code
    {
      get { return code; }
    }

    public string Source
    {
      get { return source; }
    }
  }
}
