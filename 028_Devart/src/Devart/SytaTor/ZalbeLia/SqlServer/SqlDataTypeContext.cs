/*
 * Adds CLR data types and schemas to the base data type context, with Database given as a second
 * set.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlDataTypeContext : DataTypeContext
	{
		public SqlDataTypeContext(string name)
			: base(name)
		{
			this.AddType(DeclarationType.ClrDataType | DeclarationType.Schema, DeclarationType.Database);
		}
	}
}
