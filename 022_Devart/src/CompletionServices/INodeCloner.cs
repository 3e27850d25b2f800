/*
 * Declares one method that produces an INode from a node and a hierarchy.
 */
namespace CompletionServices
{
    internal interface INodeCloner
    {
        Devart.Shell.INode Clone(Devart.Shell.INode node, Devart.Shell.IHierarchy hierarchy);
    }
}
