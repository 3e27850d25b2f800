/*
 * Context that offers users and roles, with databases as their owners.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class PrincipalContext: CodeContext
	{
		#region Constructors

		public PrincipalContext(string name)
			: base(name, DeclarationType.User | DeclarationType.Role, 
			DeclarationType.Database)
		{
		}
		#endregion
	}
}
