/*
 * Context for default constraint expressions that offers only built-in functions and system
 * variables, filters out function keywords and enables parameter info.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	public class DefaultConstraintContext : CodeContext
	{
		#region Constructors

		public DefaultConstraintContext(string name)
			: base(name, DeclarationType.BuiltInFunction | DeclarationType.SystemVariable, KeywordFilter.ExcludeFunction)
		{
			this.SetProperty("ParameterInfoAllowed", true);
		}
		#endregion
	}
}
