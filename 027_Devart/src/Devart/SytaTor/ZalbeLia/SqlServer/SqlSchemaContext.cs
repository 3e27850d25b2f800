/*
 * Code context offering schemas, with database as a further argument, and a declaration expected.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlSchemaContext : CodeContext
	{
		public SqlSchemaContext(CodeContexts name)
			: base(name, DeclarationType.Schema, DeclarationType.Database)
		{
			SetProperty("DeclarationExpected", true);
		}
	}
}
