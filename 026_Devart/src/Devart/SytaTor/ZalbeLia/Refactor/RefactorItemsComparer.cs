/*
 * Sorts code refactor items by address moniker, compared case-insensitively under the invariant
 * culture, and then by the start point of each text span.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
	internal class RefactorItemsComparer : IComparer<CodeRefactorItem>
	{
		private static readonly PointComparer _pointComparer = new PointComparer();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RefactorItemsComparer()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Compare( CodeRefactorItem x, CodeRefactorItem y )
		{
			int comp = String.Compare( x.Address.Moniker, y.Address.Moniker, StringComparison.InvariantCultureIgnoreCase );
			if( comp != 0 )
				return comp;
			// This is reached only when the monikers tie. End points are never compared, so two
			// items with equal starts compare as 0.
			return _pointComparer.Compare( x.Address.TextSpan.Start, y.Address.TextSpan.Start );
		}
	}
}
