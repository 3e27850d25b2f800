using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;

namespace Devart.Shell.Vs {
	// 
	// Summary:
	//     Enables a component to operate within the environment and within a similar environment.
	[Guid("425E7FCE-74E9-49be-85FB-7031C49A1496")]
	public interface IVsServiceProvider : System.IServiceProvider, global::Microsoft.VisualStudio.OLE.Interop.IServiceProvider {
		/// <summary>
		/// Adds a Guid-keyed lookup beside the Type-keyed GetService inherited from
		/// System.IServiceProvider.
		/// </summary>
		object GetService(Guid serviceId);
	}
}
