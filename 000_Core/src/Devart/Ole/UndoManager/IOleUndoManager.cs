using System.Runtime.InteropServices;

namespace Devart.Ole.UndoManager
{
  /// <summary>
  /// The OLE undo manager (COM interface IOleUndoManager of the Windows SDK, ocidl.idl): holds the
  /// undo and redo stacks of a document. Methods whose HRESULT the callers test (S_OK = 0 means
  /// "there is a unit") keep it as their return value.
  /// </summary>
  [ComImport]
  [Guid("D001F200-EF97-11CE-9BC9-00AA00608E01")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IOleUndoManager
  {
    void Open([In, MarshalAs(UnmanagedType.Interface)] IOleParentUndoUnit pPUU);

    [PreserveSig]
    int Close([In, MarshalAs(UnmanagedType.Interface)] IOleParentUndoUnit pPUU, [In] int fCommit);

    void Add([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit pUU);

    [PreserveSig]
    int GetOpenParentState(out uint pdwState);

    void DiscardFrom([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit pUU);

    void UndoTo([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit pUU);

    void RedoTo([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit pUU);

    [PreserveSig]
    int EnumUndoable([MarshalAs(UnmanagedType.Interface)] out IEnumOleUndoUnits ppEnum);

    [PreserveSig]
    int EnumRedoable([MarshalAs(UnmanagedType.Interface)] out IEnumOleUndoUnits ppEnum);

    [PreserveSig]
    int GetLastUndoDescription([MarshalAs(UnmanagedType.BStr)] out string pBstr);

    [PreserveSig]
    int GetLastRedoDescription([MarshalAs(UnmanagedType.BStr)] out string pBstr);

    void Enable([In] int fEnable);
  }
}
