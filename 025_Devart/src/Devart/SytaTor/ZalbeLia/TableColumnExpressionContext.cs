/*
 * Expression context that adds columns qualified by tables or databases, with tables as local
 * owners.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class TableColumnExpressionContext : ExpressionContext
	{
		#region Constructors

		public TableColumnExpressionContext(string name)
			: base(name)
		{
			this.AddType(DeclarationType.Column, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table);
		}
		#endregion

	}
}
