/*
 * Contract for cloning a node, with a hierarchy passed alongside the node.
 */
using Devart.Shell;
namespace G6
{
	internal interface INodeCloner
	{
		INode Clone(INode node, IHierarchy hierarchy);
	}
}
