/*
 * Data type context that adds CLR data types and schemas, with database as the second argument to
 * AddType.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlDataTypeContext : DataTypeContext
	{
		public SqlDataTypeContext(CodeContexts name)
			: base(name)
		{
			AddType(DeclarationType.ClrDataType | DeclarationType.Schema, DeclarationType.Database);
		}
	}
}
