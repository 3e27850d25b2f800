using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// Sequential layout must match the native structure field for field; set cbSize to
	/// Marshal.SizeOf of this struct before use.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct VsDebugTargetInfo
	{
		public uint cbSize;
		public IntPtr bstrRemoteMachine;        // run on specified machine (NULL or empty string is local machine)
		public DEBUG_LAUNCH_OPERATION dlo;
		public IntPtr bstrMdmRegisteredName;    // mdm registered name
		public Guid clsidCustom;                // clsid of activation launcher (if DLO_CustomLaunch)
		public IntPtr bstrExe;                  // [in] NOT optional for "module" launches, optional for attach
		public IntPtr bstrArg;                  // launching process info: arguments (optional)
		public IntPtr bstrCurDir;               // launching process info:  current directory (optional)
		public IntPtr bstrEnv;                  // launching process info: environment (optional -- BSTR contains a null terminated list of null terminated strings of the form x=y, or the empty string)
		public Guid clsidPortSupplier;			// VS4 may change this to an IDebugPortEx2 (port may be null)
		public IntPtr bstrPortName;				// VS4 may change this to an IDebugPortEx2
		public IntPtr bstrOptions;              // the options string (like  key=val;key2=val2)
		public __VSDBGLAUNCHFLAGS grfLaunch;             //launch flags
		public IntPtr hStdInput;                // For a custom launcher, handle to std input.
		public IntPtr hStdOutput;               // For a custom launcher, handle to std output.
		public IntPtr hStdError;                // For a custom launcher, handle to std error.
		/// <summary>
		/// Number of GUIDs pClsidList points to; zero means no list.
		/// </summary>
		public uint  dwClsidCount;
		public IntPtr pClsidList;
		
		/// <summary>
		/// Win32 BOOL: nonzero routes stdout to the output window.
		/// </summary>
		public int fSendStdoutToOutputWindow;
	}


}
