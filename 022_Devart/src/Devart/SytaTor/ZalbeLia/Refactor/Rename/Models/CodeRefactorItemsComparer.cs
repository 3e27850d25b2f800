/*
 * Orders refactor items by document moniker, compared case-insensitively under the invariant
 * culture, and then by the start point of their text span.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Refactor;

namespace Devart.SytaTor.ZalbeLia.Refactor.Rename.Models
{
    internal class CodeRefactorItemsComparer : IComparer<CodeRefactorItem>
    {
        static readonly PointComparer PositionComparer = new PointComparer();

        public int Compare(CodeRefactorItem x, CodeRefactorItem y)
        {
            var z = StringComparer.InvariantCultureIgnoreCase.Compare(x.Address.Moniker, y.Address.Moniker);
            if (z != 0) return z;
            // The end of the span is ignored, so two items in the same document that start at the
            // same point compare equal.
            return PositionComparer.Compare(x.Address.TextSpan.Start, y.Address.TextSpan.Start);
        }
    }
}
