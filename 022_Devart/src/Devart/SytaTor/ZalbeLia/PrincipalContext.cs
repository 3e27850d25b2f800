using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes a database user or role.
	/// </summary>
	public class PrincipalContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PrincipalContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public PrincipalContext(CodeContexts id) : base(id, DeclarationType.User | DeclarationType.Role, DeclarationType.Database)
		{
		}
	}
}
