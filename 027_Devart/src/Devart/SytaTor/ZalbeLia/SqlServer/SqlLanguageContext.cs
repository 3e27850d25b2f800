/*
 * Code context offering languages, with items sorted.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlLanguageContext : CodeContext
	{
		public SqlLanguageContext(CodeContexts name)
			: base(name, DeclarationType.Language)
		{
			SetProperty("NeedSortItems", true);
		}
	}
}
