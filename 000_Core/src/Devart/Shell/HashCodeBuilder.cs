using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Combines the hash codes of several values into one (for GetHashCode of a class with several fields).
  /// </summary>
  public struct HashCodeBuilder
  {
    private int hash;
    private bool started;

    public void Add<T>(T value)
    {
      if (!started)
      {
        hash = 17;
        started = true;
      }
      unchecked
      {
        hash = hash * 31 + (value == null ? 0 : EqualityComparer<T>.Default.GetHashCode(value));
      }
    }

    /// <summary>The combined hash code of the values.</summary>
    public static int BuildHashCode(params object[] values)
    {
      HashCodeBuilder builder = new HashCodeBuilder();
      foreach (object value in values)
        builder.Add(value);
      return builder.ToHashCode();
    }

    public int ToHashCode()
    {
      return started ? hash : 17;
    }
  }
}
