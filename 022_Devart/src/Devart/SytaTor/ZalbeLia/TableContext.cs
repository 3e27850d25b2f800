using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes the name of the table.
	/// </summary>
	public class TableContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TableContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public TableContext(CodeContexts id) : base(id, DeclarationType.Table | DeclarationType.Database)
		{
		}
	}
}
