using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A value lent for a while: disposing the lease hands the value back to whoever lent it.
  /// </summary>
  public interface ILease<out T> : IDisposable
  {
    T Value { get; }
  }
}
