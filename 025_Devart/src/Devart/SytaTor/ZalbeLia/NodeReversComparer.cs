using Devart.SytaTor.Utils;
using Devart.Shell;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
	using Devart.SytaTor;

	/// <summary>
	/// Reverses NodeComparer's ordering, so sorting with it gives descending order.
	/// </summary>
	internal class NodeReversComparer: NodeComparer
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int Compare(INode x, INode y)
		{
			// Negating flips only the sign, for example base 3 becomes -3, while 0 stays 0 so
			// equal nodes remain equal.
			return base.Compare(x, y) * -1;
		}
	}
}
