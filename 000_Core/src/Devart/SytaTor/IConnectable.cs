using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A document or tool window that works on one connection, which the connection bar changes.
  /// </summary>
  public interface IConnectable
  {
    bool AllowChangeConnection { get; }

    bool ConnectOnActivate { get; set; }

    IDataConnectionSupport ConnectionSupport { get; set; }

    Guid Provider { get; }
  }
}
