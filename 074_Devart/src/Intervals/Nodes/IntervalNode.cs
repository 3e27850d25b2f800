/*
 * Node of IntervalTree: an interval's Low and High bounds, two child links and the stored item.
 */
using System;

namespace Intervals.Nodes
{
    internal sealed class IntervalNode<TValue, TItem> where TValue : IComparable<TValue>
    {
        public TValue Low;
        public TValue High;
        public IntervalNode<TValue, TItem> Left;
        public IntervalNode<TValue, TItem> Right;
        public TItem Item;
    }
}
