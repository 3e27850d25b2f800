using System.ComponentModel;

namespace Devart.SytaTor
{
  /// <summary>
  /// A connection about to be modified or removed; a handler may cancel the change.
  /// </summary>
  public class ConnectionCancelEventArgs : CancelEventArgs
  {
    public ConnectionCancelEventArgs(IDataConnection connection)
    {
      Connection = connection;
    }

    public IDataConnection Connection { get; }
  }
}
