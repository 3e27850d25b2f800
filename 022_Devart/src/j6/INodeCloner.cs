/*
 * Declares cloning of a shell node into a given hierarchy.
 */
namespace j6
{
    using Devart.Shell;

    internal interface INodeCloner
    {
        INode Clone(INode node, IHierarchy hierarchy);
    }
}
