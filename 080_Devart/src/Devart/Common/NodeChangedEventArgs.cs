/*
 * Event data for a node change. The changed object, its index and a TransactionState are fixed at
 * construction, while the ReadState and PoolState can be replaced afterwards through setter
 * overloads, so a handler may rewrite them for the code that raised the event to read back.
 */
using System;

namespace Devart.Common
{
    internal class NodeChangedEventArgs : EventArgs
    {
        public NodeChangedEventArgs(object obj, TransactionState context, PoolState origin, ReadState selected, int nIndex)
        {
            this.source = obj;
            this.selected = selected;
            this.index = nIndex;
            this.context = context;
            this.origin = origin;
        }

        public object Source()
        {
            return this.source;
        }

        public TransactionState Context()
        {
            return this.context;
        }

        public int Index()
        {
            return this.index;
        }

        public ReadState Selected()
        {
            return this.selected;
        }

        /// <summary>
        /// Same-named overloads stand in for a property: the one-argument form sets the value and
        /// the parameterless form gets it.
        /// </summary>
        public void Selected(ReadState value)
        {
            this.selected = value;
        }

        public PoolState Origin()
        {
            return this.origin;
        }

        public void Origin(PoolState value)
        {
            this.origin = value;
        }

        private readonly object source;

        private readonly TransactionState context;

        private readonly int index;

        private ReadState selected;

        private PoolState origin;
    }
}
