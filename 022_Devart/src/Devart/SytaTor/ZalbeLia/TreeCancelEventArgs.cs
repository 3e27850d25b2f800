/*
 * Event data that carries a row object and its TreePath, plus a Cancel flag that starts false and
 * that handlers may set.
 */
using System;

namespace Devart.SytaTor.ZalbeLia
{
    public class TreeCancelEventArgs : EventArgs
    {
        private object _item;

        private TreePath _rowPath;

        private bool _cancel;

        public TreeCancelEventArgs(object item, TreePath rowPath)
        {
            _item = item;
            // RowPath has a private setter, so only this constructor assigns it.
            RowPath = rowPath;
        }

        public object Item => _item;

        public TreePath RowPath
        {
            get => _rowPath;
            private set => _rowPath = value;
        }

        public bool Cancel
        {
            get => _cancel;
            set => _cancel = value;
        }
    }
}
