/*
 * Pairs a display string with its position in a source list; ToString returns the string, so a
 * ListBox shows the text and the index can still be recovered.
 */
namespace VelneNo.Editor {
    using System;

    internal class IndexedItem {
        public string Text;
        public int Index;

        public IndexedItem(string label, int index) {
            this.Text = label;
            this.Index = index;
        }

        public override string ToString() {
            return this.Text;
        }
    }
}
