using Devart.Shell;

namespace EjVq
{
	/// <summary>
	/// Creates duplicate of the node which has been passed as an argument
	/// </summary>
	internal interface INodeCloner
	{
		/// <summary>
		/// Creates new node based on the argument
		/// </summary>
		/// <param name="node">Node to be copied</param>
		/// <param name="hierarchy">Owner hierarchy for the node being copied</param>
		/// <returns>New instance of the node</returns>
		INode Clone(INode node, IHierarchy hierarchy);
	}
}
