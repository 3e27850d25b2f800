/*
 * Code context offering tables, views, procedures, functions, table-valued functions, synonyms,
 * user, table and CLR types, users, roles and application roles, with databases as its second type
 * set.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class SecurableContext : CodeContext
	{
		public SecurableContext(string name) : base(name,
			DeclarationType.Table | DeclarationType.View | 
			DeclarationType.Procedure | DeclarationType.Function | DeclarationType.TableValuedFunction | 
			DeclarationType.Synonym | DeclarationType.UserDataType | DeclarationType.UserTableType | DeclarationType.ClrDataType |
			DeclarationType.User | DeclarationType.Role | DeclarationType.ApplicationRole,
			DeclarationType.Database)
		{
		}	
	}
}
