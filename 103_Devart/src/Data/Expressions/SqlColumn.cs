/*
 * Node for one column in a parsed SQL tree. The column is either a named column, optionally with a
 * table name and owner alias, a star, or a wrapper around an expression node. Clone copies the
 * strings and type and deep-clones the expression. Both Accept overloads hand the node to the
 * visitor's VisitColumn.
 */
namespace Devart.Data.Expressions {
    using System.Diagnostics;

    [DebuggerDisplay("{Type} : {OwnerAlias}.{Name} {Alias}, {TableName}")]
    internal sealed class SqlColumn : SqlNode {
        internal SqlColumn()
            : base(SqlNodeType.Column) {
            // New columns start with an Unknown type until a caller assigns one.
            this.ColumnType = SqlDataType.Unknown;
        }

        internal bool IsExpression {
            get {
                return this.Expression != null;
            }
        }

        internal bool IsStar {
            get {
                // The comparison is exact, so only the bare name "*" makes a star column.
                return this.Name == "*";
            }
        }

        internal string Name;

        internal string TableName;

        internal string Alias;

        internal string OwnerAlias;

        internal SqlDataType ColumnType;

        internal SqlNode Expression;

        public override object Clone() {
            var m = new SqlColumn();
            m.Name = this.Name;
            m.TableName = this.TableName;
            m.Alias = this.Alias;
            m.OwnerAlias = this.OwnerAlias;
            m.ColumnType = this.ColumnType;
            // The expression is cloned rather than shared, so rewriting the clone's expression
            // leaves this node unchanged. A null expression stays null.
            if (this.Expression != null) {
                m.Expression = (SqlNode)this.Expression.Clone();
            }

            return m;
        }

        internal override SqlNode Accept(SqlRewriter visitor) {
            return visitor.VisitColumn(this);
        }

        internal override void Accept(SqlVisitor visitor) {
            visitor.VisitColumn(this);
        }
    }
}
