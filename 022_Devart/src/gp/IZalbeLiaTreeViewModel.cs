/*
 * Clones a node under a given parent into a destination hierarchy.
 */
namespace gp;

using Devart.Shell;

internal interface IZalbeLiaTreeViewModel
{
    INode Clone(INode parent, IHierarchy dest);
}
