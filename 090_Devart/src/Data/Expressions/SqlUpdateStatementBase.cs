/*
 * Shared base for DML statements that carry a list of target columns and a list of value nodes.
 * Both lists start null and are created on the first add, so any code reading them must allow for
 * null when nothing was added.
 */
namespace Devart.Data.Expressions
{
    using System.Collections.Generic;

    internal abstract class SqlUpdateStatementBase : SqlDmlStatement
    {
        internal List<SqlColumn> Columns;
        internal List<SqlNode> Values;

        internal SqlUpdateStatementBase(SqlNodeType type) :
            base(type)
        {
        }

        internal void AddColumn(SqlColumn col)
        {
            if (this.Columns == null)
                this.Columns = new List<SqlColumn>();

            this.Columns.Add(col);
        }

        internal void AddValue(SqlNode val)
        {
            if (this.Values == null)
                this.Values = new List<SqlNode>();

            this.Values.Add(val);
        }

        /// <summary>
        /// Deep-copies both lists element by element into the given clone, presized to the source
        /// counts. A list that is null here leaves the clone's field untouched, so the clone should
        /// come fresh from a constructor.
        /// </summary>
        protected void CloneColumnsAndValues(SqlUpdateStatementBase clone)
        {
            if (this.Columns != null)
            {
                clone.Columns = new List<SqlColumn>(this.Columns.Count);
                foreach (SqlColumn col in this.Columns)
                    clone.Columns.Add((SqlColumn)col.Clone());
            }

            if (this.Values != null)
            {
                clone.Values = new List<SqlNode>(this.Values.Count);
                foreach (SqlNode val in this.Values)
                    clone.Values.Add((SqlNode)val.Clone());
            }
        }
    }
}
