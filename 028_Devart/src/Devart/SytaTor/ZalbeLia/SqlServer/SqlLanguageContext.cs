/*
 * Defines a context that accepts only language declarations and marks its items for sorting.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlLanguageContext : CodeContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlLanguageContext(string name)
			: base(name, DeclarationType.Language)
		{
			base.SetProperty("NeedSortItems", true);
		}
	}
}
