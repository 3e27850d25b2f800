/*
 * Contract that produces a copy of a node for a given hierarchy.
 */
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Integration
{
	internal interface INodeCloner
	{
		INode Clone(INode node, IHierarchy hierarchy);
	}
}
