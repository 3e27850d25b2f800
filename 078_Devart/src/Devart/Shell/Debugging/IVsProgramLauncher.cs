/*
 * COM interface, derived only from IUnknown, that starts a program from an array of string
 * arguments.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Devart.Shell.Debugging
{
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("A7D2BAFF-E071-48a1-9FFD-2C4B9970E6CB")]
	public interface IVsProgramLauncher
	{
		/// <summary>
		/// PreserveSig returns the raw HRESULT instead of throwing, and numArgs sets how many BSTRs
		/// are marshaled from args.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		int LaunchProgram(
			int numArgs,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, ArraySubType = UnmanagedType.BStr)] string[] args
			);
	}
}
