/*
 * Context for default values that adds nothing to its base, so it offers exactly what
 * ExpressionContext offers.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Utils;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	public class DefaultValueContext : ExpressionContext
	{
		#region Constructors

		public DefaultValueContext(string name)
			: base(name)
		{

		}
		#endregion
	}
}
