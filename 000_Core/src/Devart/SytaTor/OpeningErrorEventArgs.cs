using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// An error met while a connection opened; a handler that deals with it sets Handled, else the opening is cancelled.
  /// </summary>
  public class OpeningErrorEventArgs : EventArgs
  {
    public OpeningErrorEventArgs(Exception exception)
    {
      Exception = exception;
    }

    public Exception Exception { get; private set; }

    public bool Handled { get; set; }
  }
}
