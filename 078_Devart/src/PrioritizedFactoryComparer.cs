/*
 * Orders factories by ascending priority, returning -1, 1, or 0 for equal priorities.
 */
using System.Collections.Generic;

internal sealed class PrioritizedFactoryComparer : IComparer<PrioritizedFactory>
{
  public int Compare(PrioritizedFactory x, PrioritizedFactory y)
  {
    if (x.GetPriority() < y.GetPriority())
      return -1;
    if (x.GetPriority() > y.GetPriority())
      return 1;
    return 0;
  }
}
