/*
 * Insert target context that keeps the DML target setup, marks the statement as an insert, enables
 * grouped-columns-only checking and sets smart tag kind 2.
 */
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlInsertDmlTargetContext : SqlDmlTargetContext
	{
		public SqlInsertDmlTargetContext(string name)
			: base(name)
		{
			this.SetProperty(SqlContextProps.AllowCheckGroupedColumnsOnly, true);
			this.SetProperty(SqlContextProps.IsInsertStatement, true);
			this.SetProperty(SqlContextProps.AllowedSmartTag, 2);
		}
	}
}
