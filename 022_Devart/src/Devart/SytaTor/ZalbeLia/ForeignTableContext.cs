using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Provides information about suggestions for a foreign table with a table constraint.
	/// </summary>
	public class ForeignTableContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ForeignTableContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public ForeignTableContext(CodeContexts id) : base(id, DeclarationType.Table, DeclarationType.Database)
		{
		}
	}
}
