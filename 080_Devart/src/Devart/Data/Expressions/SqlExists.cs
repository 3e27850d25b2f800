/*
 * Wraps one SqlInput as the operand of an EXISTS test, with deep cloning and dispatch to both
 * visitor kinds.
 */
namespace Devart.Data.Expressions
{
	#region SqlExists

	/// <summary>
	/// Represents an EXISTS unary operator.
	/// </summary>
	/// <remarks>
	/// Represents an EXISTS unary operator.
	/// </remarks>
	internal sealed class SqlExists : SqlNode
	{
		internal SqlInput Argument;

		internal SqlExists() : base(SqlNodeType.Exists)  
		{
		}

		/// <summary>
		/// A null Argument is carried over as null instead of being cloned.
		/// </summary>
		public override object Clone()
		{
			SqlExists result = new SqlExists();
			if (Argument != null)
				result.Argument = (SqlInput)Argument.Clone();
			return result;
		}

		#region Visitor pattern

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitExists(this);
		}
		
        internal override void Accept(SqlVisitor visitor)
		{
		    visitor.VisitExists(this);
		    return;
		}

		#endregion
	}

	#endregion
}
