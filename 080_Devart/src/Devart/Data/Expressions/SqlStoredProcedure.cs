/*
 * Syntax-tree node for a stored procedure call, holding a name and a list of argument nodes, with
 * deep cloning and visitor dispatch.
 */
namespace Devart.Data.Expressions
{
	using System;
	using System.Collections.Generic;

    internal sealed class SqlStoredProcedure : SqlNode
    {
        internal string Name;
        internal List<SqlNode> Arguments;
		
        internal SqlStoredProcedure() : base(SqlNodeType.StoredProcedure) { }
        internal SqlStoredProcedure(List<SqlNode> arguments) : base(SqlNodeType.StoredProcedure) { this.Arguments = arguments; }

        /// <summary>
        /// Deep copy: each argument node is cloned into a new list presized to the same count. A
        /// null argument list stays null in the copy, and the name string is shared.
        /// </summary>
        public override object Clone()
        {
            SqlStoredProcedure node = new SqlStoredProcedure();
            node.Name = this.Name;
            if (this.Arguments != null)
            {
                node.Arguments = new List<SqlNode>(this.Arguments.Count);
                foreach (SqlNode arg in this.Arguments)
                    node.Arguments.Add((SqlNode)arg.Clone());
            }
            return node;
        }

        /// <summary>
        /// Both Accept overloads route to VisitStoredProcedure; the rewriter overload returns the
        /// node the visitor gives back.
        /// </summary>
        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitStoredProcedure(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitStoredProcedure(this);
        }
    }
}
