using System;

namespace Devart.SytaTor
{
  /// <summary>Disposal of what may not have been made.</summary>
  public static class DisposableExtensions
  {
    /// <summary>Disposes the object when there is one.</summary>
    public static void TryDispose(this IDisposable disposable)
    {
      if (disposable != null)
        disposable.Dispose();
    }
  }
}
