using System.Collections.Generic;

using Microsoft.VisualStudio.Debugger.Interop;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// This class implements the IEnumDebugModules2 interface needed to
	/// enumerate the modules in a program.
	/// </summary>
	internal class VsModulesEnumerator : YX.lXD<IDebugModule2, IEnumDebugModules2>, IEnumDebugModules2
	{
		/// <summary>
		/// Constructs a new VsModulesEnumerator Class.
		/// </summary>
		/// <param name="modules">The list of IDebugModule2 objects.</param>
		public VsModulesEnumerator(IList<IDebugModule2> modules)
			: base(modules)
		{
		}
	}
}
