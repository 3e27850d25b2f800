using System;
using System.Collections.Generic;

namespace Devart.ComponentModel.Extensions
{
  /// <summary>Runs an action on each item of a sequence (077 CustomSyntaxEdit: lines.ForEach(state.AppendLineAt)).</summary>
  public static class CollectionExtensions
  {
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
      if (source == null)
        throw new ArgumentNullException("source");
      if (action == null)
        throw new ArgumentNullException("action");
      foreach (T item in source)
        action(item);
    }
  }
}
