/*
 * Represents one column reference in a parsed SQL tree. It is either a named column (possibly the
 * star) qualified by an owner alias and table, or a computed Expression, and it can carry an
 * output Alias. Clone deep-copies the expression subtree, and the two Accept overloads route to
 * the matching visitor or rewriter method.
 */
using System;

namespace Devart.Data.Expressions
{
    using System.Diagnostics;

    [DebuggerDisplay("{Type} : {OwnerAlias}.{Name} {Alias}, {TableName}")]
    internal sealed class SqlColumn : SqlNode
    {
        internal string Name;
        internal string TableName;
        internal string Alias;
        internal string OwnerAlias;
        internal SqlDataType ColumnType;
        internal SqlNode Expression;

        internal SqlColumn() :
            base(SqlNodeType.Column)
        {
            // Unknown marks a type not yet resolved; DataTypeMapper.ToDbType rejects that value.
            ColumnType = SqlDataType.Unknown;
        }

        /// <summary>
        /// A column counts as an expression whenever Expression is set, whatever Name holds.
        /// </summary>
        internal bool IsExpression
        {
            get { return Expression != null; }
        }

        internal bool IsStar
        {
            get { return Name == "*"; }
        }

        #region ICloneable Members

        /// <summary>
        /// The Expression subtree is cloned rather than shared, so rewriting the clone's expression
        /// leaves this column untouched.
        /// </summary>
        public override object Clone()
        {
            SqlColumn column = new SqlColumn();
            column.Name = Name;
            column.TableName = TableName;
            column.Alias = Alias;
            column.OwnerAlias = OwnerAlias;
            column.ColumnType = ColumnType;

            if (Expression != null)
                column.Expression = (SqlNode) Expression.Clone();

            return column;
        }

        #endregion

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitColumn(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitColumn(this);
        }
    }
}
