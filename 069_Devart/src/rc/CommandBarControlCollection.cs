/*
 * Keeps a8 controls sorted ascending by Position. Equal positions stay in insertion order, and the
 * indexer returns null for an out-of-range index instead of throwing.
 */
namespace rc
{
    using Devart.Shell;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    internal class CommandBarControlCollection : IEnumerable<a8>, IEnumerable
    {
        private List<a8> controls = new List<a8>();

        public void Remove(a8 control)
        {
            this.controls.Remove(control);
        }

        public IEnumerator<a8> GetEnumerator() => 
            this.controls.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => 
            this.controls.GetEnumerator();

        public int IndexOf(a8 control) => 
            this.controls.IndexOf(control);

        public a8 this[int index]
        {
            get
            {
                if ((index < 0) || (index >= this.controls.Count))
                {
                    return null;
                }
                return this.controls[index];
            }
        }

        public void Add(a8 control)
        {
            // Add scans past every control whose position is less than or equal to the new one.
            // With positions [1,3,3,5], adding 3 inserts at index 3, after both existing 3s.
            int index = 0;
            while ((index < this.controls.Count) && (control.Position >= this[index].Position))
            {
                index++;
            }
            this.controls.Insert(index, control);
        }

        public void Clear()
        {
            this.controls.Clear();
        }

        public int Count =>
            this.controls.Count;
    }
}
