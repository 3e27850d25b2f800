/*
 * Keeps IPlanItem objects in a CollectionBase list; reading an index outside the list returns null
 * rather than throwing.
 */
using System;
using System.Collections;

namespace Devart.SytaTor
{
  public class PlanItemCollection: CollectionBase
  {
    public PlanItemCollection()
      : base()
    {}

    public void Add(IPlanItem item)
    {
      this.List.Add(item);
    }

    public IPlanItem this[int index]
    {
      get
      {
        if ((index >= 0) && (index < this.List.Count))
        {
          return (IPlanItem)this.List[index];
        }

        return null;
      }
    }
  }
}
