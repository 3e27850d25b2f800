/*
 * Context that offers tables and databases, with no owner filter given.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class TableContext : CodeContext
	{
		#region Constructors

		public TableContext(string name)
			: base(name, DeclarationType.Table | DeclarationType.Database)
		{
		}

		#endregion
	}
}
