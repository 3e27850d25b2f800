using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Provides information about suggestions for a column in a table.
	/// </summary>
	public class TableColumnContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TableColumnContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public TableColumnContext(CodeContexts id) : base(id, DeclarationType.Column, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table)
		{
		}
	}
}
