/*
 * Code context offering user table types, user data types, CLR data types and schemas, with
 * database as a further argument.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlDropTypeContext : CodeContext
	{
		public SqlDropTypeContext(CodeContexts name)
			: base(name, DeclarationType.UserTableType | DeclarationType.UserDataType | DeclarationType.ClrDataType | DeclarationType.Schema, DeclarationType.Database)
		{
		}
	}
}
