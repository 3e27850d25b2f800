/*
 * Code context offering users and roles, with databases as its second type set.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class PrincipalContext : CodeContext
	{
		public PrincipalContext(string name) : base(name, DeclarationType.User | DeclarationType.Role, DeclarationType.Database)
		{
		}
	}
}
