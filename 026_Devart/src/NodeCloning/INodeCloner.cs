/*
 * Clones an INode, receiving an IHierarchy alongside the node.
 */
using Devart.Shell;

namespace NodeCloning
{
	internal interface INodeCloner
	{
		INode Clone(INode node, IHierarchy controller);
	}
}
