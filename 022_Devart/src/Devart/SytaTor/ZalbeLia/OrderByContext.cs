using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes the Order By expression.
	/// </summary>
	public class OrderByContext : GroupByContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="OrderByContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public OrderByContext(CodeContexts id) : base(id, DeclarationType.ColumnAlias)
		{
		}

		/// <summary>
		/// Aggregates are valid in ORDER BY; ColumnAlias adds select list aliases.
		/// </summary>
		protected override bool AllowAggregateFunction
		{
			get
			{
				return true;
			}
		}
	}
}
