/*
 * Defines two internal exception types. ServerTimeoutException adds a detail string to a timeout.
 * HttpScriptException can be built from text, from another exception, or by serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Devart.Common
{
  internal class ServerTimeoutException : TimeoutException
  {
    private string detail = string.Empty;

    public ServerTimeoutException()
    { }

    public ServerTimeoutException(string message)
      : base(message)
    { }

    public ServerTimeoutException(string message, string detail)
      : base(message)
    {
      // A null detail is stored as empty, so GetDetail never returns null.
      this.detail = (detail == null) ? string.Empty : detail;
    }

    public ServerTimeoutException(string message, Exception innerException)
      : base(message, innerException)
    { }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetDetail()
    {
      return detail;
    }
  }

  [Serializable]
  internal class HttpScriptException : Exception
  {
    public HttpScriptException(string text)
      : base(text)
    {
    }

    /// <summary>
    /// Only e.Message is kept; e is not attached as the inner exception.
    /// </summary>
    public HttpScriptException(Exception e)
      : base(e.Message)
    {
    }

    protected HttpScriptException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
