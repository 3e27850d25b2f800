/*
 * Code context offering tables, with databases as its second type set.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class ForeignTableContext : CodeContext
	{
		public ForeignTableContext(string name) : base(name, DeclarationType.Table, DeclarationType.Database)
		{
		}
	}
}
