/*
 * Context that offers tables, with databases as their owners, and nothing else.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class ForeignTableContext : CodeContext
	{
		#region Constructors

		public ForeignTableContext(string name)
			: base(name, DeclarationType.Table, DeclarationType.Database)
		{
		}
		#endregion
	}
}
