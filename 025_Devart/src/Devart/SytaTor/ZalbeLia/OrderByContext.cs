using Antlr3.Runtime;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell.Common;
using SyntaxTree;

namespace Devart.SytaTor.ZalbeLia
{
	public class OrderByContext: GroupByContext
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OrderByContext"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public OrderByContext(string name)
			: base(name, DeclarationType.ColumnAlias)
		{
		}
		#endregion

		#region Properties

		/// <summary>
		/// Aggregates are allowed in ORDER BY, as they are in HAVING.
		/// </summary>
		protected override bool AllowAggregateFunction { get { return true; } }

		#endregion
	}
}
