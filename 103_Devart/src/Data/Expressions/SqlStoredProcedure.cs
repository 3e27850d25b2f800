/*
 * Represents a stored-procedure call node that holds a procedure name and an argument list, with
 * deep cloning and visitor dispatch.
 */
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
    internal sealed class SqlStoredProcedure : SqlNode
    {
        internal string Name;
        internal List<SqlNode> Arguments;

        internal SqlStoredProcedure()
            : base(SqlNodeType.StoredProcedure)
        {
        }

        /// <summary>
        /// Stores the caller's list itself rather than a copy, so later changes to that list show
        /// up in this node; Name stays null until it is set.
        /// </summary>
        internal SqlStoredProcedure(List<SqlNode> arguments)
            : base(SqlNodeType.StoredProcedure)
        {
            Arguments = arguments;
        }

        #region Clone

        /// <summary>
        /// Name is copied as it is. A null argument list stays null; otherwise each argument is
        /// cloned into a new list of the same size.
        /// </summary>
        public override object Clone()
        {
            SqlStoredProcedure node = new SqlStoredProcedure();
            node.Name = Name;

            if (Arguments != null)
            {
                node.Arguments = new List<SqlNode>(Arguments.Count);
                foreach (SqlNode item in Arguments)
                    node.Arguments.Add((SqlNode)item.Clone());
            }

            return node;
        }

        #endregion

        #region Accept

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitStoredProcedure(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitStoredProcedure(this);
        }

        #endregion
    }
}
