/*
 * Declares cloning of a node under a given parent and hierarchy.
 */
using Devart.Shell;

namespace NodeCloning
{
	internal interface INodeCloner
	{
		INode Clone(INode parent, IHierarchy hierarchy);
	}
}
