using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes a SET statement for local and 
	/// system variables of different types.
	/// </summary>
	public class SetVariableContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SetVariableContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public SetVariableContext(CodeContexts id) : base(id, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Column | DeclarationType.DmlAlias, null, DeclarationType.DmlAlias)
		{
		}
	}
}
