namespace Devart.Data.Expressions
{
	#region SqlCast

	/// <summary>
	/// Represents conversion of SqlNode to specified type name.
	/// </summary>
	/// <remarks>
	/// Represents conversion of SqlNode to specified type name.
	/// </remarks>
	internal sealed class SqlCast : SqlNode
	{
		/// <summary>
		/// Expression being converted; may be null, and Clone keeps it null.
		/// </summary>
		internal SqlNode Input;
		/// <summary>
		/// Target type name, kept as text and copied as is.
		/// </summary>
		internal string TypeName;

		internal SqlCast() : base(SqlNodeType.Cast)
		{
		}

		/// <summary>
		/// Deep-copies Input and copies TypeName, so each clone can be rewritten on its own.
		/// </summary>
		public override object Clone()
		{
			SqlCast result = new SqlCast();
			if (Input != null)
				result.Input = (SqlNode)Input.Clone();
			result.TypeName = TypeName;
			return result;
		}			

		#region Visitor pattern

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitCast(this);
		}

		internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitCast(this);
            return;
        }
		#endregion
	}

	#endregion
}
