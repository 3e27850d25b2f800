namespace Devart.Data.MySql
{
  /// <summary>How grave a connection's error is (ConnectionMonitor.RaiseError).</summary>
  internal enum ErrorSeverity
  {
    Error
  }
}
