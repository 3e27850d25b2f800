/*
 * Orders pairs of priority and controller so that pairs with higher first values come first.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor.ZalbeLia;
using Wintellect.PowerCollections;

namespace ControllerOrdering
{
    internal class PairPriorityComparer : IComparer<Pair<int, IZalbeLiaController>>
    {
        #region IComparer Members
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(Pair<int, IZalbeLiaController> x, Pair<int, IZalbeLiaController> y)
        {
            // Reversed subtraction gives descending order, e.g. x=500, y=100 yields -400, so the
            // 500 pair sorts ahead.
            return y.First - x.First;
        }

        #endregion
    }
}
