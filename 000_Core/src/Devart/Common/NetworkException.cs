using System;

namespace Devart.Common
{
  /// <summary>
  /// A failure of a connection's transport (its channel closed, a tunnel broke), with the
  /// server's detail where one was given.
  /// </summary>
  internal class NetworkException : Exception
  {
    private readonly string detail;

    public NetworkException(string message, string detail)
      : base(message)
    {
      this.detail = detail ?? string.Empty;
    }

    public NetworkException(string message, string detail, Exception inner)
      : base(message, inner)
    {
      this.detail = detail ?? string.Empty;
    }

    public string GetDetail()
    {
      return detail;
    }
  }
}
