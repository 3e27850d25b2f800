using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>An error met on database objects; a handler sets Handled and chooses the Action that follows.</summary>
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
  }
}
