/*
 * Code context offering columns, with tables and databases as its second type set and tables as
 * its third.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class TableColumnContext : CodeContext
	{
		public TableColumnContext(string name) : base(name, DeclarationType.Column, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table)
		{
		}		
	}
}
