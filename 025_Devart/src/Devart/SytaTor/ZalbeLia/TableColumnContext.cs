/*
 * Context that offers columns owned by tables or databases, with tables as local owners.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class TableColumnContext : CodeContext
	{
		#region Constructors

		public TableColumnContext(string name)
			: base(name, DeclarationType.Column, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table)
		{
		}
		#endregion
	}
}
