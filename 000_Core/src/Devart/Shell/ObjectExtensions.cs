using System;

namespace Devart.Shell
{
  /// <summary>Helpers on any object.</summary>
  public static class ObjectExtensions
  {
    /// <summary>Disposes <paramref name="value"/> when it is disposable; does nothing otherwise (or for null).</summary>
    public static void TryDispose(this object value)
    {
      IDisposable disposable = value as IDisposable;
      if (disposable != null)
        disposable.Dispose();
    }
  }
}
