using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes a list of columns in the modifying language instructions.
	/// </summary>
	public class DmlSelectListContext : SelectListContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DmlSelectListContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public DmlSelectListContext(CodeContexts id) : base(id)
		{
			// Owner types are null here, unlike the other AddType overloads.
			base.AddType(DeclarationType.DmlAlias | DeclarationType.ColumnPrefix, null, null);
		}
	}
}
