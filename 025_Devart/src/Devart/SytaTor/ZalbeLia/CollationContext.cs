/*
 * Code context for collation names that offers only collation declarations and turns off item
 * sorting through the NeedSortItems property.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell.Common;
using Antlr3.Runtime;

namespace Devart.SytaTor.ZalbeLia
{
	public class CollationContext : CodeContext
	{
		#region Constructors

		public CollationContext(string name)
			: base(name, DeclarationType.Collation)
		{
			SetProperty("NeedSortItems", false);
		}

		#endregion
	}
}
