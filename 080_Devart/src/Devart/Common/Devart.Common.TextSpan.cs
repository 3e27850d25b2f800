/*
 * A range of text positions in which -1 means unset and both Start and End are inclusive. The
 * dirty flag marks the range as out of date, and IsValid accepts a range only when it is not dirty
 * and has a start. GetLength trusts the positions only then and otherwise measures the ToString
 * text.
 */
namespace Devart.Common {
    using System.Runtime.CompilerServices;
    internal partial class TextSpan {
        internal void MarkDirty() {
            this.dirty = true;
        }
        internal void ClearDirty() {
            this.dirty = false;
        }
        /// <summary>
        /// Moves only the ends that are set; Start 5 and End 7 shifted by 3 become 8..10, while -1
        /// stays -1.
        /// </summary>
        internal void Shift(int offset) {
            bool unset = Start == -1;
            if (!unset) Start += offset;
            unset = this.End == -1;
            if (!unset) this.End += offset;
        }
        internal virtual string Format(string separator) {
            return ToString();
        }
        /// <summary>
        /// A valid span 5..7 gives 3. Dirty, unset or open-ended spans fall back to the length of
        /// their ToString text.
        /// </summary>
        [SpecialName]
        internal int GetLength() {
            if (this.IsValid() && !this.IsOpenEnded())
                return this.End - Start + 1;
            else return ToString().Length;
        }
        [SpecialName]
        internal bool IsValid() {
            return !this.dirty && this.HasStart();
        }
        [SpecialName]
        internal bool HasStart() {
            return !(Start == -1);
        }
        [SpecialName]
        internal bool IsOpenEnded() {
            return Start != -1 && this.End == -1;
        }
        internal int Start = -1;
        internal int End = -1;
        private bool dirty = false;
    }
}
