/*
 * Context that offers tables, views and databases, with databases as their owners.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class TriggerOwnerContext : CodeContext
	{
		#region Constructors

		public TriggerOwnerContext(string name)
			: base(name, DeclarationType.Table | DeclarationType.View | DeclarationType.Database,
			DeclarationType.Database)
		{
		}
		#endregion
	}
}
