using System.Collections.Generic;
using System.ComponentModel;

namespace Devart.SytaTor
{
  /// <summary>
  /// Connections about to be removed; a handler may cancel the removal.
  /// </summary>
  public class ConnectionsCancelEventArgs : CancelEventArgs
  {
    public ConnectionsCancelEventArgs(IList<IDataConnection> connections)
    {
      Connections = connections;
    }

    public IList<IDataConnection> Connections { get; }
  }
}
