using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The location of an object read from a server: the connection it was read through.
  /// </summary>
  public interface IServerLocation : ILocation
  {
    IDataConnectionSupport Connection { get; }
  }
}
