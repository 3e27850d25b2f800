/*
 * Exposes a FRAMEINFO list as IEnumDebugFrameInfo2, with every interface member supplied by
 * YX.lXD.
 */
using Microsoft.VisualStudio.Debugger.Interop;

namespace Devart.Shell.Vs
{
	internal class VsFrameInfoEnumerator : YX.lXD<FRAMEINFO, IEnumDebugFrameInfo2>, IEnumDebugFrameInfo2
	{
		public VsFrameInfoEnumerator(System.Collections.Generic.IList<FRAMEINFO> container)
			: base(container)
		{
		}
	}
}
