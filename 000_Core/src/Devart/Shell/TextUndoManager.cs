using System;
using System.Runtime.InteropServices;
using Devart.Ole.UndoManager;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;

namespace Devart.Shell
{
  /// <summary>
  /// The OLE undo manager of a text editor that is not bound to a document (TextEditorBase.UndoManager):
  /// the shell's Undo/Redo commands ask it whether there is a unit (GetLastUndoDescription /
  /// GetLastRedoDescription answer S_OK) and call UndoTo(null) / RedoTo(null) for the last unit.
  /// The units themselves stay in the editor's text source; this class only forwards to it.
  /// </summary>
  internal class TextUndoManager : IOleUndoManager
  {
    private const int S_OK = 0;
    private const int S_FALSE = 1;
    private const int E_NOTIMPL = unchecked((int)0x80004001);

    private readonly ITextSource source;
    private bool enabled = true;

    public TextUndoManager(ITextSource source)
    {
      if (source == null)
        throw new ArgumentNullException("source");
      this.source = source;
    }

    private IUndoOperations Operations
    {
      get { return source as IUndoOperations; }
    }

    public void Open(IOleParentUndoUnit pPUU)
    {
      throw new COMException("Parent undo units are not supported", E_NOTIMPL);
    }

    public int Close(IOleParentUndoUnit pPUU, int fCommit)
    {
      return S_FALSE;
    }

    public void Add(IOleUndoUnit pUU)
    {
      throw new COMException("Undo units are kept by the text source", E_NOTIMPL);
    }

    public int GetOpenParentState(out uint pdwState)
    {
      pdwState = 0;
      return S_FALSE;
    }

    public void DiscardFrom(IOleUndoUnit pUU)
    {
      throw new COMException("Undo units are kept by the text source", E_NOTIMPL);
    }

    /// <summary>Null undoes the last unit, the only form the shell uses.</summary>
    public void UndoTo(IOleUndoUnit pUU)
    {
      if (pUU != null)
        throw new COMException("Only the last unit can be undone", E_NOTIMPL);
      IUndoOperations operations = Operations;
      if (enabled && operations != null && operations.CanUndo())
        operations.UndoLastAction();
    }

    /// <summary>Null redoes the last undone unit, the only form the shell uses.</summary>
    public void RedoTo(IOleUndoUnit pUU)
    {
      if (pUU != null)
        throw new COMException("Only the last unit can be redone", E_NOTIMPL);
      IUndoOperations operations = Operations;
      if (enabled && operations != null && operations.CanRedo())
        operations.RedoLastAction();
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
      pBstr = string.Empty;
      IUndoOperations operations = Operations;
      return enabled && operations != null && operations.CanUndo() ? S_OK : S_FALSE;
    }

    public int GetLastRedoDescription(out string pBstr)
    {
      pBstr = string.Empty;
      IUndoOperations operations = Operations;
      return enabled && operations != null && operations.CanRedo() ? S_OK : S_FALSE;
    }

    /// <summary>Turns the text source's undo recording off and on.</summary>
    public void Enable(int fEnable)
    {
      enabled = fEnable != 0;
      if (enabled)
        source.EnableUndo();
      else
        source.DisableUndo();
    }
  }
}
