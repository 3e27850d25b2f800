using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes a trigger owner.
	/// </summary>
	public class TriggerOwnerContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TriggerOwnerContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public TriggerOwnerContext(CodeContexts id) : base(id, DeclarationType.Table | DeclarationType.View | DeclarationType.Database, DeclarationType.Database)
		{
		}
	}
}
