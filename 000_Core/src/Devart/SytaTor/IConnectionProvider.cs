using System;

namespace Devart.SytaTor
{
  /// <summary>An object that belongs to a connection (a database object).</summary>
  public interface IConnectionProvider
  {
    IDataConnectionSupport ConnectionSupport { get; }
  }
}
