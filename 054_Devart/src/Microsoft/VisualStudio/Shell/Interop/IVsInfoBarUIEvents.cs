/*
 * Declares the COM event sink for info bars: OnClosed reports the element that closed, and
 * OnActionItemClicked reports that element with the action item chosen; implementers are handed to
 * IVsInfoBarUIElement.Advise.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [TypeIdentifier]
  [Guid("C115D9E6-DB96-42B1-AE1A-71A5E3835D53")]
  [ComImport]
  public interface IVsInfoBarUIEvents
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    void OnClosed([MarshalAs(UnmanagedType.Interface), In] IVsInfoBarUIElement infoBarUIElement);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void OnActionItemClicked([In, MarshalAs(UnmanagedType.Interface)] IVsInfoBarUIElement infoBarUIElement, [MarshalAs(UnmanagedType.Interface), In] IVsInfoBarActionItem actionItem);
  }
}
