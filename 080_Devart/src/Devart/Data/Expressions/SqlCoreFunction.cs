/*
 * Holds a named core function call with an optional list of argument nodes, and takes part in both
 * the rewriting pass and the read-only visitor pass.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
	#region SqlCoreFunction

	/// <summary>
	/// Represents core function with given name and arguments.
	/// </summary>
	/// <remarks>
	/// Represents core function with given name and arguments.
	/// </remarks>
	internal sealed class SqlCoreFunction : SqlNode
	{
		internal string Name;
		internal List<SqlNode> Arguments;		

		internal SqlCoreFunction(string name) : base(SqlNodeType.CoreFunction)
		{
			Name = name;
		}

		internal SqlCoreFunction(string name, List<SqlNode> args) : base(SqlNodeType.CoreFunction)
		{
			Name = name;
			Arguments = args;
		}		

		/// <summary>
		/// Deep copy: each argument is cloned into a new list sized to the source count, so the
		/// list must not hold null entries; a null argument list stays null.
		/// </summary>
		public override object Clone()
		{
			SqlCoreFunction result = new SqlCoreFunction(Name);
			if (Arguments != null)
			{
				result.Arguments = new List<SqlNode>(Arguments.Count);
				foreach (SqlNode arg in Arguments)
				{					
					result.Arguments.Add((SqlNode)arg.Clone());
				}
			}

			return result;
		}

		#region Visitor pattern

		/// <summary>
		/// Hands this node to the rewriter and returns the node it yields; the void overload below
		/// serves visitors that produce no node.
		/// </summary>
		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitCoreFunction(this);
		}

		internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitCoreFunction(this);
            return;
        }

		#endregion
	}

	#endregion
}
