/*
 * Pairs parenthesis positions; an empty Close point means the pair is not closed.
 */
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
	public struct ParenthesisPair
	{
		public Point Open { readonly get; set; }

		public Point Close { readonly get; set; }

		public bool IsClosed { get { return !Close.IsEmpty; } }
	}
}
