/*
 * A table source in a parsed SQL tree, named by Name and optionally backed by CustomQuery text.
 * DataTypeMapper.GetTableName returns this Name when the table is the leftmost input of a join.
 */
namespace Devart.Data.Expressions
{
    using System.Diagnostics;

    [DebuggerDisplay("{Type} : {Alias}, {Name}")]
    internal sealed class SqlTable : SqlInput
    {
        internal string Name;
        internal string CustomQuery;

        internal SqlTable() :
            base(SqlNodeType.Table)
        {
            // Every table, including each clone, is marked Scoped on creation, because Clone goes
            // through this constructor.
            this.Scoped = true;
        }

        internal SqlTable(string name) :
            this()
        {
            this.Name = name;
        }

        /// <summary>
        /// A null or empty CustomQuery both mean a plain table.
        /// </summary>
        internal bool IsDefiningQuery
        {
            get { return !string.IsNullOrEmpty(this.CustomQuery); }
        }

        #region Cloneable members

        /// <summary>
        /// Only Alias, Name and CustomQuery are copied; the other base state takes its defaults
        /// in the clone.
        /// </summary>
        public override object Clone()
        {
            SqlTable table = new SqlTable();
            table.Alias = Alias;
            table.Name = Name;
            table.CustomQuery = CustomQuery;

            return table;
        }
        #endregion

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitTable(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitTable(this);
        }
    }
}
