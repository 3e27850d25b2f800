using System;
using System.Collections.Generic;

namespace Devart.Ole.UndoManager
{
  /// <summary>
  /// Units done as one step (the query builder's undo task: a paste, a re-link): undo takes them back from the last,
  /// and the manager keeps their undo as the redo step. A task opened inside another adds its units to the outer one.
  /// </summary>
  public class ParentUndoUnit : IOleParentUndoUnit, IOleUndoUnit
  {
    private readonly List<IOleUndoUnit> units = new List<IOleUndoUnit>();
    private readonly string description;

    public ParentUndoUnit(string description)
    {
      this.description = description ?? string.Empty;
    }

    public bool IsEmpty
    {
      get { return units.Count == 0; }
    }

    public void Do(IOleUndoManager pUndoManager)
    {
      ParentUndoUnit reverse = new ParentUndoUnit(description);
      pUndoManager.Open(reverse);
      for (int i = units.Count - 1; i >= 0; i--)
        units[i].Do(pUndoManager);
      pUndoManager.Close(reverse, 1);
    }

    public int GetDescription(out string pBstr)
    {
      pBstr = description;
      return 0;
    }

    public void GetUnitType(out Guid pClsid, out int plID)
    {
      pClsid = Guid.Empty;
      plID = 0;
    }

    public void OnNextAdd()
    {
    }

    public void Open(IOleParentUndoUnit pPUU)
    {
    }

    public int Close(IOleParentUndoUnit pPUU, int fCommit)
    {
      return 0;
    }

    public void Add(IOleUndoUnit pUU)
    {
      units.Add(pUU);
    }

    public int FindUnit(IOleUndoUnit pUU)
    {
      return units.Contains(pUU) ? 0 : 1;
    }

    public void GetParentState(out uint pdwState)
    {
      pdwState = 0;
    }
  }
}
