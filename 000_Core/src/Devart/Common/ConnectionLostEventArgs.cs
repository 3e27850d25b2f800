using System;

namespace Devart.Common
{
  /// <summary>
  /// Data of a connection's ConnectionLost event: the error that broke the connection and the
  /// number of the reconnect attempt.
  /// </summary>
  public class ConnectionLostEventArgs : EventArgs
  {
    public ConnectionLostEventArgs(Exception exception, int attemptNumber)
    {
      this.Exception = exception;
      this.AttemptNumber = attemptNumber;
    }

    /// <summary>The error that broke the connection.</summary>
    public Exception Exception { get; private set; }

    /// <summary>The reconnect attempt this event is for, from 1.</summary>
    public int AttemptNumber { get; private set; }

    /// <summary>Why the connection was lost.</summary>
    public ConnectionLostCause Cause { get; set; }

    /// <summary>What the provider does next, as the handler decides; NotSet raises the error.</summary>
    public RetryMode RetryMode { get; set; }
  }
}
