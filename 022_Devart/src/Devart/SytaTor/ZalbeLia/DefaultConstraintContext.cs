using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes an expression that can be used as 
	/// the default value of a table column or database parameter.
	/// </summary>
	public class DefaultConstraintContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultConstraintContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public DefaultConstraintContext(CodeContexts id) : base(id, DeclarationType.BuiltInFunction | DeclarationType.SystemVariable, KeywordFilter.ExcludeFunction)
		{
			// Turns on parameter info for the suggested functions.
			base.SetProperty("ParameterInfoAllowed", true);
		}
	}
}
