/*
 * Event data naming an item and its TreePath, with a writable Cancel flag that is false until a
 * handler sets it.
 */
using System;

namespace Devart.SytaTor.ZalbeLia {
    public class TreeCancelEventArgs : EventArgs {
        private object item;

        public TreeCancelEventArgs(object item, TreePath rowPath) {
            this.item = item;
            this.RowPath = rowPath;
        }

        public object Item {
            get {
                return item;
            }
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public TreePath RowPath {
            get;
            private set;
        }

        public bool Cancel {
            get;
            set;
        }
    }
}
