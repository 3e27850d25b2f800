using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes the default value of a table column.
	/// </summary>
	public class TableColumnExpressionContext : ExpressionContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TableColumnExpressionContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public TableColumnExpressionContext(CodeContexts id) : base(id)
		{
			// Columns are taken only from tables, which may be database-qualified.
			base.AddType(DeclarationType.Column, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table);
		}
	}
}
