/*
 * Immutable generic pair with value equality. Equals and GetHashCode combine both components
 * through their default equality comparers, so two pairs with equal components compare equal and
 * hash alike.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Devart.Data.Marketo
{
  #region Pair
  internal sealed class Pair<T0, T1>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 second;

    [DebuggerHidden]
    public Pair(T0 i, T1 v)
    {
      first = i;
      second = v;
    }

    public T0 First => first;

    public T1 Second => second;

    [DebuggerHidden]
    public override string ToString()
    {
      StringBuilder output = new StringBuilder();
      // The doubled braces emit literal braces. For example, a pair of 1 and "a" prints as { i =
      // 1, v = a }.
      output.AppendFormat("{{ i = {0}, v = {1} }}", this.first, this.second);
      return output.ToString();
    }

    [DebuggerHidden]
    public override bool Equals(object value)
    {
      var valueTyped = value as Pair<T0, T1>;
      return valueTyped != null
             && EqualityComparer<T0>.Default.Equals(first, valueTyped.first)
             && EqualityComparer<T1>.Default.Equals(second, valueTyped.second);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
      // Hash combining: start from a seed, then for each component multiply by a constant and add
      // that component's hash, with unchecked overflow wrapping.
      var hashCode = 1987714233;
      hashCode = hashCode * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(this.first);
      hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.second);
      return hashCode;
    }
  }
  #endregion
}
