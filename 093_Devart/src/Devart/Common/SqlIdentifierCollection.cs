/*
 * Keeps an ordered list of SqlIdentifier entries on top of CollectionBase, with typed helpers to
 * add, insert, find and remove them. The Add*Quoted variants wrap each part in the opening and
 * closing text supplied by the IdentifierQuoter passed to the constructor. A CollectionInfo is
 * built from the collection and its name, and it is told about each removal through the OnRemove
 * hook. Replacing an entry through Item carries the old entry's dyk and b values over to the new
 * one when they are set.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace Devart.Common
{
    [DefaultMember("Item")]
    [ListBindable(false)]
    internal sealed class SqlIdentifierCollection : CollectionBase, IList, ICollection, IEnumerable
    {
        private CollectionInfo info;

        private IdentifierQuoter quoter;

        internal SqlIdentifierCollection(IdentifierQuoter quoter, string name)
        {
            this.info = new CollectionInfo(this, name);
            this.quoter = quoter;
        }

        public SqlIdentifier Item(int index)
        {
            return (SqlIdentifier)this.List[index];
        }

        /// <summary>
        /// -1 is the dyk value the public SqlIdentifier constructors give. When the entry being
        /// replaced holds any other value, the new entry takes over its dyk and b and calls h()
        /// before it is stored.
        /// </summary>
        public void Item(int index, SqlIdentifier value)
        {
            var existing = (SqlIdentifier)this.List[index];
            if (existing.dyk != -1)
            {
                value.dyk = existing.dyk;
                value.b = existing.b;
                value.h();
            }

            this.List[index] = value;
        }

        public SqlIdentifier AddName(string name)
        {
            var identifier = new SqlIdentifier(name);
            this.AddEntry(identifier);
            return identifier;
        }

        public SqlIdentifier AddNameQuoted(string name, bool quote)
        {
            // With quote set, Quote runs even on a null or empty name. A null name then becomes
            // just the quoter's opening and closing text.
            var identifier = new SqlIdentifier(quote ? this.Quote(name) : name);
            this.AddEntry(identifier);
            return identifier;
        }

        public SqlIdentifier AddQualifiedName(string schema, string name, string alias)
        {
            var identifier = new SqlIdentifier(schema, name, alias);
            this.AddEntry(identifier);
            return identifier;
        }

        public SqlIdentifier AddQualifiedNameQuoted(string schema, string name, string alias, bool quote)
        {
            // One flag covers every part. A null alias therefore becomes the quoter's opening and
            // closing text instead of staying null when quote is true.
            var identifier = new SqlIdentifier(quote ? this.Quote(schema) : schema, quote ? this.Quote(name) : name, quote ? this.Quote(alias) : alias);
            this.AddEntry(identifier);
            return identifier;
        }

        public SqlIdentifier AddFullyQualifiedName(string database, string schema, string name, string alias)
        {
            var identifier = new SqlIdentifier(database, schema, name, alias);
            this.AddEntry(identifier);
            return identifier;
        }

        public SqlIdentifier AddFullyQualifiedNameQuoted(string database, string schema, string name, string alias, bool quote)
        {
            var identifier = new SqlIdentifier(quote ? this.Quote(database) : database, quote ? this.Quote(schema) : schema, quote ? this.Quote(name) : name, quote ? this.Quote(alias) : alias);
            this.AddEntry(identifier);
            return identifier;
        }

        public int AddEntry(SqlIdentifier value)
        {
            return this.List.Add(value);
        }

        public void InsertEntry(int index, SqlIdentifier value)
        {
            this.List.Insert(index, value);
        }

        public int IndexOfEntry(SqlIdentifier value)
        {
            return this.List.IndexOf(value);
        }

        public bool ContainsEntry(SqlIdentifier value)
        {
            return this.List.Contains(value);
        }

        public void RemoveEntry(SqlIdentifier value)
        {
            // When value is not in the list, IndexOfEntry gives -1 and RemoveAt throws
            // ArgumentOutOfRangeException.
            this.RemoveAt(this.IndexOfEntry(value));
        }

        /// <summary>
        /// CollectionBase calls this before the element leaves the list, so Count still includes
        /// it. Count == 1 here means the last entry is being removed.
        /// </summary>
        protected override void OnRemove(int index, object value)
        {
            if (this.Count == 1)
            {
                this.Info().b().h();
            }

            this.Info().a(index);
        }

        /// <summary>
        /// Entries are removed one at a time so that OnRemove runs for each of them, which
        /// CollectionBase.Clear does not do by itself. By the time Clear's own InnerList.Clear
        /// runs, the list is already empty.
        /// </summary>
        protected override void OnClear()
        {
            while (this.Count > 0)
                this.RemoveAt(0);
        }

        public void CopyEntriesTo(SqlIdentifier[] array, int index)
        {
            this.List.CopyTo(array, index);
        }

        /// <summary>
        /// The values go straight into InnerList, so the CollectionBase hooks such as OnValidate,
        /// OnInsert and OnRemove do not run. Nothing checks that each value is a SqlIdentifier.
        /// </summary>
        internal void AddRangeEntries(ICollection values)
        {
            this.InnerList.AddRange(values);
        }

        private string Quote(string value)
        {
            // A null value concatenates as empty, giving the opening text directly followed by the
            // closing text.
            return this.quoter.p() + value + this.quoter.o();
        }

        public CollectionInfo Info()
        {
            return this.info;
        }

        public override string ToString()
        {
            // For example, a collection whose info d() returns "Columns" and which holds 3 entries
            // gives "Devart.Common.SqlIdentifierCollection (Columns) Count: 3".
            return base.GetType().FullName + " (" + this.Info().d() + ") Count: " + this.Count;
        }
    }
}
