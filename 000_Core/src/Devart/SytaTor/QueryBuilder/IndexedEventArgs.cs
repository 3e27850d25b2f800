using System;

namespace Devart.SytaTor.QueryBuilder
{
    /// <summary>The list entry a double-click chose: its row and the item there.</summary>
    public class IndexedEventArgs : EventArgs
    {
        public IndexedEventArgs(int index, object item)
        {
            Index = index;
            Item = item;
        }

        public int Index { get; private set; }

        public object Item { get; private set; }
    }
}
