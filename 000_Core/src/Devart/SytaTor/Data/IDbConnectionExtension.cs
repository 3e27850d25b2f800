using System;
using System.Data;
using Devart.Common;
using Devart.SytaTor.Connectivity;

namespace Devart.SytaTor.Data
{
  /// <summary>
  /// A provider's connection as the studio uses it.
  /// </summary>
  public interface IDbConnectionExtension : IDbConnection
  {
    /// <summary>Whether the connection, when lost, tries to reconnect by itself.</summary>
    bool LocalFailover { get; set; }

    event DbConnectionErrorEventHandler Error;

    event StateChangeEventHandler StateChange;

    event ConnectionLostEventHandler ConnectionLost;
  }
}
