using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  public static class DictionaryExtensions
  {
    /// <summary>The value stored under <paramref name="key"/>, or <paramref name="defaultValue"/> when there is none.</summary>
    public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
    {
      TValue value;
      return dictionary.TryGetValue(key, out value) ? value : defaultValue;
    }
  }
}
