using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// This class contains GUIDs of interfaces to get some services.
	/// </summary>
	internal class VsServiceGuids
	{
		/// <summary>
		/// Used as a service identifier, so it must equal the host's value for the name in the
		/// trailing comment.
		/// </summary>
		public static readonly Guid ShellDebuggerService = new Guid(0x84f96dff, 0x6a15, 0x4a59, 0x89, 0xe5, 0x4c, 0x5a, 0x18, 0x44, 0x79, 0xfe);				// SID_SVsShellDebugger
	}
}
