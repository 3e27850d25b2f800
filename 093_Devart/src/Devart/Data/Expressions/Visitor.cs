/*
 * Defines three expression-tree nodes: BETWEEN, EXISTS and unary operators. Each Clone builds a
 * fresh node and deep-copies only the child fields that are set, so a null child stays null in the
 * copy. Each node has two Accept overloads for double dispatch. A rewriter's visit returns the
 * node that replaces this one, while a plain visitor's visit returns nothing.
 */
using Devart.Common;

using Devart.Common.Devart.Data.SqlShim1334925;

using Devart.Data;



namespace Devart.Data.Expressions

{
	#region SqlNode

	
	internal sealed class SqlBetween : SqlNode

	{

		internal SqlNode Argument;

		internal SqlNode Begin;

		internal SqlNode End;


		/// <summary>
		/// The parameterless form fixes the node type. The three-argument constructor chains to it
		/// and then fills all three parts.
		/// </summary>
		internal SqlBetween()

			: base(SqlNodeType.Between)

		{

		}


		internal SqlBetween(SqlNode argument, SqlNode begin, SqlNode end)

			: this()

		{

			this.Argument = argument;

			this.Begin = begin;

			this.End = end;

		}


		public override object Clone()

		{

			// Clone starts from the parameterless constructor, so the node type is set there and
			// only the children need copying.
			SqlBetween result = new SqlBetween();

			if (this.Argument != null)

				result.Argument = (SqlNode)this.Argument.Clone();

			if (this.Begin != null)

				result.Begin = (SqlNode)this.Begin.Clone();

			if (this.End != null)

				result.End = (SqlNode)this.End.Clone();

			return result;

		}


		internal override SqlNode Accept(SqlRewriter visitor) 
        { 

	        return visitor.VisitBetween(this); 

        }

		internal override void Accept(SqlVisitor visitor) 
        { 
            visitor.VisitBetween(this); 
        }

	}


	internal sealed class SqlExists : SqlNode

	{

		/// <summary>
		/// Argument is an input source rather than a plain node, so its clone is cast back to
		/// SqlInput.
		/// </summary>
		internal SqlInput Argument;


		internal SqlExists()

			: base(SqlNodeType.Exists)

		{

		}


		public override object Clone()

		{

			SqlExists result = new SqlExists();

			if (this.Argument != null)

				result.Argument = (SqlInput)this.Argument.Clone();

			return result;

		}


		internal override SqlNode Accept(SqlRewriter visitor) 
        { 
            return visitor.VisitExists(this); 
        }


		internal override void Accept(SqlVisitor visitor) 
        { 
            visitor.VisitExists(this); 
        }

	}



	internal sealed class SqlUnary : SqlNode

	{

		internal UnaryOperation Operation;

		internal SqlNode Argument;


		internal SqlUnary()

			: base(SqlNodeType.Unary)

		{

		}


		internal SqlUnary(UnaryOperation operation)

			: this()

		{

			this.Operation = operation;

		}


		/// <summary>
		/// Chains through the operation-only constructor, which in turn sets the node type.
		/// </summary>
		internal SqlUnary(UnaryOperation operation, SqlNode argument)

			: this(operation)

		{

			this.Argument = argument;

		}


		public override object Clone()

		{

			SqlUnary result = new SqlUnary();

			// Operation is a value and is copied as is; only Argument needs a deep clone.
			result.Operation = this.Operation;

			if (this.Argument != null)

				result.Argument = (SqlNode)this.Argument.Clone();

			return result;

		}


		internal override SqlNode Accept(SqlRewriter visitor) 
        { 
            return visitor.VisitUnary(this); 
        }


		internal override void Accept(SqlVisitor visitor) 
        { 
            visitor.VisitUnary(this); 
        }

	}
	

	#endregion SqlNode

}
