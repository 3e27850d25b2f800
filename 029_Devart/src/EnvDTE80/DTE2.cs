using System.Runtime.InteropServices;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using EnvDTE;

namespace EnvDTE80
{
	//
	// Summary:
	//     The root object used to navigate the DTE2 automation model. It is from this object
	//     that all other objects are accessed.
	[ComImport]
	[DefaultMember("Name")]
	[Guid("2EE1E9FA-0AFE-4348-A89F-ED9CB45C99CF")]
	[TypeIdentifier]
	public interface DTE2 : _DTE
	{
		//
		// Summary:
		//     Gets the name of the product.
		//
		// Returns:
		//     The product name.
		[DispId(0)]
		new string Name
		{
			// Declared with new because it hides _DTE.Name. It keeps the same dispatch id 0, so
			// both names reach the same COM property.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}
}
