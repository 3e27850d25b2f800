/*
 * Describes one result column: its name, alias, type, size, key and nullability flags, plus an
 * optional constant value. It is either filled field by field through the internal setters or
 * derived from a ColumnMetadata by the second constructor.
 */
using System.Collections.Generic;
using System.Data;

namespace Devart.Data
{
    class ColumnInfo
    {
        #region Fields

        private string name;
        private string alias;
        private bool constant;
        private object value;
        private string table;
        private DbType dbType;
        private int size;
        private short precision;
        private short scale;
        #endregion

        #region Constructors

        public ColumnInfo()
        {
        }

        /// <summary>
        /// The alias starts equal to the name and the column is never marked as an expression.
        /// Table stays null when the metadata has no parent.
        /// </summary>
        public ColumnInfo(ColumnMetadata field)
        {
            this.Name = field.Name;
            this.Alias = field.Name;
            this.DbType = field.DbType;
            this.AllowDBNull = field.Nullable;
            this.IsExpression = false;
            // A column counts as read-only when it is computed or cannot be set on create.
            this.IsReadOnly = field.Computed || !field.Createable;
            this.IsKey = field.Primary;
            // A column is unique when flagged so, or when it is the only primary key field of its
            // parent. For a parent whose only primary field is Id, Id becomes unique; with two
            // primary fields A and B, neither is unique unless flagged.
            this.IsUnique = field.Unique || (field.Primary && field.Parent != null
                && new List<ColumnMetadata>(field.Parent.Fields).FindAll(delegate(ColumnMetadata f) { return f.Primary; }).Count == 1);
            this.NumericPrecision = (short)field.Precision;
            this.NumericScale = (short)field.Scale;
            this.Size = field.Length;
            this.Table = field.Parent != null ? field.Parent.Name : null;
            this.EnumValues = field.EnumValues;
        }
        #endregion

        #region Properties

        public string Name
        {
            get { return this.name; }
            internal set { this.name = value; }
        }

        public string Alias
        {
            get { return this.alias; }
            internal set { this.alias = value; }
        }

        /// <summary>
        /// Neither constructor sets IsConstant or Value, so they stay false and null until internal
        /// code assigns them.
        /// </summary>
        internal bool IsConstant
        {
            get { return this.constant; }
            set { this.constant = value; }
        }

        internal object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        internal string Table
        {
            get { return this.table; }
            set { this.table = value; }
        }

        public DbType DbType
        {
            get { return this.dbType; }
            internal set { this.dbType = value; }
        }

        public int Size
        {
            get { return this.size; }
            internal set { this.size = value; }
        }

        public short NumericPrecision
        {
            get { return this.precision; }
            internal set { this.precision = value; }
        }

        public short NumericScale
        {
            get { return this.scale; }
            internal set { this.scale = value; }
        }

        public bool AllowDBNull { get; internal set; }
        public bool IsExpression { get; internal set; }
        public bool IsReadOnly { get; internal set; }
        public bool IsKey { get; internal set; }
        public bool IsUnique { get; internal set; }
        public EnumValue[] EnumValues { get; internal set; }
        #endregion
    }
}
