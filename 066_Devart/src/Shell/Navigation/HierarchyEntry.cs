/*
 * Pairs a name with an IHierarchy as a mutable value type.
 */
using Devart.Shell;

namespace Shell.Navigation
{
	internal struct HierarchyEntry
	{
		/// <summary>
		/// Sets Name to an empty string rather than null, and Hierarchy to null.
		/// </summary>
		public static readonly HierarchyEntry Empty = new HierarchyEntry(string.Empty, null);

		public string Name;

		public IHierarchy Hierarchy;

		public HierarchyEntry(string name, IHierarchy hierarchy)
		{
			this.Name = name;
			this.Hierarchy = hierarchy;
		}
	}
}
