namespace Devart.Data.Expressions
{
	/// <summary>
	/// Represents a SqlNode able to refresh SqlTable.
	/// </summary>
	/// <remarks>
	/// Represents a SqlNode able to refresh SqlTable.
	/// </remarks>
	internal sealed class SqlRefreshTable : SqlNode
	{
		/// <summary>
		/// Name of the table to refresh; copied into clones.
		/// </summary>
		internal string TableName;
		internal bool FullRefresh;
		internal bool Force;

		/// <summary>
		/// Force defaults to true when the caller leaves it out; FullRefresh starts false.
		/// </summary>
		internal SqlRefreshTable(string tableName, bool force = true)
			: base(SqlNodeType.RefreshTable)
		{
			TableName = tableName;
			Force = force;
		}

		#region Visitor
		public override object Clone()
		{
			// Built through the two-argument constructor path; FullRefresh is then copied and
			// Force is set explicitly.
			SqlRefreshTable clone = new SqlRefreshTable(TableName);
			clone.FullRefresh = FullRefresh;
			clone.Force = Force;
			return clone;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitRefreshTable(this);
		}

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitRefreshTable(this);
            return;
        }

		#endregion
	}
}
