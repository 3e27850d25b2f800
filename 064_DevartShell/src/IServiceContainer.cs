/*
 * Contract exposing all service holders plus a separate boot sequence of them, with a fixed COM
 * interface Guid.
 */
using System.Collections.Generic;

namespace Devart.Shell
{
	[System.Runtime.InteropServices.Guid("AF3E4FA2-3DF7-434A-82AB-80229672C3C3")]
	public interface IServiceContainer
	{
		// Properties
		IEnumerable<IServiceHolder> Services
		{
			get;
		}

		// Methods
		IEnumerable<IServiceHolder> GetBootSequenceOfServices();
	}
}
