/*
 * Code context that offers collation declarations, with item sorting switched off through
 * NeedSortItems.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class CollationContext : CodeContext
	{
		public CollationContext(CodeContexts id) : base(id, DeclarationType.Collation)
		{
			base.SetProperty("NeedSortItems", false);
		}
	}
}
