/*
 * Declares locally embedded interop types for describing an app package to launch, tied by
 * TypeIdentifier to the shell interop definitions.
 */
namespace Microsoft.VisualStudio.Shell.Interop
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("89304C43-8901-444E-A12A-A6126883BB09", "Microsoft.VisualStudio.Shell.Interop.VsAppPackageLaunchInfo")]
    public struct VsAppPackageLaunchInfo
    {
        /// <summary>
        /// Both strings cross to native code as COM BSTRs.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string PackageMoniker;
        [MarshalAs(UnmanagedType.BStr)]
        public string AppUserModelID;
        public Microsoft.VisualStudio.Shell.Interop.VsAppPackagePlatform AppPlatform;
    }

    [TypeIdentifier("89304C43-8901-444E-A12A-A6126883BB09", "Microsoft.VisualStudio.Shell.Interop.VsAppPackagePlatform")]
    public enum VsAppPackagePlatform
    {
        /// <summary>
        /// Members take the default values 0 and 1, which must match the native enum.
        /// </summary>
        APPPLAT_WindowsAppx,
        APPPLAT_WindowsPhoneXAP
    }

}
