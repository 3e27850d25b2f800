/*
 * Keeps an ordered list of SqlIdentifier entries, each of which may carry a position in SQL text.
 * The list works with a SpanMap, which records the text range of each entry as it is removed.
 * Removal, RemoveItem and Clear all go through CollectionBase. OnRemove runs before the entry
 * leaves the list, so SpanMap.AddGap can still read it at its index. The Add helpers build
 * identifiers and can wrap each part using the syntax object. Replacing an entry through the
 * indexer moves the old entry's text position onto the new one.
 */
namespace Devart.Common {
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections;
    using System.ComponentModel;
    [ListBindable(false)]
    internal sealed partial class IdentifierCollection : CollectionBase, IList, ICollection, IEnumerable {
        /// <summary>
        /// Read only by Quote, which puts syntax.p() before a name and syntax.o() after it.
        /// </summary>
        private cu syntax;
        private SpanMap spanMap;
        private readonly bool flag;
        /// <summary>
        /// The SpanMap receives this collection as its items list, so AddGap reads the live
        /// entries.
        /// </summary>
        internal IdentifierCollection(cu syntax, string name, bool flag) {
            spanMap = new SpanMap(this, name);
            this.flag = flag;
            this.syntax = syntax;
        }
        public SqlIdentifier this[int index] {
            get {
                return (SqlIdentifier)List[index];
            }
            // If the replaced entry has a text position, the new value takes over its Start and
            // End and is marked dirty. IsValid then reports false, so GetLength measures the new
            // text instead of the old range. The value must be non-null in that case; an entry
            // without a position is replaced unchanged.
            set {
                SqlIdentifier current = (SqlIdentifier)List[index];
                if (current.Start != -1) {
                    value.Start = current.Start;
                    value.End = current.End;
                    value.MarkDirty();
                }
                List[index] = value;
            }
        }
        public SqlIdentifier AddName(string name) {
            SqlIdentifier item = new SqlIdentifier(name);
            this.AppendItem(item);
            return item;
        }
        /// <summary>
        /// With quote set, the whole name is wrapped once, even when it is empty.
        /// </summary>
        public SqlIdentifier AddName(string name, bool quote) {
            SqlIdentifier item = new SqlIdentifier(quote ? this.Quote(name) : name);
            this.AppendItem(item);
            return item;
        }
        public SqlIdentifier AddQualified(string schema, string table, string name, string alias) {
            SqlIdentifier item = new SqlIdentifier(schema, table, name, alias);
            this.AppendItem(item);
            return item;
        }
        public SqlIdentifier AddQualified(string schema, string table, string name, string alias, bool quote) {
            // When quote is true, each part is quoted separately, including the alias; a null or
            // empty schema, table or alias is passed on unquoted.
            SqlIdentifier item = new SqlIdentifier(quote && !string.IsNullOrEmpty(schema) ? this.Quote(schema) : schema, quote && !string.IsNullOrEmpty(table) ? this.Quote(table) : table, quote ? this.Quote(name) : name, quote && !string.IsNullOrEmpty(alias) ? this.Quote(alias) : alias);
            this.AppendItem(item);
            return item;
        }
        public SqlIdentifier AddQualified(string catalog, string schema, string table, string name, string alias) {
            SqlIdentifier item = new SqlIdentifier(catalog, schema, table, name, alias);
            this.AppendItem(item);
            return item;
        }
        /// <summary>
        /// Same quoting rule as the four-part overload, with the catalog also quoted only when it
        /// is non-empty.
        /// </summary>
        public SqlIdentifier AddQualified(string catalog, string schema, string table, string name, string alias, bool quote) {
            SqlIdentifier item = new SqlIdentifier(quote && !string.IsNullOrEmpty(catalog) ? this.Quote(catalog) : catalog, quote && !string.IsNullOrEmpty(schema) ? this.Quote(schema) : schema, quote && !string.IsNullOrEmpty(table) ? this.Quote(table) : table, quote ? this.Quote(name) : name, quote && !string.IsNullOrEmpty(alias) ? this.Quote(alias) : alias);
            this.AppendItem(item);
            return item;
        }
        /// <summary>
        /// Adding through List runs the CollectionBase hooks; the return value is the new entry's
        /// index.
        /// </summary>
        public int AppendItem(SqlIdentifier item) {
            return List.Add(item);
        }
        public void InsertItem(int index, SqlIdentifier item) {
            List.Insert(index, item);
        }
        public int IndexOfItem(SqlIdentifier item) {
            return List.IndexOf(item);
        }
        public bool ContainsItem(SqlIdentifier item) {
            return List.Contains(item);
        }
        /// <summary>
        /// The limit is the index of the last entry with a start position, or Count if none has
        /// one. Unlike AddGap, ends are not extended by one. For entries 0-2, 5-7 and 9-11, index 0
        /// gives 0..5 and index 1 gives 5..9.
        /// </summary>
        internal static void ComputeGap(IList items, IList spans, int index) {
            TextSpan gap = new TextSpan();
            int limit = items.Count;
            for (int i = items.Count - 1; i > -1; i--) {
                if (((TextSpan)items[i]).HasStart()) {
                    limit = i;
                    break;
                }
            }
            // When index is below the limit and has a successor, the gap runs to the successor's
            // start; otherwise it runs from the previous entry's end. With entries 0-2, 5-7 and
            // 9-11, index 2 gives 7..11, and a lone entry keeps its own start..end.
            if (index < limit && index + 1 < items.Count) {
                gap.Start = ((TextSpan)items[index]).Start;
                gap.End = ((TextSpan)items[index + 1]).Start;
            }
            else if (index > 0) {
                gap.Start = ((TextSpan)items[index - 1]).End;
                gap.End = ((TextSpan)items[index]).End;
            }
            else {
                gap.Start = ((TextSpan)items[index]).Start;
                gap.End = ((TextSpan)items[index]).End;
            }
            spans.Add(gap);
        }
        /// <summary>
        /// IndexOf uses SqlIdentifier.Equals, so this removes the first entry with equal parts, not
        /// necessarily the same instance. If there is none, RemoveAt(-1) throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveItem(SqlIdentifier item) {
            this.RemoveAt(this.IndexOfItem(item));
        }
        /// <summary>
        /// Runs before the entry is taken out, so AddGap still sees it at index; removing the only
        /// remaining entry also marks the SpanMap's scratch span dirty.
        /// </summary>
        protected override void OnRemove(int index, Object value) {
            if (this.Count == 1)
                GetSpanMap().GetScratch().MarkDirty();
            GetSpanMap().AddGap(index);
        }
        /// <summary>
        /// Removing entries one at a time makes OnRemove record a gap for each entry. The base
        /// Clear then finds the inner list already empty.
        /// </summary>
        protected override void OnClear() {
            while (this.Count > 0) this.RemoveAt(0);
        }
        public void CopyItemsTo(SqlIdentifier[] array, int index) {
            List.CopyTo(array, index);
        }
        /// <summary>
        /// Adds straight to InnerList, so no CollectionBase hooks run for these entries.
        /// </summary>
        internal void AppendRange(ICollection items) {
            InnerList.AddRange(items);
        }
        private string Quote(string name) {
            return syntax.p() + name + syntax.o();
        }
        [SpecialName]
        public SpanMap GetSpanMap() {
            return spanMap;
        }
        /// <summary>
        /// For a map named "cols" with three entries this gives "Devart.Common.IdentifierCollection
        /// (cols) Count: 3".
        /// </summary>
        public override string ToString() {
            return this.GetType().FullName + " (" + this.GetSpanMap().GetName() + ") Count: " + Count.ToString();
        }
    }
}
