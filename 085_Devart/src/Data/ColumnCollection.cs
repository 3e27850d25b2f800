/*
 * Holds the column descriptions of a result and can be frozen one way. Every change made through
 * the Collection<T> base goes through the four overridden hooks: Add, Insert, Remove, Clear and
 * the indexer setter. Each hook throws InvalidOperationException once MakeReadOnly has run.
 */
using System;
using System.Collections.ObjectModel;

namespace Devart.Data
{
    internal sealed class ColumnCollection : Collection<ColumnInfo>
    {
        /// <summary>
        /// Every reader built without columns shares this one frozen empty instance, so it must
        /// stay read-only; any attempt to add to it throws.
        /// </summary>
        public static readonly ColumnCollection ReadOnlyEmpty = new ColumnCollection().MakeReadOnly();

        private bool isReadOnly;

        public ColumnCollection()
        {
        }

        /// <summary>
        /// There is no way back to writable; returning this lets the call be chained in a field
        /// initializer.
        /// </summary>
        internal ColumnCollection MakeReadOnly()
        {
            this.isReadOnly = true;
            return this;
        }

        internal void AddColumn(string name, string table, string alias, System.Data.DbType dbType)
        {
            // A null or empty alias falls back to the name, so readers that look up Alias first
            // still find a label.
            if (string.IsNullOrEmpty(alias))
                alias = name;

            ColumnInfo field = new ColumnInfo();
            field.Name = name;
            field.DbType = dbType;
            field.Table = table;
            field.Alias = alias;
            Add(field);
        }

        protected override void ClearItems()
        {
            this.CheckReadOnly();
            base.ClearItems();
        }

        protected override void InsertItem(int index, ColumnInfo item)
        {
            this.CheckReadOnly();
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this.CheckReadOnly();
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, ColumnInfo item)
        {
            this.CheckReadOnly();
            base.SetItem(index, item);
        }

        private void CheckReadOnly()
        {
            if (this.isReadOnly)
                throw new InvalidOperationException("Collection is read-only.");
        }
    }
}
