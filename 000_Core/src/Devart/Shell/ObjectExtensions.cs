using System;

namespace Devart.Shell
{
  /// <summary>Helpers on any object.</summary>
  public static class ObjectExtensions
  {
    /// <summary>Whether the value stands for SQL NULL (null or DBNull).</summary>
    public static bool IsNull(this object value)
    {
      return value == null || value is DBNull;
    }

    /// <summary>Disposes <paramref name="value"/> when it is disposable; does nothing otherwise (or for null).</summary>
    public static void TryDispose(this object value)
    {
      IDisposable disposable = value as IDisposable;
      if (disposable != null)
        disposable.Dispose();
    }
  }
}
