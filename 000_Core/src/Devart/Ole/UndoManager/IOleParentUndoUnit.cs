using System;
using System.Runtime.InteropServices;

namespace Devart.Ole.UndoManager
{
  /// <summary>
  /// An undo unit that holds other units (COM interface IOleParentUndoUnit of the Windows SDK,
  /// ocidl.idl). The IOleUndoUnit methods come first, in the order of the COM vtable.
  /// </summary>
  [ComImport]
  [Guid("A1FAF330-EF97-11CE-9BC9-00AA00608E01")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IOleParentUndoUnit
  {
    void Do([In, MarshalAs(UnmanagedType.Interface)] IOleUndoManager pUndoManager);

    [PreserveSig]
    int GetDescription([MarshalAs(UnmanagedType.BStr)] out string pBstr);

    void GetUnitType(out Guid pClsid, out int plID);

    void OnNextAdd();

    void Open([In, MarshalAs(UnmanagedType.Interface)] IOleParentUndoUnit pPUU);

    [PreserveSig]
    int Close([In, MarshalAs(UnmanagedType.Interface)] IOleParentUndoUnit pPUU, [In] int fCommit);

    void Add([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit pUU);

    [PreserveSig]
    int FindUnit([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit pUU);

    void GetParentState(out uint pdwState);
  }
}
