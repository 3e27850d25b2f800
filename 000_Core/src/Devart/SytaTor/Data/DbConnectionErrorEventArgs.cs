using System;

namespace Devart.SytaTor.Data
{
  /// <summary>
  /// An error that a database connection reports.
  /// </summary>
  public class DbConnectionErrorEventArgs : EventArgs
  {
    public DbConnectionErrorEventArgs(Exception exception)
    {
      Exception = exception;
    }

    public Exception Exception { get; private set; }

    /// <summary>The error's message.</summary>
    public string Message
    {
      get { return Exception == null ? string.Empty : Exception.Message; }
    }
  }
}
