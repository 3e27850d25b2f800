namespace Devart.Data.PostgreSql
{
  /// <summary>The severity of a server message (error and notice responses) and the code of a failed connection.</summary>
  internal enum ErrorCodes
  {
    Unknown,
    Debug,
    Log,
    Info,
    Notice,
    Warning,
    Error,
    Fatal,
    Panic,
    ConnectionFailure
  }
}
