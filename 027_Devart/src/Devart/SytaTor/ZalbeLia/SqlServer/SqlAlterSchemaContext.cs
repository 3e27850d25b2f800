/*
 * Schema context that turns off the DeclarationExpected property, which its base turns on.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlAlterSchemaContext : SqlSchemaContext
	{
		public SqlAlterSchemaContext(CodeContexts name)
			: base(name)
		{
			SetProperty("DeclarationExpected", false);
		}
	}
}
