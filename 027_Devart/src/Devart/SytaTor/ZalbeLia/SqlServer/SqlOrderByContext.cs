using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlOrderByContext : OrderByContext
	{
		public SqlOrderByContext(string name)
			: base(name)
		{
			// Column aliases from the select list can be used in ORDER BY.
			AddType(DeclarationType.ColumnAlias);
			SetProperty("AllowCheckColumns", true);
		}
	}
}
