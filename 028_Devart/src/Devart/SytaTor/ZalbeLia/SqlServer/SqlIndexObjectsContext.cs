/*
 * Context for index statements listing indexes, tables, views, schemas and databases. The base
 * gets null as its second set and Table or View as its third.
 */
using System;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlIndexObjectsContext : CodeContext
	{
		public SqlIndexObjectsContext(string name)
			: base(name, DeclarationType.Index | DeclarationType.Table | DeclarationType.View | DeclarationType.Schema |
				DeclarationType.Database, null, DeclarationType.Table | DeclarationType.View)
		{
		}
	}
}
