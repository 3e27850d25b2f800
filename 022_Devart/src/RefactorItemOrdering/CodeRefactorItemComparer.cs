/*
 * Orders refactor items first by their address moniker, compared case-insensitively under the
 * invariant culture, then by the start point of their text span.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Refactor;
using System;

namespace RefactorItemOrdering
{
    internal class CodeRefactorItemComparer : IComparer<CodeRefactorItem>
    {
        private static readonly PointComparer pointComparer = new PointComparer();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(CodeRefactorItem a, CodeRefactorItem c)
        {
            var text = string.Compare(a.Address.Moniker, c.Address.Moniker, StringComparison.InvariantCultureIgnoreCase);
            // Span starts are compared only when the monikers tie; for example, "A.cs" and "a.cs"
            // fall through to this comparison.
            return text != 0 ? text : pointComparer.Compare(a.Address.TextSpan.Start, c.Address.TextSpan.Start);
        }
    }
}
