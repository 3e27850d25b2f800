using Devart.Shell;
namespace FoDi
{
    /// <summary>
    /// The parent hierarchy is passed so the clone can be attached to a hierarchy other than the
    /// source node's.
    /// </summary>
    internal interface INodeCloner
    {
        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>cloned node INode</returns>
        INode Clone(INode node, IHierarchy parentHierarchy);
    }
}
