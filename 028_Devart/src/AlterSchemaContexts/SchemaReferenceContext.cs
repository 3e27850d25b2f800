/*
 * Reuses the schema context for a schema that is referenced, switching DeclarationExpected off.
 */
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.SqlServer;

namespace AlterSchemaContexts
{
	class SchemaReferenceContext : SqlSchemaContext
	{
		public SchemaReferenceContext(string name)
			: base(name)
		{
			this.SetProperty(SqlContextProps.DeclarationExpected, false);
		}
	}
}
