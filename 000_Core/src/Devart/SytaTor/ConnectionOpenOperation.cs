using System;
using Devart.Shell.Common.AsyncOperation;

namespace Devart.SytaTor
{
  /// <summary>
  /// Opens the given connections on a worker thread (those not open yet), stopping at a cancel.
  /// </summary>
  public class ConnectionOpenOperation : AsyncOperation
  {
    /// <summary>The connections to open.</summary>
    public IDataConnectionSupport[] Connections { get; set; }

    protected override void DoWork()
    {
      if (this.Connections == null)
        return;
      foreach (IDataConnectionSupport connection in this.Connections)
      {
        if (this.CancelRequested)
          return;
        if (connection != null && !connection.IsOpen)
          connection.Open();
      }
    }
  }
}
