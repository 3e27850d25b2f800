using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// Draws and measures the tree nodes of one kind of shell node itself, in place of the tree's
  /// default drawing. A node type names its controller with NodeControllerAttribute; the tree
  /// makes one controller a node.
  /// </summary>
  public interface INodeController
  {
    /// <summary>Draws the node; drawDefault runs the tree's own drawing of it.</summary>
    void Draw(INode node, INodeGraphics graphics, Action drawDefault);

    /// <summary>The node's size, given the size the tree's default measuring gives.</summary>
    Size MeasureSize(INode node, INodeGraphics graphics, Size defaultSize);

    /// <summary>The widths of the node's columns within the measured size.</summary>
    int[] MeasureColumns(INode node, INodeGraphics graphics, Size size);
  }
}
