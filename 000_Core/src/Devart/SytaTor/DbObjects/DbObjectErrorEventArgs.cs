using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// An error met while describing or generating objects; a handler sets Handled and the Action to take.
  /// </summary>
  public class DbObjectErrorEventArgs : EventArgs
  {
    public DbObjectErrorEventArgs(bool handled, Exception exception, IDbObject[] dbObjects, ErrorAction action)
    {
      Handled = handled;
      Exception = exception;
      DbObjects = dbObjects;
      Action = action;
    }

    public bool Handled { get; set; }

    public Exception Exception { get; private set; }

    public IDbObject[] DbObjects { get; private set; }

    public ErrorAction Action { get; set; }

    /// <summary>Group whose describing failed as a whole; null when the error is of single objects.</summary>
    public string GroupName { get; set; }
  }
}
