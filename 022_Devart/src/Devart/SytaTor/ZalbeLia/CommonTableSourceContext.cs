using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes a common data source for columns.
	/// </summary>
	public class CommonTableSourceContext : TableSourceContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommonTableSourceContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public CommonTableSourceContext(CodeContexts id) : base(id)
		{
			// Function table sources are removed after the base constructor adds them.
			base.RemoveTypes(DeclarationType.TableValuedFunction | DeclarationType.BuiltInTableFunction);
		}
	}
}
