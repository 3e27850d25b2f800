/*
 * Shared base for DML statement nodes that carry a column list and a value list. Both lists are
 * created lazily by the Add methods and stay null until first use. Derived statements call
 * CloneColumnsAndValues from their own cloning to deep-copy both lists.
 */
namespace Devart.Data.Expressions {
    using System.Collections.Generic;

    internal abstract class SqlUpdateStatementBase : SqlDmlStatement {
        internal SqlUpdateStatementBase(SqlNodeType type)
            : base(type) {
        }

        /// <summary>
        /// Both lists are null until the first AddColumn or AddValue call, so readers must handle
        /// null.
        /// </summary>
        internal List<SqlColumn> Columns;

        internal List<SqlNode> Values;

        internal void AddColumn(SqlColumn col) {
            if (this.Columns == null) {
                this.Columns = new List<SqlColumn>();
            }

            this.Columns.Add(col);
        }

        internal void AddValue(SqlNode val) {
            if (this.Values == null) {
                this.Values = new List<SqlNode>();
            }

            this.Values.Add(val);
        }

        /// <summary>
        /// Deep-copies each column and value node into the clone. When a list here is null, the
        /// clone's matching field is not assigned and keeps whatever it already holds.
        /// </summary>
        protected void CloneColumnsAndValues(SqlUpdateStatementBase clone) {
            if (this.Columns != null) {
                clone.Columns = new List<SqlColumn>(this.Columns.Count);
                foreach (SqlColumn c in this.Columns) {
                    clone.Columns.Add((SqlColumn)c.Clone());
                }
            }

            if (this.Values != null) {
                clone.Values = new List<SqlNode>(this.Values.Count);
                foreach (SqlNode c in this.Values) {
                    clone.Values.Add((SqlNode)c.Clone());
                }
            }
        }
    }
}
