using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// An error met while objects were described or scripted: the objects it concerns (or, for a
  /// whole group, the group's name), the exception, and what the handler decides to do next.
  /// </summary>
  public class DbObjectErrorEventArgs : EventArgs
  {
    private readonly Exception exception;
    private readonly IDbObject[] dbObjects;

    public DbObjectErrorEventArgs(bool handled, Exception exception, IDbObject[] dbObjects, ErrorAction action)
    {
      Handled = handled;
      this.exception = exception;
      this.dbObjects = dbObjects;
      Action = action;
    }

    public Exception Exception
    {
      get { return exception; }
    }

    /// <summary>The objects the error concerns; null when it concerns a whole group.</summary>
    public IDbObject[] DbObjects
    {
      get { return dbObjects; }
    }

    /// <summary>The group (object type) whose listing failed, when no single object is named.</summary>
    public string GroupName { get; set; }

    /// <summary>Whether a handler has decided the action.</summary>
    public bool Handled { get; set; }

    public ErrorAction Action { get; set; }
  }
}
