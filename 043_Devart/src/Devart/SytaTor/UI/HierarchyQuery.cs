/*
 * Pairs a query text with an IHierarchy; Empty holds an empty string and a null hierarchy, and
 * copies are made by value.
 */
namespace Devart.SytaTor.UI
{
		internal struct HierarchyQuery
		{
				public static readonly HierarchyQuery Empty = new HierarchyQuery(string.Empty, null);

				public string Text;
				public Devart.Shell.IHierarchy Hierarchy;

				public HierarchyQuery(string text, Devart.Shell.IHierarchy hierarchy) : this()
				{
						Text = text;
						Hierarchy = hierarchy;
				}
		}
}
