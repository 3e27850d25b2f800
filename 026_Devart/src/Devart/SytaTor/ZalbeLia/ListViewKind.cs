namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Enumerates list view kinds, specifying grid tree-like hierarchy.
	/// </summary>
	public enum ListViewKind
	{
		/// <summary>
		/// Indicates that there is no tree-like hierarchy in grid rows.
		/// </summary>
		FlatView = 0,

		/// <summary>
		/// Indicates that there is tree-like hierarchy in grid rows, but expand/collapse buttons for tree nodes have to be hidden.
		/// </summary>
		HierarchicalView = 1,

		/// <summary>
		/// Indicates that there is tree-like hierarchy in grid rows, and expand/collapse buttons for tree nodes have to be displayed.
		/// </summary>
		ExpandedView = 2,

		/// <summary>
		/// Indicates that there is no tree-like hierarchy in grid rows, and each row is represented as checkbox.
		/// </summary>
		SimpleCheckView = 3,

		/// <summary>
		/// SimpleCheckView mode with tree node expanders.
		/// </summary>
		SimpleExpandedCheckView = 4,

		/// <summary>
		/// Indicates that there is tree-like hierarchy in grid rows, and the top-level rows are represented as checkbox.
		/// </summary>
		/// <remarks>Selecting a root tree node checks all child nodes, but not vice verca. Checking all child nodes does not check the root.
		/// For example, when a root item is checked, no child items are checked, however they are automatically selected.
		/// At the same time, to check a root item, all its child items must be selected by check boxes.</remarks>
		CheckHierarchicalView = 5,

		/// <summary>
		/// CheckHierarchicalView mode with tree node expanders.
		/// </summary>
		CheckExpandedView = 6
	}
}
