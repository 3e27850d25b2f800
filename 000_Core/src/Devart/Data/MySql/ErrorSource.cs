namespace Devart.Data.MySql
{
  /// <summary>The work in which a connection's error arose (ConnectionMonitor.RaiseError).</summary>
  internal enum ErrorSource
  {
    Transaction
  }
}
