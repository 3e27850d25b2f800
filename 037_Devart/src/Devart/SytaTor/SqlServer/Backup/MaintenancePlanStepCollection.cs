/*
 * Keeps maintenance plan steps in order and links each step to the one before it through
 * PreviousStep. Add and Insert keep that chain intact. Clear, Remove and CopyTo throw, so the
 * collection can only grow. Steps can be looked up by reference or by exact ordinal name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Devart.SytaTor.SqlServer.Backup
{
  [DebuggerDisplay("Count = {Count}")]
  internal class MaintenancePlanStepCollection : ICollection<MaintenancePlanStep>, IEnumerable<MaintenancePlanStep>, IEnumerable
  {
    private List<MaintenancePlanStep> list = new List<MaintenancePlanStep>();

    public int Count
    {
      get
      {
        return this.list.Count;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    public MaintenancePlanStep this[int index]
    {
      get
      {
        return this.list[index];
      }
    }

    /// <summary>
    /// The first item added keeps whatever PreviousStep it already had; each later item is linked
    /// to the current last step.
    /// </summary>
    public void Add(MaintenancePlanStep item)
    {
      Guard.ArgumentNotNull((object) item, nameof (item));
      if (this.list.Count == 0)
      {
        this.list.Add(item);
      }
      else
      {
        item.PreviousStep = this.list.Last<MaintenancePlanStep>();
        this.list.Add(item);
      }
    }

    /// <summary>
    /// The name match is ordinal and case-sensitive; a null stepName matches only steps whose Name
    /// is null.
    /// </summary>
    public bool Contains(string stepName)
    {
      for (int index = 0; index < this.list.Count; ++index)
      {
        if (string.Equals(this.list[index].Name, stepName, StringComparison.Ordinal))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Index 0 works even on an empty list. Any other index must be below Count, so Insert cannot
    /// append; use Add for that. Example: with [A, B, C], Insert(1, X) makes B point back to X,
    /// gives [A, X, B, C], and links X to A.
    /// </summary>
    public void Insert(int index, MaintenancePlanStep item)
    {
      if (index == 0)
      {
        if (this.list.Count > 0)
          this.list[0].PreviousStep = item;
        item.PreviousStep = (MaintenancePlanStep) null;
        this.list.Insert(0, item);
      }
      else
      {
        if (index >= this.list.Count)
          throw new ArgumentOutOfRangeException();
        item.PreviousStep = (MaintenancePlanStep) null;
        this.list[index].PreviousStep = item;
        this.list.Insert(index, item);
        if (index - 1 >= 0)
          item.PreviousStep = this.list[index - 1];
        else
          item.PreviousStep = (MaintenancePlanStep) null;
      }
    }

    /// <summary>
    /// Clear, CopyTo and Remove throw NotSupportedException, so the PreviousStep chain is never
    /// broken by removal.
    /// </summary>
    public void Clear()
    {
      throw new NotSupportedException();
    }

    public bool Contains(MaintenancePlanStep item)
    {
      return this.list.Contains(item);
    }

    public void CopyTo(MaintenancePlanStep[] array, int arrayIndex)
    {
      throw new NotSupportedException();
    }

    public bool Remove(MaintenancePlanStep item)
    {
      throw new NotSupportedException();
    }

    public IEnumerator<MaintenancePlanStep> GetEnumerator()
    {
      return (IEnumerator<MaintenancePlanStep>) this.list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return (IEnumerator) this.list.GetEnumerator();
    }
  }
}
