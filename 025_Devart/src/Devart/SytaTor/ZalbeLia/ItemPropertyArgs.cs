/*
 * Immutable event data for one property change on an item. It holds the item, the item's internal
 * row index, the property name, and the values before and after the change. Every value is fixed
 * by the constructor and only readable afterwards.
 */
using System;

namespace Devart.SytaTor.ZalbeLia {
    public class ItemPropertyArgs : EventArgs {
        private object item;
        /// <summary>
        /// Stored exactly as given; no range check is made against any row collection.
        /// </summary>
        private int internalIndex;
        private string propertyName;
        private object oldValue;
        /// <summary>
        /// New value of the property; OldValue holds the one it replaced.
        /// </summary>
        private object value;

        public ItemPropertyArgs(object item, int internalIndex, string propertyName, object oldValue, object value) {
            this.item = item;
            this.internalIndex = internalIndex;
            this.propertyName = propertyName;
            this.oldValue = oldValue;
            this.value = value;
        }

        public object Item {
            get {
                return item;
            }
        }

        public int InternalIndex {
            get {
                return internalIndex;
            }
        }

        public string PropertyName {
            get {
                return propertyName;
            }
        }

        public object OldValue {
            get {
                return oldValue;
            }
        }

        public object Value {
            get {
                return value;
            }
        }
    }
}
