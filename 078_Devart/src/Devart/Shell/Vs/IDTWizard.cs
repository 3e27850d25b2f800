using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs {
	// 
	// Summary:
	//     The entry point interface for all wizards.
	[Guid("E914BBE1-03A4-11D1-BBCD-00A0C90F2744")]
	[TypeLibType(4160)]
	[global::System.Runtime.InteropServices.ComImport]
	public interface IDTWizard {
		// 
		// Summary:
		//     The entry point interface for all wizards.
		//
		// Parameters:
		//   Application:
		//     The main Visual Studio .NET "Application" object. This object provides access
		//     to the entire Visual Studio .NET development environment.
		//
		//   hwndOwner:
		//     The handle of the parent window.
		//
		//   ContextParams:
		//     This parameter is passed from the development environment to the wizard. This
		//     parameter is of type array of Variant and the size of the array is equal to the
		//     number of elements specified in the Elements attributes in the vsz file.
		//
		//   CustomParams:
		//     This is the "out" parameter that is returned to the development environment from
		//     the wizard. The wizard can return zero or more arguments as part of this parameter.
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Execute([In][MarshalAs(UnmanagedType.IDispatch)] object Application, [In] int hwndOwner, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] ContextParams, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] CustomParams, [In][Out] ref wizardResult retval);
	}
}
