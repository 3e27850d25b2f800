/*
 * List of result columns that can be frozen in place. Every insert, replace, remove or clear
 * passes through CheckRO, so once AsReadOnly has been called any change throws
 * InvalidOperationException. AsReadOnly freezes this same instance instead of copying it, and
 * nothing in the class unfreezes it. The shared EmptyReadOnly instance therefore can never gain
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace Devart.Data
{
    internal sealed class FieldCollection : Collection<ResultColumn>
    {
        bool _readOnly;

        internal FieldCollection AsReadOnly()
        {
            _readOnly = true;
            return this;
        }

        /// <summary>
        /// A null or empty alias falls back to the name, so AddField("id", "t", "", type) stores
        /// Alias "id"; records then look the column up by that alias.
        /// </summary>
        internal void AddField(string name, string table, string alias, DbType type)
        {
            if ((alias == null) || (alias.Length == 0))
                alias = name;
            ResultColumn col = new ResultColumn();
            col.Name = name;
            col.DbType = type;
            col.Table= table;
            col.Alias = alias;

            Add(col);
        }

        protected override void ClearItems()
        {
            CheckRO();
            base.ClearItems();
        }

        protected override void InsertItem(int index, ResultColumn item)
        {
            CheckRO();
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            CheckRO();
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, ResultColumn item)
        {
            CheckRO();
            base.SetItem(index, item);
        }

        void CheckRO()
        {
            if (_readOnly)
                throw new InvalidOperationException("Collection is read-only.");
        }

        /// <summary>
        /// One shared frozen instance; since it cannot change, records that have no columns can all
        /// point to it.
        /// </summary>
        public static readonly FieldCollection EmptyReadOnly = new FieldCollection().AsReadOnly();
    }
}
