using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security.Permissions;
    using System.Runtime.InteropServices;

namespace EnvDTE
{
	//
	// Summary:
	//     Provides access to an add-in object.
	[ComImport]
	[DefaultMember("Description")]
	[Guid("53A87FA1-CE93-48BF-958B-C6DA793C5028")]
	[TypeIdentifier]
	public interface AddIn
	{
		//
		// Summary:
		//     Gets or sets a brief description of the add-in.
		//
		// Returns:
		//     A System.String representing the description of the add-in.
		[DispId(0)]
		string Description
		{
			// InternalCall with no body: the call is carried out through the COM interface and
			// marshalled as a BSTR.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			// The value is passed in as a BSTR under the same dispatch id 0 as the getter.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}
	}
}
