using System;

namespace Devart.SytaTor.Data
{
  /// <summary>
  /// An error met while a script was read or run, at a line and position; a handler sets Ignore to go on with the script.
  /// </summary>
  public class ScriptErrorEventArgs : EventArgs
  {
    public ScriptErrorEventArgs(Exception exception, int lineNumber, int linePosition)
    {
      Exception = exception;
      LineNumber = lineNumber;
      LinePosition = linePosition;
    }

    public Exception Exception { get; private set; }

    public int LineNumber { get; private set; }

    public int LinePosition { get; private set; }

    public bool Ignore { get; set; }
  }
}
