/*
 * DML target context with grouped-columns-only checks, the insert flag and a smart tag setting
 * turned on.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlInsertDmlTargetContext : SqlDmlTargetContext
	{
		public SqlInsertDmlTargetContext(CodeContexts name)
			: base(name)
		{
			SetProperty("AllowCheckGroupedColumnsOnly", true);
			SetProperty("IsInsertStatement", true);
			SetProperty("AllowedSmartTag", 2);
		}
	}
}
