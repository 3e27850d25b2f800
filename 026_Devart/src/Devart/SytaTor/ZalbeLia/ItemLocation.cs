namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Specifies possible position of the node in hierarchical list item results.
	/// </summary>
	public enum ItemLocation
	{
		/// <summary>
		/// The node is an object the list is about.
		/// </summary>
		NodeStart = 0,

		/// <summary>
		/// The node is an ending string of the generate result.
		/// </summary>
		NodeEnd = 1,

		/// <summary>
		/// The node is a child of another node.
		/// </summary>
		SubNodeStart = 2
	}
}
