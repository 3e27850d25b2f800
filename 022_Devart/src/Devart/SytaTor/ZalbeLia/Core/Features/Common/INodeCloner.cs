/*
 * Contract that returns a clone of a node, given a hierarchy.
 */
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
	internal interface INodeCloner
	{
		INode Clone(INode node, IHierarchy hierarchy);
	}
}
