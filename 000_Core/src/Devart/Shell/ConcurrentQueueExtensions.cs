using System.Collections.Concurrent;

namespace Devart.Shell
{
  /// <summary>
  /// Empties a concurrent queue (the framework's queue has no Clear before .NET Core).
  /// </summary>
  public static class ConcurrentQueueExtensions
  {
    public static void Clear<T>(this ConcurrentQueue<T> queue)
    {
      T item;
      while (queue.TryDequeue(out item))
      {
      }
    }
  }
}
