/*
 * Declares the COM import of an info bar UI element that extends IVsUIElement and adds Advise,
 * which registers an IVsInfoBarUIEvents sink and returns a cookie with an HRESULT.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
  [TypeIdentifier]
  [Guid("369C66D9-2A2B-49CF-9E17-83A1679475B6")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComImport]
  public interface IVsInfoBarUIElement : IVsUIElement
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    [PreserveSig]
    int Advise([MarshalAs(UnmanagedType.Interface), In] IVsInfoBarUIEvents eventSink, out uint cookie);
  }
}
