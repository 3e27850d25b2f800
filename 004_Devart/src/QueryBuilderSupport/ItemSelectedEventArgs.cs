using System;

namespace QueryBuilderSupport
{
    /// <summary>
    /// Carries the chosen item and its index; the index may be -1 when Enter is pressed with
    /// nothing selected.
    /// </summary>
    internal class ItemSelectedEventArgs : EventArgs
    {
        public object Item;
        public int Index;

        public ItemSelectedEventArgs(object item, int index)
        {
            Item = item;
            Index = index;
        }
    }
}
