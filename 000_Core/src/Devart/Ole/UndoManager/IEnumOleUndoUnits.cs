using System.Runtime.InteropServices;

namespace Devart.Ole.UndoManager
{
  /// <summary>
  /// Enumerates the units of an undo or redo stack, most recent first (COM interface
  /// IEnumOleUndoUnits of the Windows SDK, ocidl.idl).
  /// </summary>
  [ComImport]
  [Guid("B3E7C340-EF97-11CE-9BC9-00AA00608E01")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IEnumOleUndoUnits
  {
    [PreserveSig]
    int Next([In] int cElt, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Interface, SizeParamIndex = 0)] IOleUndoUnit[] rgElt, out int pcEltFetched);

    [PreserveSig]
    int Skip([In] int cElt);

    void Reset();

    void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumOleUndoUnits ppEnum);
  }
}
