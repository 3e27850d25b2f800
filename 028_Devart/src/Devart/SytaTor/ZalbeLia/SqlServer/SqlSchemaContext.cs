/*
 * Context for a schema name, with Schema as the main set, Database as the second and
 * DeclarationExpected on; SchemaReferenceContext turns that flag off.
 */
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlSchemaContext : CodeContext
	{
		public SqlSchemaContext(string name)
			: base(name, DeclarationType.Schema, DeclarationType.Database)
		{
			this.SetProperty(SqlContextProps.DeclarationExpected, true);
		}
	}
}
