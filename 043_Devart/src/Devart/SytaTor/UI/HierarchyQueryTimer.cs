/*
 * A Windows Forms timer, registered with a container, that carries one HierarchyQuery value set
 * and read through SetQuery and GetQuery, stored as a copy.
 */
namespace Devart.SytaTor.UI
{
		internal class HierarchyQueryTimer : System.Windows.Forms.Timer
		{
				private HierarchyQuery query;

				public HierarchyQueryTimer(System.ComponentModel.IContainer container) : base(container)
				{
				}

				[System.Runtime.CompilerServices.SpecialName]
				public HierarchyQuery GetQuery()
				{
						return query;
				}

				[System.Runtime.CompilerServices.SpecialName]
				public void SetQuery(HierarchyQuery value)
				{
						query = value;
				}
		}
}
