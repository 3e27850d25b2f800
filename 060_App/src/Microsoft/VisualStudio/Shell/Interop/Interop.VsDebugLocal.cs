/*
 * Declares a local, type-equivalent copy of the debug launch target structure, so managed code can
 * fill it in and pass it across COM without the full shell interop assembly.
 */
namespace Microsoft.VisualStudio.Shell.Interop
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sequential layout with 8-byte packing keeps field order and alignment as native code
    /// expects; reordering or adding fields would shift every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("89304C43-8901-444E-A12A-A6126883BB09", "Microsoft.VisualStudio.Shell.Interop.VsDebugTargetInfo4")]
    public struct VsDebugTargetInfo4
    {
        public uint dlo;
        public uint LaunchFlags;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrRemoteMachine;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrExe;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrArg;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrCurDir;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrEnv;
        public uint dwProcessId;
        public IntPtr pStartupInfo;
        public Guid guidLaunchDebugEngine;
        /// <summary>
        /// Count of entries at pDebugEngines, which marshaling neither follows nor checks.
        /// </summary>
        public uint dwDebugEngineCount;
        public IntPtr pDebugEngines;
        public Guid guidPortSupplier;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrPortName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrOptions;
        public int fSendToOutputWindow;
        [MarshalAs(UnmanagedType.IUnknown)]
        public object pUnknown;
        public Guid guidProcessLanguage;
        public Microsoft.VisualStudio.Shell.Interop.VsAppPackageLaunchInfo AppPackageLaunchInfo;
        [MarshalAs(UnmanagedType.Interface)]
        public IVsHierarchy project;
    }

}
