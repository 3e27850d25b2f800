/*
 * One operation returning an INode from a source node and parent hierarchy.
 */
using Devart.Shell.UI;
using Devart.Shell;


namespace ZalbeLiaInternal
{
    internal interface INodeCloner
    {
        #region Operations

        INode Clone(INode node, IHierarchy parent);

        #endregion
    }
}
