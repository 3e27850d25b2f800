/*
 * Event data carrying one integer index, which the public setter lets any holder of the args
 * replace after construction.
 */
using System;
using System.Runtime.CompilerServices;

namespace IndexEvents
{
    internal class IndexEventArgs : EventArgs
    {
        private int index;
        public int Index
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return index; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { index = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IndexEventArgs(int index)
        {
            // Assigning through the setter stores any value unchecked, including negative ones.
            Index = index;
        }
    }
}
