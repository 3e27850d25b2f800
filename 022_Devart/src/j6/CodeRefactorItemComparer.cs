/*
 * Orders code refactor items by the moniker of their address, compared with invariant culture and
 * ignoring case, and only when those match, by the start point of the address span.
 */
using Devart.SytaTor.ZalbeLia.Refactor;
namespace j6
{
    using System;
    using System.Collections.Generic;
    using Devart.SytaTor;
    using Devart.SytaTor.ZalbeLia.Refactor;

    class CodeRefactorItemComparer : IComparer<CodeRefactorItem>
    {
        private static readonly PointComparer pointComparer = new PointComparer();

        public int Compare(CodeRefactorItem x, CodeRefactorItem y)
        {
            int cmp = string.Compare(x.Address.Moniker, y.Address.Moniker, StringComparison.InvariantCultureIgnoreCase);
            if (cmp != 0)
            {
                return cmp;
            }
            return pointComparer.Compare(x.Address.TextSpan.Start, y.Address.TextSpan.Start);
        }
    }
}
