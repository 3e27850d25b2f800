using System.Runtime.InteropServices;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace EnvDTE
{
	//
	// Summary:
	//     The root object used to navigate the automation model. It is from this object
	//     that all other objects are accessed.
	[ComImport]
	[Guid("04A72314-32E9-48E2-9B87-A63603454F3E")]
	[DefaultMember("Name")]
	[TypeIdentifier]
	public interface _DTE
	{
		//
		// Summary:
		//     Gets the name of the product.
		//
		// Returns:
		//     The product name.
		[DispId(0)]
		string Name
		{
			// Dispatch id 0 makes Name the default member seen by late-bound callers.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}
}
