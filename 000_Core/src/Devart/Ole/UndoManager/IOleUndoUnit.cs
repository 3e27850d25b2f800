using System;
using System.Runtime.InteropServices;

namespace Devart.Ole.UndoManager
{
  /// <summary>
  /// One undoable action (COM interface IOleUndoUnit of the Windows SDK, ocidl.idl).
  /// </summary>
  [ComImport]
  [Guid("894AD3B0-EF97-11CE-9BC9-00AA00608E01")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IOleUndoUnit
  {
    void Do([In, MarshalAs(UnmanagedType.Interface)] IOleUndoManager pUndoManager);

    [PreserveSig]
    int GetDescription([MarshalAs(UnmanagedType.BStr)] out string pBstr);

    void GetUnitType(out Guid pClsid, out int plID);

    void OnNextAdd();
  }
}
