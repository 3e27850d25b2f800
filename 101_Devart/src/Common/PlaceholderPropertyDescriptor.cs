using Devart.Common;
using System;
using System.ComponentModel;

namespace Devart.Common {
    internal class PlaceholderPropertyDescriptor : PropertyDescriptor {
        internal PlaceholderPropertyDescriptor(string name)
            : base(name, (Attribute[]) null) {
        }

        public override bool CanResetValue(object component) {
            return false;
        }

        public override Type ComponentType {
            get {
                return typeof (object);
            }
        }

        /// <summary>
        /// Returns the component itself rather than any member of it, so reading a placeholder
        /// property yields the object passed in.
        /// </summary>
        public override object GetValue(object component) {
            return component;
        }

        public override bool IsReadOnly {
            get {
                return true;
            }
        }

        public override Type PropertyType {
            get {
                return typeof (object);
            }
        }

        public override void ResetValue(object component) {
        }

        public override void SetValue(object component, object value) {
        }

        public override bool ShouldSerializeValue(object component) {
            return false;
        }
    }
}
