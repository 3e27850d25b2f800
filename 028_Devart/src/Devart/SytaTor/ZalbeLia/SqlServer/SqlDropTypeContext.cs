/*
 * Context for dropping a type: user table types, user data types, CLR data types and schemas, with
 * Database passed as a second set.
 */
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlDropTypeContext : CodeContext
	{
		public SqlDropTypeContext(string name)
			: base(name, DeclarationType.UserTableType | DeclarationType.UserDataType | DeclarationType.ClrDataType | DeclarationType.Schema, 
                DeclarationType.Database)
		{
		}
	}
}
