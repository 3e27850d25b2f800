namespace Devart.Data.PostgreSql
{
  /// <summary>Whether a connection asks the server for SSL: never, when the server will, first, or always.</summary>
  internal enum SslMode
  {
    Disable,
    Allow,
    Prefer,
    Require
  }
}
