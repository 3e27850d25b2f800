/*
 * A property collection in which lookup by name never returns null. Both the string indexer and
 * Find return a placeholder descriptor for a missing name instead of null. Index lookup,
 * enumeration and every Sort overload defer to the base class unchanged.
 */
using Devart.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Devart.Common {
    internal class NamedPropertyCollection : PropertyDescriptorCollection {
        public NamedPropertyCollection(PropertyDescriptor[] properties)
            : base(properties) {
        }

        public override PropertyDescriptor this[int index] {
            get {
                return base[index];
            }
        }

        /// <summary>
        /// A missing name yields a new PlaceholderPropertyDescriptor each time, so two lookups of
        /// the same absent name return different instances.
        /// </summary>
        public override PropertyDescriptor this[string name] {
            get {
                PropertyDescriptor descriptor = base[name];
                if (descriptor == null)
                    return new PlaceholderPropertyDescriptor(name);
                return descriptor;
            }
        }

        /// <summary>
        /// Applies the same fallback as the indexer, with or without case-insensitive matching.
        /// </summary>
        public override PropertyDescriptor Find(string name, bool ignoreCase) {
            PropertyDescriptor descriptor = base.Find(name, ignoreCase);
            if (descriptor == null)
                return new PlaceholderPropertyDescriptor(name);
            return descriptor;
        }

        public override IEnumerator GetEnumerator() {
            return base.GetEnumerator();
        }

        /// <summary>
        /// The base Sort methods return a plain PropertyDescriptorCollection, so the sorted result
        /// no longer substitutes placeholders.
        /// </summary>
        public override PropertyDescriptorCollection Sort() {
            return base.Sort();
        }

        public override PropertyDescriptorCollection Sort(IComparer comparer) {
            return base.Sort(comparer);
        }

        public override PropertyDescriptorCollection Sort(string[] names) {
            return base.Sort(names);
        }

        public override PropertyDescriptorCollection Sort(string[] names, IComparer comparer) {
            return base.Sort(names, comparer);
        }
    }
}
