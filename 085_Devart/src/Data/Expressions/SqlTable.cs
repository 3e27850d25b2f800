/*
 * Query-tree node naming one table, optionally with custom query text that marks it as a defining
 * query; Accept routes it to VisitTable.
 */
using System.Diagnostics;

namespace Devart.Data.Expressions
{
    [DebuggerDisplay("{Type} : {Alias}, {Name}")]
    sealed class SqlTable : SqlInput
    {
        internal string Name;
        internal string CustomQuery;

        internal SqlTable()
            : base(SqlNodeType.Table)
        {
            // Every table node starts scoped, including clones, which go through this constructor.
            this.Scoped = true;
        }

        internal SqlTable(string name)
            : this()
        {
            this.Name = name;
        }

        internal bool IsDefiningQuery
        {
            // Null and empty text both count as no defining query.
            get { return !string.IsNullOrEmpty(this.CustomQuery); }
        }

        /// <summary>
        /// CustomQuery is copied, so a clone keeps IsDefiningQuery.
        /// </summary>
        public override object Clone()
        {
            SqlTable tbl = new SqlTable();
            tbl.Alias = this.Alias;
            tbl.Name = this.Name;
            tbl.CustomQuery = this.CustomQuery;
            return tbl;
        }
        
        #region Accept methods

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitTable(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitTable(this);
        }
        #endregion
    }
}
