/*
 * A sequence of objects forming a path. Each constructor copies its input into a private array, so
 * later changes to the source do not affect the path.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Devart.SytaTor.ZalbeLia {
    public class TreePath {
        private object[] items;

        public TreePath(params object[] path) {
            // A null or empty argument leaves items null; IsEmpty treats that the same as a
            // zero-length array.
            if ((path != null) && (path.Length > 0)) {
                items = new object[path.Length];
                Array.Copy(path, items, path.Length);
            }
        }

        public TreePath(IList list) {
            // A null list leaves items null, and an empty list gives a zero-length array.
            if (list != null) {
                items = new object[list.Count];
                list.CopyTo(items, 0);
            }
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, and it may be null.
        /// </summary>
        public object[] Items {
            get {
                return items;
            }
        }

        public bool IsEmpty {
            get {
                return (items == null) || (items.Length == 0);
            }
        }
    }
}
