using System;

namespace Devart.SytaTor.SourceControl
{
  /// <summary>
  /// A connection of the connection list renamed (035 DataConnectionService.RaiseConnectionRenamed): the
  /// connection and the name it had, which the source control links were made under.
  /// </summary>
  public class ConnectionRenamedEventArgs : EventArgs
  {
    public ConnectionRenamedEventArgs(IDataConnection connection, string oldName)
    {
      Connection = connection;
      OldName = oldName;
    }

    public IDataConnection Connection { get; private set; }

    public string OldName { get; private set; }
  }
}
