using Devart.Common;

namespace Devart.Data.Expressions
{
	#region SqlNull

	/// <summary>
	/// Represents a special SqlNode that is used instead of null SqlNode link.
	/// </summary>
	/// <remarks>
	/// Represents a special SqlNode that is used instead of null SqlNode link.
	/// </remarks>
	internal sealed class SqlNull : SqlNode
	{
		/// <summary>
		/// Holds no state, so every instance is the same as any other.
		/// </summary>
		internal SqlNull() : base(SqlNodeType.Null)
		{
		}

		/// <summary>
		/// A new instance per clone keeps each tree owning its own nodes.
		/// </summary>
		public override object Clone()
		{
			return new SqlNull();
		}

		#region Visitor pattern
        /// <summary>
        /// Visitors can treat SqlNull as a normal node instead of checking for a null reference.
        /// </summary>
        internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitNull(this);
		}
		
        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitNull(this);
            return;
        }

		#endregion
	}

	#endregion
}
