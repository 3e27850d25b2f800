using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Devart.Ole.UndoManager
{
  /// <summary>
  /// An OLE undo manager that keeps its own undo and redo stacks (the query builder's diagram undo).
  /// Changed is raised when a stack changes; the state that the manager was created in is its clean
  /// state, and CleanStateChanged is raised when undo, redo or a new unit enters or leaves it.
  /// </summary>
  public class UndoManager : IOleUndoManager
  {
    private const int S_OK = 0;
    private const int S_FALSE = 1;
    private const int E_NOTIMPL = unchecked((int)0x80004001);

    private readonly List<IOleUndoUnit> undoStack = new List<IOleUndoUnit>();
    private readonly List<IOleUndoUnit> redoStack = new List<IOleUndoUnit>();
    private IOleParentUndoUnit openParent;
    private int openDepth;
    private bool enabled = true;
    private bool undoing;
    private bool redoing;
    private int position;
    private int cleanPosition;

    public event EventHandler Changed;

    public event EventHandler CleanStateChanged;

    /// <summary>True while the units done since the clean state have all been undone again.</summary>
    public bool IsCleanState
    {
      get { return position == cleanPosition; }
    }

    public void Open(IOleParentUndoUnit pPUU)
    {
      if (!enabled || pPUU == null)
        return;
      if (openParent != null)
        openParent.Open(pPUU);
      else
        openParent = pPUU;
      openDepth++;
    }

    public int Close(IOleParentUndoUnit pPUU, int fCommit)
    {
      if (openParent == null)
        return S_FALSE;
      openDepth--;
      if (openDepth > 0)
        return openParent.Close(pPUU, fCommit);
      IOleParentUndoUnit parent = openParent;
      openParent = null;
      IOleUndoUnit unit = parent as IOleUndoUnit;
      if (fCommit != 0 && unit != null)
        Add(unit);
      return S_OK;
    }

    public void Add(IOleUndoUnit pUU)
    {
      if (!enabled || pUU == null)
        return;
      if (openParent != null)
      {
        openParent.Add(pUU);
        return;
      }
      bool wasClean = IsCleanState;
      if (undoing)
      {
        redoStack.Add(pUU);
      }
      else
      {
        if (undoStack.Count > 0)
          undoStack[undoStack.Count - 1].OnNextAdd();
        undoStack.Add(pUU);
        if (!redoing)
        {
          redoStack.Clear();
          if (cleanPosition > position)
            cleanPosition = -1;
          position++;
        }
      }
      OnChanged(wasClean);
    }

    public int GetOpenParentState(out uint pdwState)
    {
      pdwState = 0;
      if (openParent == null)
        return S_FALSE;
      openParent.GetParentState(out pdwState);
      return S_OK;
    }

    /// <summary>Null discards both stacks; a unit discards it and the units done before it.</summary>
    public void DiscardFrom(IOleUndoUnit pUU)
    {
      if (pUU == null && undoStack.Count == 0 && redoStack.Count == 0)
        return; // no stack changes
      bool wasClean = IsCleanState;
      if (pUU == null)
      {
        undoStack.Clear();
        redoStack.Clear();
        cleanPosition = IsCleanState ? 0 : -1;
        position = 0;
      }
      else
      {
        int index = undoStack.IndexOf(pUU);
        if (index < 0)
          throw new COMException("The unit is not on the undo stack", unchecked((int)0x80070057));
        undoStack.RemoveRange(0, index + 1);
      }
      OnChanged(wasClean);
    }

    /// <summary>Undoes the units down to the given one; null undoes the last unit.</summary>
    public void UndoTo(IOleUndoUnit pUU)
    {
      Replay(undoStack, pUU, true);
    }

    /// <summary>Redoes the units down to the given one; null redoes the last undone unit.</summary>
    public void RedoTo(IOleUndoUnit pUU)
    {
      Replay(redoStack, pUU, false);
    }

    public int EnumUndoable(out IEnumOleUndoUnits ppEnum)
    {
      ppEnum = null;
      return E_NOTIMPL;
    }

    public int EnumRedoable(out IEnumOleUndoUnits ppEnum)
    {
      ppEnum = null;
      return E_NOTIMPL;
    }

    public int GetLastUndoDescription(out string pBstr)
    {
      return LastDescription(undoStack, out pBstr);
    }

    public int GetLastRedoDescription(out string pBstr)
    {
      return LastDescription(redoStack, out pBstr);
    }

    /// <summary>Turning the manager off discards both stacks, as an OLE undo manager does.</summary>
    public void Enable(int fEnable)
    {
      enabled = fEnable != 0;
      if (!enabled)
        DiscardFrom(null);
    }

    private void Replay(List<IOleUndoUnit> stack, IOleUndoUnit last, bool undo)
    {
      if (stack.Count == 0)
        return;
      if (last != null && !stack.Contains(last))
        throw new COMException("The unit is not on the stack", unchecked((int)0x80070057));
      bool wasClean = IsCleanState;
      while (stack.Count > 0)
      {
        IOleUndoUnit unit = stack[stack.Count - 1];
        stack.RemoveAt(stack.Count - 1);
        undoing = undo;
        redoing = !undo;
        try
        {
          unit.Do(this);
        }
        finally
        {
          undoing = redoing = false;
        }
        position += undo ? -1 : 1;
        if (last == null || unit == last)
          break;
      }
      OnChanged(wasClean);
    }

    private void OnChanged(bool wasClean)
    {
      if (Changed != null)
        Changed(this, EventArgs.Empty);
      if (wasClean != IsCleanState && CleanStateChanged != null)
        CleanStateChanged(this, EventArgs.Empty);
    }

    private static int LastDescription(List<IOleUndoUnit> stack, out string description)
    {
      description = string.Empty;
      if (stack.Count == 0)
        return S_FALSE;
      return stack[stack.Count - 1].GetDescription(out description);
    }
  }
}
